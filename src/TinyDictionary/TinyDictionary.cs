/*
 * TPair must derive from the nested Pair and have a parameterless constructor. That lets the copy
 * constructor create pairs of a concrete serializable type such as PlatformGameObjectPair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TinyDictionary
{
    /// <summary>
    /// A dictionary Unity can serialize: a list of key-value pairs, looked up in list order.
    /// </summary>
    [Serializable]
    public class TinyDictionary<TKey, TValue, TPair> where TPair : TinyDictionary<TKey, TValue, TPair>.Pair, new()
    {
        [Serializable]
        public class Pair
        {
            public TKey key;
            public TValue value;
        }

        [SerializeField]
        private List<TPair> m_pairs = new List<TPair>();

        public TinyDictionary()
        {
        }

        /// <summary>
        /// Copies key and value by assignment, so reference values such as GameObjects are shared
        /// with the source.
        /// </summary>
        public TinyDictionary(TinyDictionary<TKey, TValue, TPair> instance)
        {
            for (int i = 0; i < instance.m_pairs.Count; i++)
            {
                TPair pair = new TPair();
                pair.key = instance.m_pairs[i].key;
                pair.value = instance.m_pairs[i].value;
                m_pairs.Add(pair);
            }
        }

        /// <summary>
        /// Returns a new list in stored order, with any duplicate keys repeated.
        /// </summary>
        public List<TKey> Keys()
        {
            return m_pairs.ConvertAll(pair => pair.key);
        }

        public TValue this[TKey key]
        {
            get
            {
                // The first pair with the key wins. With no match, Find returns null and reading
                // .value throws.
                return m_pairs.Find(pair => EqualityComparer<TKey>.Default.Equals(pair.key, key)).value;
            }
        }
    }
}
