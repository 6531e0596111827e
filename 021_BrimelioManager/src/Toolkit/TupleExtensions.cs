/*
 * Converts a three-item tuple to a key/value pair made from Item1 and Item3, dropping Item2.
 */
using System;
using System.Collections.Generic;

namespace Brimelio.Manager.Toolkit
{	
	static class TupleExtensions
	{
		public static KeyValuePair<TKey, TValue> ToKeyValuePair<TKey, TSecondaryKey, TValue>(this Tuple<TKey, TSecondaryKey, TValue> tuple)
		{
			return new KeyValuePair<TKey, TValue>(tuple.Item1, tuple.Item3);
		}
	}
}
