/*
 * Holds objects in a list whose indices other code stores, and removes dead objects in one batch.
 * DeleteObject only flags that a batch is due. UpdateObjectList then destroys and removes every
 * object whose IsDead is set, and returns an array mapping each old index to its new one.
 */
using System.Collections.Generic;

namespace SpriteEngine
{
	public class ObjectList<T> where T : SpriteObject
	{
		protected List<T> m_list = new List<T>();
		protected bool m_has_dead_objects;
		
		public int AddObject(T t)
		{
			m_list.Add(t);
			return m_list.Count - 1;
		}

		/// <summary>
		/// The argument is unused; the object must itself report IsDead for UpdateObjectList to
		/// remove it.
		/// </summary>
		public void DeleteObject(T t)
		{
			m_has_dead_objects = true;
		}

		/// <summary>
		/// For example, [A, dead B, C] gives [0, -1, 1]; remap_index counts original slots while i
		/// steps back after each removal. Null means nothing was flagged.
		/// </summary>
		public int[] UpdateObjectList(Platform platform)
		{
			if (!m_has_dead_objects)
				return null;
			int original_size = m_list.Count;
			int[] remap_array = new int[original_size];
			int new_index = 0;
			int remap_index = 0;
			for (int i = 0; i < m_list.Count; ++i)
			{
				if (m_list[i].IsDead)
				{
					remap_array[remap_index] = -1;
					m_list[i].Destroy(platform);
					m_list.RemoveAt(i);
					i--;
				}
				else
				{
					remap_array[remap_index] = new_index;
					++new_index;
				}
				++remap_index;
			}
			m_has_dead_objects = false;
			return remap_array;
		}

		public void Set(T t, int index)
		{
			m_list[index] = t;
		}

		public T this[int index]
		{
			get { return m_list[index]; }
		}

		public List<T> ObjList
		{
			get { return m_list; }
		}

		public int Count
		{
			get { return m_list.Count; }
		}
	}
}
