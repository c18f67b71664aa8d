/*
 * Holds one counted reference to an asset of type T as a slot in that type's reference list,
 * tracked by a slot index and a validity flag. Each CreateReference overload first releases any
 * reference the struct already holds, then registers the asset's index in the list.
 * DestroyReference undoes this with DecRef and frees the slot. GetAsset and GetAssetIndex look the
 * slot up on every call instead of storing the asset index.
 */
namespace SpriteEngine
{
    public struct AssetGameplayReference<T> where T : Asset
    {
        public T CreateReference(Platform platform, string asset_path)
        {
            // Releasing first keeps one struct from holding two slots at once.
            if (m_valid)
                DestroyReference();

            int index = AssetLoader.LoadAsset(platform, asset_path);

            m_reference_index = AssetManager.GeRefList<T>().CreateReference(index);
            m_valid = true;

            return AssetManager.GetAssetFromIndex<T>(index);
        }

        public void CreateReference(T t)
        {
            if (m_valid)
                DestroyReference();

            int index = t.GetAssetIndex();

            t.IncRef();
            m_reference_index = AssetManager.GeRefList<T>().CreateReference(index);
            m_valid = true;
        }

        public void CreateReference(int asset_index)
        {
            if (m_valid)
                DestroyReference();

            T asset = AssetManager.GetAssetFromIndex<T>(asset_index);

            asset.IncRef();
            m_reference_index = AssetManager.GeRefList<T>().CreateReference(asset_index);
            m_valid = true;
        }

        /// <summary>
        /// Does nothing when no reference is held, so calling it twice releases only once.
        /// </summary>
        public void DestroyReference()
        {
            if (!m_valid)
                return;

            T asset = GetAsset();

            asset.DecRef();

            AssetManager.GeRefList<T>().DestroyReference(m_reference_index);
            m_valid = false;
        }

        public T GetAsset()
        {
            if (!m_valid)
                return null;

            int index = AssetManager.GeRefList<T>().GetObjectIndex(m_reference_index);

            return AssetManager.GetAssetFromIndex<T>(index);
        }

        public int GetAssetIndex()
        {
            if (!m_valid)
                return -1;

            return AssetManager.GeRefList<T>().GetObjectIndex(m_reference_index);
        }

        public bool IsValid()
        {
            return m_valid;
        }

        int m_reference_index;
        bool m_valid;
    }
}
