using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Thread-safe dictionary keyed by a primary key, with an optional sub key per entry that can
    /// be used for lookup, update or removal. Every change raises PropertyChanged for Count, the
    /// indexer, Keys and Values, then CollectionChanged with Tuple&lt;K, S, V&gt; items.
    /// </summary>
    public class MultiKeyDictionary<K, S, V> : IDictionary<K, V>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Invariant: _subDictionary[s] == k exactly when _primaryToSubKeyMap[k] == s, and each
        /// primary key has at most one sub key. Any write to one of these two maps must update the
        /// other under the write lock.
        /// </summary>
        internal readonly Dictionary<K, V> _dictionary = new Dictionary<K, V>();
        internal readonly Dictionary<S, K> _subDictionary = new Dictionary<S, K>();
        internal readonly Dictionary<K, S> _primaryToSubKeyMap = new Dictionary<K, S>();
        /// <summary>
        /// Remove and Clear raise their change events while holding the write lock, so the lock
        /// allows recursion: a handler may read this dictionary from inside those events.
        /// </summary>
        private ReaderWriterLockSlim _readWriteLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private const string CountString = "Count";
        private const string IndexerName = "Item[]";
        private const string KeysName = "Keys";
        private const string ValuesName = "Values";

        // Property to allow access to the reverse dictionary, subDictionary
        private SubKeyMap _subKeys;

        public SubKeyMap SubKeys
        {
            get
            {
                // Created on first use without locking. Because it keeps only a back reference,
                // any instance created works on the same data.
                if (_subKeys == null)
                {
                    _subKeys = new SubKeyMap(this);
                }

                return _subKeys;
            }
        }

        /// <summary>
        /// Adds a value, or replaces it when allowUpdate is true. A sub key equal to default(S)
        /// means "no sub key". On update it keeps the current sub key, and on insert none is
        /// stored. For example, with S as int a sub key of 0 is never stored.
        /// </summary>
        private void Insert(K primaryKey, S subKey, V value, bool allowUpdate = false)
        {
            if (primaryKey == null)
            {
                throw new ArgumentNullException(nameof(primaryKey));
            }

            // Only one thread can hold the upgradeable lock, so no other writer can act between
            // the key check and the write below, while readers carry on. Change events are raised
            // before this lock is released.
            _readWriteLock.EnterUpgradeableReadLock();

            try
            {
                var oldValue = default(V);

                if (_dictionary.TryGetValue(primaryKey, out oldValue))
                {
                    if (!allowUpdate)
                    {
                        throw new ArgumentException("An item with the same key has already been added.");
                    }

                    // If the stored value equals the new one, nothing is written and no event is
                    // raised. A different sub key passed with it is not applied either.
                    if (!Equals(oldValue, value))
                    {
                        _readWriteLock.EnterWriteLock();
                        try
                        {
                            _dictionary[primaryKey] = value;
                            // Keep the existing sub key so the Replace event can report it. subKey
                            // stays default(S) if the entry has none.
                            if (Equals(subKey, default(S)))
                            {
                                _primaryToSubKeyMap.TryGetValue(primaryKey, out subKey);
                            }
                            else
                            {
                                // Drop the old pairing in both maps first, so the primary key
                                // never ends up tied to two sub keys.
                                if (_primaryToSubKeyMap.ContainsKey(primaryKey))
                                {
                                    if (_subDictionary.ContainsKey(_primaryToSubKeyMap[primaryKey]))
                                    {
                                        _subDictionary.Remove(_primaryToSubKeyMap[primaryKey]);
                                    }

                                    _primaryToSubKeyMap.Remove(primaryKey);
                                }

                                if (_subDictionary.TryGetValue(subKey, out var previousKey))
                                {
                                    _primaryToSubKeyMap.Remove(previousKey);
                                }

                                _subDictionary[subKey] = primaryKey;
                                _primaryToSubKeyMap[primaryKey] = subKey;
                            }
                        }
                        finally
                        {
                            _readWriteLock.ExitWriteLock();
                        }

                        // The new and old tuples share both keys; only the value differs.
                        OnCollectionChanged(NotifyCollectionChangedAction.Replace, new Tuple<K, S, V>(primaryKey, subKey, value), new Tuple<K, S, V>(primaryKey, subKey, oldValue));
                    }
                }
                else
                {
                    _readWriteLock.EnterWriteLock();
                    try
                    {
                        _dictionary[primaryKey] = value;
                        // Clear any pairing left for this key, so the new entry carries only the
                        // sub key given here.
                        if (_primaryToSubKeyMap.ContainsKey(primaryKey))
                        {
                            if (_subDictionary.ContainsKey(_primaryToSubKeyMap[primaryKey]))
                            {
                                _subDictionary.Remove(_primaryToSubKeyMap[primaryKey]);
                            }

                            _primaryToSubKeyMap.Remove(primaryKey);
                        }

                        if (!Equals(subKey, default(S)))
                        {
                            if (_subDictionary.TryGetValue(subKey, out var previousKey))
                            {
                                _primaryToSubKeyMap.Remove(previousKey);
                            }

                            _subDictionary[subKey] = primaryKey;
                            _primaryToSubKeyMap[primaryKey] = subKey;
                        }
                    }
                    finally
                    {
                        _readWriteLock.ExitWriteLock();
                    }

                    OnCollectionChanged(NotifyCollectionChangedAction.Add, new Tuple<K, S, V>(primaryKey, subKey, value));
                }
            }
            finally
            {
                _readWriteLock.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Ties subKey to an existing primary key and drops that key's previous sub key. It throws
        /// KeyNotFoundException before changing anything if the primary key is absent, and it
        /// raises no event.
        /// </summary>
        private void Associate(S subKey, K primaryKey)
        {
            _readWriteLock.EnterWriteLock();
            try
            {
                if (!_dictionary.ContainsKey(primaryKey))
                {
                    throw new KeyNotFoundException(string.Format("The base dictionary does not contain the key '{0}'", primaryKey));
                }

                if (_primaryToSubKeyMap.ContainsKey(primaryKey))
                {
                    if (_subDictionary.ContainsKey(_primaryToSubKeyMap[primaryKey]))
                    {
                        _subDictionary.Remove(_primaryToSubKeyMap[primaryKey]);
                    }

                    _primaryToSubKeyMap.Remove(primaryKey);
                }

                _subDictionary[subKey] = primaryKey;
                _primaryToSubKeyMap[primaryKey] = subKey;
            }
            finally
            {
                _readWriteLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// A null comparer means the default equality comparer for that key type.
        /// </summary>
        public MultiKeyDictionary(IEqualityComparer<K> primaryKeyComparer = null, IEqualityComparer<S> subKeyComparer = null)
        {
            _dictionary = new Dictionary<K, V>(primaryKeyComparer);
            _subDictionary = new Dictionary<S, K>(subKeyComparer);
            _primaryToSubKeyMap = new Dictionary<K, S>(primaryKeyComparer);
        }

        /// <summary>
        /// Copies the given entries with no sub keys and raises no events. Duplicate keys under the
        /// comparer make the Dictionary constructor throw.
        /// </summary>
        public MultiKeyDictionary(IDictionary<K, V> dictionary, IEqualityComparer<K> primaryKeyComparer = null, IEqualityComparer<S> subKeyComparer = null)
        {
            _dictionary = new Dictionary<K, V>(dictionary, primaryKeyComparer);
            _subDictionary = new Dictionary<S, K>(subKeyComparer);
            _primaryToSubKeyMap = new Dictionary<K, S>(primaryKeyComparer);
        }

        /// <summary>
        /// Entries go through AddOrUpdate, so a later tuple with the same primary key replaces an
        /// earlier one. A null array gives an empty dictionary.
        /// </summary>
        public MultiKeyDictionary(IEqualityComparer<K> primaryKeyComparer, IEqualityComparer<S> subKeyComparer, params Tuple<K, S, V>[] elements)
        {
            _dictionary = new Dictionary<K, V>(primaryKeyComparer);
            _subDictionary = new Dictionary<S, K>(subKeyComparer);
            _primaryToSubKeyMap = new Dictionary<K, S>(primaryKeyComparer);

            if (elements != null)
            {
                foreach (var item in elements)
                {
                    AddOrUpdate(item);
                }
            }
        }

        //
        // Summary:
        //     Gets an System.Collections.Generic.ICollection`1 containing the keys of the 
        //     System.Collections.Generic.IDictionary`2.
        //
        // Returns:
        //     An System.Collections.Generic.ICollection`1 containing the keys of the object
        //     that implements System.Collections.Generic.IDictionary`2.
        public ICollection<K> Keys
        {
            get
            {
                _readWriteLock.EnterReadLock();
                try
                {
                    // This is the inner dictionary's live key collection, not a copy.
                    // ClonePrimaryKeys returns a copy taken under the lock.
                    return _dictionary.Keys;
                }
                finally
                {
                    _readWriteLock.ExitReadLock();
                }
            }
        }

        //
        // Summary:
        //     Gets an System.Collections.Generic.ICollection`1 containing the values in the 
        //     System.Collections.Generic.IDictionary`2.
        //
        // Returns:
        //     An System.Collections.Generic.ICollection`1 containing the values in the object
        //     that implements System.Collections.Generic.IDictionary`2.
        public ICollection<V> Values
        {
            get
            {
                _readWriteLock.EnterReadLock();
                try
                {
                    // This is the inner dictionary's live value collection, not a copy.
                    // CloneValues returns a copy taken under the lock.
                    return _dictionary.Values;
                }
                finally
                {
                    _readWriteLock.ExitReadLock();
                }
            }
        }

        //
        // Summary:
        //     Gets or sets the element with the specified primary key.
        //
        // Parameters:
        //   primaryKey: The key of the element to get or set.
        //
        // Returns:
        //     The element with the specified primary key, or the default value if the key
        //     does not exist.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     key is null.
        public V this[K primaryKey]
        {
            // Unlike Dictionary, a missing key yields default(V) instead of KeyNotFoundException.
            // A null key still throws ArgumentNullException from the inner lookup.
            get
            {
                var result = default(V);
                TryGetValue(primaryKey, out result);
                return result;
            }
            set
            {
                // Passing default(S) keeps an existing entry's sub key and gives a new entry none.
                Insert(primaryKey, default(S), value, true);
            }
        }

        //
        // Summary:
        //     Gets the number of elements contained in the System.Collections.Generic.ICollection`1.
        //
        // Returns:
        //     The number of elements contained in the System.Collections.Generic.ICollection`1.
        public int Count
        {
            get
            {
                _readWriteLock.EnterReadLock();
                try
                {
                    return _dictionary.Count;
                }
                finally
                {
                    _readWriteLock.ExitReadLock();
                }
            }
        }

        //
        // Summary:
        //     Gets a value indicating whether the System.Collections.Generic.ICollection`1
        //     is read-only.
        //
        // Returns:
        //     true if the System.Collections.Generic.ICollection`1 is read-only; otherwise,
        //     false.
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        //
        // Summary:
        //     Determines whether the System.Collections.Generic.IDictionary`2 contains an element
        //     with the specified key.
        //
        // Parameters:
        //   key:
        //     The key to locate in the System.Collections.Generic.IDictionary`2.
        //
        // Returns:
        //     true if the System.Collections.Generic.IDictionary`2 contains an element with
        //     the key; otherwise, false.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     key is null.
        public bool ContainsKey(K primaryKey)
        {
            _readWriteLock.EnterReadLock();
            try
            {
                return _dictionary.ContainsKey(primaryKey);
            }
            finally
            {
                _readWriteLock.ExitReadLock();
            }
        }

        //
        // Summary:
        //     Determines whether the System.Collections.Generic.ICollection`1 contains a specific
        //     value.
        //
        // Parameters:
        //   item:
        //     The object to locate in the System.Collections.Generic.ICollection`1.
        //
        // Returns:
        //     true if item is found in the System.Collections.Generic.ICollection`1; otherwise,
        //     false.
        public bool Contains(KeyValuePair<K, V> item)
        {
            _readWriteLock.EnterReadLock();
            try
            {
                return _dictionary.Contains(item);
            }
            finally
            {
                _readWriteLock.ExitReadLock();
            }
        }

        //
        // Summary:
        //     Adds an element with the provided key and value to the System.Collections.Generic.IDictionary`2.
        //
        // Parameters:
        //   key:
        //     The object to use as the key of the element to add.
        //
        //   value:
        //     The object to use as the value of the element to add.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     key is null.
        //
        //   T:System.ArgumentException:
        //     An element with the same key already exists in the System.Collections.Generic.IDictionary`2.
        public void Add(K primaryKey, V value)
        {
            Insert(primaryKey, default(S), value, false);
        }

        //
        // Summary:
        //     Adds an item to the System.Collections.Generic.ICollection`1.
        //
        // Parameters:
        //   item:
        //     The object to add to the System.Collections.Generic.ICollection`1.
        public void Add(KeyValuePair<K, V> item)
        {
            Insert(item.Key, default(S), item.Value, false);
        }

        //
        // Summary:
        //     Gets the value associated with the specified key.
        //
        // Parameters:
        //   key:
        //     The key whose value to get.
        //
        //   value:
        //     When this method returns, the value associated with the specified key, if the
        //     key is found; otherwise, the default value for the type of the value parameter.
        //     This parameter is passed uninitialized.
        //
        // Returns:
        //     true if the object that implements System.Collections.Generic.IDictionary`2 contains
        //     an element with the specified key; otherwise, false.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     key is null.
        public bool TryGetValue(K primaryKey, out V value)
        {
            value = default(V);
            _readWriteLock.EnterReadLock();
            try
            {
                return _dictionary.TryGetValue(primaryKey, out value);
            }
            finally
            {
                _readWriteLock.ExitReadLock();
            }
        }

        //
        // Summary:
        //     Copies the elements of the System.Collections.Generic.ICollection`1 to an System.Array,
        //     starting at a particular System.Array index.
        //
        // Parameters:
        //   array:
        //     The one-dimensional System.Array that is the destination of the elements copied
        //     from System.Collections.Generic.ICollection`1. The System.Array must have zero-based
        //     indexing.
        //
        //   arrayIndex:
        //     The zero-based index in array at which copying begins.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     array is null.
        //
        //   T:System.ArgumentOutOfRangeException:
        //     arrayIndex is less than 0.
        //
        //   T:System.ArgumentException:
        //     The number of elements in the source System.Collections.Generic.ICollection`1
        //     is greater than the available space from arrayIndex to the end of the destination
        //     array.
        public void CopyTo(KeyValuePair<K, V>[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }

            _readWriteLock.EnterReadLock();
            try
            {
                // Copying through an intermediate array lets Array.CopyTo do the range checks. It
                // throws ArgumentOutOfRangeException for a negative arrayIndex and
                // ArgumentException when the entries do not fit.
                _dictionary.Cast<KeyValuePair<K, V>>().ToArray().CopyTo(array, arrayIndex);
            }
            finally
            {
                _readWriteLock.ExitReadLock();
            }
        }

        //
        // Summary:
        //     Removes the element with the specified key from the System.Collections.Generic.IDictionary`2.
        //
        // Parameters:
        //   key:
        //     The key of the element to remove.
        //
        // Returns:
        //     true if the element is successfully removed; otherwise, false. This method also
        //     returns false if  key was not found in the original System.Collections.Generic.IDictionary`2.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     key is null.
        public bool Remove(K primaryKey)
        {
            if (primaryKey == null)
            {
                throw new ArgumentNullException(nameof(primaryKey));
            }

            _readWriteLock.EnterWriteLock();
            try
            {
                // Read both the sub key and the value before removing, so the Remove event can
                // report the whole tuple.
                if (_primaryToSubKeyMap.TryGetValue(primaryKey, out var subKey))
                {
                    if (subKey != null)
                    {
                        _subDictionary.Remove(subKey);
                    }

                    _primaryToSubKeyMap.Remove(primaryKey);
                }
                else
                {
                    subKey = default(S);
                }

                if (!_dictionary.TryGetValue(primaryKey, out var value))
                {
                    value = default(V);
                }

                // Only an actual removal raises an event. A missing key returns false with no
                // notification.
                bool result = _dictionary.Remove(primaryKey);
                if (result)
                {
                    OnCollectionChanged(NotifyCollectionChangedAction.Remove, new Tuple<K, S, V>(primaryKey, subKey, value));
                }

                return result;
            }
            finally
            {
                _readWriteLock.ExitWriteLock();
            }
        }

        //
        // Summary:
        //     Removes the first occurrence of a specific object from the System.Collections.Generic.ICollection`1.
        //
        // Parameters:
        //   item:
        //     The object to remove from the System.Collections.Generic.ICollection`1.
        //
        // Returns:
        //     true if item was successfully removed from the System.Collections.Generic.ICollection`1.
        //     This method also returns false if item is not found in the original System.Collections.Generic.ICollection`1.
        public bool Remove(KeyValuePair<K, V> item)
        {
            // Matches on item.Key alone. item.Value is not compared with the stored value, and the
            // event reports item.Value.
            _readWriteLock.EnterWriteLock();
            try
            {
                if (_primaryToSubKeyMap.TryGetValue(item.Key, out var subKey))
                {
                    if (subKey != null)
                    {
                        _subDictionary.Remove(subKey);
                    }

                    _primaryToSubKeyMap.Remove(item.Key);
                }
                else
                {
                    subKey = default(S);
                }

                bool result = _dictionary.Remove(item.Key);
                if (result)
                {
                    OnCollectionChanged(NotifyCollectionChangedAction.Remove, new Tuple<K, S, V>(item.Key, subKey, item.Value));
                }

                return result;
            }
            finally
            {
                _readWriteLock.ExitWriteLock();
            }
        }

        //
        // Summary:
        //     Removes all items from the System.Collections.Generic.ICollection`1.
        public void Clear()
        {
            _readWriteLock.EnterWriteLock();
            try
            {
                _dictionary.Clear();
                _subDictionary.Clear();
                _primaryToSubKeyMap.Clear();
                // A Reset event is raised every time, even when the dictionary was already empty.
                OnCollectionChanged();
            }
            finally
            {
                _readWriteLock.ExitWriteLock();
            }
        }

        //
        // Summary:
        //     Returns an enumerator that iterates through the collection.
        //
        // Returns:
        //     A System.Collections.Generic.IEnumerator`1 that can be used to iterate through
        //     the collection.
        public IEnumerator<KeyValuePair<K, V>> GetEnumerator()
        {
            _readWriteLock.EnterReadLock();
            try
            {
                // The lock is released as soon as the enumerator is returned, so enumeration runs
                // unlocked. A write during enumeration makes the Dictionary enumerator throw
                // InvalidOperationException. The Clone methods give a stable copy.
                return _dictionary.GetEnumerator();
            }
            finally
            {
                _readWriteLock.ExitReadLock();
            }
        }

        //
        // Summary:
        //     Returns an enumerator that iterates through a collection.
        //
        // Returns:
        //     An System.Collections.IEnumerator object that can be used to iterate through
        //     the collection.
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            _readWriteLock.EnterReadLock();
            try
            {
                return _dictionary.GetEnumerator();
            }
            finally
            {
                _readWriteLock.ExitReadLock();
            }
        }

        /// <summary>
        /// True only when the entry holds exactly this value and this sub key. An entry without a
        /// sub key never matches.
        /// </summary>
        public bool Contains(Tuple<K, S, V> tuple)
        {
            _readWriteLock.EnterReadLock();
            try
            {
                if (_dictionary.Contains(new KeyValuePair<K, V>(tuple.Item1, tuple.Item3))
                   && _subDictionary.Contains(new KeyValuePair<S, K>(tuple.Item2, tuple.Item1)))
                {
                    return true;
                }
            }
            finally
            {
                _readWriteLock.ExitReadLock();
            }

            return false;

        }

        public void Add(K primaryKey, S subKey, V value)
        {
            Insert(primaryKey, subKey, value, false);
        }

        public void Add(Tuple<K, S, V> tuple)
        {
            Insert(tuple.Item1, tuple.Item2, tuple.Item3, false);
        }

        public bool RemoveBySubKey(S subKey)
        {
            if (subKey == null)
            {
                throw new ArgumentNullException(nameof(subKey));
            }

            // Holding the upgradeable lock keeps the lookup and the removal together. Remove then
            // upgrades to the write lock on the same thread.
            _readWriteLock.EnterUpgradeableReadLock();
            try
            {
                if (_subDictionary.TryGetValue(subKey, out var primaryKey))
                {
                    return Remove(primaryKey);
                }
            }
            finally
            {
                _readWriteLock.ExitUpgradeableReadLock();
            }

            return false;
        }

        public bool TryGetValueBySubKey(S subKey, out V value)
        {
            value = default(V);
            _readWriteLock.EnterReadLock();
            try
            {
                // Both lookups must succeed. A sub key whose primary key is missing reports false.
                if (_subDictionary.TryGetValue(subKey, out var primaryKey))
                {
                    return _dictionary.TryGetValue(primaryKey, out value);
                }
            }
            finally
            {
                _readWriteLock.ExitReadLock();
            }

            return false;
        }

        /// <summary>
        /// True only when the sub key resolves to a stored entry, not merely when it is present in
        /// the reverse map.
        /// </summary>
        public bool ContainsSubKey(S subKey)
        {
            var value = default(V);
            return TryGetValueBySubKey(subKey, out value);
        }

        public void AddOrUpdate(K primaryKey, S subKey, V value)
        {
            Insert(primaryKey, subKey, value, true);
        }

        public void AddOrUpdate(Tuple<K, S, V> tuple)
        {
            Insert(tuple.Item1, tuple.Item2, tuple.Item3, true);
        }

        // returns a boolean indicating whether the value was updated
        public bool TryUpdateValue(K primaryKey, V value)
        {
            // Unlike Remove, a null key returns false instead of throwing.
            if (primaryKey == null)
            {
                return false;
            }

            // Any exception in this block is swallowed and reported as false. This includes one
            // thrown by a change handler after the value was already written.
            _readWriteLock.EnterUpgradeableReadLock();
            try
            {
                var oldValue = default(V);

                if (_dictionary.TryGetValue(primaryKey, out oldValue))
                {
                    if (!Equals(oldValue, value))
                    {
                        // The sub key is looked up only for the event payload; it is not changed.
                        if (!_primaryToSubKeyMap.TryGetValue(primaryKey, out var subKey))
                        {
                            subKey = default(S);
                        }

                        _readWriteLock.EnterWriteLock();
                        try
                        {
                            _dictionary[primaryKey] = value;
                        }
                        finally
                        {
                            _readWriteLock.ExitWriteLock();
                        }

                        OnCollectionChanged(NotifyCollectionChangedAction.Replace, new Tuple<K, S, V>(primaryKey, subKey, value), new Tuple<K, S, V>(primaryKey, subKey, oldValue));
                        return true;
                    }
                }
            }
            catch
            {
                /* do nothing */
            }
            finally
            {
                _readWriteLock.ExitUpgradeableReadLock();
            }

            return false;
        }

        // returns a boolean indicating whether the value was updated
        public bool TryUpdateValueBySubKey(S subKey, V value)
        {
            // For a reference-type S, a null sub key makes the lookup throw ArgumentNullException,
            // which the catch turns into false. Any other exception, including a handler's, also
            // yields false.
            _readWriteLock.EnterUpgradeableReadLock();
            try
            {
                if (_subDictionary.TryGetValue(subKey, out var primaryKey))
                {
                    var oldValue = default(V);
                    if (_dictionary.TryGetValue(primaryKey, out oldValue))
                    {
                        if (!Equals(oldValue, value))
                        {
                            _readWriteLock.EnterWriteLock();
                            try
                            {
                                _dictionary[primaryKey] = value;
                            }
                            finally
                            {
                                _readWriteLock.ExitWriteLock();
                            }

                            OnCollectionChanged(NotifyCollectionChangedAction.Replace, new Tuple<K, S, V>(primaryKey, subKey, value), new Tuple<K, S, V>(primaryKey, subKey, oldValue));
                            return true;
                        }
                    }
                }
            }
            catch
            {
                /* do nothing */
            }
            finally
            {
                _readWriteLock.ExitUpgradeableReadLock();
            }

            return false;
        }

        /// <summary>
        /// Copied under the read lock, so the array is unaffected by later writes and can be
        /// enumerated without the lock.
        /// </summary>
        public K[] ClonePrimaryKeys()
        {
            _readWriteLock.EnterReadLock();
            try
            {
                var primaryKeys = new K[_dictionary.Keys.Count];
                _dictionary.Keys.CopyTo(primaryKeys, 0);
                return primaryKeys;
            }
            finally
            {
                _readWriteLock.ExitReadLock();
            }
        }

        public S[] CloneSubKeys()
        {
            _readWriteLock.EnterReadLock();
            try
            {
                // Only entries that have a sub key appear here, so the length can be smaller than
                // Count.
                var subKeys = new S[_subDictionary.Keys.Count];
                _subDictionary.Keys.CopyTo(subKeys, 0);
                return subKeys;
            }
            finally
            {
                _readWriteLock.ExitReadLock();
            }
        }

        public V[] CloneValues()
        {
            _readWriteLock.EnterReadLock();
            try
            {
                var values = new V[_dictionary.Values.Count];
                _dictionary.Values.CopyTo(values, 0);
                return values;
            }
            finally
            {
                _readWriteLock.ExitReadLock();
            }
        }

        /// <summary>
        /// View over the outer dictionary by sub key. It holds no data of its own and uses the
        /// outer maps and lock.
        /// </summary>
        public class SubKeyMap
        {
            private MultiKeyDictionary<K, S, V> outer;

            public SubKeyMap(MultiKeyDictionary<K, S, V> outer)
            {
                this.outer = outer;
            }

            public bool ContainsKey(S subKey)
            {
                outer._readWriteLock.EnterReadLock();
                try
                {
                    return outer._subDictionary.ContainsKey(subKey);
                }
                finally
                {
                    outer._readWriteLock.ExitReadLock();
                }
            }

            public ICollection<S> Keys
            {
                get
                {
                    outer._readWriteLock.EnterReadLock();
                    try
                    {
                        // Sub keys are taken from the primary-to-sub map's values. This is a live
                        // collection, not a copy.
                        return outer._primaryToSubKeyMap.Values;
                    }
                    finally
                    {
                        outer._readWriteLock.ExitReadLock();
                    }
                }
            }

            public V this[S subKey]
            {
                get
                {
                    if (subKey == null)
                    {
                        throw new ArgumentNullException(nameof(subKey));
                    }

                    outer._readWriteLock.EnterReadLock();
                    try
                    {
                        // Unlike the outer indexer, a missing sub key throws KeyNotFoundException
                        // here.
                        return outer._dictionary[outer._subDictionary[subKey]];
                    }
                    finally
                    {
                        outer._readWriteLock.ExitReadLock();
                    }
                }
                set
                {
                    if (subKey == null)
                    {
                        throw new ArgumentNullException(nameof(subKey));
                    }

                    outer._readWriteLock.EnterUpgradeableReadLock();
                    try
                    {
                        var primaryKey = default(K);
                        var oldValue = default(V);

                        // Both lookups must succeed for this to count as an update of an existing
                        // entry.
                        if (outer._subDictionary.TryGetValue(subKey, out primaryKey) && outer._dictionary.TryGetValue(primaryKey, out oldValue))
                        {
                            // An equal value means no write and no event.
                            if (Equals(oldValue, value))
                            {
                                return;
                            }
                            else
                            {
                                outer._readWriteLock.EnterWriteLock();
                                try
                                {
                                    outer._dictionary[primaryKey] = value;
                                }
                                finally
                                {
                                    outer._readWriteLock.ExitWriteLock();
                                }

                                outer.OnCollectionChanged(NotifyCollectionChangedAction.Replace, new Tuple<K, S, V>(primaryKey, subKey, value));
                            }
                        }
                        else
                        {
                            throw new KeyNotFoundException(string.Format("The sub key dictionary does not contain the key '{0}'", subKey));
                        }
                    }
                    finally
                    {
                        outer._readWriteLock.ExitUpgradeableReadLock();
                    }
                }
            }

            public bool Remove(S subKey)
            {
                if (subKey == null)
                {
                    throw new ArgumentNullException(nameof(subKey));
                }

                outer._readWriteLock.EnterUpgradeableReadLock();
                try
                {
                    if (outer._subDictionary.TryGetValue(subKey, out var primaryKey))
                    {
                        // The upgradeable lock keeps the lookup and the removal together, and
                        // outer.Remove upgrades it to the write lock.
                        return outer.Remove(primaryKey);
                    }
                }
                finally
                {
                    outer._readWriteLock.ExitUpgradeableReadLock();
                }

                return false;
            }

            public bool TryGetValue(S subKey, out V value)
            {
                value = default(V);
                if (subKey == null)
                {
                    throw new ArgumentNullException(nameof(subKey));
                }

                outer._readWriteLock.EnterReadLock();
                try
                {
                    if (outer._subDictionary.TryGetValue(subKey, out var primaryKey))
                    {
                        return outer._dictionary.TryGetValue(primaryKey, out value);
                    }
                }
                finally
                {
                    outer._readWriteLock.ExitReadLock();
                }

                return false;
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raising all four names lets bindings to Count, the indexer, Keys and Values refresh on
        /// any change. "Item[]" is the name WPF bindings use for indexer changes.
        /// </summary>
        private void OnPropertyChanged()
        {
            OnPropertyChanged(CountString);
            OnPropertyChanged(IndexerName);
            OnPropertyChanged(KeysName);
            OnPropertyChanged(ValuesName);
        }

        /// <summary>
        /// Called once for each of the four names on every change.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnCollectionChanged()
        {
            // Property notifications always go out before the collection event.
            OnPropertyChanged();
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// The changed items are Tuple&lt;K, S, V&gt; rather than KeyValuePair, so listeners also
        /// see the sub key.
        /// </summary>
        private void OnCollectionChanged(NotifyCollectionChangedAction action, Tuple<K, S, V> changedItem)
        {
            OnPropertyChanged();
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(action, changedItem));
        }

        private void OnCollectionChanged(NotifyCollectionChangedAction action, Tuple<K, S, V> newItem, Tuple<K, S, V> oldItem)
        {
            OnPropertyChanged();
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(action, newItem, oldItem));
        }

        private void OnCollectionChanged(NotifyCollectionChangedAction action, System.Collections.IList newItems)
        {
            OnPropertyChanged();
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(action, newItems));
        }
    }
}
