/*
 * A Hashtable-backed dictionary typed to string keys and BaseStep values. The public members take
 * and return those types and forward to innerHash. The explicit IDictionary, IEnumerable and
 * ICloneable members cast their object arguments and call the typed ones, so a non-null key that
 * is not a string, or a value that is not a BaseStep, throws InvalidCastException. The nested
 * enumerator wraps the table's own enumerator and casts each key and value on the way out.
 */
using System;
using System.Collections;

namespace TSWizards
{
    public class WizardStepDictionary : IDictionary, ICollection, IEnumerable, ICloneable
    {
        protected Hashtable innerHash;

        public WizardStepDictionary()
        {
            innerHash = new Hashtable();
        }

        /// <summary>
        /// Copies the other dictionary's entries into a new table. The BaseStep objects themselves
        /// are shared, not copied.
        /// </summary>
        public WizardStepDictionary(WizardStepDictionary original)
        {
            innerHash = new Hashtable(original.innerHash);
        }

        public WizardStepDictionary(IDictionary dictionary)
        {
            innerHash = new Hashtable(dictionary);
        }

        public WizardStepDictionary(int capacity)
        {
            innerHash = new Hashtable(capacity);
        }

        public  WizardStepDictionaryEnumerator  GetEnumerator()
        {
            return new WizardStepDictionaryEnumerator(this);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return new WizardStepDictionaryEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Remove(string key)
        {
            innerHash.Remove(key);
        }

        void IDictionary.Remove(Object key)
        {
            Remove((string) key);
        }

        public bool Contains(string key)
        {
            return innerHash.Contains(key);
        }

        bool IDictionary.Contains(object key)
        {
            return Contains ((string) key);
        }

        public void Clear()
        {
            innerHash.Clear();
        }

        /// <summary>
        /// Throws ArgumentException if the key is already present. Use the indexer to replace an
        /// existing entry.
        /// </summary>
        public void Add(string key, BaseStep value)
        {
            innerHash.Add (key, value);
        }

        void IDictionary.Add (object key, object value)
        {
            Add ((string) key, (BaseStep) value);
        }

        public bool IsReadOnly
        {
            get { return innerHash.IsReadOnly; }
        }

        /// <summary>
        /// Reading a missing key returns null. Setting a key adds it or replaces its value.
        /// </summary>
        public BaseStep this[string key]
        {
            get { return (BaseStep) innerHash[key]; }
            set {	innerHash[key] = value; }
        }

        object IDictionary.this [object key]
        {
            get { return this[ (string) key]; }
            set { this[ (string) key] = (BaseStep) value; } 
        }
        public ICollection Values
        {
            get { return innerHash.Values; }
        }

        public ICollection Keys
        {
            get { return innerHash.Keys; }
        }

        public bool IsFixedSize
        {
            get { return innerHash.IsFixedSize; }
        }

        public void CopyTo(Array array, int index)
        {
            innerHash.CopyTo(array, index);
        }

        /// <summary>
        /// Skips the first index entries in enumeration order and Adds the rest to wsc, so with 5
        /// entries and index 2 the last 3 are copied. Hashtable's Keys and Values enumerate in
        /// matching order, which keeps each key with its own step. A key already present in wsc
        /// throws, and an index at or past Count copies nothing.
        /// </summary>
        public void CopyTo(WizardStepDictionary wsc, int index)
        {

            IEnumerator keys = this.Keys.GetEnumerator();
            IEnumerator vals = this.Values.GetEnumerator();
            int last = this.Count;
            for (int i = 0; i < index; i++)
            {
                keys.MoveNext();
                vals.MoveNext();
            }
            for (int i = index; i < last; i++)
            {
                keys.MoveNext();
                vals.MoveNext();
                wsc.Add((keys.Current as string),(vals.Current as BaseStep));
            }
            
        }

        public bool IsSynchronized
        {
            get { return innerHash.IsSynchronized; }
        }

        public int Count
        {
            get { return innerHash.Count; }
        }

        public object SyncRoot
        {
            get { return innerHash.SyncRoot; }
        }

        /// <summary>
        /// This is a shallow copy: the new table holds the same BaseStep references.
        /// </summary>
        public WizardStepDictionary Clone()
        {
            WizardStepDictionary hashClone = new WizardStepDictionary();
            hashClone.innerHash = (Hashtable) (innerHash.Clone());
            return hashClone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public bool ContainsKey(string key)
        {
            return innerHash.ContainsKey(key);
        }

        public bool ContainsValue(BaseStep value)
        {
            return innerHash.ContainsValue(value);
        }

        /// <summary>
        /// The result wraps these same entries in a thread-safe Hashtable wrapper, so changes made
        /// through either instance are seen by both.
        /// </summary>
        public WizardStepDictionary Synchronized()
        {
            WizardStepDictionary tableSync = new WizardStepDictionary();
            tableSync.innerHash = Hashtable.Synchronized(innerHash);
            return tableSync;
        }

        public class WizardStepDictionaryEnumerator : IDictionaryEnumerator, IEnumerator
        {
            private IDictionaryEnumerator baseEnumerator;

            internal WizardStepDictionaryEnumerator(WizardStepDictionary enumerable)
            {
                this.baseEnumerator = enumerable.innerHash.GetEnumerator();
            }

            /// <summary>
            /// Cast to string on each read. It is valid only after MoveNext has returned true.
            /// </summary>
            public string Key
            {
                get { return (string) (baseEnumerator.Key); }
            }

            object IDictionaryEnumerator.Key
            {
                get { return this.Key; }
            }

            public BaseStep Value
            {
                get { return (BaseStep) (baseEnumerator.Value); }
            }

            object IDictionaryEnumerator.Value
            {
                get { return this.Value; }
            }

            public DictionaryEntry Entry
            {
                get { return baseEnumerator.Entry; }
            }

            public void Reset()
            {
                baseEnumerator.Reset();
            }

            /// <summary>
            /// As with Hashtable, changing the dictionary during enumeration makes the next
            /// MoveNext throw InvalidOperationException.
            /// </summary>
            public bool MoveNext()
            {
                return baseEnumerator.MoveNext();
            }

            /// <summary>
            /// Returns the boxed DictionaryEntry, matching the typed Current.
            /// </summary>
            object IEnumerator.Current
            {
                get { return baseEnumerator.Current; }
            }

            public DictionaryEntry Current
            {
                get { return this.Entry; }

            }
        }
    }
}
