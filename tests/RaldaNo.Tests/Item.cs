namespace RaldaNo.Tests
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The IIdCode item the tests put in the lists.
    /// </summary>
    public class Item : IdCodeDescA
    {
        public Item(long? id, string code = null)
        {
            Id = id;
            Code = code;
        }

        /// <summary>
        /// Items with Ids 1..count and codes c1..cN.
        /// </summary>
        public static List<Item> Range(int count)
        {
            return Enumerable.Range(1, count).Select(i => new Item(i, "c" + i)).ToList();
        }
    }
}
