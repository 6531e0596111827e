using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace WelneLor {
    // MainWindow members its partial files and the Trust Center dialogs call and no file holds.
    public partial class MainWindow {
        /// <summary>The save paths test this name; the window keeps the flag as isApplying.</summary>
        private bool isApplyingSettings => isApplying;

        /// <summary>What the System Info tab shows, by section, for its export.</summary>
        internal SysInfoItems sysInfoItems = new SysInfoItems();

        /// <summary>True when the Windows task scheduler has a task of that name.</summary>
        public bool TaskIsCreated( string taskName ) {
            try {
                using( var p = Process.Start( new ProcessStartInfo( "schtasks", $"/Query /TN \"{taskName}\"" ) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true } ) ) {
                    p.WaitForExit();
                    return p.ExitCode == 0;
                }
            }
            catch( Exception ) {
                return false;
            }
        }

        public Task<bool> LoadingMainWindow( bool show, string loadingText, bool animate, string direction, double animDuration, int delay, bool cancelEnable ) {
            cancelBtn.IsEnabled = cancelEnable;
            return LoadingMainWindow( show, loadingText, animate, direction, animDuration, delay );
        }

        /// <summary>Saves the Trust Center passwords when they changed.</summary>
        public async Task<bool> SaveTccSettings( bool isApplyingSettings = false ) {
            if( !telveVia.TccHasChanged ) return true;
            bool ok = await Task.Run( () => telveVia.TcSaveSettings() );
            if( ok ) telveVia.TccHasChanged = false;
            else if( !isApplyingSettings ) ShowErrorDialog( "Trust Center Settings", "The Trust Center settings could not be saved." );
            return ok;
        }

        public async Task RestartTCC() {
            tccServiceStatus.Text = "Restarting...";
            try {
                await Task.Run( () => telveVia.TcRestartService() );
            }
            catch( Exception ex ) {
                ShowErrorDialog( "Trust Center Service", "The Trust Center service could not be restarted.\r\nError: " + ex.Message );
            }
            tccServiceStatus.Text = telveVia.TcIsServiceRunning() ? "Running" : "Stopped";
        }
    }

    /// <summary>The System Info rows by section: SystemInfo_AddCategory names the section, SystemInfo_AddItem adds rows to it.</summary>
    internal class SysInfoItems {
        public List<KeyValuePair<string, string>> ComponentVersionInfo = new List<KeyValuePair<string, string>>(), OSInfo = new List<KeyValuePair<string, string>>(),
            HWInfo = new List<KeyValuePair<string, string>>(), HostInfo = new List<KeyValuePair<string, string>>(),
            NetworkAdapterInfo = new List<KeyValuePair<string, string>>(), NetworkPublicInfo = new List<KeyValuePair<string, string>>();
        private static readonly string[] Hardware = { "CPU", "Memory", "Processor", "Physical Memory", "Connected Drives:" };
        private static readonly string[] Host = { "Host Name: ", "Domain: ", "Member Of: ", "Computer Name: ", "Organization: " };

        public string Category { get; set; } = "";

        public void Add( string label, string value ) {
            var list = Category == "Network" ? NetworkAdapterInfo : Array.IndexOf( Hardware, Category ) >= 0 ? HWInfo
                : Category == "Operating System" ? ( Array.IndexOf( Host, label ) >= 0 ? HostInfo : OSInfo ) : ComponentVersionInfo;
            list.Add( new KeyValuePair<string, string>( label.TrimEnd( ' ', ':' ), value ) );
        }
    }
}
