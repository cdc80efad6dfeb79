namespace Tekla.Search
{
	using System.Collections.Generic;

    /// <summary>
    /// Index for fast name and value based search
    /// </summary>
    /// <typeparam name="TKey">Type of search key</typeparam>
    /// <typeparam name="TValue">Type of searched value</typeparam>
    public class NameValueSearchIndex<TKey, TValue>
    {
        #region Members
        /// <summary>
        /// Every key, name and value triple is stored in all three maps. Add and Remove must keep
        /// them consistent, because each lookup reads only one of them.
        /// </summary>
        private readonly Dictionary<TKey, Dictionary<string, TValue>> keyToNameToValue = 
            new Dictionary<TKey, Dictionary<string, TValue>>();

        private readonly Dictionary<string, Dictionary<TValue, HashSet<TKey>>> nameToValueToKeys = 
            new Dictionary<string, Dictionary<TValue, HashSet<TKey>>>();

        private readonly Dictionary<TValue, Dictionary<TKey, List<string>>> valueToKeyToNames =
            new Dictionary<TValue, Dictionary<TKey, List<string>>>();
        #endregion

        #region Public
        /// <summary>
        /// Clear the index
        /// </summary>
        public void Clear()
        {
            // All three maps are cleared together so that none keeps entries the others have
            // dropped.
            keyToNameToValue.Clear();
            nameToValueToKeys.Clear();
            valueToKeyToNames.Clear();
        }

        /// <summary>
        /// Add name and value to index
        /// </summary>
        /// <param name="key">Key for object which owns the name and value</param>
        /// <param name="name">Name</param>
        /// <param name="value">Value</param>
        public void Add(TKey key, string name, TValue value)
        {
            // A key holds at most one value per name, so adding the same name twice for one key
            // throws an ArgumentException here. This step runs first so that a rejected duplicate
            // leaves the other two maps untouched and all three stay in step.
            keyToNameToValue.GetOrAdd(key).Add(name, value);
            nameToValueToKeys.GetOrAdd(name).GetOrAdd(value).Add(key);
            valueToKeyToNames.GetOrAdd(value).GetOrAdd(key).Add(name);
        }

        /// <summary>
        /// Remove the name values pairs NameValueSearchIndex have inside
        /// </summary>
        /// <param name="key">Key for object which owns the name and value</param>
        /// <returns>True if success</returns>
        public bool Remove(TKey key)
        {
            var nameToValue = keyToNameToValue.GetValueOrDefault(key);
            if (nameToValue != null)
            {
                // Only this key's entries are taken out. Other keys that share the same name or
                // value keep theirs.
                foreach (var nameValue in nameToValue)
                {
                    // The name map indexers do not guard against missing entries. This relies on Add
                    // having stored the key under this name in that map. Inner maps left empty are dropped.
                    Dictionary<TKey, List<string>> keyToNames;
                    if (valueToKeyToNames.TryGetValue(nameValue.Value, out keyToNames) && keyToNames.Remove(key) && keyToNames.Count == 0)
                        valueToKeyToNames.Remove(nameValue.Value);
                    var valueToKeys = nameToValueToKeys[nameValue.Key];
                    var keys = valueToKeys[nameValue.Value];
                    keys.Remove(key);
                    if (keys.Count == 0)
                    {
                        valueToKeys.Remove(nameValue.Value);
                        if (valueToKeys.Count == 0)
                            nameToValueToKeys.Remove(nameValue.Key);
                    }
                }
                // This is always true here, since the key was just found in this map.
                return keyToNameToValue.Remove(key);
            }
            return false;
        }

        /// <summary>
        /// Return true if name value pair with the given key is found
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>True if found</returns>
        public bool ContainsKey(TKey key)
        {
            return keyToNameToValue.ContainsKey(key);
        }

        /// <summary>
        /// Return true if name value pair with the given name is found
        /// </summary>
        /// <param name="name">Name</param>
        /// <returns>True if found</returns>
        public bool ContainsName(string name)
        {
            // A null name throws ArgumentNullException, because it is used as a dictionary key.
            return nameToValueToKeys.ContainsKey(name);
        }

        /// <summary>
        /// Return true if name value pair with the given value is found
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>True if found</returns>
        public bool ContainsValue(TValue value)
        {
            return valueToKeyToNames.ContainsKey(value);
        }

        /// <summary>
        /// Return all keys with the given name and value
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="value">Value</param>
        /// <returns>Sequence of keys</returns>
        public IEnumerable<TKey> GetKeys(string name, TValue value)
        {
            var valueToKeys = nameToValueToKeys.GetValueOrDefault(name);
            if (valueToKeys != null)
            {
                var keys = valueToKeys.GetValueOrDefault(value);
                if (keys != null)
                {
                    foreach (var key in keys)
                        yield return key;
                }
            }
        }

        /// <summary>
        /// Return all names, which have the given key and value
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        /// <returns>Sequence of names</returns>
        public IEnumerable<string> GetNames(TKey key, TValue value)
        {
            var keyToNames = valueToKeyToNames.GetValueOrDefault(value);
            if (keyToNames != null)
            {
                var names = keyToNames.GetValueOrDefault(key);
                if (names != null)
                {
                    foreach (var name in names)
                        yield return name;
                }
            }
        }

        /// <summary>
        /// Return all values, which have the given key and name
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="name">Name</param>
        /// <returns>Sequence of values</returns>
        public IEnumerable<TValue> GetValues(TKey key, string name)
        {
            var nameToValues = keyToNameToValue.GetValueOrDefault(key);
            if (nameToValues != null)
            {
                var value = default(TValue);
                // A key maps each name to a single value, so this sequence has zero or one
                // element.
                if (nameToValues.TryGetValue(name, out value))
                {
                    yield return value;
                }
            }
        }

        /// <summary>
        /// Return all names and values which have the given key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Sequence of name value pairs</returns>
        public IEnumerable<KeyValuePair<string, TValue>> GetNamesAndValues(TKey key)
        {
            var nameToValues = keyToNameToValue.GetValueOrDefault(key);
            if (nameToValues != null)
            {
                foreach (var nameValue in nameToValues)
                    yield return nameValue;
            }
        }

        /// <summary>
        /// Return all keys and names which have the given value
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Sequence of key name pairs</returns>
        public IEnumerable<KeyValuePair<TKey, string>> GetKeysAndNames(TValue value)
        {
            var keyToNames = valueToKeyToNames.GetValueOrDefault(value);
            if (keyToNames != null)
            {
                foreach (var keyNames in keyToNames)
                {
                    foreach (var name in keyNames.Value)
                        yield return new KeyValuePair<TKey, string>(keyNames.Key, name);
                }
            }
        }

        /// <summary>
        /// Return all keys and values which have the given name
        /// </summary>
        /// <param name="name">Name</param>
        /// <returns>Sequence of key value pairs</returns>
        public IEnumerable<KeyValuePair<TKey, TValue>> GetKeysAndValues(string name)
        {
            var valueToKeys = nameToValueToKeys.GetValueOrDefault(name);
            if (valueToKeys != null)
            {
                foreach (var valueKeys in valueToKeys)
                {
                    foreach (var key in valueKeys.Value)
                        yield return new KeyValuePair<TKey, TValue>(key, valueKeys.Key);
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets sequence of keys
        /// </summary>
        public IEnumerable<TKey> Keys
        {
            // This returns the live key collection, not a copy, so it reflects later Add and
            // Remove calls. Changing the index while iterating it throws.
            get { return keyToNameToValue.Keys; }
        }

        /// <summary>
        /// Gets sequence of names
        /// </summary>
        public IEnumerable<string> Names
        {
            get { return nameToValueToKeys.Keys; }
        }

        /// <summary>
        /// Gets sequence of values
        /// </summary>
        public IEnumerable<TValue> Values
        {
            get { return valueToKeyToNames.Keys; }
        }
        #endregion
    }
}
