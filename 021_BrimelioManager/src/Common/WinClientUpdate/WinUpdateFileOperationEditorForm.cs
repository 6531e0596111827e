/*
 * Edits a WinUpdateFileOperationCollection in a dialog: a list box bound to the collection, plus a
 * property grid for the selected operation, with buttons to add, remove and reorder entries. Each
 * button handler changes the collection and then calls RefreshListBox so the bound list re-reads
 * it. The selection handler keeps the button states and the grid in step. OK closes with
 * DialogResult.OK only when ValidateData finds every operation complete, and the caller then reads
 * the edited list from Collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common.WinClientUpdate
{
    public partial class WinUpdateFileOperationEditorForm : Form
    {
        private WinUpdateFileOperationCollection collection = new WinUpdateFileOperationCollection();

        public WinUpdateFileOperationCollection Collection
        {
            get { return collection; }
            // The setter builds a new collection from value instead of keeping the caller's
            // instance, so edits land in this form's own collection. It must be set before the
            // form loads, because Load binds the list box to whichever instance is held at that
            // moment.
            set { collection = new WinUpdateFileOperationCollection(value); }
        }

        public WinUpdateFileOperationEditorForm()
        {
            InitializeComponent();
        }

        public WinUpdateFileOperationEditorForm(WinUpdateFileOperationCollection collection) : this()
        {
            this.Collection = collection;
        }

        /// <summary>
        /// Asks the list box's CurrencyManager for this collection to refresh, so added, removed or
        /// moved items and changed display text show up.
        /// </summary>
        private void RefreshListBox()
        {
            ((CurrencyManager)memberListBox.BindingContext[collection]).Refresh();
        }

        /// <summary>
        /// Checks items in list order and stops at the first incomplete one, showing a message and
        /// then selecting and focusing that item. Every operation needs a source path; Copy and
        /// Rename also need a target, while Delete passes with an empty target. Example: a Copy
        /// with a source set and no target fails at the second check.
        /// </summary>
        private bool ValidateData()
        {
            WinUpdateFileOperation op = null;

            for (int i = 0; i < memberListBox.Items.Count; i++)
            {
                if (null != (op = (WinUpdateFileOperation)memberListBox.Items[i]))
                {
                    if (op.SourcePath.IsEmpty())
                    {
                        switch (op.Operation)
                        {
                            case FileOperation.Copy:
                                MessageBox.Show("The source file was not specified for the copy operation.\r\nPlease specify the path of the copy source file before proceeding.",
                                    "Invalid Copy Source Path", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                break;
                            case FileOperation.Delete:
                                MessageBox.Show("No file was specified for the delete operation.\r\nPlease specify the file path to delete before proceeding.",
                                    "Invalid Delete Path", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                break;
                            case FileOperation.Rename:
                                MessageBox.Show("No file was specified for the rename operation.\r\nPlease specify the file path to rename before proceeding.",
                                    "Invalid Rename Source Path", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                break;
                        }
                        memberListBox.SelectedIndex = i;
                        memberListBox.Focus();
                        return false;
                    }
                    else if (op.TargetPath.IsEmpty())
                    {
                        switch (op.Operation)
                        {
                            case FileOperation.Delete:
                                continue;
                            case FileOperation.Copy:
                                MessageBox.Show("The destination path was not specified for the copy operation.\r\nPlease specify the copy destination path before proceeding.",
                                    "Invalid Copy Destination Path", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                break;
                            case FileOperation.Rename:
                                MessageBox.Show("The new path and filename was not specified for the rename operation.\r\nPlease specify the new path and filename before proceeding.",
                                    "Invalid Rename Target Path", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                break;
                        }
                        memberListBox.SelectedIndex = i;
                        memberListBox.Focus();
                        return false;
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            return true;
        }

        private void WinUpdateFileOperationEditorForm_Load(object sender, EventArgs e)
        {
            this.memberListBox.DataSource = this.collection;
            this.RefreshListBox();
            // Called directly with null arguments to set the initial button and grid state for
            // whatever is selected after binding.
            memberListBox_SelectedIndexChanged(null, null);
        }

        private void memberListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            WinUpdateFileOperation op = null;
            // Up needs an item above the selection and Down an item below it. Example: with 3
            // items and index 2 selected, Up is enabled and Down is disabled.
            this.upButton.Enabled = (null != this.memberListBox.SelectedItem && this.memberListBox.SelectedIndex > 0);
            this.downButton.Enabled = (null != this.memberListBox.SelectedItem && this.memberListBox.SelectedIndex < (this.memberListBox.Items.Count - 1));
            this.removeButton.Enabled = (null != this.memberListBox.SelectedItem);
            this.propertyGrid.Enabled = (null != (op = this.memberListBox.SelectedItem as WinUpdateFileOperation));
            this.propertyGrid.SelectedObject = op;
        }

        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Assigning SelectedObjects to itself makes the grid rebuild its rows, which picks up
            // properties a value change may have added or hidden.
            this.propertyGrid.SelectedObjects = this.propertyGrid.SelectedObjects;
            RefreshListBox();
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            WinUpdateFileOperation op = new WinUpdateFileOperation();
            this.collection.Add(op);
            RefreshListBox();
            // The new item is last, so Count - 1 selects it. The handler is then run directly so
            // the buttons and grid reflect it.
            this.memberListBox.SelectedIndex = (this.collection.Count - 1);
            memberListBox_SelectedIndexChanged(null, null);
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            int idx = this.memberListBox.SelectedIndex;
            if (null != this.memberListBox.SelectedItem)
            {
                this.collection.Remove(this.memberListBox.SelectedItem as WinUpdateFileOperation);
                RefreshListBox();
                // Keeps the same index after removal, or steps back one when the last item was
                // removed. Example: removing index 2 of 3 leaves 2 items, so index 1 is selected.
                // Removing the only item gives -1, which clears the selection.
                this.memberListBox.SelectedIndex = (idx < this.collection.Count) ? idx : (--idx);
                memberListBox_SelectedIndexChanged(null, null);
            }
        }

        private void upButton_Click(object sender, EventArgs e)
        {
            WinUpdateFileOperation op = null;
            int idx = -1;
            if (0 < (idx = this.memberListBox.SelectedIndex))
            {
                op = (WinUpdateFileOperation)this.memberListBox.SelectedItem;
                // The post-decrement removes at the old index, then inserts one place higher.
                // Example: the item at index 2 is removed and put back at 1, and index 1 becomes
                // selected.
                this.collection.RemoveAt(idx--);
                this.collection.Insert(idx, op);
                RefreshListBox();
                this.memberListBox.SelectedIndex = idx;
            }
        }

        private void downButton_Click(object sender, EventArgs e)
        {
            WinUpdateFileOperation op = null;
            int idx = -1;
            if ((this.collection.Count - 1) > (idx = this.memberListBox.SelectedIndex))
            {
                op = (WinUpdateFileOperation)this.memberListBox.SelectedItem;
                // Mirror of the up move: remove at the old index, then insert one place lower.
                // Example: the item at index 0 of 3 is reinserted at 1.
                this.collection.RemoveAt(idx++);
                this.collection.Insert(idx, op);
                RefreshListBox();
                this.memberListBox.SelectedIndex = idx;
            }
        }

        /// <summary>
        /// Nothing is needed here, because the button's DialogResult.Cancel and the form's
        /// CancelButton close a modal dialog.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The OK button has no DialogResult of its own, so the form stays open when validation
            // fails and closes only once every operation is complete.
            if (ValidateData())
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
    }
}
