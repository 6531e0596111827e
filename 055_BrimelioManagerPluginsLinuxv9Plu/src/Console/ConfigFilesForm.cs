using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin
{
    /// <summary>
    /// Lists the files one folder of a group's configuration archive holds and lets files be added
    /// and removed. On OK the added files are copied to the group's folder in the server's import
    /// share (ConfigImport\name, templates under _templates) and the server is told of the
    /// additions and removals in one call. ValuesChanged tells whether anything was sent.
    /// </summary>
    public class ConfigFilesForm : SettingsForm
    {
        protected readonly int uid;
        protected readonly string archiveFolder;
        protected readonly string[] filters;
        protected readonly List<FileInfo> addFiles = new List<FileInfo>();
        protected readonly List<string> removeFiles = new List<string>();
        protected readonly ListBox filesListBox = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended };
        private ConfigGroup group;

        public bool ValuesChanged { get; protected set; }

        /// <summary>
        /// The open-file dialog filter of the Add button.
        /// </summary>
        protected string FileFilter { get; set; } = "All Files (*.*)|*.*";

        public ConfigFilesForm(string title, int uid, string archiveFolder, string[] filters) : base(title)
        {
            this.uid = uid;
            this.archiveFolder = archiveFolder;
            this.filters = filters;
            grid.Visible = false;
            Controls.Add(filesListBox);
            filesListBox.BringToFront();
            var addButton = new Button { Text = "Add..." };
            var removeButton = new Button { Text = "Remove" };
            addButton.Click += (s, e) => AddFiles();
            removeButton.Click += (s, e) => RemoveSelected();
            okButton.Parent.Controls.AddRange(new Control[] { removeButton, addButton });
            Load += (s, e) => LoadFiles();
        }

        /// <summary>
        /// The archive name of the group: templates live under _templates.
        /// </summary>
        protected string ArchiveName
        {
            get { return (group != null && group.Type == ConfigGroupType.Template ? @"_templates\" : "") + (group?.Name ?? ""); }
        }

        private void LoadFiles()
        {
            if (null == (group = RemotingClient.Instance.ConfigGroup_Get(uid)))
            {
                MessageBox.Show(this, "Failed retrieve configuration group.", "Invalid Config ID", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            var archiveFilters = (from f in filters select Path.Combine(archiveFolder, f)).ToArray();
            foreach (string path in RemotingClient.Instance.ClientCfg_GetConfigArchiveFileList(ArchiveName, archiveFilters) ?? new List<string>())
                filesListBox.Items.Add(path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
        }

        protected virtual void AddFiles()
        {
            using (var dlg = new OpenFileDialog { Filter = FileFilter, Multiselect = true })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    foreach (string name in dlg.FileNames)
                        AddFile(new FileInfo(name));
            }
        }

        /// <summary>
        /// Queues a local file for the archive folder; a stored file of the same name is replaced.
        /// </summary>
        protected void AddFile(FileInfo file)
        {
            string target = Path.Combine(archiveFolder, file.Name);
            addFiles.RemoveAll(f => f.Name.Equals(file.Name, StringComparison.OrdinalIgnoreCase));
            addFiles.Add(file);
            if (!filesListBox.Items.Contains(target))
                filesListBox.Items.Add(target);
        }

        private void RemoveSelected()
        {
            foreach (string path in filesListBox.SelectedItems.Cast<string>().ToList())
            {
                filesListBox.Items.Remove(path);
                if (addFiles.RemoveAll(f => Path.Combine(archiveFolder, f.Name) == path) == 0)
                    removeFiles.Add(path);
            }
        }

        protected override void OnAccept()
        {
            if (!Send())
                DialogResult = DialogResult.None;
        }

        /// <summary>
        /// Copies the added files to the import share and has the server update the archive;
        /// true when nothing was pending or the update went through.
        /// </summary>
        protected bool Send()
        {
            if (addFiles.Count == 0 && removeFiles.Count == 0)
                return true;
            if (group == null)
                return false;
            try
            {
                string repPath = Path.Combine(RemotingClient.Instance.Share_GetUncPath(), "ConfigImport", ArchiveName);
                // The share's folder as this machine reaches it (a share of this machine is its local folder).
                string folder = NetPath.GetLocalPath(Path.Combine(repPath, archiveFolder));
                if (addFiles.Count > 0)
                    Directory.CreateDirectory(folder);
                foreach (FileInfo file in addFiles.Where(f => f.Exists))
                    file.CopyTo(Path.Combine(folder, file.Name), true);
                ValuesChanged = RemotingClient.Instance.ClientCfg_AddRemoveConfigFiles(ArchiveName, null, repPath, removeFiles.ToList());
                return ValuesChanged;
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true, "Failed to update the files of the client configuration.");
                MessageBox.Show(this, string.Format("Error occurred while copying files to the server. ({0})", ex.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
    }
}
