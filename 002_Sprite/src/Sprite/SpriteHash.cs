namespace Sprite
{
    /// <summary>
    /// Utility Hashing functions for Sprite Engine
    /// </summary>
    public static class SpriteHash
    {
        /// <summary>
        /// Hash File to Search by Unique ID
        /// </summary>
        /// <param name="filename">Sprite file bound by unique id (bytes only)</param>
        /// <returns>Virtually Unique ID for sprite file</returns>
        public static int FileNameHash(string filename)
        {
            unchecked
            {
                const ulong FNV64_OFFSET_BASIS = 14695981039346656037;
                const ulong FNV64_PRIME = 1099511628211;

                ulong spriteHashKey = FNV64_OFFSET_BASIS;
                
                for (int i = 0; i < filename.Length; i++)
                {
                    // Multiply before XOR, so this is FNV-1 ordering; swapping the two lines gives
                    // different ids.
                    spriteHashKey *= FNV64_PRIME;
                    spriteHashKey ^= filename[i];
                }

                // Only the low 32 bits are kept, so distinct names can share an id. An empty name
                // returns the truncated offset basis.
                return ((int)spriteHashKey);
            }
        }
    }
}
