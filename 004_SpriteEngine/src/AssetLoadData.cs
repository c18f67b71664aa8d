/*
 * Bundles an asset path with its integer id as one load record.
 */
namespace SpriteEngine
{
    public class AssetLoadData
    {
        public string AssetPath;
        public int AssetId;
    }
}
