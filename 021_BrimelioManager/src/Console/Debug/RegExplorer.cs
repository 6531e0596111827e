/*
 * Provides a debug window for browsing and editing a remote key/value registry through a
 * RemotingClient, with keys in a tree on the left and the selected key's values in a list on the
 * right. Keys are known only by integer ids that the client returns. Each tree node keeps its key
 * id as text in Name and its parent id in Tag. Each list row keeps its owning key id in Tag and
 * its value name in Name. Subkeys load lazily just before a node is selected, and selecting a node
 * fills the value list. Renames, deletes and edits call the remote client first and update the
 * controls only after that call returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;


namespace Brimelio.Manager.Console.Debug
{
    public class RegExplorer : Form
    {
        /// <summary>
        /// Remote connection given to the constructor; every registry read and write in this form
        /// goes through it.
        /// </summary>
        RemotingClient _rem;
        /// <summary>
        /// _grpid is the id passed to the second constructor; _rid is the root key id from
        /// Reg_OpenRoot and is the parent id of every top-level node.
        /// </summary>
        int _grpid, _rid;
        /// <summary>
        /// True only when the group was loaded and its type is ThinClient; in that case _tc holds
        /// the thin client found by the group's QName, used for the window title.
        /// </summary>
        bool _bIsTC;
        UserGroup _grp;
        ThinClient _tc;
        /// <summary>
        /// Static, so it is shared by every open instance of this form; the delete handler restores
        /// it as the selection.
        /// </summary>
        static TreeNode _prevNode;

        /// <summary>
        /// Owns the two context menus, so disposing it in Dispose releases them with the form.
        /// </summary>
        private IContainer components;
        private TreeView tv;
        private SplitContainer splitContainer;
        private ListView lv;
        private ColumnHeader name;
        private ColumnHeader type;
        private ColumnHeader value;
        private ToolStripContainer toolStripContainer1;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel tsslStatus;
        private ToolStripStatusLabel tsslSpring;
        private ToolStripStatusLabel tsslSubkeys;
        private ToolStripStatusLabel tsslValues;
        private ContextMenuStrip cmsTv;
        private ContextMenuStrip cmsLv;
        private ToolStripMenuItem tsmiTvDelete;
        private ToolStripMenuItem tsmiTvRename;
        private ToolStripStatusLabel tsslSeperator1;
        private ToolStripStatusLabel tsslSeperator2;
        private ToolStripStatusLabel tsslSeperator3;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem tsmiTvCopyKeyName;
        private ToolStripMenuItem tsmiLvModify;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem tsmiLvDelete;
        private ToolStripMenuItem tsmiLvRename;


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the tree in a fixed-width left panel, the details list on the right and the
        /// status strip at the bottom, and wires the handlers; LabelEdit is on for both tree and
        /// list, so in-place renames arrive through the AfterLabelEdit handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegExplorer));
            this.tv = new System.Windows.Forms.TreeView();
            this.cmsTv = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiTvDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiTvRename = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiTvCopyKeyName = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.lv = new System.Windows.Forms.ListView();
            this.name = new System.Windows.Forms.ColumnHeader();
            this.type = new System.Windows.Forms.ColumnHeader();
            this.value = new System.Windows.Forms.ColumnHeader();
            this.cmsLv = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiLvModify = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiLvDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLvRename = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsslStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslSeperator1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslSpring = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslSeperator2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslSubkeys = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslSeperator3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslValues = new System.Windows.Forms.ToolStripStatusLabel();
            this.cmsTv.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.cmsLv.SuspendLayout();
            this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tv
            // 
            this.tv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tv.HideSelection = false;
            this.tv.LabelEdit = true;
            this.tv.Location = new System.Drawing.Point(0, 0);
            this.tv.Name = "tv";
            this.tv.Size = new System.Drawing.Size(224, 515);
            this.tv.TabIndex = 0;
            this.tv.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tv_AfterLabelEdit);
            this.tv.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tv_AfterSelect);
            this.tv.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tv_NodeMouseClick);
            this.tv.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tv_BeforeSelect);
            this.tv.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tv_KeyDown);
            // 
            // cmsTv
            // 
            this.cmsTv.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiTvDelete,
            this.tsmiTvRename,
            this.toolStripMenuItem1,
            this.tsmiTvCopyKeyName});
            this.cmsTv.Name = "cmsTv";
            this.cmsTv.Size = new System.Drawing.Size(160, 76);
            // 
            // tsmiTvDelete
            // 
            this.tsmiTvDelete.Name = "tsmiTvDelete";
            this.tsmiTvDelete.Size = new System.Drawing.Size(159, 22);
            this.tsmiTvDelete.Text = "&Delete";
            this.tsmiTvDelete.Click += new System.EventHandler(this.tsmiTvDelete_Click);
            // 
            // tsmiTvRename
            // 
            this.tsmiTvRename.Name = "tsmiTvRename";
            this.tsmiTvRename.Size = new System.Drawing.Size(159, 22);
            this.tsmiTvRename.Text = "&Rename";
            this.tsmiTvRename.Click += new System.EventHandler(this.tsmiTvRename_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(156, 6);
            // 
            // tsmiTvCopyKeyName
            // 
            this.tsmiTvCopyKeyName.Name = "tsmiTvCopyKeyName";
            this.tsmiTvCopyKeyName.Size = new System.Drawing.Size(159, 22);
            this.tsmiTvCopyKeyName.Text = "Copy &Key Name";
            this.tsmiTvCopyKeyName.Click += new System.EventHandler(this.tsmiTvCopyKeyName_Click);
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.tv);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.lv);
            this.splitContainer.Size = new System.Drawing.Size(784, 515);
            this.splitContainer.SplitterDistance = 224;
            this.splitContainer.TabIndex = 1;
            // 
            // lv
            // 
            this.lv.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.name,
            this.type,
            this.value});
            this.lv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lv.FullRowSelect = true;
            this.lv.GridLines = true;
            this.lv.HideSelection = false;
            this.lv.LabelEdit = true;
            this.lv.Location = new System.Drawing.Point(0, 0);
            this.lv.Name = "lv";
            this.lv.Size = new System.Drawing.Size(556, 515);
            this.lv.TabIndex = 0;
            this.lv.UseCompatibleStateImageBehavior = false;
            this.lv.View = System.Windows.Forms.View.Details;
            this.lv.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lv_MouseDoubleClick);
            this.lv.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lv_AfterLabelEdit);
            this.lv.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lv_MouseUp);
            this.lv.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lv_KeyDown);
            // 
            // name
            // 
            this.name.Text = "Name";
            this.name.Width = 128;
            // 
            // type
            // 
            this.type.Text = "Type";
            this.type.Width = 96;
            // 
            // value
            // 
            this.value.Text = "Value";
            this.value.Width = 312;
            // 
            // cmsLv
            // 
            this.cmsLv.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiLvModify,
            this.toolStripSeparator1,
            this.tsmiLvDelete,
            this.tsmiLvRename});
            this.cmsLv.Name = "cmsLv";
            this.cmsLv.Size = new System.Drawing.Size(122, 76);
            // 
            // tsmiLvModify
            // 
            this.tsmiLvModify.Name = "tsmiLvModify";
            this.tsmiLvModify.Size = new System.Drawing.Size(121, 22);
            this.tsmiLvModify.Text = "&Modify...";
            this.tsmiLvModify.Click += new System.EventHandler(this.tsmiLvModify_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(118, 6);
            // 
            // tsmiLvDelete
            // 
            this.tsmiLvDelete.Name = "tsmiLvDelete";
            this.tsmiLvDelete.Size = new System.Drawing.Size(121, 22);
            this.tsmiLvDelete.Text = "&Delete";
            this.tsmiLvDelete.Click += new System.EventHandler(this.tsmiLvDelete_Click);
            // 
            // tsmiLvRename
            // 
            this.tsmiLvRename.Name = "tsmiLvRename";
            this.tsmiLvRename.Size = new System.Drawing.Size(121, 22);
            this.tsmiLvRename.Text = "&Rename";
            this.tsmiLvRename.Click += new System.EventHandler(this.tsmiLvRename_Click);
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.statusStrip1);
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.splitContainer);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(784, 515);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(784, 562);
            this.toolStripContainer1.TabIndex = 2;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslStatus,
            this.tsslSeperator1,
            this.tsslSpring,
            this.tsslSeperator2,
            this.tsslSubkeys,
            this.tsslSeperator3,
            this.tsslValues});
            this.statusStrip1.Location = new System.Drawing.Point(0, 0);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(784, 22);
            this.statusStrip1.TabIndex = 0;
            // 
            // tsslStatus
            // 
            this.tsslStatus.Name = "tsslStatus";
            this.tsslStatus.Size = new System.Drawing.Size(16, 17);
            this.tsslStatus.Text = "...";
            // 
            // tsslSeperator1
            // 
            this.tsslSeperator1.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.tsslSeperator1.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.tsslSeperator1.Name = "tsslSeperator1";
            this.tsslSeperator1.Size = new System.Drawing.Size(4, 17);
            // 
            // tsslSpring
            // 
            this.tsslSpring.Name = "tsslSpring";
            this.tsslSpring.Size = new System.Drawing.Size(644, 17);
            this.tsslSpring.Spring = true;
            // 
            // tsslSeperator2
            // 
            this.tsslSeperator2.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.tsslSeperator2.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.tsslSeperator2.Name = "tsslSeperator2";
            this.tsslSeperator2.Size = new System.Drawing.Size(4, 17);
            // 
            // tsslSubkeys
            // 
            this.tsslSubkeys.Name = "tsslSubkeys";
            this.tsslSubkeys.Size = new System.Drawing.Size(53, 17);
            this.tsslSubkeys.Text = "Subkeys:";
            // 
            // tsslSeperator3
            // 
            this.tsslSeperator3.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.tsslSeperator3.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.tsslSeperator3.Name = "tsslSeperator3";
            this.tsslSeperator3.Size = new System.Drawing.Size(4, 17);
            // 
            // tsslValues
            // 
            this.tsslValues.Name = "tsslValues";
            this.tsslValues.Size = new System.Drawing.Size(44, 17);
            this.tsslValues.Text = "Values:";
            // 
            // RegExplorer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.toolStripContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "RegExplorer";
            this.Text = "Registry Explorer (Debug)";
            this.Load += new System.EventHandler(this.RegExplorer_Load);
            this.cmsTv.ResumeLayout(false);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.cmsLv.ResumeLayout(false);
            this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);

        }


        /// <summary>
        /// Leaves _grpid and _rid at 0, so Load fills the tree from the subkeys of key id 0 and the
        /// title gets no suffix.
        /// </summary>
        public RegExplorer(RemotingClient rem)
        {
            InitializeComponent();
            _rem = rem;
        }

        /// <summary>
        /// The root is always opened, but the group and thin-client lookups run only for a positive
        /// uid; with uid 0 or below, _grp stays null and _bIsTC stays false.
        /// </summary>
        public RegExplorer(RemotingClient rem, int uid)
            : this(rem)
        {
            _grpid = uid;
            _rid = _rem.Reg_OpenRoot(_grpid);
            if (_grpid > 0)
            {
                if ((_grp = _rem.UserGroup_Get(_grpid)) != null)
                {
                    // The assignment inside the condition stores the flag whether or not the
                    // thin-client lookup follows.
                    if (_bIsTC = (_grp.Type == GroupType.ThinClient))
                    {
                        _tc = _rem.ThinClient_Get(_grp.QName);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one node per subkey of pid, skipping any subkey whose Reg_OpenKey id is 0 or less.
        /// For example, pid 5 with subkeys "A" (opens to 12) and "B" (opens to 0) yields a single
        /// node "A" with Name "12" and Tag 5. Passing clear wipes the whole tree, not only the
        /// given collection, so callers pass tv.Nodes with it.
        /// </summary>
        private void PopulateTree(TreeNodeCollection nodes, int pid, bool clear)
        {
            int i, kid;
            string key;
            TreeNode tn;
            ArrayList list = new ArrayList(_rem.Reg_EnumerateSubKeys(pid));

            tv.BeginUpdate();
            if (clear == true) { tv.Nodes.Clear(); }

            for (i = 0; i < list.Count; i++)
            {
                key = (string)list[i];
                kid = _rem.Reg_OpenKey(pid, key, false);
                if (kid > 0)
                {
                    tn = nodes.Add(key);
                    tn.Name = kid.ToString();
                    // Boxed int; AfterSelect unboxes it with a direct (int) cast.
                    tn.Tag = (object)pid;
                }
            }

            tv.EndUpdate();
        }

        /// <summary>
        /// Appends without clearing; used to lazy-load a node's children.
        /// </summary>
        private void PopulateTree(TreeNodeCollection nodes, int pid)
        {
            PopulateTree(nodes, pid, false);
        }

        /// <summary>
        /// Rebuilds the list from scratch with one row per value of keyid: name, type label and
        /// value text. Each row's Tag holds keyid, so edit, rename and delete can reach the owning
        /// key without consulting the tree.
        /// </summary>
        private void PopulateList(int keyid)
        {
            int i;
            string val, type;
            RegistryValue rValue;
            ListViewItem li;
            ArrayList list;

            lv.BeginUpdate();

            lv.Items.Clear();

            list = new ArrayList(_rem.Reg_EnumerateValues(keyid));

            for (i = 0; i < list.Count; i++)
            {
                val = (string)list[i];

                rValue = _rem.Reg_GetValue(keyid, val);

                li = new ListViewItem();
                li.Name = val;
                li.Tag = (object)keyid;
                li.Text = val;

                // Maps the five known type codes to short labels; a value of any other type is
                // still listed, labelled "Unknown".
                if (rValue.Type == RegistryValue.REG_SZ) { type = "Sz"; }
                else if (rValue.Type == RegistryValue.REG_DWORD) { type = "DWord"; }
                else if (rValue.Type == RegistryValue.REG_BINARY) { type = "Binary"; }
                else if (rValue.Type == RegistryValue.REG_EXPAND_SZ) { type = "ExpandSz"; }
                else if (rValue.Type == RegistryValue.REG_MULTI_SZ) { type = "MultiSz"; }
                else { type = "Unknown"; }

                li.SubItems.Add(type);
                li.SubItems.Add(rValue.Value);

                lv.Items.Add(li);
            }

            lv.EndUpdate();

            tsslValues.Text = "Values: " + list.Count.ToString();
        }

        /// <summary>
        /// Parses the key id back from node.Name and renames on the remote side before touching the
        /// label, so a remote failure shows the error and leaves the node text unchanged.
        /// </summary>
        private void RenameKey(TreeNode node, string newName)
        {
            int nid;

            try
            {
                if (node != null)
                {
                    nid = int.Parse(node.Name);

                    _rem.Reg_RenameKey(nid, newName);

                    tv.BeginUpdate();
                    node.Text = newName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to rename '" + node.Text + "'. (" + ex.ToString() + ")",
                    "Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                tv.EndUpdate();
            }
        }

        /// <summary>
        /// Sends item.Text as the old name, so it must run before the list commits the edited
        /// label. Name is updated along with Text because EditValue and delete look values up by
        /// Name.
        /// </summary>
        private void RenameValue(ListViewItem item, string newName)
        {
            int nid;

            try
            {
                if (item != null)
                {
                    nid = (int)item.Tag;

                    _rem.Reg_RenameValue(nid, item.Text, newName);

                    lv.BeginUpdate();
                    item.Name = newName;
                    item.Text = newName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to rename '" + item.Text + "'. (" + ex.ToString() + ")",
                    "Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                lv.EndUpdate();
            }
        }

        /// <summary>
        /// Reads the current value by item.Name and opens RegValueEdit with its name, Sz text and
        /// type. On OK it renames if needed, writes the data under the dialog's name and reloads
        /// the list. Any exception is swallowed with no message.
        /// </summary>
        private void EditValue(ListViewItem item)
        {
            RegValueEdit editDlg;
            int nid = -1;
            RegistryValue rValue = null;
            try
            {
                if (item != null)
                {
                    nid = (int)item.Tag;

                    if ((rValue = _rem.Reg_GetValue(nid, item.Name)) != null)
                    {
                        editDlg = new RegValueEdit(item.Name, rValue.Sz, rValue.Type);
                        if (DialogResult.OK == editDlg.ShowDialog())
                        {
                            // The rename runs before the write, so the data lands on the renamed
                            // value and the old name does not remain as a separate value.
                            if (item.Name != editDlg.ValueName) { RenameValue(item, editDlg.ValueName); }

                            _rem.Reg_SetValue(nid, editDlg.ValueType, editDlg.ValueName, editDlg.ValueData);

                            PopulateList(nid);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends the thin client's name, or else the group's QName, to the title, then fills the
        /// top level from the root key.
        /// </summary>
        private void RegExplorer_Load(object sender, EventArgs e)
        {
            if (_bIsTC) { this.Text += " - " + _tc.Name; }
            else if (_grp != null) { this.Text += " - " + _grp.QName; }

            PopulateTree(tv.Nodes, _rid, true);
        }

        /// <summary>
        /// F5 rebuilds the tree from the root, which drops every lazily loaded child; the value
        /// list is not refreshed here.
        /// </summary>
        private void tv_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                PopulateTree(tv.Nodes, _rid, true);
            }
        }

        /// <summary>
        /// Selects the right-clicked node before showing the menu, because the menu handlers act on
        /// SelectedNode.
        /// </summary>
        private void tv_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            TreeNode node = null;

            if (e.Button == MouseButtons.Right)
            {
                if ((node = e.Node) != null)
                {
                    tv.SelectedNode = node;

                    cmsTv.Show(tv, e.X, e.Y);
                }
            }
        }

        /// <summary>
        /// Runs before the new selection takes effect, so tv.SelectedNode is still the old node
        /// here.
        /// </summary>
        private void tv_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Keeps _prevNode in step with the current selection, but only while it already holds
            // a node that differs from it.
            if ((_prevNode != null) && (_prevNode != tv.SelectedNode))
            {
                _prevNode = tv.SelectedNode;
            }

            int kid = int.Parse(e.Node.Name);

            // Loads children only when the node has none yet, so a key without subkeys queries the
            // server each time it is selected; loading here lets AfterSelect report the right
            // subkey count.
            if (e.Node.Nodes.Count == 0) { PopulateTree(e.Node.Nodes, kid); }
        }

        /// <summary>
        /// Shows the group, root, parent and key ids in the status bar and refills the value list
        /// for the selected key.
        /// </summary>
        private void tv_AfterSelect(object sender, TreeViewEventArgs e)
        {
            int pid = (int)e.Node.Tag;
            int kid = int.Parse(e.Node.Name);

            tsslStatus.Text = "GroupID: " + _grpid.ToString() + ";  RootID: " + _rid.ToString() +
                ";  ParentID: " + pid.ToString() + ";  KeyID: " + e.Node.Name;

            tsslSubkeys.Text = "Subkeys: " + e.Node.Nodes.Count;

            PopulateList(kid);
        }

        /// <summary>
        /// A null label means the edit ended with no change, and an empty label is refused. A name
        /// with a character that Path.GetInvalidFileNameChars lists is rejected and editing
        /// restarts; for example "a\b" stops at '\'. Otherwise the key is renamed remotely and the
        /// label committed.
        /// </summary>
        private void tv_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            List<char> invalidChars = new List<char>(System.IO.Path.GetInvalidFileNameChars());

            if (string.IsNullOrEmpty(e.Label))
            {
                e.CancelEdit = true;
                return;
            }

            try
            {
                foreach (char c in e.Label)
                {
                    if (invalidChars.Contains(c))
                    {
                        e.CancelEdit = true;
                        MessageBox.Show("The key name cannot contain '" + c + "'.", "Invalid Character",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        e.Node.BeginEdit();  // Reinvokes the node label edit procedure.
                        return;
                    }
                }

                Cursor = Cursors.WaitCursor;

                // AfterLabelEdit is called before the actual control label gets updated.
                RenameKey(e.Node, e.Label);

                // Must call EndEdit(false) to tell the TreeView to use the label edit text as the node name.
                e.Node.EndEdit(false);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error renaming template. (" + ex.Message + ")", "Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.CancelEdit = true;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// F5 in the list reloads the values of the key selected in the tree; TryParse guards
        /// against a node whose Name is not an id.
        /// </summary>
        private void lv_KeyDown(object sender, KeyEventArgs e)
        {
            int kid;

            if ((e.KeyCode == Keys.F5) && (tv.SelectedNode != null) && int.TryParse(tv.SelectedNode.Name, out kid))
            {
                PopulateList(kid);
            }
        }

        /// <summary>
        /// A right-click on a row makes it the only selected row and then opens the menu; a
        /// right-click on empty space does nothing.
        /// </summary>
        private void lv_MouseUp(object sender, MouseEventArgs e)
        {
            ListViewItem item = null;
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    if ((item = lv.HitTest(e.X, e.Y).Item) != null)
                    {
                        lv.SelectedItems.Clear();
                        item.Selected = true;
                        cmsLv.Show(lv, e.X, e.Y);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A left double-click on a row opens the value editor for that row.
        /// </summary>
        private void lv_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ListViewItem item = null;
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    if ((item = lv.HitTest(e.X, e.Y).Item) != null)
                    {
                        EditValue(item);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// e.Item is the row index; when this handler runs, the row's Text still holds the old
        /// name, which RenameValue sends as the name to replace.
        /// </summary>
        private void lv_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            ListViewItem item = null;

            if (string.IsNullOrEmpty(e.Label))
            {
                e.CancelEdit = true;
                return;
            }

            try
            {
                Cursor = Cursors.WaitCursor;

                // AfterLabelEdit is called before the actual control label gets updated.
                item = lv.Items[e.Item];
                RenameValue(item, e.Label);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error renaming template. (" + ex.Message + ")", "Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.CancelEdit = true;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// After confirmation, deletes the key remotely and then removes the node from the tree.
        /// </summary>
        private void tsmiTvDelete_Click(object sender, EventArgs e)
        {
            int nid = -1;

            if (tv.SelectedNode != null)
            {
                nid = int.Parse(tv.SelectedNode.Name);

                if (DialogResult.OK == MessageBox.Show("Do you really wish to delete this key, '" + tv.SelectedNode.Text + "'?", "Delete Key",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                {
                    _rem.Reg_DeleteKey(nid);

                    tv.Nodes.Remove(tv.SelectedNode);
                    tv.Update();
                }
            }

            // Restores the earlier selection and clears it, even when the delete was cancelled.
            if (_prevNode != null)
            {
                tv.SelectedNode = _prevNode;
                _prevNode = null;
            }
        }

        private void tsmiTvRename_Click(object sender, EventArgs e)
        {
            if (tv.SelectedNode != null)
            {
                tv.SelectedNode.BeginEdit();
            }
        }

        /// <summary>
        /// FullPath joins node texts from the top-level node with the tree's path separator, for
        /// example "Software\Settings"; the root key itself has no node, so its name is not
        /// included.
        /// </summary>
        private void tsmiTvCopyKeyName_Click(object sender, EventArgs e)
        {
            if (tv.SelectedNode != null)
            {
                Clipboard.SetText(tv.SelectedNode.FullPath);
            }
        }

        /// <summary>
        /// Edits only the first selected row.
        /// </summary>
        private void tsmiLvModify_Click(object sender, EventArgs e)
        {
            ListViewItem item = null;

            try
            {
                if (lv.SelectedItems.Count > 0)
                {
                    if ((item = lv.SelectedItems[0]) != null)
                    {
                        EditValue(item);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes every selected value by its name and owning key id, reloading the list after
        /// each deletion.
        /// </summary>
        private void tsmiLvDelete_Click(object sender, EventArgs e)
        {
            int nid;

            foreach (ListViewItem item in lv.SelectedItems)
            {
                nid = (int)item.Tag;
                _rem.Reg_DeleteValue(nid, item.Name);

                PopulateList(nid);
            }
        }

        /// <summary>
        /// Starts in-place editing of the first selected row; lv_AfterLabelEdit commits the new
        /// name.
        /// </summary>
        private void tsmiLvRename_Click(object sender, EventArgs e)
        {
            if (lv.SelectedItems.Count > 0)
            {
                lv.SelectedItems[0].BeginEdit();
            }
        }
    }
}
