/*
 * Holds a handle to an entity through EntityManager's reference table rather than through the
 * entity's list index. A lookup goes from reference slot to current entity index to state, and
 * yields -1 or null once the table no longer maps the slot. Because this is a struct, each copy
 * carries its own slot and valid flag; destroying the reference through one copy leaves the other
 * copies still marked valid.
 */
namespace SpriteEngine
{
    public struct EntityReference
    {
        private int m_reference_index;
        /// <summary>
        /// True while m_reference_index names a slot this value registered; the index means nothing
        /// when this is false.
        /// </summary>
        private bool m_valid;

        // creates a new entity and returns a reference to it
        public bool CreateEntity(string entity_name, int x, int y, int layer_order, EntityOverrides overrides, Platform platform)
        {
            EntityState state = EntityManager.CreateEntity(entity_name, x, y, layer_order, overrides, platform);
            if (state == null)
            {
                return false;
            }
            CreateReference(state);
            return true;
        }

        /// <summary>
        /// Any slot held before is released first, so reusing a reference never leaves its old slot
        /// registered.
        /// </summary>
        public void CreateReference(int entity_index)
        {
            if (m_valid)
            {
                DestroyReference();
            }
            m_reference_index = EntityManager.EntityReferences.CreateReference(entity_index);
            m_valid = true;
        }

        /// <summary>
        /// A null state still releases the old slot and leaves the reference invalid.
        /// </summary>
        public void CreateReference(EntityState state)
        {
            if (m_valid)
            {
                DestroyReference();
            }
            if(state != null)
            {
                m_reference_index = EntityManager.EntityReferences.CreateReference(state.EntityIndex);
                m_valid = true;
            }
        }

        // removes all references to all entities and deletes entity
        public void DestroyEntity(Platform platform)
        {
            // Does nothing when the reference is invalid or no longer resolves to an entity.
            int index = GetEntityIndex();
            if (index != -1)
            {
                EntityManager.DestroyEntity(platform, index);
            }
        }

        public void DestroyReference()
        {
            if (!m_valid)
            {
                return;
            }

            EntityManager.EntityReferences.DestroyReference(m_reference_index);
            m_valid = false;
        }

        public EntityState GetEntityState()
        {
            if (!m_valid)
            {
                return null;
            }

            int object_index = EntityManager.EntityReferences.GetObjectIndex(m_reference_index);
            if (object_index == -1)
            {
                return null;
            }

            return EntityManager.Entities[object_index];
        }

        public int GetEntityIndex()
        {
            if (!m_valid)
            {
                return -1;
            }

            return EntityManager.EntityReferences.GetObjectIndex(m_reference_index);
        }

        public bool IsValid()
        {
            return m_valid;
        }
    }
}
