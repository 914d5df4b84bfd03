/*
 * Presents a dictionary whose values are of a derived type TValueUp as a dictionary of the base
 * type TValue, and forwards every call to the wrapped dictionary. Reads hand out stored values
 * unchanged, since a TValueUp is already a TValue. Writes, and lookups or removals by pair,
 * convert the incoming value with an as cast, which yields null for any value that is not a
 * TValueUp. Enumeration and Values go through companion wrappers that retype the inner items as
 * they are read.
 */
using System;
using System.Collections.Generic;

namespace SYNETOR.Online2.Interfaces {
    /// <summary>
    /// Allow some "Covariance" when it comes to a Dictionnary
    /// (aka, Dictionary<string, Class> should be treated as 
    /// a Dictionary<string, Super_Class>
    /// </summary>
    /// <typeparam name="TValue">Means that the collection is up-cast-able to TValue (user friendly interface)</typeparam>
    /// <typeparam name="TValueUp">Means that the inner dictionnary is full of TValueUp (inner implementation)</typeparam>
    public class DowncastedDictionary<TKey, TValue, TValueUp> : IDictionary<TKey, TValue>
        where TValue : class
        where TValueUp : class, TValue {
        private IDictionary<TKey, TValueUp> dict;
        /// <summary>
        /// Keeps a reference to the given dictionary, not a copy, so changes made through the
        /// wrapper or directly on the inner dictionary are seen by both.
        /// </summary>
        public DowncastedDictionary(IDictionary<TKey, TValueUp> dict) {
            if(dict == null) {
                throw new ArgumentNullException();
            }
            this.dict = dict;
        }

        #region IDictionary<TKey,TValue> Members

        public void Add(TKey key, TValue value) {
            dict.Add(key, (value as TValueUp));
        }

        public bool ContainsKey(TKey key) {
            return dict.ContainsKey(key);
        }

        public ICollection<TKey> Keys {
            get {
                return dict.Keys;
            }
        }

        public bool Remove(TKey key) {
            return dict.Remove(key);
        }

        public bool TryGetValue(TKey key, out TValue value) {
            TValueUp val;
            if(dict.TryGetValue(key, out val)) {
                value = val;
                return true;
            }
            // On a miss the out value is null, because TValue is constrained to a reference type.
            value = default(TValue);
            return false;
        }

        public ICollection<TValue> Values {
            get {
                // A new wrapper over the inner Values collection is built on each call.
                return new DowncastedCollection<TValue, TValueUp>(dict.Values);
            }
        }

        public TValue this[TKey key] {
            get {
                return dict[key];
            }
            set {
                dict[key] = (value as TValueUp);
            }
        }

        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        public void Add(KeyValuePair<TKey, TValue> item) {
            dict.Add(new KeyValuePair<TKey, TValueUp>(item.Key, (item.Value as TValueUp)));
        }

        public void Clear() {
            dict.Clear();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item) {
            // The pair is rebuilt with the cast value so the inner dictionary can compare it
            // against its own stored pairs.
            return dict.Contains(new KeyValuePair<TKey, TValueUp>(item.Key, (item.Value as TValueUp)));
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) {
            // The temporary array holds just the pairs, so slots of the destination past them keep
            // their values. Each pair is then retyped into the destination, starting at arrayIndex.
            KeyValuePair<TKey, TValueUp>[] tmp = new KeyValuePair<TKey, TValueUp>[dict.Count];
            dict.CopyTo(tmp, 0);
            foreach(var cur in tmp) {
                array[arrayIndex++] = new KeyValuePair<TKey, TValue>(cur.Key, cur.Value);
            }
        }

        public int Count {
            get {
                return dict.Count;
            }
        }

        public bool IsReadOnly {
            get {
                return dict.IsReadOnly;
            }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item) {
            return dict.Remove(new KeyValuePair<TKey, TValueUp>(item.Key, (item.Value as TValueUp)));
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {
            return new DowncastedKeyPairEnumerator<TKey, TValue, TValueUp>(dict.GetEnumerator());
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return new DowncastedKeyPairEnumerator<TKey, TValue, TValueUp>(dict.GetEnumerator());
        }

        #endregion
    }
}
