/*
 * Two mode values, where AddToCacheList is 0 and so the enum's default value.
 */
namespace RaldaNo
{
    public enum PopulateByRefMode
    {
        AddToCacheList = 0,
        AddFromCacheList = 1,
    }
}
