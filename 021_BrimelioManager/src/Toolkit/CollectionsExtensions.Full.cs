using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Extension methods for working with collections including lists, arrays, dictionaries, and other IEnumerable sources.
	/// </summary>
	public static class CollectionsExtensions
	{
		/// <summary> 
		/// Creates a copy of the <see cref="System.Collections.ArrayList"/> as an Array. 
		/// </summary> 
		/// <param name="source"><see cref="System.Collections.ArrayList"/> that is being copied to an Array.</param> 
		/// <returns>A copy of the source ArrayList as an Array.</returns> 
		public static TSource[] ToArray<TSource>(this ArrayList source)
		{
			// Every element must be a TSource or this throws InvalidCastException; a null source
			// throws as well.
			return (TSource[])source.ToArray(typeof(TSource));
		}

		/// <summary> 
		/// Creates a copy of the <see cref="System.Collections.ArrayList"/> as a List. 
		/// </summary> 
		/// <param name="source"><see cref="System.Collections.ArrayList"/> that is being copied to an List.</param> 
		/// <returns>A copy of the source ArrayList as an List.</returns> 
		public static List<TSource> ToList<TSource>(this ArrayList source)
		{
			var ret = new List<TSource>();
			foreach (var item in source)
			{
				// Each item is cast on the way in, so one mismatched element throws partway
				// through the copy. Null items work only when TSource is a reference or nullable
				// type.
				ret.Add((TSource)item);
			}
			return ret;
		}

		/// <summary>
		/// Creates a copy of the <see cref="System.Collections.IEnumerable"/> source as a strongly typed List.
		/// </summary>
		/// <param name="source"><see cref="System.Collections.IEnumerable"/> that is being copied to an List.</param> 
		/// <returns>A List containing the elements from the source collection.</returns>
		public static List<TSource> ToList<TSource>(this IEnumerable source)
		{
			var ret = new List<TSource>();
			foreach (var item in source)
			{
				ret.Add((TSource)item);
			}
			return ret;
		}

		/// <summary>
		/// Creates a copy of the <see cref="System.Collections.ICollection"/> as an Array. 
		/// </summary>
		/// <param name="source">The collection to copy to an Array.</param>
		/// <returns>An Array containing a copy of the collection's elements,
		/// or <c>null</c> being passed in.</returns>
		public static TSource[] ToArray<TSource>(this ICollection source)
		{
			// A null source gives null. The ArrayList and IEnumerable overloads throw instead.
			if (source == null)
			{
				return null;
			}

			if (source.Count > 0)
			{
				var ret = new TSource[source.Count];
				// Throws if an element cannot be stored in a TSource array.
				source.CopyTo(ret, 0);
				return ret;
			}
			// An empty source gives a new zero-length array, never null.
			return new TSource[0];
		}

		/// <summary>
		/// Threaded version: Creates a copy of the <see cref="System.Collections.ICollection"/> as an Array.
		/// </summary>
		/// <param name="source">The collection to copy to an Array.</param>
		/// <returns>An Array containing a copy of the collection's elements,
		/// or <c>null</c> being passed in.</returns>
		public static TSource[] SynchedToArray<TSource>(this ICollection source)
		{
			// Locks the collection object itself, so this only excludes writers that lock the same
			// object. A null source throws here rather than returning null.
			lock (source)
			{
				return source.ToArray<TSource>();
			}
		}

		/// <summary> 
		/// Creates a new <see cref="System.Collections.Generic.List{T}"/> as a copy of the <see cref="System.Collections.ICollection"/> passed in.
		/// </summary> 
		/// <param name="source"><see cref="System.Collections.ICollection"/> that is being copied to a <see cref="System.Collections.Generic.List{T}"/>.</param> 
		/// <returns>A new <see cref="System.Collections.Generic.List{T}"/>, a copy of the source ICollection.</returns> 
		public static List<TSource> ToList<TSource>(this ICollection source)
		{
			// A null source makes ToArray return null, and the List constructor then throws
			// ArgumentNullException.
			return new List<TSource>(source.ToArray<TSource>());
		}

		/// <summary>
		/// Threaded Version: Creates a new <see cref="System.Collections.Generic.List{T}"/> as a copy of the <see cref="System.Collections.ICollection"/> passed in.
		/// </summary>
		/// <param name="source"><see cref="System.Collections.ICollection"/> that is being copied to a <see cref="System.Collections.Generic.List{T}"/>.</param> 
		/// <returns>A new <see cref="System.Collections.Generic.List{T}"/>, a copy of the source ICollection.</returns> 
		public static List<TSource> SynchedToList<TSource>(this ICollection source)
		{
			// Same locking rule as SynchedToArray.
			lock (source)
			{
				return source.ToList<TSource>();
			}
		}

		/// <summary>
		/// Adds all the elements of a sequence to the end of an ICollection.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="target">Target collection.</param>
		/// <param name="source">Source sequence.</param>
		public static void AddRange<T>(this ICollection<T> target, IEnumerable<T> source)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}

			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			// Items are added one at a time. If Add throws, for example on a duplicate dictionary
			// key, the elements added before it stay in target.
			foreach (var element in source)
			{
				target.Add(element);
			}
		}

		// Extension that lets you treat the list like a cloneable object, passing through
		// ToList(), which does a shallow copy, to deep clone its content.
		public static List<T> Clone<T>(this List<T> source)
			where T : ICloneable
		{
			// How deep the copy goes depends on each T's Clone; a null element throws
			// NullReferenceException.
			return source.Select(item => (T)item.Clone()).ToList();
		}

		/// <summary>
		/// Builds a reverse lookup (value -> key) dictionary of the specified dictionary.
		/// </summary>
		/// <typeparam name="TReverseDictionary">The type of the reverse dictionary.</typeparam>
		/// <typeparam name="TKey">The type of the entries key.</typeparam>
		/// <typeparam name="TValue">The type of the entries value.</typeparam>
		/// <param name="dictionary">The dictionary to build a reverse lookup dictionary for.</param>
		/// <returns>A reverse lookup dictionary.</returns>
		public static TReverseDictionary BuildReverseLookup<TReverseDictionary, TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
			where TReverseDictionary : class, IDictionary<TValue, TKey>, new()
		{
			var reverse = (TReverseDictionary)Activator.CreateInstance(typeof(TReverseDictionary));

			reverse.AddRange(dictionary.Select(item => new KeyValuePair<TValue, TKey>(item.Value, item.Key)));

			return reverse;
		}

		/// <summary>
		/// Builds a reverse lookup (value -> key) dictionary of the specified dictionary.
		/// </summary>
		/// <typeparam name="TKey">The type of the entries key.</typeparam>
		/// <typeparam name="TValue">The type of the entries value.</typeparam>
		/// <param name="dictionary">The dictionary to build a reverse lookup dictionary for.</param>
		/// <returns>A reverse lookup dictionary (value -> key).</returns>
		public static Dictionary<TValue, TKey> BuildReverseLookup<TKey, TValue>(this IDictionary<TKey,TValue> dictionary)
		{
			var reverse = new Dictionary<TValue, TKey>();
			// Duplicate values in the source become duplicate keys here, so Add throws
			// ArgumentException. A null value also throws, because a dictionary key cannot be
			// null.
			reverse.AddRange(dictionary.Select(item => new KeyValuePair<TValue, TKey>(item.Value, item.Key)));
			return reverse;
		}

		/// <summary>
		/// Attempts to create a reverse lookup (value -> key) dictionary of the specified dictionary.
		/// </summary>
		/// <typeparam name="TKey">The type of the entries key.</typeparam>
		/// <typeparam name="TValue">The type of the entries value.</typeparam>
		/// <param name="dictionary">The dictionary to build a reverse lookup dictionary for.</param>
		/// <param name="reverse">The built reverse lookup dictionary if operation was successful.</param>
		/// <returns><c>true</c> if the operation was successful; otherwise, <c>false</c>
		/// indicating that the source dictionary contains duplicate values.</returns>
		public static bool TryReverse<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, ref IDictionary<TValue, TKey> reverse)
		{
			try
			{
				// reverse is replaced before it is filled. On any failure, such as duplicate
				// values or a null dictionary, the method returns false and reverse holds a partly
				// filled dictionary.
				reverse = new Dictionary<TValue, TKey>();
				reverse.AddRange(dictionary.Select(item => new KeyValuePair<TValue, TKey>(item.Value, item.Key)));
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Gets a random number generator which is unique for each thread in a multi-threaded environment.
		/// </summary>
		/// <value>The current thread's random number generator.</value>
		public static Random CurrentThreadRandom
		{
			get
			{
				// Each thread creates its own Random on first use. Mixing in the thread id gives
				// threads that start in the same tick different seeds.
				return _random ?? (_random = new Random(Environment.TickCount * 31 + Thread.CurrentThread.ManagedThreadId));
			}
		}

		/// <summary>
		/// ThreadStatic initializers run only on the first thread, which is why the getter creates
		/// the instance lazily.
		/// </summary>
		[ThreadStatic]
		private static Random _random;

		/// <summary>
		/// Shuffles the elements of the list in place using the Fisher-Yates algorithm.
		/// </summary>
		/// <param name="list">The list to shuffle.</param>
		public static void Shuffle<TSource>(this IList<TSource> list)
		{
			int n = list.Count;
			while (n > 1)
			{
				n--;
				// k ranges over 0..n inclusive, so an element can stay where it is, as an unbiased
				// shuffle needs. For 3 items, n=2 picks from 0..2, then n=1 picks from 0..1.
				int k = CurrentThreadRandom.Next(n + 1);
				var value = list[k];
				list[k] = list[n];
				list[n] = value;
			}
		}

		/// <summary>
		/// Checks whether the specified collection is <c>null</c> or empty.
		/// </summary>
		/// <typeparam name="T">The type of the element in the sequence.</typeparam>
		/// <param name="collection">The collection to check.</param>
		/// <returns><c>true</c> if the specified collection is <c>null</c> or empty; otherwise, <c>false</c>.</returns>
		public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
		{
			return collection == null || collection.Count == 0;
		}

		/// <summary>
		/// Checks whether the specified collection is <c>null</c> or empty.
		/// </summary>
		/// <typeparam name="T">The type of the element in the sequence.</typeparam>
		/// <param name="collection">The collection to check.</param>
		/// <returns><c>true</c> if the specified collection is <c>null</c> or empty; otherwise, <c>false</c>.</returns>
		public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
		{
			// Any() begins enumeration, so a sequence that can be read only once loses its first
			// element here.
			return collection == null || !collection.Any();
		}

		public static bool IsNotNullOrEmpty<T>(this IEnumerable<T> collection)
		{
			return !collection.IsNullOrEmpty();
		}

		/// <summary>
		/// Converts an IEnumerable of strings to a delimited(char type) string.
		/// </summary>
		/// <param name="collection">The values to delimit.</param>
		/// <param name="delimiter">The delimiter to use. Default(;)</param>
		/// <returns>A delimited string, or an empty string if no values to delimit.</returns>
		public static string ToDelimitedString(this IEnumerable<string> collection, string delimiter = ";")
		{
			// A null collection joins to an empty string; null elements become empty segments.
			return String.Join(delimiter, collection ?? new string[0]);
		}

		/// <summary>
		/// Converts an IEnumerable of type T to a delimited(char type) string.
		/// </summary>
		/// <typeparam name="T">The type of the items.</typeparam>
		/// <param name="collection">The collection containing the values to delimit.</param>
		/// <param name="delimiter">The delimiter to use. Default(;)</param>
		/// <returns>A delimited string, or an empty string if no values to delimit.</returns>
		public static string ToDelimitedString<T>(this IEnumerable<T> collection, string delimiter = ";")
		{
			// String.Join<T> calls ToString on each item, and null items become empty segments.
			return String.Join(delimiter, collection ?? new T[0]);
		}

		/// <summary>
		/// Concatenates a collection of strings into one delimited string using the specified separator.
		/// </summary>
		/// <param name="values">The collection of strings to join.</param>
		/// <param name="separator">The delimiter to use when joining values. Default is ";".</param>
		/// <returns>
		/// 	<paramref name="values" /> joined into a single string using the specified <paramref name="separator" />,
		/// 	or <c>null</c> if <paramref name="values" /> is <c>null</c>.
		/// </returns>
		public static string StringJoin(this IEnumerable<string> values, string separator = ";")
		{
			// Unlike ToDelimitedString, a null input returns null rather than an empty string.
			return values == null ? null : String.Join(separator, values);
		}

		/// <summary>
		/// Concatenates a collection of type T into one delimited string using the specified separator.
		/// </summary>
		/// <typeparam name="T">The type of items to join.</typeparam>
		/// <param name="values">The collection of items to join.</param>
		/// <param name="separator">The delimiter to use when joining values. Default is ";".</param>
		/// <returns>
		/// 	<paramref name="values" /> joined into a single string using the specified <paramref name="separator" />,
		/// 	or <c>null</c> if <paramref name="values" /> is <c>null</c>.
		/// </returns>
		public static string StringJoin<T>(this IEnumerable<T> values, string separator = ";")
		{
			return values == null ? null : String.Join(separator, values);
		}

		/// <summary>
		/// Convert a delimited string to a type T List.
		/// </summary>
		/// <param name="delimitedString">The delimited string.</param>
		/// <param name="converter">The converter.</param>
		/// <param name="delimiters">The delimiters.</param>
		/// <returns></returns>
		public static List<TResult> CsvStringToList<TResult>(this string delimitedString, Func<string, TResult> converter, params string[] delimiters)
		{
			if (delimitedString == null)
			{
				return null;
			}

			if (delimiters == null || delimiters.Length < 1)
			{
				// The default splits on both comma and semicolon.
				delimiters = new string[] {",", ";"};
			}

			try
			{
				// Whitespace-only pieces are skipped, but kept pieces are not trimmed: "1, 2"
				// passes " 2" to the converter.
				return delimitedString
					.Split(delimiters, StringSplitOptions.None)
					.Where(t => !String.IsNullOrWhiteSpace(t))
					.Select(t => converter(t))
					.ToList();
			}
			catch
			{
				// Any converter exception discards every converted value and returns an empty
				// list, never a partial one.
				return new List<TResult>();
			}
		}

		/// <summary>
		/// Convert a delimited string to a List of strings.
		/// </summary>
		/// <param name="csv">The delimited string.</param>
		/// <param name="delimiters">The delimiters.</param>
		/// <returns></returns>
		public static List<string> CsvStringToStringList(this string csv, params string[] delimiters)
		{
			if (csv == null)
			{
				return null;
			}

			if (delimiters == null || delimiters.Length == 0)
			{
				delimiters = new string[] { ",", ";" };
			}

			// RemoveEmptyEntries drops only zero-length pieces. "a,,b" gives a and b, while "a,
			// ;b" keeps the " " piece.
			return csv.Split(delimiters, StringSplitOptions.RemoveEmptyEntries).ToList();
		}

		/// <summary>
		/// Extension method to easily see if one collection contains
		/// all values in another collection. Mostly for readability.
		/// </summary>
		/// <typeparam name="T">The type of elements in the collections.</typeparam>
		/// <param name="collection">The collection that may contain another.</param>
		/// <param name="collection2">THe collection that may be contained by another.</param>
		/// <returns>True if all values in collection2 are contained in collection1.</returns>
		public static bool ContainsAll<T>(this IEnumerable<T> collection, IEnumerable<T> collection2)
		{
			if (collection == null || collection2 == null)
			{
				return false;
			}

			// Except compares distinct values with default equality, so duplicates in collection2
			// need only one match. An empty collection2 gives true.
			return !collection2.Except(collection).Any();
		}

		/// <summary>
		/// 4 bytes in a 32-bit process, 8 in a 64-bit one.
		/// </summary>
		private static readonly int Ptr = IntPtr.Size;

		/// <summary>
		/// Rounds up to a multiple of 8, e.g. 25 becomes 32 and 24 stays 24.
		/// </summary>
		private static long Align8(long n) => (n + 7) & ~7L;

		/// <summary>
		/// Estimates the managed size of a List<T> in memory (in bytes).
		/// On 64-bit, the List<T> object has an 8-byte overhead, its internal array is 24 bytes + 8 bytes per item (capacity),
		/// and results are aligned to an 8-byte boundry (object or array padding for managed heap).
		/// </summary>
		/// <typeparam name="T">The type of the List<T> items</typeparam>
		/// <param name="list">The list to estimate</param>
		/// <param name="includeElementContent">Includes the contents of reference types (E.g.: Strings) for an improved estimation.</param>
		/// <returns>Estimated managed size (in bytes), or 0 when list is null</returns>
		public static long EstimateListSize<T>(this List<T> list, bool includeElementContent = true)
		{
			if (list == null)
			{
				return 0;
			}

			long size = 24; // the base List<T> object overhead: 8 (header) + 8 (array ref) + 4 (count) + 4 (version)
			// Capacity is used rather than Count because unused slots are allocated too. A 64-bit
			// string list with capacity 4 gives 24 + Align8(24 + 4*8) = 80 bytes before string
			// contents.
			int count = list.Capacity; // allocated capacity

			// internal array: 24 bytes header and length + 8 * capacity (for item slots)
			if (typeof(T).IsValueType && IsUnmanaged<T>())
			{
				// for unmanaged value types (int, Guid, etc.) - no GC refs
				size += Align8(24 + (long)count * Unsafe.SizeOf<T>());
			}
			else
			{
				// Each slot holds one reference of pointer size.
				size += Align8(24 + (long)count * Ptr); // for reference types or managed structs
			}

			// optional: include strings or other referenced content
			if (includeElementContent && typeof(T) == typeof(string))
			{
				// Generic code cannot cast List<T> straight to IEnumerable<string>, so the cast
				// goes through object; the type check above guarantees it succeeds.
				foreach (string s in (IEnumerable<string>)(object)list)
				{
					size += SizeOfString(s);
				}
			}
			return size;
		}

		private static bool IsUnmanaged<T>()
		{
			try
			{
				return true;
			} 
			catch
			{
				return false;
			}
		}

		// Size estimate of just the string, not any other reference member. Not to be used by itself. Intended to be used inside another method.
		public static long SizeOfString(string s)
		{
			// 24 bytes of header plus 2 bytes per UTF-16 char, rounded to 8: "abc" gives
			// Align8(30) = 32.
			return s == null ? 0 : Align8(24L + s.Length * 2L);
		}
	}
}
