using System;
using System.ComponentModel;
using System.Reflection;

namespace Brimelio.Manager.Toolkit.CustomAttributes
{
    /// <summary>
    /// Exposes the member access to the scope/attributes of a PropertyDescriptor so that the attributes can be modified
    /// </summary>
    public class EditablePropertyDescriptor : PropertyDescriptor
    {
        private System.Type componentType;
        private System.Type propertyType;

        /// <summary>
        /// Attributes are copied into a new array. Later edits replace this descriptor's own set
        /// and leave pd's collection as it was.
        /// </summary>
        public EditablePropertyDescriptor(PropertyDescriptor pd) :
            base(pd.Name, pd.Attributes.ToArray())
        {
            this.componentType = pd.ComponentType;
            this.propertyType = pd.PropertyType;
        }

        /// <summary>
        /// Attributes in attrs replace same-typed ones from pd. Values are read and written by
        /// reflection using name, so the component must expose a public property called name, even
        /// when it differs from pd.Name.
        /// </summary>
        public EditablePropertyDescriptor(PropertyDescriptor pd, string name, Attribute[] attrs) :
            base(name, pd.Attributes.AddAttributes(attrs))
        {
            this.componentType = pd.ComponentType;
            this.propertyType = pd.PropertyType;
        }

        public override System.Type ComponentType
        {
            get { return componentType; }
        }

        public override bool IsReadOnly
        {
            // Read-only only when a ReadOnlyAttribute with a true value is present. No attribute
            // counts as writable.
            get { return this.Attributes.Matches(ReadOnlyAttribute.Yes);  }
        }

        public override System.Type PropertyType
        {
            get { return propertyType; }
        }

        /// <summary>
        /// Gets or sets the default value for the property; modifies the DefaultValueAttribute
        /// </summary>
        public object DefaultValue
        {
            get
            {
                DefaultValueAttribute attr = this[typeof(DefaultValueAttribute)] as DefaultValueAttribute;
                if (attr != null) return attr.Value;
                else return null;
            }
            // Replaces any existing DefaultValueAttribute. A null default makes reset and
            // serialization treat the property as having no default.
            set { AddAttribute(new DefaultValueAttribute(value)); }
        }

        /// <summary>
        /// Gets or sets the category in which to display the property; modifies the CategoryAttribute
        /// </summary>
        public string Category
        {
            get { return (this[typeof(CategoryAttribute)] as CategoryAttribute).Category; }
            set { AddAttribute(new CategoryAttribute(value)); }
        }

        /// <summary>
        /// Gets or sets the human-readable description of the property; modifies the DescriptionAttribute
        /// </summary>
        public string Description
        {
            get { return (this[typeof(DescriptionAttribute)] as DescriptionAttribute).Description; }
            set { AddAttribute(new DescriptionAttribute(value)); }
        }

        /// <summary>
        /// Gets or sets the human-readable name of the property; modifies the DisplayNameAttribute
        /// </summary>
        public string DisplayName
        {
            get { return (this[typeof(DisplayNameAttribute)] as DisplayNameAttribute).DisplayName; }
            set { AddAttribute(new DisplayNameAttribute(value)); }
        }

        /// <summary>
        /// Replaces or adds an attribute to the EditablePropertyDescriptors attributes collection
        /// </summary>
        /// <param name="attr">the attribute to add or replace</param>
        public void AddAttribute(Attribute attr)
        {
            // AddAttribute returns a new array, so the whole attribute set of this descriptor is
            // swapped at once.
            AttributeArray = AttributeArray.AddAttribute(attr);
        }

        /// <summary>
        /// Gets or sets attributes to the EditablePropertyDescriptors attributes collection
        /// </summary>
        /// <param name="attrType">the type of attribute desired; e.g. typeof(Category), etc.</param>
        public Attribute this[Type attrType]
        {
            get { return Attributes[attrType]; }
            // The type argument is not used when setting. The value's own runtime type decides
            // which attribute is replaced.
            set { AddAttribute(value); }
        }

        /// <summary>
        /// Gets or sets attributes to the EditablePropertyDescriptors attributes collection
        /// </summary>
        /// <param name="attrTypeName">the name of the type of attribute desired; e.g. "System.Category", etc.</param>
        public Attribute this[string attrTypeName]
        {
            get { return this[Type.GetType(attrTypeName)]; }
            // Type names resolve through Type.GetType, so types outside mscorlib and this assembly
            // need an assembly-qualified name.
            set { this[Type.GetType(attrTypeName)] = value; }
        }

        /// <summary>
        /// Removes the attribute of the type provided from the EditablePropertyDescriptor's attribute collection
        /// </summary>
        /// <param name="attrType">the attribute type to remove</param>
        public void RemoveAttribute(Type attrType)
        {
            AttributeArray = AttributeArray.RemoveAttribute(attrType);
        }

        /// <summary>
        /// Removes the attribute of the type provided from the EditablePropertyDescriptor's attribute collection
        /// </summary>
        /// <param name="attrTypeName">the name of attribute type to remove</param>
        public void RemoveAttribute(string attrTypeName)
        {
            RemoveAttribute(Type.GetType(attrTypeName));
        }

        public override bool CanResetValue(object component)
        {
            // Reset is offered only when a default exists and the current value differs from it.
            return (DefaultValue != null && !object.Equals(GetValue(component), DefaultValue));
        }

        public override object GetValue(object component)
        {
            // Looks up a public property on the component's runtime type by this descriptor's
            // Name. A missing property reads as null.
            PropertyInfo property = component.GetType().GetProperty(Name);
            if (null != property)
            {
                return property.GetValue(component, null);
            }
            return null;
        }

        public override void ResetValue(object component)
        {
            // Without a default value, reset leaves the component as it is.
            if (DefaultValue != null)
            {
                SetValue(component, DefaultValue);
            }
        }

        public override void SetValue(object component, object value)
        {
            // A missing property is ignored, so the value is dropped without an error.
            PropertyInfo property = component.GetType().GetProperty(Name);
            if (null != property)
            {
                property.SetValue(component, value, null);
            }
        }

        public override bool ShouldSerializeValue(object component)
        {
            object value = GetValue(component);
            // A value is serialized only when a default exists, the value is not null, and the
            // value differs from the default.
            return (DefaultValue != null && value != null && !value.Equals(DefaultValue));
        }        
    }
}
