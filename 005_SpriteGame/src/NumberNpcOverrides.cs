using SpriteEngine;

namespace SpriteGame
{

    /// <summary>
    /// Class for storing properties defined in level files for number NPCs.
    /// </summary>
    public class NumberNpcOverrides : EntityOverrides
    {
        int initial_direction;

        /// <summary>
        /// The direction a number starts walking in, set per instance in the level file.
        /// </summary>
        public int InitialDirection
        {
            get { return initial_direction; }
            set { initial_direction = value; }
        }
    }
}
