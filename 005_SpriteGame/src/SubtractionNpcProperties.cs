using SpriteEngine;

namespace SpriteGame
{

    /// <summary>
    /// Class for storing properties defined in entity files.
    /// </summary>
    public class SubtractionNpcProperties : ContraptionNpcProperties
    {

        //your properties go here
        public SubtractionNpcProperties()
        {
        }
    }
}
