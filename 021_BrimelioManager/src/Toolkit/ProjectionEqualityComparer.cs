using System;
using System.Collections.Generic;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Equality comparers that compare items by a key taken from each, e.g. a principal by its
	/// Sid. A null item has the key's default value.
	/// </summary>
	public static class ProjectionEqualityComparer<TSource>
	{
		public static IEqualityComparer<TSource> Create<TKey>(Func<TSource, TKey> projection)
		{
			Func<TSource, TKey> key = item => item == null ? default(TKey) : projection(item);
			return new DelegatedComparer<TSource>(
				(x, y) => EqualityComparer<TKey>.Default.Equals(key(x), key(y)),
				item => EqualityComparer<TKey>.Default.GetHashCode(key(item)));
		}
	}
}
