/*
 * Shows the policy tree held in SolrizaSettings in a tri-state tree view and writes the user's
 * choices back to it. PopulateSettings loads the settings' root nodes into the view and marks each
 * checked leaf as Checked. CommitSettings converts every node's tri-state back into its plain
 * Checked flag, then stores the view's root nodes in the settings as the new tree. Restore
 * Defaults reloads the tree through the same populate path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Brimelio.Manager.Console.Controls;

namespace Brimelio.Manager.Console.Plugins.SolrizaPlugin
{
    public partial class PoliciesPage : SettingsPage, ISettingsPage
    {
        
        public PoliciesPage()
        {
            InitializeComponent();            
        }

        public PoliciesPage(SolrizaSettings settings) : this()
        {
            _settings = settings;
            // Fill the tree from the supplied settings straight away.
            this.PopulateSettings();
        }

		/// <summary>
		/// Recurses down to the leaves; only a checked leaf gets an explicit tri-state Checked, and
		/// parent nodes are not set here.
		/// </summary>
		void SetTreeNodeState(TreeNode node)
		{
			if (node.Nodes.Count > 0)
			{
				foreach (TreeNode n in node.Nodes)
					SetTreeNodeState(n);
			}
			else
			{
				if (node.Checked)
				{
					this.policyTreeView.SetChecked(node, TriStateTreeView.CheckState.Checked);
				}
			}
		}

        /// <summary>
        /// Every node, parents included, gets Checked = true unless its tri-state is Unchecked, so
        /// a partly checked parent is stored as checked.
        /// </summary>
        void CommitTreeNodeState(TreeNode node)
        {
			//touch checked
			node.Checked = (this.policyTreeView.GetChecked(node) != TriStateTreeView.CheckState.Unchecked);
			foreach(TreeNode n in node.Nodes)
				CommitTreeNodeState(n);	            
        }

        #region ISettingsPage Members

        public bool PopulateSettings()
        {
            //populate policy nodes
            this.policyTreeView.Nodes.Clear();
			// The settings' own node objects are added to the view, so commit later updates those
			// same nodes.
			this.policyTreeView.Nodes.AddRange(this._settings.PolicyTree);

			foreach (TreeNode node in this.policyTreeView.Nodes)
			{
				SetTreeNodeState(node);
			}
            
            return true;
        }

        public bool ValidateSettings()
        {
            return true;
        }

        public bool CommitSettings()
        {
            foreach (TreeNode n in policyTreeView.Nodes)
            {
                CommitTreeNodeState(n);
            }

			// The root nodes are copied into a new array so the settings receive the tree with the
			// committed flags.
			TreeNode[] nodeArr = new TreeNode[policyTreeView.Nodes.Count];
			policyTreeView.Nodes.CopyTo(nodeArr, 0);
			this._settings.PolicyTree = nodeArr;

            return true;
        }
        #endregion

        private void policyTreeView_MouseMove(object sender, MouseEventArgs e)
        {
            TreeNode node = policyTreeView.GetNodeAt(e.X,e.Y);
            if (node != null)
            {
                if (!String.IsNullOrEmpty(node.ToolTipText))
                {
                    // The tooltip is reassigned only when the text changes, not on every mouse
                    // move over the same node.
                    if (node.ToolTipText != toolTip1.GetToolTip(policyTreeView))
                    {
                        toolTip1.SetToolTip(policyTreeView, node.ToolTipText);
                    }
                }
                else
                {
                    // A node without tooltip text clears the tooltip.
                    toolTip1.SetToolTip(policyTreeView, "");
                }
            }
            else
            {
                // Moving over empty space clears the tooltip.
                toolTip1.SetToolTip(policyTreeView, "");
            }

        }

        private void restoreDefaultsButton_Click(object sender, EventArgs e)
        {
            // The tree is repopulated only when loading the defaults reports success.
            if (this._settings.GetDefaultPolicies())
            {
                this.PopulateSettings();
            }
        }

    }
}
