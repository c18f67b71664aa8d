/*
 * Debug helper that draws the movement box of each entity whose state derives from MoveState.
 */
using System;

namespace SpriteGame
{
    public static class GameUtil
    {


        public static void DrawEntityMoveBoxes(SpriteEngine.Platform platform)
        {
            int count = SpriteEngine.EntityManager.Entities.Count;
            for (int j = 0; j < count; j++)
            {
                Type type = SpriteEngine.EntityManager.Entities[j].GetType();

                // IsSubclassOf excludes MoveState itself, so only derived states such as
                // IdleNpcState or ZeroNpcState are drawn.
                if (type.IsSubclassOf(typeof(MoveState)))
                    SpriteEngine.EntityManager.DrawEntityMoveBox(SpriteEngine.EntityManager.Entities[j], platform);



            }
        }



    }

}
