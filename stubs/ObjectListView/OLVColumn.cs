// Stand-in for the ObjectListView column type (outside code): a ColumnHeader that takes its
// cell values from the row object, by AspectGetter or by reflection on AspectName.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Brimelio.Controls
{
    public class OLVColumn : ColumnHeader
    {
        private bool isVisible = true;

        public OLVColumn() { }

        public OLVColumn(string title, string aspectName)
        {
            Text = title;
            AspectName = aspectName;
        }

        [DefaultValue(null)] public string AspectName { get; set; }
        [DefaultValue(null)] public string AspectToStringFormat { get; set; }
        [DefaultValue(null)] public string ImageAspectName { get; set; }
        [Browsable(false)] public AspectGetterDelegate AspectGetter { get; set; }
        [Browsable(false)] public AspectPutterDelegate AspectPutter { get; set; }
        [Browsable(false)] public AspectToStringConverterDelegate AspectToStringConverter { get; set; }
        [Browsable(false)] public ImageGetterDelegate ImageGetter { get; set; }
        [Browsable(false)] public GroupKeyGetterDelegate GroupKeyGetter { get; set; }
        [Browsable(false)] public GroupKeyToTitleConverterDelegate GroupKeyToTitleConverter { get; set; }
        [Browsable(false)] public BaseRenderer Renderer { get; set; }

        [DefaultValue(true)] public bool IsEditable { get; set; } = true;
        [DefaultValue(true)] public bool Groupable { get; set; } = true;
        [DefaultValue(true)] public bool Sortable { get; set; } = true;
        [DefaultValue(true)] public bool Hideable { get; set; } = true;
        [DefaultValue(true)] public bool Searchable { get; set; } = true;
        [DefaultValue(true)] public bool ShowTextInHeader { get; set; } = true;
        /// <summary>Shows a boolean aspect as a check box that a click toggles.</summary>
        [DefaultValue(false)] public bool CheckBoxes { get; set; }
        [DefaultValue(false)] public bool FillsFreeSpace { get; set; }
        [DefaultValue(null)] public bool? CellEditUseWholeCell { get; set; }
        [DefaultValue(-1)] public int MinimumWidth { get; set; } = -1;
        [DefaultValue(-1)] public int MaximumWidth { get; set; } = -1;
        [DefaultValue(null)] public Rectangle? CellPadding { get; set; }
        public HorizontalAlignment? HeaderTextAlign { get; set; }

        /// <summary>Whether the column is shown; RebuildColumns applies a change.</summary>
        [DefaultValue(true)]
        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        internal ObjectListView OwnerList => ListView as ObjectListView;

        /// <summary>The cell's value for the row: AspectGetter, else the AspectName path (e.g. "Owner.Name").</summary>
        public object GetValue(object rowObject)
        {
            if (rowObject == null) return null;
            if (AspectGetter != null) return AspectGetter(rowObject);
            return GetPath(rowObject, AspectName);
        }

        /// <summary>The cell's text: AspectToStringConverter, else AspectToStringFormat, else ToString.</summary>
        public string GetStringValue(object rowObject)
        {
            object value = GetValue(rowObject);
            if (AspectToStringConverter != null) return AspectToStringConverter(value) ?? "";
            if (value == null) return "";
            if (!string.IsNullOrEmpty(AspectToStringFormat))
            {
                try { return string.Format(AspectToStringFormat, value); } catch (FormatException) { }
            }
            return value.ToString();
        }

        /// <summary>Writes a new value to the row: AspectPutter, else the AspectName property.</summary>
        public void PutValue(object rowObject, object newValue)
        {
            if (AspectPutter != null)
            {
                AspectPutter(rowObject, newValue);
                return;
            }
            if (string.IsNullOrEmpty(AspectName) || rowObject == null) return;
            int dot = AspectName.LastIndexOf('.');
            object target = dot < 0 ? rowObject : GetPath(rowObject, AspectName.Substring(0, dot));
            string name = dot < 0 ? AspectName : AspectName.Substring(dot + 1);
            if (target == null) return;
            PropertyInfo p = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (p != null && p.CanWrite)
                p.SetValue(target, ConvertTo(newValue, p.PropertyType), null);
            else
            {
                FieldInfo f = target.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
                f?.SetValue(target, ConvertTo(newValue, f.FieldType));
            }
        }

        /// <summary>The value's type, for choosing an editor; null when unknown.</summary>
        internal Type GetAspectType(object rowObject)
        {
            object v = GetValue(rowObject);
            if (v != null) return v.GetType();
            if (string.IsNullOrEmpty(AspectName) || rowObject == null) return null;
            PropertyInfo p = rowObject.GetType().GetProperty(AspectName);
            return p?.PropertyType;
        }

        /// <summary>The image for the cell: ImageGetter, else the ImageAspectName property.</summary>
        public object GetImage(object rowObject)
        {
            if (rowObject == null) return null;
            if (ImageGetter != null) return ImageGetter(rowObject);
            return string.IsNullOrEmpty(ImageAspectName) ? null : GetPath(rowObject, ImageAspectName);
        }

        public object GetGroupKey(object rowObject)
        {
            return GroupKeyGetter != null ? GroupKeyGetter(rowObject) : GetValue(rowObject);
        }

        public string ConvertGroupKeyToTitle(object key)
        {
            if (GroupKeyToTitleConverter != null) return GroupKeyToTitleConverter(key) ?? "";
            if (key == null) return "";
            if (AspectToStringConverter != null) return AspectToStringConverter(key) ?? "";
            return string.IsNullOrEmpty(AspectToStringFormat) ? key.ToString() : string.Format(AspectToStringFormat, key);
        }

        public new void AutoResize(ColumnHeaderAutoResizeStyle style)
        {
            if (ListView != null && Index >= 0) base.AutoResize(style);
        }

        internal static object GetPath(object target, string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            foreach (string part in path.Split('.'))
            {
                if (target == null) return null;
                Type t = target.GetType();
                PropertyInfo p = t.GetProperty(part, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (p != null && p.GetIndexParameters().Length == 0) { target = p.GetValue(target, null); continue; }
                FieldInfo f = t.GetField(part, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (f != null) { target = f.GetValue(target); continue; }
                MethodInfo m = t.GetMethod(part, Type.EmptyTypes);
                if (m != null) { target = m.Invoke(target, null); continue; }
                return null;
            }
            return target;
        }

        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            Type u = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string s && s.Length == 0 && u != typeof(string))
                return u.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(u) : null;
            if (u.IsEnum) return value is string es ? Enum.Parse(u, es, true) : Enum.ToObject(u, value);
            return Convert.ChangeType(value, u);
        }
    }
}
