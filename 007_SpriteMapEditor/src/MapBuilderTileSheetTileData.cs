/*
 * Tile render data: vertex buffers held as objects, a texture reference, and tile width and
 * height.
 */
using SpriteEngine;

namespace SpriteMapEditor
{
    public struct MapBuilderTileSheetTileData
    {
        public object[] VertexBuffer;
        public AssetGameplayReference<TextureAsset> TextureReference;
        public int TileWidth;
        public int TileHeight;
    }
}
