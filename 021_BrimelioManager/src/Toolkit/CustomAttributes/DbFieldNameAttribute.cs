using System;
using System.ComponentModel;

namespace Brimelio.Manager.Toolkit.CustomAttributes
{
    /// <summary>
    /// Specifies the corresponding database field name for a PropertyDescriptor
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false), Serializable]
    public class DbFieldNameAttribute : Attribute
	{
        public string FieldName { get; private set; }

        /// <summary>
        /// Constructor method
        /// </summary>
        /// <param name="fieldName">the actual database field name to map to the PropertyDescriptor name</param>
        public DbFieldNameAttribute(string fieldName)
		{
            FieldName = fieldName;
		}

        /// <summary>
        /// Returns the first descriptor in collection order whose field name matches, ignoring
        /// case. Descriptors without the attribute are skipped, and null means no match.
        /// </summary>
        public static PropertyDescriptor FindInCollection(PropertyDescriptorCollection collection, string fieldName)
        {
            foreach (PropertyDescriptor pd in collection)
            {
                DbFieldNameAttribute dbFieldName = (DbFieldNameAttribute)pd.Attributes[typeof(DbFieldNameAttribute)];
                if (dbFieldName != null)
                {
                    if (dbFieldName.FieldName.EqualsIgnoreCase(fieldName))
                        return pd;
                }
            }
            return null;
        }
	}
}
