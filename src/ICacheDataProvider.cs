/*
 * Cache contract keyed by enum values that stores a list per key and tracks a sync time.
 */
namespace RaldaNo
{
    using System;
    using System.Collections.Generic;
    using System.Collections;

    public interface ICacheDataProvider
    {
        DateTime? LastSyncTime { get; set; }

        /// <summary>
        /// Keys are typed as Enum, so a value of any enum can serve as a key.
        /// </summary>
        bool IsLoaded(Enum cachedTable);

        bool IsEmpty(Enum cachedTable);

        ITDList GetCachedList(Enum cachedTable);

        void Add(Enum cachedTable, ITDList list);

        void Add(Enum cachedTable, IList list);
    }
}
