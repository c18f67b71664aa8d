/*
 * Shared settings for negative NPCs: the number carried and a pull strength.
 */
namespace SpriteGame
{
    public class NegativeNpcProperties : SpriteEngine.EntityProperties
    {


        public int Number { get; set; }
        public double PullStrength { get; set; }


    }


}
