// Stand-in for the ObjectListView tree list (outside code), written from its callers: an
// ObjectListView whose objects are the roots of a tree. A branch's children come from
// ChildrenGetter when it is first expanded and are kept until the branch is refreshed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Brimelio.Controls
{
    public class TreeListView : ObjectListView
    {
        private readonly HashSet<object> expanded = new HashSet<object>();
        private readonly Dictionary<object, List<object>> children = new Dictionary<object, List<object>>();
        private readonly Dictionary<object, object> parents = new Dictionary<object, object>();
        private TreeRenderer treeRenderer = new TreeRenderer();

        public TreeListView()
        {
            ShowGroups = false;
        }

        [Browsable(false)] public CanExpandGetterDelegate CanExpandGetter { get; set; }
        [Browsable(false)] public ChildrenGetterDelegate ChildrenGetter { get; set; }

        [Browsable(false)]
        public TreeRenderer TreeColumnRenderer
        {
            get { return treeRenderer; }
            set { treeRenderer = value ?? new TreeRenderer(); Invalidate(); }
        }

        /// <summary>The root objects.</summary>
        [Browsable(false)]
        public IEnumerable Roots
        {
            get { return Objects; }
            set { SetObjects(value); }
        }

        protected override bool CanGroup => false;

        public override void SetObjects(IEnumerable collection, bool preserveState = false)
        {
            children.Clear();
            parents.Clear();
            if (!preserveState) expanded.Clear();
            base.SetObjects(collection, preserveState);
        }

        public bool CanExpand(object model) => model != null && CanExpandGetter != null && CanExpandGetter(model);

        public bool IsExpanded(object model) => model != null && expanded.Contains(model);

        public object GetParent(object model)
        {
            object p;
            return model != null && parents.TryGetValue(model, out p) ? p : null;
        }

        public IEnumerable GetChildren(object model) => ChildrenOf(model);

        public void Expand(object model)
        {
            if (!CanExpand(model) || expanded.Contains(model)) return;
            expanded.Add(model);
            BuildList(true);
        }

        public void Collapse(object model)
        {
            if (!expanded.Remove(model)) return;
            BuildList(true);
        }

        public void ExpandAll()
        {
            Stack<object> todo = new Stack<object>(objects);
            while (todo.Count > 0)
            {
                object m = todo.Pop();
                if (!CanExpand(m) || !expanded.Add(m)) continue;
                foreach (object c in ChildrenOf(m)) todo.Push(c);
            }
            BuildList(true);
        }

        public void CollapseAll()
        {
            expanded.Clear();
            BuildList(true);
        }

        public void ToggleExpansion(object model)
        {
            if (IsExpanded(model)) Collapse(model); else Expand(model);
        }

        private List<object> ChildrenOf(object model)
        {
            List<object> list;
            if (!children.TryGetValue(model, out list))
            {
                IEnumerable got = ChildrenGetter?.Invoke(model);
                list = got == null ? new List<object>() : got.Cast<object>().ToList();
                children[model] = list;
            }
            foreach (object c in list) parents[c] = model;
            return list;
        }

        protected override List<KeyValuePair<object, int>> ArrangeRows()
        {
            List<KeyValuePair<object, int>> rows = new List<KeyValuePair<object, int>>();
            Add(rows, objects, 0);
            return rows;
        }

        private void Add(List<KeyValuePair<object, int>> rows, List<object> level, int depth)
        {
            List<object> sorted = level.Where(PassesFilter).ToList();
            SortModels(sorted);
            foreach (object m in sorted)
            {
                rows.Add(new KeyValuePair<object, int>(m, depth));
                if (expanded.Contains(m) && CanExpand(m))
                    Add(rows, ChildrenOf(m), depth + 1);
            }
        }

        /// <summary>Re-reads the object's children and redraws its branch.</summary>
        public override void RefreshObject(object model)
        {
            if (InvokeRequired) { Invoke(new MethodInvoker(() => RefreshObject(model))); return; }
            if (model != null) children.Remove(model);
            BuildList(true);
        }

        public override void UpdateObjects(ICollection models)
        {
            foreach (object m in models)
            {
                int i = objects.IndexOf(m);
                if (i >= 0) objects[i] = m;
                else if (GetParent(m) == null) objects.Add(m);
                children.Remove(m);
            }
            BuildList(true);
        }

        /// <summary>Removes the objects from the roots or from their parent's branch.</summary>
        public override void RemoveObjects(ICollection models)
        {
            if (models == null) return;
            int old = objects.Count;
            foreach (object m in models.Cast<object>().ToList())
            {
                object parent = GetParent(m);
                List<object> siblings;
                if (parent != null && children.TryGetValue(parent, out siblings)) siblings.Remove(m);
                objects.Remove(m);
                children.Remove(m);
                expanded.Remove(m);
                parents.Remove(m);
            }
            BuildList(true);
            OnItemsChanged(old);
        }

        /// <summary>Expands the object's ancestors so its row exists, then scrolls to it.</summary>
        public override void EnsureModelVisible(object model)
        {
            List<object> chain = new List<object>();
            for (object p = GetParent(model); p != null; p = GetParent(p)) chain.Add(p);
            bool changed = false;
            foreach (object p in chain) changed |= expanded.Add(p);
            if (changed) BuildList(true);
            base.EnsureModelVisible(model);
        }

        protected override BaseRenderer GetRenderer(OLVListItem item, OLVColumn col, int columnIndex)
        {
            if (columnIndex == 0 && col.Renderer == null) return treeRenderer;
            return base.GetRenderer(item, col, columnIndex);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            object m = SelectedObject;
            if (m != null && e.KeyCode == Keys.Right && CanExpand(m) && !IsExpanded(m)) { Expand(m); e.Handled = true; }
            else if (m != null && e.KeyCode == Keys.Left)
            {
                if (IsExpanded(m)) Collapse(m);
                else if (GetParent(m) != null) SelectObject(GetParent(m), true);
                e.Handled = true;
            }
            if (!e.Handled) base.OnKeyDown(e);
        }
    }
}
