using System;
using System.Globalization;
using LitJson;

namespace Hotfix.Standard.Core
{
    /// <summary>
    /// Reads one key of a JSON object, as the config tables parse their files.
    /// </summary>
    public static class JsonDataExtension
    {
        /// <summary>
        /// The value under key, or null when json is not an object holding that key.
        /// </summary>
        public static JsonData GetValue(this JsonData json, string key)
        {
            return json != null && json.IsObject && json.ContainsKey(key) ? json[key] : null;
        }

        /// <summary>
        /// Gives the value under key when json is an object holding that key.
        /// </summary>
        public static bool TryGetValue(this JsonData json, string key, out JsonData value)
        {
            value = GetValue(json, key);
            return value != null;
        }

        /// <summary>
        /// The value under key converted to T (3 read as a float gives 3f), or defaultValue when the key
        /// is missing or holds null, an object or an array.
        /// </summary>
        public static T GetValue<T>(this JsonData json, string key, T defaultValue)
        {
            JsonData value = GetValue(json, key);
            if (value == null)
            {
                return defaultValue;
            }
            object raw;
            switch (value.GetJsonType())
            {
                case JsonType.Int: raw = (int)value; break;
                case JsonType.Long: raw = (long)value; break;
                case JsonType.Double: raw = (double)value; break;
                case JsonType.Boolean: raw = (bool)value; break;
                case JsonType.String: raw = (string)value; break;
                default: return defaultValue;
            }
            return (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
