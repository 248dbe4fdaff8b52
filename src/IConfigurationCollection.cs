/*
 * Reads configuration values by key, either as one typed value or as a dictionary.
 */
namespace RaldaNo
{
    using System.Collections.Generic;

    public interface IConfigurationCollection
    {
        T Get<T>(string key);

        Dictionary<string, object> GetValues(string keys);

        Dictionary<string, object> GetValues(params string[] keys);
    }
}
