using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Brimelio.Manager.Toolkit.CustomAttributes
{
    /// <summary>
    /// The reflection-based helpers read public properties of the runtime type. A name that matches
    /// no property throws rather than returning null.
    /// </summary>
    public static class PropertyDescriptorExtensions
    {
        /// <summary>
        /// Retrieves a PropertyDescriptor from an object based on provided name
        /// </summary>
        /// <param name="obj">the object from which to retrieved PropertyDescriptor</param>
        /// <param name="propertyName">the property name of the desired PropertyDescriptor</param>
        public static PropertyDescriptor GetProperty(this object obj, string propertyName)
        {
            // The PropertyDescriptorCollection indexer matches names case-sensitively and returns
            // null when there is no match.
            return TypeDescriptor.GetProperties(obj)[propertyName];
        }

        /// <summary>
        /// Retrieves the value of an object's property, where the system type of that value is unknown
        /// </summary>
        /// <param name="obj">the object to reflect upon</param>
        /// <param name="propertyName">the name of the property to retrieve</param>
        /// <returns>the value of the specified property</returns>
        public static object GetPropertyValue(this object obj, string propertyName)
        {
            // Plain reflection on the runtime type, so descriptors added through TypeDescriptor
            // are not seen here.
            return obj.GetType().GetProperty(propertyName).GetValue(obj, null);
        }

        /// <summary>
        /// Retrieves the value of an object's property, where the system type of that property is known
        /// </summary>
        /// <typeparam name="T">the system type of the property being interrogated</typeparam>
        /// <param name="obj">the object to reflect upon</param>
        /// <param name="propertyName">the name of the property to retrieve</param>
        /// <returns>the value of the specified property of the specified type, if possible; a default for the specified type</returns>
        public static T GetPropertyValue<T>(this object obj, string propertyName)
        {
            // The cast unboxes or casts, with no conversion, so reading an int property as long
            // throws InvalidCastException.
            return (T)obj.GetType().GetProperty(propertyName).GetValue(obj, null);
        }

        /// <summary>
        /// Retrieves the DefaultValueAttribute value of an object's property, where the system type of the property is not known
        /// </summary>
        /// <typeparam name="T">the system type of the value being interrogated</typeparam>
        /// <param name="obj">the object to reflect upon</param>
        /// <param name="propertyName">the name of the property to retrieve</param>
        /// <returns>the default value of the specified property</returns>
        public static T GetDefaultValue<T>(this object obj, string propertyName)
        {
            // Only attributes declared directly on the property are read. Without one, default(T)
            // is returned. The cast needs the exact stored type, so DefaultValue(1) read as double
            // throws.
            DefaultValueAttribute value = obj.GetType().GetProperty(propertyName).GetCustomAttributes(typeof(DefaultValueAttribute), false).FirstOrDefault()
                as DefaultValueAttribute;
            if (value != null) return (T)value.Value;
            return default(T);
        }

        /// <summary>
        /// Retrieves the DefaultValueAttribute value of an object's property, where the system type of the property is not known
        /// </summary>
        /// <param name="obj">the object to reflect upon</param>
        /// <param name="propertyName">the name of the property to retrieve</param>
        /// <returns>the default value of the specified property</returns>
        public static object GetDefaultValue(this object obj, string propertyName)
        {
            DefaultValueAttribute value = obj.GetType().GetProperty(propertyName).GetCustomAttributes(typeof(DefaultValueAttribute), false).FirstOrDefault()
                as DefaultValueAttribute;
            if (value != null) return value.Value;
            return null;
        }

        /// <summary>
        /// Retrieves the DefaultValueAttribute value of a PropertyDescriptor, where the system type of the property is not known
        /// </summary>
        /// <typeparam name="T">the system type of the value being interrogated</typeparam>
        /// <param name="propDescript">the PropertyDescriptor to reflect upon</param>
        /// <returns>the default value of the PropertyDescriptor</returns>
        public static T GetDefaultValue<T>(this PropertyDescriptor propDescript)
        {
            // Reads the descriptor's attribute collection rather than reflecting on the declaring
            // type.
            DefaultValueAttribute value = propDescript.Attributes[typeof(DefaultValueAttribute)] as DefaultValueAttribute;
            if (value != null) return (T)value.Value;
            return default(T);
        }

        /// <summary>
        /// Retrieves the DefaultValueAttribute value of a PropertyDescriptor, where the system type of the property is not known
        /// </summary>
        /// <param name="propDescript">the PropertyDescriptor to reflect upon</param>
        /// <returns>the default value of the PropertyDescriptor</returns>
        public static object GetDefaultValue(this PropertyDescriptor propDescript)
        {
            DefaultValueAttribute value = propDescript.Attributes[typeof(DefaultValueAttribute)] as DefaultValueAttribute;
            if (value != null) return value.Value;
            return null;
        }

        /// <summary>
        /// Detemines whether a property matches its Default Value
        /// </summary>
        /// <param name="obj">the object that contains the property to be inspected</param>
        /// <param name="propertyName">the name of the property to reflect and inspect</param>
        /// <param name="ignoreCase">whether string values are compared case-insensitively</param>
        /// <returns>True, if the current value of the property matches the Default Value; False, if not</returns>
        public static bool IsDefaultValue(this object obj, string propertyName, bool ignoreCase = true)
        {
            // A property without a DefaultValueAttribute never counts as default, whatever its
            // value.
            PropertyInfo prop = obj.GetType().GetProperty(propertyName);
            DefaultValueAttribute value = prop.GetCustomAttributes(typeof(DefaultValueAttribute), false).FirstOrDefault() 
                as DefaultValueAttribute;
            if (value != null)
            {
                object defaultValue = value.Value;
                object propValue = prop.GetValue(obj, null);
                // A null default matches only a null value. Strings compare ordinally, so "abc"
                // equals "ABC" only when ignoreCase is true.
                if (defaultValue == null)
                    return propValue == null;
                else if (prop.PropertyType.Equals(typeof(string)))
                    return (defaultValue as string).Equals(propValue as string, ignoreCase
                        ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
                else
                    return defaultValue.Equals(propValue);
            }
            return false;
        }

        /// <summary>
        /// Retrieves the specified Attribute from a PropertyDescriptor
        /// </summary>
        /// <typeparam name="T">the type of Attribute sought</typeparam>
        /// <param name="propDescript">the PropertyDescriptor from which the Attribute is sought</param>
        /// <returns>the Attribute sought if available; null, otherwise</returns>
        public static T GetAttribute<T>(this PropertyDescriptor propDescript) where T : Attribute
        {
            // The indexer result is cast straight to T, so the result is whatever the collection
            // returns for that type.
            return (T)propDescript.Attributes[typeof(T)];
        }
        
        /// <summary>
        /// Sets the ReadOnlyAttribute.isReadOnly field on a specific property of the specifed object
        /// </summary>
        /// <param name="obj">the ojbect whose property ReadOnly state is being altered</param>
        /// <param name="propertyName">the name of the property to be altered</param>
        /// <param name="readOnly">true, if the properly is to be set to read-only; false, otherwise</param>
        /// <remarks>PRECONDITION: The particular property must have a ReadOnlyAttribute value declared in order for
        /// this routine to have any effect.</remarks>
        public static void SetPropertyReadOnly(this object obj, string propertyName, bool readOnly)
        {
            // The change is written into the attribute object itself. Every descriptor that hands
            // out this same instance sees it, not only obj's.
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(obj)[propertyName];
            if (descriptor != null)
            {
                ReadOnlyAttribute attribute = descriptor.GetAttribute<ReadOnlyAttribute>();
                if (attribute != null && !ReferenceEquals(attribute, ReadOnlyAttribute.Default))
                {
                    // Relies on the private field name "isReadOnly" inside the framework's
                    // ReadOnlyAttribute.
                    FieldInfo fieldInfo = attribute.GetType().GetField("isReadOnly", BindingFlags.Instance | BindingFlags.NonPublic);
                    fieldInfo.SetValue(attribute, readOnly);
                }
            }
        }

        /// <summary>
        /// Sets the BrowsableAttribute.browsable field on a specific property of the specifed object
        /// </summary>
        /// <param name="obj">the ojbect whose property Browsable state is being altered</param>
        /// <param name="propertyName">the name of the property to be altered</param>
        /// <param name="browsable">true, if the properly is to be set to browsable; false, otherwise</param>
        /// <remarks>PRECONDITION: The particular property must have a BrowsableAttribute value declared in order for
        /// this routine to have any effect.</remarks>
        public static void SetPropertyBrowsable(this object obj, string propertyName, bool browsable)
        {
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(obj)[propertyName];
            if (descriptor != null)
            {
                BrowsableAttribute attribute = descriptor.GetAttribute<BrowsableAttribute>();
                if (attribute != null && !ReferenceEquals(attribute, BrowsableAttribute.Default))
                {
                    // Relies on the private field name "browsable" inside the framework's
                    // BrowsableAttribute.
                    FieldInfo fieldInfo = attribute.GetType().GetField("browsable", BindingFlags.Instance | BindingFlags.NonPublic);
                    fieldInfo.SetValue(attribute, browsable);
                }
            }
        }

        /// <summary>
        /// Resets selected properties within the object to its respective default value
        /// </summary>
        /// <param name="obj">the object having properties reset to their default values</param>
        /// <param name="propertyNames">an enumeration of the names of those properties to be reset</param>
        /// <remarks>Note, property names are case-insensitive. Any property not in the list of names
        /// will not be reset, nor will any property names left out by error.</remarks>
        public static void ResetPropertyValue(this object obj, params string[] propertyNames)
        {
            // A null or empty name list leaves every property unchanged.
            if (propertyNames != null && propertyNames.Length > 0)
            {
                // Names match ignoring case, duplicates collapse, and names that match no property
                // are ignored.
                HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                names.UnionWith(propertyNames);

                var list = TypeDescriptor.GetProperties(obj).Cast<PropertyDescriptor>().Where(p => names.Contains(p.Name));
                foreach (var prop in list)
                {
                    // Each descriptor decides what resetting means for its property.
                    prop.ResetValue(obj);
                }
            }
        }
    }
}
