/*
 * Shared settings for number NPCs. SquareRootNpcUpdater reads Number through NumberNpcState.Props
 * to choose between success and failure.
 */
namespace SpriteGame
{
    public class NumberNpcProperties : SpriteEngine.EntityProperties
    {

        public int Number { get; set; }
        public int XMovingVelocity { get; set; }
        public int YMovingVelocity { get; set; }
        public int IdleLength { get; set; }
        public int MinRange { get; set; }
        public int MaxRange { get; set; }

    }


}
