/*
 * Keeps a shared list of static collision databases that box tests and debug drawing both walk
 * over. Callers add a SpatialDB with RegisterStaticCollisionList and take it out with
 * UnregisterStaticCollisionList. CheckIntersection stops at the first database that reports a hit,
 * and DrawCollision draws the buckets of every registered database in grey lines.
 */
namespace SpriteEngine
{
    public static class Collision
    {
        public static System.Collections.Generic.List<SpatialDB> StaticCollision = new System.Collections.Generic.List<SpatialDB>();

        public static void RegisterStaticCollisionList(SpatialDB collision)
        {
            StaticCollision.Add(collision);
        }

        public static void UnregisterStaticCollisionList(SpatialDB collision)
        {
            // List.Remove drops only the first matching entry, so a database registered twice is
            // still listed once after one unregister.
            StaticCollision.Remove(collision);
        }

        /// <summary>
        /// Databases are asked in the order they were registered, and the loop stops at the first
        /// hit; an empty list always gives false.
        /// </summary>
        public static bool CheckIntersection(ref TestBox box)
        {
            for (int i = 0, clen = StaticCollision.Count; i < clen; ++i)
            {
                if (StaticCollision[i].CheckCollision(ref box))
                {
                    return true;
                }
            }
            return false;
        }

        public static void DrawCollision(Platform platform)
        {
            platform.SetShader(Shader.Line);
            platform.SetShaderColor(0.5f, 0.5f, 0.5f, 1.0f);

            for (int i = 0, clen = StaticCollision.Count; i < clen; ++i)
            {
                StaticCollision[i].DrawBuckets(platform);
            }
        }
    }
}
