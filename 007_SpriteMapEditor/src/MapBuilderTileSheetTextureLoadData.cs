/*
 * Load data that pairs a tile sheet reference with a texture reference, the sheet's frame values
 * and a local texture index.
 */
using System.Collections.Generic;

using SpriteEngine;

namespace SpriteMapEditor
{
    public struct MapBuilderTileSheetTextureLoadData
    {
        public AssetGameplayReference<TileSheetAsset> TileSheetReference;
        public AssetGameplayReference<TextureAsset> TextureReference;
        public List<long> TileSheetFrames;
        public int LocalTextureIndex;
    }
}
