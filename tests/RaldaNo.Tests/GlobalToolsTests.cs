/*
 * Checks GlobalTools' extension helpers for strings, value conversion, property printing, sets,
 * dictionaries of lists, id-keyed lists, enumeration and bit arrays. The assertions spell out the
 * edge cases: null and empty input, duplicate ids, missing keys and stepping through indexes.
 */
namespace RaldaNo.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Xunit;

    public class GlobalToolsTests
    {
        #region String helpers

        [Fact]
        public void StringHelpers_AppendJoinAndCompareAsDocumented()
        {
            // Append writes the value followed by a ", " separator and skips a null, so three
            // calls give "a, b, ".
            Assert.Equal("a, b, ", "".Append("a").Append(null).Append("b"));
            // With a custom check the empty string passes, so only its ":" separator is added.
            Assert.Equal("x:", "x".Append("", ":", v => v != null));
            Assert.Equal("Name: Bob", "Name: ".AppendIfNotEmpty("Bob"));
            Assert.Null("Name: ".AppendIfNotEmpty("Bob", ""));
            // Join trims each value and drops null and blank ones.
            Assert.Equal("a,b", GlobalTools.Join(",", "a ", null, " ", "b"));
            // Given a predicate, Join keeps whatever it accepts, so the empty string stays and
            // produces a double comma.
            Assert.Equal("a,,b", GlobalTools.Join(",", v => v != null, "a", null, "", "b"));
            Assert.Equal("a|b", GlobalTools.Join("|", new List<string> { " a", "", "b" }));
            Assert.Equal("a|b", new List<string> { "a", null, "b" }.Join("|"));
            // A null array joins to an empty string.
            Assert.Equal("", GlobalTools.Join(",", (string[])null));
            Assert.True("Abc".EqualsIgnoreCase("aBC"));
            Assert.True("Hello World".ContainsIgnoreCase("WORLD"));
            Assert.False("Hello".ContainsIgnoreCase("x"));
        }

        #endregion

        #region Value conversion and printing

        [Fact]
        public void Conversions_GiveDefaultsForNull()
        {
            object none = null;
            Assert.True("TRUE".GetBool());
            // The default applies to null, not to text that is not true: "yes" gives false even
            // with a true default.
            Assert.False("yes".GetBool(true));
            Assert.True(none.GetBool(true));
            Assert.Null(none.GetBoolN());
            // The N variants give null for null input and convert anything else, so 1 becomes
            // true.
            Assert.True(1.GetBoolN());
            Assert.Equal(7, "7".GetInt());
            Assert.Equal(3, none.GetInt(3));
            Assert.Null(none.GetIntN());
            Assert.Equal(5L, 5.GetInt64N());
            Assert.Equal(9L, none.GetInt64(9));
            Assert.Equal(1.5, 1.5m.GetDouble());
            Assert.Null(none.GetDoubleN());
            Assert.Equal(2.5m, 2.5.GetDecimal());
            Assert.Null(none.GetDecimalN());
            var day = new DateTime(2026, 12, 14);
            Assert.Equal(day, none.GetDateTime(day));
            Assert.Equal(day, ((object)day).GetDateTimeN());
        }

        [Fact]
        public void PrintAllProperties_SkipsDefaults()
        {
            // IsDefaultFor compares against the default of the given type, and false is not the
            // default of string.
            Assert.True(GlobalTools.IsDefaultFor(0, typeof(int)));
            Assert.False(GlobalTools.IsDefaultFor(false, typeof(string)));
            // An indent of 2 puts two spaces before each line, and the null Code is left out.
            var lines = new Item(1) { Description = "d" }.PrintAllProperties(2).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            Assert.Contains("  Id: 1", lines);
            Assert.Contains("  Description: d", lines);
            Assert.DoesNotContain(lines, l => l.Contains("Code:"));
            // With false as the second argument, default-valued properties are printed too, as
            // "(null)".
            Assert.Contains("Code: (null)", new Item(1).PrintAllProperties(0, false));
            Assert.Equal("{Null}", ((object)null).PrintAllProperties());
            // For a collection, its own properties such as Count are printed.
            Assert.Contains("Count: 2", new List<int> { 1, 2 }.PrintAllProperties());
        }

        #endregion

        #region Set, dictionary and list helpers

        [Fact]
        public void SetAndDictionaryHelpers_WorkAsDocumented()
        {
            var hs = new HashSet<int> { 1, 2, 3 };
            // Intersect changes the first set in place.
            GlobalTools.Intersect(hs, new HashSet<int> { 2, 3, 4 });
            Assert.Equal(new[] { 2, 3 }, hs.OrderBy(i => i));
            // Join adds the other set's members to hs; AddRange adds 8, and 2 is already there.
            hs.Join(new HashSet<int> { 9 });
            hs.AddRange(new[] { 2, 8 });
            Assert.Equal(new[] { 2, 3, 8, 9 }, hs.OrderBy(i => i));
            // Set replaces the whole content.
            hs.Set(new[] { 5 });
            Assert.Equal(new[] { 5 }, hs);
            // Intersecting with null empties the set.
            GlobalTools.Intersect(hs, null);
            Assert.Empty(hs);

            var d = new Dictionary<int, TDList<Item>>();
            // AddUnique creates the list under a new key, then refuses a second item with the same
            // Id even though it is a different object.
            Assert.True(d.AddUnique(1, new Item(5)));
            Assert.False(d.AddUnique(1, new Item(5)));
            Assert.True(d.AddUnique((int?)2, new Item(6)));
            // A null key adds nothing and returns false.
            Assert.False(d.AddUnique((int?)null, new Item(7)));
            Assert.Single(d.GetValues((int?)1));
            Assert.Null(d.GetValues((int?)9));
            // RemoveById takes the item out of the key's list but leaves the empty list under the
            // key, as d[1] shows.
            Assert.True(d.RemoveById(1, new Item(5)));
            Assert.False(d.RemoveById((int?)9, new Item(5)));
            Assert.Empty(d[1]);

            var names = new Dictionary<int, string> { [1] = "x" };
            // TryGetValue gives null for a null or missing key.
            Assert.Equal("x", names.TryGetValue((int?)1));
            Assert.Null(names.TryGetValue((int?)null));
            Assert.Null(names.TryGetValue(2));
        }

        [Fact]
        public void ListHelpers_FindReplaceAndRemoveById()
        {
            var l = Item.Range(3);
            // Indexes are zero-based, so Id 2 is at position 1.
            Assert.Equal(1, l.GetItemIndexById(2));
            Assert.Equal("c3", l.GetItemById(3).Code);
            Assert.True(l.ContainsId(1));
            Assert.False(l.ContainsId(null));
            // ReplaceItemById puts the new object in the position of the item with Id 2, so code
            // "x" appears there.
            Assert.True(l.ReplaceItemById(new Item(2, "x")));
            Assert.True(l.RemoveItemById(1));
            Assert.True(l.RemoveItemById(new Item(3)));
            Assert.False(l.RemoveItemById(9));
            // AddRangeUniqueId skips an Id already in the list, a null Id and a repeat within the
            // range itself, so only the first Id 4 goes in.
            l.AddRangeUniqueId(new[] { new Item(2, "dup"), new Item(4, "c4"), new Item(null), new Item(4, "dup") });
            Assert.True(l.AddWithUniqueId(new Item(5, "c5")));
            Assert.False(l.AddWithUniqueId(new Item(5, "dup")));
            Assert.Equal("x,c4,c5", string.Join(",", l.Select(i => i.Code)));
        }

        [Fact]
        public void EnumerationAndBitHelpers_WorkAsDocumented()
        {
            // Null items are dropped, and an array argument is flattened into the sequence.
            Assert.Equal(new[] { "a", "b" }, GlobalTools.Enumerate("a", null, "b"));
            Assert.Equal(new[] { "a", "b", "c" }, GlobalTools.Enumerate(new[] { "a", null }, "b", "c"));
            var nums = new[] { 1, 2, 3, 4, 5 };
            // The arguments are a start index and a step: indexes 1 and 3 give 2 and 4, and a step
            // of 0 gives nothing.
            Assert.Equal(new[] { 2, 4 }, nums.Enumerate(1, 2));
            Assert.Empty(nums.Enumerate(0, 0));
            var seen = new List<int>();
            // Start index 4 with step -2 visits indexes 4, 2 and 0, adding 5, 3 and 1; the second
            // call adds 1 and 3.
            nums.ExecuteForEach(4, -2, seen.Add);
            nums.ExecuteForEach(seen.Add, 0, 9, 2);
            Assert.Equal(new[] { 5, 3, 1, 1, 3 }, seen);

            var bits = new BitArray(10);
            bits[0] = true;
            bits[9] = true;
            // Bits are packed eight to a byte, lowest bit first: bit 0 gives 0x01 in byte 0 and
            // bit 9 gives 0x02 in byte 1.
            var bytes = GlobalTools.ConvertToByteArray(bits);
            Assert.Equal(new byte[] { 0x01, 0x02 }, bytes);
            // Converting back yields whole bytes, 16 bits, and the padding bits are false.
            var back = GlobalTools.ConvertToBitArray(bytes);
            Assert.Equal(16, back.Length);
            Assert.True(back[9]);
            Assert.False(back[8]);
        }

        #endregion
    }
}
