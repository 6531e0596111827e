/*
 * Adapts two delegates into an IEqualityComparer<T>, so a lambda pair can serve hashed collections
 * or LINQ; both calls forward straight to the stored delegates.
 */
using System;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Create anonymous equality comparers with lambda's
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class DelegatedComparer<T> :
        System.Collections.Generic.IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _equals;
        private readonly Func<T, int> _getHashCode;

        /// <summary>
        /// Neither delegate is checked. getHashCode must give equal codes to any two values that
        /// equals accepts, or hashed lookups miss.
        /// </summary>
        public DelegatedComparer(
            Func<T, T, bool> equals,
            Func<T, int> getHashCode)
        {
            _equals = equals;
            _getHashCode = getHashCode;
        }

        public bool Equals(T x, T y)
        {
            return _equals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return _getHashCode(obj);
        }
    }
}
