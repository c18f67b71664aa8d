/*
 * One dialog line with its speaker name and portrait string.
 */
namespace SpriteGame
{
    public struct DialogBasicLine
    {
        public string Portrait;
        public string Line;
        public string Name;
    }
}
