/*
 * Property type for goal NPCs; it adds nothing to the base properties.
 */
namespace SpriteGame
{
    public class GoalNpcProperties : SpriteEngine.EntityProperties
    {

    }


}
