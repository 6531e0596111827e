using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Brimelio.Manager.Toolkit.CustomAttributes
{
    /// <summary>
    /// These lookups search in collection order and return the first match.
    /// </summary>
    public static class PropertyDescriptorCollectionExtensions
    {
        /// <summary>
        /// Finds a PropertyDescriptor in the specified collection and wraps it in an EditablePropertyDescriptor
        /// </summary>
        /// <param name="collection">the PropertyDescriptor collection being searched</param>
        /// <param name="name">the name of the PropertyDescriptor to find in the Collection</param>
        /// <param name="ignoreCase">indicate a case-insensitive search</param>
        /// <returns>an EditablePropertyDescriptor for the named property</returns>
        public static EditablePropertyDescriptor GetEditableDescriptor
            (this PropertyDescriptorCollection collection, string name, bool ignoreCase)
        {
            // Find returns null when nothing matches, and that null is passed on. The wrapper
            // holds a copy of the attributes, so edits made through it leave the collection's
            // descriptor as it was.
            PropertyDescriptor pd = null;
            if ((pd = collection.Find(name, ignoreCase)) != null)
            {
                return new EditablePropertyDescriptor(pd);
            }
            return null;
        }

        /// <summary>
        /// Returns a list of property descriptors in the specified collections, based the Report Field Attribute display names
        /// </summary>
        /// <param name="collection">a PropertyDescriptorCollection containing property decsriptors that include ReportFieldAttributes</param>
        /// <returns>a list of Report Field display names that conform to the ReportFieldAttribute DisplayName field</returns>
        public static List<string> GetReportFieldDisplayNames(this PropertyDescriptorCollection collection)
        {
            // Names come out in collection order. Empty display names are skipped, and duplicates
            // are kept.
            List<string> list = new List<string>();
            foreach (PropertyDescriptor pd in collection)
            {
                ReportFieldAttribute rptField = (ReportFieldAttribute)pd.Attributes[typeof(ReportFieldAttribute)];
                if (rptField != null)
                {
                    if (!rptField.DisplayName.IsEmpty())
                        list.Add(rptField.DisplayName);
                }
            }
            return list;
        }

        /// <summary>
        /// Finds a PropertyDescriptor that has a particular attribute type and a particular value in the attribute
        /// </summary>
        /// <param name="collection">the PropertyDescriptorCollection containing the PropertyDescriptor sought</param>
        /// <param name="attributeType">the type of Attribute sought in the collection (e.g. typeof(Attribute), typeof(StatementElementAttribute))</param>
        /// <param name="attributeValueName">the name of the field within the attribute containing the desired value</param>
        /// <param name="ignoreCase">indicte whether to perform a case-insensitive search for the Property Name</param>
        /// <param name="attributeValue">the actual value in the field being compared</param>
        /// <returns>a PropertyDescriptor matching the attribute type and value; null, if there is no match</returns>
        public static PropertyDescriptor FindPropertyWithAttribute
            (this PropertyDescriptorCollection collection, Type attributeType, string attributeValueName, bool ignoreCase, object attributeValue)
        {
            // attributeValueName names a public property of the attribute type, e.g.
            // typeof(CategoryAttribute) with "Category" and value "General". Matching uses Equals
            // on the value read from the attribute.
            foreach (PropertyDescriptor pd in collection)
            {
                Attribute attr = pd.Attributes[attributeType];
                if (attr != null)
                {
                    // The property is looked up on the attribute type, not on the component, so
                    // ignoreCase applies to the attribute's member name.
                    PropertyDescriptor d = TypeDescriptor.GetProperties(attributeType).Find(attributeValueName, ignoreCase);
                    if (d != null && d.GetValue(attr).Equals(attributeValue)) return pd;
                }
            }
            return null;
        }
    }
}
