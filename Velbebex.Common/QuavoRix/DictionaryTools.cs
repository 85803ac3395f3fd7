using System;
using System.Collections.Generic;

namespace QuavoRix
{
    public static class DictionaryTools
    {
        /// <summary>
        /// What Add does when a key is already in the dictionary.
        /// </summary>
        public enum KeyAlreadyExistsAction
        {
            Throw,
            Ignore,
            Overwrite,
        }

        /// <summary>
        /// Adds the pairs in order and returns the same dictionary, so it can initialise a field.
        /// </summary>
        public static Dictionary<TKey, TValue> Add<TKey, TValue>(Dictionary<TKey, TValue> dictionary, KeyAlreadyExistsAction keyAlreadyExistsAction, params KeyValuePair<TKey, TValue>[] pairs)
        {
            foreach (var pair in pairs)
            {
                if (dictionary.ContainsKey(pair.Key))
                {
                    switch (keyAlreadyExistsAction)
                    {
                        case KeyAlreadyExistsAction.Ignore:
                            continue;
                        case KeyAlreadyExistsAction.Overwrite:
                            dictionary[pair.Key] = pair.Value;
                            continue;
                        default:
                            throw new ArgumentException($"The key {pair.Key} is already in the dictionary.", nameof(pairs));
                    }
                }
                dictionary.Add(pair.Key, pair.Value);
            }
            return dictionary;
        }
    }
}
