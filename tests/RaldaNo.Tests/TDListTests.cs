/*
 * Tests for TDList, a list that keeps an index from each item's id to the item. They cover adding,
 * finding, replacing and removing by id; refusing null, missing and duplicate ids; and rebuilding
 * the index. They also check moves that ask a callback about each adjacent pair in the new order,
 * and the round trip of ids through "~"-delimited strings. Most tests start from Five, items c1 to
 * c5 with ids 1 to 5, and read the order back through Codes.
 */
namespace RaldaNo.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Xunit;

    public class TDListTests
    {
        private static string Codes(IEnumerable<Item> items) => string.Join(",", items.Select(i => i.Code));

        private static TDList<Item> Five() => new TDList<Item>(Item.Range(5));

        /// <summary>
        /// Records the pairs an allow-check is shown, and refuses the one pair named.
        /// </summary>
        private static Func<Item, Item, bool> Check(List<string> seen, string refuse = null)
        {
            // The pair is recorded before it is judged, so a refused pair still appears in seen;
            // with refuse left null, every pair is allowed.
            return (a, b) =>
            {
                seen.Add(a.Code + ">" + b.Code);
                return a.Code + ">" + b.Code != refuse;
            };
        }

        #region Id-indexed list

        [Fact]
        public void IdIndexedList_AddsFindsReplacesAndRemovesById()
        {
            var list = new TDList<Item>(Item.Range(3));
            Assert.True(list.Add(new Item(4, "c4")));
            Assert.True(list.Insert(0, new Item(0, "c0")));
            Assert.True(list.AddUnique(new Item(5, "c5")));
            list.AddRange(new[] { new Item(6, "c6") });
            Assert.Equal("c0,c1,c2,c3,c4,c5,c6", Codes(list));

            Assert.Equal("c2", list.GetById(2L).Code);
            Assert.Same(list[3], list.FindById(3L));
            Assert.Equal(4, list.GetIdByCode("c4"));
            Assert.Same(list[1], list.GetObjByCode("c1"));

            var x2 = new Item(2, "x2");
            Assert.True(list.ReplaceById(x2));
            // Id 3 is replaced in its place and id 7 is appended at the end; both calls return
            // true.
            Assert.True(list.AddOrReplaceById(new Item(3, "x3")));
            Assert.True(list.AddOrReplaceById(new Item(7, "c7")));
            Assert.Same(x2, list.GetById(2L));
            Assert.Equal("c0,c1,x2,x3,c4,c5,c6,c7", Codes(list));

            // Trace from c0,c1,x2,x3,c4,c5,c6,c7: ids 0, 1 and 2 go by instance, by id and by
            // RemoveByIdEx, then x3 by predicate and c4 by range, which leaves c5,c6,c7.
            Assert.True(list.Remove(list.GetById(0L)));
            Assert.True(list.RemoveById(1L));
            Assert.Same(x2, list.RemoveByIdEx(2));
            Assert.Equal(1, list.RemoveAll(i => i.Code == "x3"));
            list.RemoveRange(new[] { list.GetById(4L) });
            Assert.Equal("c5,c6,c7", Codes(list));
            Assert.Null(list.GetById(4L));
            // Id 7 now sits at index 2, so the index answers with current positions after
            // removals.
            Assert.Equal(2, list.GetIdxById(7L));
        }

        [Fact]
        public void IdIndexedList_RefusesNullMissingAndDuplicateIds()
        {
            var list = Five();
            // A null item and a null id throw, while a duplicate id only makes the call return
            // false.
            Assert.Throws<ArgumentException>(() => list.Add(null));
            Assert.Throws<ArgumentException>(() => list.Add(new Item(null, "none")));
            Assert.False(list.Add(new Item(1, "dup")));
            Assert.False(list.Insert(0, new Item(2, "dup")));
            Assert.False(list.AddUnique(new Item(3, "dup")));
            Assert.False(list.ReplaceById(new Item(9, "missing")));
            Assert.False(list.RemoveById(9L));
            Assert.Equal("c1,c2,c3,c4,c5", Codes(list));
        }

        [Fact]
        public void RepairIndexSecure_ThrowsOnDuplicates_RepairIndexKeepsTheLast()
        {
            var items = new List<Item> { new Item(1, "a"), new Item(1, "b") };
            // The constructor throws on the duplicate id 1. Filling List directly skips the index,
            // and RepairIndex then rebuilds it so that the later item, "b", wins.
            Assert.Throws<AmbiguousMatchException>(() => new TDList<Item>((IEnumerable<Item>)items));

            var list = new TDList<Item>();
            list.List.AddRange(items);
            list.RepairIndex();
            Assert.Equal("b", list.GetById(1L).Code);
        }

        [Fact]
        public void RefusedInsert_LeavesNoGhostInTheIndex()
        {
            var list = new TDList<Item>(Item.Range(1));
            var y = new Item(9, "y");
            // Index 5 lies past the end of a one-item list, so the insert fails; id 9 must not
            // stay in the index, or the Add below would be refused as a duplicate.
            Assert.False(list.Insert(5, y));
            Assert.Null(list.GetById(9L));
            Assert.True(list.Add(y));
            Assert.Equal("c1,y", Codes(list));
        }

        [Fact]
        public void RemovingACopyWithTheSameId_LeavesListAndIndexUntouched()
        {
            var list = Five();
            var copy = new Item(1, "c1");
            // Removal matches the instance, so a separate item with the same id and code removes
            // nothing.
            Assert.False(list.Remove(copy));
            list.RemoveRange(new[] { copy });
            Assert.Equal(5, list.Count);
            Assert.Same(list[0], list.GetById(1L));
        }

        #endregion

        #region Reordering a list

        [Fact]
        public void Reordering_MovesItemsAsDocumented()
        {
            var list = Five();
            Assert.True(list.MoveUp(1));
            Assert.Equal("c2,c1,c3,c4,c5", Codes(list));
            Assert.True(list.MoveDown(list.GetById(2L)));
            Assert.Equal("c1,c2,c3,c4,c5", Codes(list));
            Assert.True(list.MoveToPosition(4, 0));
            Assert.Equal("c5,c1,c2,c3,c4", Codes(list));
            // c5 leaves the front of c5,c1,c2,c3,c4 and goes in at index 2 of the remaining four,
            // giving c1,c2,c5,c3,c4.
            Assert.True(list.MoveToPosition(list.GetById(5L), 2));
            Assert.Equal("c1,c2,c5,c3,c4", Codes(list));
            // The block c3,c4 moves up past c5 as one unit.
            list.MoveUp(new[] { list.GetById(3L), list.GetById(4L) });
            Assert.Equal("c1,c2,c3,c4,c5", Codes(list));
            list.MoveDown(new[] { list.GetById(1L) });
            Assert.Equal("c2,c1,c3,c4,c5", Codes(list));
            // The existing c5 moves from the end to the front, and the new c6 is inserted after
            // it.
            list.InsertRange(0, new[] { list.GetById(5L), new Item(6, "c6") });
            Assert.Equal("c5,c6,c2,c1,c3,c4", Codes(list));
            Assert.Equal("c6,c5,c2,c1,c3,c4", Codes(list.EmulateInsertRange(0, new[] { list.GetById(6L) })));
            // Index 0 cannot move up, and moving an item to its own index reports false.
            Assert.False(list.MoveUp(0));
            Assert.False(list.MoveToPosition(1, 1));
        }

        [Fact]
        public void MoveDownBlock_CheckSeesTheOrderAfterTheMove_AndARefusedPairCancels()
        {
            var list = Five();
            var seen = new List<string>();
            list.MoveDown(new[] { list.GetById(2L) }, Check(seen));
            Assert.Equal("c1,c3,c2,c4,c5", Codes(list));
            // The callback sees all four adjacent pairs of the order after the move, front to
            // back.
            Assert.Equal(new[] { "c1>c3", "c3>c2", "c2>c4", "c4>c5" }, seen);

            // A second move would give c1,c3,c4,c2,c5; the pair c4>c2 is refused, so the whole
            // move is cancelled.
            list.MoveDown(new[] { list.GetById(2L) }, Check(new List<string>(), "c4>c2"));
            Assert.Equal("c1,c3,c2,c4,c5", Codes(list));
        }

        [Fact]
        public void MoveUpBlock_CheckSeesTheOrderAfterTheMove()
        {
            var list = Five();
            var seen = new List<string>();
            list.MoveUp(new[] { list.GetById(3L), list.GetById(4L) }, Check(seen));
            Assert.Equal("c1,c3,c4,c2,c5", Codes(list));
            Assert.Equal(new[] { "c1>c3", "c3>c4", "c4>c2", "c2>c5" }, seen);
        }

        [Fact]
        public void MoveToPosition_CheckSeesTheOrderAfterTheMove()
        {
            var list = Five();
            var seen = new List<string>();
            Assert.True(list.MoveToPosition(0, 3, Check(seen)));
            Assert.Equal("c2,c3,c4,c1,c5", Codes(list));
            Assert.Equal(new[] { "c2>c3", "c3>c4", "c4>c1", "c1>c5" }, seen);

            // Moving c1 to index 0 would make c1>c2 the first pair, which is refused, so the call
            // returns false and nothing moves.
            Assert.False(list.MoveToPosition(list.GetById(1L), 0, Check(new List<string>(), "c1>c2")));
            Assert.Equal("c2,c3,c4,c1,c5", Codes(list));
        }

        [Fact]
        public void MoveToPosition_OutOfRangeTarget_IsClampedForTheCheckToo()
        {
            var list = Five();
            var seen = new List<string>();
            // Target 10 is clamped to the last index, 4, and the check's last pair, c5>c1, shows
            // it judged the clamped order.
            Assert.True(list.MoveToPosition(0, 10, Check(seen)));
            Assert.Equal("c2,c3,c4,c5,c1", Codes(list));
            Assert.Equal("c5>c1", seen.Last());

            // -3 is clamped to 0, so the refused pair c1>c2 is seen and the list stays as it was.
            Assert.False(list.MoveToPosition(list.GetById(1L), -3, Check(new List<string>(), "c1>c2")));
            Assert.Equal("c2,c3,c4,c5,c1", Codes(list));
        }

        #endregion

        #region Delimited id lists

        [Fact]
        public void DelimitedIdLists_RoundTrip()
        {
            var list = new TDList<Item>(new[] { new Item(1), new Item(32), new Item(4), new Item(12) });
            list.Remove(list.GetById(12L));
            // Ids come out in list order, wrapped and separated by "~"; the removed 12 is gone.
            Assert.Equal("~1~32~4~", list.GetDelimitedIdList());
            Assert.Equal(new long?[] { 1, 32 }, list.GetListByDelimitedIDs("~1~32~12~", "~").Select(i => i.Id));
            // Without a delimiter argument the "~" form is parsed; results follow the string's
            // order, and "x", the empty entry and the absent 99 are skipped.
            Assert.Equal(new long?[] { 4, 1 }, list.FindAll("4~x~~1~99").Select(i => i.Id));

            Assert.Equal("~1~32~4~", new long[] { 1, 32, 4 }.GetDelimitedList());
            Assert.Equal("~1~32~4~", list.GetDelimitedList());
            Assert.Equal(new long[] { 1, 32, 4 }, "~1~32~4~".GetInt64Array());
            Assert.Equal(new[] { 1, 32, 4 }, "~1~~32~4~".EnumerateInt32());
            // The empty middle entry keeps its place as -1, while the outer delimiters add no
            // entries.
            Assert.Equal(new long[] { 3, -1, 5 }, "~3~~5~".GetInt64ArrayExact());
            Assert.Equal(new[] { 3, 0, 5 }, "3;;5".GetInt32ArrayExact(';', 0));
            // Sorted first, because the order of GetIdArray is not asserted.
            Assert.Equal(new long[] { 1, 4, 32 }, list.GetIdArray().OrderBy(i => i));
        }

        #endregion
    }
}
