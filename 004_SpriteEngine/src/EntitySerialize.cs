/*
 * Saves every entity into one binary stream and rebuilds them from it. Each record holds the
 * entity asset path, then each public read/write property of a supported primitive or string type,
 * then each public field holding an asset reference (stored as its path) or entity references
 * (stored as GUIDs). Members go in reflection order, so reader and writer must visit them
 * identically. Restoring first recreates all entities while collecting their GUIDs in one list. A
 * second pass then maps GUIDs to the new entity indexes, because a referenced entity may come
 * later in the stream than the entity pointing at it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace SpriteEngine
{
    public static class EntitySerialize
    {
        /// <summary>
        /// Records are written back to back with no count or header; the reader stops at the
        /// stream's end. The returned stream is left positioned after the last record.
        /// </summary>
        public static MemoryStream SerializeAllEntities()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            int count = EntityManager.Entities.Count;
            for (int i = 0; i < count; i++)
            {
                SerializeEntity(EntityManager.Entities[i], writer);
            }

            return stream;
        }

        /// <summary>
        /// Replaces every existing entity with the stream's contents. The stream is rewound first,
        /// so it can come straight from SerializeAllEntities.
        /// </summary>
        public static void DeserializeAllEntities(MemoryStream stream, Platform platform)
        {
            // The GUID walk below expects the entity list to hold only restored entities, in read
            // order, which is why old entities are destroyed and their deletion finalized before
            // any record is read.
            EntityManager.DestroyAllEntities(platform);
            EntityManager.FinalizeEntityDeletes(platform);
            
            // Every entity-reference GUID read from the stream, in read order across all entities;
            // ResolveGuids consumes it in that same order.
            List<ulong> guid_lookup = new List<ulong>();

            stream.Position = 0;

            BinaryReader reader = new BinaryReader(stream);

            while(stream.Position < stream.Length)
            {
                DeserializeEntity(reader, guid_lookup, platform);
            }

            // all new entities have been added so find the highest entity index available
            // and build a look up table for looking up guid entity indexes

            Dictionary<ulong, int> guid_entity_lookup = new Dictionary<ulong, int>();

            int count = EntityManager.Entities.Count;
            for(int i = 0; i < count; i++)
            {
                // Maps each restored entity's GUID to its list index; Dictionary.Add throws if two
                // entities share a GUID.
                guid_entity_lookup.Add(EntityManager.Entities[i].GUID, i);
            }

            // Running position in the GUID list, carried from one entity to the next. Example: if
            // entity 0 has one single reference and entity 1 an array of three, entity 0 uses
            // entry 0 and entity 1 uses entries 1 to 3.
            int guid_index = 0;

            for (int i = 0; i < count; i++)
            {
                guid_index = ResolveGuids(EntityManager.Entities[i], guid_index, guid_lookup, guid_entity_lookup);
            }
        }

        // save all entity data to a memory stream
        public static void SerializeEntity(EntityState state, BinaryWriter writer)
        {
            // write entity properties path
            writer.Write(AssetManager.EntityAssets[state.EntityPropsIndex].AssetPath);

            // write all properties
            // write all string path/strings
            // write all static entity references as guids

            Type type = state.GetType();

            // Only properties with both a getter and a setter are written, because the reader must
            // set them back. Properties of unsupported types are skipped on both sides and so are
            // not restored.
            foreach (PropertyInfo item in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!item.CanRead || !item.CanWrite)
                {
                    continue;
                }

                object val = item.GetValue(state, null);

                // Each supported type is written at its binary size. Adding a type here needs the
                // matching read at the same place in DeserializeEntity's chain.
                if (item.PropertyType == typeof(sbyte))
                {
                    writer.Write((sbyte)val);
                }
                else if (item.PropertyType == typeof(byte))
                {
                    writer.Write((byte)val);
                }
                else if (item.PropertyType == typeof(int))
                {
                    writer.Write((int)val);
                }
                else if (item.PropertyType == typeof(uint))
                {
                    writer.Write((uint)val);
                }
                else if (item.PropertyType == typeof(short))
                {
                    writer.Write((short)val);
                }
                else if (item.PropertyType == typeof(ushort))
                {
                    writer.Write((ushort)val);
                }
                else if (item.PropertyType == typeof(long))
                {
                    writer.Write((long)val);
                }
                else if (item.PropertyType == typeof(ulong))
                {
                    writer.Write((ulong)val);
                }
                else if (item.PropertyType == typeof(float))
                {
                    writer.Write((float)val);
                }
                else if (item.PropertyType == typeof(double))
                {
                    writer.Write((double)val);
                }
                else if (item.PropertyType == typeof(char))
                {
                    writer.Write((char)val);
                }
                else if (item.PropertyType == typeof(bool))
                {
                    writer.Write((bool)val);
                }
                else if(item.PropertyType == typeof(string))
                {
                    // A presence flag comes first because BinaryWriter can't write null: true is
                    // followed by the text, and false stands alone for a null string.
                    if((string)val != null)
                    {
                        writer.Write(true);
                        writer.Write((string)val);
                    }
                    else
                    {
                        writer.Write(false);
                    }
                }
            }

            // Fields are walked after all properties. Only AssetGameplayReference<> fields and
            // EntityReference or EntityReference[] fields produce output.
            foreach (FieldInfo item in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // is it a generic type?
                if(item.FieldType.IsGenericType)
                {
                    // The asset index is fetched by reflection because the generic argument is
                    // only known at run time. The asset's path is written, or an empty string when
                    // no asset is held.
                    if(item.FieldType.GetGenericTypeDefinition() == typeof(AssetGameplayReference<>))
                    {
                        // get the stored type
                        Type stored_type = item.FieldType.GetGenericArguments()[0];
                        MethodInfo method = item.FieldType.GetMethod("GetAssetIndex");
                        int asset_index = (int)method.Invoke(item.GetValue(state), null);
                        
                        if (asset_index != -1)
                        {
                            Asset asset = AssetManager.GetAssetFromIndex(stored_type, asset_index);
                            writer.Write(asset.AssetPath);
                        }
                        else
                        {
                            writer.Write("");
                        }
                    }
                }
                // References are stored by GUID, not list index, because indexes change when
                // entities are recreated; a reference resolving to no entity is written as 0.
                if(item.FieldType == typeof(EntityReference) || item.FieldType == typeof(EntityReference[]))
                {
                    // ok it's an array of entity references so write the guids
                    if(item.FieldType.IsArray)
                    {
                        EntityReference[] refs = (EntityReference[])item.GetValue(state);
                        // The length prefix tells the reader how many GUIDs follow.
                        writer.Write(refs.Length);
                        for(int i = 0; i < refs.Length; i++)
                        {
                            int index = refs[i].GetEntityIndex();
                            if (index != -1)
                            {
                                writer.Write(EntityManager.Entities[index].GUID);
                            }
                            else
                            {
                                writer.Write((UInt64)0);
                            }
                        }
                    }
                    else
                    {
                        EntityReference refs = (EntityReference)item.GetValue(state);
                        int index = refs.GetEntityIndex();

                        if (index != -1)
                        {
                            writer.Write(EntityManager.Entities[index].GUID);
                        }
                        else
                        {
                            writer.Write((UInt64)0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads one record and returns the entity it creates. The entity asset named by the saved
        /// path must already be loaded, since only its hash is looked up. Entity references are not
        /// set here: their GUIDs are appended to guid_lookup for ResolveGuids to handle once every
        /// entity exists.
        /// </summary>
        public static EntityState DeserializeEntity(BinaryReader reader, List<ulong> guid_lookup, Platform platform)
        {
            string ent_key = reader.ReadString();
            int prop_index = AssetManager.EntityAssets.FindAsset(Sprite.SpriteHash.FileNameHash(ent_key));

            // Created at position 0, 0 on layer 0 with its updater's default overrides; the saved
            // properties then overwrite its state.
            EntityState state = EntityManager.CreateEntity(prop_index, 0, 0, 0, EntityManager.GetDefaultOverridesForUpdater(AssetManager.EntityAssets[prop_index].Props, 0, 0), platform);

            // read all properties
            // read all string path/strings
            // read all static entity references as guids

            Type type = state.GetType();

            foreach (PropertyInfo item in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Mirrors SerializeEntity's filter and type chain exactly; any difference shifts
                // every later read in the record.
                if (!item.CanRead || !item.CanWrite)
                {
                    continue;
                }

                if (item.PropertyType == typeof(sbyte))
                {
                    item.SetValue(state, reader.ReadSByte(), null);
                }
                else if (item.PropertyType == typeof(byte))
                {
                    item.SetValue(state, reader.ReadByte(), null);
                }
                else if (item.PropertyType == typeof(int))
                {
                    item.SetValue(state, reader.ReadInt32(), null);
                }
                else if (item.PropertyType == typeof(uint))
                {
                    item.SetValue(state, reader.ReadUInt32(), null);
                }
                else if (item.PropertyType == typeof(short))
                {
                    item.SetValue(state, reader.ReadInt16(), null);
                }
                else if (item.PropertyType == typeof(ushort))
                {
                    item.SetValue(state, reader.ReadUInt16(), null);
                }
                else if (item.PropertyType == typeof(long))
                {
                    item.SetValue(state, reader.ReadInt64(), null);
                }
                else if (item.PropertyType == typeof(ulong))
                {
                    item.SetValue(state, reader.ReadUInt64(), null);
                }
                else if (item.PropertyType == typeof(float))
                {
                    item.SetValue(state, reader.ReadSingle(), null);
                }
                else if (item.PropertyType == typeof(double))
                {
                    item.SetValue(state, reader.ReadDouble(), null);
                }
                else if (item.PropertyType == typeof(char))
                {
                    item.SetValue(state, reader.ReadChar(), null);
                }
                else if (item.PropertyType == typeof(bool))
                {
                    item.SetValue(state, reader.ReadBoolean(), null);
                }
                else if (item.PropertyType == typeof(string))
                {
                    // Reads the presence flag written before each string; false restores null.
                    if(reader.ReadBoolean())
                    {
                        item.SetValue(state, reader.ReadString(), null);
                    }
                    else
                    {
                        item.SetValue(state, null, null);
                    }
                }
            }

            foreach (FieldInfo item in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // is it a generic type?
                if (item.FieldType.IsGenericType)
                {
                    if (item.FieldType.GetGenericTypeDefinition() == typeof(AssetGameplayReference<>))
                    {
                        string key = reader.ReadString();

                        // An empty path means no asset was held, so the field keeps what the new
                        // entity started with.
                        if (key == null || key.Length == 0)
                        {
                            continue;
                        }

                        Type stored_type = item.FieldType.GetGenericArguments()[0];
                        // CreateReference is invoked on the object the field currently holds, with
                        // the platform and the saved path as arguments.
                        MethodInfo method = item.FieldType.GetMethod("CreateReference");

                        object[] args = { platform, key };

                        method.Invoke(item.GetValue(state), args);
                    }
                }
                if (item.FieldType == typeof(EntityReference) || item.FieldType == typeof(EntityReference[]))
                {
                    // ok it's an array of entity references so read the guids
                    if (item.FieldType.IsArray)
                    {
                        int count = reader.ReadInt32();
                        // A fresh array of default, invalid references is stored now so that
                        // ResolveGuids can fill those same slots later.
                        EntityReference[] refs = new EntityReference[count];

                        for (int i = 0; i < refs.Length; i++)
                        {
                              guid_lookup.Add(reader.ReadUInt64());
                        }

                        item.SetValue(state, refs);
                    }
                    else
                    {
                        // The single field is left as created; only its GUID is queued.
                        guid_lookup.Add(reader.ReadUInt64());
                    }
                }
            }

            return state;
        }

        // if we find a guid we have to resolve that but we also have to update the guid list as new guids will probably fall between
        // this sequence of guids
        public static int ResolveGuids(EntityState state, int guid_index, List<ulong> guid_list, Dictionary<ulong, int> guid_lookup)
        {
            // Takes one GUID per reference field or array element, starting at guid_index and in
            // the order DeserializeEntity read them, and returns the position just past the last
            // one used. A GUID not found in guid_lookup leaves that reference unset but still uses
            // up its list entry.
            Type type = state.GetType();

            foreach (FieldInfo item in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (item.FieldType == typeof(EntityReference) || item.FieldType == typeof(EntityReference[]))
                {
                    // ok it's an array of entity references so resolve each guid
                    if (item.FieldType.IsArray)
                    {
                        EntityReference[] refs = (EntityReference[])item.GetValue(state);
                        for (int i = 0; i < refs.Length; i++)
                        {
                            ulong guid = guid_list[guid_index];
                            guid_index++;

                            int index;
                            if (guid_lookup.TryGetValue(guid, out index))
                            {
                                // Array elements are the structs themselves, so they change in
                                // place; the array is then written back to the field.
                                refs[i].CreateReference(index);
                            }
                        }
                        item.SetValue(state, refs);
                    }
                    else
                    {
                        ulong guid = guid_list[guid_index];
                        guid_index++;

                        int index;
                        if (guid_lookup.TryGetValue(guid, out index))
                        {
                            // GetValue returns a boxed copy of a struct field, so a new reference
                            // is built and written back with SetValue. When the GUID isn't found,
                            // the field keeps its value from creation.
                            EntityReference refs = new EntityReference();
                            refs.CreateReference(index);

                            item.SetValue(state, refs);
                        }
                    }
                }
            }
            return guid_index;
        }
    }
}
