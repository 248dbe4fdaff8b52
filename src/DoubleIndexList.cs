/*
 * Two-level lookup in which the outer dictionary maps a group key to an inner dictionary of key to
 * value. GetGroup creates a missing group by default, and Add relies on that, so adding a value
 * always leaves its group in place. GetValue, ContainsKey and EnumerateGroup only read and never
 * create groups, and GetValue returns DefaultValue for a missing pair.
 */
using System;
using System.Collections.Generic;

namespace RaldaNo
{
    /// <summary>
    /// Represents Index Dictionaty Key1-Key2-Value where value type is not required to be a class
    /// </summary>
    /// <typeparam name="GKey"></typeparam>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public class DoubleIndexList<GKey, TKey, TValue>
    {
        private readonly Dictionary<GKey, Dictionary<TKey, TValue>> m_Dict = new Dictionary<GKey, Dictionary<TKey, TValue>>();

        public TValue DefaultValue { get; }

        /// <summary>
        /// For example, new DoubleIndexList&lt;string, int, int&gt;(-1) makes GetValue return -1
        /// for any absent group or key.
        /// </summary>
        public DoubleIndexList(TValue defaultValue = default(TValue))
        {
            DefaultValue = defaultValue;
        }
        /// <summary>
        /// Counts groups, not values: a group created empty by GetGroup makes IsEmpty false while
        /// Count() returns 0.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return m_Dict.Count == 0;
            }
        }

        public int CountGroups
        {
            get
            {
                return m_Dict.Count;
            }
        }

        public IEnumerable<GKey> GetGroupKeys()
        {
            foreach (var kv in m_Dict)
            {
                yield return kv.Key;
            }
        }

        /// <summary>
        /// Returns the live inner dictionary, so writes to it show up in later lookups. With
        /// createIfMissing false, a missing group gives null and nothing is stored.
        /// </summary>
        public Dictionary<TKey, TValue> GetGroup(GKey key, bool createIfMissing = true)
        {
            if (m_Dict.ContainsKey(key))
            {
                return m_Dict[key];
            }
            if (createIfMissing)
            {
                var section = new Dictionary<TKey, TValue>();
                m_Dict[key] = section;
                return section;
            }
            return null;
        }

        public void Add(GKey gKey, TKey key, TValue value)
        {
            var list = GetGroup(gKey, true);
            // The first value stored for a key is kept: Add(g, k, 1) followed by Add(g, k, 2)
            // leaves 1. Writing through GetGroup(g)[k] is the way to overwrite a value.
            if (!list.ContainsKey(key))
            {
                list[key] = value;
            }
        }

        public TValue GetValue(GKey gKey, TKey key)
        {
            return !m_Dict.ContainsKey(gKey) || !m_Dict[gKey].ContainsKey(key) ? DefaultValue : m_Dict[gKey][key];
        }

        /// <summary>
        /// gets total count of elements
        /// </summary>
        /// <returns></returns>
        public int Count()
        {
            // Recomputed on each call by summing the group sizes, for example groups of 2 and 3
            // give 5.
            int iReturn = 0;
            foreach (var group in m_Dict.Values)
            {
                iReturn += group.Count;
            }
            return iReturn;
        }

        /// <summary>
        /// Checks if the group exists
        /// </summary>
        /// <param name="gKey"></param>
        /// <returns></returns>
        public bool ContainsKey(GKey gKey)
        {
            return m_Dict.ContainsKey(gKey);
        }

        /// <summary>
        /// checks if the value exists
        /// </summary>
        /// <param name="gKey"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(GKey gKey, TKey key)
        {
            return m_Dict.ContainsKey(gKey) && m_Dict[gKey].ContainsKey(key);
        }

        public void Clear()
        {
            m_Dict.Clear();
        }

        /// <summary>
        /// This public method lets foreach run over the class directly, yielding values group by
        /// group.
        /// </summary>
        public IEnumerator<TValue> GetEnumerator()
        {
            foreach (var section in m_Dict)
            {
                foreach (var kvp in section.Value)
                {
                    yield return kvp.Value;
                }
            }
        }

        public IEnumerable<TValue> EnumerateGroup(GKey gKey)
        {
            // A missing group yields nothing and is not created.
            if (m_Dict.ContainsKey(gKey))
            {
                foreach (var kv in m_Dict[gKey])
                {
                    yield return kv.Value;
                }
            }
        }
    }
}
