/*
 * The property has no setter, yet the List it returns can still be changed.
 */
namespace RaldaNo
{
    using System.Collections.Generic;

    public interface ITDAliasReader
    {
        List<TDAlias> Aliases { get; }
    }
}
