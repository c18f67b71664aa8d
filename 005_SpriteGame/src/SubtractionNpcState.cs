namespace SpriteGame
{
    public class SubtractionNpcState : ContraptionNpcState
    {
        /// <summary>
        /// The value produced by the subtraction machine.
        /// </summary>
        public int Result;
    }

}
