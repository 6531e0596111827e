using System;
using System.Collections.Generic;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Implementation of <see cref="System.Collections.Generic.IEqualityComparer`1"/> to compare two <see cref="System.Object"/> references without bothering with equality operator.
	/// </summary>
	/// <remarks>This is useful when you specifically need to test references and not the object instances.</remarks>
	public class ReferenceEqualityComparer : EqualityComparer<object>
	{
		/// <summary>
		/// When overridden in a derived class, determines whether two objects of type <typeparamref name="T" /> are equal.
		/// </summary>
		/// <param name="x">The first object of type <paramref name="T" /> to compare.</param>
		/// <param name="y">The second object of type <paramref name="T" /> to compare.</param>
		/// <returns>
		/// <c>true</c> if the specified objects are equal; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object x, object y)
		{
			// Both parameters are typed object, so == compares references even when the runtime
			// type overloads ==.
			return x == y;
		}

		/// <summary>
		/// Implements <see cref="HashCode(object)" /> using object.GetHashCode(); Does not bother with <c>null</c> objects.
		/// </summary>
		/// <param name="obj">The object for which a hash code is to be returned.
		/// </param>
		/// <returns> A hash code for the specified object.</returns>
		public override int GetHashCode(object obj)
		{
			if (obj == null)
			{
				// Null hashes to 0, which keeps it consistent with Equals(null, null) being true.
				return 0;
			}
			return obj.GetHashCode();
		}
	}
}
