/*
 * Keeps the static list of live entity states and the updater types that drive them.
 * RegisterUpdater binds a type's static methods by name. CreateEntity runs the matching Initialize
 * on an entity asset's properties and overrides, then appends the state with its indices and a
 * random GUID. Each frame, UpdateEntities runs updaters parent first, and SortEntities and
 * DrawEntities draw by layer. FinalizeEntityDeletes applies removals from DestroyEntity, remapping
 * EntityReferences and renumbering EntityIndex, after which earlier indices and sorted arrays no
 * longer match.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace SpriteEngine
{
    public static class EntityManager
    {
        public static ObjectList<EntityState> Entities = new ObjectList<EntityState>();
        public static List<EntityUpdaterInfo> EntityUpdaters = new List<EntityUpdaterInfo>();

        /// <summary>
        /// Slots that resolve to entity indices; FinalizeEntityDeletes remaps them whenever it
        /// renumbers entities.
        /// </summary>
        public static ObjectRefList EntityReferences = new ObjectRefList(256);

        /// <summary>
        /// Parent-first order, rebuilt by CreateUpdateList on each UpdateEntities call.
        /// </summary>
        static int[] m_update_list = null;
        static Random m_guid_rand = new Random();

        /// <summary>
        /// Finds the asset whose AssetId equals the file-name hash of entity_asset, builds its
        /// updater's default overrides, reads the overrides JSON into them and creates the entity
        /// at their X and Y. Returns null when no asset matches or its updater is not registered.
        /// </summary>
        public static EntityState CreateEntity(string entity_asset, int layer_order, string overrides, Platform platform)
        {
            int asset_hash = Sprite.SpriteHash.FileNameHash(entity_asset);
            int num_assets = AssetManager.EntityAssets.Count;

            for (int i = 0; i < num_assets; ++i)
            {
                if (AssetManager.EntityAssets[i].AssetId == asset_hash)
                {
                    EntityOverrides over = GetDefaultOverridesForUpdater(AssetManager.EntityAssets[i].Props, 0, 0);
                    if (over != null)
                    {
                        JsonReader reader = new JsonReader(overrides);
                        JsonMapper.ReadValue(over.GetType(), reader, false, over);

                        EntityState state = CreateEntity(i, over.X, over.Y, layer_order, over, platform);

                        if (state != null)
                        {
                            // FlipX is copied here because the index-based CreateEntity does not
                            // set it.
                            state.FlipX = over.FlipX;
                        }

                        return state;
                    }

                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches the hash of each asset's Name property, not its path; the first match wins.
        /// </summary>
        public static EntityState CreateEntity(string entity_name, int x, int y, int layer_order, EntityOverrides overrides, Platform platform)
        {
            int hash = entity_name.GetHashCode();

            int num_props = AssetManager.EntityAssets.Count;
            for (int i = 0; i < num_props; ++i)
            {
                if (AssetManager.EntityAssets[i].NameHash == hash)
                {
                    return CreateEntity(i, x, y, layer_order, overrides, platform);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null and adds nothing when the asset's Updater names no registered updater.
        /// </summary>
        public static EntityState CreateEntity(int entity_asset_index, int x, int y, int layer_order, EntityOverrides overrides, Platform platform)
        {
            int updater_index = GetUpdaterInfoIndex(AssetManager.EntityAssets[entity_asset_index].Props.Updater);
            if (updater_index == -1)
                return null;

            EntityState state = EntityUpdaters[updater_index].Initializer(AssetManager.EntityAssets[entity_asset_index].Props, overrides, platform);

            // EntityIndex is the count before the add: with 3 entities, the new one gets 3.
            int index = Entities.Count;

            state.EntityIndex = index;
            state.UpdaterIndex = updater_index;
            state.EntityPropsIndex = entity_asset_index;

            state.XPos = x;
            state.YPos = y;

            state.LayerOrder = layer_order;

            // Random.Next never returns a negative value, so bits 31 and 63 of the GUID are always
            // 0.
            ulong q1 = (uint)m_guid_rand.Next();
            ulong q2 = (uint)m_guid_rand.Next();

            state.GUID = (q1 << 32) | q2;

            Entities.AddObject(state);

            return state;
        }

        /// <summary>
        /// Only FinalizeEntityDeletes renumbers EntityIndex, so other entities keep their indices
        /// until it runs.
        /// </summary>
        public static void DestroyEntity(Platform platform, int entity_index)
        {
            Entities[entity_index].IsDead = true;
            Entities.DeleteObject(Entities[entity_index]);
        }

        /// <summary>
        /// Applies DestroyEntity's steps to each index below the count read at the start.
        /// </summary>
        public static void DestroyAllEntities(Platform platform)
        {
            int num_entities = Entities.Count;

            for (int i = 0; i < num_entities; ++i)
            {
                Entities[i].IsDead = true;
                Entities.DeleteObject(Entities[i]);
            }
        }

        /// <summary>
        /// Builds a fresh state through the updater's Initialize and stores it at the same index.
        /// It keeps the index, updater, asset, layer order, FlipX and GUID, and takes the new
        /// position and overrides.
        /// </summary>
        public static void ResetEntity(int entity_index, int x, int y, EntityOverrides overrides, Platform platform)
        {
            EntityState state = Entities[entity_index];

            int updater_index = state.UpdaterIndex;

            EntityState new_state = EntityUpdaters[updater_index].Initializer(AssetManager.EntityAssets[state.EntityPropsIndex].Props, overrides, platform);

            new_state.EntityIndex = entity_index;
            new_state.UpdaterIndex = updater_index;
            new_state.EntityPropsIndex = state.EntityPropsIndex;

            new_state.XPos = x;
            new_state.YPos = y;

            new_state.LayerOrder = state.LayerOrder;
            new_state.FlipX = state.FlipX;
            new_state.GUID = state.GUID;

            Entities.Set(new_state, entity_index);
        }

        /// <summary>
        /// Hashes the name the same way EntityAsset.TriggerEvent hashes its event names, and passes
        /// -1 as receiver_id.
        /// </summary>
        public static void TriggerEntityEvent(string event_name, int source_entity, EntityState state, Platform platform)
        {
            int event_id = event_name.GetHashCode();

            TriggerEntityEvent(event_id, -1, source_entity, state, platform);
        }

        /// <summary>
        /// The asset's own event actions, such as sounds, run before the updater's EventHandler,
        /// which is skipped when the type has none.
        /// </summary>
        public static void TriggerEntityEvent(int event_id, int receiver_id, int source_entity, EntityState state, Platform platform)
        {
            EntityAsset asset = AssetManager.EntityAssets[state.EntityPropsIndex];
            asset.TriggerEvent(event_id, state, platform);

            if (EntityUpdaters[state.UpdaterIndex].EventHandler != null)
            {
                EntityUpdaters[state.UpdaterIndex].EventHandler(event_id, receiver_id, source_entity, state, asset.Props, platform);
            }
        }

        /// <summary>
        /// UpdaterNameHash comes from the short type name, so class_name must leave out the
        /// namespace; returns -1 when nothing matches.
        /// </summary>
        public static int GetUpdaterInfoIndex(string class_name)
        {
            int class_name_hash = class_name.GetHashCode();
            int num_updaters = EntityUpdaters.Count;

            for (int i = 0; i < num_updaters; ++i)
            {
                if (EntityUpdaters[i].UpdaterNameHash == class_name_hash)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Each of Update, Initialize, Draw, EventHandler, Destroy and InitializeOverrides is
        /// optional and stays null when absent. Registering a type twice adds a second entry, and
        /// name lookups always take the first.
        /// </summary>
        public static void RegisterUpdater(Type updater_type, Type properties_type, Type overrides_type)
        {
            EntityUpdaterInfo info = new EntityUpdaterInfo();

            info.UpdaterName = updater_type.Name;
            info.UpdaterNameHash = updater_type.Name.GetHashCode();

            try
            {
                System.Reflection.MethodInfo update_method = updater_type.GetMethod("Update");
                if (update_method != null)
                {
                    // CreateDelegate throws if a signature does not match, and the catch then
                    // drops the whole updater without registering it and writes why to the console.
                    info.Updater = System.Delegate.CreateDelegate(typeof(EntityUpdater), update_method) as EntityUpdater;
                }

                System.Reflection.MethodInfo initializer_method = updater_type.GetMethod("Initialize");
                if (initializer_method != null)
                {
                    info.Initializer = System.Delegate.CreateDelegate(typeof(EntityStateInitializer), initializer_method) as EntityStateInitializer;
                }

                System.Reflection.MethodInfo drawer_method = updater_type.GetMethod("Draw");
                if (drawer_method != null)
                {
                    info.Drawer = System.Delegate.CreateDelegate(typeof(EntityDrawer), drawer_method) as EntityDrawer;
                }

                System.Reflection.MethodInfo event_reciever_method = updater_type.GetMethod("EventHandler");
                if (event_reciever_method != null)
                {
                    info.EventHandler = System.Delegate.CreateDelegate(typeof(EntityEventHandler), event_reciever_method) as EntityEventHandler;
                }

                System.Reflection.MethodInfo destroyer_method = updater_type.GetMethod("Destroy");
                if (destroyer_method != null)
                {
                    info.Destroyer = System.Delegate.CreateDelegate(typeof(EntityDestroyer), destroyer_method) as EntityDestroyer;
                }

                System.Reflection.MethodInfo overrides_initializer_method = updater_type.GetMethod("InitializeOverrides");
                if (overrides_initializer_method != null)
                {
                    info.OverridesInitializer = System.Delegate.CreateDelegate(typeof(EntityOverridesInitializer), overrides_initializer_method) as EntityOverridesInitializer;
                }

                info.PropertiesType = properties_type;

                info.OverridesType = overrides_type;

                EntityUpdaters.Add(info);
            }
            catch (Exception e)
            {
                string err = e.ToString();
                Console.WriteLine("Updater " + info.UpdaterName + " not registered: " + err);
            }
        }

        /// <summary>
        /// Fills m_update_list so every entity comes after its UpdateParent. When the entity at
        /// index has an unvisited parent, it is swapped with the one at search, which steps
        /// backward and resets to end once it reaches index. Example with entity 0 whose parent is
        /// 2: [0,1,2] becomes [2,1,0], 2 and 1 are accepted, and 0 stays last, after its parent.
        /// Needs at least one entity, which UpdateEntities ensures.
        /// </summary>
        static void CreateUpdateList()
        {
            int num_entities = Entities.Count;

            int[] update_list = new int[num_entities];
            bool[] visited = new bool[num_entities];

            // The following loop is an Iterative depth first post-order traversal the update
            // tree, using the sort forest technique for in place execution

            for (int i = 0; i < num_entities; ++i)
            {
                update_list[i] = i;
            }

            int end = num_entities - 1;
            int index = 0;
            int search = end;

            while (index != end)
            {
                int entity = update_list[index];

                if (index == search)
                {
                    search = end;
                }

                int parent = Entities[entity].UpdateParent.GetEntityIndex();
                if (parent == -1 || visited[parent] == true)
                {
                    update_list[index] = entity;
                    visited[entity] = true;
                    index += 1;
                }
                else
                {
                    int a = update_list[index];
                    update_list[index] = update_list[search];
                    update_list[search] = a;
                    --search;
                }
            }

            m_update_list = update_list;
        }

        /// <summary>
        /// Count and order are fixed before the loop, so entities added during an Update wait for
        /// the next call. Entries with EntityPropsIndex -1 or no Update method are skipped.
        /// </summary>
        public static void UpdateEntities(Platform platform)
        {
            int num_entities = Entities.Count;

            if (num_entities == 0)
                return;

            // Create an update list ordered based on the Update Forest
            CreateUpdateList();

            for (int entity_index = 0; entity_index < num_entities; ++entity_index)
            {
                int list_index = m_update_list[entity_index];

                EntityState state = Entities[list_index];

                int entity_asset_index = Entities[list_index].EntityPropsIndex;
                if (entity_asset_index == -1)
                {
                    continue;
                }

                EntityProperties entity_properties = AssetManager.EntityAssets[entity_asset_index].Props;

                if (EntityUpdaters[state.UpdaterIndex].Updater != null)
                {
                    EntityUpdaters[state.UpdaterIndex].Updater(state, entity_properties, platform);
                }
            }
        }

        /// <summary>
        /// A non-null result from UpdateObjectList is an old-to-new index map. Applying it to
        /// EntityReferences keeps references on the same entities across the renumbering.
        /// </summary>
        public static void FinalizeEntityDeletes(Platform platform)
        {
            int num_entities = Entities.Count;

            int [] remap_list = Entities.UpdateObjectList(platform);

            if (remap_list != null)
            {
                EntityReferences.RemapObjects(remap_list);

                // Reset the index values for all the entities if any entity was deleted
                num_entities = Entities.Count;
                for (int i = 0; i < num_entities; ++i)
                {
                    Entities[i].EntityIndex = i;
                }
            }
        }

        /// <summary>
        /// Packs LayerOrder into the high 32 bits and the entity index into the low 32, so one
        /// Array.Sort orders by layer and then by index: layer 2 at index 5 gives (2 &lt;&lt; 32) +
        /// 5 = 8589934597. The mask makes a negative LayerOrder sort after every non-negative one.
        /// Returns null when there are no entities.
        /// </summary>
        public static long[] SortEntities()
        {
            if (Entities.Count == 0)
                return null;

            long[] sorted_entities = new long[Entities.Count];

            int num_entities = Entities.Count;

            for (int i = 0; i < num_entities; ++i)
            {
                sorted_entities[i] = (i & 0x00000000FFFFFFFFL) + ((Entities[i].LayerOrder & 0x00000000FFFFFFFFL) << 32);
            }

            Array.Sort(sorted_entities);

            return sorted_entities;
        }

        // ret = sorted index at which drawing stopped
        public static int DrawEntities(Platform platform, long[] sorted_entities, int draw_start, int draw_end)
        {
            int num_entities = Entities.Count;

            for (int i = draw_start; i < num_entities; ++i)
            {
                int index = (int)(sorted_entities[i] & 0x00000000FFFFFFFFL);

                EntityState state = Entities[index];

                int entity_asset_index = state.EntityPropsIndex;
                if (entity_asset_index == -1)
                {
                    continue;
                }

                EntityProperties entity_properties = AssetManager.EntityAssets[entity_asset_index].Props;

                if (state.LayerOrder >= draw_end)
                {
                    return i;
                }

                if (EntityUpdaters[state.UpdaterIndex].Drawer == null)
                {
                    DefaultDrawEntity(state, platform);
                }
                else
                {
                    EntityUpdaters[state.UpdaterIndex].Drawer(state, entity_properties, platform);
                }
            }

            return num_entities;
        }

        /// <summary>
        /// Used when an updater has no Draw: draws the current frame at the entity position with
        /// its FlipX. Does nothing if GetAnim returns null or the frame's bucket fails to bind.
        /// </summary>
        public static void DefaultDrawEntity(EntityState state, Platform platform)
        {
            SpriteAsset sprite_asset = state.GetSpriteAsset();

            TextureFrame[] anim = sprite_asset.GetAnim(state.AnimIndex);
            if (anim == null)
            {
                return;
            }

            ulong bucket_id = sprite_asset.GetBucketIdForFrame(ref anim[state.AnimFrame]);
            if (sprite_asset.BindBucketId(platform, bucket_id))
            {
                DrawUtil.DrawFrame(platform, state.XPos, state.YPos, state.FlipX, false, ref anim[state.AnimFrame]);
            }
        }

        /// <summary>
        /// Uses the same short-name hash lookup as GetUpdaterInfoIndex, with the base
        /// EntityProperties type as the fallback.
        /// </summary>
        public static Type GetPropertiesTypeForUpdater(string class_name)
        {
            int class_name_hash = class_name.GetHashCode();
            int num_updaters = EntityUpdaters.Count;

            for (int i = 0; i < num_updaters; ++i)
            {
                if (EntityUpdaters[i].UpdaterNameHash == class_name_hash)
                {
                    return EntityUpdaters[i].PropertiesType;
                }
            }

            return typeof(EntityProperties);
        }

        /// <summary>
        /// Creates the updater's overrides type through its parameterless constructor and lets
        /// InitializeOverrides fill defaults from props when present. X and Y are set last, so they
        /// replace anything it set. Returns null when props is null or the updater is not
        /// registered.
        /// </summary>
        public static EntityOverrides GetDefaultOverridesForUpdater(EntityProperties props, int x, int y)
        {
            // Default properties when no extended type exists
            if (props == null)
            {
                return null;
            }

            int class_name_hash = props.Updater.GetHashCode();
            int index = -1;
            int num_updaters = EntityUpdaters.Count;

            for (int i = 0; i < num_updaters; ++i)
            {
                if (EntityUpdaters[i].UpdaterNameHash == class_name_hash)
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
            {
                return null;
            }

            Type overrides_type = EntityUpdaters[index].OverridesType;

            EntityOverrides ret = Activator.CreateInstance(overrides_type) as EntityOverrides;

            if (EntityUpdaters[index].OverridesInitializer != null)
            {
                EntityUpdaters[index].OverridesInitializer(ret, props);
            }

            ret.X = x;
            ret.Y = y;

            return ret;
        }

        /// <summary>
        /// Compares against the asset Name hash, so with several instances of one asset the lowest
        /// list index is returned.
        /// </summary>
        public static EntityState FindEntity(string entity_name)
        {
            int entity_name_hash = entity_name.GetHashCode();

            int num_entities = Entities.Count;

            for (int i = 0; i < num_entities; ++i)
            {
                EntityAsset entity_asset = AssetManager.EntityAssets[Entities[i].EntityPropsIndex];

                int asset_name_hash = entity_asset.NameHash;

                if (entity_name_hash == asset_name_hash)
                {
                    return Entities[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Box values are relative to the entity, and End values get +1, treating them as
        /// inclusive: a box from 0 to 15 at XPos 100 spans 100 to 116. The shader is reset to
        /// Default afterward.
        /// </summary>
        public static void DrawEntityMoveBox(EntityState state, Platform platform)
        {
            TestBox box;
            state.GetMoveBox(out box);

            platform.SetShader(Shader.Quad);
            platform.SetShaderColor(0.9f, 0.9f, 0.8f, 0.9f);
            platform.DrawQuad(box.StartX + state.XPos, box.StartY + state.YPos, box.EndX + state.XPos + 1, box.EndY + state.YPos + 1);
            platform.SetShader(Shader.Default);
        }
    }
}
