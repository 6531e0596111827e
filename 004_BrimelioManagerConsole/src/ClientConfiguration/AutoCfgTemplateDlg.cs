/*
 * Shows and edits the configuration templates attached to one thin-client group. It keeps
 * ConfigGroup templates and XmlConfigObject templates in two separate ordered lists and always
 * shows them together, config groups first. The group passed in is cloned, and each add, remove
 * and reorder rewrites the clone's ConfigGroupIds or XmlConfigObjectIds from those lists, so the
 * updated clone is what Group returns. Load sets up the state the handlers rely on: the privilege
 * flag, the template lists, the first button states and the server share lookup. Import and export
 * stage files on that share through the remoting client, and the list's cell editor sends renames
 * and description changes straight to the server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Console.ClientConfiguration
{
    public partial class AutoCfgTemplateDlg : Form
    {
        #region GLOBAL VARIABLE DECLARATIONS

        /// <summary>
        /// Starts true so the getter has a value before Load runs. Load overwrites it with the
        /// server's answer for Privilege.ManageTemplateConfigurations.
        /// </summary>
        private bool hasManageTemplatesPrivilege = true;

        /// <summary>
        /// True only after Load's Share_Exists call succeeds and returns true. Any exception there
        /// leaves it false. Import and export test this first and show a warning instead of
        /// touching the share.
        /// </summary>
        private bool shareExists;

        /// <summary>
        /// Working copy of the group. It holds whatever Clone() returned for the value given to
        /// Group, not the assigned instance. The id lists on this object are rewritten by add,
        /// remove, delete and the move buttons.
        /// </summary>
        private ThinClientGroup group;

        /// <summary>
        /// ConfigGroup templates in the order they are shown and the order their ids are written
        /// back to the group. PopulateListView replaces this list with the server's answer when the
        /// group has more ids than loaded objects.
        /// </summary>
        private List<ConfigGroup> configGroups = new List<ConfigGroup>();

        /// <summary>
        /// XmlConfigObject templates, kept apart from configGroups. They are always shown after
        /// every config group and reordered only among themselves.
        /// </summary>
        private List<XmlConfigObject> xmlConfigObjects = new List<XmlConfigObject>();

        /// <summary>
        /// Shared remoting client singleton. Every server call in this dialog goes through it:
        /// privilege check, template fetch, import, export, rename, delete and share lookup.
        /// </summary>
        private RemotingClient rem = RemotingClient.Instance;

        /// <summary>
        /// UNC path of the server share, or empty if the lookup in Load failed. It is the starting
        /// folder for the file and folder dialogs and the place where import and export stage their
        /// files.
        /// </summary>
        private String uncPath = String.Empty;

        #endregion GLOBAL VARIABLE DECLARATIONS


        #region CONSTRUCTORS

        /// <summary>
        /// InitializeComponent must run first so that tmplNameOlvColumn exists before its
        /// ImageGetter is assigned.
        /// </summary>
        public AutoCfgTemplateDlg()
        {
            InitializeComponent();
            // Picks the row icon by index into smallImageList. XML templates get 1, keyed
            // "XmlRegEdit_16.png", and every other row gets 0, keyed "database_table.png".
            tmplNameOlvColumn.ImageGetter = delegate(Object row)
            {
                if (row is XmlConfigObject)
                    return 1;
                else
                    return 0;
            };
        }

        /// <summary>
        /// Chains to the parameterless constructor so the image getter is set. It then goes through
        /// the Group setter, so the dialog works on a clone. A null group fails here because the
        /// setter calls Clone on it.
        /// </summary>
        public AutoCfgTemplateDlg(ThinClientGroup group)
            : this()
        {
            this.Group = group;
        }

        #endregion CONSTRUCTORS


        #region PROPERTIES

        /// <summary>
        /// Read by Load and the selection handler to enable editing and toolbar buttons, and by the
        /// double-click handler. It is true until Load replaces it with the server's answer.
        /// </summary>
        public Boolean HasManageTemplatesPrivilege
        {
            get
            {
                return this.hasManageTemplatesPrivilege;
            }
        }

        /// <summary>
        /// Returns the working clone, including every id-list change made in this dialog.
        /// </summary>
        public ThinClientGroup Group
        {
            get
            {
                return this.group;
            }
            set
            {
                // Stores a clone rather than the caller's object. Edits made here then reach the
                // caller only through this getter.
                this.group = (ThinClientGroup)value.Clone();
            }
        }


        #endregion PROPERTIES


        #region PRIVATE METHODS

        /// <summary>
        /// Fills the two template lists and rebinds the list view. If a remote call throws, the
        /// exception reaches the caller, and the finally block still restores the cursor.
        /// </summary>
        private void PopulateListView()
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                // With no group, nothing is fetched and the view shows whatever the two lists
                // already hold.
                if (this.group != null)
                {
                    // Fetches only when the group carries more ids than loaded objects. For
                    // example, ConfigGroupIds {3, 7} with an empty ConfigGroups gives 2 > 0, so
                    // both templates are fetched. When the counts are equal, nothing is fetched
                    // and the field keeps its current contents. The result goes into the field,
                    // not into group.ConfigGroups, so later calls fetch again while the counts
                    // still differ.
                    if (this.group.ConfigGroupIds.Count > this.group.ConfigGroups.Count)
                    {
                        this.configGroups = this.rem.ClientCfg_GetTemplates(this.group.ConfigGroupIds);
                    }

                    // Same test for XML templates, done independently of the config groups.
                    if (this.group.XmlConfigObjectIds.Count > this.group.XmlConfigObjects.Count)
                    {
                        this.xmlConfigObjects = this.rem.XMLConfig_GetTemplates(this.group.XmlConfigObjectIds == null ? null : this.group.XmlConfigObjectIds.ToArray());
                    }
                }

                // Batching the rebind between BeginUpdate and EndUpdate avoids repainting row by
                // row. The same concatenation is repeated after every change in this class, so
                // config groups always come first.
                this.templatesObjectListView.BeginUpdate();
                this.templatesObjectListView.Objects = this.configGroups.Cast<IConfigObject>().Concat(this.xmlConfigObjects.Cast<IConfigObject>()).ToList();
                this.templatesObjectListView.EndUpdate();
            }
            finally { Cursor = Cursors.Default; }
        }

        #endregion PRIVATE METHODS


        #region EVENT-HANDLING METHODS

        /// <summary>
        /// Order matters here. The privilege is fetched before the edit mode and button states are
        /// derived from it, and the lists are filled before the selection handler reads them.
        /// </summary>
        private void AutoCfgTemplateDlg_Load(Object sender, EventArgs e)
        {
            // Load always hides this button. The selection handler later changes only its Enabled
            // state, never Visible.
            this.deleteToolStripButton.Visible = false;
            // Overwrites the true default that the getter returned until now. The second argument
            // is passed as 0.
            this.hasManageTemplatesPrivilege = this.rem.HasPrivilege(Privilege.ManageTemplateConfigurations, 0);

            // A stored Size.Empty leaves the designer's 584x362 size in place. Any other stored
            // size is the one FormClosing saved last time.
            if (Properties.Settings.Default.TemplatesFormSize != Size.Empty)
            {
                this.Size = Properties.Settings.Default.TemplatesFormSize;
            }

            // Without the privilege, a single click no longer opens the name and description cell
            // editors.
            this.templatesObjectListView.CellEditActivation = HasManageTemplatesPrivilege ? ObjectListView.CellEditActivateMode.SingleClick : ObjectListView.CellEditActivateMode.None;

            // The info box is shown while the setting is true. The setting is written only when
            // the user confirms with OK after clearing the "always show" option, and it is then
            // saved as false.
            if (Properties.Settings.Default.ShowTemplateInfoMessage)
            {
                TemplateInfoMessageBox dlg = new TemplateInfoMessageBox();
                if (DialogResult.OK == dlg.ShowDialog(this.Parent))
                {
                    if (!dlg.AlwaysShowMessage)
                    {
                        Properties.Settings.Default.ShowTemplateInfoMessage = dlg.AlwaysShowMessage;
                        Properties.Settings.Default.Save();
                    }
                }
            }

            // The group may be null when the parameterless constructor was used, so the title
            // suffix is optional.
            if (null != this.group)
            {
                this.Text += " - " + this.group.Name;
            }

            this.PopulateListView();
            // Called directly to set the first toolbar state. The handler ignores sender and e, so
            // nulls are fine.
            this.templatesObjectListView_SelectedIndexChanged(null, null);

            // Share lookup failures are not reported here. They only turn shareExists off and
            // clear uncPath, and import and export then show their warning.
            try
            {
                this.shareExists = this.rem.Share_Exists();
                this.uncPath = this.rem.Share_GetUncPath();
            }
            catch
            {
                this.shareExists = false;
                this.uncPath = String.Empty;
            }
        }

        /// <summary>
        /// Needs a non-null group, because the group's platform and current ConfigGroups are passed
        /// to the picker dialog.
        /// </summary>
        private void addToolStripButton_Click(Object sender, EventArgs e)
        {
            // The stacking note appears before the picker when the group already has config
            // groups. Otherwise it appears after the picker, and only if more than one template
            // was chosen.
            if (this.group.ConfigGroups.Count > 0)
            {
                MessageBox.Show("NOTE: Auto-configuration will apply templates in the order they were added to the configuration, and the first template is considered the primary configuration.", "Stacking Configuration Templates", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            AddCfgTemplateDlg dlg = new AddCfgTemplateDlg(this.group.Platform, this.group.ConfigGroups);
            if (DialogResult.OK == dlg.ShowDialog(this))
            {
                if (this.group.ConfigGroups.Count == 0 && dlg.SelectedTemplates.Count > 1)
                {
                    MessageBox.Show("NOTE: Auto-configuration will apply templates in the order they were added to the configuration, and the first template is considered the primary configuration.", "Stacking Configuration Templates", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                //for the newly selected templates being added refresh the lists
                foreach (IConfigObject obj in dlg.SelectedTemplates)
                {
                    if (obj is XmlConfigObject)
                    {
                        // The Contains checks keep a template already in a list from being added a
                        // second time. Templates are sorted into the XML list or the config list
                        // by runtime type.
                        if (!this.xmlConfigObjects.Contains(obj))
                            this.xmlConfigObjects.Add(obj as XmlConfigObject);
                    }
                    else if (obj is ConfigGroup)
                    {
                        if (!this.configGroups.Contains(obj))
                            this.configGroups.Add(obj as ConfigGroup);
                    }
                }

                // Rebuilds both id lists from the local lists in their current order, dropping XML
                // templates with an empty UID and config groups whose Id is not positive. For
                // example, config groups with Ids 5, 0 and 9 give ConfigGroupIds {5, 9}.
                this.group.XmlConfigObjectIds = xmlConfigObjects?.Where(o => !o.UID.IsEmpty()).Select(o => o.UID).ToList() ?? new List<string>();
                this.group.ConfigGroupIds = configGroups?.Where(g => g.Id > 0).Select(g => g.Id).ToList() ?? new List<int>();
                this.templatesObjectListView.BeginUpdate();
                this.templatesObjectListView.Objects = this.configGroups.Cast<IConfigObject>().Concat(this.xmlConfigObjects.Cast<IConfigObject>()).ToList();
                this.templatesObjectListView.EndUpdate();
            }
        }

        /// <summary>
        /// Shared by remove and delete. It changes only the group clone and the local lists, never
        /// the server, and then rebinds the view. Any object that is not an XmlConfigObject takes
        /// the ConfigGroup path: its Id is removed from ConfigGroupIds, and the `as` cast yields
        /// null for a non-ConfigGroup.
        /// </summary>
        private void RemoveTemplateConfigGroup(IConfigObject template)
        {
            if (template is XmlConfigObject)
            {
                this.group.XmlConfigObjectIds.Remove(template.UID);
                this.xmlConfigObjects.Remove(template as XmlConfigObject);
            }
            else
            {
                this.group.ConfigGroupIds.Remove(template.Id);
                this.configGroups.Remove(template as ConfigGroup);
            }

            this.templatesObjectListView.BeginUpdate();
            this.templatesObjectListView.Objects = this.configGroups.Cast<IConfigObject>().Concat(this.xmlConfigObjects.Cast<IConfigObject>()).ToList();
            this.templatesObjectListView.EndUpdate();
        }

        /// <summary>
        /// Detaches the selected templates from this group only. The templates themselves stay on
        /// the server.
        /// </summary>
        private void removeToolStripButton_Click(Object sender, EventArgs e)
        {
            Int32 selCnt = this.templatesObjectListView.SelectedObjects.Count;
            if (selCnt > 0)
            {
                // The message and title are made plural by count. With 3 selected, the text ends
                // "templates from this auto-configuration group?" and the title is "Remove
                // Configuration Templates".
                String msg = "Are sure you wish to remove the selected configuration template";
                if (selCnt > 1)
                {
                    msg += "s";
                }
                msg += " from this auto-configuration group?";

                if (DialogResult.OK == MessageBox.Show(msg, "Remove Configuration Template" + (selCnt > 1 ? "s" : ""), MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                {
                    this.Cursor = Cursors.WaitCursor;

                    foreach (IConfigObject template in this.templatesObjectListView.SelectedObjects)
                    {
                        this.RemoveTemplateConfigGroup(template);
                    }

                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Deletes the selected templates on the server. Load hides this button, so its Visible
        /// state decides whether the handler can be reached from the toolbar.
        /// </summary>
        private void deleteToolStripButton_Click(Object sender, EventArgs e)
        {
            Int32 selCnt = this.templatesObjectListView.SelectedObjects.Count;
            if (selCnt > 0)
            {
                String msg = "Are sure you wish to delete the configuration template";
                if (selCnt > 1)
                {
                    msg += "s";
                }
                msg += " from the database?";

                if (DialogResult.OK == MessageBox.Show(msg, "Delete Configuration Template" + (selCnt > 1 ? "s" : ""), MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                {
                    this.Cursor = Cursors.WaitCursor;

                    foreach (IConfigObject template in this.templatesObjectListView.SelectedObjects)
                    {
                        if (template is XmlConfigObject)
                        {
                            // XML templates are deleted by UID and config templates by Name. A
                            // template leaves the local lists and the group ids only when the
                            // server reports success, so a failed delete stays listed.
                            if (this.rem.XMLConfig_DeleteConfig(template.UID))
                            {
                                //remove the template configuration from the autocfg group
                                this.RemoveTemplateConfigGroup(template);
                            }
                        }
                        else
                        {
                            if (this.rem.ClientCfg_DeleteTemplate(template.Name))
                            {
                                //remove the template configuration from the autocfg group
                                this.RemoveTemplateConfigGroup(template);
                            }
                        }
                    }

                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Moves the single selected template up one place within its own type's list. XML and
        /// config lists are reordered separately because the view always shows config groups before
        /// XML templates.
        /// </summary>
        private void moveUpToolStripButton_Click(Object sender, EventArgs e)
        {
            IConfigObject template = this.templatesObjectListView.SelectedObject as IConfigObject;
            if (template != null)
            {
                if ((template is XmlConfigObject) && this.xmlConfigObjects.Count > 1)
                {
                    XmlConfigObject xmlTemplate = template as XmlConfigObject;
                    Int32 index = this.xmlConfigObjects.IndexOf(xmlTemplate);
                    // At index 0 nothing happens. Example: for [A, B, C] with B at index 1, B is
                    // removed and inserted at 0, giving [B, A, C]. The ids are then rewritten as
                    // B, A, C.
                    if (index > 0)
                    {
                        this.xmlConfigObjects.RemoveAt(index);
                        this.xmlConfigObjects.Insert(--index, xmlTemplate);
                        // The group's id order follows the list order, so a move changes the order
                        // written back to the group, not just what is displayed.
                        this.group.XmlConfigObjectIds = xmlConfigObjects?.Where(o => !o.UID.IsEmpty()).Select(o => o.UID).ToList() ?? new List<string>();
                        this.templatesObjectListView.BeginUpdate();
                        this.templatesObjectListView.Objects = this.configGroups.Cast<IConfigObject>().Concat(this.xmlConfigObjects.Cast<IConfigObject>()).ToList();
                        this.templatesObjectListView.EndUpdate();
                    }
                }
                else if ((template is ConfigGroup) && this.configGroups.Count > 1)
                {
                    ConfigGroup configGroup = template as ConfigGroup;
                    Int32 index = this.configGroups.IndexOf(configGroup);
                    if (index > 0)
                    {
                        this.configGroups.RemoveAt(index);
                        this.configGroups.Insert(--index, configGroup);
                        this.group.ConfigGroupIds = configGroups?.Where(g => g.Id > 0).Select(g => g.Id).ToList() ?? new List<int>();
                        this.templatesObjectListView.BeginUpdate();
                        this.templatesObjectListView.Objects = this.configGroups.Cast<IConfigObject>().Concat(this.xmlConfigObjects.Cast<IConfigObject>()).ToList();
                        this.templatesObjectListView.EndUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the move-up handler, moving the selected template down one place within its
        /// own type's list.
        /// </summary>
        private void moveDownToolStripButton_Click(Object sender, EventArgs e)
        {
            IConfigObject template = this.templatesObjectListView.SelectedObject as IConfigObject;
            if (template != null)
            {
                if ((template is XmlConfigObject) && this.xmlConfigObjects.Count > 1)
                {
                    XmlConfigObject xmlTemplate = template as XmlConfigObject;
                    Int32 index = this.xmlConfigObjects.IndexOf(xmlTemplate);
                    // The index > -1 test covers a template not found in the list. The upper bound
                    // stops at the last item. Example: for [A, B, C] with B at index 1, removing B
                    // leaves [A, C], and inserting at 2 gives [A, C, B].
                    if (index > -1 && index < this.xmlConfigObjects.Count - 1)
                    {
                        this.xmlConfigObjects.RemoveAt(index);
                        this.xmlConfigObjects.Insert(++index, xmlTemplate);
                        this.group.XmlConfigObjectIds = xmlConfigObjects?.Where(o => !o.UID.IsEmpty()).Select(o => o.UID).ToList() ?? new List<string>();
                        this.templatesObjectListView.BeginUpdate();
                        this.templatesObjectListView.Objects = this.configGroups.Cast<IConfigObject>().Concat(this.xmlConfigObjects.Cast<IConfigObject>()).ToList();
                        this.templatesObjectListView.EndUpdate();
                    }
                }
                else if ((template is ConfigGroup) && this.configGroups.Count > 1)
                {
                    ConfigGroup configGroup = template as ConfigGroup;
                    Int32 index = this.configGroups.IndexOf(configGroup);
                    if (index > -1 && index < this.configGroups.Count - 1)
                    {
                        this.configGroups.RemoveAt(index);
                        this.configGroups.Insert(++index, configGroup);
                        this.group.ConfigGroupIds = configGroups?.Where(g => g.Id > 0).Select(g => g.Id).ToList() ?? new List<int>();
                        this.templatesObjectListView.BeginUpdate();
                        this.templatesObjectListView.Objects = this.configGroups.Cast<IConfigObject>().Concat(this.xmlConfigObjects.Cast<IConfigObject>()).ToList();
                        this.templatesObjectListView.EndUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Only the first selected object is used, and only if it is a ConfigGroup. An XML template
        /// selection does nothing here; the selection handler also disables this button for XML
        /// rows.
        /// </summary>
        private void editToolStripButton_Click(Object sender, EventArgs e)
        {
            if (this.templatesObjectListView.SelectedObjects.Count > 0)
            {
                this.Cursor = Cursors.WaitCursor;

                ConfigGroup template = this.templatesObjectListView.SelectedObjects[0] as ConfigGroup;
                if (template != null)
                {
                    SnapinControl.EditConfiguration(this, template.Id);
                }

                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Copies a template archive to the server share, asks the server to import it for the
        /// group's platform, and then removes the staged copy.
        /// </summary>
        private void importToolStripButton_Click(Object sender, EventArgs e)
        {
            String fileToCopy = String.Empty;

            if (!this.shareExists)
            {
                MessageBox.Show("Unable to perform this action, please verify that the share \"ImageStore\" is available on your server.", "Image repository", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            this.Cursor = Cursors.AppStarting;

            try
            {
                // The dialog is a reused field, so the filter set below stays in effect the next
                // time it opens. Platforms other than Ceres, CentOS and Standard keep whatever
                // filter it had last, starting with the designer's tar-or-zip filter.
                this.openFileDlg.InitialDirectory = this.uncPath;

                if (this.group.Platform == ClientPlatform.Ceres)
                {
                    this.openFileDlg.DefaultExt = "zip";
                    this.openFileDlg.Filter = "Zip Files (*.zip)|*.zip|All Files (*.*)|*.*";
                }
                else if ((this.group.Platform == ClientPlatform.CentOS) || (this.group.Platform == ClientPlatform.Standard))
                {
                    this.openFileDlg.DefaultExt = "tar";
                    this.openFileDlg.Filter = "Tar Files (*.tar)|*.tar|All Files (*.*)|*.*";
                }

                if (DialogResult.OK == this.openFileDlg.ShowDialog(this))
                {
                    this.Cursor = Cursors.WaitCursor;

                    // The staged file keeps only the chosen file's name and is placed directly in
                    // the share folder.
                    fileToCopy = Path.Combine(this.uncPath, this.openFileDlg.SafeFileName);

                    // If a file of that name already sits on the share, for example because the
                    // user picked it from the share itself, no copy is made and the existing file
                    // is imported.
                    if (!File.Exists(fileToCopy))
                    {
                        try
                        {
                            // The Visual Basic copy shows the standard Windows copy dialogs.
                            // ThrowException turns a user cancel into OperationCanceledException,
                            // handled below. The early returns still pass through the outer
                            // finally, which restores the cursor.
                            Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(this.openFileDlg.FileName,
                                                                             fileToCopy,
                                                                             Microsoft.VisualBasic.FileIO.UIOption.AllDialogs,
                                                                             Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                        }
                        catch (OperationCanceledException)
                        {
                            MessageBox.Show("Copy " + this.openFileDlg.FileName + " to " + this.uncPath + " canceled.", "Copy File Canceled", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        catch (Exception copyEx)
                        {
                            MessageBox.Show("Error occurred while copying template to server. (" + copyEx.Message + ")", "Template Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                
                    // The server is given only the file name, so the file is looked up in the
                    // share. When this returns false, nothing is refreshed, the staged file stays,
                    // and no message is shown.
                    if (this.rem.ClientCfg_ImportTemplate(this.group.Platform, this.openFileDlg.SafeFileName))
                    {
                        this.PopulateListView();
                        // After a successful import the share copy is deleted, even when it was
                        // the file the user picked from the share. Delete errors are ignored
                        // because the import has already succeeded.
                        if (File.Exists(fileToCopy))
                        {
                            try
                            {
                                File.Delete(fileToCopy);
                            }
                            catch { }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error occurred while importing template. (" + ex.Message + ")", "Template Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally { Cursor = Cursors.Default; }
        }

        /// <summary>
        /// Exports selected config templates. For one selection, the server writes the file to the
        /// share and it is then moved to the chosen path. For several, each one is moved into a
        /// chosen folder.
        /// </summary>
        private void exportToolStripButton_Click(Object sender, EventArgs e)
        {
            if (this.templatesObjectListView.SelectedObjects.Count > 0)
            {
                if (!this.shareExists)
                {
                    MessageBox.Show("Unable to perform this action, please verify that the share \"ImageStore\" is available on your server.", "Image repository", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                this.Cursor = Cursors.AppStarting;

                try
                {
                    // A single selection is exported only if it is a ConfigGroup. A single XML
                    // template falls through with no action.
                    if (this.templatesObjectListView.SelectedObjects.Count == 1)
                    {
                        ConfigGroup grp = this.templatesObjectListView.SelectedObjects[0] as ConfigGroup;
                        if (grp != null)
                        {
                            this.saveFileDlg.InitialDirectory = this.uncPath;
                            // The suggested name and extension come from the template's platform.
                            // For example, Ceres template "Lab" gives "Lab.zip", and CentOS or
                            // Standard gives "Lab.tar". Other platforms keep the dialog's previous
                            // settings.
                            if (grp.Platform == ClientPlatform.Ceres)
                            {
                                this.saveFileDlg.Filter = "Zip Files (*.zip)|*.zip|All Files (*.*)|*.*";
                                this.saveFileDlg.DefaultExt = "zip";
                                this.saveFileDlg.FileName = grp.Name + ".zip";
                            }
                            else if ((grp.Platform == ClientPlatform.CentOS) || (grp.Platform == ClientPlatform.Standard))
                            {
                                this.saveFileDlg.Filter = "Tar Files (*.tar)|*.tar|All Files (*.*)|*.*";
                                this.saveFileDlg.DefaultExt = "tar";
                                this.saveFileDlg.FileName = grp.Name + ".tar";
                            }

                            if (DialogResult.OK == this.saveFileDlg.ShowDialog(this))
                            {
                                this.Cursor = Cursors.WaitCursor;

                                ProgressDialogBox progressDlg = new ProgressDialogBox("Exporting configuration template...");

                                // Runs as the progress dialog's DoWork. Exceptions thrown here are
                                // not caught by the outer catch; they arrive in RunWorkerCompleted
                                // as doneArgs.Error.
                                progressDlg.DoWork += delegate(Object workSender, DoWorkEventArgs workArgs)
                                {
                                    BackgroundWorker worker = workSender as BackgroundWorker;

                                    // The server is told only the file name part. It writes that
                                    // file into the share, and srcFile below is where the move
                                    // picks it up.
                                    String tmp = Path.GetFileName(this.saveFileDlg.FileName);
                                    worker.ReportProgress(0, "Exporting '" + grp.Name + "'...");
                                    if (this.rem.ClientCfg_ExportTemplate(grp.Name, tmp))
                                    {
                                        String srcFile = Path.Combine(this.uncPath, tmp);

                                        // If the destination already exists, it is overwritten.
                                        // The earlier save dialog normally asks before
                                        // overwriting. The move is skipped when the target is the
                                        // share file itself.
                                        if (!srcFile.Equals(this.saveFileDlg.FileName, StringComparison.OrdinalIgnoreCase))
                                        {
                                            Microsoft.VisualBasic.FileIO.FileSystem.MoveFile(srcFile,
                                                                                             this.saveFileDlg.FileName,
                                                                                             true);
                                        }
                                        workArgs.Result = true;
                                    }
                                    else
                                    {
                                        workArgs.Result = false;
                                    }
                                };

                                // Error is tested before Result on purpose.
                                // RunWorkerCompletedEventArgs.Result throws when Error is set, so
                                // reading it first would raise a second exception instead of
                                // showing the message.
                                progressDlg.RunWorkerCompleted += delegate(Object doneSender, RunWorkerCompletedEventArgs doneArgs)
                                {
                                    if (doneArgs.Error != null)
                                    {
                                        MessageBox.Show(String.Format("Error occurred while exporting template '{0}'.\r\n({1})", grp.Name, doneArgs.Error), "Template Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    else if (!(Boolean)doneArgs.Result)
                                    {
                                        MessageBox.Show("Failed to export template '" + grp.Name + "'.", "Template Export Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                };
                                progressDlg.ShowDialog(this, null);
                            }
                        }
                    }
                    else if (this.templatesObjectListView.SelectedObjects.Count > 1)
                    {
                        // The folder browser starts at the share. When the chosen folder is the
                        // share itself, each file stays where the server wrote it, because source
                        // and destination compare equal.
                        this.folderBrowserDlg.SelectedPath = this.uncPath;
                        if (DialogResult.OK == this.folderBrowserDlg.ShowDialog(this))
                        {
                            this.Cursor = Cursors.WaitCursor;

                            ProgressDialogBox progressDlg = new ProgressDialogBox("Exporting configuration templates...");

                            progressDlg.DoWork += delegate(Object workSender, DoWorkEventArgs workArgs)
                            {
                                BackgroundWorker worker = workSender as BackgroundWorker;
                                Boolean result = true;

                                // Each name gets an extension from its platform. "Lab" on Ceres
                                // becomes "Lab.zip", and on a platform outside the three checked
                                // it stays "Lab".
                                foreach (ConfigGroup grp in this.templatesObjectListView.SelectedObjects)
                                {
                                    String tmp = grp.Name;
                                    if (grp.Platform == ClientPlatform.Ceres)
                                    {
                                        tmp += ".zip";
                                    }
                                    else if ((grp.Platform == ClientPlatform.CentOS) || (grp.Platform == ClientPlatform.Standard))
                                    {
                                        tmp += ".tar";
                                    }

                                    worker.ReportProgress(0, "Exporting '" + grp.Name + "'...");
                                    if (this.rem.ClientCfg_ExportTemplate(grp.Name, tmp))
                                    {
                                        String srcFile = Path.Combine(this.uncPath, tmp);
                                        String dstFile = Path.Combine(this.folderBrowserDlg.SelectedPath, tmp);

                                        if (!srcFile.Equals(dstFile, StringComparison.OrdinalIgnoreCase))
                                        {
                                            Microsoft.VisualBasic.FileIO.FileSystem.MoveFile(srcFile,
                                                                                             dstFile,
                                                                                             true);
                                        }
                                        // One failure makes result false for good, and the loop
                                        // still exports the rest. Example: with three templates
                                        // and the second failing, the first and third are moved
                                        // and the final Result is false. Result is written every
                                        // pass, so it holds the running value.
                                        result = result && true;
                                    }
                                    else
                                    {
                                        result = false;
                                    }

                                    workArgs.Result = result;
                                }
                            };

                            // The same Error-before-Result order applies here. The messages cover
                            // the batch as a whole and do not name which template failed.
                            progressDlg.RunWorkerCompleted += delegate(Object doneSender, RunWorkerCompletedEventArgs doneArgs)
                            {
                                if (doneArgs.Error != null)
                                {
                                    MessageBox.Show(String.Format("Error occurred while exporting templates.\r\n({0})", doneArgs.Error), "Template Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else if (!(Boolean)doneArgs.Result)
                                {
                                    MessageBox.Show("Failed to export templates.", "Template Export Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            };
                            progressDlg.ShowDialog(this, null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(String.Format("Error occurred while exporting template.\r\n({0})", ex), "Template Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally { Cursor = Cursors.Default; }
            }
        }

        /// <summary>
        /// Recomputes every toolbar button from the current selection and the privilege. Load also
        /// calls it once with null arguments for the first state.
        /// </summary>
        private void templatesObjectListView_SelectedIndexChanged(Object sender, EventArgs e)
        {
            // Add and import depend only on the privilege, whatever is selected.
            this.addToolStripButton.Enabled = this.importToolStripButton.Enabled = this.HasManageTemplatesPrivilege;
            IConfigObject template = this.templatesObjectListView.SelectedObject as IConfigObject;

            if (template != null)
            {
                // For one selected template, each move button is enabled by that template's
                // position in its own type's list. Example: config groups [X, Y] with Y selected
                // gives index 1, so up is enabled and down is disabled, since 1 < 1 is false. The
                // move buttons do not check the privilege.
                if (template is XmlConfigObject)
                {
                    if (this.xmlConfigObjects.Count > 1)
                    {
                        Int32 index = this.xmlConfigObjects.IndexOf(template as XmlConfigObject);
                        this.moveUpToolStripButton.Enabled = index > 0;
                        this.moveDownToolStripButton.Enabled = index > -1 && index < this.xmlConfigObjects.Count - 1;
                    }
                    else
                    {
                        this.moveUpToolStripButton.Enabled = this.moveDownToolStripButton.Enabled = false;
                    }

                    // Editing is never offered for XML templates. For config groups it requires
                    // the privilege.
                    this.editToolStripButton.Enabled = false;
                }
                else if (template is ConfigGroup)
                {
                    if (this.configGroups.Count > 1)
                    {
                        Int32 index = this.configGroups.IndexOf(template as ConfigGroup);
                        this.moveUpToolStripButton.Enabled = index > 0;
                        this.moveDownToolStripButton.Enabled = index > -1 && index < this.configGroups.Count - 1;
                    }
                    else
                    {
                        this.moveUpToolStripButton.Enabled = this.moveDownToolStripButton.Enabled = false;
                    }

                    this.editToolStripButton.Enabled = this.HasManageTemplatesPrivilege;
                }
                this.removeToolStripButton.Enabled = this.deleteToolStripButton.Enabled = this.exportToolStripButton.Enabled = this.HasManageTemplatesPrivilege;
            }
            else if (this.templatesObjectListView.SelectedObjects.Count > 1)
            {
                this.moveUpToolStripButton.Enabled = this.moveDownToolStripButton.Enabled = this.editToolStripButton.Enabled = false;
                this.removeToolStripButton.Enabled = this.deleteToolStripButton.Enabled = this.exportToolStripButton.Enabled = this.HasManageTemplatesPrivilege;
            }
            else
            {
                // With nothing selected, every selection-dependent button is disabled. Add and
                // import keep the value set above.
                this.editToolStripButton.Enabled = this.exportToolStripButton.Enabled =
                                                   this.moveDownToolStripButton.Enabled =
                                                   this.moveUpToolStripButton.Enabled =
                                                   this.removeToolStripButton.Enabled =
                                                   this.deleteToolStripButton.Enabled = false;
            }
        }

        /// <summary>
        /// F2 opens the cell editor on the selected row, as a keyboard alternative to the
        /// single-click activation.
        /// </summary>
        private void templatesObjectListView_KeyUp(Object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.F2) && (this.templatesObjectListView.SelectedObject != null))
            {
                this.templatesObjectListView.EditModel(this.templatesObjectListView.SelectedObject);
            }
        }

        /// <summary>
        /// Validates and applies an edited name or description. Each failed check sets e.Cancel,
        /// and where a message is shown it reopens the editor. The finally block restores the
        /// cursor on every return path.
        /// </summary>
        private void templatesObjectListView_CellEditFinishing(Object sender, CellEditEventArgs e)
        {
            Char[] inChars = Path.GetInvalidFileNameChars();

            // A cancelled edit rebuilds the rows so the cells show the model values again.
            if (e.Cancel)
            {
                this.PopulateListView();
                return;
            }

            try
            {
                IConfigObject template = e.RowObject as IConfigObject;
                if (template != null)
                {
                    if (e.Column == this.tmplNameOlvColumn)
                    {
                        Cursor = Cursors.WaitCursor;
                        String newName = e.NewValue as String;
                        // Name checks run in a fixed order: empty, invalid file-name characters,
                        // unchanged, already taken, then user confirmation. The character check
                        // matters because export uses the name as a file name.
                        if (newName.IsEmpty())
                        {
                            e.Cancel = true;
                            MessageBox.Show("The template name cannot be empty.", "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            this.templatesObjectListView.EditModel(template);
                            return;
                        }

                        // Only the first offending character is reported. Example: "Lab:1" fails
                        // on ':' where that character is in Path.GetInvalidFileNameChars.
                        Char[] dupInChar = newName.Intersect(inChars).Distinct().ToArray();
                        if (dupInChar != null && dupInChar.Length > 0)
                        {
                            e.Cancel = true;
                            MessageBox.Show(String.Format("The template name cannot contain the character '{0}'.", dupInChar[0]), "Invalid Character", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            this.templatesObjectListView.EditModel(template);
                            return;
                        }

                        // The comparison ignores case, so renaming "Lab" to "LAB" counts as
                        // unchanged and is dropped without a message or a server call.
                        if (template.Name.EqualsIgnoreCase(newName))
                        {
                            e.Cancel = true;
                            return;
                        }

                        // The name must be free in both stores: neither a config template nor an
                        // XML template may already use it. A positive id from either lookup counts
                        // as taken.
                        if (this.rem.ConfigGroup_FindTemplateId(newName) > 0 || this.rem.XMLConfig_GetConfigObjectId(newName) > 0)
                        {
                            e.Cancel = true;
                            MessageBox.Show("A template named \"" + newName + "\" already exists.", "Already Exists", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            this.templatesObjectListView.EditModel(template);
                            return;
                        }

                        //apply the change
                        if (DialogResult.OK == MessageBox.Show("Are sure you wish to rename the template configuration, \"" + template.Name + "\" to \"" + newName + "\"?",
                                                               "Rename Template Configuration",
                                                               MessageBoxButtons.OKCancel,
                                                               MessageBoxIcon.Question,
                                                               MessageBoxDefaultButton.Button1))
                        {
                            Cursor = Cursors.WaitCursor;

                            Boolean success = false;

                            if (template is XmlConfigObject)
                            {
                                // XML templates are renamed by UID, passing null as the third
                                // argument. Config templates are renamed by their old name.
                                success = this.rem.XMLConfig_RenameTemplate(template.UID, newName, null);
                            }
                            else
                            {
                                success = this.rem.ClientCfg_RenameTemplate(template.Name, newName);
                            }

                            // The local object is renamed only when the server reports success.
                            // Otherwise the row keeps its old name and no message is shown.
                            if (success)
                            {
                                template.Name = newName;
                                this.templatesObjectListView.RefreshObject(template);
                            }
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }
                    else if (e.Column == this.tmplDescriptionOlvColumn)
                    {
                        Cursor = Cursors.WaitCursor;
                        String descr = e.NewValue as String;
                        // A null value or a case-insensitive match with the current description
                        // ends the edit with no server call.
                        if (descr == null || template.Description.EqualsIgnoreCase(descr))
                        {
                            e.Cancel = true;
                            return;
                        }

                        Cursor = Cursors.WaitCursor;
                        // The local description changes before the server call, and the server's
                        // answer is not checked. XML templates reuse the rename call with a null
                        // name to store only the description.
                        template.Description = descr;
                        if (template is XmlConfigObject)
                        {
                            this.rem.XMLConfig_RenameTemplate(template.UID, null, descr);
                        }
                        else
                        {
                            this.rem.ClientCfg_UpdateTemplateInfo(template as ConfigGroup);
                        }
                        this.templatesObjectListView.RefreshObject(template);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating template information. (" + ex.Message + ")", "Template Info Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
            finally { Cursor = Cursors.Default; }
        }

        /// <summary>
        /// Double-clicking a config template with a positive Id opens the same editor as the edit
        /// button, provided the privilege is held. XML templates and clicks on empty space are
        /// ignored.
        /// </summary>
        private void templatesObjectListView_MouseDoubleClick(Object sender, MouseEventArgs e)
        {
            // GetItemAt returns null when the click is not on a row. The model is then looked up
            // by the item's index.
            ListViewItem item = this.templatesObjectListView.GetItemAt(e.X, e.Y);
            if (item == null)
            {
                return;
            }
            ConfigGroup grp = this.templatesObjectListView.GetModelObject(item.Index) as ConfigGroup;

            if (grp == null || grp.Id < 1)
            {
                return;
            }

            if (HasManageTemplatesPrivilege)
            {
                Cursor = Cursors.WaitCursor;
                SnapinControl.EditConfiguration(this, grp.Id);
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Label-edit variant of the rename for a plain ListView. It checks each character of the
        /// new label, stops at the first invalid one, and renames on the server by the item's
        /// current text.
        /// </summary>
        private void lvTemplates_AfterLabelEdit(Object sender, LabelEditEventArgs e)
        {
            List<Char> inChars = new List<Char>(Path.GetInvalidFileNameChars());
            ListViewItem item = null;

            // An empty label cancels the edit before any lookup or message.
            if (e.Label.IsEmpty())
            {
                e.CancelEdit = true;
                return;
            }

            try
            {
                item = (sender as ListView).Items[e.Item];

                String label = e.Label;
                for (Int32 i = 0; i < label.Length; i++)
                {
                    Char inChar = label[i];
                    if (inChars.Contains(inChar))
                    {
                        e.CancelEdit = true;
                        MessageBox.Show("The template name cannot contain '" + inChar + "'.", "Invalid Character", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // BeginEdit reopens the label editor so the user can correct the name.
                        item.BeginEdit();
                        return;
                    }
                }

                if (DialogResult.OK == MessageBox.Show("Are sure you wish to rename the template configuration, '" + item.Text + "' to '" + e.Label + "'?",
                                                       "Rename Template Configuration",
                                                       MessageBoxButtons.OKCancel,
                                                       MessageBoxIcon.Question,
                                                       MessageBoxDefaultButton.Button1))
                {
                    this.Cursor = Cursors.WaitCursor;

                    // It always uses the config-template rename. On success the whole list is
                    // reloaded rather than the one item being updated.
                    if (this.rem.ClientCfg_RenameTemplate(item.Text, e.Label))
                    {
                        this.PopulateListView();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error renaming template. (" + ex.Message + ")", "Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.CancelEdit = true;
            }
            finally { Cursor = Cursors.Default; }
        }

        /// <summary>
        /// Saves the current size each time the dialog closes, so the next Load can restore it.
        /// </summary>
        private void AutoCfgTemplateDlg_FormClosing(Object sender, FormClosingEventArgs e)
        {
            Properties.Settings.Default.TemplatesFormSize = this.Size;
            Properties.Settings.Default.Save();
        }

        #endregion EVENT-HANDLING METHODS
    }
}
