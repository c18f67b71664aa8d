/*
 * Tile sheet asset, layer and sheet indices, plus a LayerOrder.
 */
namespace SpriteEngine
{
    public struct MapAssetTileSheet
    {
        public int TileSheetAssetIndex;
        public int TileSheetLayerIndex;
        public int TileSheetIndex;
        public int LayerOrder;
    }
}
