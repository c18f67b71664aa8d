/*
 * Turns an entity definition file into an asset. Load parses the properties and records success or
 * failure in the asset state. FinalizeLoad then hashes the entity name and loads the sprite plus
 * one sound or entity asset per event, keeping their indices. The Remap methods rewrite those
 * indices through old-to-new maps, and TriggerEvent uses them to play an event's sound at the
 * entity's anchor. Destroy releases them and AreReferencedAssetsLoaded checks them. FinalizeLoad
 * must run after a successful Load and before TriggerEvent, which reads its lookup.
 */
using System;

namespace SpriteEngine
{
    public class EntityAsset : Asset
    {
        /// <summary>
        /// Parsed properties; null before Load and after a failed one.
        /// </summary>
        public EntityProperties Props
        {
            get { return m_props; }
        }

        /// <summary>
        /// Hash of the properties' Name, set by FinalizeLoad; EntityManager's name lookups compare
        /// against it.
        /// </summary>
        public int NameHash
        {
            get { return m_entity_name_hash; }
        }

        public int SpriteIndex
        {
            get { return m_sprite_index; }
        }

        /// <summary>
        /// remap_array is indexed by old position: a sprite index of 4 with remap_array[4] == 2
        /// becomes 2.
        /// </summary>
        public void RemapSprites(int [] remap_array)
        {
            m_sprite_index = remap_array[m_sprite_index];
        }

        /// <summary>
        /// Touches only PlaySound entries and skips -1 entries, which are not indices into
        /// remap_array.
        /// </summary>
        public void RemapSounds(int[] remap_array)
        {
            // An asset still loading has no lookup yet; FinalizeLoad builds it with current indices.
            if (m_asset_lookup != null)
            {
                int num_events = m_props.Events.Length;

                for (int i = 0; i < num_events; ++i)
                {
                    if (m_props.Events[i].Type == EntityEventType.PlaySound)
                    {
                        if (m_asset_lookup[i] != -1)
                            m_asset_lookup[i] = remap_array[m_asset_lookup[i]];
                    }
                }
            }
        }

        /// <summary>
        /// Works like RemapSounds but for CreateEntity entries, so each kind of index is mapped
        /// only by its own list's array.
        /// </summary>
        public void RemapEntities(int[] remap_array)
        {
            // An asset still loading has no lookup yet; FinalizeLoad builds it with current indices.
            if (m_asset_lookup != null)
            {
                int num_events = m_props.Events.Length;

                for (int i = 0; i < num_events; ++i)
                {
                    if (m_props.Events[i].Type == EntityEventType.CreateEntity)
                    {
                        if (m_asset_lookup[i] != -1)
                            m_asset_lookup[i] = remap_array[m_asset_lookup[i]];
                    }
                }
            }
        }

        public override void Load(string asset_path, Platform platform)
        {
            // Just load the file data in this method, finalize happens in FinalizeLoad() on the main thread.
            base.Load(asset_path, platform);

            try
            {
                // The as cast turns properties of another type into null, which is recorded below
                // as a failed load; any exception is recorded the same way instead of propagating.
                m_props = PropertiesReader.ReadProperties(asset_path, platform) as EntityProperties;

                if (m_props != null)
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
        /// Reads m_props.Name and m_props.Sprite without a null check, so it relies on Load having
        /// succeeded.
        /// </summary>
        public override void FinalizeLoad(Platform platform)
        {
            base.FinalizeLoad(platform);

            m_entity_name_hash = m_props.Name.GetHashCode();

            // The returned index points into AssetManager.SpriteAssets; Destroy later calls DecRef
            // on that entry.
            m_sprite_index = AssetLoader.LoadAsset(platform, m_props.Sprite);

            if (m_props.Events != null)
            {
                int num_events = m_props.Events.Length;

                // Entry i holds the asset index for event i, or -1 for an event type that loads
                // nothing.
                m_asset_lookup = new int[num_events];

                for (int i = 0; i < num_events; ++i)
                {
                    switch (m_props.Events[i].Type)
                    {
                        case EntityEventType.PlaySound:
                            // Response names the file without folder or extension: a Response of
                            // jump loads Sounds\jump.wav.
                            m_asset_lookup[i] = AssetLoader.LoadAsset(platform, "Sounds\\" + m_props.Events[i].Response + ".wav");
                            break;

                        case EntityEventType.CreateEntity:
                            m_asset_lookup[i] = AssetLoader.LoadAsset(platform, "Entities\\" + m_props.Events[i].Response + ".entity");
                            break;

                        default:
                            m_asset_lookup[i] = -1;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Every event whose name hash equals event_id fires, so two events that share a name both
        /// run.
        /// </summary>
        public void TriggerEvent(int event_id, EntityState state, Platform platform)
        {
            if (m_props.Events != null)
            {
                int num_events = m_props.Events.Length;

                for (int i = 0; i < num_events; ++i)
                {
                    if (event_id == m_props.Events[i].EventName.GetHashCode())
                    {
                        switch (m_props.Events[i].Type)
                        {
                            case EntityEventType.PlaySound:
                                {
                                    int asset_index = m_asset_lookup[i];
                                    // This continue applies to the for loop, so it skips straight
                                    // to the next event.
                                    if (asset_index == -1)
                                        continue;

                                    int hash = AssetManager.SoundAssets[asset_index].AssetId;
                                    object sound_effect = AssetManager.SoundAssets[asset_index].SoundEffect;
                                    if (sound_effect != null)
                                    {
                                        int ex = state.XPos;
                                        int ey = state.YPos;

                                        // Starts at the entity position and lets the event's
                                        // anchor adjust it before the distance to the listener is
                                        // measured.
                                        state.GetAnchorPosition(m_props.Events[i].Anchor, ref ex, ref ey);

                                        float pan;
                                        float attenuation;

                                        SoundManager.GetPanAndAttenuation(ex, ey, out pan, out attenuation);
                                        // Volume is the distance attenuation times this sound's
                                        // mixer level, which is 1.0 when the mixer has no entry
                                        // for its AssetId.
                                        platform.PlaySoundEffect(sound_effect, attenuation * SoundManager.GetLevel(hash), pan);
                                    }
                                }
                                break;

                            case EntityEventType.CreateEntity:
                                {
                                    int asset_index = m_asset_lookup[i];
                                    if (asset_index == -1)
                                        continue;
                                }
                                break;
                        }
                    }
                }
            }
        }

        public override void Destroy(Platform platform)
        {
            base.Destroy(platform);

            // An asset that failed loading or was never finalized took no references.
            if (!SuccessfullyLoaded)
                return;

            // Releases the sprite and sound references taken during FinalizeLoad; the entities it
            // loaded are not released here, as this runs while the entity list is compacted.
            AssetManager.SpriteAssets[m_sprite_index].DecRef();

            if (m_asset_lookup != null)
            {
                for (int i = 0; i < m_asset_lookup.Length; ++i)
                {
                    if (m_props.Events[i].Type == EntityEventType.PlaySound && m_asset_lookup[i] != -1)
                        AssetManager.SoundAssets[m_asset_lookup[i]].DecRef();
                }
            }
        }

        public override int GetAssetIndex()
        {
            // Searches the entity list by AssetId on each call instead of caching a position.
            return AssetManager.EntityAssets.FindAsset(AssetId);
        }

        public override void Dereferenced()
        {
            AssetManager.EntityAssets.DeleteObject(this);
        }

        /// <summary>
        /// Returns false until this asset, its sprite and every sound and entity asset its events
        /// loaded all report ready, checking each one through its own AreReferencedAssetsLoaded.
        /// </summary>
        public override bool AreReferencedAssetsLoaded()
        {
            if (!IsAssetLoadingComplete)
                return false;

            if (!AssetManager.SpriteAssets[m_sprite_index].AreReferencedAssetsLoaded()) 
                return false;

            if (m_props.Events != null)
            {
                int num_events = m_props.Events.Length;

                for (int i = 0; i < num_events; ++i)
                {
                    if (m_asset_lookup[i] != -1)
                    {
                        if (m_props.Events[i].Type == EntityEventType.PlaySound)
                        {
                            if (!AssetManager.SoundAssets[m_asset_lookup[i]].AreReferencedAssetsLoaded())
                                return false;
                        }

                        if (m_props.Events[i].Type == EntityEventType.CreateEntity)
                        {
                            if (!AssetManager.EntityAssets[m_asset_lookup[i]].AreReferencedAssetsLoaded()) 
                                return false;
                        }
                    }
                }
            }

            return true;
        }

        EntityProperties m_props = null;
        int m_sprite_index;
        int m_entity_name_hash;
        int[] m_asset_lookup;
    }
}
