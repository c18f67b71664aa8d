/*
 * Frame hashes and per-frame delays of one tile animation, with a total delay.
 */
namespace SpriteMapEditor
{
    public struct MapBuilderTileSheetAnim
    {
        public long[] FrameHashes;
        public int[] AnimDelays;
        public int TotalDelay;
    }
}
