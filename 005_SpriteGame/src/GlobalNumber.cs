/*
 * An integer value with an alpha, used as the element of Globals.CurrentNumbersList.
 */
namespace SpriteGame
{
    public struct GlobalNumber
    {
        public int Value;
        public float Alpha;
    }
}
