/*
 * Stores values under a primary key, and optionally one secondary key per entry, using three
 * backing dictionaries: values by primary key, subkey to primary key, and primary key to subkey.
 * The two key maps are kept as exact inverses, so each primary key has at most one subkey and each
 * subkey points at one primary key. Removing by either key clears both associations. The nested
 * SubKeyMap is a stateless view over the outer maps that performs the subkey lookups and edits.
 * Members named Synched*, the Clone* copies, AddIfNotContains and the comparer setters take the
 * shared _syncRoot lock; the other members take no lock.
 */
using System;
using System.Collections.Generic;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	///  Provides a Dictionary with the added ability of being able to reference by a secondary key as well as a primary one. 
	/// </summary>
	[Serializable]
	public class DualKeyDictionary<TKey, TSubKey, TValue> :
		IDictionary<TKey, TValue>,
		ICollection<System.Collections.Generic.KeyValuePair<TKey, TValue>>,
		System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue>>,
		System.Collections.IEnumerable,
		ICollection<DualKeyValueSet<TKey, TSubKey, TValue>>,
		System.Collections.Generic.IEnumerable<DualKeyValueSet<TKey, TSubKey, TValue>>
	{

		#region Threading

		/// <summary>
		/// This is the same object the Synched* members lock, so callers can wrap several unlocked
		/// calls in one lock and stay consistent with them.
		/// </summary>
		public object SyncRoot { get { return this._syncRoot; } }
		public System.Collections.Generic.IEqualityComparer<TKey> KeyComparer
		{
			get
			{
				return this._dictionary.Comparer;
			}
			set
			{
				lock (this._syncRoot)
				{
					// Every existing entry is copied into a new dictionary that uses the new
					// comparer; if two current keys become equal under it, the Dictionary copy
					// constructor throws. Both primary-keyed maps are rebuilt so _dictionary and
					// _keyToSubkey agree on key equality.
					this._dictionary = new System.Collections.Generic.Dictionary<TKey, TValue>(this._dictionary, value);
					this._keyToSubkey = new System.Collections.Generic.Dictionary<TKey, TSubKey>(this._keyToSubkey, value);
				}
			}
		}

		public System.Collections.Generic.IEqualityComparer<TSubKey> SubKeyComparer
		{
			get
			{
				return this._subkeyToKey.Comparer;
			}
			set
			{
				lock (this._syncRoot)
				{
					// Only the subkey-indexed map is rebuilt, because it is the only one keyed by
					// TSubKey.
					this._subkeyToKey = new System.Collections.Generic.Dictionary<TSubKey, TKey>(this._subkeyToKey, value);
				}
			}
		}

		#endregion

		#region Construction

		//Backing dictionaries
		protected System.Collections.Generic.Dictionary<TKey, TValue> _dictionary = new System.Collections.Generic.Dictionary<TKey, TValue>();
		/// <summary>
		/// Associate and the removal methods keep this the exact inverse of _keyToSubkey.
		/// </summary>
		protected System.Collections.Generic.Dictionary<TSubKey, TKey> _subkeyToKey = new System.Collections.Generic.Dictionary<TSubKey, TKey>(); //Used for subkeying
		/// <summary>
		/// This reverse map lets removal by primary key find the matching subkey entry without
		/// scanning _subkeyToKey.
		/// </summary>
		protected System.Collections.Generic.Dictionary<TKey, TSubKey> _keyToSubkey = new System.Collections.Generic.Dictionary<TKey, TSubKey>(); //Used for removal

		/// <summary>
		/// SubKeyMap locks this same object through SyncRoot.
		/// </summary>
		protected object _syncRoot = new Object();

		public DualKeyDictionary()
		{
		}

		public DualKeyDictionary(System.Collections.Generic.IDictionary<TKey, TValue> dictionary)
		{
			// Only values are copied, so no subkeys are associated and both key maps keep default
			// comparers.
			this._dictionary = new System.Collections.Generic.Dictionary<TKey, TValue>(dictionary);
		}

		public DualKeyDictionary(System.Collections.Generic.IDictionary<TKey, TValue> dictionary, System.Collections.Generic.IDictionary<TSubKey, TKey> subkeyMap)
		{
			this._dictionary = new System.Collections.Generic.Dictionary<TKey, TValue>(dictionary);
			this._subkeyToKey = new System.Collections.Generic.Dictionary<TSubKey, TKey>(subkeyMap);
			this._keyToSubkey = new System.Collections.Generic.Dictionary<TKey, TSubKey>();

			// The reverse map is derived from the subkey map. If two subkeys point at the same
			// primary key, for example "a"->1 and "b"->1, Add throws on the second pair.
			foreach (System.Collections.Generic.KeyValuePair<TSubKey, TKey> pair in this._subkeyToKey)
			{
				this._keyToSubkey.Add(pair.Value, pair.Key);
			}
		}

		public DualKeyDictionary(System.Collections.Generic.ICollection<DualKeyValueSet<TKey, TSubKey, TValue>> collection)
			: this()
		{
			// Each item goes through Add(key, subkey, value), so a repeated primary key throws. A
			// repeated subkey is moved to the later item's primary key.
			foreach (DualKeyValueSet<TKey, TSubKey, TValue> item in collection)
			{
                this.Add(item);
			}
		}

		public DualKeyDictionary(System.Collections.Generic.IEqualityComparer<TKey> comparer, System.Collections.Generic.IEqualityComparer<TSubKey> subkeyComparer)
		{
			this._dictionary = new System.Collections.Generic.Dictionary<TKey, TValue>(comparer);
			this._keyToSubkey = new System.Collections.Generic.Dictionary<TKey, TSubKey>(comparer);

			// With a null subkey comparer, the default-comparer map from the field initializer is
			// kept.
			if (subkeyComparer != null)
			{
				this._subkeyToKey = new System.Collections.Generic.Dictionary<TSubKey, TKey>(subkeyComparer);
			}
		}

		public DualKeyDictionary(System.Collections.Generic.IDictionary<TKey, TValue> dictionary, System.Collections.Generic.IEqualityComparer<TKey> keyComparer)
		{
			this._dictionary = new System.Collections.Generic.Dictionary<TKey, TValue>(dictionary, keyComparer);
			// The reverse map uses the same key comparer as _dictionary, so both maps treat the
			// same keys as equal.
			this._keyToSubkey = new System.Collections.Generic.Dictionary<TKey, TSubKey>(keyComparer);
		}

		public DualKeyDictionary(System.Collections.Generic.IDictionary<TKey, TValue> dictionary, System.Collections.Generic.IEqualityComparer<TKey> keyComparer, System.Collections.Generic.IDictionary<TSubKey, TKey> subkeyMap, System.Collections.Generic.IEqualityComparer<TSubKey> subkeyComparer)
		{
			this._dictionary = new System.Collections.Generic.Dictionary<TKey, TValue>(dictionary, keyComparer);
			this._subkeyToKey = new System.Collections.Generic.Dictionary<TSubKey, TKey>(subkeyMap, subkeyComparer);
			this._keyToSubkey = new System.Collections.Generic.Dictionary<TKey, TSubKey>(keyComparer);

			foreach (System.Collections.Generic.KeyValuePair<TSubKey, TKey> item in this._subkeyToKey)
			{
				this._keyToSubkey.Add(item.Value, item.Key);
			}
		}

		#endregion

		#region IDictionary<TKey,TValue>

		public System.Collections.Generic.ICollection<TKey> Keys
		{
			get
			{
				return this._dictionary.Keys;
			}
		}

		public System.Collections.Generic.ICollection<TValue> Values
		{
			get
			{
				return this._dictionary.Values;
			}
		}

		/// <summary>
		/// The getter throws KeyNotFoundException for a missing key. The setter adds or overwrites
		/// the value without touching subkey associations, so an existing subkey still points at
		/// this key.
		/// </summary>
		public TValue this[TKey key]
		{
			get
			{
				return this._dictionary[key];
			}
			set
			{
				this._dictionary[key] = value;
			}
		}

		/// <summary>
		/// Throws on a duplicate primary key and associates no subkey.
		/// </summary>
		public void Add(TKey key, TValue value)
		{
			this._dictionary.Add(key, value);
		}

		public bool ContainsKey(TKey key)
		{
			return this._dictionary.ContainsKey(key);
		}

		public bool SynchedContainsKey(TKey key)
		{
			lock (this._syncRoot)
			{
                return this.ContainsKey(key);
			}
		}

		/// <summary>
		/// The subkey pair is dropped before the value. The return value reports only whether a
		/// value existed under the key.
		/// </summary>
		public bool Remove(TKey key)
		{
			//Remove subkey association if present
			if (this._keyToSubkey.ContainsKey(key))
			{
				this._subkeyToKey.Remove(this._keyToSubkey[key]);
			}

			this._keyToSubkey.Remove(key); //Remove reverse association

			return this._dictionary.Remove(key);
		}

		public bool SynchedRemove(TKey key)
		{
			lock (this._syncRoot)
			{
                return this.Remove(key);
			}
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			return this._dictionary.TryGetValue(key, out value);
		}

		/// <summary>
		/// Returns whether the subkey was mapped. When it maps to 5, for example, key 5 leaves
		/// _keyToSubkey and _dictionary, and the result is true. An unknown subkey changes nothing
		/// and returns false.
		/// </summary>
		public bool RemoveBySubKey(TSubKey subKey)
		{
			TKey primaryKey = default(TKey);

			if (this._subkeyToKey.TryGetValue(subKey, out primaryKey))
			{
				this._keyToSubkey.Remove(primaryKey);
				this._dictionary.Remove(primaryKey);
			}

			return this._subkeyToKey.Remove(subKey);
		}

		public bool SynchedRemoveBySubKey(TSubKey subKey)
		{
			lock (this._syncRoot)
			{
                return this.RemoveBySubKey(subKey);
			}
		}

		#endregion

		#region ICollection<System.Collections.Generic.KeyValuePair<TKey,TValue>>

		public void Add(System.Collections.Generic.KeyValuePair<TKey, TValue> item)
		{
            this.Add(item.Key, item.Value);
		}

		/// <summary>
		/// Matches only when the key is present and the stored value is equal under the default
		/// TValue comparer.
		/// </summary>
		public bool Contains(System.Collections.Generic.KeyValuePair<TKey, TValue> item)
		{
			if (this._dictionary.ContainsKey(item.Key))
			{
				return System.Collections.Generic.EqualityComparer<TValue>.Default.Equals(this._dictionary[item.Key], item.Value);
			}
			else
			{
				return false;
			}
		}

		public void CopyTo(System.Collections.Generic.KeyValuePair<TKey, TValue>[] array, int index)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}

			if (array.Rank > 1)
			{
				throw new ArgumentException("The specified target array cannot be multidiminensional.", "array");
			}

			// The index must fall inside the array, so a zero-length array is rejected here.
			if (0 > index || index >= array.Length)
			{
				throw new ArgumentOutOfRangeException("index", "The specified array index cannot be less than 0 and cannot be equal to or larger than the specified target array.");
			}

			// Example: Count 3, Length 5 and index 3 leave 2 free slots, so this throws.
			if (this.Count > (array.Length - index))
			{
				throw new ArgumentException("The number of elements in the source ICollection<(Of <(T>)>) is greater than the available space from index to the end of the destination array.");
			}

			// Pairs are written in the dictionary's enumeration order.
			System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TKey, TValue>> enumerator = this._dictionary.GetEnumerator();

			while (enumerator != null && enumerator.MoveNext())
			{
				array[index++] = enumerator.Current;
			}
		}

		public bool Remove(System.Collections.Generic.KeyValuePair<TKey, TValue> item)
		{
			// The && short-circuits, so removal runs only when both the key and the value match.
			// Remove(TKey) then also drops any subkey.
			return this.Contains(item) && this.Remove(item.Key);
		}

		System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TKey, TValue>> System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue>>.GetEnumerator()
		{
			return this._dictionary.GetEnumerator();
		}

		#endregion

		#region ICollection<DualKeyValueSet<TKey,TSubKey,TValue>>

		public void Add(DualKeyValueSet<TKey, TSubKey, TValue> item)
		{
            this.Add(item.Key, item.SubKey, item.Value);
		}

		/// <summary>
		/// All three maps are cleared together, so no key association outlives its value.
		/// </summary>
		public void Clear()
		{
			this._dictionary.Clear();
			this._subkeyToKey.Clear();
			this._keyToSubkey.Clear();
		}

		public void SynchedClear()
		{
			lock (this._syncRoot)
			{
				this.Clear();
			}
		}

		/// <summary>
		/// True only when the value matches and the subkey maps back to this primary key under the
		/// key comparer. An entry with no subkey gives false.
		/// </summary>
		public bool Contains(DualKeyValueSet<TKey, TSubKey, TValue> item)
		{
			if (this._dictionary.ContainsKey(item.Key))
			{
				if (System.Collections.Generic.EqualityComparer<TValue>.Default.Equals(this._dictionary[item.Key], item.Value))
				{
					if (this._subkeyToKey.ContainsKey(item.SubKey))
					{
						return this._dictionary.Comparer.Equals(this._subkeyToKey[item.SubKey], item.Key);
					}
					else
					{
						return false;
					}
				}
			}

			return false;
		}

		public void CopyTo(DualKeyValueSet<TKey, TSubKey, TValue>[] array, int index)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}

			if (array.Rank > 1)
			{
				throw new ArgumentException("The specified target array cannot be multidiminensional.", "array");
			}

			if (0 > index || index >= array.Length)
			{
				throw new ArgumentOutOfRangeException("index", "The specified array index cannot be less than 0 and cannot be equal to or larger than the specified target array.");
			}

			if (this.Count > (array.Length - index))
			{
				throw new ArgumentException("The number of elements in the source ICollection<(Of <(T>)>) is greater than the available space from index to the end of the destination array.");
			}

			// Uses this class's own enumerator, so each copied element carries its subkey, or
			// default(TSubKey) when it has none.
			System.Collections.Generic.IEnumerator<DualKeyValueSet<TKey, TSubKey, TValue>> enumerator = this.GetEnumerator();

			while (enumerator != null && enumerator.MoveNext())
			{
				array[index++] = enumerator.Current;
			}
		}

		public int Count
		{
			get
			{
				return this._dictionary.Count;
			}
		}

		public int SynchedCount
		{
			get
			{
				lock (this._syncRoot)
				{
					return this._dictionary.Count;
				}
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Removal by primary key happens only after Contains has checked the value and the subkey,
		/// and it clears both key maps.
		/// </summary>
		public bool Remove(DualKeyValueSet<TKey, TSubKey, TValue> item)
		{
			return this.Contains(item) && this.Remove(item.Key);
		}

		/// <summary>
		/// This is a lazy iterator over _dictionary. Entries without a subkey yield
		/// default(TSubKey), which looks the same as a real subkey equal to the default. Changing
		/// the dictionary during enumeration makes MoveNext throw.
		/// </summary>
		public System.Collections.Generic.IEnumerator<DualKeyValueSet<TKey, TSubKey, TValue>> GetEnumerator()
		{
			using (System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TKey, TValue>> enumKeys = this._dictionary.GetEnumerator())
			{
				while (enumKeys.MoveNext())
				{
					TKey key = enumKeys.Current.Key;
					TSubKey subkey = default(TSubKey);
					this._keyToSubkey.TryGetValue(key, out subkey);
					// The value is looked up again by key, which gives the same value as
					// enumKeys.Current.Value.
					yield return new DualKeyValueSet<TKey, TSubKey, TValue>(key, subkey, this._dictionary[key]);
				}
			}
		}

		#endregion

		#region IEnumerable

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
            return this.GetEnumerator();
        }

		#endregion

		#region Subkeys

		/// <summary>
		/// The view holds only a reference to the outer instance, so every instance returned by
		/// SubKeys sees and edits the same maps.
		/// </summary>
		public class SubKeyMap
		{
			private DualKeyDictionary<TKey, TSubKey, TValue> outer;

			public SubKeyMap(DualKeyDictionary<TKey, TSubKey, TValue> outer)
			{
				this.outer = outer;
			}

			/// <summary>
			/// Returns the live key collection of the subkey map, not a copy.
			/// </summary>
			public System.Collections.Generic.ICollection<TSubKey> Items
			{
				get
				{
					return this.outer._subkeyToKey.Keys;
				}
			}

			public DualKeyValueSet<TKey, TSubKey, TValue> this[TSubKey subKey]
			{
				get
				{
					TKey primaryKey = default(TKey);

					if (!this.outer._subkeyToKey.TryGetValue(subKey, out primaryKey))
					{
						throw new System.Collections.Generic.KeyNotFoundException("Subkey not found: " + subKey.ToString());
					}

					// An unknown subkey throws KeyNotFoundException above, before the value
					// lookup.
					return new DualKeyValueSet<TKey, TSubKey, TValue>(primaryKey, subKey, this.outer._dictionary[primaryKey]);
				}

				// The primary pair is added unless it is already present with an equal value, and
				// then the subkey is linked to value.Key.
				set
				{
					if (!this.outer.Contains(value.PrimaryKeyValuePair))
					{
						this.outer.Add(value.PrimaryKeyValuePair);
					}

					this.Associate(subKey, value.Key);
				}
			}

			/// <summary>
			/// Keeps the pairing one-to-one. Example: with A↔1 and B↔2, Associate(B, 1) first drops
			/// A↔1, then removes 2's reverse entry, and finally sets B↔1. Key 2 is left without a
			/// subkey and A is unmapped.
			/// </summary>
			public void Associate(TSubKey subKey, TKey primaryKey)
			{
				// The primary key must already hold a value; otherwise KeyNotFoundException is
				// thrown and nothing changes.
				if (!this.outer._dictionary.ContainsKey(primaryKey))
				{
					throw new System.Collections.Generic.KeyNotFoundException(string.Format("The base dictionary does not contain the primary key '{0}'", primaryKey));
				}

				//If the primary key already has a subkey, disassociate it
				if (this.outer._keyToSubkey.ContainsKey(primaryKey))
				{
					this.outer._subkeyToKey.Remove(this.outer._keyToSubkey[primaryKey]);
					this.outer._keyToSubkey.Remove(primaryKey);
				}

				TKey oldPrimaryKey;
				if (this.outer._subkeyToKey.TryGetValue(subKey, out oldPrimaryKey))
				{
					this.outer._keyToSubkey.Remove(oldPrimaryKey);
				}

				this.outer._subkeyToKey[subKey] = primaryKey;
				this.outer._keyToSubkey[primaryKey] = subKey;
			}

			public void SynchedAssociate(TSubKey subKey, TKey primaryKey)
			{
				lock (this.outer._syncRoot)
				{
					this.Associate(subKey, primaryKey);
				}
			}

			public bool ContainsSubKey(TSubKey subKey)
			{
				return this.outer._subkeyToKey.ContainsKey(subKey);
			}

			/// <summary>
			/// Unlinks only the keys and leaves the value in the dictionary, unlike RemoveBySubKey.
			/// </summary>
			public bool RemoveAssociation(TSubKey subKey)
			{
				TKey primaryKey = default(TKey);
				if (this.outer._subkeyToKey.TryGetValue(subKey, out primaryKey))
				{
					this.outer._keyToSubkey.Remove(primaryKey);
				}

				return this.outer._subkeyToKey.Remove(subKey);
			}

			public bool TryGetSubKey(TKey primaryKey, out TSubKey subKey)
			{
				subKey = default(TSubKey);
				return this.outer._keyToSubkey.TryGetValue(primaryKey, out subKey);
			}

			public bool TryGetPrimaryKey(TSubKey subKey, out TKey primaryKey)
			{
				primaryKey = default(TKey);
				return this.outer._subkeyToKey.TryGetValue(subKey, out primaryKey);
			}

			/// <summary>
			/// A two-step lookup: false if the subkey is unknown or its primary key has no value,
			/// and val stays default.
			/// </summary>
			public bool TryGetValue(TSubKey subKey, out TValue val)
			{
				val = default(TValue);
				TKey primaryKey = default(TKey);
				return this.outer._subkeyToKey.TryGetValue(subKey, out primaryKey) && this.outer._dictionary.TryGetValue(primaryKey, out val);
			}

			public bool SynchedTryGetValue(TSubKey subKey, out TValue val)
			{
				lock (this.outer.SyncRoot)
				{
					return this.TryGetValue(subKey, out val);
				}
			}
		}

		/// <summary>
		/// A new view is created on each access; it is cheap because it only wraps this instance.
		/// </summary>
		public SubKeyMap SubKeys
		{
			get
			{
				return new SubKeyMap(this);
			}
		}

		#endregion

		#region Utility
		/// <summary>
		/// The check and the Add run under one lock, so another locked caller cannot insert the key
		/// in between.
		/// </summary>
		public void AddIfNotContains(TKey key, TValue value)
		{
			lock (this._syncRoot)
			{
				if (!this.ContainsKey(key))
				{
					this.Add(key, value);
				}
			}
		}

		public void Add(TKey primaryKey, TSubKey subKey, TValue value)
		{
            this.Add(primaryKey, value);
			this.SubKeys.Associate(subKey, primaryKey);
		}

		/// <summary>
		/// When the same key and an equal value already exist, only the subkey is re-associated. If
		/// the key exists with a different value, Add throws.
		/// </summary>
		public void AddIfNotContains(TKey key, TSubKey subKey, TValue value)
		{
			lock (this._syncRoot)
			{
				if (!this.Contains(new System.Collections.Generic.KeyValuePair<TKey, TValue>(key, value)))
				{
                    this.Add(key, subKey, value);
				}
				else
				{
					this.SubKeys.Associate(subKey, key);
				}
			}
		}

		/// <summary>
		/// Unlike Add(key, subKey, value), this adds or overwrites without throwing on an existing
		/// key. Any previous subkey of the key is replaced by Associate.
		/// </summary>
		public void Insert(TKey key, TSubKey subKey, TValue value)
		{
			this[key] = value;
			this.SubKeys.Associate(subKey, key);
		}

		/// <summary>
		/// The snapshot is taken under the lock, so callers can iterate the array without holding
		/// the lock.
		/// </summary>
		public TKey[] ClonePrimaryKeys()
		{
			lock (this._syncRoot)
			{
				TKey[] array = new TKey[this._dictionary.Keys.Count];
				this._dictionary.Keys.CopyTo(array, 0);
				return array;
			}
		}

		public TSubKey[] CloneSubKeys()
		{
			lock (this._syncRoot)
			{
				// Sized from the subkey map, so this holds only the entries that currently have a
				// subkey.
				TSubKey[] array = new TSubKey[this._subkeyToKey.Keys.Count];
				this._subkeyToKey.Keys.CopyTo(array, 0);
				return array;
			}
		}

		public TValue[] CloneValues()
		{
			lock (this._syncRoot)
			{
				TValue[] array = new TValue[this._dictionary.Values.Count];
				this._dictionary.Values.CopyTo(array, 0);
				return array;
			}
		}

		public void SynchedInsert(TKey key, TSubKey subKey, TValue value)
		{
			lock (this._syncRoot)
			{
                this.Insert(key, subKey, value);
			}
		}
		#endregion
	}

}
