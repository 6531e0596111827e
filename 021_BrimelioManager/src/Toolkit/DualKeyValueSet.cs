using System;
using System.Collections.Generic;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// One entry of a DualKeyDictionary: the primary key, the secondary key and the value.
	/// </summary>
	[Serializable]
	public struct DualKeyValueSet<TKey, TSubKey, TValue>
	{
		public TKey Key { get; }
		public TSubKey SubKey { get; }
		public TValue Value { get; }
		public KeyValuePair<TKey, TValue> PrimaryKeyValuePair { get { return new KeyValuePair<TKey, TValue>(Key, Value); } }

		public DualKeyValueSet(TKey key, TSubKey subKey, TValue value)
		{
			Key = key;
			SubKey = subKey;
			Value = value;
		}
	}
}
