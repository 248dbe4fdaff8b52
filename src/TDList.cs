/*
 * Concrete list of Id-carrying items built on ATDList. Its constructors load arrays through
 * AddArray and other sequences or untyped lists through SetList. AddUnique filters out default
 * items, items without an Id and items for which ContainsKey is true, and otherwise returns the
 * result of Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RaldaNo
{
    public class TDList<T> : ATDList<T> where T : IIdCode
    {
        public TDList()
        {
        }

        public TDList(T[] items)
        {
            AddArray(items);
        }

        public TDList(IEnumerable<T> items)
        {
            SetList(items);
        }

        public TDList(List<T> items)
        {
            SetList(items);
        }

        public TDList(IList items)
        {
            SetList(items);
        }

        public Type ObjType => typeof(T);

        public string ObjTypeName => typeof(T).Name;

        /// <summary>
        /// Hands out m_List itself rather than a copy.
        /// </summary>
        public List<T> List => m_List;

        public static TDList<T> FromIList(IList items)
        {
            return new TDList<T>(items);
        }

        public bool AddUnique(T item)
        {
            // The checks short-circuit in order, so item.Id is read only for a non-default item.
            if (!Equals(item, default(T)) && item.Id != null && !ContainsKey(item))
            {
                return Add(item);
            }
            return false;
        }

        public override string ToString()
        {
            return $"TDList<{typeof(T)}> - {Count} items.";
        }

    }
}
