/*
 * Runs the configuration template dialog, which lists client configuration templates and XML
 * config templates fetched from the remote server and lets the user edit, copy, rename, delete,
 * import, export or browse them, or pick one by name in the Generate and Apply modes. A caller
 * sets the platform and mode through a constructor and may preset TemplateName before showing the
 * dialog. Load queries the manage privilege, lays out the form for the mode, fills the list and
 * preselects the preset name. Copy and rename only open an in-place editor, and CellEditFinishing
 * makes the remote calls once the edit is committed. On OK, IsValid writes TemplateName and
 * TemplateRuid for the caller to read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Microsoft.VisualBasic.FileIO;

using Newtonsoft.Json;

using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.NxcApi;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Console.ClientConfiguration
{
    public partial class CfgTemplateDlg : Form
    {
        /// <summary>
        /// Chooses the layout and behaviour set up in Load: Manage shows the File menu and status
        /// strip and hides the name box and OK/Cancel; Generate asks for a new or existing name and
        /// warns before overwriting; Apply asks the user to select a template and hides the toolbar
        /// when the manage privilege is missing.
        /// </summary>
        public enum Mode
        {
            Manage,
            Generate,
            Apply
        }
        /// <summary>
        /// Starts true and is replaced in Load by the server's answer, so enable states computed
        /// before Load assume the privilege is granted.
        /// </summary>
        private bool hasManageTemplatesPrivilege = true;
        public bool HasManageTemplatesPrivilege { get => hasManageTemplatesPrivilege; }

        /// <summary>
        /// Read by Load for layout, by IsValid for the overwrite check, and by the double-click
        /// handler to choose between editing and accepting.
        /// </summary>
        private CfgTemplateDlg.Mode mode;
        /// <summary>
        /// Input and output of the dialog: a value preset by the caller is preselected in Load, and
        /// IsValid overwrites it with the chosen name when OK is accepted.
        /// </summary>
        private string templateName = string.Empty;
        public string TemplateName
        {
            get => templateName;
            set => templateName = value;
        }
        /// <summary>
        /// Set by IsValid only when the chosen row is an XmlConfigObject; a name typed into the
        /// text box leaves whatever value it held before.
        /// </summary>
        private string templateRuid = string.Empty;
        public string TemplateRuid
        {
            get => templateRuid;
            set => templateRuid = value;
        }
        private bool bApplyMode;
        private ClientPlatform platform;
        /// <summary>
        /// Every template from both remote sources, kept for the duplicate-name check in IsValid
        /// even when the list shows only a subset.
        /// </summary>
        private List<IConfigObject> allTemplates = new List<IConfigObject>();
        /// <summary>
        /// The subset bound to the list view, chosen by platform in PopulateListView; the copy
        /// handlers append placeholder rows to it before they exist on the server.
        /// </summary>
        private List<IConfigObject> templates = new List<IConfigObject>();
        private XmlConfigPlatform xmlConfigPlatform;
        private RemotingClient rem = RemotingClient.Instance;
        /// <summary>
        /// Set from ConsoleSettings in Load; browse visibility is decided separately in the
        /// constructor.
        /// </summary>
        private bool isLocalHost;
        /// <summary>
        /// Set in Load from the server; stays false when the share query throws, and import and
        /// export refuse to run while it is false.
        /// </summary>
        private bool shareExists;
        /// <summary>
        /// Share folder path used as the starting folder for the file dialogs and as the staging
        /// location files pass through on import and export.
        /// </summary>
        private string uncPath = string.Empty;
        /// <summary>
        /// Set by the copy handlers and read by CellEditFinishing to tell a copy commit from a
        /// rename; reset only when that edit is cancelled or the copy succeeds, so a rejected name
        /// that reopens the editor keeps the copy pending.
        /// </summary>
        private bool copying;
        /// <summary>
        /// Name of the source template of a pending copy; the client configuration copy is done by
        /// this name because the placeholder row has no server record.
        /// </summary>
        private string copiedTemplateName = string.Empty;

        /// <summary>
        /// Builds the controls and the row icon rule; the other constructors chain here before
        /// setting platform and mode.
        /// </summary>
        public CfgTemplateDlg()
            : base()
        {
            InitializeComponent();

            // Picks the icon index in smallImageList: XML config rows get image 1, every other row
            // image 0.
            tmplNameOlvColumn.ImageGetter = (row) =>
                row is XmlConfigObject ? 1 : 0;

            // The four browse controls are shown only when the console runs on the local host,
            // because browsing opens the repository folder with the local Explorer.
            browseToolStripButton.Visible = browseToolStripSeparator.Visible =
                browseToolStripMenuItem.Visible = browseToolStripMenuSeparator.Visible =
                ConsoleSettings.Instance.IsLocalHost;
        }

        /// <summary>
        /// Sets the client platform, which makes PopulateListView show only client configuration
        /// templates unless an XML config platform is also set.
        /// </summary>
        public CfgTemplateDlg(ClientPlatform platform, CfgTemplateDlg.Mode mode)
            : this()
        {
            this.platform = platform;
            FormMode = mode;
        }

        /// <summary>
        /// Sets the XML config platform; any value other than None makes PopulateListView show
        /// templates of both kinds with grouping on.
        /// </summary>
        public CfgTemplateDlg(XmlConfigPlatform xmlConfigPlatform, CfgTemplateDlg.Mode mode)
            : this()
        {
            this.xmlConfigPlatform = xmlConfigPlatform;
            FormMode = mode;
        }

        public Mode FormMode
        {
            get => mode;
            set => mode = value;
        }

        public bool ApplyMode
        {
            get => bApplyMode;
            set => bApplyMode = value;
        }

        public ClientPlatform Platform
        {
            get => platform;
            set => platform = value;
        }

        public XmlConfigPlatform XmlConfigPlatform
        {
            get => xmlConfigPlatform;
            set => xmlConfigPlatform = value;
        }

        /// <summary>
        /// Resolves the template name for OK and returns false to keep the dialog open. A non-empty
        /// name in the text box wins over any selection; otherwise exactly one selected row
        /// supplies the name, plus the RUID for an XML config row. With no text and zero or several
        /// rows selected, a warning is shown. In Generate mode a name matching any template in
        /// allTemplates, ignoring case, needs confirmation, so typing "base" when "Base" exists
        /// asks before overwriting.
        /// </summary>
        private bool IsValid()
        {
            if (!nameTextBox.Text.IsEmpty())
            {
                templateName = nameTextBox.Text;
            }
            else if (templatesObjectListView.SelectedObjects.Count == 1)
            {
                if (templatesObjectListView.SelectedObjects[0] is XmlConfigObject)
                {
                    templateName = (templatesObjectListView.SelectedObjects[0] as XmlConfigObject).Name;
                    templateRuid = (templatesObjectListView.SelectedObjects[0] as XmlConfigObject).UID;
                }
                else
                {
                    templateName = (templatesObjectListView.SelectedObjects[0] as ConfigGroup).Name;
                }
            }
            else
            {
                MessageBox.Show("An existing or a new template name must be specified.", "No Template Name Specified",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return false;
            }

            if (mode == Mode.Generate)
            {
                if (allTemplates.Any(t => t.Name.EqualsIgnoreCase(templateName)))
                {
                    if (DialogResult.Cancel == MessageBox.Show(this, "A template with the specified name already exsits.\r\nDo you wish to overwrite the existing template?",
                        "Template Name Already Exists", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reloads both template lists from the server on every call and rebinds the view, which
        /// also drops any unsaved copy placeholder rows. An XML config platform other than None
        /// shows everything in groups; otherwise a known client platform shows only client
        /// configuration templates; with neither set everything is shown. The autocomplete list of
        /// the name box is rebuilt from the shown names. A remote failure propagates to the caller,
        /// and finally still restores the cursor.
        /// </summary>
        private void PopulateListView()
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                var clientConfigTemplates = rem.ClientCfg_EnumTemplates(platform);
                var xmlConfigTemplates = rem.XMLConfig_GetTemplates();

                // Client configuration templates come first and XML config templates follow; the
                // view re-sorts them by name.
                allTemplates = clientConfigTemplates.Cast<IConfigObject>().Concat(xmlConfigTemplates).ToList();

                if (XmlConfigPlatform != XmlConfigPlatform.None)
                {
                    templates = new List<IConfigObject>(allTemplates);
                    templatesObjectListView.ShowGroups = true;
                }
                else if (Platform != ClientPlatform.Unknown)
                {
                    templates = new List<IConfigObject>(clientConfigTemplates);
                }
                else
                {
                    templates = new List<IConfigObject>(allTemplates);
                }

                templatesObjectListView.Objects = templates;

                nameTextBox.AutoCompleteCustomSource.Clear();
                nameTextBox.AutoCompleteCustomSource.AddRange(templates.ConvertAll(x => x.Name).ToArray());
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Prepares the form each time it loads: reads the manage privilege, restores the saved
        /// size, configures sorting and grouping, shows the info message outside Manage mode, lays
        /// out controls for the mode, fills the list and preselects the preset name, and finally
        /// probes the share used by import and export.
        /// </summary>
        private void CfgTemplateDlg_Load(object sender, EventArgs e)
        {
            // Every enable check and the cell-edit setting below depend on this single query made
            // at load time.
            hasManageTemplatesPrivilege = rem.HasPrivilege(Privilege.ManageTemplateConfigurations);

            // An empty saved size means none has been stored yet, so the designer size is kept;
            // FormClosing writes the size back.
            if (Console.Properties.Settings.Default.TemplatesFormSize != Size.Empty)
            {
                this.Size = Console.Properties.Settings.Default.TemplatesFormSize;
            }
            templatesObjectListView.HeaderStyle = templatesObjectListView.View == View.Details ?
                ColumnHeaderStyle.Clickable : ColumnHeaderStyle.None;
            // Without the privilege the in-place editor is off, so neither clicking a cell nor F2
            // nor rename or copy can start an edit.
            templatesObjectListView.CellEditActivation = HasManageTemplatesPrivilege ?
                ObjectListView.CellEditActivateMode.SingleClick : ObjectListView.CellEditActivateMode.None;
            templatesObjectListView.PrimarySortColumn = tmplNameOlvColumn;
            templatesObjectListView.PrimarySortOrder = SortOrder.Ascending;
            templatesObjectListView.AlwaysGroupByColumn = tmplNameOlvColumn;
            // Groups rows by their config group type, negating the order by storing 20 minus the
            // type value, so groups compared by key come out in the reverse of the enum order; a
            // type value of 3 becomes key 17. Rows that are not IConfigObject get a null key.
            tmplNameOlvColumn.GroupKeyGetter = rowObject =>
            {
                var typeVal = (int?)(rowObject as IConfigObject)?.CfgGroupType;  // Reverse Enum value (works for ConfigGroupType)
                return typeVal.HasValue ? (object)(ConfigGroupType)(20 - typeVal.GetValueOrDefault()) : default(object);
            };
            tmplNameOlvColumn.GroupKeyToTitleConverter = groupKey =>
            {
                // A null group key falls back to ConfigGroupType.CfgDefault. Since that case is
                // not listed in the switch, it is titled "Unknown". Other keys are reversed back.
                var groupType = groupKey == null ? ConfigGroupType.CfgDefault : (ConfigGroupType)(20 - (int)(ConfigGroupType)groupKey);
                switch (groupType)
                {
                    case ConfigGroupType.CfgGroup: return string.Empty;  // Don't show label for ConfigGroupType.CfgGroup
                    case ConfigGroupType.LegacyGroup: return "Legacy Templates";
                }
                return "Unknown";
            };

            // The info box is skipped in Manage mode; clearing its always-show option persists
            // false so it is not shown again.
            if (mode != Mode.Manage)
            {
                if (Console.Properties.Settings.Default.ShowTemplateInfoMessage)
                {
                    var messageBox = new TemplateInfoMessageBox();
                    if (messageBox.ShowDialog(Parent) == DialogResult.OK)
                    {
                        if (!messageBox.AlwaysShowMessage)
                        {
                            Console.Properties.Settings.Default.ShowTemplateInfoMessage = messageBox.AlwaysShowMessage;
                            Console.Properties.Settings.Default.Save();
                        }
                    }
                }
            }

            switch (mode)
            {
                case Mode.Manage:
                    mainMenuStrip.Visible = true;
                    mainToolStripContainer.Dock = DockStyle.Fill;
                    commentLabel.Visible = false;
                    templateNameLabel.Visible = false;
                    nameTextBox.Visible = false;
                    okButton.Visible = false;
                    cancelButton.Visible = false;
                    mainToolStripContainer.BottomToolStripPanelVisible = true;
                    break;

                case Mode.Apply:
                    commentLabel.Text = "Select a template configuration set to apply.";
                    mainToolStrip.Visible = HasManageTemplatesPrivilege;
                    mainToolStripContainer.Dock = DockStyle.None;
                    mainToolStripContainer.Location = new Point(13, 44);
                    // Shrinks the container from its designer size so the comment text above and
                    // the name row and buttons below stay visible; the designer size 566 by 329
                    // becomes 559 by 247.
                    mainToolStripContainer.Size = mainToolStripContainer.Size - new Size(7, 82);
                    mainToolStripContainer.BottomToolStripPanelVisible = false;
                    break;

                case Mode.Generate:
                    commentLabel.Text = "Specify a name to which to save the template configuration set or select an existing template to replace with the new configuration set.";
                    mainToolStripContainer.Dock = DockStyle.None;
                    mainToolStripContainer.Location = new Point(13, 44);
                    mainToolStripContainer.Size = mainToolStripContainer.Size - new Size(7, 82);
                    mainToolStripContainer.BottomToolStripPanelVisible = false;
                    break;
            }

            // The list must be filled before the preselect below, which searches the templates it
            // loads.
            PopulateListView();
            // Called directly with null arguments to set the initial toolbar state; with nothing
            // selected every button except import is disabled.
            templatesObjectListView_SelectedIndexChanged(null, null);

            if (!templateName.IsEmpty())
            {
                // The preset name is matched ignoring case against the shown templates only, so a
                // name filtered out by platform is not selected.
                var template = templates.FirstOrDefault(t => t.Name.EqualsIgnoreCase(templateName));
                if (template != null)
                {
                    templatesObjectListView.ModelToItem(template).Selected = true;
                    templatesObjectListView.Focus();
                }
            }

            isLocalHost = ConsoleSettings.Instance.IsLocalHost;
            // A failing share query is treated as no share, so import and export later show the
            // share warning instead of an error.
            try
            {
                shareExists = rem.Share_Exists();
                uncPath = rem.Share_GetUncPath();
            }
            catch
            {
                shareExists = false;
                uncPath = string.Empty;
            }
        }

        /// <summary>
        /// Return in the name box runs the same validation and close path as the OK button.
        /// </summary>
        private void nameTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                okButton_Click(sender, e);
            }
        }

        /// <summary>
        /// Recomputes toolbar button states from the privilege and the selection; import needs only
        /// the privilege. With nothing selected all selection-based buttons are disabled and the
        /// status text is cleared. Edit is allowed for an XML config row or a ConfigGroup row. The
        /// status strip shows the text of the first selected item, which is the name column.
        /// </summary>
        private void templatesObjectListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            importToolStripButton.Enabled = HasManageTemplatesPrivilege;

            if (templatesObjectListView.SelectedItems.Count < 1)
            {
                editToolStripButton.Enabled = copyToolStripButton.Enabled =
                    renameToolStripButton.Enabled = deleteToolStripButton.Enabled =
                    exportToolStripButton.Enabled = browseToolStripButton.Enabled = false;

                toolStripStatusLabel1.Text = string.Empty;
                return;
            }

            if (templatesObjectListView.SelectedObjects[0] is XmlConfigObject)
            {
                editToolStripButton.Enabled = HasManageTemplatesPrivilege;
            }
            else
            {
                editToolStripButton.Enabled = HasManageTemplatesPrivilege &&
                    templatesObjectListView.SelectedObjects[0] is ConfigGroup;
            }

            copyToolStripButton.Enabled = renameToolStripButton.Enabled =
                deleteToolStripButton.Enabled = exportToolStripButton.Enabled =
                browseToolStripButton.Enabled = HasManageTemplatesPrivilege;
            toolStripStatusLabel1.Text = templatesObjectListView.SelectedItems[0].Text;
        }

        /// <summary>
        /// F2 opens the in-place editor on the single selected row; committing that edit is handled
        /// by CellEditFinishing as a rename.
        /// </summary>
        private void templatesObjectListView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F2 && templatesObjectListView.SelectedObject != null)
            {
                templatesObjectListView.EditModel(templatesObjectListView.SelectedObject);
            }
        }

        /// <summary>
        /// Commits an in-place edit and is the only place copy, rename and description changes
        /// reach the server. Setting e.Cancel true rejects the new value, and reopening the editor
        /// lets the user retry. Copy state is cleared only when the copy succeeds or the edit is
        /// cancelled. Any exception is shown as a message and cancels the edit, and the cursor is
        /// reset in finally on every path, including the early returns.
        /// </summary>
        private void templatesObjectListView_CellEditFinishing(object sender, CellEditEventArgs e)
        {
            var invalidFileNameChars = Path.GetInvalidFileNameChars();

            // A cancelled edit abandons any pending copy, and reloading the list removes its
            // placeholder row.
            if (e.Cancel)
            {
                copying = false;
                copiedTemplateName = string.Empty;
                PopulateListView();
                return;
            }

            try
            {
                IConfigObject iConfig = e.RowObject as IConfigObject;
                if (iConfig != null)
                {
                    if (e.Column == tmplNameOlvColumn)
                    {
                        Cursor = Cursors.WaitCursor;

                        var newName = e.NewValue as string;
                        // An empty name is refused and the editor is reopened on the same row.
                        if (newName.IsEmpty())
                        {
                            e.Cancel = true;
                            MessageBox.Show("The template name cannot be empty.",
                                "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            templatesObjectListView.EditModel(iConfig);
                            return;
                        }

                        // Check for invalid file name chars
                        var invalidChar = newName.Intersect(invalidFileNameChars).Distinct().ToArray();
                        if (invalidChar?.Length != 0)
                        {
                            e.Cancel = true;
                            MessageBox.Show($"The template name cannot contain the character '{invalidChar[0]}'.",
                                "Invalid Character", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            templatesObjectListView.EditModel(iConfig);
                            return;
                        }

                        // When not copying, a name equal to the current one ignoring case is
                        // dropped without a server call, so a case-only change such as "base" to
                        // "Base" is not applied.
                        if (!copying && iConfig.Name.EqualsIgnoreCase(newName))
                        {
                            e.Cancel = true;
                            return;
                        }

                        // Checks both server stores by name, since an id above zero means the name
                        // is taken by either kind of template.
                        if ((rem.ConfigGroup_FindTemplateId(newName) > 0) ||
                            (rem.XMLConfig_GetConfigObjectId(newName) > 0))
                        {
                            e.Cancel = true;
                            MessageBox.Show($"A template named \"{newName}\" already exists.",
                                "Already Exists", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            templatesObjectListView.EditModel(iConfig);
                            return;
                        }

                        // For a copy the placeholder row is not on the server: an XML config
                        // template is copied using the UID on the edited row, while a client
                        // configuration template is copied from copiedTemplateName to the new
                        // name. The list is then reloaded to show the server state.
                        if (copying)
                        {
                            Cursor = Cursors.WaitCursor;
                            if (iConfig is XmlConfigObject)
                            {
                                rem.XMLConfig_CopyTemplate(iConfig.UID, newName, null);
                            }
                            else
                            {
                                rem.ClientCfg_CopyTemplate(
                                    copiedTemplateName, newName);
                            }
                            copying = false;
                            copiedTemplateName = string.Empty;

                            PopulateListView();
                        }
                        else
                        {
                            if (DialogResult.OK == MessageBox.Show($"Are sure you wish to rename the template configuration, \"{iConfig.Name}\" to \"{newName}\"?",
                                "Rename Template Configuration", MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                            {
                                Cursor = Cursors.WaitCursor;
                                var renameSuccess = false;
                                if (iConfig is XmlConfigObject)
                                {
                                    renameSuccess = rem.XMLConfig_RenameTemplate(iConfig.UID, newName, null);
                                }
                                else
                                {
                                    renameSuccess = rem.ClientCfg_RenameTemplate(iConfig.Name, newName);
                                }
                                // The in-memory row is renamed and refreshed only after the server
                                // reports success; a failure cancels the edit so the old name
                                // stays shown.
                                if (renameSuccess)
                                {
                                    iConfig.Name = newName;
                                    templatesObjectListView.RefreshObject(iConfig);
                                }
                                else
                                {
                                    e.Cancel = true;
                                    MessageBox.Show($"The template \"{iConfig.Name}\" could not be renamed.",
                                        "Rename Template Configuration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }
                            else
                            {
                                e.Cancel = true;
                            }
                        }
                    }
                    else if (e.Column == tmplDescriptionOlvColumn)
                    {
                        Cursor = Cursors.WaitCursor;
                        var newDescription = e.NewValue as string;
                        // A null value or a description equal to the current one ignoring case is
                        // dropped without a server call.
                        if ((newDescription == null) ||
                            iConfig.Description.EqualsIgnoreCase(newDescription))
                        {
                            e.Cancel = true;
                            return;
                        }

                        Cursor = Cursors.WaitCursor;
                        // The model is updated before the server call; if that call throws, the
                        // catch below cancels the edit.
                        iConfig.Description = newDescription;
                        if (iConfig is XmlConfigObject)
                        {
                            // XML config templates take the description through the rename call
                            // with a null name, while client configuration templates send the
                            // whole updated ConfigGroup.
                            rem.XMLConfig_RenameTemplate(iConfig.UID, null, newDescription);
                        }
                        else
                        {
                            rem.ClientCfg_UpdateTemplateInfo(iConfig as ConfigGroup);
                        }
                        templatesObjectListView.RefreshObject(iConfig);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error updating template information. ({ex.Message})",
                    "Template Info Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Double-click acts only on a ConfigGroup row with a positive id; XML config rows and
        /// empty space are ignored. In Manage mode it opens the configuration editor when the
        /// privilege allows; in the other modes it behaves like OK, where a non-empty name box
        /// still takes precedence over the clicked row.
        /// </summary>
        private void templatesObjectListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var item = templatesObjectListView.GetItemAt(e.X, e.Y);
            if (item == null)
            {
                return;
            }

            var template = templatesObjectListView.GetModelObject(item.Index) as ConfigGroup;
            if (template == null || template.Id < 1)
            {
                return;
            }

            if (mode == Mode.Manage)
            {
                if (HasManageTemplatesPrivilege)
                {
                    Cursor = Cursors.WaitCursor;
                    SnapinControl.EditConfiguration(this, template.Id);
                    Cursor = Cursors.Default;
                }
            }
            else
            {
                okButton_Click(null, null);
            }
        }

        /// <summary>
        /// Refreshes File menu enable states each time the menu is activated. The empty catch
        /// absorbs the exception SelectedObjects[0] throws when nothing is selected, in which case
        /// the assignments after it are not reached.
        /// </summary>
        private void mainMenuStrip_MenuActivate(object sender, EventArgs e)
        {
            try
            {
                importToolStripMenuItem.Enabled = HasManageTemplatesPrivilege;

                if (templatesObjectListView.SelectedObjects[0] is XmlConfigObject)
                {
                    editToolStripButton.Enabled = false;
                }
                else
                {
                    editToolStripButton.Enabled = HasManageTemplatesPrivilege &&
                        templatesObjectListView.SelectedObjects[0] is ConfigGroup;
                }

                copyToolStripMenuItem.Enabled = renameToolStripMenuItem.Enabled =
                deleteToolStripMenuItem.Enabled = exportToolStripMenuItem.Enabled =
                    browseToolStripMenuItem.Enabled = HasManageTemplatesPrivilege && templatesObjectListView.SelectedItems.Count > 0;
            }
            catch { }
        }

        /// <summary>
        /// Without the manage privilege the context menu is not shown at all. Otherwise it applies
        /// the same rules as the toolbar; with nothing selected the index access throws, the empty
        /// catch ends the update, and the menu opens with the states it had before.
        /// </summary>
        private void mainContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            try
            {
                if (!HasManageTemplatesPrivilege)
                {
                    e.Cancel = true;
                    return;
                }

                importContextMenuItem.Enabled = HasManageTemplatesPrivilege;

                if (templatesObjectListView.SelectedObjects[0] is XmlConfigObject)
                {
                    editContextMenuItem.Enabled = HasManageTemplatesPrivilege;
                }
                else
                {
                    editContextMenuItem.Enabled = HasManageTemplatesPrivilege &&
                        templatesObjectListView.SelectedObjects[0] is ConfigGroup;
                }

                copyContextMenuItem.Enabled = renameContextMenuItem.Enabled =
                    deleteContextMenuItem.Enabled = exportContextMenuItem.Enabled =
                        browseContextMenuItem.Enabled = HasManageTemplatesPrivilege && templatesObjectListView.SelectedItems.Count > 0;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shared by the edit toolbar button, context item and File menu item; it acts on the first
        /// selected row and only when its id is positive. XML config templates go to the XML
        /// configuration editor, client configuration templates to the configuration editor.
        /// </summary>
        private void editToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (templatesObjectListView.SelectedObjects.Count > 0)
            {
                IConfigObject template = templatesObjectListView.SelectedObjects[0] as IConfigObject;

                if (template is XmlConfigObject && template.Id > 0)
                {
                    Cursor = Cursors.WaitCursor;
                    SnapinControl.EditXmlConfiguration(this, template.Id, -1);
                    Cursor = Cursors.Default;
                }
                else if (template is ConfigGroup && template.Id > 0)
                {
                    Cursor = Cursors.WaitCursor;
                    SnapinControl.EditConfiguration(this, template.Id);
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Starts a copy without any server call: it adds a placeholder row named from the source
        /// plus " - Copy", so "Base" becomes "Base - Copy", rebinds the list, records the source
        /// name and opens the name editor. CellEditFinishing creates the copy when the name is
        /// committed, and a cancelled edit removes the row by reloading.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (templatesObjectListView.SelectedObjects.Count > 0)
            {
                if (templatesObjectListView.SelectedObjects[0] is XmlConfigObject)
                {
                    var template = templatesObjectListView.SelectedObjects[0] as XmlConfigObject;
                    if (template != null && template.Id > 0)
                    {
                        var newTemplate = new XmlConfigObject(template);
                        newTemplate.Name += " - Copy";
                        templates.Add(newTemplate);
                        templatesObjectListView.Objects = templates;
                        copying = true;
                        copiedTemplateName = template.Name;
                        templatesObjectListView.EditModel(newTemplate);
                        return;
                    }
                }
                else
                {
                    var template = templatesObjectListView.SelectedObjects[0] as ConfigGroup;
                    if (template != null && template.Id > 0)
                    {
                        // Only these fields carry over and the id stays unset, which marks the row
                        // as not yet existing on the server; the label also gets the " - Copy"
                        // suffix.
                        var newTemplate = new ConfigGroup
                        {
                            ParentId = template.ParentId,
                            Type = template.Type,
                            Label = template.Label + " - Copy",
                            Name = template.Name + " - Copy",
                            Domain = template.Domain,
                            Description = template.Description,
                            Platform = template.Platform
                        };
                        templates.Add(newTemplate);
                        templatesObjectListView.Objects = templates;
                        copying = true;
                        copiedTemplateName = template.Name;
                        templatesObjectListView.EditModel(newTemplate);
                    }
                }
            }
        }

        /// <summary>
        /// Only opens the in-place editor on the first selected row; the confirmation and server
        /// rename happen in CellEditFinishing.
        /// </summary>
        private void renameToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (templatesObjectListView.SelectedObjects.Count > 0)
            {
                templatesObjectListView.EditModel(templatesObjectListView.SelectedObjects[0]);
            }
        }

        /// <summary>
        /// With one row selected it confirms by name, deletes by UID for XML config templates or by
        /// name otherwise, and reloads only if the server reports success. The other branch handles
        /// several selected rows: after one confirmation giving the count, each row is deleted,
        /// individual results are not checked, and the list is reloaded once.
        /// </summary>
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (templatesObjectListView.SelectedObject != null)
            {
                var template = templatesObjectListView.SelectedObject as IConfigObject;
                if (DialogResult.OK == MessageBox.Show($"Are sure you wish to delete the template configuration, \"{template.Name}\"?",
                    "Delete Template Configuration", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                {
                    Cursor = Cursors.WaitCursor;
                    if (template is XmlConfigObject)
                    {
                        if (rem.XMLConfig_DeleteConfig((template as XmlConfigObject).UID))
                        {
                            PopulateListView();
                        }
                    }
                    else if (rem.ClientCfg_DeleteTemplate(template.Name))
                    {
                        PopulateListView();
                    }
                    Cursor = Cursors.Default;
                }
            }
            else if ((templatesObjectListView.SelectedObjects.Count > 1) &&
                DialogResult.OK == MessageBox.Show($"Are sure you wish to delete these {templatesObjectListView.SelectedObjects.Count} template configurations?",
                    "Delete Template Configurations", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
            {
                Cursor = Cursors.WaitCursor;
                foreach (var selectedObject in templatesObjectListView.SelectedObjects)
                {
                    var iConfig = selectedObject as IConfigObject;
                    if (iConfig is XmlConfigObject)
                    {
                        rem.XMLConfig_DeleteConfig((iConfig as XmlConfigObject).UID);
                    }
                    else
                    {
                        rem.ClientCfg_DeleteTemplate(iConfig.Name);
                    }
                }
                PopulateListView();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Imports archive files through the share: each chosen file is copied into the share
        /// folder, the server is asked to import it by its bare file name, and a copy placed by
        /// this method is deleted after a successful import. The work runs in a progress dialog,
        /// and the list is reloaded afterwards whatever the outcome.
        /// </summary>
        private void importToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!shareExists)
            {
                MessageBox.Show("Unable to perform this action, please verify that the share \"ImageStore\" is available on your server.",
                    "Image repository", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            Cursor = Cursors.AppStarting;
            try
            {
                openFileDlg.InitialDirectory = uncPath;
                if (DialogResult.OK == openFileDlg.ShowDialog(this))
                {
                    if (openFileDlg.FileNames.Length > 0)
                    {
                        Cursor = Cursors.WaitCursor;
                        var statusDlg = new ProgressDialogBox(
                            null, $"Importing configuration template{(openFileDlg.FileNames.Length > 1 ? "s" : "")}...");
                        statusDlg.DoWork += (workSender, workArgs) =>
                        {
                            var bgw = workSender as BackgroundWorker;
                            workArgs.Result = false;
                            // Progress is the share of files started, so three files report 0, 33
                            // and 66 percent.
                            for (int fileIndex = 0; fileIndex < openFileDlg.FileNames.Length; ++fileIndex)
                            {
                                // A non-null result identifies the archive as an XML config
                                // template and routes it to the XML config import instead of the
                                // client configuration import.
                                XmlConfigObject config = XmlConfigTemplateHelper.ExtractXmlConfigObject(openFileDlg.FileNames[fileIndex]);
                                bgw.ReportProgress(fileIndex * 100 / openFileDlg.FileNames.Length, $"Importing {(config != null ? "XML Config template " : "")}'{openFileDlg.SafeFileNames[fileIndex]}'...");

                                var sharePath = Path.Combine(uncPath, openFileDlg.SafeFileNames[fileIndex]);
                                // An existing file of the same name in the share is overwritten.
                                // The file is picked from the share itself when the share is the
                                // folder it was chosen from.
                                if (!sharePath.Equals(openFileDlg.FileNames[fileIndex], StringComparison.OrdinalIgnoreCase))
                                {
                                    File.Copy(openFileDlg.FileNames[fileIndex], sharePath, true);
                                }
                                // Files ending in .tar or .gz are imported as XML config templates
                                // or, failing that, as Linux client templates; .zip files as
                                // Windows client templates. Other extensions are copied to the
                                // share but not imported and leave the result unchanged.
                                if (Path.GetExtension(openFileDlg.SafeFileNames[fileIndex]).Equals(".tar", StringComparison.OrdinalIgnoreCase) ||
                                    Path.GetExtension(openFileDlg.SafeFileNames[fileIndex]).Equals(".gz", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (config != null)
                                    {
                                        // Declining the overwrite ends the whole import with a
                                        // false result, so files after this one are not processed.
                                        if (rem.XMLConfig_TemplateNameExists(config.Name) &&
                                            DialogResult.No == MessageBox.Show(this, $"A template with the name \"{config.Name}\" already exists.  Do you wish to overwrite it?",
                                                "Template Name Already Exists", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                                        {
                                            workArgs.Result = false;
                                            return;
                                        }

                                        if (rem.XMLConfig_ImportTemplate(openFileDlg.SafeFileNames[fileIndex], null, null))
                                        {
                                            if (!sharePath.Equals(openFileDlg.FileNames[fileIndex], StringComparison.OrdinalIgnoreCase))
                                            {
                                                File.Delete(sharePath);
                                            }
                                            // Result is overwritten per file, so the value
                                            // reported when the loop ends is the one set by the
                                            // last importable file.
                                            workArgs.Result = true;
                                        }
                                        else
                                        {
                                            workArgs.Result = false;
                                        }
                                    }
                                    else if (rem.ClientCfg_ImportTemplate(ClientPlatform.Linux, openFileDlg.SafeFileNames[fileIndex]))
                                    {
                                        if (!sharePath.Equals(openFileDlg.FileNames[fileIndex], StringComparison.OrdinalIgnoreCase))
                                        {
                                            File.Delete(sharePath);
                                        }
                                        workArgs.Result = true;
                                    }
                                    else
                                    {
                                        workArgs.Result = false;
                                    }
                                }
                                else if (Path.GetExtension(openFileDlg.SafeFileNames[fileIndex]).Equals(".zip", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (rem.ClientCfg_ImportTemplate(ClientPlatform.Windows, openFileDlg.SafeFileNames[fileIndex]))
                                    {
                                        if (!sharePath.Equals(openFileDlg.FileNames[fileIndex], StringComparison.OrdinalIgnoreCase))
                                        {
                                            File.Delete(sharePath);
                                        }
                                        workArgs.Result = true;
                                    }
                                    else
                                    {
                                        workArgs.Result = false;
                                    }
                                }
                            }
                        };
                        // Distinguishes an exception thrown in the worker from an import reported
                        // as failed by the server.
                        statusDlg.RunWorkerCompleted += (doneSender, doneArgs) =>
                        {
                            if (doneArgs.Error != null)
                            {
                                MessageBox.Show($"Error occurred while importing template{(openFileDlg.FileNames.Length > 1 ? "s" : "")}.\r\n({doneArgs.Error})",
                                    "Template Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            else if (!(bool)doneArgs.Result)
                            {
                                MessageBox.Show($"Failed to import template{(openFileDlg.FileNames.Length > 1 ? "s." : ".")}",
                                    "Template Import Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        };
                        statusDlg.ShowDialog(this, null);

                        PopulateListView();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error occurred while importing template.\r\n({ex})",
                    "Template Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Exports through the share: the server writes the archive into the share folder under the
        /// chosen file name, and it is then moved to the chosen location, replacing an existing
        /// file. Nothing happens without a selection, and a missing share only shows a warning. The
        /// filter, extension and file name set here stay on the reused save dialog for later
        /// exports.
        /// </summary>
        private void exportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (templatesObjectListView.SelectedObjects.Count > 0)
            {
                if (!shareExists)
                {
                    MessageBox.Show("Unable to perform this action, please verify that the share \"ImageStore\" is available on your server.",
                        "Image repository", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                Cursor = Cursors.AppStarting;
                try
                {
                    // A single selection goes through the save dialog; the else branch handles
                    // several selected rows through the folder dialog.
                    if (templatesObjectListView.SelectedObject != null)
                    {
                        var template = templatesObjectListView.SelectedObject as IConfigObject;
                        saveFileDlg.InitialDirectory = uncPath;
                        var statusDlg = new ProgressDialogBox();

                        if (template is XmlConfigObject)
                        {
                            if (template != null && template.Id > 0)
                            {
                                // XML config templates with a platform above None default to
                                // .tar.gz; otherwise the designer filter with a .tar default is
                                // kept.
                                if ((template as XmlConfigObject).Platform > XmlConfigPlatform.None)
                                {
                                    saveFileDlg.Filter = "Tar GZip Files (*.tar.gz)|*.tar.gz|Tar Files (*.tar)|*.tar|All Files (*.*)|*.*";
                                    saveFileDlg.DefaultExt = "tar.gz";
                                    saveFileDlg.FileName = template.Name + ".tar.gz";
                                }

                                if (DialogResult.OK == saveFileDlg.ShowDialog(this))
                                {
                                    Cursor = Cursors.WaitCursor;
                                    statusDlg.StatusText = "Exporting XML Config template...";
                                    statusDlg.DoWork += (workSender, workArgs) =>
                                    {
                                        var bgw = workSender as BackgroundWorker;
                                        var exportFileName = Path.GetFileName(saveFileDlg.FileName);
                                        bgw.ReportProgress(0, $"Exporting '{template.Name}'...");
                                        if (rem.XMLConfig_ExportTemplate(template.Name, exportFileName))
                                        {
                                            var sharePath = Path.Combine(uncPath, exportFileName);
                                            // An existing target file is replaced. The move is
                                            // skipped when the target is the share file itself.
                                            if (!sharePath.Equals(saveFileDlg.FileName, StringComparison.OrdinalIgnoreCase))
                                            {
                                                FileSystem.MoveFile(sharePath, saveFileDlg.FileName, true);
                                            }
                                            workArgs.Result = true;
                                        }
                                        else
                                        {
                                            workArgs.Result = false;
                                        }
                                    };
                                    statusDlg.RunWorkerCompleted += (doneSender, doneArgs) =>
                                    {
                                        if (doneArgs.Error != null)
                                        {
                                            MessageBox.Show($"Error occurred while exporting template '{template.Name}'.\r\n({doneArgs.Error})",
                                                "Template Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                        else if (!(bool)doneArgs.Result)
                                        {
                                            MessageBox.Show($"Failed to export template '{template.Name}'.",
                                                "Template Export Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                    };
                                    statusDlg.ShowDialog(this, null);
                                }
                            }
                        }
                        else
                        {
                            if (template != null && template.Id > 0)
                            {
                                var platform = (template as ConfigGroup).Platform;
                                // The default archive type follows the template platform: Windows
                                // exports as .zip, Linux or unknown platforms as .tar.gz, so
                                // "Base" for Windows is offered as "Base.zip".
                                if (platform == ClientPlatform.Windows)
                                {
                                    saveFileDlg.Filter = "Zip Files (*.zip)|*.zip|All Files (*.*)|*.*";
                                    saveFileDlg.DefaultExt = "zip";
                                    saveFileDlg.FileName = template.Name + ".zip";
                                }
                                else if (platform == ClientPlatform.Linux || platform == ClientPlatform.Unknown)
                                {
                                    saveFileDlg.Filter = "Tar GZip Files (*.tar.gz)|*.tar.gz|Tar Files (*.tar)|*.tar|All Files (*.*)|*.*";
                                    saveFileDlg.DefaultExt = "tar.gz";
                                    saveFileDlg.FileName = template.Name + ".tar.gz";
                                }

                                if (DialogResult.OK == saveFileDlg.ShowDialog(this))
                                {
                                    Cursor = Cursors.WaitCursor;
                                    statusDlg.StatusText = "Exporting configuration template...";
                                    statusDlg.DoWork += (workSender, workArgs) =>
                                    {
                                        var bgw = workSender as BackgroundWorker;
                                        var exportFileName = Path.GetFileName(saveFileDlg.FileName);
                                        bgw.ReportProgress(0, $"Exporting '{template.Name}'...");
                                        if (rem.ClientCfg_ExportTemplate(template.Name, exportFileName))
                                        {
                                            var sharePath = Path.Combine(uncPath, exportFileName);
                                            if (!sharePath.Equals(saveFileDlg.FileName, StringComparison.OrdinalIgnoreCase))
                                            {
                                                FileSystem.MoveFile(sharePath, saveFileDlg.FileName, true);
                                            }
                                            workArgs.Result = true;
                                        }
                                        else
                                        {
                                            workArgs.Result = false;
                                        }
                                    };
                                    statusDlg.RunWorkerCompleted += (doneSender, doneArgs) =>
                                    {
                                        if (doneArgs.Error != null)
                                        {
                                            MessageBox.Show($"Error occurred while exporting template '{template.Name}'.\r\n({doneArgs.Error})",
                                                "Template Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                        else if (!(bool)doneArgs.Result)
                                        {
                                            MessageBox.Show($"Failed to export template '{template.Name}'.",
                                                "Template Export Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                    };
                                    statusDlg.ShowDialog(this, null);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Several rows are exported into one folder chosen by the user, starting
                        // at the share path; only ConfigGroup rows are exported and XML config
                        // rows are skipped.
                        if (templatesObjectListView.SelectedObjects.Count > 1)
                        {
                            folderBrowserDlg.SelectedPath = uncPath;
                            if (DialogResult.OK == folderBrowserDlg.ShowDialog(this))
                            {
                                Cursor = Cursors.WaitCursor;
                                var statusDlg = new ProgressDialogBox("Exporting configuration templates...");
                                statusDlg.DoWork += (workSender, workArgs) =>
                                {
                                    var bgw = workSender as BackgroundWorker;
                                    var success = true;
                                    foreach (var configGroup in
                                        templatesObjectListView.SelectedObjects.Cast<IConfigObject>()
                                            .Where(o => o is ConfigGroup))
                                    {
                                        // The file name is the template name plus an extension
                                        // chosen by platform, such as "Base.tar.gz" for a Linux
                                        // template; other platforms get no extension.
                                        var exportFileName = configGroup.Name;
                                        if ((configGroup as ConfigGroup).Platform == ClientPlatform.Windows)
                                        {
                                            exportFileName += ".zip";
                                        }
                                        else if ((configGroup as ConfigGroup).Platform == ClientPlatform.Linux ||
                                                 (configGroup as ConfigGroup).Platform == ClientPlatform.Unknown)
                                        {
                                            exportFileName += ".tar.gz";
                                        }

                                        bgw.ReportProgress(0, $"Exporting '{configGroup.Name}'...");
                                        if (rem.ClientCfg_ExportTemplate(configGroup.Name, exportFileName))
                                        {
                                            var sharePath = Path.Combine(uncPath, exportFileName);
                                            var selectedPath = Path.Combine(folderBrowserDlg.SelectedPath, exportFileName);
                                            // The move is skipped when the chosen folder is the
                                            // share itself, since the server already wrote the
                                            // file there.
                                            if (!sharePath.Equals(selectedPath, StringComparison.OrdinalIgnoreCase))
                                            {
                                                FileSystem.MoveFile(sharePath, selectedPath, true);
                                            }
                                        }
                                        else
                                        {
                                            success = false;
                                        }
                                        // success stays false once any export fails, so one
                                        // failure marks the whole batch as failed.
                                        workArgs.Result = success;
                                    }
                                    // Also covers the case with no ConfigGroup rows selected,
                                    // which reports success.
                                    workArgs.Result = success;
                                };
                                statusDlg.RunWorkerCompleted += (doneSender, doneArgs) =>
                                {
                                    if (doneArgs.Error != null)
                                    {
                                        MessageBox.Show($"Error occurred while exporting templates.\r\n({doneArgs.Error})",
                                            "Template Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    else if (!(bool)doneArgs.Result)
                                    {
                                        MessageBox.Show("Failed to export templates.",
                                            "Template Export Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                };
                                statusDlg.ShowDialog(this, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error occurred while exporting template.\r\n({ex})",
                        "Template Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Opens the server-side repository folder of the first selected template in Explorer after
        /// a warning that changes there affect the target device; a missing folder only shows a
        /// message. The controls reaching it are visible only on the local host.
        /// </summary>
        private void browseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (templatesObjectListView.SelectedItems.Count > 0)
            {
                var path = NxcConsolePlugin.GetTemplateRepPath(templatesObjectListView.SelectedItems[0].Text);
                if (Directory.Exists(path))
                {
                    if (DialogResult.OK == MmcMessageBox.Show("WARNING: This functionality is available for debugging purposes. Please be aware that any changes to these configuration files can adversely affect the target device.", "Warning",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
                    {
                        Process.Start("explorer", path);
                    }
                }
                else
                {
                    MmcMessageBox.Show("The repository folder for this configuration does not exist.", "Path Does Not Exist",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Closes with OK only when IsValid accepts, so the caller reads TemplateName and
        /// TemplateRuid only after a successful validation.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (IsValid())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Saves the window size on every close, including Cancel and Exit, so Load can restore it
        /// next time.
        /// </summary>
        private void CfgTemplateDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            Console.Properties.Settings.Default.TemplatesFormSize = this.Size;
            Console.Properties.Settings.Default.Save();
        }
    }
}
