/*
 * A tile layer holds elements, each a vertex buffer of NumTiles tiles from one sheet texture at an
 * origin, plus animated tiles and a LayerOrder.
 */
using System.Collections.Generic;

namespace SpriteEngine
{
    public struct MapTileLayerElement
    {
        public int TileSheetIndex;
        public int TileSheetTextureIndex;

        public object VertexBuffer;

        public int NumTiles;
        public int OriginX;
        public int OriginY;
    }

    public struct MapTileLayer
    {
        public MapTileLayerElement[] LayerElements;
        public List <MapAnimatedTile> AnimatedTiles;

        public int LayerOrder;
    }
}
