using System;
using System.Collections.Generic;

namespace Brimelio.LogViewer
{
	/// <summary>
	/// Represents a buffer of text that adds functionality for combining
	/// other buffers, whilst preserving character counts.
	/// </summary>
	public class LineBuffer : List<string>
	{
		/// <summary>
		/// Contains the character count of all the string elements contained
		/// in the list.
		/// </summary>
		private long charCount = 0;

		/// <summary>
		/// Gets the character count of all the string elements contained
		/// in the list.
		/// </summary>
		public long CharCount
		{
			// Only Add, AddRange and the collection constructor update this total.
			get { return charCount; }
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="Brimelio.LogViewer.LineBuffer">LineBuffer</see>
		/// class that is empty and has the default capacity.
		/// </summary>
		public LineBuffer()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="Brimelio.LogViewer.LineBuffer">LineBuffer</see>
		/// class containing elements copied from the specified collection
		/// and having the same initial capacity as the number of elements
		/// copied and with the character count being set to the character
		/// count of the copied elements.
		/// </summary>
		/// <param name="collection">The collection to copy from.</param>
		public LineBuffer(IEnumerable<string> collection)
			: base(collection)
		{
			foreach (string line in this)
			{
				charCount += line == null ? 0 : line.Length;
			}
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="Brimelio.LogViewer.LineBuffer">LineBuffer</see>
		/// class that is empty and has the specified initial
		/// capacity.
		/// </summary>
		/// <param name="capacity">
		/// The initial number of elements that the internal data structure can hold.
		/// </param>
		public LineBuffer(int capacity)
			: base(capacity)
		{
		}

		/// <summary>
		/// Adds an item to the buffer.
		/// </summary>
		/// <param name="item">The item to add to the buffer.</param>
		/// <returns>A reference to the added item.</returns>
		public new string Add(string item)
		{
			// Add the item to the list buffer.
			base.Add(item);

			// Adjust the character count.
			charCount += item.Length;
			// Returns the element as stored, the newest entry.
			return this[Count - 1];
		}

		/// <summary>
		/// Adds the elements of the specified collection to the end of the
		/// LineBuffer. The collection itself cannot be null, but it can contain
		/// elements that are null, if type string is a reference type.
		/// </summary>
		/// <param name="collection">
		/// The collection whose elements should be added to the end of the LineBuffer.
		/// The collection itself cannot be null, but it can contain elements that
		/// are null, if type string is a reference type.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// collection is null.
		/// </exception>
		public new void AddRange(IEnumerable<string> collection)
		{
			// The enumerator is walked after the lines are added, so the total grows by the
			// lengths of exactly the lines appended.
			var e = collection.GetEnumerator();
			base.AddRange(collection);
			while (e.MoveNext())
			{
				charCount += e.Current == null ? 0 : e.Current.Length;
			}
		}

		/// <summary>
		/// Gets the elements of the tail end of the LineBuffer.
		/// </summary>
		/// <param name="maxCharCount">
		/// The maximum number of characters that can be in the
		/// returned tail.
		/// </param>
		/// <returns>A string array containing the found tail elements.</returns>
		public String[] Tail(long maxCharCount)
		{
			var lines = new string[0];
			int lineCount = 0;
			// This local total shadows the field and counts only the lines taken for the tail.
			long charCount = 0;

			int index = Count;
			do
			{
				// Stops at the first line that would pass the limit, so older lines are never
				// taken once one does not fit. For example, with line lengths 5, 3, 4 and a limit
				// of 8, it takes 4 and then 3 for a total of 7, then stops because 5 would make
				// 12.
				if (index == 0 || charCount + this[index - 1].Length > maxCharCount)
				{
					break;
				}
				charCount += this[--index].Length;
				++lineCount;
			}
			while (index > 0);

			// When index still equals Count, no line fit or the buffer is empty, and the empty
			// array is returned.
			if (index < Count)
			{
				// Copying forward from index keeps the lines oldest first, as they are stored.
				lines = GetRange(index, lineCount).ToArray();
			}

			return lines;
		}
	}
}
