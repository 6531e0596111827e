using System;
using System.Windows.Forms;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Console.Debug;

namespace Brimelio.Manager.Plugins.Debug
{
    /// <summary>
    /// Debug window that browses the configuration groups kept on the server: one tree node per
    /// group under the roots of each kind, the selected group's fields in a grid, and its registry
    /// in a RegExplorer on double click.
    /// </summary>
    public class GrpExplorer : Form
    {
        private static readonly ConfigGroupType[] Roots =
            { ConfigGroupType.ThinClientsRoot, ConfigGroupType.DomainRoot, ConfigGroupType.TemplateRoot };

        private readonly RemotingClient _rem;
        private TreeView tv;
        private PropertyGrid pg;

        public GrpExplorer(RemotingClient rem)
        {
            _rem = rem;
            InitializeComponent();
            foreach (ConfigGroupType type in Roots)
            {
                int id = _rem.ConfigGroup_GetRootId(type);
                ConfigGroup grp = id > 0 ? _rem.ConfigGroup_Get(id) : null;
                if (grp != null)
                    tv.Nodes.Add(CreateNode(grp));
            }
        }

        private void InitializeComponent()
        {
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, SplitterDistance = 260 };
            tv = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
            pg = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
            tv.BeforeExpand += tv_BeforeExpand;
            tv.AfterSelect += (s, e) => pg.SelectedObject = e.Node.Tag;
            tv.NodeMouseDoubleClick += tv_NodeMouseDoubleClick;
            split.Panel1.Controls.Add(tv);
            split.Panel2.Controls.Add(pg);
            Controls.Add(split);
            ClientSize = new System.Drawing.Size(720, 480);
            Text = "Groups";
        }

        /// <summary>
        /// A group with children gets a placeholder child, so it shows as expandable until its
        /// children are read.
        /// </summary>
        private TreeNode CreateNode(ConfigGroup grp)
        {
            TreeNode node = new TreeNode(string.Format("{0} [{1}] ({2})", grp.DisplayName, grp.Id, grp.Type.GetName())) { Tag = grp };
            if (_rem.ConfigGroup_HasChild(grp.Id))
                node.Nodes.Add(new TreeNode());
            return node;
        }

        private void tv_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            ConfigGroup grp = e.Node.Tag as ConfigGroup;
            if (grp == null || e.Node.Nodes.Count != 1 || e.Node.Nodes[0].Tag != null)
                return;
            e.Node.Nodes.Clear();
            foreach (ConfigGroup child in _rem.ConfigGroup_GetList(grp.Id) ?? new System.Collections.Generic.List<ConfigGroup>())
                e.Node.Nodes.Add(CreateNode(child));
        }

        private void tv_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            ConfigGroup grp = e.Node.Tag as ConfigGroup;
            if (grp != null)
                new RegExplorer(_rem, grp.Id).Show(this);
        }
    }
}
