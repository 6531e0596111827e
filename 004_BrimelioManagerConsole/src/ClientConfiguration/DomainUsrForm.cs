/*
 * Provides a dialog that collects one user account (name, local flag, domain and comment), and a
 * list-view comparer that orders group rows. The caller builds the form, may fill its combo boxes
 * through SetUserList and SetDomainList, shows it, then reads Valid and the trimmed UserName,
 * Domain, Comment and Local values. The local checkbox drives shared state. Checking it locks the
 * domain box to "LOCAL" and fills the name box from the stored user list. Unchecking it blanks the
 * domain and empties the name suggestions. The comparer expects each ListViewItem's Tag to be a
 * UserGroup or null.
 */
using System;
using System.Drawing;
using System.Security;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;

namespace Brimelio.Manager.Console.ClientConfiguration
{
    public class GroupListViewColumnSorter : System.Collections.IComparer
    {
        private int ColumnToSort;
        private SortOrder OrderOfSort;
        private System.Collections.CaseInsensitiveComparer ObjectCompare;

        public GroupListViewColumnSorter()
        {
            ColumnToSort = 0;
            // With SortOrder.None, Compare returns 0 for rows of equal type, so a default sorter
            // orders rows by type only until Order is set.
            OrderOfSort = SortOrder.None;
            ObjectCompare = new System.Collections.CaseInsensitiveComparer();
        }

        public GroupListViewColumnSorter(int sortColumn, SortOrder sortOrder)
            : this()
        {
            ColumnToSort = sortColumn;
            OrderOfSort = sortOrder;
        }

        /// <summary>
        /// Type ordering comes first and is never reversed: under Descending, a Type 1 row still
        /// sorts before a Type 2 row, and only rows of equal type fall through to the negated
        /// column comparison. A null Tag on either item skips the type step, and a Tag of another
        /// class makes the cast throw.
        /// </summary>
        public int Compare(object x, object y)
        {
            int compareResult = 0;
            ListViewItem listviewX, listviewY;

            listviewX = (ListViewItem)x;
            listviewY = (ListViewItem)y;

            UserGroup itemX = (UserGroup)listviewX.Tag;
            UserGroup itemY = (UserGroup)listviewY.Tag;
            
            if (itemX != null && itemY != null)
            {
                compareResult = ObjectCompare.Compare((int)itemX.Type, (int)itemY.Type);
            }

            if (compareResult != 0)
                return compareResult;

            // SubItems[ColumnToSort] throws if the column index is beyond an item's subitem count.
            compareResult = ObjectCompare.Compare(listviewX.SubItems[ColumnToSort].Text,
                                                  listviewY.SubItems[ColumnToSort].Text);
            
            switch (OrderOfSort)
            {
                case SortOrder.Ascending:
                    return compareResult;

                case SortOrder.Descending:
                    return (-compareResult);

                default:
                    return 0;
            }
        }

        public int SortColumn
        {
            get { return ColumnToSort; }
            set { ColumnToSort = value; }
        }

        public SortOrder Order
        {
            get { return OrderOfSort; }
            set { OrderOfSort = value; }
        }
    }

    public class DomainUsrForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ComboBox cbName;
        private System.Windows.Forms.CheckBox cbLocal;
        private System.Windows.Forms.TextBox tbComment;
        private System.Windows.Forms.Label lComment;
        private System.Windows.Forms.ComboBox cbDomain;
        private System.Windows.Forms.Label lName;
        private System.Windows.Forms.Label lDomain;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Button bOK;

        /// <summary>
        /// Set only by bOK_Click after both checks pass; stays false on Cancel or when the window
        /// is closed any other way.
        /// </summary>
        private bool _valid;
        /// <summary>
        /// Kept so that toggling the local box can refill cbName; its entries are offered only
        /// while the box is checked.
        /// </summary>
        ArrayList _userList;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DomainUsrForm));
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbName = new System.Windows.Forms.ComboBox();
            this.cbLocal = new System.Windows.Forms.CheckBox();
            this.tbComment = new System.Windows.Forms.TextBox();
            this.lComment = new System.Windows.Forms.Label();
            this.cbDomain = new System.Windows.Forms.ComboBox();
            this.lName = new System.Windows.Forms.Label();
            this.lDomain = new System.Windows.Forms.Label();
            this.bCancel = new System.Windows.Forms.Button();
            this.bOK = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbName);
            this.groupBox2.Controls.Add(this.cbLocal);
            this.groupBox2.Controls.Add(this.tbComment);
            this.groupBox2.Controls.Add(this.lComment);
            this.groupBox2.Controls.Add(this.cbDomain);
            this.groupBox2.Controls.Add(this.lName);
            this.groupBox2.Controls.Add(this.lDomain);
            this.groupBox2.Location = new System.Drawing.Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.groupBox2.Size = new System.Drawing.Size(341, 230);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Account";
            // 
            // cbName
            // 
            this.cbName.FormattingEnabled = true;
            this.cbName.Location = new System.Drawing.Point(109, 32);
            this.cbName.Name = "cbName";
            this.cbName.Size = new System.Drawing.Size(208, 21);
            this.cbName.TabIndex = 1;
            // 
            // cbLocal
            // 
            this.cbLocal.AutoSize = true;
            this.cbLocal.Location = new System.Drawing.Point(109, 71);
            this.cbLocal.Name = "cbLocal";
            this.cbLocal.Size = new System.Drawing.Size(94, 17);
            this.cbLocal.TabIndex = 2;
            this.cbLocal.Text = "Local account";
            this.cbLocal.UseVisualStyleBackColor = true;
            this.cbLocal.CheckedChanged += new System.EventHandler(this.cbLocal_CheckedChanged);
            // 
            // tbComment
            // 
            this.tbComment.Location = new System.Drawing.Point(109, 157);
            this.tbComment.Multiline = true;
            this.tbComment.Name = "tbComment";
            this.tbComment.Size = new System.Drawing.Size(208, 55);
            this.tbComment.TabIndex = 6;
            // 
            // lComment
            // 
            this.lComment.AutoSize = true;
            this.lComment.Location = new System.Drawing.Point(43, 160);
            this.lComment.Name = "lComment";
            this.lComment.Size = new System.Drawing.Size(60, 13);
            this.lComment.TabIndex = 5;
            this.lComment.Text = "Comment : ";
            // 
            // cbDomain
            // 
            this.cbDomain.FormattingEnabled = true;
            this.cbDomain.Location = new System.Drawing.Point(109, 108);
            this.cbDomain.Name = "cbDomain";
            this.cbDomain.Size = new System.Drawing.Size(208, 21);
            this.cbDomain.TabIndex = 4;
            // 
            // lName
            // 
            this.lName.AutoSize = true;
            this.lName.Location = new System.Drawing.Point(59, 35);
            this.lName.Name = "lName";
            this.lName.Size = new System.Drawing.Size(44, 13);
            this.lName.TabIndex = 0;
            this.lName.Text = "Name : ";
            // 
            // lDomain
            // 
            this.lDomain.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lDomain.AutoSize = true;
            this.lDomain.Location = new System.Drawing.Point(51, 111);
            this.lDomain.Name = "lDomain";
            this.lDomain.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.lDomain.Size = new System.Drawing.Size(52, 13);
            this.lDomain.TabIndex = 3;
            this.lDomain.Text = "Domain : ";
            this.lDomain.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(282, 248);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(71, 23);
            this.bCancel.TabIndex = 2;
            this.bCancel.Text = "&Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // bOK
            // 
            this.bOK.Location = new System.Drawing.Point(208, 248);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(68, 23);
            this.bOK.TabIndex = 1;
            this.bOK.Text = "&OK";
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // DomainUsrForm
            // 
            this.AcceptButton = this.bOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(367, 283);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "DomainUsrForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Domain/Roaming user";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        public DomainUsrForm()
        {
            this.InitializeComponent();

            setDomain(false);
            this.ActiveControl = cbName;
        }

        public DomainUsrForm(string name, bool local, string domain, string comment)
        {
            this.InitializeComponent();

            this.cbName.Text = name;
            this.tbComment.Text = comment;

            // setDomain must run before the domain text is assigned, because it blanks cbDomain
            // for non-local accounts. When local is true, changing cbLocal.Checked also raises
            // cbLocal_CheckedChanged, which repeats setDomain and clears the name list while no
            // user list is stored yet.
            this.setDomain(local);
            if (!local)
            {
                this.cbDomain.Text = domain;
            }

            this.ActiveControl = cbName;
        }

        public void SetUserList(ArrayList list)
        {
            _userList = list;
            // Refreshes cbName at once, so a list supplied after the box was already checked still
            // appears.
            SetNames(cbLocal.Checked);
        }

        public void SetDomainList(ArrayList list)
        {
            int i;
            
            // The current process's user domain is always offered. Contains uses Equals, so an
            // entry that differs only in case gets it added as a second item, and items are never
            // cleared, so a second call appends again.
            string name = Environment.UserDomainName;

            if (list != null)
            {
                for (i = 0; i < list.Count; i++)
                {
                    cbDomain.Items.Add(list[i]);
                }
            }

            if (list == null || !list.Contains(name))
            {
                cbDomain.Items.Add(name);
            }
        }

        private void SetNames(bool local)
        {
            cbName.Items.Clear();
            
            if (local && _userList != null)
            {
                for (int i = 0; i < _userList.Count; i++)
                {
                    cbName.Items.Add(_userList[i]);
                }
            }
        }

        private void setDomain(bool local)
        {
            if (local)
            {
                // This fixed text lets the domain check in bOK_Click pass for local accounts, and
                // it is what Domain returns.
                cbDomain.Text = "LOCAL";
                cbDomain.Enabled = false;
            }
            else
            {
                cbDomain.Text = "";
                cbDomain.Enabled = true;
            }

            // Raises CheckedChanged only when the value actually changes; the handler re-enters
            // setDomain with the same value and then refreshes names.
            cbLocal.Checked = local;
        }

        public bool Valid
        {
            get { return _valid; }
        }

        public bool Local
        {
            get { return cbLocal.Checked; }
        }

        public string UserName
        {
            get { return cbName.Text.Trim(); }
        }

        public string Domain
        {
            get { return cbDomain.Text.Trim(); }
        }

        public string Comment
        {
            get { return tbComment.Text.Trim(); }
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            _valid = false;
            Close();
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            // Name is checked before domain. The first empty one shows a warning, focuses its box
            // and returns with the form still open and Valid unchanged.
            if (string.IsNullOrEmpty(UserName))
            {
                MessageBox.Show("Please enter a name for this user",
                    "Add a new user", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ActiveControl = cbName;

                return;
            }

            if (string.IsNullOrEmpty(Domain))
            {
                MessageBox.Show("Please enter or select a domain name",
                    "Add a new user", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                ActiveControl = cbDomain;
                return;
            }

            _valid = true;
            Close();
        }

        private void cbLocal_CheckedChanged(object sender, EventArgs e)
        {
            bool active = cbLocal.Checked;
            setDomain(active);
            SetNames(active);
        }
    }


}
