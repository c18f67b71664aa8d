/*
 * Declares a delegate taking an asset, its index, a platform and an integer.
 */
namespace SpriteEngine
{
    public delegate void AssetLoadCallback(Asset asset, int asset_index, Platform platform, int user_val);
}
