using System;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Provides extension methods for working with <see cref="System.Array"/>.
	/// </summary>
	public static class ArrayExtensions
	{
		/// <summary>
		/// Performs the specified action on entire elements of the array.
		/// </summary>
		/// <param name="array">The array to perform action on.</param>
		/// <param name="action">The action to perform. The expected data contains array reference for <see cref="action"/>'s first parameter, and int[] position for <see cref="action"/>'s second parameter.</param>
		public static void ForEach(this Array array, Action<Array, int[]> action)
		{
			// Step assumes at least one element exists. LongLength is 0 whenever any dimension is
			// 0, so those arrays return here.
			if (array.LongLength == 0)
			{
				return;
			}

			var walker = new ArrayTraverse(array);
			do
			{
				// Position is the same array that Step mutates; an action that keeps a position
				// must copy it.
				action(array, walker.Position);
			} while (walker.Step());
		}
	}

	/// <summary>
	/// Iteration driver for foreach on arrays
	/// </summary>
	internal class ArrayTraverse
	{
		public int[] Position;
		private readonly int[] maxLengths;

		public ArrayTraverse(Array array)
		{
			maxLengths = new int[array.Rank];
			for (var i = 0; i < array.Rank; ++i)
			{
				maxLengths[i] = array.GetLength(i) - 1;
			}
			Position = new int[array.Rank];
		}

		public bool Step()
		{
			// Dimension 0 advances fastest, like an odometer: a 2x3 array goes [0,0], [1,0],
			// [0,1], [1,1] and so on.
			for (var i = 0; i < Position.Length; ++i)
			{
				if (Position[i] >= maxLengths[i])
				{
					continue;
				}

				++Position[i];
				for (var j = 0; j < i; j++)
				{
					Position[j] = 0;
				}
				return true;
			}
			// Every dimension is at its maximum, so the last element has been visited.
			return false;
		}
	}
}
