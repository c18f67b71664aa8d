/*
 * Wraps a platform texture as an asset. Load only tests that the file loads into platform data,
 * recording success or failure in the asset state. FinalizeLoad loads the data again from
 * AssetPath, creates the texture, records its width and height, and drops the file data. Destroy
 * releases the texture when one was created.
 */
using System;

namespace SpriteEngine
{
    public class TextureAsset : Asset
    {
        public object Texture
        {
            get { return m_texture; }
        }

        public int Width
        {
            get { return m_width; }
        }

        public int Height
        {
            get { return m_height; }
        }

        public override void Load(string asset_path, Platform platform)
        {
            // Just load the file data in this method, finalize happens in FinalizeLoad() on the main thread.
            base.Load(asset_path, platform);

            // Any exception is recorded as a failed load instead of propagating.
            try
            {
                m_file_data = platform.LoadTexture(asset_path);

                if (m_file_data != null)
                {
                    m_asset_state = AssetState.kLoaded;
                }
                else
                {
                    m_asset_state = AssetState.kLoadingFailed;
                }
            }
            catch (Exception e)
            {
                string err = e.ToString();
                m_asset_state = AssetState.kLoadingFailed;
            }
        }

        public override void FinalizeLoad(Platform platform)
        {
            // Reloads from AssetPath, replacing whatever Load left in m_file_data.
            m_file_data = platform.LoadTexture(AssetPath);
            m_texture = platform.CreateTexture(m_file_data);
            m_width = platform.GetTextureWidth(m_texture);
            m_height = platform.GetTextureHeight(m_texture);

            // Only the created texture stays held once its width and height are known.
            m_file_data = null;

            base.FinalizeLoad(platform);
        }

        public override void Destroy(Platform platform)
        {
            base.Destroy(platform);

            // The null check covers an asset destroyed before FinalizeLoad created its texture.
            if (m_texture != null)
                platform.DestroyTexture(m_texture);
        }

        public override int GetAssetIndex()
        {
            return AssetManager.TextureAssets.FindAsset(AssetId);
        }

        public override void Dereferenced()
        {
            AssetManager.TextureAssets.DeleteObject(this);
        }

        object m_file_data;
        object m_texture;
        int m_width;
        int m_height;
    }
}
