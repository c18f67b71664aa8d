/*
 * Turns an integer into number entities: 10 becomes Number1 beside Zero over a BlankCircle, 1 to 9
 * a single Number entity, larger values are split into tens and units by SpawnDoubleNumber, 0 the
 * Zero entity, and negatives the Negative entity named by the absolute value.
 */
using System;
using SpriteEngine;

namespace SpriteGame
{
    /// <summary>
    /// Game-specific shared functions used across multiple components of the game.
    /// </summary>
    public static class NumberUtil
    {
        public static void SpawnNumber(int val, int spawn_x, int spawn_y, int layer_order, Platform platform)
        {
            if (val > 0)
            {
                if (val == 10)
                {
                    // "Number" + 1 concatenates to "Number1"; the Zero goes 15 to the right and
                    // the circle 7 up on the layer below, unlike the two-digit layout.
                    EntityManager.CreateEntity("Number" + 1, spawn_x, spawn_y, layer_order, null, platform);
                    EntityManager.CreateEntity("Zero", spawn_x + 15, spawn_y, layer_order, null, platform);

                    EntityManager.CreateEntity("BlankCircle", spawn_x, spawn_y - 7, layer_order - 1, null, platform);
                }
                else if (val < 10)
                {
                    EntityManager.CreateEntity("Number" + val.ToString(), spawn_x, spawn_y, layer_order, null, platform);
                }
                else
                {
                    // Integer division and remainder split the digits; 47 gives first 4 and second
                    // 7.
                    int first = (int)val / 10;
                    int second = val % 10;

                    SpawnDoubleNumber(first, second, spawn_x, spawn_y, layer_order, platform);
                }
            }
            else if (val == 0)
            {
                EntityManager.CreateEntity("Zero", spawn_x, spawn_y, layer_order, null, platform);
            }
            else if (val < 0)
            {
                EntityManager.CreateEntity("Negative" + Math.Abs(val).ToString(), spawn_x, spawn_y, layer_order, null, platform);
            }
        }

        public static void SpawnDoubleNumber(int first_val, int second_val, int spawn_x, int spawn_y, int layer_order, Platform platform)
        {
            // Layout around the spawn point: circle at (x-10, y-7), tens digit at x-7 and units at
            // x+7, all on the same layer; 20 puts a Zero at x+7.
            EntityManager.CreateEntity("BlankCircle", spawn_x - 10, spawn_y - 7, layer_order, null, platform);
            NumberNpcState first_num = EntityManager.CreateEntity("Number" + first_val.ToString(), spawn_x - 7, spawn_y, layer_order, null, platform) as NumberNpcState;

            if (first_num != null)
            {
            }

            // A second digit of 0 is the "Zero" entity; there is no "Number0".
            NumberNpcState second_num = EntityManager.CreateEntity(second_val == 0 ? "Zero" : "Number" + second_val.ToString(), spawn_x + 7, spawn_y, layer_order, null, platform) as NumberNpcState;

            if (second_num != null)
            {
            }
        }
    }
}
