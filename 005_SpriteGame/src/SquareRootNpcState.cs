/*
 * Result holds the root just computed; PlayingReaction stays true while Success or Fail runs.
 */
using System;

namespace SpriteGame
{
    public class SquareRootNpcState : ContraptionNpcState
    {

        public int Result { get; set; }
        public Boolean PlayingReaction { get; set; }


    }

}
