/*
 * Stores configuration values under keys that are trimmed and upper-cased, so lookups ignore
 * surrounding spaces and letter case. Values go in through a chainable add method. They come back
 * either one at a time with a type check, or as a dictionary for a list of keys.
 */
using System;
using System.Collections.Generic;

namespace RaldaNo
{
    public class ConfigurationCollection : IConfigurationCollection
    {
        private readonly Dictionary<string, object> m_Configurations = new Dictionary<string, object>();

        public ConfigurationCollection AddConfiguration(string key, object value)
        {
            // A null key or value is dropped without error, and a repeated key overwrites the
            // earlier value.
            if (key != null && value != null)
            {
                m_Configurations[key.Trim().ToUpper()] = value;
            }

            return this;
        }

        public T Get<T>(string key)
        {
            // A missing key and a value of another type both give default(T), for example 0 when T
            // is int.
            return m_Configurations.TryGetValue(key.Trim().ToUpper(), out var val) && val is T t ? t : default(T);
        }

        public Dictionary<string, object> GetValues(string keys)
        {
            // Keys may be separated by '~', ';' or ','. For example, "a; b" looks up A and B.
            // Empty input gives null rather than an empty dictionary.
            return string.IsNullOrEmpty(keys)
                ? null
                : GetValues(keys.Split('~', ';', ','));
        }

        public Dictionary<string, object> GetValues(params string[] keys)
        {
            if (keys.Length == 0)
            {
                return null;
            }
            // The single key "All" returns the live inner dictionary with its upper-cased keys, so
            // any change to it changes the collection.
            if (keys.Length == 1 && keys[0].Equals("All", StringComparison.CurrentCultureIgnoreCase))
            {
                return m_Configurations;
            }

            var d = new Dictionary<string, object>();
            foreach (var key in keys)
            {
                if (m_Configurations.TryGetValue(key.Trim().ToUpper(), out var val))
                {
                    // The result is keyed by the trimmed key as the caller wrote it, not by the
                    // stored upper-cased form, and missing keys are left out.
                    d[key.Trim()] = val;
                }
            }
            return d;
        }
    }
}
