/*
 * Keeps a stack of whole-world snapshots. CreateCheckpoint pushes a serialized copy of all
 * entities, and ReturnToLastCheckpoint pops the newest one and restores it, so each checkpoint can
 * be returned to only once.
 */
using System.Collections.Generic;
using System.IO;

namespace SpriteGame
{
    public static class CheckpointSystem
    {
        public static List<MemoryStream> Checkpoints = new List<MemoryStream>();

        public static void CreateCheckpoint(SpriteEngine.Platform platform)
        {
            MemoryStream stream = SpriteEngine.EntitySerialize.SerializeAllEntities();
            Checkpoints.Add(stream);
        }

        public static void ReturnToLastCheckpoint(SpriteEngine.Platform platform)
        {

            int last = Checkpoints.Count - 1;

            // With no saved checkpoints the call does nothing.
            if (last < 0)
            {

            }
            else
            {
                MemoryStream stream = Checkpoints[last];

                Checkpoints.RemoveAt(last);

                SpriteEngine.EntitySerialize.DeserializeAllEntities(stream, platform);
             }
        }

        public static void ClearCheckpoints()
        {
            Checkpoints.Clear();
        }
    }
}
