using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace Brimelio.Manager.Toolkit.CustomAttributes
{
    /// <summary>
    ///  Abstract generic base class for rich enumerations of type TDerived, whose values must be unique
    /// </summary>
    /// <typeparam name="TValue">Primitive type of the underlying value</typeparam>
    /// <typeparam name="TDerived">Type of derived rich enumeration class</typeparam>
    [DebuggerDisplay("{Value} ({Name})")]
    public abstract partial class RichEnum<TValue, TDerived> 
        : IEquatable<TDerived>, IComparable<TDerived>, IComparable, IComparer<TDerived>
        where TDerived : RichEnum<TValue, TDerived>
        where TValue : IEquatable<TValue>, IComparable<TValue>
    {
        /// <summary>
        ///  Rich enumeration "value" field
        /// </summary>
        public readonly TValue Value;

		/// <summary>
		/// Filled in by the static constructor from the field name. An instance not held in a
		/// public static field of TDerived keeps a null Name, and ToString returns null.
		/// </summary>
		string name;
		DescriptionAttribute descriptAttribute;


        /// <summary>
        /// Each closed RichEnum&lt;TValue, TDerived&gt; type has its own registry, keyed and sorted
        /// by value. Values therefore lists instances in ascending value order, not declaration
        /// order.
        /// </summary>
        static readonly SortedList<TValue, TDerived> g_values = 
            new SortedList<TValue, TDerived>();

        /// <summary>
        ///  Constructor for implementing classes of TDerived
        /// </summary>
        /// <param name="value">The desired value of the enumeration</param>
        /// <exception cref="ArgumentException">Thrown on attempting to add duplicate value</exception>
        protected RichEnum(TValue value)
        {
            Value = value;
            // SortedList.Add throws ArgumentException for a value already registered, so each
            // value can be constructed only once per TDerived.
            g_values.Add(value, (TDerived)this);
        }

		/// <summary>
		/// The identifying name of the enumerated instance
		/// </summary>
		public string Name { get { return this.name; } }

		/// <summary>
		/// The result of the System.ComponentModel.DescriptionAttribute if one is provided, otherwise the same value as Name
		/// </summary>
		public string Description
		{
			get
			{
				// Falls back to Name when the field has no DescriptionAttribute.
				return descriptAttribute != null ? descriptAttribute.Description : name;
			}
		}

		/// <summary>
		///  Static constructor that assigns names and descriptions to the declared enumeration members
		/// </summary>
		static RichEnum()
		{
			// Use reflection to assign names and descriptions to the declared members
			foreach (var f in typeof(TDerived).GetFields(System.Reflection.BindingFlags.Static |
				System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetField)
				.Where(t => t.FieldType == typeof(TDerived)))
			{
				var x = f.GetValue(null);
				TDerived richEnum = (TDerived)f.GetValue(null);
				// A field that is still null when this runs is skipped, and its instance keeps a
				// null Name and Description.
				if (richEnum != null)
				{
					richEnum.name = f.Name;
					// Only the first DescriptionAttribute on the field is used.
					richEnum.descriptAttribute = f.GetCustomAttributes(true).OfType<DescriptionAttribute>().FirstOrDefault();
				}
			}
		}

        /// <summary>
        /// Converts a primitive value to its rich enumeration value
        /// </summary>
        /// <param name="value">Primitive value type</param>
        /// <returns>Rich enumeration type of TDerived</returns>
        /// <exception cref="KeyNotFoundException">Thrown if there is no matching key</exception>
        public static TDerived Convert(TValue value)
        {
            // Throws KeyNotFoundException for an unregistered value. TryConvert gives false with a
            // null result instead.
            return g_values[value];
        }

        public static bool TryConvert(TValue value, out TDerived result)
        {
            return g_values.TryGetValue(value, out result);
        }

        /// <summary>
        ///  Casts a rich enumeration value to its primitive value
        /// </summary>
        /// <param name="value">An valid rich enumeration value; may not be <c>null</c></param>
        /// <returns><paramref name="value"/>.<see cref="Value"/></returns>
        public static implicit operator TValue(RichEnum<TValue, TDerived> value)
        {
            // A null instance throws NullReferenceException here.
            return value.Value;
        }

        /// <summary>
        /// Casts a primitive value to an instance of its rich enumeration type
        /// </summary>
        /// <param name="value">An primitive enumeration value</param>
        /// <returns>The static instance of the rich enumeration type matching <paramref name="value"/></returns>
        public static implicit operator RichEnum<TValue, TDerived>(TValue value)
        {
            // This implicit conversion throws KeyNotFoundException when no instance has the value.
            return g_values[value];
        }

        /// <summary>
        /// Casts a rich enumeration value to its derived enumeration type
        /// </summary>
        /// <param name="value">A rich enumeration value</param>
        public static implicit operator TDerived(RichEnum<TValue, TDerived> value)
        {
			return (TDerived)(object)value;
        }

        /// <summary>
        /// String representation of the rich enumeration instance
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        #region IEquatable<RichEnumeration>

        bool IEquatable<TDerived>.Equals(TDerived other)
        {
            // Equality rests on Value alone. Since values are unique per type, this agrees with
            // identity for registered instances.
            return Value.Equals(other.Value);
        }

        #endregion

        #region object Implementation

        /// <summary>
        ///  Equality on rich enumeration values delegated to Value.Equals
        /// </summary>
        /// <param name="obj">any object of type ValueType or RichEnumeration</param>
        /// <returns>true if <paramref name="obj"/>.<see cref="Value"/> equals this.Value</returns>
        public override bool Equals(object obj)
        {
            // An instance also equals a raw TValue with the same value, e.g. an instance with
            // Value 5 equals the boxed int 5. GetHashCode matches this by hashing Value.
            if (obj is RichEnum<TValue, TDerived>)
                return ((IEquatable<TDerived>)this).Equals(obj as TDerived);
            else if(obj is TValue)
                return Value.Equals((TValue)obj);
            else
                return false;
        }

        /// <summary>
        /// Hash code on rich enumeration delegated to Value.GetHashCode()
        /// </summary>
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        #endregion


        #region IComparable<TDerived>

        int IComparable<TDerived>.CompareTo(TDerived other)
        {
            return Value.CompareTo(other.Value);
        }

        int IComparable.CompareTo(object obj)
        {
            return Value.CompareTo(((TDerived)obj).Value);
        }
        #endregion

        #region IComparer<TDerived>

        int IComparer<TDerived>.Compare(TDerived x, TDerived y)
        {
            // A null argument sorts before any instance.
            if (x != null && y != null)
                return x.Value.CompareTo(y.Value);
            else if (x != null) return 1;
            else return -1;
        }

        #endregion


        /// <summary>
		/// All the values of enumerated class.
		/// </summary>
        public static IEnumerable<TDerived> Values
        {
            get
            {
                // Returns a view of the registry in ascending value order.
                return g_values.Values;
            }
        }


        /// <summary>
        /// Parse an enumerated class name string to it's enumeration instance.
        /// </summary>
        /// <param name="name">The name of the enumerated class</param>
        public static TDerived Parse(string name)
        {
            foreach (var t in Values)
            {
                // Linear scan that compares names ignoring case under the current culture. Returns
                // null when no name matches.
                if (String.Compare(t.Name, name, true) == 0)
                    return t;
            }
            return null;
        }
    }
}
