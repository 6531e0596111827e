using System;
using System.ComponentModel;

namespace Brimelio.Manager.Toolkit.CustomAttributes
{
	/// <summary>
	/// Specifies the information that identifies a PropertyDescriptor as a display field of a report
	/// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false), Serializable]
    public class ReportFieldAttribute : Attribute
	{
        public readonly string DisplayName;
        /// <summary>
        /// StringConverter is not a constant type, so this property cannot be set in an attribute
        /// declaration. It can only be assigned on an instance at run time.
        /// </summary>
        public StringConverter Converter { get; set; }

		/// <summary>
		/// Constructor method
		/// </summary>
		/// <param name="displayName">the actual display name, which may be different from the Property name</param>
        public ReportFieldAttribute(string displayName)
		{
			DisplayName = displayName;
		}

        /// <summary>
        /// Returns the first descriptor in collection order whose display name matches, ignoring
        /// case. Descriptors without the attribute are skipped, and null means no match.
        /// </summary>
        public static PropertyDescriptor FindInCollection(PropertyDescriptorCollection collection, string displayName)
        {
            foreach (PropertyDescriptor pd in collection)
            {
                ReportFieldAttribute rptField = (ReportFieldAttribute)pd.Attributes[typeof(ReportFieldAttribute)];
                if (rptField != null)
                {
                    if (rptField.DisplayName.EqualsIgnoreCase(displayName))
                        return pd;
                }
            }
            return null;
        }
	}
}
