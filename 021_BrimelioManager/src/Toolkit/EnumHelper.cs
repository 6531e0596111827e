/*
 * Extension and static helpers that map enum values to text and back, reading
 * EnumDisplayAttribute, EnumStringValueAttribute and DescriptionAttribute from each member's
 * public static field. The single-value lookups find the field through GetName, so a flag
 * combination or an undefined number finds no field and gives an empty result. The list helpers
 * build on Enum.GetValues or Enum.GetNames, which order entries by value. The parse helpers accept
 * an int, a member name or number, or a description or display name, but differ in the order of
 * their checks and in what they return on failure.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Enum and Attribute usability
    /// </summary>
    public static class EnumHelper
    {
        #region Display Name/Description

        /// <summary>
        /// Returns the first EnumDisplayAttribute's name, or the member name when there is none. A
        /// value that is not a single named member (a flag combination or an undefined number)
        /// finds no field and gives "". A value with several names takes the first one declared
        /// (ToString may give any of them).
        /// </summary>
        public static string GetDisplayName<TEnum>(this TEnum value)
        {
            // GetValue(null) returns each member boxed, and Equals matches it against value of the
            // same enum type. With TEnum = System.Enum the runtime type of the boxed value is
            // used, which is how GetDisplayNames calls this method.
            if (value.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).FirstOrDefault(f => f.GetValue(null).Equals(value)) is System.Reflection.FieldInfo fieldInfo
                && fieldInfo.GetCustomAttributes(typeof(EnumDisplayAttribute), false) is EnumDisplayAttribute[] array)
            {
                if (array.Length <= 0)
                    return fieldInfo.Name;
                return array[0].DisplayName;
            }
            return "";
        }
        /// <summary>
        /// The first declared name of a value (ToString may give any of its names), or ToString
        /// when no member has the value.
        /// </summary>
        public static string GetName<TEnum>(this TEnum value) where TEnum : System.Enum =>
            value.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).FirstOrDefault(f => f.GetValue(null).Equals(value))?.Name ?? value.ToString();
        /// <summary>
        /// Each value once (Enum.GetValues repeats a value for each of its names), and its first
        /// declared name.
        /// </summary>
        public static TEnum[] GetValues<TEnum>() where TEnum : System.Enum => System.Enum.GetValues(typeof(TEnum)).Cast<TEnum>().Distinct().ToArray();
        /// <summary>
        /// Names come in GetValues order, which is by value, not by declaration.
        /// </summary>
        public static string[] GetNames<TEnum>() where TEnum : System.Enum => GetValues<TEnum>().Select(v => v.GetName()).ToArray();
        /// <summary>
        /// Returns one entry per distinct value. A null type, or one that is not an enum, makes
        /// Enum.GetValues throw, and the catch turns that into an empty array.
        /// </summary>
        public static string[] GetDisplayNames(Type enumType)
        {
            try
            {
                var values = System.Enum.GetValues(enumType);
                return values
                    .Cast<System.Enum>()
                    .Distinct()
                    ?.Select(e => e.GetDisplayName())
                    ?.ToArray();
            }
            catch
            {               
            }
            return new string[0];
        }
        public static string[] GetDisplayNames<TEnum>() where TEnum : System.Enum => GetDisplayNames(typeof(TEnum));

        /// <summary>
        /// Checks the member's EnumDisplayAttribute first, returning its Description, or else its
        /// DisplayName, when IsEmpty does not report it empty. DescriptionAttribute is read only
        /// when there is no EnumDisplayAttribute at all, so an EnumDisplayAttribute with both
        /// fields empty yields "" without trying it. A non-enum value also yields "".
        /// </summary>
        public static string GetDescription<TEnum>(this TEnum value)
        {
            if (value is System.Enum)
            {
                System.Reflection.FieldInfo fieldInfo = null;
                Attribute[] attributes = null;
                // GetName gives the first declared name. For an undefined number or a flag
                // combination it falls back to ToString, such as "5" or "A, B", and GetField then
                // returns null.
                if (null != (fieldInfo = value.GetType().GetField((value as System.Enum).GetName())))
                {
                    if ((attributes = (EnumDisplayAttribute[])fieldInfo.GetCustomAttributes(typeof(EnumDisplayAttribute), false))
                        is EnumDisplayAttribute[] array
                        && array.Length > 0)
                    {
                        var temp = (array[0] as EnumDisplayAttribute);
                        if (!temp.Description.IsEmpty())
                            return temp.Description;
                        if (!temp.DisplayName.IsEmpty())
                            return temp.DisplayName;
                    }
                    else if ((attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false)) is DescriptionAttribute[] array_Description
                        && array_Description.Length > 0)
                    {
                        var temp = (array_Description[0] as DescriptionAttribute);
                        if (!temp.Description.IsEmpty())
                            return temp.Description;
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Unlike GetDisplayNames, this gives one entry per name. A value with two names appears
        /// twice, each time with the description of its first declared name, so the two methods'
        /// arrays can differ in length.
        /// </summary>
        public static string[] GetDescriptions(Type enumType)
        {
            try
            {
                string[] names = Enum.GetNames(enumType);
                string[] list = new string[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    list[i] = GetDescription(Enum.Parse(enumType, names[i]) as System.Enum);
                }
                return list;
            }
            catch
            {
            }
            return new string[0];
        }
        public static string[] GetDescriptions<TEnum>() where TEnum : System.Enum => GetDescriptions(typeof(TEnum));

        #endregion

        #region String Values

        /// <summary>
        /// Returns the first EnumStringValueAttribute's value, or ToString when the member has
        /// none. It returns "" when value is not a single named member, so a combination A | B
        /// gives "" rather than "A, B".
        /// </summary>
        public static string GetStringValue<TEnum>(this TEnum value) where TEnum : System.Enum
        {
            if (value.GetType().GetField(value.GetName()) is System.Reflection.FieldInfo fieldInfo
                && fieldInfo.GetCustomAttributes(typeof(EnumStringValueAttribute), false) is EnumStringValueAttribute[] array)
            {
                if (array.Length < 1)
                    return value.ToString();
                return array[0].Value;
            }
            return "";
        }
        /// <summary>
        /// Keeps the repeated values from Enum.GetValues, so there is one entry per name, in value
        /// order; GetStringValue resolves each value through its first name.
        /// </summary>
        public static string[] GetStringValues(Type enumType)
        {
            try
            {
                var values = System.Enum.GetValues(enumType);
                return values
                    .Cast<System.Enum>()
                    ?.Select(e => e.GetStringValue())
                    ?.ToArray();
            }
            catch
            {
            }
            return new string[0];
        }
        public static string[] GetStringValues<TEnum>() where TEnum : System.Enum => GetStringValues(typeof(TEnum));

        #endregion

        #region Bindings

        /// <summary>
        /// Pairs each distinct value with its display name. An invalid type leaves the list empty,
        /// and an exception part way through returns the items added so far.
        /// </summary>
        public static BindingList<EnumComboBoxItem> GetBindingList(Type enumType)
        {
            BindingList<EnumComboBoxItem> bindingList = new BindingList<EnumComboBoxItem>();
            try
            {
                // A value with several names is listed once.
                foreach(object value in System.Enum.GetValues(enumType).Cast<object>().Distinct())
                {
                    bindingList.Add(new EnumComboBoxItem(value, GetDisplayName<System.Enum>(value as System.Enum)));
                }
            }
            catch
            { }
            return bindingList;
        }
        public static BindingList<EnumComboBoxItem> GetBindingList<TEnum>() where TEnum : System.Enum => GetBindingList(typeof(TEnum));

        #endregion

        #region Parse

        /// <summary>
        /// Tries in order: an int as a number, then a value that already is a TEnum, then a
        /// trimmed, non-blank string as a name or number and finally as a description or display
        /// name. Any other input, or a string that matches nothing, returns default, which cannot
        /// be told apart from a member whose value is 0.
        /// </summary>
        public static TEnum Parse<TEnum>(object value, bool ignoreCase = false) where TEnum : struct
        {
            TEnum result = default;
            if (value != null)
            {
                // Enum.TryParse accepts any number, defined or not, so 99 becomes (TEnum)99. An
                // int that fails to parse matches none of the later checks and ends at default.
                if (value is int intValue
                    && System.Enum.TryParse<TEnum>(Convert.ToString(intValue), ignoreCase, out result))
                {
                    return result;
                }
                else if (value is TEnum enumValue)
                {
                    return enumValue;
                }
                else if (value is string strEnumValue
                    && strEnumValue?.Trim() is string strTrim
                    && !string.IsNullOrWhiteSpace(strTrim))
                {
                    if (System.Enum.TryParse<TEnum>(strTrim, ignoreCase, out result))
                    {
                        return result;
                    }
                    // The first value in value order whose description or display name matches
                    // wins; ignoreCase switches these comparisons to OrdinalIgnoreCase.
                    foreach (TEnum enumType in System.Enum.GetValues(typeof(TEnum)))
                    {
                        if (GetDescription(enumType).Equals(strTrim, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)
                            || GetDisplayName(enumType).Equals(strTrim, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                        {
                            return enumType;
                        }
                    }
                }
            }
            return default;
        }
        /// <summary>
        /// Unlike the generic version, this matches descriptions and display names before member
        /// names. If member A has display name "B" and a member B exists, "B" gives A here but B
        /// from TryParse&lt;TEnum&gt;. An int is parsed even when no member has it. A failing
        /// Parse, a null type or value, a blank string or any other input type returns false with a
        /// null result.
        /// </summary>
        public static bool TryParse(Type enumType, object value, out System.Enum result, bool ignoreCase = false)
        {
            try
            {
                if (enumType != null
                    && value != null)
                {
                    if (value is int intValue)
                    {
                        result = System.Enum.Parse(enumType, intValue.ToString(), ignoreCase) as System.Enum;
                        return true;
                    }
                    else if (value is string strValue
                        && strValue?.Trim() is string strTrim
                        && !string.IsNullOrWhiteSpace(strTrim))
                    {
                        
                        foreach(System.Enum enumValue in System.Enum.GetValues(enumType))
                        {
                            if (GetDescription(enumValue).Equals(strTrim, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)
                                || GetDisplayName(enumValue).Equals(strTrim, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                            {
                                result = enumValue;
                                return true;
                            }
                        }
                        result = System.Enum.Parse(enumType, strTrim, ignoreCase) as System.Enum;
                        return true;
                    }
                }
            }
            catch
            { }
            result = null;
            return false;
        }
        /// <summary>
        /// Same checks as Parse&lt;TEnum&gt;, except that a TEnum value passed in is not accepted
        /// and gives false; on failure result is default.
        /// </summary>
        public static bool TryParse<TEnum>(object value, out TEnum result, bool ignoreCase = false) where TEnum : struct
        {
            try
            {
                if(value != null)
                {
                    if(value is int intValue
                        && System.Enum.TryParse<TEnum>(Convert.ToString(intValue), ignoreCase, out result))
                    {
                        return true;
                    }
                    else if (value is string strValue
                        && strValue?.Trim() is string strTrim
                        && !string.IsNullOrWhiteSpace(strTrim))
                    {
                        if(System.Enum.TryParse<TEnum>(strTrim, ignoreCase, out result))
                        {
                            return true;
                        }
                        foreach (TEnum enumType in System.Enum.GetValues(typeof(TEnum)))
                        {
                            if (GetDescription(enumType).Equals(strTrim, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)
                                || GetDisplayName(enumType).Equals(strTrim, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                            {
                                result = enumType;
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            { }
            result = default;
            return false;
        }
        /// <summary>
        /// Transforms the provided <paramref name="enum"/> to an int string.
        /// </summary>
        /// <param name="enum"></param>
        /// <returns>If successful this returns a string representation of an int.</returns>
        public static string AsIntString<TEnum>(this TEnum @enum) where TEnum : System.Enum => ((int)(object)@enum).ToString();

        #endregion
    }
}
