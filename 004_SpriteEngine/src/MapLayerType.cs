/*
 * Kinds of map layer a MapLayerOrder entry can refer to.
 */
namespace SpriteEngine
{
    public enum MapLayerType
    {
        Background = 0,
        Tile = 1,
        Effect = 2,
    }
}
