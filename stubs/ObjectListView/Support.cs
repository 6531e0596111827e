// Stand-in for the ObjectListView list control family (outside code, not served by any
// registry): the delegates, event arguments, groups, hit-test results and style holders the
// callers use. Written from the callers; built on the Windows Forms ListView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Brimelio.Controls
{
    public delegate object AspectGetterDelegate(object rowObject);
    public delegate void AspectPutterDelegate(object rowObject, object newValue);
    public delegate string AspectToStringConverterDelegate(object value);
    public delegate object ImageGetterDelegate(object rowObject);
    public delegate object GroupKeyGetterDelegate(object rowObject);
    public delegate string GroupKeyToTitleConverterDelegate(object groupKey);
    public delegate CheckState CheckStatePutterDelegate(object rowObject, CheckState newValue);
    public delegate void SortDelegate(OLVColumn column, SortOrder sortOrder);
    public delegate void RowFormatterDelegate(OLVListItem olvItem);
    public delegate bool CanExpandGetterDelegate(object model);
    public delegate IEnumerable ChildrenGetterDelegate(object model);
    public delegate void CellEditEventHandler(object sender, CellEditEventArgs e);

    /// <summary>A row of an ObjectListView: the ListViewItem that shows one model object.</summary>
    public class OLVListItem : ListViewItem
    {
        public OLVListItem(object rowObject)
        {
            RowObject = rowObject;
        }

        public object RowObject { get; internal set; }
        public bool Enabled { get; internal set; } = true;
        internal int IndentLevel;
        internal OLVGroup Group2;
    }

    /// <summary>A cell of an OLVListItem.</summary>
    public class OLVListSubItem : ListViewItem.ListViewSubItem
    {
        public OLVListSubItem(string text) { Text = text; }
    }

    /// <summary>A group of rows with one key (from the group-by column).</summary>
    public class OLVGroup
    {
        private bool collapsed;
        internal ObjectListView Owner;
        internal readonly List<object> Models = new List<object>();

        public OLVGroup(object key, string header)
        {
            Key = key;
            Header = header;
        }

        public object Key { get; private set; }
        public string Header { get; set; }
        public IList Contents => Models;

        /// <summary>A collapsed group hides its rows.</summary>
        public bool Collapsed
        {
            get { return collapsed; }
            set { if (collapsed == value) return; collapsed = value; Owner?.BuildList(true); }
        }
    }

    /// <summary>How the rows are being grouped.</summary>
    public class GroupingParameters
    {
        public OLVColumn GroupByColumn { get; set; }
        public SortOrder GroupByOrder { get; set; }
        public OLVColumn PrimarySort { get; set; }
        public SortOrder PrimarySortOrder { get; set; }
    }

    public class CreateGroupsEventArgs : EventArgs
    {
        public CreateGroupsEventArgs(GroupingParameters parameters) { Parameters = parameters; }
        public GroupingParameters Parameters { get; private set; }
        public IList<OLVGroup> Groups { get; set; }
        public bool Canceled { get; set; }
    }

    public class ItemsChangedEventArgs : EventArgs
    {
        public ItemsChangedEventArgs(int oldObjectCount, int newObjectCount)
        {
            OldObjectCount = oldObjectCount;
            NewObjectCount = newObjectCount;
        }
        public int OldObjectCount { get; private set; }
        public int NewObjectCount { get; private set; }
    }

    /// <summary>A cell being edited: its row, column, old and new value.</summary>
    public class CellEditEventArgs : EventArgs
    {
        public CellEditEventArgs(OLVColumn column, Control control, Rectangle cellBounds, OLVListItem item, int subItemIndex)
        {
            Column = column;
            Control = control;
            CellBounds = cellBounds;
            ListViewItem = item;
            SubItemIndex = subItemIndex;
            RowObject = item.RowObject;
            Value = column.GetValue(item.RowObject);
        }

        public OLVColumn Column { get; private set; }
        public Control Control { get; set; }
        public Rectangle CellBounds { get; private set; }
        public OLVListItem ListViewItem { get; private set; }
        public int SubItemIndex { get; private set; }
        public object RowObject { get; private set; }
        public object Value { get; private set; }
        public object NewValue { get; set; }
        public bool Cancel { get; set; }
    }

    /// <summary>A drag over or drop onto the list: the data, the row under the pointer, and the effect to allow.</summary>
    public class OlvDropEventArgs : EventArgs
    {
        public object DataObject { get; internal set; }
        public OLVListItem DropTargetItem { get; internal set; }
        public int DropTargetIndex => DropTargetItem == null ? -1 : DropTargetItem.Index;
        public object TargetModel => DropTargetItem?.RowObject;
        public ObjectListView ListView { get; internal set; }
        public DragDropEffects Effect { get; set; }
        public Point MouseLocation { get; internal set; }
    }

    /// <summary>What lies under a point of the list.</summary>
    public class OlvListViewHitTestInfo
    {
        public OLVListItem Item { get; internal set; }
        public ListViewItem.ListViewSubItem SubItem { get; internal set; }
        public OLVColumn Column { get; internal set; }
        public int ColumnIndex { get; internal set; } = -1;
        public ListViewHitTestLocations Location { get; internal set; }
        public object RowObject => Item?.RowObject;
        public int RowIndex => Item == null ? -1 : Item.Index;
    }

    public interface IModelFilter
    {
        bool Filter(object modelObject);
    }

    /// <summary>Keeps the model objects the predicate accepts.</summary>
    public class ModelFilter : IModelFilter
    {
        private readonly Predicate<object> predicate;
        public ModelFilter(Predicate<object> predicate) { this.predicate = predicate; }
        public bool Filter(object modelObject) => predicate == null || predicate(modelObject);
    }

    public class HeaderStateStyle
    {
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Font Font { get; set; }
    }

    /// <summary>Colours of the column headers when normal, under the mouse and pressed.</summary>
    public class HeaderFormatStyle
    {
        public HeaderStateStyle Normal { get; set; } = new HeaderStateStyle { BackColor = SystemColors.Control, ForeColor = SystemColors.ControlText };
        public HeaderStateStyle Hot { get; set; } = new HeaderStateStyle { BackColor = SystemColors.ControlLight, ForeColor = SystemColors.ControlText };
        public HeaderStateStyle Pressed { get; set; } = new HeaderStateStyle { BackColor = SystemColors.ControlDark, ForeColor = SystemColors.ControlText };
    }

    /// <summary>A border drawn around the row under the mouse.</summary>
    public class RowBorderDecoration
    {
        public Pen BorderPen { get; set; }
        public Brush FillBrush { get; set; }
        public float CornerRounding { get; set; }
        public Size BoundsPadding { get; set; }

        internal void Draw(Graphics g, Rectangle row)
        {
            Rectangle r = Rectangle.Inflate(row, BoundsPadding.Width, BoundsPadding.Height);
            r.Width -= 1; r.Height -= 1;
            if (FillBrush != null) g.FillRectangle(FillBrush, r);
            if (BorderPen != null) g.DrawRectangle(BorderPen, r);
        }
    }

    /// <summary>How the row under the mouse is marked.</summary>
    public class HotItemStyle
    {
        public RowBorderDecoration Decoration { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
    }
}
