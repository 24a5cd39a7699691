using System.Collections.Generic;

namespace ZALRELIN.AppData.Serialization
{
    /// <summary>
    /// A property-list dictionary. A nested dictionary is an NSDictionary, an array an NSArray.
    /// </summary>
    public class NSDictionary : Dictionary<string, object>
    {
        /// <summary>
        /// Returns fallback when the key is absent or its value is not a T.
        /// </summary>
        public T TryGetValue<T>(string key, T fallback)
        {
            object value;
            if (TryGetValue(key, out value) && value is T)
                return (T)value;
            return fallback;
        }

        public string TryGetString(string key)
        {
            return TryGetValue<string>(key, null);
        }

        public NSArray TryGetArray(string key)
        {
            return TryGetValue<NSArray>(key, null);
        }
    }
}
