/*
 * Models one file step of a Windows client update (copy, delete or rename on the client) and
 * controls how a property grid shows it. Id and UpdateId tie the step to its record and its parent
 * update, and both are hidden from the grid. GetProperties rebuilds the visible property set on
 * every call from the current Operation, so changing the operation changes which path fields
 * appear and how they are labelled. WinUpdateFileOperationConverter supplies the one-line summary
 * shown while the object is collapsed.
 */
using DynamicAccess.ComponentModel;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms.Design;

namespace Brimelio.Manager.Common.WinClientUpdate
{
    [
        Serializable,
        DisplayName("File Operation"),
        TypeConverter(typeof(WinUpdateFileOperationConverter)),
        TypeDescriptionProvider(typeof(DA_TypeDescriptionProvider))
    ]
    public class WinUpdateFileOperation : ICloneable, IEquatable<WinUpdateFileOperation>, ICustomTypeDescriptor
    {
        /// <summary>
        /// This is the order in which GetProperties sorts its result, so Operation stays above the
        /// source and target paths whatever order the switch added them in.
        /// </summary>
        private string[] propSortOrder = new string[] { "Operation", "SourcePath", "TargetPath" };

        private const string PROPERTY_CATEGORY = "File Operation";

        private int id;

        private int updateId;

        private FileOperation operation;

        private string sourcePath = "";

        private string targetPath = "";


        [Browsable(false)]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        [Browsable(false)]
        public int UpdateId
        {
            get { return updateId; }
            set { updateId = value; }
        }

        public FileOperation Operation
        {
            get { return operation; }
            set { operation = value; }
        }

        public string SourcePath
        {
            get { return sourcePath; }
            set { sourcePath = value; }
        }

        public string TargetPath
        {
            get { return targetPath; }
            set { targetPath = value; }
        }

        public WinUpdateFileOperation()
        {
        }

        public WinUpdateFileOperation(int id)
        {
            Id = id;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Every data field is an int, an enum or an
        /// immutable string, so the clone can be edited without affecting the original; the
        /// sort-order array is shared between them.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            // The type test rejects null and objects of other types before the typed overload
            // runs.
            return (obj is WinUpdateFileOperation && Equals(obj as WinUpdateFileOperation));
        }

        public bool Equals(WinUpdateFileOperation other)
        {
            if (other == null)
                return false;

            // Ids and the operation must match exactly, while both paths are compared without
            // regard to letter case through the toolkit's EqualsIgnoreCase.
            return (
                Id == other.Id
                && UpdateId == other.UpdateId
                && Operation == other.Operation
                && SourcePath.EqualsIgnoreCase(other.SourcePath)
                && TargetPath.EqualsIgnoreCase(other.TargetPath)
                );
        }

        public static bool operator ==(WinUpdateFileOperation a, WinUpdateFileOperation b)
        {
            // If both are null, or both are same object, or any one (or both) of b:
            //  a just plain null!
            if (ReferenceEquals(a, b))
                return true;
            if (a is null || b is null)
                return false;

            // The real equality checking is done by Equals()
            return a.Equals(b);
        }

        public static bool operator !=(WinUpdateFileOperation a, WinUpdateFileOperation b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Only Id, UpdateId and Operation feed the hash. Leaving the paths out keeps objects that
        /// differ only in path case, which Equals treats as equal, on the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add wrap on overflow instead of throwing. For
            // example, Id 2, UpdateId 5 and an operation hashing to 0 give 17, then 529, then
            // 16404, then 508524.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + Id;
                hash = hash * 31 + UpdateId;
                hash = hash * 31 + Operation.GetHashCode();
                return hash;
            }
        }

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

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// The attribute filter is ignored, so both overloads return the same operation-dependent
        /// set.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        public PropertyDescriptorCollection GetProperties()
        {
            // Passing true skips this object's own custom descriptor, so the reflected properties
            // come back without calling into this method again.
            PropertyDescriptorCollection baseProps = TypeDescriptor.GetProperties(this, true);
            var props = new System.Collections.Generic.List<PropertyDescriptor>();
            EditablePropertyDescriptor pd = null;

            // A null descriptor simply leaves that property out; otherwise its category, labels,
            // default and editor are overridden before it is added.
            if ((pd = baseProps.GetEditableDescriptor("Operation", true)) != null)
            {
                pd.Category = PROPERTY_CATEGORY;
                pd.DisplayName = "Operation";
                pd.Description = "Specifies the type of file operation to perform.";
                // With Copy as the declared default, the grid marks any other choice as changed
                // from the default.
                pd.DefaultValue = FileOperation.Copy;

                props.Add(pd);
            }

            // Which path fields appear depends on the operation. Copy shows source and target,
            // Delete shows only the source, Rename shows both with rename labels, and any other
            // value shows Operation alone. For example, Delete lists Operation and "File path to
            // delete".
            switch (Operation)
            {
                case FileOperation.Copy:
                    if ((pd = baseProps.GetEditableDescriptor("SourcePath", true)) != null)
                    {
                        pd.Category = PROPERTY_CATEGORY;
                        pd.DisplayName = "Source path";
                        pd.Description = "Specifies the path of the file to copy.";
                        // Only the copy source gets the Windows Forms file-name browser button;
                        // the other paths are typed as text, in line with descriptions that place
                        // them on the client.
                        pd[typeof(EditorAttribute)] = new EditorAttribute(typeof(FileNameEditor), typeof(UITypeEditor));

                        props.Add(pd);
                    }
                    if ((pd = baseProps.GetEditableDescriptor("TargetPath", true)) != null)
                    {
                        pd.Category = PROPERTY_CATEGORY;
                        pd.DisplayName = "Destination path";
                        pd.Description = "Specifies the destination path and/or filename on the client to which to copy the file.";

                        props.Add(pd);
                    }
                    break;
                case FileOperation.Delete:
                    if ((pd = baseProps.GetEditableDescriptor("SourcePath", true)) != null)
                    {
                        pd.Category = PROPERTY_CATEGORY;
                        pd.DisplayName = "File path to delete";
                        pd.Description = "Specifies the path and filename to delete on the client.";

                        props.Add(pd);
                    }
                    break;
                case FileOperation.Rename:
                    if ((pd = baseProps.GetEditableDescriptor("SourcePath", true)) != null)
                    {
                        pd.Category = PROPERTY_CATEGORY;
                        pd.DisplayName = "File path to rename";
                        pd.Description = "Specifies the path and filename on the client to rename.";

                        props.Add(pd);
                    }
                    if ((pd = baseProps.GetEditableDescriptor("TargetPath", true)) != null)
                    {
                        pd.Category = PROPERTY_CATEGORY;
                        pd.DisplayName = "New filename";
                        pd.Description = "Specifies the new path and filename to which to rename the file on the client.";

                        props.Add(pd);
                    }
                    break;
            }

            return new PropertyDescriptorCollection(props.ToArray()).Sort(propSortOrder);
        }

        /// <summary>
        /// Every descriptor belongs to this instance, so grid edits land directly on it.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion

        #endregion
    }


    /// <summary>
    /// Supplies the text shown on the collapsed grid row for a single operation.
    /// </summary>
    [Serializable]
    internal class WinUpdateFileOperationConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(string) && value is WinUpdateFileOperation)
            {
                WinUpdateFileOperation op = (WinUpdateFileOperation)value;
                switch (op.Operation)
                {
                    case FileOperation.Copy:
                        // Copy shows only the file name of the source. For example, source
                        // C:\Pkgs\fix.msu with target C:\Temp gives: Copy "fix.msu" to
                        // "C:\Temp"...
                        return $"{op.Operation} \"{Path.GetFileName(op.SourcePath)}\" to \"{op.TargetPath}\"...";
                    case FileOperation.Delete:
                        return $"{op.Operation} \"{op.SourcePath}\"...";
                    case FileOperation.Rename:
                        return $"{op.Operation} \"{op.SourcePath}\" to \"{op.TargetPath}\"...";
                }
            }
            // Targets other than string, and operations not listed above, fall back to the
            // expandable converter's default conversion.
            return base.ConvertTo(context, culture, value, destType);
        }
    }
}
