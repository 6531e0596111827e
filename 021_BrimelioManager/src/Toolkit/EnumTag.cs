/*
 * Reads the object attached to an enum member by EnumTagAttribute and maps a tag back to its
 * member by scanning every value and comparing tags with object.Equals. The Try variants wrap the
 * throwing ParseEnum methods and turn any exception into false.
 */
using System;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Retrieves the tag (object) paired with an enumeration value by the EnumTagAttribute,
    /// and parses tags back to enumeration values.
    /// </summary>
    public static class EnumTag
    {
        #region Extension Methods

        /// <summary>
        /// Looks the field up by its first declared name, so an undefined number or a flag
        /// combination finds no field and returns null, as does a member without the attribute. A
        /// null value throws NullReferenceException from GetType.
        /// </summary>
        public static object GetTag(this Enum value)
        {
            if (value.GetType().GetField(value.GetName()) is System.Reflection.FieldInfo fieldInfo
                && fieldInfo.GetCustomAttributes(typeof(EnumTagAttribute), false) is EnumTagAttribute[] array
                && array.Length > 0)
            {
                return array[0].Tag;
            }
            return null;
        }
        public static string GetTagString(this Enum value)
        {
            object temp = GetTag(value);
            return temp == null ? "" : temp.ToString();
        }
        
        #endregion

        #region Statics

        /// <summary>
        /// Gives one entry per name in Enum.GetNames order, so an alias repeats the tag of the
        /// first declared name; any failure, such as a non-enum type, gives an empty array.
        /// </summary>
        public static object[] GetTags(Type enumType)
        {
            try
            {
                string[] names = Enum.GetNames(enumType);
                object[] list = new object[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    list[i] = GetTag(Enum.Parse(enumType, names[i]) as Enum);
                }
                return list;
            }
            catch
            {
            }
            return new object[0];
        }
        public static object[] GetTags<T>() => GetTags(typeof(T));
        

        /// <summary>
        /// Parses the specified tag object to the matching enumeration
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object ParseEnum(Type enumType, object value)
        {
            if (null == enumType)
                throw new System.NullReferenceException("The specified enum Type is null.");
            // A null value returns null before any search, so a member whose tag is null or
            // missing is never matched.
            if (value == null)
                return null;
            foreach (Enum enumValue in Enum.GetValues(enumType))
            {
                // object.Equals needs the same type and value: a tag of 1 (int) does not match 1L.
                // The first member in value order with an equal tag is returned.
                if (object.Equals(GetTag(enumValue), value))
                {
                    return enumValue;
                }
            }
            throw new ArgumentException(string.Format("The specified object \"{0}\" is not a tag value of the specified enum ({1}).", value, enumType.Name));
        }
        public static T ParseEnum<T>(object value)
        {
            if (value == null)
                return default(T);
            foreach (Enum enumValue in Enum.GetValues(typeof(T)))
            {
                if (object.Equals(GetTag(enumValue), value))
                {
                    // Enum.ToObject turns the boxed enum into T; a T that is not an enum makes
                    // Enum.GetValues throw ArgumentException first.
                    return (T)Enum.ToObject(typeof(T), enumValue);
                }
            }
            throw new ArgumentException(string.Format("The specified object \"{0}\" is not a tag value of the specified enum ({1}).", value, typeof(T).Name));
        }

        /// <summary>
        /// Any exception gives false, while a null value gives true with a null result, because
        /// ParseEnum returns null for it.
        /// </summary>
        public static bool TryParseEnum(Type enumType, object value, out System.Enum result)
        {
            try
            {
                result = (System.Enum)ParseEnum(enumType, value);
                return true;
            }
            catch
            {
                result = null;
                return false;
            }
        }
        /// <summary>
        /// A null value gives true with default(T), which cannot be told apart from a member whose
        /// value is 0.
        /// </summary>
        public static bool TryParseEnum<T>(object value, out T result)
        {
            try
            {
                result = ParseEnum<T>(value);
                return true;
            }
            catch
            {
                result = default(T);
                return false;
            }
        }

        #endregion
    }
}
