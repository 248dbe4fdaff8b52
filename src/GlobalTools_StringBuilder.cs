/*
 * Collects general helpers: string appending and joining, loose object-to-primitive conversion,
 * building and parsing delimiter-wrapped id lists (default "~"), in-place HashSet set operations,
 * id-based lookups over IIdCode items, exception message flattening and bit/byte packing.
 * GetDelimitedList writes lists such as "~1~2~", which EnumerateInt64, EnumerateInt32 and their
 * Exact variants read back. The IIdCode helpers treat Id as a nullable long and compare items only
 * by it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RaldaNo
{
    public static partial class GlobalTools
    {

        /// <summary>
        /// Postfix always follows the accepted value, so "".Append("a").Append("b") gives "a, b, "
        /// with a trailing separator. The default condition rejects null or empty values.
        /// </summary>
        public static string Append(this string s, string value, string postfix = ", ", Predicate<string> condition = null)
        {
            if (condition == null) condition = (v) => !string.IsNullOrEmpty(v);
            if (!condition.Invoke(value)) return s;
            return s + value + postfix;
        }

        /// <summary>
        /// All or nothing: no values, or any null or empty value, gives null rather than the
        /// header. "Tel: ".AppendIfNotEmpty("555","-1") gives "Tel: 555-1".
        /// </summary>
        public static string AppendIfNotEmpty(this string header, params string[] values)
        {
            if (values == null || values.Length == 0) return null;
            foreach (var str in values)
                if (string.IsNullOrEmpty(str)) return null;
            return header + String.Join("", values);
        }

        public static bool EqualsIgnoreCase(this string s, string value) => String.Equals(s, value, StringComparison.CurrentCultureIgnoreCase);

        /// <summary>
        /// IndexOf is called on s, so s must not be null; the comparison uses the current culture.
        /// </summary>
        public static bool ContainsIgnoreCase(this string s, string value) => s.IndexOf(value, StringComparison.CurrentCultureIgnoreCase) >= 0;

        public static string Join(string separator, Predicate<string> condition, params string[] values)
        {
            if (values == null) return "";
            // Values go to condition untrimmed, and nulls included.
            return string.Join(separator, values.Where(v => condition(v)).ToArray());
        }

        public static string Join(string separator, params string[] values)
        {
            if (values == null) return "";
            // Each value is trimmed and then dropped if empty, so (", ", " a ", null, "  ", "b")
            // gives "a, b".
            return string.Join(separator, values.Select(v => (v ?? "").Trim()).Where(v => !string.IsNullOrEmpty(v)).ToArray());
        }

        public static string Join(string separator, IEnumerable<string> values)
        {
            if (values == null || !values.Any()) return "";
            return string.Join(separator, values.Select(v => (v ?? "").Trim()).Where(v => !string.IsNullOrEmpty(v)).ToArray());
        }

        /// <summary>
        /// Same trimming as the other overloads, in extension form with the separator second.
        /// </summary>
        public static string Join(this IEnumerable<string> values, string separator)
        {
            if (values == null || !values.Any()) return "";
            return string.Join(separator, values.Select(v => (v ?? "").Trim()).Where(v => !string.IsNullOrEmpty(v)).ToArray());
        }

        public static int GetCombinedHashCode(params object[] items)
        {
            if (items == null) return 0;

            // The result depends on order, with seed 23 and factor 31. With hashes 1 and 2:
            // 23*31+1=714, then 714*31+2=22136.
            return items.Aggregate(23, (current, item) => current * 31 + item.GetHashCode());
        }


        public static bool GetBool(this object obj, bool defaultValue = false)
        {
            // Strings give true only for "1" or "true" in any case. Any other string, "" included,
            // gives false, not defaultValue. Non-strings go through Convert.ToBoolean, so 0 gives
            // false.
            return obj is string ? (((string) obj).ToLower() == "1" || ((string) obj).ToLower() == "true") : (obj == null ? defaultValue : Convert.ToBoolean(obj));
        }

        public static bool? GetBoolN(this object obj)
        {
            // Same string rule, but null gives null; a non-null string never gives null.
            return obj is string ? (((string)obj).ToLower() == "1" || ((string)obj).ToLower() == "true") : (obj == null ? ((bool?)null) : Convert.ToBoolean(obj));
        }

        /// <summary>
        /// These converters return the default only for null. Other values go through Convert and
        /// throw on unconvertible or out-of-range input; Convert.ToInt32(2.5) rounds to even,
        /// giving 2.
        /// </summary>
        public static int GetInt(this object obj, int defaultValue = 0) => (obj == null ? defaultValue : Convert.ToInt32(obj));

        public static int? GetIntN(this object obj) => obj == null ? ((int?)null) : Convert.ToInt32(obj);

        public static long GetInt64(this object obj, long defaultValue = 0) => (obj == null ? defaultValue : Convert.ToInt64(obj));

        public static long? GetInt64N(this object obj) => obj == null ? ((long?)null) : Convert.ToInt64(obj);

        public static double GetDouble(this object obj, double defaultValue = 0) => (obj == null ? defaultValue : Convert.ToDouble(obj));

        public static double? GetDoubleN(this object obj) => obj == null ? ((double?)null) : Convert.ToDouble(obj);

        public static DateTime GetDateTime(this object obj, DateTime defaultValue = default(DateTime)) => (obj == null ? defaultValue : Convert.ToDateTime(obj));

        public static DateTime? GetDateTimeN(this object obj) => obj == null ? ((DateTime?)null) : Convert.ToDateTime(obj);

        public static decimal GetDecimal(this object obj, decimal defaultValue = 0) => obj == null ? defaultValue : Convert.ToDecimal(obj);

        public static decimal? GetDecimalN(this object obj) => obj == null ? ((decimal?)null) : Convert.ToDecimal(obj);

        public static IEnumerable<long> EnumerateInt64(this string str, char delimiter = '~')
        {
            // Empty fields are discarded, so "~1~~2~" gives 1, 2. Conversion is lazy, so bad
            // tokens throw only while iterating.
            return string.IsNullOrEmpty(str) ? Enumerable.Empty<long>() : str.Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToInt64(s));
        }

        public static long[] GetInt64Array(this string str, char delimiter = '~')
        {
            return string.IsNullOrEmpty(str) ? new long[0] : EnumerateInt64(str, delimiter).ToArray();
        }


        /// <summary>
        /// One leading and one trailing delimiter are stripped, and inner empty fields are kept as
        /// defaultValue. "~1~~2~": startIdx 1, len 6-1-1=4, "1~~2" splits to 1, -1, 2. "~" gives
        /// len -1, so the result is empty.
        /// </summary>
        public static IEnumerable<long> EnumerateInt64Exact(this string str, char delimiter = '~', long defaultValue = -1)
        {
            if (string.IsNullOrEmpty(str)) return Enumerable.Empty<long>();

            int startIdx = (str[0] == delimiter) ? 1 : 0;
            int len = str.Length - startIdx - (str[str.Length - 1] == delimiter ? 1 : 0);
            if (len <= 0) return Enumerable.Empty<long>();

            return str.Substring(startIdx, len)
                      .Split(new[] {delimiter})
                      .Select(s => string.IsNullOrEmpty(s) ? defaultValue : Convert.ToInt64(s));
        }

        public static long[] GetInt64ArrayExact(this string str, char delimiter = '~', long defaultValue = -1)
        {
            return string.IsNullOrEmpty(str) ? new long[0]: EnumerateInt64Exact(str, delimiter, defaultValue).ToArray();
        }



        public static IEnumerable<int> EnumerateInt32(this string str, char delimiter = '~')
        {
            return string.IsNullOrEmpty(str) ? Enumerable.Empty<int>() : str.Split(new[] {delimiter}, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToInt32(s));
        }

        public static int[] GetInt32Array(this string str, char delimiter = '~')
        {
            return string.IsNullOrEmpty(str) ? new int[0] : EnumerateInt32(str, delimiter).ToArray();
        }


        /// <summary>
        /// Same trimming and default filling as EnumerateInt64Exact; values outside the int range
        /// throw.
        /// </summary>
        public static IEnumerable<int> EnumerateInt32Exact(this string str, char delimiter = '~', int defaultValue = -1)
        {
            if (string.IsNullOrEmpty(str)) return Enumerable.Empty<int>();

            int startIdx = (str[0] == delimiter) ? 1 : 0;
            int len = str.Length - startIdx - (str[str.Length-1] == delimiter ? 1 : 0);
            if (len <= 0) return Enumerable.Empty<int>();

            return str.Substring(startIdx, len)
                      .Split(new[] {delimiter})
                      .Select(s => string.IsNullOrEmpty(s) ? defaultValue : Convert.ToInt32(s));
        }

        public static int[] GetInt32ArrayExact(this string str, char delimiter = '~', int defaultValue = -1)
        {
            return string.IsNullOrEmpty(str) ? new int[0] : EnumerateInt32Exact(str, delimiter, defaultValue).ToArray();
        }


        /// <summary>
        /// Intersects in place, and a null or empty source clears target. Items to drop are
        /// collected first because a HashSet cannot be changed while it is being enumerated.
        /// </summary>
        public static void Intersect<T>(this HashSet<T> target, HashSet<T> source)
        {
            if (target == null) return;
            if (source == null || source.Count == 0)
            {
                target.Clear();
                return;
            }
            var toRemove = new List<T>();
            foreach (var item in target)
                if (!source.Contains(item)) toRemove.Add(item);
            for (var i = 0; i < toRemove.Count; i++)
                target.Remove(toRemove[i]);
        }

        /// <summary>
        /// Adds source into target as a union; duplicates are absorbed by the set.
        /// </summary>
        public static void Join<T>(this HashSet<T> target, HashSet<T> source)
        {
            if (target == null || source == null || source.Count == 0) return;
            foreach (var item in source)
                target.Add(item);
        }

        /// <summary>
        /// A null source leaves target untouched, while an empty source clears it.
        /// </summary>
        public static void Set<T>(this HashSet<T> target, IEnumerable<T> source)
        {
            if (target == null || source == null) return;
            target.Clear();
            foreach (var item in source)
                target.Add(item);
        }

        public static void AddRange<T>(this HashSet<T> target, IEnumerable<T> source)
        {
            if (target == null || source == null) return;
            foreach (var item in source)
                target.Add(item);
        }

        /// <summary>
        /// The list for a key is created on first use. The result is whatever TDList.AddUnique
        /// returns.
        /// </summary>
        public static bool AddUnique<TK, TV>(this Dictionary<TK, TDList<TV>> dict, TK key, TV value) where TV : IIdCode
        {
            if (dict == null) return false;
            if (!dict.ContainsKey(key)) dict[key] = new TDList<TV>();

            TDList<TV> list = dict[key];
            return list.AddUnique(value);
        }

        public static bool AddUnique<TK, TV>(this Dictionary<TK, TDList<TV>> dict, TK? key, TV value)
            where TK : struct where TV : IIdCode
        {
            // A null key returns false without creating an entry.
            if (dict == null || key == null) return false;
            if (!dict.ContainsKey(key.Value)) dict[key.Value] = new TDList<TV>();

            var list = dict[key.Value];
            return list.AddUnique(value);
        }

        public static bool RemoveById<TK, TV>(this Dictionary<TK, TDList<TV>> dict, TK key, TV value) where TV : IIdCode
        {
            // Entries are never removed from the dictionary here, even if their list ends up with
            // no items.
            if (dict == null || !dict.ContainsKey(key)) return false;

            var list = dict[key];
            return list.RemoveById(value);
        }

        public static bool RemoveById<TK, TV>(this Dictionary<TK, TDList<TV>> dict, TK? key, TV value) where TK : struct where TV : IIdCode
        {
            if (dict == null || key == null || !dict.ContainsKey(key.Value)) return false;

            var list = dict[key.Value];
            return list.RemoveById(value);
        }

        public static TDList<TV> GetValues<TK, TV>(this Dictionary<TK, TDList<TV>> dict, TK? key) where TK : struct where TV : IIdCode
        {
            // Null for a null or absent key.
            if (dict == null || key == null || !dict.ContainsKey(key.Value)) return null;
            return dict[key.Value];
        }


        /// <summary>
        /// Wraps both ends in the delimiter, so {1,2} gives "~1~2~". Empty or null input gives "".
        /// </summary>
        public static string GetDelimitedList(this IEnumerable<long> list, string delimiter = "~") 
            => (list == null || !list.Any()) ? "" : delimiter+string.Join(delimiter, list)+delimiter;

        public static string GetDelimitedList(this IEnumerable<int> list, string delimiter = "~") 
            => (list == null || !list.Any()) ? "" : delimiter + string.Join(delimiter, list) + delimiter;

        /// <summary>
        /// Items with a null Id leave empty fields, so ids 5 and null give "~5~~".
        /// EnumerateInt64Exact reads that back as 5, -1.
        /// </summary>
        public static string GetDelimitedList<T>(this IEnumerable<T> list, string delimiter = "~") where T:IIdCode
            => (list == null || !list.Any()) ? "" : delimiter + string.Join(delimiter, list.Select(item => item.Id)) + delimiter;

        /// <summary>
        /// Emptiness is checked before filtering, so when every item is filtered out the result is
        /// "~~", not "".
        /// </summary>
        public static string GetDelimitedList<T>(this IEnumerable<T> list, Predicate<T> condition, string delimiter = "~") where T : IIdCode
            => (list == null || !list.Any()) ? "" : delimiter + string.Join(delimiter, list.Where(item => condition(item)).Select(item => item.Id)) + delimiter;

        public static long[] GetIdArray<T>(this IList<T> list, string delimiter = "~") where T : IIdCode 
        {
            // Null ids are skipped and duplicates collapse; HashSet does not guarantee the order
            // of the returned ids.
            if (list == null || list.Count == 0) return new long[0];

            var ids = new HashSet<long>();
            foreach (var item in list)
            {
                if (item.Id == null) continue;
                ids.Add(item.Id.Value);
            }
            return ids.ToArray();
        }


        /// <summary>
        /// Yields messages lazily and depth first. AggregateException trees are flattened and each
        /// inner exception is unwrapped recursively. Other exceptions follow the InnerException
        /// chain until null. Messages containing the generic "one or more errors occurred" text are
        /// dropped.
        /// </summary>
        public static IEnumerable<string> UnwrapException(this Exception ex)
        {
            if (ex != null)
            {
                if (!string.IsNullOrEmpty(ex.Message) && !ex.Message.ToLower().Contains("one or more errors occurred"))
                    yield return ex.Message;
                var ae = ex as AggregateException;
                if (ae != null)
                {
                    var flatAe = ae.Flatten();
                    if (flatAe?.InnerExceptions != null)
                        foreach (var ie in flatAe.InnerExceptions)
                            foreach (var str in UnwrapException(ie))
                                if (!str.ToLower().Contains("one or more errors occurred"))
                                    yield return str;
                }
                else
                {
                    foreach (var str in UnwrapException(ex.InnerException))
                        yield return str;
                }
            }
        }

        public static string GetExceptionMessage(this Exception ex, string delimiter = null)
        {
            var s = string.Join(delimiter ?? Environment.NewLine, UnwrapException(ex));
            // Any joined text containing "deadlock" (case-sensitive) replaces the whole result
            // with a fixed retry notice.
            return !s.Contains("deadlock") ? s : ("Unfortunately due to the big number of simultaneous update requests your data could not be saved." + Environment.NewLine + "Please try again.");
        }

        public static TV TryGetValue<TK, TV>(this Dictionary<TK, TV> dict, TK? key) where TK : struct
        {
            // A null or missing key gives default(TV), which looks the same as a stored default
            // value.
            if (key == null || !dict.ContainsKey(key.Value)) return default(TV);
            return dict[key.Value];
        }

        public static TV TryGetValue<TK, TV>(this Dictionary<TK, TV> dict, TK key) 
        {
            // For a value-type TK the null check never matches.
            if (key == null || !dict.ContainsKey(key)) return default(TV);
            return dict[key];
        }

        /// <summary>
        /// Only the first item with a matching id is removed.
        /// </summary>
        public static bool RemoveItemById<T>(this List<T> list, long? id) where T : IIdCode
        {
            if (id == null || list == null || list.Count == 0) return false;

            var idx = list.FindIndex(item => item.Id == id.Value);
            if (idx < 0) return false;

            list.RemoveAt(idx);
            return true;
        }

        public static bool RemoveItemById<T>(this List<T> list, T item) where T : IIdCode
        {
            if (item?.Id == null || list == null || list.Count == 0) return false;

            var idx = list.FindIndex(obj => obj.Id == item.Id.Value);
            if (idx < 0) return false;

            list.RemoveAt(idx);
            return true;
        }

        /// <summary>
        /// Replaces the first item with the same id in place; it never adds an item when none
        /// matches.
        /// </summary>
        public static bool ReplaceItemById<T>(this List<T> list, T item) where T : IIdCode
        {
            if (item?.Id == null || list == null || list.Count == 0) return false;

            var idx = list.FindIndex(obj => obj.Id == item.Id.Value);
            if (idx < 0) return false;

            list[idx] = item;
            return true;
        }

        /// <summary>
        /// Returns -1 when nothing matches, as FindIndex does.
        /// </summary>
        public static int GetItemIndexById<T>(this List<T> list, long? id) where T : IIdCode
        {
            if (id == null || list == null || list.Count == 0) return -1;
            return list.FindIndex(item => item.Id == id.Value);
        }

        public static T GetItemById<T>(this List<T> list, long? id) where T : IIdCode
        {
            if (id == null || list == null || list.Count == 0) return default(T);
            return list.Find(item => item.Id == id.Value);
        }


        public static bool ContainsId<T>(this List<T> list, long? id) where T : IIdCode
            => (list != null && list.Count > 0 && id.HasValue && list.Any(i => i.Id == id.Value));

        /// <summary>
        /// Existing null ids are recorded as -1, and incoming items with a null id are skipped. Ids
        /// are added to the set as items go in, so duplicates within values are dropped too: with
        /// existing {1} and incoming 1, 2, 2, null, one item with id 2 is added.
        /// </summary>
        public static void AddRangeUniqueId<T>(this List<T> list, IEnumerable<T> values) where T : IIdCode
        {
            if (list == null) list = new List<T>();

            if (values == null) return;

            var ids = new HashSet<long>();
            list.ForEach(item => ids.Add(item.Id.HasValue ? item.Id.Value : -1));

            foreach (var item in values)
            {
                if (item.Id == null) continue;
                if (!ids.Add(item.Id.Value)) continue;
                list.Add(item);
            }
        }

        public static bool AddWithUniqueId<T>(this List<T> list, T item) where T : IIdCode
        {
            if (item?.Id == null) return false;

            // A null list cannot take the item, so it is not stored.
            if (list == null) return false;

            // Ids are compared as nullable longs.
            if (list.FindIndex(obj => obj.Id == item.Id) >= 0) return false;

            list.Add(item);
            return true;
        }



        public static IEnumerable<T> Enumerate<T>(params T[] items)
        {
            // Null items are skipped lazily.
            if (items != null) foreach (var item in items) if (item != null) yield return item;
        }

        public static IEnumerable<T> Enumerate<T>(IEnumerable<T> others, params T[] items)
        {
            // Items from others come first, then the params items, with nulls skipped in both.
            if (others != null) foreach (var item in others) if (item != null) yield return item;
            if (items != null) foreach (var item in items) if (item != null) yield return item;
        }


        /// <summary>
        /// Walks every step-th item: startFrom 1 and step 2 on five items give indices 1 and 3.
        /// Invalid arguments yield nothing.
        /// </summary>
        public static IEnumerable<T> Enumerate<T>(this IList<T> list, int startFrom, int step)
        {
            if (list == null || list.Count == 0 || startFrom < 0 || step <= 0 || startFrom >= list.Count) yield break;

            for (int i = startFrom; i < list.Count; i += step)
                yield return list[i];
        }

        public static void ExecuteForEach<T>(this IList<T> list, int startFrom, int step, Action<T> execute)
        {
            // A step of 0 is rejected because either loop would never end.
            if (list == null || startFrom < 0 || step == 0 || startFrom >= list.Count || execute == null) return;

            if (step > 0)
            {
                for (int i = startFrom; i < list.Count; i += step)
                    execute(list[i]);
            }
            else
            {
                // A negative step walks backward down to 0: startFrom 4 and step -2 visit 4, 2, 0.
                for (int i = startFrom; i >= 0; i += step)
                    execute(list[i]);
            }
        }

        public static void ExecuteForEach<T>(this IList<T> list, Action<T> execute, params int[] idxs)
        {
            if (list == null || list.Count == 0 || idxs == null || idxs.Length == 0 || execute == null) return;

            // Out-of-range indices are skipped, and repeated indices run more than once.
            foreach (var i in idxs)
                if (i >= 0 && i < list.Count) execute(list[i]);
        }

        public static byte[] ConvertToByteArray(System.Collections.BitArray bitArray)
        {
            // Bit i goes to bit i%8 of byte i/8, least significant first. Ten bits need (10+7)/8=2
            // bytes, and bits 0 and 9 set give {0x01, 0x02}.
            byte[] bytes = new byte[(bitArray.Length + 7) / 8];

            for (int i = 0; i < bitArray.Length; i++)
            {
                if (bitArray[i])
                {
                    int bytePos = i / 8;
                    int bitPos = i % 8;
                    bytes[bytePos] |= (byte)(1 << bitPos);
                }
            }

            return bytes;
        }

        public static System.Collections.BitArray ConvertToBitArray(byte[] byteArray) 
        {
            // The length is always a multiple of 8, so padding bits from ConvertToByteArray come
            // back as extra false bits.
            System.Collections.BitArray bitArray = new System.Collections.BitArray(byteArray.Length * 8, false);

            for (int i = 0; i < byteArray.Length; i++)
            {
                byte currentByte = byteArray[i];
                for (int j = 0; j < 8; j++)
                    bitArray[i * 8 + j] = ((currentByte & (1 << j)) != 0);
            }

            return bitArray;
        }

        /// <summary>
        /// Walks to the innermost exception and returns its message, or an empty string when ex is
        /// null.
        /// </summary>
        public static string GetInnerError(Exception ex)
        {
            string s = string.Empty;
            for (; ex != null; ex = ex.InnerException)
                s = ex.Message;
            return s;
        }
    }

}
