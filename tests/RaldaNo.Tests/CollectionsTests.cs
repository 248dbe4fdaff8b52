/*
 * Checks the grouped and keyed collections, the two-part keys and DisposableList by driving each
 * through adds, lookups, removals and clears. The tests also pin down behaviour that is easy to
 * break by accident. A group fetched earlier is emptied in place when its key is removed or the
 * collection cleared. DoubleIndexList keeps the first value for a repeated key pair.
 * DisposableList disposes each distinct object once even when one Dispose throws.
 */
namespace RaldaNo.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Xunit;

    public class GroupedCollectionsTests
    {
        [Fact]
        public void GrouppedList_AddsCountsRemovesAndClearsByKey()
        {
            var gl = new GrouppedList<string, int>();
            gl.Add("a", 1);
            gl.Add("a", 2);
            gl.Add("b", 3);
            Assert.Equal(2, gl.Count("a"));
            // Removing one value from group "a" leaves the other, so the group then holds only 2.
            Assert.True(gl.Remove("a", 1));
            Assert.Equal(new[] { 2 }, gl.GetGroup("a"));
            // With false as the second argument, a key that is not there gives null.
            Assert.Null(gl.GetGroup("z", false));
            // The group is held across the removal: removing "b" has to clear this same list,
            // which Assert.Empty checks, not just drop it from the map.
            var held = gl.GetGroup("b");
            gl.Remove("b");
            Assert.Empty(held);
            Assert.Equal(new[] { "a" }, gl.Keys);
            gl.Clear();
            Assert.True(gl.IsEmpty);
        }

        [Fact]
        public void GrouppedIndexedList_KeepsValuesByGroupAndKey()
        {
            var gil = new GrouppedIndexedList<string, int, string>();
            gil.Add("g", 1, "x");
            gil.Add("g", 1, "y");
            gil.Add("h", 2, "z");
            // Two values under the same group and key are both kept, so the count is 2, while an
            // unknown inner key counts 0.
            Assert.Equal(2, gil.Count("g", 1));
            Assert.Equal(0, gil.Count("g", 9));
            Assert.Null(gil.GetGroup("q", 1, false));
            Assert.False(gil.ContainsKey("q"));
            // Enumerating the collection itself yields the values of every group; OrderBy keeps
            // the check independent of dictionary order.
            Assert.Equal(new[] { "x", "y", "z" }, gil.OrderBy(v => v));
            // EnumerateGroup gives one sequence per inner key of the group; "g" has only key 1,
            // holding x and y.
            Assert.Equal(new[] { "x", "y" }, gil.EnumerateGroup("g").Single());
            Assert.Equal(2, gil.EnumerateAllGroups().Count());
            var held = gil.GetGroup("g", 1);
            gil.Clear();
            Assert.Empty(held);
            Assert.True(gil.IsEmpty);
        }

        [Fact]
        public void DoubleIndexList_KeepsTheFirstValueAndGivesTheDefaultForMisses()
        {
            var dil = new DoubleIndexList<string, int, string>("none");
            dil.Add("g", 1, "first");
            // A second value for the pair ("g", 1) is not stored, so GetValue below still gives
            // "first".
            dil.Add("g", 1, "second");
            dil.Add("h", 2, "z");
            Assert.Equal("first", dil.GetValue("g", 1));
            // A miss returns the default value passed to the constructor.
            Assert.Equal("none", dil.GetValue("q", 1));
            Assert.False(dil.ContainsKey("q"));
            Assert.True(dil.ContainsKey("h", 2));
            // Two values remain, because the duplicate pair was dropped.
            Assert.Equal(2, dil.Count());
            var all = new List<string>();
            foreach (var v in dil)
            {
                all.Add(v);
            }
            Assert.Equal(new[] { "first", "z" }, all.OrderBy(v => v));
            dil.Clear();
            Assert.True(dil.IsEmpty);
        }
    }

    public class CompositeKeyTests
    {
        [Fact]
        public void DualKeys_CompareAndHashByBothParts()
        {
            // The key compares by value over both parts, so a fresh (1, 2) finds the entry and the
            // swapped (2, 1) does not.
            var d = new Dictionary<DualIntKey, string> { [new DualIntKey(1, 2)] = "x" };
            Assert.Equal("x", d[new DualIntKey(1, 2)]);
            Assert.False(d.ContainsKey(new DualIntKey(2, 1)));
            // Ordering compares the first part before the second, so (1, 9) comes before (2, 0).
            Assert.True(new DualIntKey(1, 9) < new DualIntKey(2, 0));
            Assert.True(new DualIntKey(1, 2) != new DualIntKey(1, 3));
            // Any key compares greater than null.
            Assert.Equal(1, new DualIntKey(0, 0).CompareTo(null));

            var keys = new[] { new DualInt64Key(2, 0), new DualInt64Key(1, 9), new DualInt64Key(1, 3) };
            Array.Sort(keys);
            // Flattened after the sort, the keys run (1, 3), (1, 9), (2, 0).
            Assert.Equal(new long[] { 1, 3, 1, 9, 2, 0 }, keys.SelectMany(k => new[] { k.Key1, k.Key2 }));
            Assert.Equal(new DualInt64Key(5, 6).GetHashCode(), new DualInt64Key(5, 6).GetHashCode());
            // Both parts at -1 make the key empty; one part at -1 is not enough.
            Assert.True(new DualInt64Key(-1, -1).IsEmpty);
            Assert.False(new DualInt64Key(-1, 5).IsEmpty);
        }
    }

    public class DisposableListTests
    {
        /// <summary>
        /// Counts its Dispose calls and can be set to throw, so repeats and failures both show.
        /// </summary>
        private class Counter : IDisposable
        {
            public int Count;
            public bool Throw;

            public void Dispose()
            {
                Count++;
                if (Throw) throw new InvalidOperationException();
            }
        }

        [Fact]
        public void DisposableList_DisposesEachOnce_EvenWhenOneThrows()
        {
            var a = new Counter { Throw = true };
            var b = new Counter();
            using (var dl = new DisposableList())
            {
                // The arguments hold a duplicate (a twice) and a null.
                dl.Add(a, b, a, null);
                // An object that is not IDisposable is not added.
                dl.Add((object)"not disposable");
                dl.AddRange(new List<object> { b, 5, null });
                // Of everything added, only a and b are kept, each once.
                Assert.Equal(2, dl.ObjectsToDispose.Count);
            }
            // After the using block, a was disposed once even though its Dispose threw, and b was
            // still disposed.
            Assert.Equal(1, a.Count);
            Assert.Equal(1, b.Count);
        }
    }
}
