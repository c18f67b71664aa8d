using System;
using SpriteEngine;

namespace SpriteGame
{
    /// <summary>
    /// Used to move anything that is able to move
    /// </summary>
    public static class MoveUpdater
    {
        //checks if an entity passing a movebox can move to a new location
        public static bool CheckMovement(int x, int y, ref TestBox box, MoveState move_state)
        {
            TestBox new_box = new TestBox();

            //shift the box each position in its direction
            new_box.StartX = x + box.StartX;
            new_box.StartY = y + box.StartY;
            new_box.EndX = x + box.EndX;
            new_box.EndY = y + box.EndY;

            //return whether we'll collide with anything
            return !SpriteEngine.Collision.CheckIntersection(ref new_box);
        }

        /// <summary>
        /// Velocities and sub-pixels are in 1/128 pixel units. Every pass of the loop moves at most
        /// one pixel per axis and removes 128 from the pending amount. For example, an X velocity
        /// of 300 with SubPixelX 0 moves 2 pixels and stores 44 in SubPixelX.
        /// </summary>
        public static void Move(MoveState move_state, ref TestBox box, out bool on_ground, int gravity)
        {
            on_ground = false;

            // Velocities are read before gravity is added, so this frame's Y movement still
            // includes that gravity.
            int old_x_velocity = move_state.XVelocity, old_y_velocity = move_state.YVelocity;

            //apply aceleration
            move_state.YVelocity += gravity;

            int abs_xvelocity = System.Math.Abs(old_x_velocity), abs_yvelocity = System.Math.Abs(old_y_velocity);

            int xvelocity = move_state.XVelocity + move_state.SubPixelX;
            int yvelocity = move_state.YVelocity + move_state.SubPixelY;

            // The loop runs again after any one-pixel step, until neither axis has a whole pixel
            // left or both are blocked.
            bool restart = true;

            while (restart)
            {
                restart = false;

                //do x movement
                if (xvelocity >= 0 && xvelocity < 128)
                {
                    //still less than an actual pixel, so don't move
                    move_state.SubPixelX = xvelocity;
                }
                else if (xvelocity < 0)
                {
                    //move left

                    //check if moving left by one is okay
                    if (CheckMovement(move_state.XPos-1, move_state.YPos, ref box, move_state))
                    {
                        //move left by one pixel
                        move_state.XPos -= 1;
                        restart = true;
                        xvelocity += 128;
                    }
                    else
                    {
                        //check if we can move diagonally
                        if (CheckMovement(move_state.XPos-1, move_state.YPos-1, ref box, move_state))
                        {
                            move_state.XPos -= 1;
                            move_state.YPos -= 1;
                          
                            restart = true;
                            xvelocity += 128;
                        }
                        else
                        {
                            //will hit wall, so halt movement
                            move_state.SubPixelX = 0;
                            // At a wall the sub-pixel remainder is dropped (0 to the left, 127 to
                            // the right), so the X value settles inside 0..127 and the loop ends.
                            move_state.XVelocity = 0;
                            xvelocity = 0;
                        }
                    }       
                }
                else
                {
                    //move right
                    if (CheckMovement(move_state.XPos + 1, move_state.YPos, ref box, move_state))
                    {
                        //move right by one pixel
                        move_state.XPos += 1;
                        restart = true;
                        xvelocity -= 128;
                    }
                    else
                    {
                        if (CheckMovement(move_state.XPos + 1, move_state.YPos - 1, ref box, move_state))
                        {
                            //move right by one pixel
                            move_state.XPos += 1;
                            move_state.YPos -= 1;
                            restart = true;
                            xvelocity -= 128;
                        }
                        else
                        {
                            //will hit wall, horizontal movement is halted
                            move_state.SubPixelX = 127;
                            // 127 is the largest remainder that still means no movement, so a push
                            // against a right-hand wall never turns into a step.
                            move_state.XVelocity = 0;
                            xvelocity = 127;
                        }
                    }
                }

                //do y movement
                if (yvelocity >= 0 && yvelocity < 128)
                {
                    //still less than an actual pixel, so don't move
                    move_state.SubPixelY = yvelocity;

                    //if we're on the ground, detect if we have to go downhill down a half pixel every frame until we fall off
                    if (on_ground)
                    {
                        //check if there is a half-step and account for it
                        if (CheckMovement(move_state.XPos, move_state.YPos + 1, ref box, move_state)
                            && !CheckMovement(move_state.XPos, move_state.YPos + 2, ref box, move_state))
                        {
                            move_state.YPos += 1;
                            restart = true;
                        }
                    }

                    if (on_ground)
                    {
                        // A grounded entity keeps a nearly full sub-pixel, so next frame's gravity
                        // pushes it past 128 and makes it test the ground again.
                        move_state.SubPixelY = 127;
                    }
                }
                else if (yvelocity < 0)
                {
                    //moving upwards
                    if (CheckMovement(move_state.XPos, move_state.YPos - 1, ref box, move_state))
                    {
                        move_state.YPos -= 1;
                        restart = true;
                        yvelocity += 128;
                    }
                    else
                    {
                        //will hit roof, vertical movement is halted
                        move_state.SubPixelY = 0;
                        move_state.YVelocity = 0;
                        yvelocity = 0;
                    }
                }
                else
                {
                    //moving downwards
                    if (CheckMovement(move_state.XPos, move_state.YPos + 1, ref box, move_state))
                    {
                        move_state.YPos += 1;
                        yvelocity -= 128;
                        restart = true;

                        //check if the next move would put us in the ground, if not we're now falling
                        on_ground = !CheckMovement(move_state.XPos, move_state.YPos + 1, ref box, move_state);

                        if (on_ground)
                        {
                            move_state.SubPixelY = 127;
                        }
                    }
                    else
                    {
                        //will hit ground, vertical movement is halted
                        on_ground = true;
                        move_state.SubPixelY = 127;
                        // Velocity is reset to one frame of gravity rather than 0, so the entity
                        // keeps pressing into the ground and stays grounded.
                        move_state.YVelocity = gravity;
                        yvelocity = 127;
                    }
                }
            }
        }
    }
}
