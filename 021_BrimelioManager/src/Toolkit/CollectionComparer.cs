/*
 * Compares two collections as multisets: the same elements with the same counts, in any order,
 * where two nulls are equal and one null is not. GetHashCode sums the element hashes, wrapping on
 * overflow, so element order does not change it.
 */
using System;
using System.Collections.Generic;

namespace Brimelio.Manager.Toolkit
{
    [Serializable]
    public class CollectionComparer<T> : IEqualityComparer<ICollection<T>>
    {
        public static bool AreEqual(ICollection<T> x, ICollection<T> y)
        {
            if (x == null && y == null)
                return true;
            else if (x == null ^ y == null)
                return false;

            Dictionary<T, int> diff = new Dictionary<T, int>();
            foreach (T item in x)
            {
                if (!diff.ContainsKey(item))
                    diff[item] = 1;
                else
                    ++diff[item];
            }

            List<T> keys = new List<T>(diff.Keys);
            foreach (var item in y)
            {
                // An element of y that never occurred in x ends the check at once.
                var index = keys.FindIndex(listKey => listKey.Equals(item));
                if (index >= 0 && diff.ContainsKey(keys[index]))
                    --diff[keys[index]];
                else
                    return false;
            }

            // A nonzero count means y held fewer or more copies of an element; x = {a, a, b} and y
            // = {a, b, b} end at a:1, b:-1 and return false.
            foreach (int value in diff.Values)
            {
                if (value != 0)
                    return false;
            }

            return true;
        }

        public bool Equals(ICollection<T> x, ICollection<T> y)
        {
            return AreEqual(x, y);
        }
        public int GetHashCode(ICollection<T> obj)
        {
            int hash = 0;
            foreach (T item in obj)
                hash = unchecked(hash + (item == null ? 0 : EqualityComparer<T>.Default.GetHashCode(item)));
            return hash;
        }
    }
}
