/*
 * Holds the ordered file operations of one update and exposes them to a property grid. The typed
 * members wrap CollectionBase's untyped InnerList, and ICollection<WinUpdateFileOperation> is
 * layered on top for generic callers. GetProperties turns each item into a
 * WinUpdateFileOperationCollectionPropertyDescriptor keyed by position, so expanding the
 * collection in the grid lists one row per operation, named #0, #1 and so on. The collection
 * converter writes the collapsed summary, and WinUpdateFileOperationCollectionEditor replaces the
 * stock collection dialog with a dedicated editor form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms.Design;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common.WinClientUpdate
{
    [
        Serializable,
        TypeConverter(typeof(WinUpdateFileOperationCollectionConverter))
    ]
    public class WinUpdateFileOperationCollection : CollectionBase, ICollection<WinUpdateFileOperation>, ICustomTypeDescriptor
    {
        public WinUpdateFileOperationCollection()
        {
        }

        public WinUpdateFileOperationCollection(IEnumerable<WinUpdateFileOperation> collection)
        {
            AddRange(collection);
        }

        /// <summary>
        /// Getter only. An index outside 0 to Count-1 throws from the underlying ArrayList.
        /// </summary>
        public WinUpdateFileOperation this[int index]
        {
            get
            {
                return (WinUpdateFileOperation)InnerList[index];
            }
        }

        /// <summary>
        /// Add, Insert and Remove work on InnerList directly, so CollectionBase's OnInsert and
        /// OnRemove hooks are not raised.
        /// </summary>
        public void Add(WinUpdateFileOperation fileOperation)
        {
            InnerList.Add(fileOperation);
        }

        /// <summary>
        /// The source must also be an ICollection, such as an array or a List, because of the cast.
        /// A plain lazy sequence throws InvalidCastException, and null throws from
        /// ArrayList.AddRange.
        /// </summary>
        public void AddRange(IEnumerable<WinUpdateFileOperation> collection)
        {
            InnerList.AddRange((ICollection)collection);
        }

        /// <summary>
        /// Contains, IndexOf and Remove match through the overridden Equals. Another instance with
        /// the same ids, the same operation and case-insensitively equal paths therefore counts as
        /// present.
        /// </summary>
        public bool Contains(WinUpdateFileOperation item)
        {
            return InnerList.Contains(item);
        }

        public int IndexOf(WinUpdateFileOperation item)
        {
            return InnerList.IndexOf(item);
        }

        /// <summary>
        /// The search starts at index, which must lie within the list.
        /// </summary>
        public int IndexOf(WinUpdateFileOperation item, int index)
        {
            return InnerList.IndexOf(item, index);
        }

        public void Insert(int index, WinUpdateFileOperation item)
        {
            InnerList.Insert(index, item);
        }
        public void InsertRange(int index, IEnumerable<WinUpdateFileOperation> collection)
        {
            InnerList.InsertRange(index, (ICollection)collection);
        }

        public void Remove(WinUpdateFileOperation item)
        {
            InnerList.Remove(item);
        }
        public void RemoveRange(int index, int count)
        {
            InnerList.RemoveRange(index, count);
        }

        public WinUpdateFileOperation[] ToArray()
        {
            // If ArrayList.ToArray(Type) throws, for instance because an element is not a
            // WinUpdateFileOperation, the exception is swallowed and an empty array is returned.
            try
            {
                return InnerList.ToArray(typeof(WinUpdateFileOperation)) as WinUpdateFileOperation[];
            }
            catch
            {
            }
            return new WinUpdateFileOperation[0];
        }

        #region IEnumerable<WinUpdateFileOperation> Implementation

        IEnumerator IEnumerable.GetEnumerator()
        {
            return InnerList.GetEnumerator();
        }

        /// <summary>
        /// Each stored element is cast on the way out, so an object of another type added through
        /// the untyped IList surface throws InvalidCastException during enumeration.
        /// </summary>
        IEnumerator<WinUpdateFileOperation> IEnumerable<WinUpdateFileOperation>.GetEnumerator()
        {
            foreach (WinUpdateFileOperation item in InnerList)
                yield return item;
        }

        #endregion

        #region ICustomTypeDescriptor Implementation

        #region Sugar

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        //
        // Summary:
        //     Retrieves the collection of events for a component using a specified array of
        //     attributes as a filter.
        //
        // Parameters:
        //   attributes:
        //     An array of type System.Attribute that is used as a filter.
        //
        // Returns:
        //     An System.ComponentModel.EventDescriptorCollection that represents the filtered
        //     events for the component instance.
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }
        //
        // Summary:
        //     Retrieves the events for this instance.
        //
        // Returns:
        //     An System.ComponentModel.EventDescriptorCollection that represents the events
        //     for this component instance.
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        //
        // Summary:
        //     Retrieves the properties for this instance of a component using the attribute
        //     array specified as a filter.
        //
        // Parameters:
        //   attributes:
        //     An array of type System.Attribute that is used as a filter.
        //
        // Returns:
        //     A System.ComponentModel.PropertyDescriptorCollection that represents the filtered
        //     properties for this component instance.
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        //
        // Summary:
        //     Retrieves the properties for this instance of a component.
        //
        // Returns:
        //     A System.ComponentModel.PropertyDescriptorCollection that represents the properties
        //     for this component instance.
        public PropertyDescriptorCollection GetProperties()
        {
            // The descriptors are rebuilt on every call, one per current position, so their
            // indexes match the list as it is at that moment.
            var props = new PropertyDescriptorCollection(null);
            for (int index = 0; index < List.Count; index++)
            {
                WinUpdateFileOperationCollectionPropertyDescriptor pd = new WinUpdateFileOperationCollectionPropertyDescriptor(this, index);
                props.Add(pd);
            }
            return props;
        }

        //
        // Summary:
        //     Returns an object that contains the property described by the specified property
        //     descriptor.
        //
        // Parameters:
        //   pd:
        //     A System.ComponentModel.PropertyDescriptor that represents the property whose
        //     owner is to be found.
        //
        // Returns:
        //     An System.Object that represents the owner of the specified property.
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion

        #region ICollection<WinUpdateFileOperation> Implementation
        /// <summary>
        /// The target array needs room for Count items starting at arrayIndex.
        /// </summary>
        public void CopyTo(WinUpdateFileOperation[] array, int arrayIndex)
        {
            InnerList.CopyTo(array, arrayIndex);
        }
        public bool IsReadOnly
        {
            get { return false; }
        }
        /// <summary>
        /// Returns false only when InnerList.Remove throws; in every other case it reports true.
        /// </summary>
        bool ICollection<WinUpdateFileOperation>.Remove(WinUpdateFileOperation item)
        {
            try
            {
                InnerList.Remove(item);
                return true;
            }
            catch { }
            return false;
        }
        #endregion

        #endregion
    }


    /// <summary>
    /// Exposes one item of the collection as a grid property named by its position; for example,
    /// index 2 gives #2.
    /// </summary>
    [Serializable]
    public class WinUpdateFileOperationCollectionPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// The item is looked up by position on each access rather than kept, so the descriptor
        /// always reflects whatever object currently sits at that index.
        /// </summary>
        private WinUpdateFileOperationCollection collection;
        private int index = -1;

        public WinUpdateFileOperationCollectionPropertyDescriptor(WinUpdateFileOperationCollection collection, int index) : base(string.Format("#{0}", index), null)
        {
            this.collection = collection;
            this.index = index;
        }

        public override AttributeCollection Attributes
        {
            get { return new AttributeCollection(null); }
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override Type ComponentType
        {
            get { return collection.GetType(); }
        }

        /// <summary>
        /// The row label is the file name part of SourcePath, so C:\Pkgs\fix.msu shows as fix.msu.
        /// An empty source gives an empty label.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                WinUpdateFileOperation operation = collection[index];
                if (!operation.SourcePath.IsEmpty())
                    return Path.GetFileName(operation.SourcePath);
                return "";
            }
        }

        /// <summary>
        /// The tooltip text follows the operation; any operation not listed gets an empty
        /// description.
        /// </summary>
        public override string Description
        {
            get
            {
                WinUpdateFileOperation operation = collection[index];
                switch (operation.Operation)
                {
                    case FileOperation.Copy:
                        return string.Format("Copy \"{0}\" to \"{1}\" on client drive.", operation.SourcePath, operation.TargetPath);
                    case FileOperation.Delete:
                        return string.Format("Delete \"{0}\" from client drive.", operation.SourcePath);
                    case FileOperation.Rename:
                        return string.Format("Rename \"{0}\" to \"{1}\" on client drive.", operation.SourcePath, operation.TargetPath);
                }
                return "";
            }
        }

        public override object GetValue(object component)
        {
            return collection[index];
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override string Name
        {
            get { return "#" + index.ToString(); }
        }

        /// <summary>
        /// This is the runtime type of the current item, so the grid expands the row through that
        /// object's own custom descriptor.
        /// </summary>
        public override Type PropertyType
        {
            get { return collection[index].GetType(); }
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override void SetValue(object component, object value)
        {
        }
    }


    /// <summary>
    /// A collection of three items shows as "3 Operations...", and an empty one shows as "None".
    /// </summary>
    [Serializable]
    internal class WinUpdateFileOperationCollectionConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(string) && value is WinUpdateFileOperationCollection)
            {
                if ((value as WinUpdateFileOperationCollection).Count <= 0)
                {
                    return "None";
                }
                return $"{(value as WinUpdateFileOperationCollection).Count} Operations...";
            }
            return base.ConvertTo(context, culture, value, destType);
        }
    }
    [Serializable]
    public class WinUpdateFileOperationCollectionEditor : CollectionEditor
    {
        public WinUpdateFileOperationCollectionEditor(Type type) : base(type)
        {
        }

        /// <summary>
        /// Items in the editor's list are labelled by source file name, or by &lt;New file
        /// operation&gt; while no source path is set.
        /// </summary>
        protected override string GetDisplayText(object value)
        {
            WinUpdateFileOperation operation = (WinUpdateFileOperation)value;
            return base.GetDisplayText(operation.SourcePath.IsEmpty() ? "<New file operation>" : Path.GetFileName(operation.SourcePath));
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = null;    // used to show the modal dialog window
            // The form receives the current collection, and its Collection property becomes the
            // new value only when the dialog ends with OK.
            WinUpdateFileOperationEditorForm form = new WinUpdateFileOperationEditorForm(value as WinUpdateFileOperationCollection);

            // Without a context instance, a provider or the editor service, the form is never
            // shown and the original value is returned unchanged.
            if ((context != null) && (context.Instance != null) && (provider != null))
            {
                service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if ((service != null) && service.ShowDialog(form) == System.Windows.Forms.DialogResult.OK)
                {
                    return form.Collection;
                }
            }
            return value;
        }
    }
}
