/*
 * Lets a user tick groups in a tree filled from a RemotingClient and save them as indented JSON,
 * or load group JSON from a file or the text box and create or update those groups through the
 * same client. On Load the form gets a client, from a connection dialog if none was passed in. It
 * then switches to export mode and builds the tree recursively from group 0. The two toolstrip
 * buttons switch modes by showing one set of controls and hiding the other, and several of these
 * controls share the same position. Preview, export, file loading and import each run inside a
 * ProgressDialogBox: the DoWork handler sets Result to false first and to true on success, and the
 * RunWorkerCompleted handler reports the Error or the success.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.WindowsControlsExtensions;

namespace Brimelio.Manager.Console.GroupImportExport
{
    public partial class GroupImportExportForm : Form
    {
        #region Form-level Declarations

        /// <summary>
        /// The designer file uses these as the button captions; the ampersand makes the next letter
        /// the Alt-key mnemonic.
        /// </summary>
        private const string EXPORT_BUTTON_TEXT = "&Export";
        private const string IMPORT_BUTTON_TEXT = "&Import";

        /// <summary>
        /// Every group read and write in this form goes through this client. It is null until Load
        /// fills it, when the constructor was given none.
        /// </summary>
        protected RemotingClient rem;
        protected Dictionary<int, ThinClientGroup> tcGroupList;

        #endregion

        // dialog property for export file selection
        public string ExportFilePath {
            // The path lives in the save dialog's FileName, so choosing a file in the dialog and
            // setting this property change the same value. A blank value means no path has been
            // chosen, and exportButton_Click checks for that.
            get {
                return saveEportFileDialog.FileName;
            }
            set {
                saveEportFileDialog.FileName = value;
            }
        }
        public JToken ExportJson { get; set; }
        /// <summary>
        /// Preview and export both write the serialized groups to this read-only box, so the
        /// preview shows the same text that export writes to the file.
        /// </summary>
        public string JsonExportText {
            get {
                return exportJsonTextBox.Text;
            }
            set {
                exportJsonTextBox.Text = value;
            }
        }

        /// <summary>
        /// This is backed by the open dialog's FileName, in the same way that ExportFilePath is
        /// backed by the save dialog.
        /// </summary>
        public string ImportFilePath
        {
            get { return openImportFileDialog.FileName; }
            set { openImportFileDialog.FileName = value; }
        }
        /// <summary>
        /// Holds the token parsed by the most recent file load or import. importButton_Click
        /// overwrites it on each run.
        /// </summary>
        public JToken LoadedJson { get; set; }
        /// <summary>
        /// This box is editable. Import uses its text whenever it is not blank, and uses
        /// ImportFilePath only when the box is empty.
        /// </summary>
        public string JsonImportText {
            get {
                return importJsonTextBox.Text;
            }
            set {
                importJsonTextBox.Text = value;
            }
        }


        /// <summary>
        /// A null client defers the connection to GroupImportExportForm_Load. The renderer is
        /// assigned after InitializeComponent because mainToolStrip does not exist before that
        /// call.
        /// </summary>
        public GroupImportExportForm(RemotingClient remotingClient = null)
        {
            InitializeComponent();
            mainToolStrip.Renderer = new TzToolStripRenderer();
            rem = remotingClient;
        }

        /// <summary>
        /// Highlights Export in orange on DimGray and shows the export controls. The import
        /// controls are hidden because they sit in the same places; for example, importButton and
        /// exportButton are both at 616,15.
        /// </summary>
        private void exportToolStripButton_Click(object sender, EventArgs e)
        {
            exportToolStripButton.ForeColor = Color.Orange;
            exportToolStripButton.BackColor = Color.DimGray;
            importToolStripButton.ForeColor = Color.White;
            importToolStripButton.BackColor = Color.Gray;
            headerTitleLabel.Text = "Group Export";
            headerTextLabel.Text = "Select the groups you wish to export, and choose the export file path to which to save the JSON group definitions.";
            exportJsonTextBox.Visible = previewButton.Visible = exportButton.Visible = saveFileButton.Visible = true;
            importJsonTextBox.Visible = importButton.Visible = openFileButton.Visible = false;
            // The status bar shows the chosen export path, or stays empty when no path is set.
            toolStripStatusLabel.Text = !String.IsNullOrWhiteSpace(this.ExportFilePath) ? $"Export file: {ExportFilePath}" : "";
            // The AfterCheck handler ignores its arguments, so calling it with nulls just
            // recomputes whether Preview and Export are enabled for the current ticks.
            groupTreeView_AfterCheck(null, null);
        }

        /// <summary>
        /// Mirror of the export switch. Import stays enabled here if either the text box has
        /// content or a file path was chosen earlier, so coming back to this mode after opening a
        /// file keeps Import available.
        /// </summary>
        private void importToolStripButton_Click(object sender, EventArgs e)
        {
            exportToolStripButton.ForeColor = Color.White;
            exportToolStripButton.BackColor = Color.Gray;
            importToolStripButton.ForeColor = Color.Orange;
            importToolStripButton.BackColor = Color.DimGray;
            headerTitleLabel.Text = "Group Import";
            headerTextLabel.Text = "Select a JSON group definition file from which to import groups.";
            importJsonTextBox.Visible = importButton.Visible = openFileButton.Visible = true;
            exportJsonTextBox.Visible = previewButton.Visible = exportButton.Visible = saveFileButton.Visible = false;
            importButton.Enabled = !String.IsNullOrWhiteSpace(importJsonTextBox.Text) || !String.IsNullOrWhiteSpace(ImportFilePath);
            toolStripStatusLabel.Text = !String.IsNullOrWhiteSpace(ImportFilePath) ? $"Import file: {ImportFilePath}" : "";
        }

        /// <summary>
        /// Adds or updates the node for grpid, then calls itself for each id in SubGroupIds. One
        /// call with 0 therefore walks the whole hierarchy depth first, making one remote call per
        /// group. When called off the UI thread, it re-runs itself through Invoke and returns.
        /// </summary>
        private void PopulateGroupNode(int grpid)
        {
            if (groupTreeView.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate {
                    PopulateGroupNode(grpid);
                }));
                return;
            }
            TreeNode node = null;
            try
            {
                // If the client returns null, no node is added and that group's subgroups are
                // never visited.
                ThinClientGroup table = rem.ThinClientGroup_Get(grpid);
                if (table != null)
                {
                    // For example, a group named "Lab" with 12 clients is labelled "Lab (12)".
                    String name = String.Format("{0} ({1})", table.Name, table.ClientCount);
                    // Group 0 becomes a root node. Every other group is attached under its
                    // ParentId, which works because each parent adds its own node before it
                    // recurses into its children.
                    if (grpid == 0)
                    {
                        node = groupTreeView.AddOrUpdateNode(grpid, name, 0, table, table.Description);
                    }
                    else
                    {
                        // AutoConfig groups get index 2 ("autoconfig_group.png") even if they are
                        // auto-populated. Otherwise IsAutoPopulated being true gives index 1
                        // ("auto_group.png"), and anything else gives index 0 ("group.png").
                        int imgIndex = table.GroupType == ThinClientGroupType.AutoConfig ? 2 : table.IsAutoPopulated == true ? 1 : 0;
                        node = groupTreeView.AddOrUpdateNode(table.ParentId, grpid, name, imgIndex, table, table.Description);
                        node.SelectedImageIndex = imgIndex;
                    }
                    //Eliminate any non-existent child groups that were already populated before refresh
                    foreach (TreeNode childNode in node.Nodes)
                    {
                        // A child node whose id is no longer listed in the group's SubGroupIds is
                        // dropped, so updating an existing node also removes subgroups that the
                        // server no longer reports.
                        if (!table.SubGroupIds.Contains(childNode.GetId()))
                        {
                            node.Nodes.Remove(childNode);
                        }
                    }
                    //Recursively get the child nodes as far down as the configuration goes until no set is returned.
                    foreach (Int32 subgroupId in table.SubGroupIds)
                    {
                        // Each child call has its own try/catch, so an error in one subgroup is
                        // reported without stopping its siblings.
                        PopulateGroupNode(subgroupId);
                    }
                }

            }
            catch (ObjectDisposedException)
            {
                //We left so just quit the thread without posting and error.
                return;
            }
            catch (ThreadAbortException)
            {
                //Still want to know it was aborted, but no point posting since program was probably exited
                return;
            }
            catch (Exception excp)
            {
                // Other errors are logged and shown in a message box. The finally block still runs
                // afterwards.
                ConsoleLog.LogException(excp, true);
                MessageBox.Show(this, $"Error updating thin client tree. ({excp.Message})", "Thin Client Tree Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The form may be closing while the tree is being filled, so EndUpdate is only
                // called on a tree that is neither disposing nor disposed.
                if (groupTreeView.Disposing == false && groupTreeView.IsDisposed == false)
                    groupTreeView.EndUpdate();
            }
        }

        private void PopulateTreeView()
        {
            // Does nothing when there is no client or the client is not running, leaving the tree
            // unchanged.
            if (rem != null && rem.Running)
            {
                ConsoleLog.LogDebug(Logging.Level.Debug, "Beginning tree view population...");
                // Clearing first means every refresh rebuilds the tree from group 0 downwards.
                groupTreeView.Nodes.Clear();
                PopulateGroupNode(0);
                // The root node has no check box, and the export selection also skips the node
                // named "0".
                groupTreeView.HideNodeCheckBox(0);
                this.groupTreeView.Nodes["0"].Expand();
                ConsoleLog.LogDebug(Logging.Level.Debug, "Tree view population complete.");
            }
        }

        /// <summary>
        /// With no client, the connection dialog is shown; any result other than OK calls
        /// Application.Exit. The form then switches to export mode and fills the tree.
        /// </summary>
        private void GroupImportExportForm_Load(object sender, EventArgs e)
        {
            if (rem == null)
            {
                RemotingConnectionDialog connectionDialog = new RemotingConnectionDialog(null, false);
                if (connectionDialog.ShowDialog(this) != DialogResult.OK)
                {
                    //User canceled dialog and wishes to close application
                    Application.Exit();
                }
                // The form from here on uses the client created by the connection dialog.
                rem = connectionDialog.RemotingClient;
            }
            // simulate click on export toolstrip button
            exportToolStripButton_Click(null, null);
            //Now populate the treeview.
            PopulateTreeView();
        }

        #region Group Export
        /// <summary>
        /// Enables Preview and Export when any node at any depth is ticked. Descendants walks the
        /// nested levels, not only the top-level nodes.
        /// </summary>
        private void groupTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            previewButton.Enabled = exportButton.Enabled = groupTreeView.Nodes.Descendants().Any(n => n.Checked);
        }
        #endregion

        #region Group Import
        private void importJsonTextBox_TextChanged(object sender, EventArgs e)
        {
            // Only the text decides here: blanking the box disables Import even when a file path
            // is set.
            importButton.Enabled = !String.IsNullOrWhiteSpace(importJsonTextBox.Text);
        }
        #endregion

        #region Import/Export
        /// <summary>
        /// Only records the path; the file is written in exportButton_Click. If the dialog is
        /// cancelled, the previous path and status text stay as they were.
        /// </summary>
        private void saveFileButton_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK == saveEportFileDialog.ShowDialog(this))
            {
                toolStripStatusLabel.Text = $"Export file: {ExportFilePath}";
            }
        }

        private void previewButton_Click(object sender, EventArgs e)
        {
            // Repeats the tick check in case the button is clicked while nothing is selected.
            if (!groupTreeView.Nodes.Descendants().Any(n => n.Checked))
            {
                MessageBox.Show(this, $"No groups have beeen selected for export.  Tick the box next to the desired group(s) in the tree view before proceeding.",
                    "No Groups Selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            ProgressDialogBox progDialog = new ProgressDialogBox("Generating JSON", "Generating JSON group data...");
            progDialog.DoWork += (workSender, workArgs) => {
                workArgs.Result = false;
                Thread.Sleep(500);
                // Takes every ticked node except the root and reads its Tag as a ThinClientGroup.
                // If only the root is ticked, the sequence is empty and the preview text stays
                // unchanged.
                var selectedGroups = groupTreeView.Nodes.Descendants().Where(n => n.Checked && !n.Name.Equals("0")).Select(n => n.Tag as ThinClientGroup);
                if (selectedGroups.Any())
                {
                    // Each group is wrapped in ImportExportTcGroup, and its Name is replaced by
                    // the name path from the client. The JSON therefore identifies groups by names
                    // rather than by ids.
                    var export = selectedGroups.Select(grp => new ImportExportTcGroup(grp) {
                        Name = rem.ThinClientGroup_GetNamePath(grp.Id)
                    }).ToArray();
                    JsonExportText = JsonConvert.SerializeObject(export, Newtonsoft.Json.Formatting.Indented);
                    workArgs.Result = true;
                }
            };
            // Only errors are reported here. On success, the new JSON is already showing in the
            // export text box.
            progDialog.RunWorkerCompleted += (doneSender, doneArgs) => {
                //export json text box text is populated in the progress dialog do Work method above

                if (doneArgs.Error != null)
                {
                    ConsoleLog.LogException(doneArgs.Error, true);
                    MessageBox.Show(this, $"Error generating JSON group data. ({doneArgs.Error.Message})",
                        "Error Generating JSON", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
            progDialog.ShowDialog(null, null);
        }

        private void exportButton_Click(object sender, EventArgs e)
        {
            if (!groupTreeView.Nodes.Descendants().Any(n => n.Checked))
            {
                MessageBox.Show(this, $"No groups have beeen selected for export.  Tick the box next to the desired group(s) in the tree view before proceeding.",
                    "No Groups Selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // With no path set, the save dialog is offered once. If it is cancelled, the worker
            // below finds the path still blank, warns, and leaves Result false, so nothing is
            // written and no completion message appears.
            if (String.IsNullOrWhiteSpace(ExportFilePath))
            {
                if (saveEportFileDialog.ShowDialog(this) == DialogResult.OK)
                    toolStripStatusLabel.Text = $"Export file: {ExportFilePath}";
            }

            ProgressDialogBox progDialog = new ProgressDialogBox("Exporting JSON", "Generating JSON group data and saving to file...");
            progDialog.DoWork += (workSender, workArgs) => {
                workArgs.Result = false;
                if (String.IsNullOrWhiteSpace(ExportFilePath))
                {
                    progDialog.Hide();
                    MessageBox.Show(this, "No export file path specified.  Choose an export file path and name before proceeding.",
                        "Export File Not Specified", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                Thread.Sleep(500);
                // Uses the same selection and serialization as the preview, so the file content
                // matches what Preview shows. File.WriteAllText replaces any existing file at that
                // path.
                var selectedGroups = groupTreeView.Nodes.Descendants().Where(n => n.Checked && !n.Name.Equals("0")).Select(n => n.Tag as ThinClientGroup);
                if (selectedGroups.Any())
                {
                    var export = selectedGroups.Select(grp => new ImportExportTcGroup(grp) {
                        Name = rem.ThinClientGroup_GetNamePath(grp.Id)
                    }).ToArray();
                    JsonExportText = JsonConvert.SerializeObject(export, Newtonsoft.Json.Formatting.Indented);
                    File.WriteAllText(ExportFilePath, JsonExportText);
                    workArgs.Result = true;
                }
            };
            // The success message appears only when Result is true, meaning at least one non-root
            // group was serialized and the file was written.
            progDialog.RunWorkerCompleted += (doneSender, doneArgs) => {
                if (doneArgs.Error != null)
                {
                    ConsoleLog.LogException(doneArgs.Error, true);
                    MessageBox.Show(this, $"Error generating and saving group data. ({doneArgs.Error.Message})",
                        "Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if ((bool)doneArgs.Result == true)
                {
                    MessageBox.Show(this, $"Successfully exported selected groups to JSON data file, \"{ExportFilePath}\".",
                        "Export Success");
                }
            };
            progDialog.ShowDialog(null, null);
        }

        private void openFileButton_Click(object sender, EventArgs e)
        {
            // Cancelling the open dialog leaves the path, the status bar and the text box
            // unchanged.
            if (DialogResult.OK == openImportFileDialog.ShowDialog(this))
            {
                ImportFilePath = openImportFileDialog.FileName;
                toolStripStatusLabel.Text = $"Import file: {ImportFilePath}";

                ProgressDialogBox progDialog = new ProgressDialogBox("Load Import File", "Loading group data from import file...");
                progDialog.DoWork += (workSender, workArgs) => {
                    workArgs.Result = false;
                    Thread.Sleep(500);
                    // These checks throw instead of returning, so the completion handler reports
                    // them through the same Error branch as read and parse failures.
                    if (String.IsNullOrWhiteSpace(ImportFilePath))
                    {
                        throw new ArgumentException("No import file path selected. Select an import file before proceeding.", nameof(ImportFilePath));
                    }
                    else if (!File.Exists(ImportFilePath))
                    {
                        throw new FileNotFoundException($"Specified import file not found, \"{ImportFilePath}\". Select a valid import file before proceeding.", ImportFilePath);
                    }
                    else
                    {
                        string jsonData = File.ReadAllText(ImportFilePath);
                        // Text that is not valid JSON makes JToken.Parse throw, and that error is
                        // reported in the same way.
                        LoadedJson = JToken.Parse(jsonData);
                        workArgs.Result = true;
                    }
                };
                progDialog.RunWorkerCompleted += (doneSender, doneArgs) => {
                    if (doneArgs.Error != null)
                    {
                        ConsoleLog.LogException(doneArgs.Error, true);
                        MessageBox.Show(this, $"Error loading group data file. ({doneArgs.Error.Message})",
                            "Error Loading File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else if ((bool)doneArgs.Result == true)
                    {
                        // JToken.ToString writes indented JSON, so the box shows the file
                        // re-formatted rather than its original text. Setting the box raises
                        // TextChanged, which enables Import.
                        JsonImportText = LoadedJson.ToString();
                    }
                };
                progDialog.ShowDialog(null, null);
            }
        }

        /// <summary>
        /// Import reads its source from the text box, or from ImportFilePath when the box is blank.
        /// It then checks for duplicate names and unknown parents, and writes the groups in two
        /// passes: first those whose parents already exist, then those whose parents come from the
        /// same import.
        /// </summary>
        private void importButton_Click(object sender, EventArgs e)
        {
            ProgressDialogBox progDialog = new ProgressDialogBox("Importing Group(s)", "Importing group(s) from JSON data file...");
            progDialog.DoWork += (workSender, workArgs) => {
                workArgs.Result = false;
                if (String.IsNullOrWhiteSpace(JsonImportText))
                {
                    if (String.IsNullOrWhiteSpace(ImportFilePath))
                    {
                        progDialog.Hide();
                        MessageBox.Show(this, "No import file path specified. Select an import file before proceeding.",
                            "Import File Not Specified", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    else if (!File.Exists(ImportFilePath))
                    {
                        progDialog.Hide();
                        MessageBox.Show(this, $"Specified import file not found, \"{ImportFilePath}\". Select a valid import file before proceeding.",
                            "Import File Not Found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    else
                    {
                        string jsonData = File.ReadAllText(ImportFilePath);
                        LoadedJson = JToken.Parse(jsonData);
                    }
                }
                else
                {
                    LoadedJson = JToken.Parse(JsonImportText);
                }

                Thread.Sleep(500);

                if (LoadedJson != null)
                {
                    string lastParent = "";
                    int parentId = -1;
                    List<ImportExportTcGroup> groups = new List<ImportExportTcGroup>();
                    if (LoadedJson is JArray)
                    {
                        // A JSON array becomes groups sorted by Name without regard to case. A
                        // single object becomes one group. Any other token yields an empty list,
                        // in which case nothing is written but Result still ends as true.
                        groups = LoadedJson.ToObject<List<ImportExportTcGroup>>().OrderBy(grp => grp.Name, StringComparer.OrdinalIgnoreCase).ToList();
                    }
                    else if (LoadedJson is JObject)
                    {
                        groups.Add(LoadedJson.ToObject<ImportExportTcGroup>());
                    }

                    if (groups.Count > 0)
                    {
                        //import the groups that are new first; additionally collect list of duplicate group names if overwrite existing option selected
                        bool overwriteExisting = false;
                        // The existing names are fetched once, before any write. The duplicate
                        // check, the parent check and the split into two passes all use this same
                        // snapshot.
                        var existingNames = rem.ThinClientGroup_GetAllNames();
                        var existingDuplicateNames = groups.Where(grp => existingNames.Contains(grp.Name, StringComparer.OrdinalIgnoreCase))
                                                     .OrderBy(grp => grp.Name, StringComparer.OrdinalIgnoreCase)
                                                     .Select(grp => grp.Name);
                        IEnumerable<string> invalidParentNames;
                        if (existingDuplicateNames != null && existingDuplicateNames.Any())
                        {
                            // A duplicate is a group whose Name matches any existing name,
                            // ignoring case. Cancel in this dialog ends the import with Result
                            // false and no message. OK means existing groups are overwritten, and
                            // any other result imports only the new groups.
                            using (ExistingNamesDialog existingNamesDlg = new ExistingNamesDialog(true, existingDuplicateNames.ToArray()))
                            {
                                var result = existingNamesDlg.ShowDialog();
                                if (result == DialogResult.Cancel)
                                {
                                    //user cancelled
                                    return;
                                }
                                else
                                {
                                    overwriteExisting = result == DialogResult.OK;
                                }
                            }
                        }
                        //now validate that all of the specified parents already exist or will be imported as well
                        invalidParentNames = from grp in groups
                                             where !existingNames.Contains(grp.ParentName, StringComparer.OrdinalIgnoreCase) && !groups.Any(pGrp => pGrp.Name.EqualsIgnoreCase(grp.ParentName))
                                             select grp.Name;
                        // A group is rejected when its ParentName is neither an existing name nor
                        // the Name of another group in the import. For example, "B" with parent
                        // "A" passes if "A" is in the file, while "C" with parent "X" found in
                        // neither place is listed, and the import stops before anything is
                        // written.
                        if (invalidParentNames != null && invalidParentNames.Any())
                        {
                            using (ExistingNamesDialog existingNamesDlg = new ExistingNamesDialog(false, invalidParentNames.ToArray()))
                            {
                                existingNamesDlg.DialogTitle = "Invalid Parent Group Name(s)";
                                existingNamesDlg.DialogText = "One or more specified groups contains an invalid parent name, a parent that does not already " +
                                    "exist, or a parent that will not be created by the import.  Please correct the following group specifications before " +
                                    "trying to import again.";
                                existingNamesDlg.ShowDialog(this);
                            }
                            return;
                        }

                        //all checks out - let's import the groups
                        foreach (var grp in from grp in groups
                                            where existingNames.Contains(grp.ParentName, StringComparer.OrdinalIgnoreCase)
                                            orderby grp.ParentName
                                            select grp)
                        {
                            //get or verify parent id first if applicable
                            if (!lastParent.EqualsIgnoreCase(grp.ParentName))
                            {
                                //get parent id
                                parentId = rem.ThinClientGroup_FindId(grp.ParentName, -1);
                            }
                            // First pass: groups whose parent already existed. They are ordered by
                            // ParentName, the parent's id is looked up with FindId(ParentName,
                            // -1), and that id is stored as the group's ParentId.
                            grp.ParentId = parentId;
                            //get existing id
                            int grpId = rem.ThinClientGroup_FindId(grp.Name, parentId);
                            //import group objects from data file for all new groups where parents already exist
                            if (grpId > 0)
                            {
                                // A positive id from FindId(Name, parentId) means the group
                                // already exists under that parent. It is rewritten from the file
                                // data under its existing id only if overwrite was chosen;
                                // otherwise it is left as it is.
                                if (overwriteExisting)
                                {
                                    var update = grp.ToThinClientGroup();
                                    update.Id = grpId;
                                    rem.ThinClientGroup_Update(update);
                                }
                            }
                            else
                            {
                                // A new group is inserted, and the id returned by the client is
                                // stored back on the import object.
                                grp.Id = rem.ThinClientGroup_InsertGroupObject((ThinClientGroup)grp);
                            }
                        }

                        //then groups whose parents are created by the import
                        foreach (var grp in from grp in groups
                                            where !existingNames.Contains(grp.ParentName, StringComparer.OrdinalIgnoreCase)
                                            orderby grp.ParentName
                                            select grp)
                        {
                            //get or verify parent id first if applicable
                            if (!lastParent.EqualsIgnoreCase(grp.ParentName))
                            {
                                //get parent id
                                parentId = rem.ThinClientGroup_FindId(grp.ParentName, -1);
                            }
                            // Second pass: groups whose parent is created by this import. It runs
                            // after the first pass so that FindId can find parents inserted there.
                            grp.ParentId = parentId;
                            //get existing id
                            int grpId = rem.ThinClientGroup_FindId(grp.Name, parentId);
                            //import group objects from data file for all new groups
                            if (grpId > 0)
                            {
                                if (overwriteExisting)
                                {
                                    var update = grp.ToThinClientGroup();
                                    update.Id = grpId;
                                    rem.ThinClientGroup_Update(update);
                                }
                            }
                            else
                            {
                                grp.Id = rem.ThinClientGroup_InsertGroupObject((ThinClientGroup)grp);
                            }
                        }

                    }
                }
                // Result also becomes true when the list was empty, so the success message can
                // appear even though no group was written.
                workArgs.Result = true;
            };
            progDialog.RunWorkerCompleted += (doneSender, doneArgs) => {
                if (doneArgs.Error != null)
                {
                    ConsoleLog.LogException(doneArgs.Error, true);
                    // The message wording depends only on whether a file path is set, not on which
                    // source the import actually read.
                    if (!String.IsNullOrWhiteSpace(ImportFilePath))
                    {
                        MessageBox.Show(this, $"Error importing group(s) from data file. ({doneArgs.Error.Message})",
                            "Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show(this, $"Error importing group(s) from defined JSON data. ({doneArgs.Error.Message})",
                            "Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else if ((bool)doneArgs.Result == true)
                {
                    if (!String.IsNullOrWhiteSpace(ImportFilePath))
                    {
                        MessageBox.Show(this, $"Successfully imported group(s) from data file, \"{ImportFilePath}\".", "Import Success");
                    }
                    else
                    {
                        MessageBox.Show(this, $"Successfully imported group(s) from defined JSON data.", "Import Success");
                    }
                }
                // The tree is rebuilt after every import attempt, including errors and
                // cancellations, so it shows the server's current groups.
                this.PopulateTreeView();
            };
            progDialog.ShowDialog(null, null);
        }
        #endregion
        private void exitButton_Click(object sender, EventArgs e)
        {
            // exitButton is also the form's CancelButton, so pressing Esc closes the form through
            // this handler as well.
            this.Close();
        }

    }
}
