namespace SpriteGame
{
    /// <summary>
    /// Marker type giving the subtraction machine contraption overrides.
    /// </summary>
    public class SubtractionNpcOverrides : ContraptionNpcOverrides
    {

    }

}
