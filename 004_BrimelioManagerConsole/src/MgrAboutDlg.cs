/*
 * Fills the About dialog when it loads and lets the user copy the module list. The header version
 * comes from MgrConsole.dll in the folder that holds the executing assembly, and a 64-bit label
 * shows only when the process is 64-bit. The list holds DLLs and EXEs in that folder whose names
 * start with Mgr, Tz or Xtc, then every DLL in the plugins subfolder, each with an architecture
 * suffix and its file version. Selected rows can be copied through the context menu or Ctrl+C, and
 * Ctrl+A selects every row.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using Brimelio.Manager.Logging;
using System.ComponentModel;
using System.Text;
using Brimelio.Manager.Toolkit;
using System.Linq;

namespace Brimelio.Manager.Console
{
    public partial class MgrAboutDlg : Form
    {
        /// <summary>
        /// The header version is read from this file's version resource, not from the running
        /// executable.
        /// </summary>
        private const string CONSOLE_NAME = "MgrConsole.dll";
        private const string PLUGINS_SUBFOLDER = "plugins";

        public MgrAboutDlg()
        {
            InitializeComponent();
        }

        private void MgrAboutDlg_Load(object sender, EventArgs e)
        {
            try
            {
                string managerPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string versionFile = Path.Combine(managerPath, CONSOLE_NAME);
                string versionString = FileVersionInfo.GetVersionInfo(versionFile).ProductVersion.Replace(',', '.').Replace(" ", "");

                versionTextBox.Text = versionString;
                x64TextBox.Visible = Environment.Is64BitProcess;

                // DLLs come before EXEs, and within each group the order is whatever
                // Directory.GetFiles returns.
                string[] modules = Directory.GetFiles(managerPath, "*.dll").Concat(Directory.GetFiles(managerPath, "*.exe")).ToArray();

                foreach (string modulePath in modules)
                {
                    string moduleFilename = Path.GetFileName(modulePath);

                    // The prefix match ignores case, so "mgrcore.dll" and "MGRCORE.DLL" are both
                    // listed.
                    if (moduleFilename.StartsWith("Mgr", StringComparison.OrdinalIgnoreCase)
                        || moduleFilename.StartsWith("Tz", StringComparison.OrdinalIgnoreCase)
                        || moduleFilename.StartsWith("Xtc", StringComparison.OrdinalIgnoreCase))
                    {
                        // An error while reading the architecture only loses the suffix, and the
                        // row is still added. An error in the version read below is outside this
                        // try, so it ends the whole load at the outer catch.
                        try
                        {
                            if (AssemblyHelper.IsManagedAssembly(modulePath))
                            {
                                // Only Amd64 and IA64 get a suffix; x86 and MSIL assemblies show
                                // the bare filename.
                                var pa = AssemblyName.GetAssemblyName(modulePath).ProcessorArchitecture;

                                if (pa == ProcessorArchitecture.Amd64)
                                {
                                    moduleFilename += " *64";
                                }
                                else if (pa == ProcessorArchitecture.IA64)
                                {
                                    moduleFilename += " *IA64";
                                }
                            }
                            else if (AssemblyHelper.IsUnmanagedDll64Bit(modulePath) == true)
                            {
                                moduleFilename += " *64";
                            }
                        }
                        catch
                        {
                            // Just ignore this file
                        }

                        string moduleVersion = FileVersionInfo.GetVersionInfo(modulePath).FileVersion.Replace(',', '.').Replace(" ", "");

                        modulesListView.Items.Add(new ListViewItem(new string[] { moduleFilename, moduleVersion }));
                    }
                }

                // If the plugins folder is missing, GetFiles throws and the outer catch ends
                // loading, but the module rows already added stay in the list.
                string[] plugins = Directory.GetFiles(Path.Combine(managerPath, PLUGINS_SUBFOLDER), "*.dll");

                foreach (string pluginPath in plugins)
                {
                    string pluginFilename = Path.GetFileName(pluginPath);

                    // Every DLL in the plugins folder is read as a managed assembly; there is no
                    // prefix filter and no unmanaged check here.
                    var pa = AssemblyName.GetAssemblyName(pluginPath).ProcessorArchitecture;

                    if (pa == ProcessorArchitecture.Amd64)
                    {
                        pluginFilename += " *64";
                    }
                    else if (pa == ProcessorArchitecture.IA64)
                    {
                        pluginFilename += " *IA64";
                    }

                    string pluginVersion = FileVersionInfo.GetVersionInfo(pluginPath).FileVersion.Replace(',', '.').Replace(" ", "");

                    modulesListView.Items.Add(new ListViewItem(new string[] { pluginFilename, pluginVersion }));
                }
            }
            catch (Exception ex)
            {
                // Any failure in the load stops further listing and is logged at Debug level, so
                // the dialog can show a partial list.
                Log.LogException(Level.Debug, ex, true);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void CopyModuleInfo()
        {
            StringBuilder sb = new StringBuilder();

            // With nothing selected this returns early, so the clipboard keeps its previous
            // content.
            if (modulesListView.SelectedItems.Count < 1)
            {
                return;
            }

            for (int i = 0; i < modulesListView.SelectedItems.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append("\r\n");
                }

                sb.AppendFormat("{0} v{1}", modulesListView.SelectedItems[i].SubItems[0].Text,
                                            modulesListView.SelectedItems[i].SubItems[1].Text);
            }

            Clipboard.SetText(sb.ToString());
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopyModuleInfo();
        }

        private void modulesListView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.A)
            {
                // Items is enumerated as object here, so each item needs a cast before it can be
                // selected.
                foreach (var item in modulesListView.Items)
                {
                    ((ListViewItem)item).Selected = true;
                }
            }
            else if (e.Control && e.KeyCode == Keys.C)
            {
                CopyModuleInfo();
            }
        }

        private void modulesContextMenu_Opening(object sender, CancelEventArgs e)
        {
            // Cancelling the menu when nothing is selected means Copy can only be clicked with at
            // least one row selected.
            e.Cancel = (modulesListView.SelectedItems.Count < 1);
        }
    }
}
