// Stand-in for the GlacialList list control (outside code, not served by any registry): the
// members the console's jobs pane calls, built on the Windows Forms ListView in Details view.
// A cell may host a control (e.g. a marquee ProgressBar) that is shown over it unless ForceText.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Brimelio.Controls
{
    /// <summary>The part of the list a point falls in.</summary>
    public enum GLListRegion { Client, Header, NonClient }

    /// <summary>What the list is doing with the mouse.</summary>
    public enum ListStates { None, Selecting, ColumnResizing }

    /// <summary>One cell of a GLItem.</summary>
    public class GLSubItem
    {
        private readonly GLItem owner;
        private readonly int index;
        private Control control;
        private bool forceText = true;

        internal GLSubItem(GLItem owner, int index) { this.owner = owner; this.index = index; }

        public string Text
        {
            get { return owner.Lvi.SubItems[index].Text; }
            set { owner.Lvi.SubItems[index].Text = value; }
        }

        /// <summary>A control shown over the cell while ForceText is false.</summary>
        public Control Control
        {
            get { return control; }
            set
            {
                if (control != null && control != value) control.Dispose();
                control = value;
                owner.List?.PlaceControls();
            }
        }

        public bool ForceText
        {
            get { return forceText; }
            set { forceText = value; owner.List?.PlaceControls(); }
        }

        internal Rectangle Bounds => owner.Lvi.SubItems[index].Bounds;
    }

    /// <summary>The cells of a GLItem; the first is the item's own text.</summary>
    public class GLSubItemCollection : IEnumerable<GLSubItem>
    {
        private readonly GLItem owner;
        private readonly List<GLSubItem> cells = new List<GLSubItem>();

        internal GLSubItemCollection(GLItem owner) { this.owner = owner; }

        public int Count => cells.Count;
        public GLSubItem this[int index] => cells[index];

        public GLSubItem Add(string text)
        {
            if (cells.Count == 0)
                owner.Lvi.Text = text;
            else
                owner.Lvi.SubItems.Add(text);
            GLSubItem cell = new GLSubItem(owner, cells.Count);
            cells.Add(cell);
            return cell;
        }

        public void AddRange(string[] texts)
        {
            foreach (string t in texts) Add(t);
        }

        public IEnumerator<GLSubItem> GetEnumerator() => cells.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A row of the list.</summary>
    public class GLItem
    {
        internal readonly ListViewItem Lvi = new ListViewItem();

        public GLItem()
        {
            Lvi.Tag = this;
            SubItems = new GLSubItemCollection(this);
        }

        internal GlacialList List => Lvi.ListView as GlacialList;

        public string Name { get { return Lvi.Name; } set { Lvi.Name = value; } }
        public object Tag { get; set; }
        public string Text { get { return Lvi.Text; } set { Lvi.Text = value; } }
        public bool Selected { get { return Lvi.Selected; } set { Lvi.Selected = value; } }
        public GLSubItemCollection SubItems { get; private set; }
    }

    /// <summary>The rows of a GlacialList, found by index or by Name.</summary>
    public class GLItemCollection : IEnumerable<GLItem>
    {
        private readonly GlacialList list;

        internal GLItemCollection(GlacialList list) { this.list = list; }

        private ListView.ListViewItemCollection Base => list.BaseItems;

        public int Count => Base.Count;
        public GLItem this[int index] => (GLItem)Base[index].Tag;
        public GLItem this[string name] => Base.ContainsKey(name) ? (GLItem)Base[name].Tag : null;

        public bool ContainsKey(string name) => Base.ContainsKey(name);

        public GLItem Add(GLItem item) { Base.Add(item.Lvi); list.PlaceControls(); return item; }

        public void Insert(int index, GLItem item) { Base.Insert(index, item.Lvi); list.PlaceControls(); }

        public void RemoveAt(int index)
        {
            GLItem item = this[index];
            Base.RemoveAt(index);
            foreach (GLSubItem cell in item.SubItems)
                cell.Control?.Dispose();
            list.PlaceControls();
        }

        public void Clear()
        {
            foreach (GLItem item in this.ToList())
                foreach (GLSubItem cell in item.SubItems)
                    cell.Control?.Dispose();
            Base.Clear();
        }

        public List<GLItem> SelectedItems => list.SelectedItems;

        public void ClearSelection() => list.BaseSelectedItems.Clear();

        public IEnumerator<GLItem> GetEnumerator() => Base.Cast<ListViewItem>().Select(i => (GLItem)i.Tag).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// A details list of GLItems. Clicking a column header sorts by it (again to reverse); ReSort
    /// applies the current sort after the rows change.
    /// </summary>
    public class GlacialList : ListView
    {
        private readonly Timer placeTimer = new Timer { Interval = 200 };
        private int updating;

        public GlacialList()
        {
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
            Items = new GLItemCollection(this);
            placeTimer.Tick += (s, e) => PlaceControls();
        }

        public new GLItemCollection Items { get; private set; }
        internal ListViewItemCollection BaseItems => base.Items;
        internal SelectedListViewItemCollection BaseSelectedItems => base.SelectedItems;

        public new List<GLItem> SelectedItems => base.SelectedItems.Cast<ListViewItem>().Select(i => (GLItem)i.Tag).ToList();

        public int Count => base.Items.Count;

        /// <summary>The column sorted on (-1: none) and its direction.</summary>
        public int SortColumn { get; set; } = -1;
        public SortOrder SortDirection { get; set; } = SortOrder.Ascending;

        public new void BeginUpdate() { updating++; base.BeginUpdate(); }

        public new void EndUpdate()
        {
            base.EndUpdate();
            if (updating > 0) updating--;
            PlaceControls();
        }

        public void ReSort()
        {
            if (SortColumn < 0 || SortColumn >= Columns.Count) return;
            ListViewItemSorter = new CellComparer(SortColumn, SortDirection);
            Sort();
            ListViewItemSorter = null;
            PlaceControls();
        }

        public void AutoResizeColumn(int column)
        {
            if (column >= 0 && column < Columns.Count)
                AutoResizeColumn(column, ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>Says what lies under a client point: region, column, row, cell (-1 where none).</summary>
        public void InterpretCoords(int x, int y, out GLListRegion region, out int colHeaderIndex, out int itemIndex,
            out int subItemIndex, out int tileIndex, out ListStates state)
        {
            tileIndex = -1;
            state = ListStates.None;
            colHeaderIndex = -1;
            int left = 0;
            for (int i = 0; i < Columns.Count; i++)
            {
                int w = Columns[i].Width;
                if (x >= left && x < left + w) { colHeaderIndex = i; break; }
                left += w;
            }
            ListViewHitTestInfo hit = HitTest(x, y);
            itemIndex = hit.Item != null ? hit.Item.Index : -1;
            subItemIndex = hit.Item != null && hit.SubItem != null ? hit.Item.SubItems.IndexOf(hit.SubItem) : -1;
            region = !ClientRectangle.Contains(x, y) ? GLListRegion.NonClient
                : (hit.Item == null && base.Items.Count > 0 && y < base.Items[0].Bounds.Top) ? GLListRegion.Header
                : GLListRegion.Client;
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            SortDirection = SortColumn == e.Column && SortDirection == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            SortColumn = e.Column;
            ReSort();
            base.OnColumnClick(e);
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e) { base.OnColumnWidthChanged(e); PlaceControls(); }
        protected override void OnResize(EventArgs e) { base.OnResize(e); PlaceControls(); }

        /// <summary>Puts each cell control over its cell (hidden when the cell shows text or is out of view).</summary>
        internal void PlaceControls()
        {
            if (updating > 0 || IsDisposed) return;
            bool any = false;
            foreach (ListViewItem lvi in base.Items)
                foreach (GLSubItem cell in ((GLItem)lvi.Tag).SubItems)
                {
                    Control c = cell.Control;
                    if (c == null) continue;
                    any = true;
                    if (c.Parent != this) Controls.Add(c);
                    Rectangle r = cell.Bounds;
                    bool show = !cell.ForceText && r.Width > 0 && r.Bottom > 0 && r.Top < ClientSize.Height;
                    if (show && c.Bounds != Rectangle.Inflate(r, -1, -1)) c.Bounds = Rectangle.Inflate(r, -1, -1);
                    c.Visible = show;
                }
            // Scrolling raises no event, so while cells hold controls they are placed again now and then.
            placeTimer.Enabled = any;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) placeTimer.Dispose();
            base.Dispose(disposing);
        }

        private class CellComparer : IComparer
        {
            private readonly int column;
            private readonly SortOrder order;
            public CellComparer(int column, SortOrder order) { this.column = column; this.order = order; }

            public int Compare(object a, object b)
            {
                ListViewItem x = (ListViewItem)a, y = (ListViewItem)b;
                string sx = column < x.SubItems.Count ? x.SubItems[column].Text : "";
                string sy = column < y.SubItems.Count ? y.SubItems[column].Text : "";
                DateTime dx, dy;
                int c = DateTime.TryParse(sx, out dx) && DateTime.TryParse(sy, out dy) ? dx.CompareTo(dy) : string.Compare(sx, sy, StringComparison.CurrentCultureIgnoreCase);
                return order == SortOrder.Descending ? -c : c;
            }
        }
    }
}
