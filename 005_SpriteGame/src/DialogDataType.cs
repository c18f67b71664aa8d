/*
 * Kinds of dialog file data; only basic lines are defined.
 */
namespace SpriteGame
{
    public enum DialogDataType
    {
        BasicLine = 0,
    }
}
