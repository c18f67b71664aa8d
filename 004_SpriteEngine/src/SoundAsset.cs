/*
 * Loads a sound effect in two steps. Load reads the raw data through the platform and marks the
 * asset loaded or failed, and FinalizeLoad turns that data into a platform sound object. Destroy
 * releases the sound object if one was made, and Dereferenced removes the asset from the sound
 * asset collection.
 */
namespace SpriteEngine
{
    public class SoundAsset : Asset
    {
        public object SoundEffect { get { return m_sound_effect; } }

        public override void Load(string asset_path, Platform platform)
        {
            base.Load(asset_path, platform);

            try
            {
                // Read the file
                m_file_data = platform.LoadSoundEffect(asset_path);
                if (m_file_data != null)
                {
                    // A null result from the platform counts as a failed load, just like a thrown
                    // exception.
                    m_asset_state = AssetState.kLoaded;
                }
                else
                {
                    m_asset_state = AssetState.kLoadingFailed;
                }
            }
            catch (System.Exception)
            {
                m_asset_state = AssetState.kLoadingFailed;
            }
        }

        public override void FinalizeLoad(Platform platform)
        {
            base.FinalizeLoad(platform);
            m_sound_effect = platform.CreateSoundEffect(m_file_data);
        }

        public override void Destroy(Platform platform)
        {
            base.Destroy(platform);
            if (m_sound_effect != null)
            {
                platform.DestroySoundEffect(m_sound_effect);
            }
        }

        public override int GetAssetIndex()
        {
            // Looks itself up by AssetId instead of keeping its own index.
            return AssetManager.SoundAssets.FindAsset(base.AssetId);
        }

        public override void Dereferenced()
        {
            AssetManager.SoundAssets.DeleteObject(this);
        }

        //  private stuff

        private object m_file_data;
        private object m_sound_effect;
    }
}
