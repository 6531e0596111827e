using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Brimelio.Manager.Toolkit.CustomAttributes
{
    /// <summary>
    /// Workaround class for dealing with AttributeCollection; stores attributes as a list object
    /// </summary>
    public class AttributeList : List<Attribute>
    {
        public AttributeList() : base() 
        { }

        public AttributeList(IEnumerable<Attribute> collection) : base(collection)
        { }

        /// <summary>
        /// Gets or sets an Attribute based on its type
        /// </summary>
        /// <param name="attrType">the Attribute type (e.g. typeof(Type), typeof(CategoryAttribute), etc.)</param>
        public Attribute this[Type attrType]
        {
            get
            {
                // Matches the exact runtime type and returns the first such attribute, or null
                // when there is none.
                return Find(attr => attrType == attr.GetType());
            }
            set
            {
                // Setting null removes the attribute of that type. Setting a value replaces the
                // first one of that type, and the new attribute goes to the end of the list, so
                // its position changes.
                Attribute attribute = null;
                if (value == null)
                {
                    Remove(attrType);
                    return;
                }
                if ((attribute = this[attrType]) != null)
                {
                    Remove(attribute);
                }
                Add(value);
            }
        }

        /// <summary>
        /// Gets or sets an Attribute based on its type's name (e.g., "System.Type")
        /// </summary>
        /// <param name="attrTypeName">the Attribute type name</param>
        public Attribute this[string attrTypeName]
        {
            // Type names resolve through Type.GetType, so attributes outside mscorlib and this
            // assembly need an assembly-qualified name. An unresolved name finds nothing.
            get { return this[Type.GetType(attrTypeName)]; }
            set { this[Type.GetType(attrTypeName)] = value; }
        }

        /// <summary>
        /// Removes the attribute of the type specified
        /// </summary>
        /// <param name="attrType">the type of Attribute that is to be removed</param>
        public void Remove(Type attrType)
        {
            // Only the first attribute of the type is removed, even if several are present.
            Attribute attribute = null;
            if ((attribute = this[attrType]) != null)
            {
                Remove(attribute);
            }
        }

        /// <summary>
        /// Removes the attribute of the type specified
        /// </summary>
        /// <param name="attrTypeName">the type name of the Attribute that is to be removed</param>
        public void Remove(string attrTypeName)
        {
            // A string argument selects this overload rather than List.Remove(Attribute).
            Attribute attribute = null;
            if ((attribute = this[attrTypeName]) != null)
            {
                Remove(attribute);
            }
        }
    }
}
