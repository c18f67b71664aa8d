/*
 * Load data for one tile sheet: its asset reference and a list of long values for its animations.
 */
using System.Collections.Generic;

using SpriteEngine;

namespace SpriteMapEditor
{
    public struct MapBuilderTileSheetLoadData
    {
        public AssetGameplayReference<TileSheetAsset> TileSheetReference;
        public List<long> TileSheetAnims;
    }
}
