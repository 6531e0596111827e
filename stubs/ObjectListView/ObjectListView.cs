// Stand-in for the ObjectListView list control (outside code, not served by any registry),
// written from its callers: a Windows Forms ListView in Details view that shows a list of model
// objects, one row each, with columns that read their cells from the objects (OLVColumn),
// sorting by column, grouping, check boxes, cell editing, owner-drawn cells and saved state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Brimelio.Controls
{
    /// <summary>Orders list items (OLVListItem) by their model objects, as ModelObjectComparer does.</summary>
    public class ColumnComparer : System.Collections.IComparer
    {
        private readonly ModelObjectComparer comparer;
        public ColumnComparer(OLVColumn column, SortOrder order, OLVColumn column2, SortOrder order2) { comparer = new ModelObjectComparer(column, order, column2, order2); }
        public int Compare(object x, object y) { return comparer.Compare((x as OLVListItem)?.RowObject, (y as OLVListItem)?.RowObject); }
    }

    /// <summary>Orders model objects by a column's values, then by a second column.</summary>
    public class ModelObjectComparer : IComparer<object>
    {
        private readonly OLVColumn column, column2;
        private readonly SortOrder order, order2;

        public ModelObjectComparer(OLVColumn column, SortOrder order, OLVColumn column2 = null, SortOrder order2 = SortOrder.None)
        {
            this.column = column; this.order = order; this.column2 = column2; this.order2 = order2;
        }

        public int Compare(object x, object y)
        {
            int c = CompareBy(column, order, x, y);
            return c != 0 || column2 == null || column2 == column ? c : CompareBy(column2, order2, x, y);
        }

        public static int CompareBy(OLVColumn col, SortOrder order, object x, object y)
        {
            if (col == null || order == SortOrder.None) return 0;
            object a = col.GetValue(x), b = col.GetValue(y);
            int c;
            if (a == null || b == null) c = a == null ? (b == null ? 0 : -1) : 1;
            else if (a is string || b is string || a.GetType() != b.GetType() || !(a is IComparable))
                c = string.Compare(col.GetStringValue(x), col.GetStringValue(y), StringComparison.CurrentCultureIgnoreCase);
            else c = ((IComparable)a).CompareTo(b);
            return order == SortOrder.Descending ? -c : c;
        }
    }

    /// <summary>Which editor control edits a value of a given type.</summary>
    public class EditorRegistry
    {
        private readonly Dictionary<Type, Type> editors = new Dictionary<Type, Type>();

        public void Register(Type valueType, Type controlType) => editors[valueType] = controlType;

        internal Control Create(Type valueType)
        {
            Type t;
            return valueType != null && editors.TryGetValue(valueType, out t) ? (Control)Activator.CreateInstance(t) : null;
        }
    }

    public class ObjectListView : ListView, ISupportInitialize
    {
        void ISupportInitialize.BeginInit() { BeginUpdate(); }
        void ISupportInitialize.EndInit() { EndUpdate(); }

        /// <summary>Editors registered for value types, used before the built-in ones.</summary>
        public static EditorRegistry EditorRegistry { get; } = new EditorRegistry();

        public enum CellEditActivateMode { None, SingleClick, DoubleClick, F2Only }
        public enum ColumnSelectBehaviour { None, InlineMenu, Submenu, ModelDialog }

        protected List<object> objects = new List<object>();
        private readonly List<OLVGroup> olvGroups = new List<OLVGroup>();
        private readonly HashSet<object> disabled = new HashSet<object>();
        private readonly BaseRenderer defaultRenderer = new BaseRenderer();
        private readonly BaseRenderer checkRenderer = new OlvCheckBoxRenderer();
        private CellEditEventArgs editing;
        private bool filling, selectionPosted, showGroups = true;
        private int rowHeight = -1;

        public event CellEditEventHandler CellEditStarting;
        public event CellEditEventHandler CellEditValidating;
        public event CellEditEventHandler CellEditFinishing;
        public event EventHandler<ItemsChangedEventArgs> ItemsChanged;
        public event EventHandler<CreateGroupsEventArgs> BeforeCreatingGroups;
        public event EventHandler<CreateGroupsEventArgs> AfterCreatingGroups;
        public event EventHandler<OlvDropEventArgs> CanDrop;
        /// <summary>Raised once after a run of selection changes.</summary>
        public event EventHandler SelectionChanged;

        public ObjectListView()
        {
            View = View.Details;
            FullRowSelect = true;
            base.OwnerDraw = true;
            AllColumns = new List<OLVColumn>();
        }

        #region Properties

        /// <summary>Every column, shown or not; Columns holds the shown ones (see RebuildColumns).</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<OLVColumn> AllColumns { get; private set; }

        [Browsable(false)]
        public virtual IEnumerable Objects
        {
            get { return new ArrayList(objects); }
            set { SetObjects(value); }
        }

        public OLVColumn PrimarySortColumn { get; set; }
        public SortOrder PrimarySortOrder { get; set; } = SortOrder.Ascending;
        public OLVColumn SecondarySortColumn { get; set; }
        public SortOrder SecondarySortOrder { get; set; } = SortOrder.Ascending;
        public OLVColumn LastSortColumn { get { return PrimarySortColumn; } set { PrimarySortColumn = value; } }
        public SortOrder LastSortOrder { get { return PrimarySortOrder; } set { PrimarySortOrder = value; } }
        /// <summary>Called instead of the built-in sort; it may set ListViewItemSorter.</summary>
        [Browsable(false)] public SortDelegate CustomSorter { get; set; }

        /// <summary>The initial sort order (the base ListView's own text sort is not used).</summary>
        public new SortOrder Sorting { get { return PrimarySortOrder; } set { if (value != SortOrder.None) PrimarySortOrder = value; } }

        public new bool ShowGroups { get { return showGroups; } set { showGroups = value; base.ShowGroups = value; } }
        public OLVColumn AlwaysGroupByColumn { get; set; }
        public SortOrder AlwaysGroupBySortOrder { get; set; } = SortOrder.None;
        public string GroupWithItemCountFormat { get; set; }
        public string GroupWithItemCountSingularFormat { get; set; }
        [Browsable(false)] public IList<OLVGroup> OLVGroups => olvGroups;

        [Browsable(false)] public IModelFilter ModelFilter { get { return modelFilter; } set { modelFilter = value; if (UseFiltering) BuildList(true); } }
        private IModelFilter modelFilter;
        public bool UseFiltering { get; set; }
        [Browsable(false)] public RowFormatterDelegate RowFormatter { get; set; }

        public CellEditActivateMode CellEditActivation { get; set; }
        public bool CellEditTabChangesRows { get; set; }
        public bool CellEditUseWholeCell { get; set; }

        public string CheckedAspectName { get; set; }
        [Browsable(false)] public CheckStatePutterDelegate CheckStatePutter { get; set; }

        public Color AlternateRowBackColor { get; set; } = Color.Empty;
        public bool UseAlternatingBackColors { get; set; }
        public Color SelectedBackColor { get; set; } = Color.Empty;
        public Color SelectedForeColor { get; set; } = Color.Empty;
        public Color UnfocusedSelectedBackColor { get; set; } = Color.Empty;
        public Color UnfocusedSelectedForeColor { get; set; } = Color.Empty;
        public bool UseHotItem { get; set; }
        [Browsable(false)] public HotItemStyle HotItemStyle { get; set; }
        public bool UseOverlays { get; set; }
        [Browsable(false)] public HeaderFormatStyle HeaderFormatStyle { get; set; }
        public bool HeaderUsesThemes { get; set; }
        public bool ShowImagesOnSubItems { get; set; }
        public bool SelectColumnsOnRightClick { get; set; } = true;
        public ColumnSelectBehaviour SelectColumnsOnRightClickBehaviour { get; set; }

        /// <summary>Rows are always drawn by the list (the base ListView's owner draw is on).</summary>
        public new bool OwnerDraw { get { return true; } set { } }
        /// <summary>The list holds its rows itself; the base ListView's virtual mode is not used.</summary>
        public new bool VirtualMode { get; set; }

        /// <summary>Row height, made by a small-image list of that height when the list has none.</summary>
        public int RowHeight
        {
            get { return rowHeight; }
            set
            {
                rowHeight = value;
                if (value > 0 && SmallImageList == null)
                    SmallImageList = new ImageList { ImageSize = new Size(1, Math.Min(value, 256)) };
            }
        }

        [Browsable(false)]
        public object SelectedObject
        {
            get { return SelectedIndices.Count == 1 ? GetModelObject(SelectedIndices[0]) : null; }
            set { SelectObject(value); }
        }

        [Browsable(false)]
        public IList SelectedObjects
        {
            get
            {
                ArrayList list = new ArrayList();
                foreach (int i in SelectedIndices) list.Add(GetModelObject(i));
                return list;
            }
        }

        [Browsable(false)]
        public int SelectedIndex
        {
            get { return SelectedIndices.Count == 1 ? SelectedIndices[0] : -1; }
            set { SelectedIndices.Clear(); if (value >= 0 && value < base.Items.Count) base.Items[value].Selected = true; }
        }

        [Browsable(false)]
        public OLVListItem SelectedItem
        {
            get { return SelectedIndices.Count == 1 ? GetItem(SelectedIndices[0]) : null; }
            set { SelectedIndices.Clear(); if (value != null) value.Selected = true; }
        }

        #endregion

        #region Objects

        public virtual void SetObjects(IEnumerable collection, bool preserveState = false)
        {
            int old = objects.Count;
            objects = collection == null ? new List<object>() : collection.Cast<object>().ToList();
            BuildList(preserveState);
            OnItemsChanged(old);
        }

        public void AddObjects(ICollection models)
        {
            int old = objects.Count;
            objects.AddRange(models.Cast<object>());
            BuildList(true);
            OnItemsChanged(old);
        }

        public void AddObject(object model) => AddObjects(new[] { model });

        public void ClearObjects() => SetObjects(null);

        public void RemoveObject(object model) => RemoveObjects(new[] { model });

        public virtual void RemoveObjects(ICollection models)
        {
            if (models == null) return;
            if (InvokeRequired) { Invoke(new MethodInvoker(() => RemoveObjects(models))); return; }
            int old = objects.Count;
            foreach (object m in models.Cast<object>().ToList())
            {
                objects.Remove(m);
                OLVListItem item = ModelToItem(m);
                if (item != null) base.Items.Remove(item);
            }
            OnItemsChanged(old);
        }

        /// <summary>Redraws the row of the object from its current values.</summary>
        public virtual void RefreshObject(object model)
        {
            if (InvokeRequired) { Invoke(new MethodInvoker(() => RefreshObject(model))); return; }
            OLVListItem item = ModelToItem(model);
            if (item == null) return;
            item.RowObject = model;
            FillItem(item);
            Invalidate(item.Bounds);
        }

        public void RefreshObjects(IList models)
        {
            foreach (object m in models) RefreshObject(m);
        }

        /// <summary>Refreshes the rows of objects already shown (matched by Equals) and adds the others; a row whose group key changed moves to its group.</summary>
        public virtual void UpdateObjects(ICollection models)
        {
            if (models == null) return;
            int old = objects.Count;
            bool added = false, regroup = false;
            foreach (object m in models)
            {
                int i = objects.IndexOf(m);
                if (i < 0) { objects.Add(m); added = true; continue; }
                OLVGroup group = ModelToItem(objects[i])?.Group2;
                regroup |= group != null && !Equals(group.Key, (AlwaysGroupByColumn ?? PrimarySortColumn)?.GetGroupKey(m));
                objects[i] = m;
                RefreshObject(m);
            }
            if (added || regroup) BuildList(true);
            if (added) OnItemsChanged(old);
        }

        public virtual void UpdateObject(object model) => UpdateObjects(new[] { model });

        /// <summary>Greys out the objects' rows; they can no longer be checked or edited.</summary>
        public void DisableObjects(IEnumerable models)
        {
            foreach (object m in models) disabled.Add(m);
            BuildList(true);
        }

        public void EnableObjects(IEnumerable models)
        {
            foreach (object m in models) disabled.Remove(m);
            BuildList(true);
        }

        protected void OnItemsChanged(int oldCount)
        {
            ItemsChanged?.Invoke(this, new ItemsChangedEventArgs(oldCount, objects.Count));
        }

        public OLVListItem ModelToItem(object model)
        {
            if (model == null) return null;
            foreach (ListViewItem i in base.Items)
                if (i is OLVListItem o && Equals(o.RowObject, model)) return o;
            return null;
        }

        public OLVListItem GetItem(int index) => index >= 0 && index < base.Items.Count ? base.Items[index] as OLVListItem : null;

        public object GetModelObject(int index) => GetItem(index)?.RowObject;

        public void SelectObject(object model, bool setFocus = false)
        {
            SelectedIndices.Clear();
            OLVListItem item = ModelToItem(model);
            if (item == null) return;
            item.Selected = true;
            if (setFocus) { item.Focused = true; Focus(); }
        }

        public void SelectObjects(IList models)
        {
            SelectedIndices.Clear();
            if (models == null) return;
            foreach (object m in models)
            {
                OLVListItem item = ModelToItem(m);
                if (item != null) item.Selected = true;
            }
        }

        public void SelectAll()
        {
            foreach (ListViewItem i in base.Items) i.Selected = true;
        }

        public virtual void EnsureModelVisible(object model)
        {
            ModelToItem(model)?.EnsureVisible();
        }

        #endregion

        #region Columns, sorting, grouping

        public OLVColumn GetColumn(int index) => index >= 0 && index < Columns.Count ? Columns[index] as OLVColumn : null;

        public OLVColumn GetColumn(string name) =>
            AllColumns.FirstOrDefault(c => c.Name == name) ?? AllColumns.FirstOrDefault(c => c.Text == name);

        /// <summary>Shows the columns of AllColumns whose IsVisible is set, in their order.</summary>
        public void RebuildColumns()
        {
            BeginUpdate();
            Columns.Clear();
            foreach (OLVColumn c in AllColumns.Where(c => c.IsVisible))
                Columns.Add(c);
            BuildList(true);
            EndUpdate();
        }

        public new void Sort() => BuildList(true);

        public void Sort(OLVColumn column, SortOrder order = SortOrder.Ascending)
        {
            PrimarySortColumn = column;
            PrimarySortOrder = order;
            BuildList(true);
        }

        protected virtual void SortModels(List<object> models)
        {
            if (PrimarySortColumn != null && PrimarySortOrder != SortOrder.None)
                StableSort(models, new ModelObjectComparer(PrimarySortColumn, PrimarySortOrder, SecondarySortColumn, SecondarySortOrder));
        }

        protected static void StableSort(List<object> models, IComparer<object> comparer)
        {
            List<object> sorted = models.Select((m, i) => new { m, i }).OrderBy(p => p.m, comparer).ThenBy(p => p.i).Select(p => p.m).ToList();
            models.Clear();
            models.AddRange(sorted);
        }

        /// <summary>The rows to show, in order, each with its tree level.</summary>
        protected virtual List<KeyValuePair<object, int>> ArrangeRows()
        {
            List<object> rows = objects.Where(PassesFilter).ToList();
            SortModels(rows);
            return rows.Select(r => new KeyValuePair<object, int>(r, 0)).ToList();
        }

        protected bool PassesFilter(object model) => !UseFiltering || modelFilter == null || modelFilter.Filter(model);

        protected virtual bool CanGroup => true;

        /// <summary>Rebuilds every row from the objects: filter, sort, group, fill.</summary>
        internal void BuildList(bool preserveState)
        {
            if (IsDisposed) return;
            if (InvokeRequired) { Invoke(new MethodInvoker(() => BuildList(preserveState))); return; }
            FinishCellEdit(false);
            IList selected = preserveState ? SelectedObjects : null;
            object focused = preserveState ? (FocusedItem as OLVListItem)?.RowObject : null;
            OLVColumn groupBy = showGroups && CanGroup ? (AlwaysGroupByColumn ?? PrimarySortColumn) : null;
            CreateGroupsEventArgs groupArgs = null;
            if (groupBy != null)
            {
                groupArgs = new CreateGroupsEventArgs(new GroupingParameters
                {
                    GroupByColumn = groupBy,
                    GroupByOrder = AlwaysGroupBySortOrder != SortOrder.None ? AlwaysGroupBySortOrder : PrimarySortOrder,
                    PrimarySort = PrimarySortColumn,
                    PrimarySortOrder = PrimarySortOrder
                });
                BeforeCreatingGroups?.Invoke(this, groupArgs);
                if (groupArgs.Canceled) groupBy = null;
            }
            List<KeyValuePair<object, int>> rows = ArrangeRows();

            BeginUpdate();
            filling = true;
            try
            {
                ListViewItemSorter = null;
                base.Items.Clear();
                Groups.Clear();
                List<OLVGroup> oldGroups = olvGroups.ToList();
                olvGroups.Clear();
                List<OLVListItem> items = new List<OLVListItem>();
                if (groupBy != null)
                {
                    List<OLVGroup> groups = new List<OLVGroup>();
                    foreach (var row in rows)
                    {
                        object key = groupBy.GetGroupKey(row.Key);
                        OLVGroup g = groups.FirstOrDefault(x => Equals(x.Key, key));
                        if (g == null)
                        {
                            g = new OLVGroup(key, groupBy.ConvertGroupKeyToTitle(key));
                            OLVGroup before = oldGroups.FirstOrDefault(x => Equals(x.Key, key));
                            if (preserveState && before != null) g.Collapsed = before.Collapsed;
                            groups.Add(g);
                        }
                        g.Models.Add(row.Key);
                    }
                    SortOrder go = groupArgs.Parameters.GroupByOrder;
                    if (go != SortOrder.None)
                        groups = groups.OrderBy(g => g.Key, Comparer<object>.Create((a, b) => CompareKeys(a, b) * (go == SortOrder.Descending ? -1 : 1))).ToList();
                    foreach (OLVGroup g in groups)
                    {
                        g.Owner = this;
                        int n = g.Models.Count;
                        string fmt = n == 1 && GroupWithItemCountSingularFormat != null ? GroupWithItemCountSingularFormat : GroupWithItemCountFormat ?? "{0} [{1} items]";
                        ListViewGroup lvg = new ListViewGroup(string.Format(fmt, g.Header, n));
                        Groups.Add(lvg);
                        olvGroups.Add(g);
                        if (g.Collapsed) continue;
                        foreach (object m in g.Models)
                            items.Add(new OLVListItem(m) { Group2 = g, Group = lvg });
                    }
                }
                else
                    items.AddRange(rows.Select(r => new OLVListItem(r.Key) { IndentLevel = r.Value }));

                for (int i = 0; i < items.Count; i++)
                {
                    if (UseAlternatingBackColors && i % 2 == 1 && !AlternateRowBackColor.IsEmpty) items[i].BackColor = AlternateRowBackColor;
                    FillItem(items[i]);
                }
                base.Items.AddRange(items.ToArray());
                if (groupArgs != null)
                {
                    groupArgs.Groups = olvGroups;
                    AfterCreatingGroups?.Invoke(this, groupArgs);
                }
                if (CustomSorter != null && PrimarySortColumn != null)
                    CustomSorter(PrimarySortColumn, PrimarySortOrder);
            }
            finally
            {
                filling = false;
                EndUpdate();
            }
            if (selected != null && selected.Count > 0) SelectObjects(selected);
            OLVListItem f = ModelToItem(focused);
            if (f != null) f.Focused = true;
            FitFreeSpace();
        }

        private static int CompareKeys(object a, object b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a.GetType() == b.GetType() && a is IComparable c) return c.CompareTo(b);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>Writes the row's cells from its object.</summary>
        protected void FillItem(OLVListItem item)
        {
            bool was = filling;
            filling = true;
            try
            {
                object row = item.RowObject;
                item.SubItems.Clear();
                if (Columns.Count == 0) item.Text = row?.ToString() ?? "";
                for (int i = 0; i < Columns.Count; i++)
                {
                    OLVColumn col = GetColumn(i);
                    string text = col != null ? col.GetStringValue(row) : "";
                    if (i == 0) item.SubItems[0] = new OLVListSubItem(text); else item.SubItems.Add(new OLVListSubItem(text));
                }
                object image = Columns.Count > 0 ? GetColumn(0)?.GetImage(row) : null;
                if (image is int idx) item.ImageIndex = idx;
                else if (image is string key) item.ImageKey = key;
                else item.ImageIndex = -1;
                if (CheckBoxes && !string.IsNullOrEmpty(CheckedAspectName))
                    item.Checked = OLVColumn.GetPath(row, CheckedAspectName) is bool b && b;
                item.Enabled = row == null || !disabled.Contains(row);
                if (!item.Enabled) item.ForeColor = SystemColors.GrayText;
                if (ShowItemToolTips) item.ToolTipText = item.Text;
                RowFormatter?.Invoke(item);
            }
            finally { filling = was; }
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);
            OLVColumn col = GetColumn(e.Column);
            if (col == null || !col.Sortable) return;
            PrimarySortOrder = col == PrimarySortColumn && PrimarySortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            PrimarySortColumn = col;
            BuildList(true);
        }

        /// <summary>Shares the list's free width among the columns that fill free space.</summary>
        private void FitFreeSpace()
        {
            List<OLVColumn> fill = Columns.OfType<OLVColumn>().Where(c => c.FillsFreeSpace).ToList();
            if (fill.Count == 0) return;
            int fixedWidth = Columns.OfType<ColumnHeader>().Where(c => !(c is OLVColumn o && o.FillsFreeSpace)).Sum(c => c.Width);
            int free = Math.Max(0, ClientSize.Width - fixedWidth) / fill.Count;
            foreach (OLVColumn c in fill)
            {
                int w = Math.Max(free, c.MinimumWidth > 0 ? c.MinimumWidth : 20);
                if (c.MaximumWidth > 0) w = Math.Min(w, c.MaximumWidth);
                if (c.Width != w) c.Width = w;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            FitFreeSpace();
        }

        protected override void OnColumnWidthChanging(ColumnWidthChangingEventArgs e)
        {
            OLVColumn c = GetColumn(e.ColumnIndex);
            if (c != null)
            {
                if (c.MinimumWidth > 0 && e.NewWidth < c.MinimumWidth) e.NewWidth = c.MinimumWidth;
                if (c.MaximumWidth > 0 && e.NewWidth > c.MaximumWidth) e.NewWidth = c.MaximumWidth;
            }
            base.OnColumnWidthChanging(e);
        }

        #endregion

        #region State

        /// <summary>The column layout and sort as bytes, for RestoreState.</summary>
        public byte[] SaveState()
        {
            StringBuilder sb = new StringBuilder("OLV1\n");
            sb.Append(AllColumns.IndexOf(PrimarySortColumn)).Append('\n').Append((int)PrimarySortOrder).Append('\n');
            sb.Append(showGroups ? 1 : 0).Append('\n').Append(AllColumns.Count).Append('\n');
            foreach (OLVColumn c in AllColumns)
                sb.Append(c.IsVisible ? 1 : 0).Append(',').Append(c.Width).Append('\n');
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        /// <summary>Applies what SaveState returned; false when it does not fit these columns.</summary>
        public bool RestoreState(byte[] state)
        {
            try
            {
                string[] lines = Encoding.UTF8.GetString(state).Split('\n');
                if (lines[0] != "OLV1" || int.Parse(lines[4]) != AllColumns.Count) return false;
                int sortIndex = int.Parse(lines[1]);
                PrimarySortColumn = sortIndex >= 0 && sortIndex < AllColumns.Count ? AllColumns[sortIndex] : null;
                PrimarySortOrder = (SortOrder)int.Parse(lines[2]);
                ShowGroups = lines[3] == "1";
                for (int i = 0; i < AllColumns.Count; i++)
                {
                    string[] p = lines[5 + i].Split(',');
                    AllColumns[i].IsVisible = p[0] == "1";
                    AllColumns[i].Width = int.Parse(p[1]);
                }
                RebuildColumns();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Drawing

        /// <summary>An Image, or an index or key into SmallImageList, as an Image.</summary>
        internal Image ResolveImage(object selector)
        {
            if (selector is Image img) return img;
            if (SmallImageList == null) return null;
            if (selector is int i) return i >= 0 && i < SmallImageList.Images.Count ? SmallImageList.Images[i] : null;
            if (selector is string key) return SmallImageList.Images.ContainsKey(key) ? SmallImageList.Images[key] : null;
            return null;
        }

        /// <summary>The renderer for a cell, or null where the ListView draws it itself.</summary>
        protected virtual BaseRenderer GetRenderer(OLVListItem item, OLVColumn col, int columnIndex)
        {
            if (col.Renderer != null) return col.Renderer;
            if (col.CheckBoxes) return checkRenderer;
            object image = col.GetImage(item.RowObject);
            if (image is Image || (columnIndex > 0 && image != null) || !SelectedBackColor.IsEmpty || !item.Enabled)
                return defaultRenderer;
            return null;
        }

        internal Rectangle CellBounds(OLVListItem item, int columnIndex)
        {
            if (columnIndex == 0 || item.SubItems.Count <= columnIndex)
            {
                Rectangle r = item.Bounds;
                return new Rectangle(r.X, r.Y, Columns.Count > 0 ? Columns[0].Width : r.Width, r.Height);
            }
            return item.SubItems[columnIndex].Bounds;
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            if (HeaderFormatStyle == null) { e.DrawDefault = true; base.OnDrawColumnHeader(e); return; }
            HeaderStateStyle s = HeaderFormatStyle.Normal ?? new HeaderStateStyle { BackColor = SystemColors.Control, ForeColor = SystemColors.ControlText };
            using (Brush b = new SolidBrush(s.BackColor)) e.Graphics.FillRectangle(b, e.Bounds);
            e.Graphics.DrawLine(SystemPens.ControlDark, e.Bounds.Right - 1, e.Bounds.Top + 2, e.Bounds.Right - 1, e.Bounds.Bottom - 3);
            OLVColumn col = e.Header as OLVColumn;
            HorizontalAlignment a = col?.HeaderTextAlign ?? e.Header.TextAlign;
            TextFormatFlags f = (a == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter : a == HorizontalAlignment.Right ? TextFormatFlags.Right : TextFormatFlags.Left)
                | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis;
            if (col == null || col.ShowTextInHeader)
                TextRenderer.DrawText(e.Graphics, e.Header.Text, s.Font ?? Font, Rectangle.Inflate(e.Bounds, -4, 0), s.ForeColor, f);
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            e.DrawDefault = View != View.Details;
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            OLVListItem item = e.Item as OLVListItem;
            OLVColumn col = GetColumn(e.ColumnIndex);
            BaseRenderer r = item == null || col == null ? null : GetRenderer(item, col, e.ColumnIndex);
            if (r == null) { e.DrawDefault = true; base.OnDrawSubItem(e); return; }
            r.ListView = this;
            r.ListItem = item;
            r.Column = col;
            r.Render(e.Graphics, CellBounds(item, e.ColumnIndex));
            if (UseHotItem && HotItemStyle?.Decoration != null && hotItem == item && e.ColumnIndex == Columns.Count - 1)
                HotItemStyle.Decoration.Draw(e.Graphics, item.Bounds);
            base.OnDrawSubItem(e);
        }

        private OLVListItem hotItem;

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!UseHotItem) return;
            OLVListItem now = GetItemAt(e.X, e.Y) as OLVListItem;
            if (now == hotItem) return;
            if (hotItem != null && hotItem.ListView == this) Invalidate(hotItem.Bounds);
            hotItem = now;
            if (now != null) Invalidate(now.Bounds);
        }

        #endregion

        #region Mouse, keys, hit testing

        public OlvListViewHitTestInfo OlvHitTest(int x, int y)
        {
            // Mono's HitTest refuses a point left of or above the list; the real control answers no hit there.
            ListViewHitTestInfo h = x < 0 || y < 0 ? new ListViewHitTestInfo(null, null, ListViewHitTestLocations.None) : HitTest(x, y);
            OlvListViewHitTestInfo info = new OlvListViewHitTestInfo { Item = h.Item as OLVListItem, SubItem = h.SubItem, Location = h.Location };
            if (h.Item != null && h.SubItem != null)
            {
                info.ColumnIndex = h.Item.SubItems.IndexOf(h.SubItem);
                info.Column = GetColumn(info.ColumnIndex);
            }
            return info;
        }

        private bool HandleRendererClick(MouseEventArgs e)
        {
            OlvListViewHitTestInfo hit = OlvHitTest(e.X, e.Y);
            if (hit.Item == null || hit.Column == null) return false;
            BaseRenderer r = GetRenderer(hit.Item, hit.Column, hit.ColumnIndex);
            if (r == null) return false;
            r.ListView = this; r.ListItem = hit.Item; r.Column = hit.Column;
            return r.HandleClick(CellBounds(hit.Item, hit.ColumnIndex), e.Location);
        }

        private object clickedSelected;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (editing != null) FinishCellEdit(true);
            OLVListItem under = GetItemAt(e.X, e.Y) as OLVListItem;
            clickedSelected = under != null && under.Selected ? under.RowObject : null;
            if (e.Button == MouseButtons.Left && HandleRendererClick(e)) return;
            base.OnMouseDown(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left || CellEditActivation != CellEditActivateMode.SingleClick) return;
            // A click edits a cell of a row that was already selected, or any cell but the first.
            OlvListViewHitTestInfo hit = OlvHitTest(e.X, e.Y);
            if (hit.Item != null && hit.ColumnIndex >= 0 && (hit.ColumnIndex > 0 || Equals(clickedSelected, hit.RowObject)))
                StartCellEdit(hit.Item, hit.ColumnIndex);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Button != MouseButtons.Left || CellEditActivation != CellEditActivateMode.DoubleClick) return;
            OlvListViewHitTestInfo hit = OlvHitTest(e.X, e.Y);
            if (hit.Item != null && hit.ColumnIndex >= 0) StartCellEdit(hit.Item, hit.ColumnIndex);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F2 && CellEditActivation != CellEditActivateMode.None && SelectedItem != null)
            {
                EditModel(SelectedItem.RowObject);
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnItemCheck(ItemCheckEventArgs e)
        {
            if (!filling && GetItem(e.Index) is OLVListItem item)
            {
                if (!item.Enabled) e.NewValue = e.CurrentValue;
                else if (CheckStatePutter != null) e.NewValue = CheckStatePutter(item.RowObject, e.NewValue);
                else if (!string.IsNullOrEmpty(CheckedAspectName))
                    new OLVColumn { AspectName = CheckedAspectName }.PutValue(item.RowObject, e.NewValue == CheckState.Checked);
            }
            base.OnItemCheck(e);
        }

        protected override void OnItemChecked(ItemCheckedEventArgs e)
        {
            if (!filling) base.OnItemChecked(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (filling) return;
            base.OnSelectedIndexChanged(e);
            if (selectionPosted || !IsHandleCreated) { if (!IsHandleCreated) SelectionChanged?.Invoke(this, EventArgs.Empty); return; }
            selectionPosted = true;
            BeginInvoke(new MethodInvoker(() => { selectionPosted = false; SelectionChanged?.Invoke(this, EventArgs.Empty); }));
        }

        protected override void OnItemSelectionChanged(ListViewItemSelectionChangedEventArgs e)
        {
            if (e.IsSelected && e.Item is OLVListItem o && !o.Enabled) { e.Item.Selected = false; return; }
            base.OnItemSelectionChanged(e);
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            RaiseCanDrop(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            RaiseCanDrop(e);
        }

        private void RaiseCanDrop(DragEventArgs e)
        {
            if (CanDrop == null) return;
            Point p = PointToClient(new Point(e.X, e.Y));
            OlvDropEventArgs args = new OlvDropEventArgs
            {
                DataObject = e.Data,
                DropTargetItem = GetItemAt(p.X, p.Y) as OLVListItem,
                ListView = this,
                MouseLocation = p,
                Effect = DragDropEffects.None
            };
            CanDrop(this, args);
            e.Effect = args.Effect;
        }

        #endregion

        #region Cell editing

        /// <summary>Starts editing the first editable cell of the object's row.</summary>
        public void EditModel(object model)
        {
            OLVListItem item = ModelToItem(model);
            if (item == null) return;
            for (int i = 0; i < Columns.Count; i++)
                if (CanEdit(item, GetColumn(i))) { StartCellEdit(item, i); return; }
        }

        private bool CanEdit(OLVListItem item, OLVColumn col) =>
            col != null && item != null && item.Enabled && col.IsEditable && CellEditActivation != CellEditActivateMode.None
            && (col.AspectPutter != null || !string.IsNullOrEmpty(col.AspectName));

        /// <summary>Puts an editor over the cell; Enter or leaving it commits, Escape cancels.</summary>
        public void StartCellEdit(OLVListItem item, int subItemIndex)
        {
            FinishCellEdit(true);
            OLVColumn col = GetColumn(subItemIndex);
            if (!CanEdit(item, col)) return;
            item.EnsureVisible();
            Rectangle r = CellBounds(item, subItemIndex);
            object value = col.GetValue(item.RowObject);
            Type type = col.GetAspectType(item.RowObject) ?? typeof(string);
            Control editor = EditorRegistry.Create(type);
            if (editor != null)
            {
                if (editor is CheckBox rc) rc.Checked = value is bool rb && rb;
                else editor.Text = col.GetStringValue(item.RowObject);
            }
            else if (type == typeof(bool))
                editor = new CheckBox { Checked = value is bool b && b, BackColor = SystemColors.Window };
            else if (type.IsEnum)
            {
                ComboBox cb = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                cb.Items.AddRange(Enum.GetValues(type).Cast<object>().ToArray());
                cb.SelectedItem = value;
                editor = cb;
            }
            else if (type == typeof(int) || type == typeof(short) || type == typeof(long) || type == typeof(decimal) || type == typeof(byte))
                editor = new NumericUpDown { Minimum = type == typeof(byte) ? 0 : int.MinValue, Maximum = type == typeof(byte) ? 255 : int.MaxValue, Value = Convert.ToDecimal(value ?? 0) };
            else
                editor = new TextBox { Text = col.GetStringValue(item.RowObject) };
            editor.Font = Font;
            CellEditEventArgs args = new CellEditEventArgs(col, editor, r, item, subItemIndex);
            CellEditStarting?.Invoke(this, args);
            if (args.Cancel) { editor.Dispose(); return; }
            editing = args;
            args.Control.Bounds = r;
            args.Control.Tag = type;
            Controls.Add(args.Control);
            args.Control.KeyDown += EditorKeyDown;
            args.Control.Leave += (s, e) => { if (editing != null && editing.Control == s) FinishCellEdit(true); };
            args.Control.Focus();
            (args.Control as TextBox)?.SelectAll();
        }

        private void EditorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter) { e.Handled = e.SuppressKeyPress = true; FinishCellEdit(true); }
            else if (e.KeyCode == Keys.Escape) { e.Handled = e.SuppressKeyPress = true; FinishCellEdit(false); }
            else if (e.KeyCode == Keys.Tab && editing != null)
            {
                e.Handled = e.SuppressKeyPress = true;
                OLVListItem item = editing.ListViewItem;
                int next = editing.SubItemIndex + (e.Shift ? -1 : 1);
                FinishCellEdit(true);
                if (CellEditTabChangesRows && (next >= Columns.Count || next < 0) && item.ListView == this)
                {
                    item = GetItem(item.Index + (e.Shift ? -1 : 1));
                    next = e.Shift ? Columns.Count - 1 : 0;
                }
                if (item != null && item.ListView == this && next >= 0 && next < Columns.Count) StartCellEdit(item, next);
            }
        }

        /// <summary>Ends the current edit; a commit is checked by CellEditValidating and CellEditFinishing before the value is written.</summary>
        public void FinishCellEdit(bool commit)
        {
            CellEditEventArgs args = editing;
            if (args == null) return;
            editing = null;
            if (commit)
            {
                try { args.NewValue = EditorValue(args.Control); }
                catch (Exception) { args.NewValue = args.Value; }
                CellEditValidating?.Invoke(this, args);
                if (args.Cancel) { args.Cancel = false; editing = args; args.Control.Focus(); return; }
            }
            else
            {
                args.NewValue = args.Value;
                args.Cancel = true;
            }
            CellEditFinishing?.Invoke(this, args);
            if (!args.Cancel) args.Column.PutValue(args.RowObject, args.NewValue);
            Control c = args.Control;
            Controls.Remove(c);
            c.Dispose();
            RefreshObject(args.RowObject);
            if (!IsDisposed) Focus();
        }

        private static object EditorValue(Control c)
        {
            Type type = c.Tag as Type ?? typeof(string);
            if (c is CheckBox cb) return cb.Checked;
            if (c is ComboBox combo) return combo.SelectedItem;
            if (c is NumericUpDown n) return OLVColumn.ConvertTo(n.Value, type);
            return type == typeof(string) ? c.Text : OLVColumn.ConvertTo(c.Text, type);
        }

        #endregion
    }

    /// <summary>Sorts the objects of a FastObjectListView (by its primary sort column).</summary>
    public interface IVirtualListDataSource
    {
        void Sort(List<object> models, OLVColumn column, SortOrder order);
    }

    /// <summary>The default source: sorts by the one column asked for.</summary>
    public class FastObjectListDataSource : IVirtualListDataSource
    {
        protected readonly FastObjectListView listView;

        public FastObjectListDataSource(FastObjectListView listView) { this.listView = listView; }

        public virtual void Sort(List<object> models, OLVColumn column, SortOrder order)
        {
            if (column != null && order != SortOrder.None)
                StableSort(models, new ModelObjectComparer(column, order));
        }

        protected static void StableSort(List<object> models, IComparer<object> comparer)
        {
            List<object> sorted = models.Select((m, i) => new { m, i }).OrderBy(p => p.m, comparer).ThenBy(p => p.i).Select(p => p.m).ToList();
            models.Clear();
            models.AddRange(sorted);
        }
    }

    /// <summary>An ObjectListView whose sorting is done by a replaceable data source.</summary>
    public class FastObjectListView : ObjectListView
    {
        private IVirtualListDataSource dataSource;

        public FastObjectListView()
        {
            dataSource = new FastObjectListDataSource(this);
        }

        [Browsable(false)]
        public IVirtualListDataSource VirtualListDataSource
        {
            get { return dataSource; }
            set { dataSource = value ?? new FastObjectListDataSource(this); }
        }

        protected override void SortModels(List<object> models)
        {
            dataSource.Sort(models, PrimarySortColumn, PrimarySortOrder);
        }
    }
}
