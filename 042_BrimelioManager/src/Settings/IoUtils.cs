using System;
using Newtonsoft.Json;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Settings
{
    /// <summary>
    /// Conversions between bool and the int or string forms used in the registry and in text
    /// settings.
    /// </summary>
    public static class BooleanExtension
    {
        /// <summary>
        /// Returns 1 for true and 0 for false.
        /// </summary>
        /// <param name="boolVal"></param>
        /// <returns></returns>
        public static int AsInt(this bool boolVal)
        {
            return boolVal ? 1 : 0;
        }

        /// <summary>
        /// Interpret a string as a C# boolean value.
        /// - Boolean text - returns the parsed value
        /// - Integer text - returns true if the value is non-zero
        /// - "t", "yes" or "y" (any case) - returns true
        /// - Else - returns false
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsTrue(this string value)
        {
            try
            {
                // Null, empty and whitespace-only strings count as false.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return false;
                }

                value = value.Trim();

                bool boolResult;
                // bool.TryParse accepts "true" and "false" in any case, with surrounding
                // whitespace allowed.
                if (bool.TryParse(value, out boolResult))
                {
                    return boolResult;
                }

                int intResult;
                // Any nonzero integer counts as true. For example, "2" and "-1" are true and "0"
                // is false. Text beyond the Int32 range fails here and falls through to the word
                // checks.
                if (int.TryParse(value, out intResult))
                {
                    return intResult != 0;
                }

                if (value.Equals("t", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                if (value.Equals("yes", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                if (value.Equals("y", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            catch
            {
                // ignore
            }
            return false;
        }

        /// <summary>
        /// Check an object value (often from a database) and interpret it
        /// as a C# boolean value.
        /// - Boolean - returns the value
        /// - Int32 - returns true if the value is non-zero regardless of signedness
        /// - String - returns IsTrue() results
        /// - Else - uses System.Convert boolean conversion
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool AsBool(this object value)
        {
            // Null, and any value Convert cannot handle, come back as false and never throw.
            try
            {
                if (value != null)
                {
                    // if already a boolean
                    if (value is bool)
                    {
                        return (bool)value;
                    }
                    else if (value is Int32)
                    {
                        // Registry DWords come back as Int32, so this is the path the stored 0/1
                        // flags take.
                        return ((Int32)value) != 0;
                    }

                    // try to parse a boolean value from text
                    if (value is string)
                    {
                        // Covers REG_SZ flags such as "yes" or "1".
                        return IsTrue((string)value);
                    }

                    // else use convert method
                    return Convert.ToBoolean(value);
                }
            }
            catch
            {
                // ignore
            }
            return false;
        }
    }

    /// <summary>
    /// Attribute to flag properties as encrypted when serialized to JSON.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class JsonEncryptAttribute : Attribute
    {
        public JsonEncryptAttribute()
        {
        }
    }
}
