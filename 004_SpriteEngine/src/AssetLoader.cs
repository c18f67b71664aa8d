/*
 * Starts asset loads and tracks them until they are finalized. LoadAsset picks a per-type store in
 * AssetManager from the path's extension. It either raises the reference count of an asset already
 * stored or creates a new one, queues its StartLoading on a platform worker and raises the pending
 * count. Workers hand finished assets back through MarkAssetAsLoaded, which only enqueues them.
 * Update drains that queue on the main thread, finalizes each loaded asset and lowers the count,
 * so AllAssetsLoaded is true once every started load has come back through the queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SpriteEngine
{
    public static class AssetLoader
    {
        /// <summary>
        /// Number of loads started but not yet drained by Update. LoadAsset and FakeLoadMap raise
        /// it, and only Update lowers it, once per dequeued asset, whether that load succeeded or
        /// failed. MarkAssetAsLoaded never touches it, only the queue.
        /// </summary>
        private static int m_asset_load_count = 0;

        // finalizing needs to be done on the main thread. the mark as loaded function will add the asset to 
        // a queue to be popped and finalized in the update loop
        private static ConcurrentQueue<Asset> m_unfinalized_assets = new ConcurrentQueue<Asset>();

        /// <summary>
        /// Extension-to-type registrations for game plugin assets, scanned in insertion order by
        /// LoadAsset when no built-in extension matches.
        /// </summary>
        private static List<GameplayAssetLoadInfo> m_custom_assets = new List<GameplayAssetLoadInfo>();

        public static bool AllAssetsLoaded
        {
            get { return m_asset_load_count == 0; }
        }

        /// <summary>
        /// A registration only affects later LoadAsset calls; an earlier load of a matching path
        /// has already returned -1. The extension is searched for in the lower-cased path, so an
        /// extension containing upper-case letters won't match.
        /// </summary>
        public static void AddCustomAsset(GameplayAssetLoadInfo info)
        {
            m_custom_assets.Add(info);
        }

        public static void Update(Platform platform)
        {
            Asset asset;

            // Drains every asset handed back so far, including any a worker enqueues before the
            // queue runs empty.
            while (m_unfinalized_assets.TryDequeue(out asset))
            {
                if (asset.State == Asset.AssetState.kLoaded)
                {
                    // An exception from FinishLoading is logged with the asset id and swallowed,
                    // so the remaining queued assets still get finalized and the count still
                    // drops.
                    try
                    {
                        System.Console.WriteLine("Finished loading " + asset.AssetPath);
                        asset.FinishLoading(platform);
                    }
                    catch(Exception e)
                    {
                        String contents = asset.AssetId + " " +  e.ToString();
            
                        System.Console.WriteLine(contents);
                    }
                }
                else
                {
                    System.Console.WriteLine("Failed loading " + asset.AssetPath);
                }

                // Counted down for failed and finalized assets alike, so a failed load doesn't
                // keep AllAssetsLoaded false.
                m_asset_load_count--;
            }
        }

        /// <summary>
        /// Returns the asset's index in the store chosen by the extension, or -1 when nothing
        /// matches. The checks run in a fixed order and look for the extension anywhere in the
        /// path, so the first hit wins: for "intro.map.png" the .png test matches before .map is
        /// tried, and a texture is loaded.
        /// </summary>
        public static int LoadAsset(Platform platform, string path)
        {
            // Extensions are matched in lower case; the asset keeps the path as given.
            string path_lower = path.ToLower();
            int asset_id = Sprite.SpriteHash.FileNameHash(path);

            if (path_lower.IndexOf(".png") != -1)
            {
                int index = AssetManager.TextureAssets.FindAsset(asset_id);

                // An asset with the same id is already stored, so the caller shares it: its
                // reference count goes up and no new load starts, and the pending count is
                // unchanged.
                if (index != -1)
                {
                    AssetManager.TextureAssets[index].IncRef();
                    return index;
                }
                else
                {
                    // New asset: Setup stores the path and id before StartLoading is queued on a
                    // worker, and the returned index is the asset's new slot in the store. Each
                    // built-in extension below repeats this find-or-load pattern for its own
                    // store.
                    AssetLoadData data = new AssetLoadData();
                    data.AssetPath = path;
                    data.AssetId = asset_id;

                    TextureAsset asset = new TextureAsset();
                    asset.Setup(data);

                    platform.QueueWorker(asset.StartLoading, platform);

                    m_asset_load_count++;

                    return AssetManager.TextureAssets.AddObject(asset);
                }
            }
            else if (path_lower.IndexOf(".sprite") != -1)
            {
                int index = AssetManager.SpriteAssets.FindAsset(asset_id);
                if (index != -1)
                {
                    AssetManager.SpriteAssets[index].IncRef();
                    return index;
                }
                else
                {
                    AssetLoadData data = new AssetLoadData();
                    data.AssetPath = path;
                    data.AssetId = asset_id;

                    SpriteAsset asset = new SpriteAsset();
                    asset.Setup(data);

                    platform.QueueWorker(asset.StartLoading, platform);

                    m_asset_load_count++;

                    return AssetManager.SpriteAssets.AddObject(asset);
                }
            }
            else if (path_lower.IndexOf(".entity") != -1)
            {
                int index = AssetManager.EntityAssets.FindAsset(asset_id);
                if (index != -1)
                {
                    AssetManager.EntityAssets[index].IncRef();
                    return index;
                }
                else
                {
                    AssetLoadData data = new AssetLoadData();
                    data.AssetPath = path;
                    data.AssetId = asset_id;

                    EntityAsset asset = new EntityAsset();
                    asset.Setup(data);

                    platform.QueueWorker(asset.StartLoading, platform);

                    m_asset_load_count++;

                    return AssetManager.EntityAssets.AddObject(asset);
                }
            }
            else if (path_lower.IndexOf(".tilesheet") != -1)
            {
                int index = AssetManager.TileSheetAssets.FindAsset(asset_id);
                if (index != -1)
                {
                    AssetManager.TileSheetAssets[index].IncRef();
                    return index;
                }
                else
                {
                    AssetLoadData data = new AssetLoadData();
                    data.AssetPath = path;
                    data.AssetId = asset_id;

                    TileSheetAsset asset = new TileSheetAsset();
                    asset.Setup(data);

                    platform.QueueWorker(asset.StartLoading, platform);

                    m_asset_load_count++;

                    return AssetManager.TileSheetAssets.AddObject(asset);
                }
            }
            else if (path_lower.IndexOf(".map") != -1)
            {
                int index = AssetManager.MapAssets.FindAsset(asset_id);
                if (index != -1)
                {
                    AssetManager.MapAssets[index].IncRef();
                    return index;
                }
                else
                {
                    AssetLoadData data = new AssetLoadData();
                    data.AssetPath = path;
                    data.AssetId = asset_id;

                    MapAsset asset = new MapAsset();
                    asset.Setup(data);

                    platform.QueueWorker(asset.StartLoading, platform);

                    m_asset_load_count++;

                    return AssetManager.MapAssets.AddObject(asset);
                }
            }
            else if (path_lower.IndexOf(".wav") != -1)
            {
                int index = AssetManager.SoundAssets.FindAsset(asset_id);
                if (index != -1)
                {
                    AssetManager.SoundAssets[index].IncRef();
                    return index;
                }
                else
                {
                    AssetLoadData data = new AssetLoadData();
                    data.AssetPath = path;
                    data.AssetId = asset_id;

                    SoundAsset asset = new SoundAsset();
                    asset.Setup(data);

                    platform.QueueWorker(asset.StartLoading, platform);

                    m_asset_load_count++;

                    return AssetManager.SoundAssets.AddObject(asset);
                }
            }
            else
            {
                int index = AssetManager.GameplayAssets.FindAsset(asset_id);
                if (index != -1)
                {
                    AssetManager.GameplayAssets[index].IncRef();
                    return index;
                }
                else
                {
                    // Load game plugin assets
                    int asset_count = m_custom_assets.Count;

                    // The first registered extension found in the path decides the type.
                    // Activator.CreateInstance builds it through its public parameterless
                    // constructor, and it is stored among the gameplay assets.
                    for (int i = 0; i < asset_count; i++)
                    {
                        if (path_lower.IndexOf(m_custom_assets[i].Extension) != -1)
                        {
                            AssetLoadData data = new AssetLoadData();
                            data.AssetPath = path;
                            data.AssetId = asset_id;

                            GameplayTextAsset asset = Activator.CreateInstance(m_custom_assets[i].AssetType) 
                                as GameplayTextAsset;

                            asset.Setup(data);

                            platform.QueueWorker(asset.StartLoading, platform);

                            m_asset_load_count++;

                            return AssetManager.GameplayAssets.AddObject(asset);
                        }
                    }
                    // No built-in or registered extension matched, so nothing is loaded and the
                    // count is unchanged.
                    return -1;
                }
            }
        }

        /// <summary>
        /// Adds a map built from data in memory rather than read from a file. The count is raised
        /// here, and FakeLoad queues the asset for finalizing at once, so the next Update lowers it
        /// again.
        /// </summary>
        public static int FakeLoadMap(Sprite.MapData map_data)
        {
            MapAsset asset = new MapAsset();
            asset.FakeLoad(map_data);

            m_asset_load_count++;

            return AssetManager.MapAssets.AddObject(asset);
        }

        // this needs to be thread safe!
        public static void MarkAssetAsLoaded(Asset asset)
        {
            // finalize loading must be done on the main thread so just return the asset and add it
            // to a queue to be popped off and finalized on the main thread in the update loop
            m_unfinalized_assets.Enqueue(asset);
        }
    }
}
