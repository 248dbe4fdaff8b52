/*
 * Groups values on two levels: an outer key selects a group, and an inner key selects a list
 * within that group. Each list keeps its values in insertion order and allows duplicates. Add and
 * both GetGroup overloads create missing groups and lists unless told not to, and they hand out
 * the stored objects themselves. Enumeration flattens every group and list in dictionary order.
 */
using System.Collections;
using System.Collections.Generic;

namespace RaldaNo
{
    /// <summary>
    /// A Dictionary of Dictionaries of Lists
    /// </summary>
    public class GrouppedIndexedList<GKey, TKey, TValue> : IEnumerable<TValue>
    {
        /// <summary>
        /// Outer key maps to an inner dictionary, and inner key maps to the list of values.
        /// </summary>
        private readonly Dictionary<GKey, Dictionary<TKey, List<TValue>>> m_Dict = new Dictionary<GKey, Dictionary<TKey, List<TValue>>>();

        public bool IsEmpty => m_Dict.Count == 0;

        public void Add(GKey gKey, TKey key, TValue value)
        {
            // The group is always created when absent, so Add works for a new outer key.
            var grp = GetGroup(gKey);

            if (grp.ContainsKey(key))
            {
                grp[key].Add(value);
            }
            else
            {
                grp[key] = new List<TValue> {value};
            }
        }

        public IEnumerable<GKey> GetGroupKeys()
        {
            foreach (var kvp in m_Dict)
            {
                yield return kvp.Key;
            }
        }

        /// <summary>
        /// With the default createIfMissing of true, looking up an unknown key also stores an empty
        /// group. That makes IsEmpty false and raises CountGroups by one.
        /// </summary>
        public Dictionary<TKey, List<TValue>> GetGroup(GKey key, bool createIfMissing = true)
        {
            if (m_Dict.ContainsKey(key))
            {
                return m_Dict[key];
            }

            if (!createIfMissing)
            {
                return null;
            }

            var grp = new Dictionary<TKey, List<TValue>>();
            m_Dict[key] = grp;

            return grp;
        }

        public List<TValue> GetGroup(GKey gKey, TKey key, bool createIfMissing = true)
        {
            // The same flag governs both levels: false creates neither the group nor the list,
            // while true creates whichever is missing.
            var grp = GetGroup(gKey, createIfMissing);
            if (grp == null)
            {
                return null;
            }
            
            if (grp.ContainsKey(key))
            {
                return grp[key];
            }

            if (!createIfMissing)
            {
                return null;
            }

            var objs = new List<TValue>();
            grp[key] = objs;

            return objs;
        }

        public int CountGroups
        {
            get { return m_Dict.Count; }
        }

        public int Count(GKey gKey, TKey key)
        {
            if (m_Dict.ContainsKey(gKey))
            {
                // Gives 0 for an unknown outer or inner key and, unlike GetGroup, creates nothing.
                return m_Dict[gKey].ContainsKey(key) ? m_Dict[gKey][key].Count : 0;
            }

            return 0;
        }

        public bool ContainsKey(GKey gKey)
        {
            return m_Dict.ContainsKey(gKey);
        }

        public bool ContainsKey(GKey gKey, TKey key)
        {
            return m_Dict.ContainsKey(gKey) && m_Dict[gKey].ContainsKey(key);
        }

        public void Clear()
        {
            // Every list is cleared before the outer dictionary is emptied, so a list a caller got
            // earlier from GetGroup also ends up empty.
            foreach (var dict in m_Dict.Values)
            {
                foreach (var list in dict.Values)
                {
                    list.Clear();
                }
            }
            m_Dict.Clear();
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            // Yields values group by group and list by list; empty lists contribute nothing.
            foreach (var grp in m_Dict)
            {
                foreach (var objs in grp.Value)
                {
                    foreach (var obj in objs.Value)
                    {
                        yield return obj;    
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Yields each inner list across all groups, including empty ones that GetGroup created.
        /// </summary>
        public IEnumerable<List<TValue>> EnumerateAllGroups()
        {
            foreach (var grp in m_Dict)
            {
                foreach (var objs in grp.Value)
                {
                    yield return objs.Value;   
                }
            }
        }

        /// <summary>
        /// An unknown outer key yields nothing and, unlike GetGroup, adds no group.
        /// </summary>
        public IEnumerable<List<TValue>> EnumerateGroup(GKey gKey)
        {
            if (m_Dict.ContainsKey(gKey))
            {
                foreach (var objs in m_Dict[gKey])
                {
                    yield return objs.Value;   
                }
            }
        }
    }
}
