/*
 * Turns a sound's position relative to a listener into volume and stereo pan, and keeps per-sound
 * mixer levels. LoadLevels reads Mixer.sounddata as alternating lines of sound hash and percent
 * level. GetLevel returns that percent as a fraction, or 1.0 when absent, and
 * EntityAsset.TriggerEvent multiplies it by the attenuation.
 */
using System;
using System.Collections.Generic;

namespace SpriteEngine
{
    public static class SoundManager
    {
        public const float AttenuationDist = 1000.0f;
        public const float AttenuationFactor = 0.7f;
        public const float AttenuationMax = 2000.0f;
        public const float PanScale = 0.7f;

        public const float PanOffscreenAmount = 0.3f;
        public const float PanOffscreenDistMax = 400.0f;
        public const float PanOffscreenDistMin = 200.0f;

        public static Dictionary<int, int> SoundLevels = new Dictionary<int, int>();

        public static int ListenerX = 0;
        public static int ListenerY = 0;

        public static void LoadLevels(Platform platform)
        {
            SoundLevels.Clear();

            try
            {
                string[] lines = platform.ReadAllLines("Mixer.sounddata");

                // Lines are read in pairs, so a trailing odd line is ignored. Any exception, such
                // as a bad number or a duplicate hash, stops reading but keeps the pairs already
                // added.
                for (int i = 0; i + 1 < lines.Length; i += 2)
                {
                    SoundLevels.Add(Convert.ToInt32(lines[i]), Convert.ToInt32(lines[i + 1]));
                }
            }
            catch (Exception)
            {
            }
        }

        public static float GetLevel(int hash)
        {
            int level;

            if (!SoundLevels.TryGetValue(hash, out level))
            {
                level = 100;
            }

            // A stored level of 80 gives 0.8.
            return level / 100.0f;
        }

        public static void GetPanAndAttenuation(int x, int y, out float pan, out float volume)
        {
            int delta_x = x - ListenerX;
            int delta_y = y - ListenerY;

            int dist_squared = delta_x * delta_x + delta_y * delta_y;
            float dist = (float)Math.Sqrt((float)dist_squared);

            if (dist > AttenuationMax)
            {
                pan = volume = 0.0f;
            }
            else
            {
                // Within 1000 units, volume falls linearly from 1.0 to 0.3; at 500 it is 1 - 0.5 *
                // 0.7 = 0.65. Beyond 1000 it falls from 0.3 to 0 at 2000.
                if (dist > AttenuationDist)
                {
                    volume = PanOffscreenAmount * (1.0f - ((dist - AttenuationDist) / AttenuationDist));
                }
                else
                {
                    volume = 1.0f - ((dist / AttenuationDist) * AttenuationFactor);
                }

                float dx = (float)delta_x;

                // Pan follows dx only within 200 units, so dx 100 gives 0.7 * 0.3 * 100 / 200 =
                // 0.105. From 200 to 400 it holds at 0.21 toward dx's side, and beyond that it is
                // 0.7 * (0.3 * sign + 0.7 * dx / 2000).
                if (dist < PanOffscreenDistMin)
                {
                    pan = PanScale * PanOffscreenAmount * dx / PanOffscreenDistMin;
                }
                else if (dist < PanOffscreenDistMax)
                {
                    pan = PanScale * PanOffscreenAmount * (float)Math.Sign(dx);
                }
                else
                {
                    pan = PanScale * (PanOffscreenAmount * (float)Math.Sign(dx) + PanScale * dx / AttenuationMax);
                }
            }
        }
    }
}
