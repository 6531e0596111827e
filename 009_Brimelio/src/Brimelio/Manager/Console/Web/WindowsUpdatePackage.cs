namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Linq;
    using System.Web;

    /// <summary>
    /// A Windows update job for a client. The constructor is protected, so it is created only
    /// through derived types or by reflection, for example by a serializer.
    /// </summary>
    public class WindowsUpdatePackage
    {

        #region Variables
        /// <summary>
        /// Fields are set in the constructor; the setters below turn null strings back into "".
        /// </summary>
        protected string commandLine;
        protected bool commitEWF;
        protected bool copyToTemp;
        protected bool disableEWF;
        protected string domainName;
        protected string executionLevel;
        protected bool flushReboot;
        protected string password;
        protected string name;
        protected bool rebootAfter;
        protected bool reenableEWF;
        protected string updateFile;
        protected string userName;
        protected bool waitForExit;
        #endregion

        #region Properties
        /// <summary>
        /// The command line to execute from the end of the transmission.
        /// </summary>
        public string CommandLine
        {
            get { return commandLine; }
            set
            {
                commandLine = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Commit the EWF volumes before performing the update.
        /// </summary>
        public bool CommitEWF
        {
            get { return commitEWF; }
            set { commitEWF = value; }
        }

        /// <summary>
        /// Create a special temporary registry hive that can be loaded when "Safe Mode" is launched after 
        /// the CommandLine is executed. This Hive is used to make the CommandLine
        /// executable, this happens after the EWF volumes are committed. After launching the CommandLine, the
        /// hive is unloaded and removed from the system, effectively restoring the previous registry state. This 
        /// means any changes the CommandLine has made to the registry while executing in "Safe Mode" 
        /// will be undone once the temporary registry is restored.
        /// </summary>
        public bool CopyToTemp
        {
            get { return copyToTemp; }
            set { copyToTemp = value; }
        }

        /// <summary>
        /// Disable the EWF volumes before performing the update.
        /// </summary>
        public bool DisableEWF
        {
            get { return disableEWF; }
            set { disableEWF = value; }
        }

        /// <summary>
        /// If the ExecutionLevel is set to "AsAdministrator", a user must be provide with access to 
        /// perform this operation
        /// </summary>
        public string DomainName
        {
            get { return domainName; }
            set
            {
                domainName = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// The ManagerLib.WindowsUpdateExecutionLevel of the process that will be executed. Normally AsUser, but
        /// AsAdmin in some cases. The AsAdmin option requires credentials be passed in.
        /// </summary>
        public string ExecutionLevel
        {
            get { return executionLevel; }
            set
            {
                executionLevel = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Should the reboot help force EWF to flush (commit) after boot to ensure this change is 
        /// are permanent. For this to happen, either the FwEwfOnBoot flag needs to be set to off in
        /// XMLConfig for the client or your windows updat packages needs to set the EWF volume
        /// back to disabled
        /// </summary>
        public bool FlushReboot
        {
            get { return flushReboot; }
            set { flushReboot = value; }
        }

        /// <summary>
        /// If the ExecutionLevel is set to "AsAdministrator", a user must be provide with access to 
        /// perform this operation
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                // The credentials are held as plain strings.
                password = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// The name of this update. The name will be used internally by Tc_WebConsole to track the update progress. The
        /// thin client will treat the name as if it were part of the CommandLine and append it after the CommandLine string. 
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Restart the computer after the update is finished
        /// </summary>
        public bool RebootAfter
        {
            get { return rebootAfter; }
            set { rebootAfter = value; }
        }

        /// <summary>
        /// Re-enble the EWF volume after the update is finished
        /// </summary>
        public bool ReenableEWF
        {
            get { return reenableEWF; }
            set { reenableEWF = value; }
        }

        /// <summary>
        /// The full path to the update file. This property will be appended to the end of the CommandLine before
        /// the update is executed.
        /// </summary>
        public string UpdateFile
        {
            get { return updateFile; }
            set
            {
                updateFile = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// If the ExecutionLevel is set to "AsAdministrator", a user must be provide with access to 
        /// perform this operation
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// After launching the commandline should the update process wait for the command line to exit before finishing. This value is normally false.
        /// </summary>
        public bool WaitForExit
        {
            get { return waitForExit; }
            set { waitForExit = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Sets the defaults for the class
        /// </summary>
        protected WindowsUpdatePackage()
        {
            commandLine = "";
            commitEWF = false;
            copyToTemp = false;
            disableEWF = false;
            domainName = "";
            executionLevel = "";
            flushReboot = false;
            password = "";
            name = "";
            rebootAfter = false;
            reenableEWF = false;
            updateFile = "";
            userName = "";
            // WaitForExit defaults to true, although its own comment calls false the normal value.
            waitForExit = true;
        }
        #endregion

        #region Methods
        #endregion
    }
}
