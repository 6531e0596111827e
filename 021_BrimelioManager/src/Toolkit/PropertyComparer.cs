/*
 * Compares objects of type T by the value of one public instance property, found by name through
 * reflection, optionally applying a StringComparison to string properties. GetHashCode follows the
 * same rule, so objects that compare equal hash alike in hashed collections.
 */
using System;
using System.Collections.Generic;

namespace Brimelio.Manager.Toolkit
{
    public class PropertyComparer<T> : IEqualityComparer<T>
    {
        public bool UseStringComparison { get; set; }
        public StringComparison StringComparison { get; set; }

        private System.Reflection.PropertyInfo _PropertyInfo;

        /// <summary>
        /// Throws ArgumentException at construction when T has no such public instance property, so
        /// later calls never see a null _PropertyInfo.
        /// </summary>
        public PropertyComparer(string propertyName)
        {
            _PropertyInfo = typeof(T).GetProperty(
            propertyName,
            System.Reflection.BindingFlags.GetProperty |
            System.Reflection.BindingFlags.Instance |
            System.Reflection.BindingFlags.Public);

            if (_PropertyInfo == null)
            {
                throw new ArgumentException(
                    string.Format(
                    "{0} is not a property of type {1}.",
                    propertyName, typeof(T)));
            }
        }

        #region IEqualityComparer<T> メンバ

        public bool Equals(T x, T y)
        {
            // String mode applies only when UseStringComparison is set and the property is
            // declared as string. StringComparison is CurrentCulture, the enum's zero value,
            // unless it is set.
            if (UseStringComparison && _PropertyInfo.PropertyType == typeof(string))
            {
                // A null x value equals only a null y value; otherwise string.Equals compares
                // using the chosen StringComparison.
                return (_PropertyInfo.GetValue(x, null) as string)?.Equals(_PropertyInfo.GetValue(y, null) as string, StringComparison) ?? (_PropertyInfo.GetValue(y, null) as string) == null;
            }
            else
            {
                object xvalue = _PropertyInfo.GetValue(x, null);
                object yvalue = _PropertyInfo.GetValue(y, null);
                if (xvalue == null)
                    return yvalue == null;

                // Uses Equals on the boxed values, so value-type properties compare by value.
                return xvalue.Equals(yvalue);
            }
        }

        public int GetHashCode(T obj)
        {
            object propertyValue = _PropertyInfo.GetValue(obj, null);
            if (propertyValue == null)
                return 0;
            else if (UseStringComparison && _PropertyInfo.PropertyType == typeof(string))
                return GetStringComparer().GetHashCode((string)propertyValue);
            else
                return propertyValue.GetHashCode();
        }

        /// <summary>
        /// Maps each StringComparison to the StringComparer that hashes consistently with it, so
        /// strings that compare equal get the same code; Ordinal falls into the default branch.
        /// </summary>
        private StringComparer GetStringComparer()
        {
            switch (StringComparison)
            {
                case StringComparison.CurrentCulture: return StringComparer.CurrentCulture;
                case StringComparison.CurrentCultureIgnoreCase: return StringComparer.CurrentCultureIgnoreCase;
                case StringComparison.InvariantCulture: return StringComparer.InvariantCulture;
                case StringComparison.InvariantCultureIgnoreCase: return StringComparer.InvariantCultureIgnoreCase;
                case StringComparison.OrdinalIgnoreCase: return StringComparer.OrdinalIgnoreCase;
                default: return StringComparer.Ordinal;
            }
        }

        #endregion
    }
}
