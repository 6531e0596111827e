using System;
using System.Collections;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// This class provides some extensions to the arbitrary ICollection class. This extended class is primarily used by the ByteBuffer class.
    /// </summary>
    public static class CollectionsExtensions
    {
        /// <summary>
        /// This static extension method provides support to work with output from the ICollection class as a strongly typed array.
        /// </summary>
        public static T[] ToArray<T>(this ICollection sender)
        {
            Int32 index = 0;
            // Elements are copied in enumeration order. Each is cast to T, so an element of
            // another type throws InvalidCastException.
            T[]   items = new T[ sender.Count ];

            foreach( T value in sender ) { items[ index++ ] = value; }

            return items;
        }
    }
}
