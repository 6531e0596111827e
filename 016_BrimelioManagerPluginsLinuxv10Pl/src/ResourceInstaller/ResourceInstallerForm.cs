/*
 * Lets the user collect certificate, printer-driver, wallpaper and desktop-image files for one
 * configuration group and push them into that group's client configuration. On load the form reads
 * the server share path, builds one tree node per ResourceCategory, and fills each category's
 * FileList from the files already in the configuration archive. Selecting a node shows that
 * category's FileList in the list view. Add, drag-and-drop and remove edit the lists in memory. OK
 * copies local files into the share's ConfigImport folder and asks the server to inject them,
 * sending along the archive paths the user removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Microsoft.VisualBasic.FileIO;


using Brimelio.Controls;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.ResourceInstaller
{
    public partial class ResourceInstallerForm : Form
    {
        #region Constructors
        public ResourceInstallerForm()
        {
            InitializeComponent(); 
        }
        /// <summary>
        /// The group id must be set, here or through UID, before the form loads, since both server
        /// calls use it.
        /// </summary>
        public ResourceInstallerForm(int uid)
            : this()
        {
            this.UID = uid;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Fills each category's FileList from the files already in the group's configuration
        /// archive and returns false if the group can't be read or anything throws. It must run
        /// after the tree nodes exist, because it finds categories through their Tag.
        /// </summary>
        private bool GetExistingImportFiles()
        {
            ConfigGroup grp = null;
            List<string> existingImports = new List<string>();
            try
            {
                // The group name, with an "_templates\" prefix for templates, identifies the
                // archive on the server. For example, a template named Base becomes
                // "_templates\Base" and any other group stays "Base".
                grp = RemotingClient.Instance.ConfigGroup_Get(uid);
                if (null == grp)
                {
                    MessageBox.Show(this, "Failed retrieve configuration group.", "Invalid Config ID", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                ProgressDialogBox dlg = new ProgressDialogBox("Retrieving existing import files from client configuration...");
                dlg.DoWork += new DoWorkEventHandler(delegate(object workSender, DoWorkEventArgs workArgs) {
                    // Asks for everything under the import folder plus the single desktop image
                    // file.
                    existingImports.AddRange ( RemotingClient.Instance.ClientCfg_GetConfigArchiveFileList( ( grp.Type == ConfigGroupType.Template ? @"_templates\" : "" ) + grp.Name, new string[] { Path.Combine(@"tmp\config\files\import", "*"), Path.Combine(@"tmp\config\files","desktop_img.jpg") } ) );
                });
                dlg.ShowDialog(this, null);
                foreach(string file in existingImports)
                {
                    // Archive paths use forward slashes. Swapping them for backslashes gives
                    // relative paths such as "tmp\config\files\import\a.crt", which later let
                    // remove tell archive entries apart from local files.
                    FileInfo fi = new FileInfo(file.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
                    foreach(TreeNode node in this.treeView.Nodes)
                    {
                        ResourceCategory rc = node.Tag as ResourceCategory;
                        if (null != rc)
                        {
                            // A file is skipped for a category when its bare name or its full path
                            // is in that category's Exceptions list, compared without regard to
                            // case.
                            if (!rc.Exceptions.Contains(fi.Name, StringComparer.OrdinalIgnoreCase) && !rc.Exceptions.Contains(fi.FullName, StringComparer.OrdinalIgnoreCase))
                            {
                                // A file matches by extension, which FileInfo reports with its
                                // leading dot. The one exception is the "wp" category, which also
                                // takes the extensionless "default_wp".
                                if( rc.Extensions.Contains(fi.Extension) || ( rc.Name.Equals("wp") && fi.Name.Equals("default_wp") ) )
                                {
                                    if( rc.Name.Equals("wp") )
                                    {
                                        // Wallpaper holds at most one file, so each match replaces
                                        // the previous one.
                                        rc.FileList.Clear();
                                    }
                                    // A file whose extension appears in several categories is
                                    // added to each of them.
                                    rc.FileList.Add(fi);
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true, "Failed to retriev existing import file(s) from client configuration.");
            }
            return false;
        }

        /// <summary>
        /// Copies every listed local file into the group's import folder on the share, then asks
        /// the server to add those files and delete the ones in removeFileList. Returns true only
        /// when the copies and the injection request finish without an exception, and OK closes the
        /// form only then.
        /// </summary>
        private bool CopyFilesToRep()
        {
            ConfigGroup grp = null;
            string uncRepPath = "";
            string impDir = "";
            ResourceCategory rc = null;
            FileInfo impDest = null;
            try
            {
                grp = RemotingClient.Instance.ConfigGroup_Get(uid);
                if (null == grp)
                {
                    MessageBox.Show(this, "Failed retrieve configuration group.", "Invalid Config ID", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                if( ConfigGroupType.XmlConfigClient == grp.Type )
                {
                    // A client group is staged in ConfigImport\<name> and a template in
                    // ConfigImport\_templates\<name>. Any other group type leaves the path empty.
                    uncRepPath = System.IO.Path.Combine(uncPath, "ConfigImport", grp.Name);
                }
                else if( ConfigGroupType.Template == grp.Type )
                {
                    uncRepPath = System.IO.Path.Combine(uncPath, "ConfigImport", @"_templates" + @"\" + grp.Name);
                }
                // A share of this machine is reached at its local folder.
                impDir = NetPath.GetLocalPath(uncRepPath);

                foreach( TreeNode node in this.treeView.Nodes )
                {
                    rc = node.Tag as ResourceCategory;
                    if ( null != rc)
                    {
                        // The folder is created only when some category has files, so an empty
                        // form makes no directory.
                        if (rc.FileList.Count > 0)
                        {
                            if (!Directory.Exists(impDir))
                            {
                                Directory.CreateDirectory(impDir);
                            }
                            foreach (FileInfo file in rc.FileList)
                            {
                                // A file that doesn't exist at its path is skipped. Entries loaded
                                // from the archive hold relative paths, so for them the check runs
                                // against the current directory.
                                if (file.Exists)
                                {
									// Wallpaper and desktop image go to fixed names under
									// tmp\config\files, so a new file replaces whatever the client
									// had. Other files keep their own name at the top of the
									// import folder.
									if (rc.Name.Equals("wp"))
									{
										impDest = new FileInfo(System.IO.Path.Combine(impDir, @"tmp\config\files", "default_wp"));
									}
									else if (rc.Name.Equals("deskimage"))
									{
										impDest = new FileInfo(System.IO.Path.Combine(impDir, @"tmp\config\files", "desktop_img.jpg"));
									}
									else
									{
										impDest = new FileInfo(System.IO.Path.Combine(impDir, file.Name));
									}

                                    try
                                    {
                                        // AllDialogs shows the Windows copy progress and overwrite
                                        // prompts. ThrowException turns a user cancel into
                                        // OperationCanceledException.
                                        FileSystem.CopyFile(file.FullName, impDest.FullName, UIOption.AllDialogs, UICancelOption.ThrowException);
                                    }
                                    catch (OperationCanceledException)
                                    {
                                        MessageBox.Show(string.Format("Copy '{0}' to '{1}' canceled.", file.Name, impDest.DirectoryName), "Copy File Canceled", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        // A cancel or copy error stops at once: files copied so
                                        // far stay on the share and no injection is requested.
                                        return false;
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(string.Format("Error occurred while copying file to server. ({0})", ex.Message), "Config File Copy Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
                ProgressDialogBox dlg = new ProgressDialogBox("Injecting files into client configuration...");
                dlg.DoWork += new DoWorkEventHandler(delegate(object workSender, DoWorkEventArgs workArgs) {
                    // The server is given the share path rather than the local one, and also
                    // receives the archive paths to delete. ValuesChanged is set only after this
                    // call returns.
                    RemotingClient.Instance.ClientCfg_AddRemoveConfigFiles( ( grp.Type == ConfigGroupType.Template ? @"_templates\" : "" ) + grp.Name, null, uncRepPath, this.removeFileList);
                    this.ValuesChanged = true;
                });
                dlg.ShowDialog(this, null);
                return true;
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true, "Failed to copy config import file(s) to server repository.");
            }
            return false;
        }

        /// <summary>
        /// Every row takes its icon from the currently selected tree node, so all rows show their
        /// category's icon. A node must be selected before rows are drawn.
        /// </summary>
        private void InitObjectListView()
        {
            this.fileNameOlvColumn.ImageGetter = new ImageGetterDelegate(delegate(object rowObject) {
                return this.treeView.SelectedNode.ImageIndex;
            });
        }

        /// <summary>
        /// Order matters. Share details come first for CopyFilesToRep, nodes next for
        /// GetExistingImportFiles, and selection last, so the first AfterSelect shows the loaded
        /// files.
        /// </summary>
        private void ResourceInstallerForm_Load(object sender, EventArgs e)
        {
            try
            {
                this.shareExists = RemotingClient.Instance.Share_Exists();
                this.uncPath = RemotingClient.Instance.Share_GetUncPath();
            }
            catch
            {
                this.shareExists = false;
                this.uncPath = "";
            }
            this.InitObjectListView();
            foreach (ResourceCategory resCat in ResourceCategory.GetCategories())
            {
                // Each node is keyed by the category's Name and carries the category in Tag, which
                // the rest of the form reads back.
                this.treeView.Nodes.Add(resCat.Name, resCat.DisplayName, resCat.ImageIndex, resCat.ImageIndex).Tag = resCat;
            }
            GetExistingImportFiles();

            // Assumes at least one category exists, since Nodes[0] is selected unconditionally.
            this.treeView.SelectedNode = this.treeView.Nodes[0];
        }

        /// <summary>
        /// Also called directly with null arguments to refresh the list after its contents change.
        /// The arguments are only passed through when the method re-invokes itself on the UI
        /// thread.
        /// </summary>
        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (InvokeRequired)
            {
                // Calls from a worker thread, such as the drag-drop worker, are moved to the UI
                // thread before touching controls.
                Invoke((MethodInvoker)(() => this.treeView_AfterSelect(sender, e)));
                return;
            }
            ResourceCategory resCat;
            if (null != this.treeView.SelectedNode)
            {
                resCat = (this.treeView.SelectedNode.Tag as ResourceCategory);
                if (null != resCat)
                {
                    // The list view is bound to the category's own FileList, so later edits to
                    // that list appear after the next refresh.
                    this.filesObjectListView.Objects = resCat.FileList;
                    if (InvokeRequired)
                    {
                        Invoke((MethodInvoker)(() =>
                        {
                            // titles and descriptions are indexed by the category's ImageIndex. An
                            // index of 2, for example, shows "Wallpaper" and its one-image note,
                            // so ImageIndex must stay between 0 and 3.
                            this.headerTitleLabel.Text = this.titles[resCat.ImageIndex];
                            this.headerDescriptionLabel.Text = this.descriptions[resCat.ImageIndex];
                        }));
                        return;
                    }
                    this.headerTitleLabel.Text = this.titles[resCat.ImageIndex];
                    this.headerDescriptionLabel.Text = this.descriptions[resCat.ImageIndex];
                }
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Also wired to the context menu's Add item. It does nothing unless a node with a
        /// ResourceCategory is selected.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            ResourceCategory resCat = null;
            if (null != this.treeView.SelectedNode)
            {
                resCat = (this.treeView.SelectedNode.Tag as ResourceCategory);
                if (null != resCat)
                {
                    this.installFileDialog.Title = string.Format("Select the {0} file(s) to install", resCat.Name);
                    this.installFileDialog.Filter = resCat.Filter;
                    // The dialog's filter and multiselect come from the category, so single-image
                    // categories can limit the pick.
                    this.installFileDialog.Multiselect = resCat.Multiselect;

                    if (resCat.Name.Equals("wp"))
                    {
                        MessageBox.Show(this, "NOTE: Only one wallpaper image can be installed at a time. The selected image will become the default wallpaper for the client.", "Wallpaper Resource", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else if (resCat.Name.Equals("deskimage"))
                    {
                        MessageBox.Show(this, "NOTE: Only one desktop image can be installed at a time. The selected image will become the default for the client.", "Desktop Image Resource", MessageBoxButtons.OK, MessageBoxIcon.Information);

                    }


                    if (DialogResult.OK == this.installFileDialog.ShowDialog())
                    {
                        if (resCat.Name.Equals("wp") || resCat.Name.Equals("deskimage") )
                        {
                            // Wallpaper and desktop image keep one file, so the old entry is
                            // cleared only after the user confirms a new pick. Cancelling the
                            // dialog keeps the old entry.
                            resCat.FileList.Clear();
                        }
                        foreach (string s in this.installFileDialog.FileNames)
                        {
                            if (!s.IsEmpty())
                            {
                                FileInfo file = new FileInfo(s);
                                if (!resCat.FileList.Contains(file))
                                {
                                    resCat.FileList.Add(file);
                                }
                            }
                        }

                        // Rebinds the list so the added files appear.
                        this.treeView_AfterSelect(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// On failure the dialog stays open with the lists intact so the user can retry.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (this.CopyFilesToRep())
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Draws an etched 3D border around the panel's client area.
        /// </summary>
        private void splitContainer_Panel1_Paint(object sender, PaintEventArgs e)
        {
            ControlPaint.DrawBorder3D(e.Graphics, (sender as Control).ClientRectangle, Border3DStyle.Etched, Border3DSide.All);
        }

        private void splitContainer_Panel2_Paint(object sender, PaintEventArgs e)
        {
            ControlPaint.DrawBorder3D(e.Graphics, (sender as Control).ClientRectangle, Border3DStyle.Etched, Border3DSide.All);
        }

        /// <summary>
        /// Only file drops are accepted, and as a copy. Any other data shows the no-drop cursor.
        /// </summary>
        private void filesObjectListView_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Each dropped file goes to every category whose extension list contains its extension,
        /// whatever node is selected. A file that matches no category is dropped silently.
        /// </summary>
        private void filesObjectListView_DragDrop(object sender, DragEventArgs e)
        {
            string[] draggedFiles;
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                draggedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);

                // The message's {0} is filled with the number of dropped files, so dropping 3
                // files shows "Adding 3 resource files...".
                ProgressDialogBox dlg = new ProgressDialogBox(null, "Adding {0} resource files...", draggedFiles.Length);
                dlg.DoWork += new DoWorkEventHandler(delegate(object workSender, DoWorkEventArgs workArgs){
                    string extension;
                    for (int i = 0; i < draggedFiles.Length; i++)
                    {
                        extension = Path.GetExtension(draggedFiles[i]);
                        foreach (TreeNode node in this.treeView.Nodes)
                        {
                            ResourceCategory rc = node.Tag as ResourceCategory;
                            if (null != rc)
                            {
                                if (rc.Extensions.Contains(extension))
                                {
                                    // As when loading, the wallpaper list is cleared so only the
                                    // last dropped wallpaper remains.
                                    if (rc.Name.Equals("wp"))
                                    {
                                        rc.FileList.Clear();
                                    }
                                    rc.FileList.Add(new FileInfo(draggedFiles[i]));
                                }
                            }
                        }
                    }
                    // The worker may run off the UI thread, which is why AfterSelect checks
                    // InvokeRequired.
                    this.treeView_AfterSelect(null, null);
                });
                dlg.ShowDialog(this, null);
            }
        }

        private void filesContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // The assignment sets Remove's visibility and Add gets the opposite. With one or more
            // rows selected, Remove shows and Add hides, and with none only Add shows.
            this.addToolStripMenuItem.Visible = !(this.removeToolStripMenuItem.Visible = this.filesObjectListView.SelectedObjects.Count > 0);
        }

        private void filesObjectListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // The Delete key runs the same confirmation and removal as the menu item.
                this.removeToolStripMenuItem_Click(sender, e);
            }
        }

        /// <summary>
        /// Removes the selected rows from the selected category after a Yes answer. Entries that
        /// came from the archive are also recorded in removeFileList, so CopyFilesToRep asks the
        /// server to delete them.
        /// </summary>
        private void removeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ResourceCategory rc = null;
            if (this.filesObjectListView.SelectedObjects.Count > 0)
            {
                if (null != (rc = this.treeView.SelectedNode.Tag as ResourceCategory))
                {
                    // A non-null SelectedObject gets a prompt naming the file. Otherwise the
                    // prompt gives the number of selected rows.
                    if (null != this.filesObjectListView.SelectedObject)
                    {
                        FileInfo file = this.filesObjectListView.SelectedObject as FileInfo;
                        if (DialogResult.Yes != MessageBox.Show(string.Format("Are you certain you wish to remove '{0}' from the list?", file.Name), "Remove Item", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (DialogResult.Yes != MessageBox.Show(string.Format("Are you certain you wish to remove these {0} items from the list?", this.filesObjectListView.SelectedObjects.Count), "Remove Items", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                        {
                            return;
                        }
                    }
                    foreach (FileInfo fi in this.filesObjectListView.SelectedObjects)
                    {
                        rc.FileList.Remove(fi);
                        // FileInfo.ToString returns the path it was built from. Archive entries
                        // were built from relative "tmp\config\files..." paths, while added local
                        // files carry full paths, so only archive entries are recorded.
                        if (fi.ToString().StartsWith(@"tmp\config\files"))
                        {
                            this.removeFileList.Add(fi.ToString());
                        }
                    }
                    this.treeView_AfterSelect(null, null);
                }
            }
        }
        #endregion

		#region Properties
		public int UID
        {
            get { return uid; }
            set { uid = value;  }
        }
        /// <summary>
        /// -1 until a group id is supplied through the constructor or UID.
        /// </summary>
        private int uid = -1;
        private string uncPath = "";
        private bool shareExists = false;
		/// <summary>
		/// Relative archive paths of removed existing files, sent with the injection request in
		/// CopyFilesToRep.
		/// </summary>
		List<String> removeFileList = new List<string>();
        /// <summary>
        /// Order follows category ImageIndex: 0 certificates, 1 printer drivers, 2 wallpaper, 3
        /// desktop image. The descriptions array uses the same order.
        /// </summary>
        private readonly string[] titles = { "Certificates", "Printer Drivers", "Wallpaper", "Desktop Image" };
        private readonly string[] descriptions = { "Import security certificates.", "Add Linux printer drivers (PPD).", "Import an image to replace the current wallpaper.\r\nNOTE: Only one image file can be used at a time." , "Import an image to replace the current theme background.\r\nNOTE: Only one image file can be used at a time."};
        /// <summary>
        /// Set true once the server injection request returns, so a caller can tell whether the
        /// configuration was touched.
        /// </summary>
        public bool ValuesChanged { get; protected set; }
        #endregion
    }
}
