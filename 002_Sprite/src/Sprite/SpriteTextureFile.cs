namespace Sprite
{
    /// <summary>
    /// Sprite Data of Texture File
    /// </summary>
    public struct SpriteTextureFile
    {
        /// <summary>
        /// Texture File for import
        /// </summary>
        public string TextureFile;
        /// <summary>
        /// Width of texture file, in tiles
        /// </summary>
        public int TileWidth;
        /// <summary>
        /// Height of texture file, in tiles
        /// </summary>
        public int TileHeight;
    }
}
