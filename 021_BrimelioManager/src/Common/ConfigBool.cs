using System;
using System.Data.SqlClient;
using System.Globalization;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// Takes a boolean value and convert it to numerical or strings representation
    /// </summary>
    public static class ConfigBool
    {
        /// <summary>
        /// The textual representation of a 'true' value.
        /// </summary>
        public const string NxcTrueString = "Y";
        /// <summary>
        /// The textual representation of a 'false' value.
        /// </summary>
        public const string NxcFalseString = "N";

        /// <summary>
        /// A numerical string representation of a 'true' value.
        /// </summary>
        public const string NumTrueString = "1";

        /// <summary>
        /// A numerical string representation of a 'false' value.
        /// </summary>
        public const string NumFalseString = "0";

        /// <summary>
        /// Return the NXC's way of representing a boolean value, "Y" if true, otherwise "N"
        /// </summary>
        /// <param name="value">Boolean value we wish to convert</param>
        /// <returns>NXC string representation of the boolean value</returns>
        public static string ToNxcString(this bool value)
        {
            return (value == true) ? NxcTrueString : NxcFalseString;
        }

        /// <summary>
        /// Return the integer representation of <paramref name="value"/>, which is 1 for true, and 0 for false.
        /// </summary>
        /// <param name="value">Boolean value we wish to convert</param>
        /// <returns>Integer representation of the boolean value</returns>
        public static int ToInt32(this bool value)
        {
            return (value == true) ? 1 : 0;
        }

        /// <summary>
        /// Convert Boolean value to a Numberical string representation.
        /// </summary>
        /// <param name="value">Boolean value we wish to convert</param>
        /// <returns>Numerical string representation of the boolean value</returns>
        public static string ToIntString(this bool value)
        {
            return (value == true) ? NumTrueString : NumFalseString;
        }

        /// <summary>
        /// Return the lowercase representation a boolean value as a string.
        /// </summary>
        /// <param name="value">Boolean value we wish to convert</param>
        /// <returns>Lowercase string representation of the boolean</returns>
        public static string ToLowerString(this bool value)
        {
            // bool.ToString gives "True" or "False", so this yields "true" or "false", the form
            // GetQueryString sends.
            return value.ToString().ToLower();
        }

        /// <summary>
        /// MSSQL may store 'true' as 1.  So a TRUE_INT macro is convenient.
        /// </summary>
        public static bool ToBoolean(this int value)
        {
            // Any non-zero value is true, for example -1 and 2 both give true.
            return Convert.ToBoolean(value);
        }

        /// <summary>
        /// Parse the boolean representation "Y" as a boolean value. Return false if the Y parsing fails.
        /// </summary>
        /// <remarks>Expresssion has to be typed as string, or there will be a conflict with the string.ToBoolean() method.</remarks>
        /// <param name="value">The string object having boolean String value, i.e, "Y" or "TRUE".</param>
        /// <returns>Boolean value of the string.</returns>
        public static bool ToBoolean(this string value)
        {
            // The order of attempts sets the meaning. First "true"/"false" in any case. Then "Y"
            // in any case. Then any number in invariant culture, where non-zero is true. So "TRUE"
            // and "y" give true, "0.0" gives false, and "N", "no" or empty text give false.
            if (!value.IsEmpty())
            {
                double doubleVal;
                bool boolVal;

                if (Boolean.TryParse(value, out boolVal))
                {
                    return boolVal;
                }
                else if (value.EqualsIgnoreCase("Y"))
                {
                    return true;
                }
                else if (Double.TryParse(value, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out doubleVal))
                {
                    return Convert.ToBoolean(doubleVal);
                }
            }
            return false;
        }

        /// <summary>
        /// An extension, which returns TRUE if the current variable value, which is some kind of boolean expression, is int the
        /// literal true. If the current variable value is null or cannot be converted to boolean, the result will be false.
        /// </summary>
        public static bool IsTrue(this object Expression)
        {
            // A null expression is false rather than an error.
            if (Expression == null)
                return false;

            if (Expression is bool)
            {
                return (bool)Expression;
            }
            else if (Expression is string)
            {
                double doubleVal = 0;
                bool boolVal;

                if (Boolean.TryParse(Expression as string, out boolVal))
                {
                    return boolVal;
                }
                else if ((Expression as string).EqualsIgnoreCase("Y"))
                {
                    return true;
                }
                else if (Double.TryParse(Expression as string, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out doubleVal))
                {
                    return Convert.ToBoolean(doubleVal);
                }
            }
            else
            {
                // Convert.ToBoolean handles IConvertible values such as int or decimal, where
                // non-zero is true. It throws for types without a boolean conversion, and the
                // catch turns those into false.
                try
                {
                    return Convert.ToBoolean(Expression);
                }
                catch { }
            }
            
            return false;
        }
    }

    /// <summary>
    /// Convenient class that allows NXC specific boolean handling
    /// </summary>
    [Serializable]
    public struct NxcBoolean : IComparable, IComparable<bool>, IComparable<NxcBoolean>, IEquatable<bool>, IEquatable<NxcBoolean>
    {
        #region CONSTANT STRINGS

        /// <summary>
        /// The textual representation of a 'true' value.
        /// </summary>
        public const string NxcTrueString = "Y";
        /// <summary>
        /// The textual representation of a 'false' value.
        /// </summary>
        public const string NxcFalseString = "N";

        /// <summary>
        /// A numerical string representation of a 'true' value.
        /// </summary>
        public const string NumTrueString = "1";

        /// <summary>
        /// A numerical string representation of a 'false' value.
        /// </summary>
        public const string NumFalseString = "0";

        #endregion

        /// <summary>
        /// The boolean value of the current instance
        /// </summary>
        public bool Value { get; set; }

        /// <summary>
        /// Returns a <see cref="Int32"/> value, {1|0}, representation of the current boolean value
        /// </summary>
        public int IntValue
        {
            get
            {
                // Convert.ToInt32(bool) yields only 1 or 0.
                return Convert.ToInt32(this.Value);
            }
            set
            {
                // Any non-zero value sets true, and reading back gives 1. For example, setting 5
                // and then reading IntValue returns 1.
                this.Value = Convert.ToBoolean(value);
            }
        }

        /// <summary>
        /// Returns a string representation of the boolean value,  "Y" or "N", with "Y" representing
        /// true value and "N" representing a false value.
        /// </summary>
        public string StringValue
        {
            get
            {
                // Always "Y" or "N", although the setter accepts more forms. A round trip
                // therefore normalises the text, for example "true" comes back as "Y".
                return (this.Value == true) ? NxcBoolean.NxcTrueString : NxcBoolean.NxcFalseString;
            }
            set
            {
                // Same precedence as ConfigBool.ToBoolean: "true"/"false", then "Y", then a
                // non-zero number. Empty or unrecognised text sets false rather than keeping the
                // previous value.
                if (!value.IsEmpty())
                {
                    double doubleVal;
                    bool boolVal;

                    if (Boolean.TryParse(value, out boolVal))
                    {
                        this.Value = boolVal;
                    }
                    else if (value.EqualsIgnoreCase("Y"))
                    {
                        this.Value = true;
                    }
                    else if (Double.TryParse(value, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out doubleVal))
                    {
                        this.Value = Convert.ToBoolean(doubleVal);
                    }
                    else
                    {
                        this.Value = false;
                    }
                }
                else
                {
                    this.Value = false;
                }
            }
        }

        #region Overrides

        /// <summary>
        /// Return the comparision of this boolean value (<see cref="NxcBoolean.Value"/>) and <paramref name="value"/>  
        /// </summary>
        /// <param name="value">The boolean value being compared to this boolean value.</param>
        public int CompareTo(bool value)
        {
            // false sorts before true: comparing false with true gives -1, and true with false
            // gives 1.
            if (this.Value.Equals(value))
                return 0;
            else
                return (this.Value == false) ? -1 : 1;
        }

        
        /// <summary>
        /// Compares this boolean value to the boolean value <paramref name="value"/>. Returns 0 is value 
        /// if equal. Returns -1 if this.Value is false, and 'value' is true. Otherwise returns 1
        /// </summary>
        /// <param name="value">The boolean value being compared to this boolean value.</param>
        public int CompareTo(NxcBoolean value)
        {
            return CompareTo(value.Value);
        }

        /// <summary>
        /// Compares this boolean value to the object <paramref name="obj"/>. If the object is of type Boolean or NxcBoolean,
        /// this instance of NxcBoolean is compared to obj, and Returns 0 is value 
        /// if equal. Returns -1 if this.Value is false, and 'value' is true. Otherwise returns 1
        /// </summary>
        /// <param name="obj"></param>
        public int CompareTo(object obj)
        {
            // null is neither a bool nor an NxcBoolean, so null also throws here instead of
            // sorting first.
            if ((!(obj is Boolean) && !(obj is NxcBoolean)))
                throw new ArgumentException("Object is not of type System.Boolean or NxcBoolean", "obj");
            
            // Equals(object) already handles both accepted types, so only the unequal case is
            // left. That case is decided by this.Value alone.
            if (Equals(obj))
                return 0;
            
            return (this.Value == false) ? -1 : 1;
        }

        /// <summary>
        /// Determines if the boolean value <paramref name="boolVal"/> is equivalent to this boolean value.
        /// </summary>
        /// <param name="boolVal">The boolean value to compare with this NcxBoolean instance.</param>
        public bool Equals(bool boolVal)
        {
            return this.Value.Equals(boolVal);
        }

        /// <summary>
        /// Determines if the NxcBoolean object <paramref name="other"/> is equivalent to this NxcBoolean instance.
        /// </summary>
        /// <param name="other">The NXCBoolean object to compare to the current NxcBoolean instance</param>
        public bool Equals(NxcBoolean other)
        {
            if (ReferenceEquals(this, other))
                return true;

            return this.Value.Equals(other.Value);
        }

        /// <summary>
        /// Determines if a boolean object or NxcBoolean object is equivalent to this NxcBoolean instance.
        /// </summary>
        /// <param name="obj">Either a boolean or an NxcBoolean object representing 'true' or 'false'</param>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            
            // bool.Equals(object) is true only for a boxed bool of the same value.
            if (obj is bool)
                return this.Value.Equals(obj);
            
            if (obj is NxcBoolean)
                return Equals((NxcBoolean)obj);
            
            return false;
        }

        public override int GetHashCode() 
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return this.StringValue;
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Create an NxcBoolean instance from a boolean value
        /// </summary>
        /// <param name="value">A boolean value, 'true' or 'false'.</param>
        public static NxcBoolean Parse(bool value)
        {
            // Factory methods never throw. Parse(int) treats any non-zero value as true, and
            // Parse(string) treats unrecognised text as false.
            return new NxcBoolean { Value = value };
        }

        /// <summary>
        /// Create an NxcBoolean instance from an integer value of {1|0}. Any value that is not 0 will result in NxcBoolean of 'true'
        /// </summary>
        /// <param name="value">An integer value, i.e, 1 or 0. (any value can be used, but only 1 and 0 will result in predictables results</param>
        public static NxcBoolean Parse(int value)
        {
            return new NxcBoolean { IntValue = value };
        }

        /// <summary>
        /// Create an NxcBoolean instance from a textual boolean representation ("Y"|"N") or from a true/false textual representation
        /// </summary>
        /// <param name="value">The string object having boolean String value, i.e, "Y" or "TRUE".</param>
        public static NxcBoolean Parse(string value)
        {
            return new NxcBoolean { StringValue = value };
        }
        #endregion

        #region Operators

        public static bool operator ==(NxcBoolean a, NxcBoolean b)
        {
            if (ReferenceEquals(a, b))
                return true;

            if (((object)a == null) || ((object)b == null))
                return false;

            return a.Equals(b);
        }

        public static bool operator !=(NxcBoolean a, NxcBoolean b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Implicit conversions to and from bool, int and string let an NxcBoolean be assigned from
        /// true, 1 or "Y" and used wherever any of these is expected. Text goes through the lenient
        /// StringValue parse.
        /// </summary>
        public static implicit operator NxcBoolean(bool value)
        {
            return new NxcBoolean { Value = value };
        }

        public static implicit operator bool(NxcBoolean nxcBool)
        {
            return nxcBool != null ? nxcBool.Value : false;
        }

        public static implicit operator NxcBoolean(int value)
        {
            return new NxcBoolean { IntValue = value };
        }

        public static implicit operator int(NxcBoolean nxcBool)
        {
            return nxcBool != null ? nxcBool.IntValue : 0;
        }

        public static implicit operator NxcBoolean(string value)
        {
            return new NxcBoolean { StringValue = value };
        }

        /// <summary>
        /// Converting to string yields "Y" or "N", not "True" or "False".
        /// </summary>
        public static implicit operator string(NxcBoolean nxcBool)
        {
            return nxcBool != null ? nxcBool.StringValue : NxcFalseString;
        }

        #endregion
    }
}
