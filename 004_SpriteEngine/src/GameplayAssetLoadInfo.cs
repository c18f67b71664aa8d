/*
 * Links a file extension string with an asset Type.
 */
using System;
namespace SpriteEngine
{
    public struct GameplayAssetLoadInfo
    {
        public string Extension;
        public Type AssetType;
    }
}
