using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Reflection;

namespace RaldaNo
{
    /// <summary>
    /// List with Index by Id. Represents list behaviors List, Collection, IObservableCollection
    /// </summary>
    /// <typeparam name="T">Struct or Class of value working in list</typeparam>
    public abstract class ATDList<T> : IList<T>, ITDList
        where T: IIdCode
    {
        protected readonly RaldaNo.Logger.ILogWrapper m_Log = RaldaNo.Logger.LogWrapperManager.GetLogWrapper(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Index from Id to item. Every item in m_List with an Id should have exactly one entry
        /// here, and the two must be changed together under m_SafeUpdate.
        /// </summary>
        protected Dictionary<long, T> m_Dict = new Dictionary<long, T>();
        /// <summary>
        /// Holds the order of the items. The public list operations work on this list, and m_Dict
        /// is only the lookup index.
        /// </summary>
        protected List<T> m_List = new List<T>();
        /// <summary>
        /// All mutating members lock this object. C# locks are reentrant, so methods such as
        /// AddRange can call InsertRange while already holding the lock.
        /// </summary>
        protected readonly object m_SafeUpdate = new object();

        /// <summary>
        /// Returns first object in the collection or NULL
        /// If it has 1 or more objects, but first is null it still return NULL by design.
        /// Before reading - check for Count > 0 and IsNull(item) == false to see if it actually contain a value
        /// </summary>
        public T First
        {
            get
            {
                return Count == 0 ? default(T) : m_List[0];
            }
        }

        /// <summary>
        /// Returns last object in the collection or NULL
        /// If it has 1 or more objects, but last is null it still return NULL by design.
        /// Before reading - check for Count > 0 and IsNull(item) == false to see if it actually contain a value
        /// </summary>
        public T Last
        {
            get
            {
                return Count == 0 ? default(T) : m_List[Count - 1];
            }
        }

        /// <summary>
        /// Return standard Exception object for ID Null
        /// </summary>
        /// <param name="item">Value that caused the problem</param>
        protected Exception GetNullIdEx(object item)
        {
            return new ArgumentException("Id for class " + item.GetType().FullName + " must have a value");
        }

        /// <summary>
        /// Return standard Exception object for Value Null
        /// </summary>
        protected Exception NullValueEx
        {
            get
            {
                return new ArgumentException("Value can not be null");
            }
        }

        /// <summary>
        /// Return standard Exception object for Dublicate Id
        /// </summary>
        /// <param name="id">ID value</param>
        protected static Exception DublicateIdEx(long id)
        {
            return new Exception(String.Format("Collection already contains item with Id [{0}]", id));
        }

        /// <summary>
        /// Return standard Exception object for Cannot add value
        /// </summary>
        /// <param name="value">Value that cannot be added</param>
        protected static Exception CanNotAddEx(T value)
        {
            return new Exception(String.Format("Value with Id [{0}] can not be added to collection", value.Id));
        }

        /// <summary>
        /// Return standard Exception object for Cannot remove value
        /// </summary>
        /// <param name="value">Value that cannot be removed</param>
        protected static Exception CanNotRemoveEx(T value)
        {
            return new Exception(String.Format("Value with Id [{0}] can not be removed from collection", value.Id));
        }

        /// <summary>
        /// Return standard Exception object for Wrong Value Type
        /// </summary>
        /// <param name="value">Value that has wrong value type</param>
        /// <param name="targetType">Value expected target type</param>
        protected static Exception WrongValueTypeArgEx(object value, Type targetType)
        {
            return new Exception(String.Format("Wrong value type. {0} does not belong to type {1}", value, targetType));
        }

        #region ICollection Members
        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)m_List).CopyTo(array, index);
        }

        Object System.Collections.ICollection.SyncRoot
        {
            get
            {
                return ((ICollection)m_List).SyncRoot;
            }
        }

        bool System.Collections.ICollection.IsSynchronized
        {
            get
            {
                return ((ICollection)m_List).IsSynchronized;
            }
        }

        #endregion

        #region IList Members

        int System.Collections.IList.Add(Object item)
        {
            VerifyValueType(item);
            return this.Add((T)item) ? this.Count - 1 : -1;
        }

        bool System.Collections.IList.Contains(Object item)
        {
            return IsCompatibleObject(item) && this.Contains((T)item);
        }

        int System.Collections.IList.IndexOf(Object item)
        {
            return (IsCompatibleObject(item)) ? this.IndexOf((T)item) : -1;
        }

        void System.Collections.IList.Insert(int index, Object item)
        {
            VerifyValueType(item);
            ((IList<T>)this).Insert(index, (T)item);
        }

        void System.Collections.IList.Remove(Object item)
        {
            if (IsCompatibleObject(item))
            {
                this.Remove((T)item);
            }
        }
        void System.Collections.IList.RemoveAt(int index)
        {
            ((IList<T>)this).RemoveAt(index);
        }
        Object System.Collections.IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                VerifyValueType(value);
                this[index] = (T)value;
            }

        }
        bool System.Collections.IList.IsReadOnly
        {
            get
            {
                return false;
            }
        }

        bool System.Collections.IList.IsFixedSize
        {
            get
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Sets up list
        /// </summary>
        /// <param name="list"></param>
        protected void SetList(IList list)
        {
            // Elements that are not T, and nulls, are dropped by OfType. The index is rebuilt
            // afterwards, and it throws if two elements share an Id.
            m_List = list.OfType<T>().ToList();
            this.RepairIndexSecure();
        }

        /// <summary>
        /// Sets up list
        /// </summary>
        /// <param name="list"></param>
        protected void SetList(List<T> list)
        {
            // A null argument gives an empty list. The given list instance is kept rather than
            // copied, so outside changes to it bypass the index.
            m_List = list ?? new List<T>();
            this.RepairIndexSecure();
        }

        /// <summary>
        /// Sets up list
        /// </summary>
        /// <param name="list"></param>
        protected void SetList(IEnumerable<T> list)
        {
            // Index rebuild throws AmbiguousMatchException when two items share an Id.
            m_List = list.ToList();
            this.RepairIndexSecure();
        }

        /// <summary>
        /// Returns read only collection
        /// </summary>
        /// <returns></returns>
        public ReadOnlyCollection<T> AsReadOnly()
        {
            return m_List.AsReadOnly();
        }

        /// <summary>
        /// Determines whether there is any item that matching the conditions defined by <paramref name="match"/>
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public bool Exists(Predicate<T> match)
        {
            return m_List.Exists(match);
        }

        /// <summary>
        /// Executes <paramref name="action"/> for each object
        /// </summary>
        /// <param name="action"></param>
        public void ForEach(Action<T> action)
        {
            m_List.ForEach(action);
        }

        /// <summary>
        /// Finds the first item matching conditions defined by <paramref name="match"/>
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public T Find(Predicate<T> match)
        {
            return m_List.Find(match);
        }

        /// <summary>
        /// Finds all occurences of elements matching the conditions defined by <paramref name="match"/>
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public List<T> FindAll(Predicate<T> match)
        {
            if (match == null)
            {
                throw new ArgumentNullException("match");
            }
            return m_List.FindAll(match);
        }

        /// <summary>
        /// Finds all items that its ids mention in string list
        /// Eg. 1~32~4
        /// </summary>
        /// <param name="delimitedIdList"></param>
        /// <param name="delimiter"></param>
        /// <returns></returns>
        public List<T> FindAll(String delimitedIdList, String delimiter = "~")
        {
            List<T> lReturn = new List<T>();
            if (!String.IsNullOrEmpty(delimitedIdList))
            {
                // Empty entries are skipped. For example, "~1~~32~" yields "1" and "32".
                String[] saIDs = delimitedIdList.Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
                foreach (String id in saIDs)
                {
                    long iID;
                    // Tokens that are not numbers and Ids that are not in the list are ignored, so
                    // the result may be shorter than the input. It follows the input order and can
                    // contain repeats.
                    if (Int64.TryParse(id, out iID))
                    {
                        T itm = GetById(iID);
                        if (!ReferenceEquals(itm, null))
                        {
                            lReturn.Add(itm);
                        }
                    }
                }
            }
            return lReturn;
        }

        public int FindIndex(Predicate<T> match)
        {
            return m_List.FindIndex(match);
        }

        public int FindIndex(int startIndex, Predicate<T> match)
        {
            return m_List.FindIndex(startIndex, match);
        }

        public int FindIndex(int startIndex, int count, Predicate<T> match)
        {
            return m_List.FindIndex(startIndex, count, match);
        }

        /// <summary>
        /// Removes all elements matching the conditions defined by <paramref name="match"/>
        /// Returns number of elements affected
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public virtual int RemoveAll(Predicate<T> match)
        {
            lock (m_SafeUpdate)
            {
                List<T> lItem = FindAll(match);
                if (lItem.Count > 0)
                {
                    RemoveRange(lItem);
                }
                return lItem.Count;
            }
        }

        public void Sort()
        {
            m_List.Sort();
        }

        public void Sort(IComparer<T> comparer)
        {
            m_List.Sort(comparer);
        }

        public void Sort(Comparison<T> comparison)
        {
            m_List.Sort(comparison);
        }

        public void Sort(int index, int count, IComparer<T> comparer)
        {
            m_List.Sort(index, count, comparer);
        }

        public T[] ToArray()
        {
            return m_List.ToArray();
        }

        #region Type Safety
        private static bool IsCompatibleObject(object value)
        {
            // Null is compatible only when T is a reference type, which mirrors the List<T> rule
            // for the non-generic IList.
            return ((value is T) || (value == null && !typeof(T).IsValueType));
        }

        private static void VerifyValueType(object value)
        {
            if (!IsCompatibleObject(value))
            {
                throw WrongValueTypeArgEx(value, typeof(T));
            }
        }
        #endregion Type Safety


        /// <summary>
        /// Adds item to Dictionary index
        /// </summary>
        /// <param name="item"></param>
        /// <param name="checkIfExists"></param>
        /// <returns></returns>
        protected bool AddToDict(T item, bool checkIfExists = false)
        {
            lock (m_SafeUpdate)
            {
                // Items that are null or have no Id are never indexed. The caller gets false
                // instead of an exception.
                if (Equals(item, default(T)) || !item.Id.HasValue)
                {
                    return false;
                }
                if (checkIfExists)
                {
                    if (m_Dict.ContainsKey(item.Id.Value))
                    {
                        return false;
                    }
                }
                // The indexer overwrites here, so when checkIfExists is false an existing entry
                // with the same Id is replaced without a check.
                m_Dict[item.Id.Value] = item;
                return true;
            }
        }

        /// <summary>
        /// Removes object with specified ID from index
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected bool RemoveFromDict(T item)
        {
            lock (m_SafeUpdate)
            {
                // Only the indexed item itself is removed; a different object with the same Id
                // leaves the entry in place.
                if (item.Id.HasValue && Contains(item))
                {
                    return m_Dict.Remove(item.Id.Value);
                }
                return false;
            }
        }

        /// <summary>
        /// Determines whether there is an object wtih this ID in collection
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool ContainsKey(T item)
        {
            return (Equals(item, default(T)) == false && item.Id.HasValue) ? ContainsKey(item.Id.Value) : false;
        }

        /// <summary>
        /// Determines whether there is an object wtih this ID in collection
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(long? key)
        {
            return key.HasValue && m_Dict.ContainsKey(key.Value);
        }

        /// <summary>
        /// Determines whether there is an object wtih this ID in collection
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(long key)
        {
            return m_Dict.ContainsKey(key);
        }

        /// <summary>
        /// Find and returns object with specified Item.Id
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public T GetById(T item)
        {
            if (Equals(item, default(T)) == false)
            {
                if (item.Id.HasValue)
                {
                    return GetById(item.Id.Value);
                }
            }
            return default(T);
        }

        /// <summary>
        /// Find and returns object with specified Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public T GetById(long id)
        {
            // Missing Ids give default(T), which is null for reference types, instead of throwing.
            return ContainsKey(id) == false ? default(T) : m_Dict[id];
        }

        /// <summary>
        /// Find and returns object with specified Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public T GetById(long? id)
        {
            return (!id.HasValue || ContainsKey(id.Value) == false) ? default(T) : m_Dict[id.Value];
        }

        /// <summary>
        /// Find and returns object with specified Object as Id or as T.Id
        /// </summary>
        /// <param name="obj">Object will be cast to T. If not T will be used as T.Id for search</param>
        /// <returns></returns>
        public T GetById(Object obj)
        {
            if (obj is T)
            {
                return GetById((T)obj);
            }
            // Any other IIdCode is looked up by its Id even when it is not T.
            var itm = obj as IIdCode;
            if (itm != null)
            {
                return GetById(itm.Id);
            }
            //try search by id
            return GetById((long?)obj);
        }

        /// <summary>
        /// Find and returns index (in the List) of object with specified ID
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int GetIdxById(T item)
        {
            // A miss gives default(T), and IndexOf of that value normally returns -1.
            return this.IndexOf(this.GetById(item));
        }

        /// <summary>
        /// Find and returns index (in the List) of object with specified ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetIdxById(long id)
        {
            return this.IndexOf(this.GetById(id));
        }

        /// <summary>
        /// Find and returns index (in the List) of object with specified ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetIdxById(long? id)
        {
            return id.HasValue ? this.IndexOf(this.GetById(id.Value)) : -1;
        }

        /// <summary>
        /// Inserts collection of items at given index. If items existed before, they are removed and not moved.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="collection"></param>
        public virtual void InsertRange(int index, IEnumerable<T> collection)
        {
            if (index < 0 || collection == null)
            {
                return;
            }
            lock (m_SafeUpdate)
            {
                // The input is copied first, so the caller's sequence is read once and cannot
                // change while the list is being modified.
                List<T> lItems = collection.ToList();
                foreach (T itm in lItems)
                {
                    // An item already present with the same Id is taken out of its old slot.
                    // The new instance is then inserted at the target, which moves it.
                    if (itm.Id.HasValue && ContainsKey(itm))
                    {
                        //silently remove to move it later
                        m_List.Remove(m_Dict[itm.Id.Value]);
                    }
                    AddToDict(itm);
                }
                // The index is clamped because the removals above may have made Count smaller
                // than the requested index.
                m_List.InsertRange(Math.Min(index, Count), lItems);
            }
        }

        /// <summary>
        /// Use this method to check the list shape without list modifications.
        /// each next item is a copy, do not modify them. Using them is read only!!
        /// Does not emulate Index Dictionary changes!
        /// What will happen to collection if this[index] will be replaced by some other item
        /// </summary>
        /// <param name="index"></param>
        /// <param name="collection"></param>
        /// <returns></returns>
        public virtual IEnumerable<T> EmulateInsertRange(int index, IEnumerable<T> collection)
        {
            // This is a lazy iterator. The list is read only while the caller enumerates, so
            // changes made during enumeration affect the result.
            if (index >= 0)
            {
                if (collection == null)
                {
                    yield break;
                }
                List<T> lItems = collection.ToList();
                HashSet<long> hsIDs = new HashSet<long>();
                foreach (var itm in lItems)
                {
                    if (itm.Id.HasValue)
                    {
                        hsIDs.Add(itm.Id.Value);
                    }
                }

                //items before insert: index counts the items left once the moved ones are taken
                //out, as InsertRange does
                int i = 0;
                for (int kept = 0; i < Count && kept < index; i++)
                {
                    T itm = m_List[i];
                    if (itm.Id.HasValue)
                    {
                        if (!hsIDs.Contains(itm.Id.Value))
                        {
                            kept++;
                            yield return itm;
                        }
                    }
                }

                //inserted collection
                foreach (var itm in lItems)
                {
                    yield return itm;
                }

                //items after insert
                for (; i < Count; i++)
                {
                    T itm = m_List[i];
                    if (itm.Id.HasValue)
                    {
                        if (!hsIDs.Contains(itm.Id.Value))
                        {
                            yield return itm;
                        }
                    }
                }

                lItems.Clear();
            }
            yield break;
        }

        /// <summary>
        /// Removed all items in the collection from the list.
        /// Items not in the list are silently ignored.
        /// </summary>
        /// <param name="collection"></param>
        public void RemoveRange(IEnumerable<T> collection)
        {
            lock (m_SafeUpdate)
            {
                // Where is evaluated lazily while Remove changes the list. This is workable only
                // because the source is the caller's collection, not this list.
                foreach (T itm in collection.Where(ContainsKey))
                {
                    this.Remove(itm);
                }
            }
        }

        /// <summary>
        /// Removes the given range of items from the list.
        /// It is lot faster then generic RemoveRange(IEnumerable)
        /// </summary>
        /// <param name="index"></param>
        /// <param name="count"></param>
        public virtual void RemoveRange(int index, int count)
        {
            lock (m_SafeUpdate)
            {
                // A range that is out of bounds or empty is ignored instead of throwing, unlike
                // List<T>.RemoveRange.
                if (index < 0 || count <= 0 || index + count > Count)
                {
                    return;
                }
                // Index entries are dropped first, while m_List still holds the items at these
                // positions.
                for (int i = 0; i < count; ++i)
                {
                    this.RemoveFromDict(m_List[index + i]);
                }
                m_List.RemoveRange(index, count);
            }
        }

        /// <summary>
        /// Adds collection of objects
        /// </summary>
        /// <param name="collection"></param>
        public void AddRange(IEnumerable<T> collection)
        {
            lock (m_SafeUpdate)
            {
                // Insertion at Count appends. Items already present are moved to the end, not
                // duplicated.
                InsertRange(Count, collection);
            }
        }

        /// <summary>
        /// Adds collection unique elements only
        /// </summary>
        /// <param name="collection"></param>
        public void AddRangeUnique(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                return;
            }
            lock (m_SafeUpdate)
            {
                foreach (var itm in collection)
                {
                    // Items that have an Id already in the list are skipped. Add still throws on
                    // null items or items without an Id.
                    if (!ContainsKey(itm))
                    {
                        Add(itm);
                    }
                }
            }
        }

        /// <summary>
        /// Adds array of values to collection
        /// </summary>
        /// <param name="array"></param>
        public void AddArray(T[] array)
        {
            lock (m_SafeUpdate)
            {
                foreach (var item in array)
                {
                    Add(item);
                }
            }
        }

        public List<T> IntersectWith(IEnumerable<T> collection)
        {
            // The result keeps the caller's order and contains only the same instances that are
            // held here.
            return collection.Where(Contains).ToList();
        }

        public List<T> GetListByDelimitedIDs(String ids, String delimiter)
        {
            // The ids string must wrap every Id in delimiters, for example "~1~32~", so that "~1~"
            // does not match inside "~12~". GetDelimitedIdList produces this form.
            return String.IsNullOrEmpty(ids)
                ? new List<T>()
                : m_List.FindAll(item => ids.Contains(String.Format("{0}{1}{2}", delimiter, item.Id, delimiter)));
        }

        public virtual bool ReplaceById(Object item)
        {
            VerifyValueType(item);
            return ReplaceById((T)item);
        }

        /// <summary>
        /// Adds item if no item with same Item.Id exists, otherwise replaces the existing one
        /// </summary>
        /// <param name="item"></param>
        public virtual bool AddOrReplaceById(Object item)
        {
            VerifyValueType(item);
            T tItm = (T)item;
            // ReplaceById keeps the position of the old item. Add appends.
            return !ContainsKey(tItm) ? Add(tItm) : ReplaceById(tItm);
        }

        /// <summary>
        /// Replaces item that exists with same Item.Id with new one
        /// </summary>
        /// <param name="item"></param>
        public virtual bool ReplaceById(T item)
        {
            lock (m_SafeUpdate)
            {
                T current = GetById(item);
                if (Equals(current, default(T)))
                {
                    return false;
                }
                try
                {
                    // The indexer throws when the Id is taken or cannot be indexed. That case is
                    // logged and reported as false.
                    this[IndexOf(current)] = item;
                }
                catch (Exception ex)
                {
                    if (m_Log.IsDebugEnabled)
                    {
                        m_Log.Debug("Can not replace item by Id", ex);
                    }
                    return false;
                }
                return true;
            }
        }

        public string GetDelimitedIdList(string delimiter = "~")
        {
            if (Count==0)
            {
                return String.Empty;
            }
            var listIDs = m_List.ConvertAll(item => item.Id);
            // Example: Ids 1, 32 and 4 with "~" give "~1~32~4~". The leading and trailing
            // delimiters are what GetListByDelimitedIDs needs.
            return delimiter + String.Join<long?>(delimiter, listIDs.ToArray()) + delimiter;
        }

        public long? GetIdByCode(string aCode)
        {
            // This is a linear scan by Code. It returns the first match, and the Code comparison
            // is ordinal and case-sensitive.
            T lValue = m_List.Find(item => item.Code == aCode);
            return object.Equals(lValue, default(T)) ? null : lValue.Id;
        }

        public T GetObjByCode(String aCode)
        {
            return m_List.Find(item => item.Code == aCode);
        }

        public bool RemoveById(Object item)
        {
            var tItm = GetById(item);
            return !Equals(tItm, default(T)) && Remove(tItm);
        }

        public bool RemoveById(T item)
        {
            var tItm = GetById(item);
            return !Equals(tItm, default(T)) && Remove(tItm);
        }

        public bool RemoveById(long? id)
        {
            var tItm = GetById(id);
            return !Equals(tItm, default(T)) && Remove(tItm);
        }

        /// <summary>
        /// Removes Item with specified Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns>Removed Item or default(T) if item not found</returns>
        public T RemoveByIdEx(long? id)
        {
            var tItm = GetById(id);
            return object.Equals(tItm, default(T)) == false && Remove(tItm) ? tItm : default(T);
        }

        public void RepairIndex()
        {
            lock (m_SafeUpdate)
            {
                m_Dict.Clear();
                // Unlike RepairIndexSecure, duplicate Ids do not throw here: the last item with a
                // given Id wins in the index.
                m_List.ForEach(item => AddToDict(item));
            }
        }

        public void RepairIndexSecure()
        {
            lock (m_SafeUpdate)
            {
                m_Dict.Clear();
                foreach (var item in m_List)
                {
                    // AddToDict also returns false for null items or items without an Id, so those
                    // throw here as if they were duplicates.
                    if (AddToDict(item, true) == false)
                    {
                        throw new AmbiguousMatchException(String.Format("RepairIndexSecure: Duplicate found! ATDList<{0}> Item {1} already exists", typeof(T), item.Id));
                    }
                }
            }
        }

        public bool MoveUp(int index, Func<T, T, bool> checkIsAllowed = null)
        {
            lock (m_SafeUpdate)
            {
                if (index > 0 && index < Count)
                {
                    T itm = m_List[index];
                    // The callback receives (moving item, item it will pass).
                    if (checkIsAllowed == null ? true : checkIsAllowed(itm, m_List[index - 1]))
                    {
                        // A swap changes only the order. The Id index needs no update.
                        m_List[index] = m_List[index - 1];
                        m_List[index - 1] = itm;
                        return true;
                    }
                }
                return false;
            }
        }
        public bool MoveUp(T item, Func<T, T, bool> checkIsAllowed = null)
        {
            lock (m_SafeUpdate)
            {
                return object.Equals(item, default(T)) || Contains(item) == false
                    ? false
                    : MoveUp(IndexOf(item), checkIsAllowed);
            }
        }
        
        public void MoveUp(IEnumerable<T> collection, Func<T, T, bool> checkIsAllowed = null)
        {
            lock (m_SafeUpdate)
            {
                List<T> lItems = IntersectWith(collection);
                if (lItems.Count > 0)
                {
                    // The block is reinserted one slot before its first member. Items can already
                    // sit at the top, so the index is clamped at 0.
                    int index = Math.Max(0, IndexOf(lItems[0]) - 1);
                    if (checkIsAllowed != null)
                    {
                        var prev = default(T);
                        // The preview is checked pair by pair (previous, next) before anything is
                        // changed. Any rejected pair cancels the whole move.
                        foreach (T item in EmulateInsertRange(index, lItems))
                        {
                            if (prev != null && checkIsAllowed(prev, item) == false)
                            {
                                return;
                            }
                            prev = item;
                        }
                    }
                    InsertRange(index, lItems);
                }
            }
        }

        public bool MoveDown(int index, Func<T, T, bool> checkIsAllowed = null)
        {
            lock (m_SafeUpdate)
            {
                if (index >= 0 && index < Count - 1)
                {
                    T itm = m_List[index];
                    // The arguments are in list order after the swap: (item that will come first,
                    // moved item).
                    if (checkIsAllowed == null ? true : checkIsAllowed(m_List[index + 1], itm))
                    {
                        m_List[index] = m_List[index + 1];
                        m_List[index + 1] = itm;
                        return true;
                    }
                }
                return false;
            }
        }
        public bool MoveDown(T item, Func<T, T, bool> checkIsAllowed = null)
        {
            lock (m_SafeUpdate)
            {
                return object.Equals(item, default(T)) || this.Contains(item) == false
                    ? false
                    : this.MoveDown(this.IndexOf(item), checkIsAllowed);
            }
        }
        public void MoveDown(IEnumerable<T> collection, Func<T, T, bool> checkIsAllowed = null)
        {
            lock (m_SafeUpdate)
            {
                List<T> lItems = IntersectWith(collection);
                if (lItems.Count > 0)
                {
                    // The target is computed from the first selected item only, so a selection
                    // that is not contiguous is gathered into one block.
                    int index = IndexOf(lItems[0]) + 1;
                    if (checkIsAllowed != null)
                    {
                        var prev = default(T);
                        foreach (T item in EmulateInsertRange(index, lItems))
                        {
                            if (prev != null && checkIsAllowed(prev, item) == false)
                            {
                                return;
                            }
                            prev = item;
                        }
                    }
                    InsertRange(index, lItems);
                }
            }
        }

        /// <summary>
        /// If fromPos and toPos are same - false will be returned without any error
        /// </summary>
        /// <param name="fromPos">Index of item to move</param>
        /// <param name="toPos">New position of item after move</param>
        /// <returns></returns>
        public bool MoveToPosition(int fromPos, int toPos, Func<T, T, bool> checkIsAllowed = null)
        {
            if (fromPos < 0 || fromPos >= this.Count)
            {
                return false;
            }

            // The target is clamped into [0, Count-1]. Example: toPos 10 in a list of 5 gives 4.
            int targetPos = toPos < 0 ? 0 : toPos >= Count ? Count - 1 : toPos;

            if (fromPos == targetPos)
            {
                return false;
            }

            if (checkIsAllowed != null)
            {
                var prev = default(T);
                foreach (T item in EmulateInsertRange(targetPos, new[] {m_List[fromPos]}))
                {
                    if (prev != null && checkIsAllowed(prev, item) == false)
                    {
                        return false;
                    }
                    prev = item;
                }
            }

            lock (m_SafeUpdate)
            {
                // Remove followed by Insert at targetPos leaves the item exactly at targetPos in
                // the final list, whichever direction it moves.
                T itm = m_List[fromPos];
                m_List.Remove(itm);
                m_List.Insert(targetPos, itm);
            }

            return true;
        }

        public bool MoveToPosition(T itemToMove, int toPos, Func<T, T, bool> checkIsAllowed = null)
        {
            if (object.Equals(itemToMove, default(T)) || Contains(itemToMove) == false)
            {
                return false;
            }
            // The position is found by Id. The Contains check above already ensured it is this
            // same instance.
            int fromPos = GetIdxById(itemToMove);
            int targetPos = toPos < 0 ? 0 : toPos >= Count ? Count - 1 : toPos;

            if (fromPos < 0 || fromPos >= Count || fromPos == targetPos)
            {
                return false;
            }

            if (checkIsAllowed != null)
            {
                var prev = default(T);
                foreach (T itm in EmulateInsertRange(targetPos, new[] { itemToMove }))
                {
                    if (prev != null && checkIsAllowed(prev, itm) == false)
                    {
                        return false;
                    }
                    prev = itm;
                }
            }

            lock (m_SafeUpdate)
            {
                m_List.Remove(itemToMove);
                m_List.Insert(targetPos, itemToMove);
            }

            return true;
        }

        #region IList<T> Members, partially virtual

        public virtual bool Insert(int index, T item)
        {
            lock (m_SafeUpdate)
            {
                try
                {
                    ((IList<T>)this).Insert(index, item);
                }
                catch (Exception ex)
                {
                    // This wrapper turns insert failures (null, missing Id, duplicate Id, bad
                    // index) into a false result with a debug log.
                    m_Log.DebugFormat("Can not insert item {0} due to error: {1}", item, GlobalTools.GetExceptionMessage(ex));
                    return false;
                }
            }
            return true;
        }

        public virtual bool RemoveAt(int index)
        {
            lock (m_SafeUpdate)
            {
                try
                {
                    ((IList<T>)this).RemoveAt(index);
                }
                catch (Exception ex)
                {
                    m_Log.DebugFormat("Can not remove item[{0}] due to error: {1}", index, GlobalTools.GetExceptionMessage(ex));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Add item to the collection.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual bool Add(T item)
        {
            lock (m_SafeUpdate)
            {
                // Null items and items without an Id still throw here. Only failures inside the
                // insert, such as a duplicate Id, become false.
                if (Equals(item, default(T)))
                {
                    throw NullValueEx;
                }
                if (!item.Id.HasValue)
                {
                    throw GetNullIdEx(item);
                }
                try
                {
                    ((ICollection<T>)this).Add(item);
                }
                catch 
                {
                    return false;
                }
            }
            return true;
        }

        void System.Collections.Generic.ICollection<T>.Add(T item)
        {
            lock (m_SafeUpdate)
            {
                if (Equals(item, default(T)) || item == null)
                {
                    throw NullValueEx;
                }
                if (!item.Id.HasValue)
                {
                    throw GetNullIdEx(item);
                }
                // The duplicate check comes before AddToDict, because AddToDict would otherwise
                // overwrite the existing index entry.
                if (ContainsKey(item))
                {
                    throw DublicateIdEx(item.Id.Value);
                }
                if (AddToDict(item) == false)
                {
                    throw CanNotAddEx(item);
                }
                m_List.Add(item);
            }
        }

        /// <summary>
        /// Removes all item in the collection
        /// </summary>
        public virtual void Clear()
        {
            lock (m_SafeUpdate)
            {
                m_Dict.Clear();
                m_List.Clear();
                // New instances are made so that an outside list handed to SetList is not touched
                // by later changes.
                m_Dict = new Dictionary<long, T>();
                m_List = new List<T>();
            }
        }

        /// <summary>
        /// Returns true if same item exists in the collection
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(T item)
        {
            // True only for the same instance, or an Equals-equal one, that is stored under its
            // Id. A different object with the same Id gives false.
            return (Equals(item, default(T)) ? false : Equals(item, GetById(item)));
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            m_List.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Count of items in the collection
        /// </summary>
        public int Count
        {
            get
            {
                return m_List.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return ((ICollection<T>)m_List).IsReadOnly;
            }
        }

        public virtual bool Remove(T item)
        {
            lock (m_SafeUpdate)
            {
                // Nothing is removed from m_List when the Id is not indexed. Both removals use the
                // Id or equality, not the position.
                return RemoveFromDict(item) && m_List.Remove(item);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // The enumerator comes from the inner List<T>, so changing this collection during
            // foreach throws InvalidOperationException.
            return m_List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        public int IndexOf(T item)
        {
            return m_List.IndexOf(item);
        }

        void System.Collections.Generic.IList<T>.Insert(int index, T item)
        {
            lock (m_SafeUpdate)
            {
                if (Equals(item, default(T)) || item == null)
                {
                    throw NullValueEx;
                }
                if (!item.Id.HasValue)
                {
                    throw GetNullIdEx(item);
                }
                if (ContainsKey(item))
                {
                    throw DublicateIdEx(item.Id.Value);
                }
                // The list insert comes first, so an index out of range throws before m_Dict is
                // changed.
                m_List.Insert(index, item);
                if (AddToDict(item) == false)
                {
                    throw CanNotAddEx(item);
                }
            }
        }

        void System.Collections.Generic.IList<T>.RemoveAt(int index)
        {
            lock (m_SafeUpdate)
            {
                // An out-of-range index throws before anything is changed.
                T itm = m_List[index];
                if (!RemoveFromDict(itm))
                {
                    throw CanNotRemoveEx(itm);
                }
                m_List.RemoveAt(index);
            }
        }

        /// <summary>
        /// Item by index.
        /// Setting a value replaces the item at the index and updates the Id index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public virtual T this[int index]
        {
            get
            {
                return m_List[index];
            }
            set
            {
                if (Equals(value, default(T)))
                {
                    throw NullValueEx;
                }
                if (!value.Id.HasValue)
                {
                    throw GetNullIdEx(value);
                }
                lock (m_SafeUpdate)
                {
                    T old = m_List[index];

                    if (old.Id.HasValue)
                    {
                        // Writing back an item with the same Id is allowed. Only a change of Id
                        // has to be free in the index.
                        if (!Equals(old.Id.Value, value.Id.Value))
                        {
                            if (ContainsKey(value))
                            {
                                throw DublicateIdEx(value.Id.Value);
                            }
                        }
                    }
                    if (AddToDict(value) == false)
                    {
                        throw CanNotAddEx(value);
                    }
                    if (old.Id.HasValue)
                    {
                        if (value.Id.Value != old.Id.Value)
                        {
                            // The old entry is dropped only when the Id changed. When it is the
                            // same, AddToDict above has already overwritten it.
                            RemoveFromDict(old);
                        }
                    }
                    m_List[index] = value;
                }
            }
        }

        #endregion IList<T> Members

        #region ITDList members

        public object FindById(object item)
        {
            if (!Equals(item, default(T)))
            {
                if (item is long)
                {
                    return GetById((long)item);
                }
                else
                {
                    // Any other object is cast to T, which throws InvalidCastException for types
                    // that are neither T nor long.
                    return GetById((T)item);
                }
            }
            return default(T);
        }

        /// <summary>
        /// Find and returns object with specified Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public object FindById(long id)
        {
            return GetById(id);
        }

        /// <summary>
        /// Find and returns object with specified Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public object FindById(long? id)
        {
            return GetById(id);
        }
        #endregion
    }
}
