using System;

namespace SpriteEngine
{
    /// <summary>
    /// Used to load generic text files for use inside the gameplay.
    /// </summary>
    public class GameplayTextAsset : Asset
    {
        /// <summary>
        /// Deriving classes should override so that you can do further processing
        /// on the retrieved text file from within here.
        /// </summary>
        /// <returns>True if the derived class successfully processes the text data, false otherwise.</returns>
        public virtual bool ProcessTextData(string text_data)
        {
            return false;
        }
		
        /// <summary>
        /// Load an asset from a file.
        /// </summary>
        /// <param name="asset_path">Path to where asset resides.</param>
        public override void Load(string asset_path, Platform platform)
        {
            base.Load(asset_path, platform);

            try
            {
                // The variable holds the file contents, not a path. Any read or processing
                // exception marks the load as failed.
                string path = platform.ReadAllText(asset_path);

                if (ProcessTextData(path) == true)
                {
                    m_asset_state = AssetState.kLoaded;
                }
                else
                {
                    m_asset_state = AssetState.kLoadingFailed;
                }
            }
            catch (Exception)
            {
                m_asset_state = AssetState.kLoadingFailed;
            }                
        }

        /// <summary>
        /// Once this asset has been dereferenced, remove it from its list.
        /// </summary>
        public override void Dereferenced()
        {
            // Removes the asset from the gameplay list once its last reference is released.
            AssetManager.GameplayAssets.DeleteObject(this);
        }
    }
}
