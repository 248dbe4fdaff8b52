/*
 * Groups values into lists by key. A list is created on the first Add for a key, keeps values in
 * insertion order and allows duplicates. Enumeration yields each key together with its live list.
 * GetGroup hands out the same stored list and creates an empty one for an unknown key unless told
 * not to.
 */
using System.Collections;
using System.Collections.Generic;


namespace RaldaNo
{
    /// <summary>
    /// A Dictionary of Lists
    /// </summary>
    public class GrouppedList<TKey, TValue> : IEnumerable<KeyValuePair<TKey, List<TValue>>>
    {
        private readonly Dictionary<TKey, List<TValue>> m_Dict = new Dictionary<TKey,List<TValue>>();

        public IEnumerable<TKey> Keys => m_Dict.Keys;

        public bool IsEmpty => m_Dict.Count == 0;

        public void Add(TKey key, TValue value)
        {
            if (m_Dict.ContainsKey(key))
            {
                m_Dict[key].Add(value);
            }
            else
            {
                m_Dict[key] = new List<TValue>(){value};
            }
        }

        public void Remove(TKey key)
        {
            // The list is cleared before its key is removed, so a reference a caller got earlier
            // through GetGroup or enumeration is emptied too.
            if (m_Dict.ContainsKey(key))
            {
                m_Dict[key].Clear();
                m_Dict.Remove(key);
            }
        }

        public bool Remove(TKey key, TValue value)
        {
            // Removes only the first equal value, and the key stays even when its list becomes
            // empty.
            return m_Dict.ContainsKey(key) && m_Dict[key].Remove(value);
        }

        /// <summary>
        /// By default an unknown key stores a new empty list and makes IsEmpty false; pass false to
        /// look without creating.
        /// </summary>
        public List<TValue> GetGroup(TKey key, bool createIfMissing = true)
        {
            if (m_Dict.ContainsKey(key))
            {
                return m_Dict[key];
            }

            if (!createIfMissing)
            {
                return null;
            }

            var objs = new List<TValue>();
            m_Dict[key] = objs;

            return objs;
        }

        public int Count(TKey key)
        {
            return !m_Dict.ContainsKey(key) ? 0 : m_Dict[key].Count;
        }

        public bool ContainsKey(TKey key)
        {
            return m_Dict.ContainsKey(key);
        }

        public void Clear()
        {
            // Every list is cleared first, so lists held by callers are emptied as well.
            foreach (var vals in m_Dict.Values)
            {
                vals.Clear();
            }
            m_Dict.Clear();
        }

        public IEnumerator<KeyValuePair<TKey, List<TValue>>> GetEnumerator()
        {
            return m_Dict.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
