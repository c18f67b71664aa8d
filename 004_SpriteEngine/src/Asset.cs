using System;
using System.Collections.Generic;

namespace SpriteEngine
{
    /// <summary>
    /// Base class for assets.
    /// </summary>
    public class Asset : SpriteObject
    {
        public enum AssetState
        {
            kLoadWait,      /// Object has not yet begun loading.
            kLoading,       /// Object has begun loading.
            kLoadingFailed, /// Object failed loading (ie asset doesn't exist).
            kLoaded,        /// Object is loaded, but its data is not yet finalized.
            kFinalized,     /// Object can be used by the application
        }
 
        /// <summary>
        /// Defines callback data that can be added to an asset so that when the asset finishes loading
        /// and is finalized for use, we can trigger behaviors defined by name.
        /// </summary>
        public struct AssetCallbackData
        {
            public AssetLoadCallback Callback;
            public int UserVal;
        }

        /// <summary>
        /// List of callbacks that have been added to this asset to fire when it
        /// is done with its load and ready to be used.
        /// </summary>
        private List<AssetCallbackData> m_load_callbacks = new List<AssetCallbackData>();

        /// <summary>
        /// State of the asset.  Not to be edited outside the call to Load, which is triggered from within
        /// the asset thread.
        /// </summary>
        protected volatile AssetState m_asset_state;

        /// <summary>
        /// ID of the asset.
        /// </summary>
        protected int m_asset_id;

        /// <summary>
        /// Path of the asset to load.
        /// </summary>
        protected string m_asset_path;


        /// <summary>
        /// Number of reference counts this asset has.
        /// </summary>
        private int m_ref_count = 1;

        /// <summary>
        /// State of the asset, describes where in the load process, or post loading
        /// process we currently are.
        /// </summary>
        public AssetState State
        {
            get { return m_asset_state; }
        }

        /// <summary>
        /// Binary ID of the asset.
        /// </summary>
        public int AssetId
        {
            get { return m_asset_id; }
        }

        public int RefCount
        {
            get { return m_ref_count; }
        }

        public string AssetPath
        {
            get { return m_asset_path; }
        }

        /// <summary>
        /// Is this asset done with its loading attempt.
        /// </summary>
        public bool IsAssetLoadingComplete
        {
            get
            {
                return (m_asset_state == AssetState.kFinalized || m_asset_state == AssetState.kLoadingFailed);
            }
        }

        /// <summary>
        /// Did this asset load successfully?
        /// </summary>
        public bool SuccessfullyLoaded
        {
            get
            {
                return m_asset_state == AssetState.kFinalized;
            }
        }

        /// <summary>
        /// Returns whether or not this asset's reference count has reached 0 and
        /// its resource has been destroyed and it is ready for cleanup.
        /// </summary>
        public bool IsDead
        {
            get { return RefCount == 0; }
        }

        /// <summary>
        /// Construct an empty asset.
        /// </summary>
        public Asset()
        {
            m_asset_state = AssetState.kLoadWait;
        }

        /// <summary>
        /// Setup the asset so that it is ready to load
        /// </summary>
        /// <param name="load_data">Data that should be used to populate the asset before loading.</param>
        public void Setup(AssetLoadData load_data)
        {
            m_asset_id = load_data.AssetId;
            m_asset_path = load_data.AssetPath;
        }

        /// <summary>
        /// Start loading the asset.
        /// </summary>
        public void StartLoading(object asset_data_object)
        {
            Platform platform = asset_data_object as Platform;
            System.Console.WriteLine("Starting load " + m_asset_path);
            Load(m_asset_path, platform);

            AssetLoader.MarkAssetAsLoaded(this);
        }

        /// <summary>
        /// Callbacks are kept after firing, so a Reload fires them again.
        /// </summary>
        public void FinishLoading(Platform platform)
        {
            FinalizeLoad(platform);

            // Let people know that this asset has finalized.
            foreach (AssetCallbackData cb in m_load_callbacks)
            {
                cb.Callback.Invoke(this, GetAssetIndex(), platform, cb.UserVal);
            }
        }

        /// <summary>
        /// Load this object, the derived class should override the function
        /// to do object specific loading.
        /// </summary>
        /// <param name="asset_path">Path to where asset resides.</param>
        public virtual void Load(string asset_path, Platform platform)
        {
            m_asset_state = AssetState.kLoading;
        }

        /// <summary>
        /// Finalize load, generally means creating gpu resource from the data.
        /// </summary>
        public virtual void FinalizeLoad(Platform platform)
        {
            m_asset_state = AssetState.kFinalized;
        }

        /// <summary>
        /// Destroy the asset, reset it to the state right after load.
        /// </summary>
        public virtual void Destroy(Platform platform)
        {

        }

        /// <summary>
        /// Reload an asset, normally called if a setting has changed that would
        /// require that we recreat the resource without incrementing the ref count on
        /// the asset.
        /// </summary>
        /// <param name="platform"></param>
        public void Reload(Platform platform)
        {
            // Reload does not change the reference count.
            Destroy(platform);

            Load(m_asset_path, platform);

            FinishLoading(platform);
        }

        /// <summary>
        /// Get the asset index of this asset.
        /// </summary>
        /// <returns>Value of the index</returns>
        public virtual int GetAssetIndex()
        {
            return -1;
        }

        /// <summary>
        /// Function called when the reference count of the asset goes to 0.
        /// Alternatively think of it as the object is ready to be destroyed.
        /// </summary>
        public virtual void Dereferenced()
        {

        }

        /// <summary>
        /// Function called to determine if assets referenced by this asset are
        /// all loaded before considering this asset loaded.
        /// Only used for assets that may depend on others, such as map asset
        /// that is considered loaded only when the tilesheets and the images are done.
        /// </summary>
        /// <returns></returns>
        public virtual bool AreReferencedAssetsLoaded()
        {
            return IsAssetLoadingComplete;
        }

        /// <summary>
        /// Increment the reference count of this asset, used to keep track of how
        /// many others are making use of this asset.
        /// </summary>
        public void IncRef()
        {
            m_ref_count++;
        }

        /// <summary>
        /// Decrement the reference count of this asset, used to keep track of how
        /// many others are making use of this asset.  When the asset reference count
        /// hits 0, the asset resource is destroyed (ie gpu art removed)
        /// </summary>
        public void DecRef()
        {
            // A count already at 0 stays at 0. Dereferenced runs only on the step from 1 to 0.
            if (m_ref_count > 0)
            {
                m_ref_count--;

                if (m_ref_count == 0)
                {
                    Dereferenced();
                }
            }
        }

        /// <summary>
        /// Add a callback for when this asset is done loading.  This enables one to
        /// perform post load setups such as in the case of the Map.  A map won't have all
        /// its gpu resource until the tilesheets and images are loaded, so we add callbacks
        /// to them to create the vertex buffers for that map once its assets are done loading.
        /// </summary>
        /// <param name="cb">The callback to be called when loading has completed</param>
        /// <param name="platform">Platform reference</param>
        /// <param name="user_val">User value passed into the callback function.</param>
        public void AddAssetLoadCallback(AssetLoadCallback cb, Platform platform, int user_val)
        {
            // A callback added after finalization runs at once and is not stored. An asset that
            // failed loading keeps the callback and never calls it.
            if (m_asset_state == AssetState.kFinalized)
            {
                cb.Invoke(this, GetAssetIndex(), platform, user_val);
                return;
            }

            AssetCallbackData data;
            data.Callback = cb;
            data.UserVal = user_val;

            m_load_callbacks.Add(data);
        }

        public void RemoveAssetLoadCallback(AssetLoadCallback cb, int user_val)
        {
            // Only the first match is removed. Duplicates added with the same delegate and value
            // need one call each.
            for (int i = 0, size = m_load_callbacks.Count; i < size; ++i)
            {
                if (m_load_callbacks[i].Callback == cb && m_load_callbacks[i].UserVal == user_val)
                {
                    m_load_callbacks.RemoveAt(i);
                    return;
                }
            }
        }
    }
}
