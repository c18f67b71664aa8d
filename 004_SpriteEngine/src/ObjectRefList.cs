/*
 * Shares a fixed number of slots among object indices and counts how many holders reference each
 * slot. CreateReference reuses the slot that already holds an index, or else takes the first slot
 * with zero references, and returns -1 when every slot is in use. DestroyReference decrements a
 * slot's count and reports when it reaches zero. The slot index that is returned is what
 * DestroyReference and GetObjectIndex expect.
 */
namespace SpriteEngine
{
    public class ObjectRefList
    {
        private int[] m_indicies;
        private int[] m_ref_counts;

        public ObjectRefList(int count)
        {
            m_indicies = new int[count];
            m_ref_counts = new int[count];

            for(int i = 0; i < m_indicies.Length; ++i)
            {
                // -1 marks a slot that was never used, so an empty slot is not matched for object
                // index 0.
                m_indicies[i] = -1;
            }
        }

        public int CreateReference(int object_index)
        {
            // sneaky, add another reference if there was one already
            // there.
            for(int i = 0; i < m_indicies.Length; ++i)
            {
                // A slot whose count fell to zero keeps its index, so asking for the same object
                // again revives that slot.
                if(object_index == m_indicies[i])
                {
                    m_ref_counts[i]++;
                    return i;
                }
            }
            // look for a slot available
            for (int i = 0; i < m_indicies.Length; ++i)
            {
                if(m_ref_counts[i] == 0)
                {
                    m_ref_counts[i]++;
                    m_indicies[i] = object_index;
                    return i;
                }
            }
            return -1;
        }

        public bool DestroyReference(int reference_index)
        {
            m_ref_counts[reference_index]--;
            if(m_ref_counts[reference_index] == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Slots holding -1 are skipped; released slots with zero references are still remapped, so
        /// their stored index stays in step.
        /// </summary>
        public void RemapObjects(int[] asset_remap)
        {
            for(int i = 0; i < m_indicies.Length; ++i)
            {
                if(m_indicies[i] != -1)
                {
                    m_indicies[i] = asset_remap[m_indicies[i]];
                }
            }
        }

        public int GetObjectIndex(int reference_index)
        {
            return m_indicies[reference_index];
        }
    }
}
