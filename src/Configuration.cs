/*
 * Exposes a java.util.Properties object through IConfiguration with typed getters. Numbers and
 * booleans are parsed from the stored strings, and unparseable values fall back to a default
 * rather than throwing. Writes go straight through to the wrapped Properties, so every holder of
 * the same object sees them.
 */
using Velvevio.Dottest.Common.Api;
using Velvevio.Dottest.Logging;
using System.Collections.Generic;
using java.util;

namespace Velvevio.Dottest.Tool.App
{
    public class Configuration : IConfiguration
    {
        private static readonly ILog LOG = Log.Get(typeof(Configuration));

        /// <summary>
        /// Shared, not copied. Changes made through SetProperty are visible to anyone else holding
        /// this Properties object.
        /// </summary>
        private readonly Properties _properties;

        private static void LogWarn(string warn)
        {
            LOG.Warn(warn);
        }

        public Configuration(Properties properties)
        {
            _properties = properties;
        }

        public string GetString(string key)
        {
            return _properties.getProperty(key);
        }

        public string GetString(string key, string defaultValue)
        {
            return _properties.getProperty(key, defaultValue);
        }

        public int GetInt(string key)
        {
            string value = _properties.getProperty(key);
            // A missing or non-integer value yields 0, so callers can't tell "0" from "absent".
            // Example: "abc" gives 0.
            return value != null && int.TryParse(value, out int parsedValue) ? parsedValue : 0;
        }

        public int GetInt(string key, int defaultValue)
        {
            string value = _properties.getProperty(key);
            return value != null && int.TryParse(value, out int parsedValue) ? parsedValue : defaultValue;
        }

        public bool GetBool(string key, bool defaultValue)
        {
            return GetBool(key) ?? defaultValue;
        }

        /// <summary>
        /// Returns null when the key is missing or the text isn't a boolean. bool.TryParse accepts
        /// "true" and "false" in any case, but not "1" or "yes"; those log a warning and give null.
        /// </summary>
        public bool? GetBool(string key)
        {
            bool? actualResult = null;
            string stringValue = _properties.getProperty(key);

            if (stringValue != null)
            {
                if (bool.TryParse(stringValue, out bool value))
                {
                    actualResult = value;
                }
                else
                {
                    LogWarn("Could not parse '" + key + "' property value as bool: '" + stringValue + "'");
                }
            }

            return actualResult;
        }

        public string SetProperty(string key, string value)
        {
            // setProperty returns the previous value. The "as" cast gives null when there was
            // none.
            return _properties.setProperty(key, value) as string;
        }

        /// <summary>
        /// Enumerated lazily, one key per MoveNext. The cast throws InvalidCastException for any
        /// key that isn't a string.
        /// </summary>
        public IEnumerable<string> Keys
        {
            get
            {
                var keys = _properties.keys();
                while (keys.hasMoreElements())
                {
                    yield return (string)keys.nextElement();
                }
            }
        }
    }
}
