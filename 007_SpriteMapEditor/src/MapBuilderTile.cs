/*
 * One placed tile: its frame hash and flags, the tile sheet asset it comes from, its X and Y, and
 * its animation frame and delay.
 */
namespace SpriteMapEditor
{
    public struct MapBuilderTile
    {
        public long TileHash;
        public byte TileFlags;
        public int TileSheetAssetId;
        public int TileSheetAssetIndex;
        public int X;
        public int Y;
        public int AnimFrame;
        public int AnimDelay;
    }
}
