/*
 * Stores items carrying a nullable long Id twice: in a concurrent dictionary keyed by Id and in an
 * ordered list. Id lookups use the dictionary, while positions, IndexOf and Count use the list.
 * Adds, removals, updates and clears change the dictionary first and then apply the matching list
 * change through ModifyList under a shared lock. When SyncContext is set, those list changes are
 * queued on that scheduler, so the list can lag behind: ImmediateCount, Contains and GetById
 * already reflect a change that Count, IndexOf and the indexer do not yet show. The non-generic
 * IList and ITDList members cast their arguments and forward to the typed methods.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RaldaNo
{
    public class TDConcurrentCollection<T> : IList<T>, IDisposable, ITDList, System.Collections.IList where T : IIdCode
    {
        #region Members

        /// <summary>
        /// Id to item; membership and Id lookups come from here.
        /// </summary>
        private readonly ConcurrentDictionary<long, T> m_Dict;
        /// <summary>
        /// Ordered copy of the same items; positions, IndexOf and Count come from here.
        /// </summary>
        private readonly List<T> m_List;
        /// <summary>
        /// Guards m_List and is also held around dictionary changes that must pair with a list
        /// change. It is exposed as SyncRoot.
        /// </summary>
        private readonly object m_ListLocker = new object();

        /// <summary>
        /// When null, list changes apply at once on the calling thread; otherwise they run as tasks
        /// on this scheduler.
        /// </summary>
        public TaskScheduler SyncContext { get; set; }

        /// <summary>
        /// Dictionary count, which is updated at once even while a queued list change is still
        /// pending.
        /// </summary>
        public int ImmediateCount => m_Dict.Count;
        
        #endregion
        #region Construction & Destruction

        public TDConcurrentCollection()
        {
            m_Dict = new ConcurrentDictionary<long, T>();
            m_List = new List<T>();
        }

        public TDConcurrentCollection(IEnumerable<T> collection)
        {
            // An array is used directly; any other sequence is copied once so that both stores see
            // the same items.
            var itemsLst = collection as T[] ?? collection.ToArray();

            // Items without an Id are keyed as -1. Duplicate keys, including two items without an
            // Id, make the ConcurrentDictionary constructor throw.
            m_Dict = new ConcurrentDictionary<long, T>(itemsLst.Select(i => new KeyValuePair<long, T>(i.Id ?? -1, i)));
            m_List = new List<T>(itemsLst);
        }

        public void AddRange(IEnumerable<T> collection)
        {
            lock (m_ListLocker)
            {
                // Null items, items without an Id and already present Ids are skipped silently.
                foreach (var item in collection)
                {
                    if (item?.Id != null && m_Dict.TryAdd(item.Id.Value, item))
                    {
                        // Appends straight to the list rather than through ModifyList, so these
                        // items appear at once even when SyncContext is set.
                        m_List.Add(item);
                    }
                }
            }
        }

        #endregion
        #region Methods

        public void Add(T item)
        {
            if (item?.Id == null)
            {
                // Thrown both for a null item and for an item whose Id is null. nameof gives the
                // parameter name "Id".
                throw new ArgumentNullException(nameof(item.Id));
            }
            // A duplicate Id is ignored without an error; the list only grows when the dictionary
            // insert wins. Both run under the list lock, so a Clear cannot come between them.
            lock (m_ListLocker)
            {
                if (m_Dict.TryAdd(item.Id.Value, item))
                {
                    ModifyList(() => m_List.Add(item));
                }
            }
        }

        int System.Collections.IList.Add(object value)
        {
            Add((T)value);
            // Gives -1 when the item did not reach the list, either because its Id was already
            // present or because a queued list change has not run yet.
            return IndexOf((T)value);
        }

        public void Clear()
        {
            // The dictionary and the list are emptied under the list lock, which adds also take.
            lock (m_ListLocker)
            {
                m_Dict.Clear();
                // With SyncContext set, the list clear is queued, so Count can stay non-zero for a
                // while after ImmediateCount reaches 0.
                ModifyList(() => m_List.Clear());
            }
        }

        void System.Collections.IList.Clear()
        {
            Clear();
        }

        public bool Contains(T item)
        {
            if (item?.Id == null)
            {
                throw new ArgumentNullException(nameof(item.Id));
            }

            // Membership is decided by Id alone, so a different instance with the same Id counts
            // as contained.
            return (m_Dict.ContainsKey(item.Id.Value));
        }

        bool System.Collections.IList.Contains(object value)
        {
            return Contains((T)value);
        }

        public bool ContainsKey(long key)
        {
            return m_Dict.ContainsKey(key);
        }

        public int IndexOf(T item)
        {
            lock (m_ListLocker)
            {
                // Searches the list by equality of T, not by Id.
                return m_List.IndexOf(item);
            }
        }

        int System.Collections.IList.IndexOf(object value)
        {
            return IndexOf((T)value);
        }

        public void Insert(int index, T item)
        {
            if (item?.Id == null)
            {
                throw new ArgumentNullException(nameof(item.Id));
            }

            lock (m_ListLocker)
            {
                // A duplicate Id is ignored, as in Add; index is a list position, and the
                // dictionary has no order.
                if (m_Dict.TryAdd(item.Id.Value, item))
                {
                    ModifyList(() => m_List.Insert(index, item));
                }
            }
        }

        void System.Collections.IList.Insert(int index, object value)
        {
            Insert(index, (T)value);
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        bool System.Collections.IList.IsReadOnly
        {
            get { return IsReadOnly; }
        }

        public bool Remove(T item)
        {
            if(item == null)
            {
                throw new ArgumentNullException();
            }

            // Removal goes by Id, so whichever stored instance holds that Id is removed, not
            // necessarily the argument itself.
            return RemoveById(item.Id);
        }

        void System.Collections.IList.Remove(object value)
        {
            Remove((T)value);
        }

        public void RemoveAt(int index)
        {
            T item;
            long id;

            lock (m_ListLocker)
            {
                // The Id is read under the lock. An item without an Id maps to -1, which matches
                // only an entry stored under -1.
                id = m_List[index].Id ?? -1;
            }
            if (m_Dict.TryRemove(id, out item))
            {
                lock (m_ListLocker)
                {
                    // The stored instance is removed from the list by equality, not by the
                    // original index.
                    ModifyList(() => m_List.Remove(item));
                }
            }
        }

        void System.Collections.IList.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        public T this[int index]
        {
            get
            {
                lock (m_ListLocker)
                {
                    return m_List[index];
                }
            }
            // Assignment by position is not supported, and the non-generic indexer setter forwards
            // here, so it throws too.
            set { throw new NotSupportedException(); }
        }

        object System.Collections.IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (T)value; }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Copies the dictionary values, so the order follows the dictionary rather than list
            // positions.
            m_Dict.Values.CopyTo(array, arrayIndex);
        }

        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            throw new NotSupportedException();
        }

        public int Count
        {
            // Counts list entries, so this can differ from ImmediateCount while list changes are
            // queued.
            get
            {
                lock (m_ListLocker)
                {
                    return m_List.Count;
                }
            }
        }

        int System.Collections.ICollection.Count => Count;

        public IEnumerator<T> GetEnumerator()
        {
            // Walks the dictionary without taking the list lock, so the order is not the order
            // used by the indexer and IndexOf.
            foreach (var dictItem in m_Dict)
            {
                yield return dictItem.Value;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        bool System.Collections.IList.IsFixedSize
        {
            get { return false; }
        }

        bool System.Collections.ICollection.IsSynchronized
        {
            get { return true; }
        }

        object System.Collections.ICollection.SyncRoot
        {
            get { return m_ListLocker; }
        }
        #endregion
        #region ITDList methods

        object ITDList.FindById(object item)
        {
            // Accepts an item (looked up by its Id) or a long Id. A default item or any other
            // argument type raises ArgumentException.
            if (item is T)
            {
                var val = (T)item;
                if (Equals(val, default(T)))
                {
                    throw new ArgumentException();
                }
                return GetById(val.Id);
            }
            return item is long ? GetById((long)item) : throw new ArgumentException();
        }

        object ITDList.FindById(long id)
        {
            return GetById(id);
        }

        object ITDList.FindById(long? id)
        {
            return GetById(id);
        }

        bool ITDList.RemoveById(object item)
        {
            if (item is T)
            {
                return Remove((T) item);
            }
            // An item is removed through Remove and a long through RemoveById; any other type
            // throws.
            return item is long ? RemoveById((long?) item) : throw new ArgumentException();
        }

        bool ITDList.RemoveById(long? id)
        {
            return RemoveById(id);
        }

        public bool ReplaceById(T item)
        {
            // Adds when the Id is new and replaces otherwise, so the result is always true.
            Update(item);
            return true;
        }

        bool ITDList.AddOrReplaceById(object item)
        {
            // Behaves the same as ReplaceById, since Update covers both the add and the replace
            // case.
            return ReplaceById((T)item);
        }

        bool ITDList.ReplaceById(object item)
        {
            return ReplaceById((T) item);
        }

        #endregion
        #region Methods

        public int GetIdxById(long id)
        {
            // An unknown Id gives default(T), and searching for that in the list normally gives
            // -1.
            return IndexOf(GetById(id));
        }

        public bool ContainsId(long? id)
        {
            // A null Id is never contained.
            return id != null && m_Dict.ContainsKey(id.Value);
        }

        public T GetById(long? id)
        {
            // A null or unknown Id gives default(T), which is null for reference types, instead of
            // throwing.
            if (id == null || !m_Dict.TryGetValue(id.Value, out var value))
            {
                return default(T);
            }

            return value;
        }

        public TDConcurrentCollection<T> FindAll(Predicate<T> match)
        {
            if (match == null) throw new ArgumentNullException(nameof(match));
            lock (m_ListLocker)
            {
                // Matches are taken from the list in list order. The implicit List conversion then
                // wraps them, so the result is a new, separate collection without SyncContext.
                return (TDConcurrentCollection<T>)m_List.FindAll(match);
            }
        }

        public bool RemoveById(long? id)
        {
            T itemToDelete;
            // The dictionary removal decides the outcome; the list change follows only when it
            // succeeds.
            if (id == null || !m_Dict.TryRemove(id.Value, out itemToDelete))
            {
                return false;
            }
            lock (m_ListLocker)
            {
                ModifyList(() => m_List.Remove(itemToDelete));
            }
            return true;
        }

        public void Update(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            if (item.Id == null)
            {
                throw new ArgumentNullException(nameof(item.Id));
            }

            lock (m_ListLocker)
            {
                // Both the add and the replace case store the new instance under its Id.
                m_Dict.AddOrUpdate(item.Id.Value, item, (id, oldItem) => item); // Add if not exists, replace if already exists

                ModifyList(() =>
                {
                    // The earlier instance is found by Id, so the new one takes its position.
                    var index = m_List.FindIndex(i => i.Id == item.Id);
                    if (index == -1)
                    {
                        m_List.Add(item);
                    }
                    else
                    {
                        m_List[index] = item;
                    }
                });
            }
        }

        public bool AddUnique(T item)
        {
            // The Id check and Add run under the list lock that adds take, so no concurrent add
            // can slip in between.
            lock (m_ListLocker)
            {
                // Monitor locks are re-entrant, so the lock Add takes again on this thread does
                // not block. An item without an Id passes this check, and Add's
                // ArgumentNullException then becomes false.
                if (ContainsId(item.Id)) return false;
                try
                {
                    Add(item);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public static implicit operator TDConcurrentCollection<T>(List<T> items)
        {
            // Builds a new collection through the sequence constructor, with the same duplicate-Id
            // behaviour.
            return new TDConcurrentCollection<T>(items);
        }

        public static implicit operator TDConcurrentCollection<T>(T[] items)
        {
            return new TDConcurrentCollection<T>(items);
        }

        public void Dispose()
        {
            // Disposing only empties both stores.
            Clear();
        }

        public override string ToString()
        {
            // Reports the list count, which can lag ImmediateCount when SyncContext is set.
            return $"TDConcurrentCollection<{typeof(T)}> - {Count} items.";
        }

        /// <summary>
        /// Every list change except those in AddRange and the constructors passes through here.
        /// Without SyncContext the action runs at once on the calling thread.
        /// </summary>
        private void ModifyList(Action action, bool wait = false)
        {
            if (SyncContext == null)
            {
                lock (m_ListLocker)
                {
                    action.Invoke();    
                }
            }
            else
            {
                var t = new Task(() =>
                {
                    // The lock is taken again inside the task because the task runs on another
                    // thread after the caller has released its own lock.
                    lock (m_ListLocker)
                    {
                        action.Invoke();    
                    }
                });

                // The task is queued on SyncContext and the caller goes on; the wait flag only
                // blocks when asked.
                t.Start(SyncContext);

                if (wait)
                {
                    t.Wait();
                }
            }
        }

        #endregion
    }
}
