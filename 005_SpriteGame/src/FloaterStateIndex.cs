/*
 * Numbers the two states of a floater: holding and floating.
 */
namespace SpriteGame
{
    public enum FloaterStateIndex
    {
        Holding = 0,
        Floating = 1,
    }
}
