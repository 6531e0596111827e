/*
 * Dialog that lists the network connections of a NetworkConfig and lets the user add, edit, delete
 * and pick a default connection. Assigning Settings keeps the given object as a snapshot and works
 * on a clone, so every handler edits only the clone; ValuesChanged compares the two. Add and edit
 * open child dialogs and, on OK, write their result into the clone's Connections list and reload
 * the list view. OK calls Save on the clone and closes the dialog only if that returns true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Brimelio.Controls;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig
{
	public partial class ObderenNetworkForm : Form
	{
		/// <summary>
		/// Snapshot of the config handed in; no handler edits it, so it is the baseline for
		/// ValuesChanged.
		/// </summary>
		private NetworkConfig originalSettings = null;
		private NetworkConfig settings = null;

		public NetworkConfig Settings 
		{
			get
			{
				return settings;
			}
			// A null value is replaced by a fresh NetworkConfig, so settings is non-null after any
			// assignment.
			set
			{
				originalSettings = (value != null) ? value : new NetworkConfig();
				settings = (NetworkConfig)originalSettings.Clone();
			}
		}

		/// <summary>
		/// Check to see if the values have been modified.
		/// </summary>
		public bool ValuesChanged
		{
			// True when the working copy is missing or no longer equals the snapshot taken by the
			// Settings setter.
			get
			{
				if (originalSettings != null)
				{
					return settings == null || !originalSettings.Equals(settings);
				}
				else if (settings != null)
					return true;
			
				return false;
			}
		}


        public ObderenNetworkForm()
        {
			InitializeComponent();
			Settings = new NetworkConfig();
        }
        /// <summary>
        /// Chains to the parameterless constructor, so Settings is assigned twice: first a new
        /// config, then the given one, whose clone replaces the first.
        /// </summary>
        public ObderenNetworkForm(NetworkConfig config)
            : this()
        {
			Settings = config;
        }

		private void ObderenNetworkForm_Load(object sender, EventArgs e)
		{
			try
			{
				// Load runs when the form is first shown, so the list reflects whichever config
				// was last assigned to Settings.
				connObjectListView.SetObjects(settings.Connections);
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex, true);
				MessageBox.Show(string.Format("Failed to load. ({0} : {1})", ex.GetType(), ex.Message), "Network Configuration Applet Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void connObjectListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// With none selected, edit, delete and default are disabled; with one, delete is
				// enabled unless its Name is wiredeth and default unless it already is the
				// default; with several, delete is enabled and default disabled.
				if (connObjectListView.SelectedObjects.Count > 0)
				{
					editButton.Enabled = true;
					if (connObjectListView.SelectedObjects.Count == 1)
					{
						NetConnection conn = connObjectListView.SelectedObject as NetConnection;
						deleteButton.Enabled = !conn.Name.Equals("wiredeth"); // Cannot delete the wired connection
						defaultButton.Enabled = !conn.IsDefault;
					}
					else
					{
						deleteButton.Enabled = true;
						defaultButton.Enabled = false;
					}
				}
				else
					deleteButton.Enabled = defaultButton.Enabled = editButton.Enabled = false;
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex, true);
				MessageBox.Show(this, string.Format("Error occurred while handling selection change. ({0} : {1})", ex.GetType(), ex.Message), "Network Configuration Applet Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

		}

		private void connObjectListView_DoubleClick(object sender, EventArgs e)
		{
			try
			{
				NetConnection conn = connObjectListView.SelectedObject as NetConnection;
				if (conn != null)
				{
					using (ObderenNetConnectionForm connForm = new ObderenNetConnectionForm(conn, Settings.Certs))
					{
						if (DialogResult.OK == connForm.ShowDialog(this))
						{
							// The child dialog returns a new Connection object, so the original is
							// found by IndexOf and replaced in place, keeping its position in the
							// list.
							this.settings.Connections[this.settings.Connections.IndexOf(connForm.OriginalConnection)] = connForm.Connection;
							this.connObjectListView.SetObjects(this.settings.Connections, true);
						}
					}
					
				}
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex, true);
				MessageBox.Show(this, string.Format("Error occurred while updating network connection settings. ({0} : {1})", ex.GetType(), ex.Message), "Network Configuration Applet Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void addButton_Click(object sender, EventArgs e)
		{
			try
			{
				// settings.UID is passed to the add dialog; a cancelled dialog leaves Connections
				// untouched.
				using (AddWlanForm addForm = new AddWlanForm(settings.UID))
				{
					if (DialogResult.OK == addForm.ShowDialog(this))
					{
						settings.Connections.Add(addForm.Connection);
						connObjectListView.SetObjects(settings.Connections, true);
					}
				}
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex, true);
				MessageBox.Show(this, string.Format("Error occurred while adding new network connection. ({0} : {1})", ex.GetType(), ex.Message), "Network Configuration Applet Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void editButton_Click(object sender, EventArgs e)
		{
			try
			{
				// Opens one edit dialog per selected connection in turn; cancelling one skips it
				// and the loop goes on with the next.
				foreach (var item in connObjectListView.SelectedObjects)
				{
					using (ObderenNetConnectionForm connForm = new ObderenNetConnectionForm((NetConnection)item, Settings.Certs))
					{
						if (DialogResult.OK == connForm.ShowDialog(this))
						{
							this.settings.Connections[this.settings.Connections.IndexOf(connForm.OriginalConnection)] = connForm.Connection;
							this.connObjectListView.SetObjects(this.settings.Connections, true);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex, true);
				MessageBox.Show(this, string.Format("Error occurred while updating network connection settings. ({0} : {1})", ex.GetType(), ex.Message), "Network Configuration Applet Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
            
		}

		private void deleteButton_Click(object sender, EventArgs e)
		{
			try
			{
				if (connObjectListView.SelectedObjects.Count == 1)
				{
					NetConnection conn = (connObjectListView.SelectedObject as NetConnection);
					if (conn != null)
					{
						// Only WirelessConnection objects are removed; for any other type the
						// click does nothing and asks nothing.
						if  (conn is WirelessConnection)
						{
							if (DialogResult.OK == MessageBox.Show(this, string.Format("Are you sure you wish to remove the network connection settings, \"{0}\"?", conn.DisplayName), "Remove Network Connection", MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
							{
								settings.Connections.Remove(conn);
								this.connObjectListView.SetObjects(this.settings.Connections, true);
							}
						}
					}
				}
				else if (connObjectListView.SelectedObjects.Count > 1)
				{
					IEnumerable<NetConnection> selectedConns = connObjectListView.SelectedObjects.Cast<NetConnection>();
					if (DialogResult.OK == MessageBox.Show(this, "Are you sure you wish to remove the selected network connection settings?", "Remove Network Connections", MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
					{
						// The multi-select path keeps the same rule: after one confirmation, each
						// connection that matches a selected item by Equals and is a
						// WirelessConnection is removed.
						settings.Connections.RemoveAll (c => selectedConns.Any(s => c.Equals(s) && c is WirelessConnection));
						this.connObjectListView.SetObjects(this.settings.Connections, true);
					}
				}
			}
			catch (Exception ex)
			{
                ConsoleLog.LogException(ex, true);
				MessageBox.Show(string.Format("Error occurred while removing network connection settings. ({0} : {1})", ex.GetType(), ex.Message), "Network Configuration Applet Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void defaultButton_Click(object sender, EventArgs e)
		{
			try
			{
				NetConnection conn = connObjectListView.SelectedObject as NetConnection;
				if (conn != null && !conn.IsDefault && DialogResult.OK == MessageBox.Show(this, string.Format("Are you sure you wish to make \"{0}\" the default network connection?", conn.DisplayName), "Default Network Connection", MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
				{
					// The default is recorded by name on the config, and the list is reloaded to
					// redraw the rows.
					settings.DefaultConnection = conn.Name;
					this.connObjectListView.SetObjects(this.settings.Connections, true);
				}
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex, true);
				MessageBox.Show(string.Format("Error occurred while setting default network connection. ({0} : {1})", ex.GetType(), ex.Message), "Network Configuration Applet Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			try
			{
				Cursor = Cursors.WaitCursor;

				// The dialog closes only when Save returns true; otherwise it stays open with the
				// edits intact. The snapshot is kept, so the caller still sees what was changed.
				if (settings.Save())
				{
					DialogResult = DialogResult.OK;
					Close();
				}
			}
			catch (Exception ex)
			{
				// A failure here is only logged; the dialog stays open, and finally restores the
				// cursor either way.
				ConsoleLog.LogException(ex, true);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
		}
    }
}
