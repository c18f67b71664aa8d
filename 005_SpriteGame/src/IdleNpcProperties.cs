using SpriteEngine;

namespace SpriteGame
{

    /// <summary>
    /// Class for storing properties defined in entity files.
    /// </summary>
    public class IdleNpcProperties : EntityProperties
    {

        //your properties go here
        public IdleNpcProperties()
        {
        }
    }
}
