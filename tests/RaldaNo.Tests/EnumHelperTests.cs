/*
 * Checks the enum attribute readers on an enum whose members carry all, one or none of the
 * attributes, including what each reader falls back to when its attribute is missing.
 */
namespace RaldaNo.Tests
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Xunit;

    public class EnumHelperTests
    {
        public enum Color
        {
            [Description("Red colour"), ShortName("R"), EnumMember(Value = "red"), Value("#f00")]
            Red,
            [EnumMember(Value = "grn")]
            Green,
            Blue,
        }

        [Fact]
        public void EnumAttributes_AreReadWithTheirFallbacks()
        {
            Assert.Equal("Red colour", Color.Red.GetDescription());
            Assert.Equal("R", Color.Red.GetShortName());
            Assert.Equal("red", Color.Red.GetMemberValue());
            Assert.Equal("#f00", Color.Red.GetValue());
            Assert.Equal("#f00", Color.Red.GetAttributeOfType<ValueAttribute>().Value);
            // Without a ShortName the short name falls back to the EnumMember value, and with
            // neither attribute (Blue) to the member name.
            Assert.Equal("grn", Color.Green.GetShortName());
            // A missing Description or Value attribute gives an empty string, not null.
            Assert.Equal("", Color.Green.GetDescription());
            Assert.Equal("", Color.Green.GetValue());
            Assert.Equal("Blue", Color.Blue.GetShortName());
            Assert.Null(Color.Blue.GetAttributeOfType<DescriptionAttribute>());
            Assert.Equal(Color.Red, EnumHelper.GetValueByDescription<Color>("Red colour"));
        }

        [Fact]
        public void GetValueByDescription_ThrowsForAnUnknownOrNullDescription()
        {
            // An unmatched or null description throws a plain Exception; Assert.Throws requires
            // that exact type.
            Assert.Throws<Exception>(() => EnumHelper.GetValueByDescription<Color>("Purple"));
            Assert.Throws<Exception>(() => EnumHelper.GetValueByDescription<Color>(null));
        }
    }
}
