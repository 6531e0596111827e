using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Brimelio.Controls
{
    /// <summary>What is dragged between the console's views: who sent it, the group it came from, and the items.</summary>
    public class TzDragData
    {
        public TzDragData(object sender, int sourceId, object data)
        {
            Sender = sender;
            SourceID = sourceId;
            Data = data;
        }

        public object Sender { get; private set; }
        public int SourceID { get; private set; }
        public object Data { get; private set; }
    }

    /// <summary>
    /// A tree of id-keyed nodes (the id is the node's Name, its object the Tag). A right click
    /// highlights the clicked node without making it the current one: RevertSelectedNode puts
    /// the highlight back on PreviouslySelectedNode. Dragging a node sends a TzDragData.
    /// </summary>
    public class TzTreeView : TreeView
    {
        public TzTreeView()
        {
            HideSelection = false;
            ShowNodeToolTips = true;
        }

        public TreeNode RightClickedNode { get; set; }
        public TreeNode PreviouslySelectedNode { get; set; }

        public int RightClickedNodeId => IdOf(RightClickedNode);

        public int SelectedNodeId
        {
            get { return IdOf(SelectedNode); }
            set { SelectNode(value); }
        }

        private static int IdOf(TreeNode node)
        {
            int id;
            return node != null && int.TryParse(node.Name, out id) ? id : -1;
        }

        public TreeNode FindNode(int id) => TreeViewNodes.FindNode(this, id);

        public T GetNodeObject<T>(int id) where T : class
        {
            return FindNode(id)?.Tag as T;
        }

        public void SetNodeObject(int id, object obj)
        {
            TreeNode node = FindNode(id);
            if (node != null) node.Tag = obj;
        }

        public T GetRightClickedObject<T>() where T : class
        {
            return RightClickedNode?.Tag as T;
        }

        /// <summary>Ids of the node's ancestors, nearest first; null when the node is not in the tree.</summary>
        public List<int> GetNodeAncestorIds(int id)
        {
            TreeNode node = FindNode(id);
            if (node == null) return null;
            List<int> ids = new List<int>();
            for (TreeNode n = node.Parent; n != null; n = n.Parent)
                ids.Add(IdOf(n));
            return ids;
        }

        public void ClearNodes()
        {
            RightClickedNode = PreviouslySelectedNode = null;
            Nodes.Clear();
        }

        public void SelectNode(int id)
        {
            TreeNode node = FindNode(id);
            if (node == null) return;
            SelectedNode = node;
            PreviouslySelectedNode = node;
        }

        public void RevertSelectedNode()
        {
            if (PreviouslySelectedNode != null && PreviouslySelectedNode.TreeView == this && SelectedNode != PreviouslySelectedNode)
                SelectedNode = PreviouslySelectedNode;
        }

        public void SortTreeView()
        {
            TreeNode selected = SelectedNode;
            Sort();
            if (selected != null && selected.TreeView == this) SelectedNode = selected;
        }

        public void UpdateTreeView()
        {
            BeginUpdate();
            EndUpdate();
            Refresh();
        }

        private bool rightClickSelecting;

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            // Every selection but the right-click highlight becomes the current node.
            if (!rightClickSelecting)
                PreviouslySelectedNode = e.Node;
            base.OnAfterSelect(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            TreeNode node = GetNodeAt(e.Location);
            if (e.Button == MouseButtons.Right)
            {
                if (PreviouslySelectedNode == null) PreviouslySelectedNode = SelectedNode;
                RightClickedNode = node;
                if (node != null)
                {
                    rightClickSelecting = true;
                    try { SelectedNode = node; }
                    finally { rightClickSelecting = false; }
                }
            }
            else
                RightClickedNode = null;
            base.OnMouseDown(e);
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            if (e.Item is TreeNode node)
                DoDragDrop(new TzDragData(this, IdOf(node), node), DragDropEffects.Move | DragDropEffects.Copy);
        }
    }

    /// <summary>
    /// Id-keyed node helpers for any TreeView (TzTreeView and plain trees alike): the id is the
    /// node's Name, its object the Tag.
    /// </summary>
    public static class TreeViewNodes
    {
        public static TreeNode FindNode(this TreeView tree, int id)
        {
            TreeNode[] found = tree.Nodes.Find(id.ToString(), true);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>Adds or updates a top-level node.</summary>
        public static TreeNode AddOrUpdateNode(this TreeView tree, int id, string name, int imageIndex, object obj, string toolTip)
        {
            return AddOrUpdate(tree, tree.Nodes, id, name, imageIndex, obj, toolTip);
        }

        /// <summary>Adds or updates a node under the parent with parentId; null when that parent is not in the tree.</summary>
        public static TreeNode AddOrUpdateNode(this TreeView tree, int parentId, int id, string name, int imageIndex, object obj, string toolTip)
        {
            TreeNode parent = tree.FindNode(parentId);
            return parent == null ? null : AddOrUpdate(tree, parent.Nodes, id, name, imageIndex, obj, toolTip);
        }

        private static TreeNode AddOrUpdate(TreeView tree, TreeNodeCollection into, int id, string name, int imageIndex, object obj, string toolTip)
        {
            TreeNode node = tree.FindNode(id);
            if (node == null)
                node = into.Add(id.ToString(), name);
            else if (!ReferenceEquals(node.Parent == null ? tree.Nodes : node.Parent.Nodes, into))
            {
                node.Remove();
                into.Add(node);
            }
            if (node.Text != name) node.Text = name;
            node.ImageIndex = node.SelectedImageIndex = imageIndex;
            node.Tag = obj;
            node.ToolTipText = toolTip ?? "";
            return node;
        }

        private static readonly ConditionalWeakTable<TreeView, HashSet<TreeNode>> noCheckBox = new ConditionalWeakTable<TreeView, HashSet<TreeNode>>();

        /// <summary>Takes the check box off the node with the id: it is hidden where the platform allows and can no longer be checked.</summary>
        public static void HideNodeCheckBox(this TreeView tree, int id)
        {
            TreeNode node = tree.FindNode(id);
            if (node == null) return;
            HashSet<TreeNode> set;
            if (!noCheckBox.TryGetValue(tree, out set))
            {
                set = new HashSet<TreeNode>();
                noCheckBox.Add(tree, set);
                tree.BeforeCheck += (s, e) => { if (set.Contains(e.Node)) e.Cancel = true; };
            }
            set.Add(node);
            node.Checked = false;
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && tree.IsHandleCreated)
            {
                TVITEM item = new TVITEM { mask = 0x8 /*TVIF_STATE*/, hItem = node.Handle, stateMask = 0xF000 /*TVIS_STATEIMAGEMASK*/, state = 0 };
                SendMessage(tree.Handle, 0x113F /*TVM_SETITEMW*/, IntPtr.Zero, ref item);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct TVITEM
        {
            public int mask;
            public IntPtr hItem;
            public int state;
            public int stateMask;
            public IntPtr pszText;
            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref TVITEM lParam);
    }

    /// <summary>
    /// A tree whose check boxes have a third, partly checked state: checking a node checks its
    /// whole subtree, and a parent shows Checked, Unchecked or Indeterminate from its children.
    /// </summary>
    public class TriStateTreeView : TreeView
    {
        public enum CheckState { Unchecked = 0, Checked = 1, Indeterminate = 2 }

        public TriStateTreeView()
        {
            StateImageList = new ImageList { ImageSize = new Size(16, 16) };
            foreach (CheckBoxState s in new[] { CheckBoxState.UncheckedNormal, CheckBoxState.CheckedNormal, CheckBoxState.MixedNormal })
            {
                Bitmap bmp = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    Rectangle box = new Rectangle(2, 2, 12, 12);
                    g.FillRectangle(Brushes.White, box);
                    g.DrawRectangle(Pens.DimGray, box);
                    if (s == CheckBoxState.CheckedNormal)
                        g.DrawLines(new Pen(Color.Black, 2), new[] { new Point(4, 8), new Point(7, 11), new Point(12, 4) });
                    else if (s == CheckBoxState.MixedNormal)
                        g.FillRectangle(Brushes.DimGray, 5, 5, 7, 7);
                }
                StateImageList.Images.Add(bmp);
            }
        }

        public CheckState GetChecked(TreeNode node)
        {
            return node.StateImageIndex < 0 ? CheckState.Unchecked : (CheckState)node.StateImageIndex;
        }

        public void SetChecked(TreeNode node, CheckState state)
        {
            InitStates(Nodes);
            SetSubtree(node, state);
            for (TreeNode p = node.Parent; p != null; p = p.Parent)
                p.StateImageIndex = (int)StateFromChildren(p);
        }

        /// <summary>Gives nodes added without a state an unchecked box.</summary>
        private static void InitStates(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                if (n.StateImageIndex < 0) n.StateImageIndex = (int)CheckState.Unchecked;
                InitStates(n.Nodes);
            }
        }

        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            InitStates(Nodes);
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            InitStates(e.Node.Nodes);
            base.OnBeforeExpand(e);
        }

        private static void SetSubtree(TreeNode node, CheckState state)
        {
            node.StateImageIndex = (int)state;
            foreach (TreeNode child in node.Nodes)
                SetSubtree(child, state);
        }

        private CheckState StateFromChildren(TreeNode node)
        {
            bool any = false, all = true;
            foreach (TreeNode c in node.Nodes)
            {
                CheckState s = GetChecked(c);
                any |= s != CheckState.Unchecked;
                all &= s == CheckState.Checked;
            }
            return all ? CheckState.Checked : any ? CheckState.Indeterminate : CheckState.Unchecked;
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            if (HitTest(e.Location).Location == TreeViewHitTestLocations.StateImage)
                SetChecked(e.Node, GetChecked(e.Node) == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Space && SelectedNode != null)
                SetChecked(SelectedNode, GetChecked(SelectedNode) == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);
        }
    }
}
