/*
 * The companions of DowncastedDictionary: its Values seen as TValue, and its pairs enumerated
 * with TValue values. Writes cast with as, like the dictionary does.
 */
using System.Collections;
using System.Collections.Generic;

namespace SYNETOR.Online2.Interfaces {
    public class DowncastedCollection<TValue, TValueUp> : ICollection<TValue>
        where TValue : class
        where TValueUp : class, TValue {
        /// <summary>
        /// Every member reads or writes this wrapped collection, so changes made through either
        /// view show in the other.
        /// </summary>
        private ICollection<TValueUp> collection;

        public DowncastedCollection(ICollection<TValueUp> collection) {
            this.collection = collection;
        }

        public int Count { get { return collection.Count; } }

        public bool IsReadOnly { get { return collection.IsReadOnly; } }

        /// <summary>
        /// The as cast turns any item that is not a TValueUp into null. That null is what Add,
        /// Contains and Remove pass on to the wrapped collection.
        /// </summary>
        public void Add(TValue item) { collection.Add(item as TValueUp); }

        public void Clear() { collection.Clear(); }

        public bool Contains(TValue item) { return collection.Contains(item as TValueUp); }

        public bool Remove(TValue item) { return collection.Remove(item as TValueUp); }

        /// <summary>
        /// Writes Count items from arrayIndex upward with no check first. With three items and
        /// arrayIndex 2 it fills slots 2, 3 and 4. An array too short for that throws
        /// IndexOutOfRangeException after the earlier slots are already written.
        /// </summary>
        public void CopyTo(TValue[] array, int arrayIndex) {
            foreach (var value in collection) {
                array[arrayIndex++] = value;
            }
        }

        public IEnumerator<TValue> GetEnumerator() {
            foreach (var value in collection) {
                yield return value;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class DowncastedKeyPairEnumerator<TKey, TValue, TValueUp> : IEnumerator<KeyValuePair<TKey, TValue>>
        where TValue : class
        where TValueUp : class, TValue {
        private IEnumerator<KeyValuePair<TKey, TValueUp>> inner;

        public DowncastedKeyPairEnumerator(IEnumerator<KeyValuePair<TKey, TValueUp>> inner) {
            this.inner = inner;
        }

        /// <summary>
        /// Builds a fresh pair on each read: the key as it is, and the TValueUp value seen as
        /// TValue. No cast is needed because TValueUp derives from TValue.
        /// </summary>
        public KeyValuePair<TKey, TValue> Current {
            get { return new KeyValuePair<TKey, TValue>(inner.Current.Key, inner.Current.Value); }
        }

        object IEnumerator.Current { get { return Current; } }

        public bool MoveNext() { return inner.MoveNext(); }

        public void Reset() { inner.Reset(); }

        public void Dispose() { inner.Dispose(); }
    }
}
