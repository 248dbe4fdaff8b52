/*
 * Checks that a select list splits into field and alias pairs, without brackets, upper-cased, with
 * AS optional and line breaks allowed; a field with no alias is its own alias, and null gives an
 * empty list.
 */
namespace RaldaNo.Tests
{
    using System.Linq;
    using Xunit;

    public class TDAliasTests
    {
        [Fact]
        public void GetAliasesList_ReadsFieldsAndAliases()
        {
            var aliases = TDAlias.GetAliasesList("[F1] AS A1, f2 a2,\r\n f3");
            Assert.Equal(new[] { "F1 : A1", "F2 : A2", "F3 : F3" }, aliases.Select(a => a.ToString()));
            Assert.Empty(TDAlias.GetAliasesList(null));
        }
    }
}
