/*
 * Holds one Windows client update configuration: the file and command line to run, the account
 * context, write filter steps and a list of extra file operations, all edited through a
 * PropertyGrid. The class implements ICustomTypeDescriptor, so the grid asks it for its
 * properties. GetProperties drops the domain, user name and password entries unless ExecutionLevel
 * is AsSpecifiedAccount, and orders the rest by PropertySortOrder. Equality compares the settings
 * field by field, including the file operations. Clone gives a shallow copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common.WinClientUpdate
{
    /// <summary>
    /// The leading tab characters in the Category names set the order of the categorized grid. A
    /// tab sorts before any letter, and more tabs sort earlier, so Update Name comes first, then
    /// Update Settings, Execution Context and Write Filter Options. Optional Settings has no tabs
    /// and comes last.
    /// </summary>
    [Serializable, TypeDescriptionProvider(typeof(DynamicAccess.ComponentModel.DA_TypeDescriptionProvider)),
        DefaultProperty("Name"), DisplayName("Windows Client Update Settings")]
    public class WinUpdate : ICloneable, IEquatable<WinUpdate>, ICustomTypeDescriptor
    {
        public const string WIN_UPDATE_REPOSITORY = "WinUpdates";

        /// <summary>
        /// Names passed to PropertyDescriptorCollection.Sort. The listed properties come first in
        /// this order, and any property not named here, such as WaitForExit, follows in the
        /// collection's default order.
        /// </summary>
        private static readonly string[] PropertySortOrder = new[] { "Name", "UpdateFile", "CommandLine", "CopyToTemp",
            "RebootAfter", "ExecutionLevel", "DomainName", "Username", "Password", "DisableEWF", "EnableEWFAfter",
            "CommitEWF", "FlushReboot", "FileCopyJobs" };

        /// <summary>
        /// Property names that GetProperties removes from the grid whenever ExecutionLevel is not
        /// AsSpecifiedAccount.
        /// </summary>
        private List<string> credPropNames = new List<string>() { "DomainName", "Username", "Password" };

        #region Member variables
        int id;
        string name = "";
        string updateFile = "";
        string cmdLine = "";
        bool copyToTemp = false;
        /// <summary>
        /// Starts true to match the DefaultValue(true) on WaitForExit, so a new instance shows this
        /// value as unchanged in the grid.
        /// </summary>
        bool waitForExit = true;
        bool rebootAfter = false;
        /// <summary>
        /// Starting at AsLocalSystem means a new instance hides the three credential properties
        /// until the level is switched to AsSpecifiedAccount.
        /// </summary>
        ExecutionLevel execLevel = ExecutionLevel.AsLocalSystem;
        string domain = "";
        string username = "";
        string password = "";
        bool disableEWF = false;
        bool enableEWFAfter = false;
        bool commitEWF = false;
        bool flushReboot = false;
        /// <summary>
        /// Created empty so FileOperations is not null on a fresh instance; the setter stores
        /// whatever is assigned, null included.
        /// </summary>
        WinUpdateFileOperationCollection fileOperations = new WinUpdateFileOperationCollection();

        #endregion

        #region Constructors

        public WinUpdate()
        {
        }

        public WinUpdate(int id)
        {
            Id = id;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the id for this update.
        /// </summary>
        [Browsable(false)]
        public int Id { get { return id; } set { id = value; } }

        /// <summary>
        /// Gets or sets name for this update.
        /// </summary>
        [Category("\t\t\t\tUpdate Name"), DisplayName("Name"),
            Description("Specifies the name for this update configuration.")]
        public string Name { get { return name; } set { name = value; } }

        /// <summary>
        /// Gets or sets the executable update or MSI file to run.
        /// </summary>
        [Description("Specifies the executable update or MSI file to run."), DisplayName("Update file"),
            Category("\t\t\tUpdate Settings")]
        [Editor(typeof(UpdateFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string UpdateFile { get { return updateFile; } set { updateFile = value; } }

        /// <summary>
        /// Gets or sets any command-line switches or parameters to use when launching the update.
        /// </summary>
        [Description("Specifies any command-line switches or parameters to use when launching the update.\r\nUse \"<update_file>\" to refer to the path of the update file.\r\nFor example: \"msiexec /i <update_file> /qn\""),
            DisplayName("Command line parameters"), Category("\t\t\tUpdate Settings")]
        public string CommandLine { get { return cmdLine; } set { cmdLine = value; } }

        /// <summary>
        /// Gets or sets whether to local copy and execute the update file from target local temp folder.
        /// </summary>
        [Description("Specifies whether to copy to and execute the update file from the target's local temp folder."),
            DisplayName("Copy and execute from temp"), DefaultValue(false), Category("\t\t\tUpdate Settings")]
        public bool CopyToTemp { get { return copyToTemp; } set { copyToTemp = value; } }

        /// <summary>
        /// Gets or sets whether the job will wait for the remote execution to complete.
        /// </summary>
        [Description("Specifies whether the job will wait for the remote execution to complete before ending."),
            DisplayName("Wait for completion"), DefaultValue(true), Category("\t\t\tUpdate Settings")]
        public bool WaitForExit { get { return waitForExit; } set { waitForExit = value; } }

        /// <summary>
        /// Gets or sets whether to reboot the client after the update has completed.
        /// </summary>
        [Description("Specifies whether to reboot the client after the update has completed."),
            DisplayName("Reboot after execution"), DefaultValue(false), Category("\t\t\tUpdate Settings")]
        public bool RebootAfter { get { return rebootAfter; } set { rebootAfter = value; } }

        /// <summary>
        /// Gets or sets execution level used to execute the specified update.
        /// </summary>
        [Description("Specifies the context in which to execute the update file.\r\n" +
                "NOTE: If this option is set to \"As the logged-on user\", the update will fail if the logged-on user" +
                " does not have administative priveleges.\r\nAlso if this option is set to \"As specified account\", " +
                "make certain the specified user account has administrative priveleges."),
            DisplayName("Execution level"), Category("\t\tExecution Context"), DefaultValue(ExecutionLevel.AsLocalSystem),
            RefreshProperties(RefreshProperties.Repaint)]
        public ExecutionLevel ExecutionLevel { get { return execLevel; } set { execLevel = value; } }

        /// <summary>
        /// Gets or sets the domain name of the user account to use on remote target.
        /// </summary>
        [Description("Specifies the domain of the user account to use when executing the update file.\r\n" +
                "This option is ignored if \"Execution level\" is not set to \"As specifed account\"." +
                " Leave blank for local account."),
            DisplayName("Domain name"), Category("\t\tExecution Context"), DefaultValue("")]
        public string DomainName { get { return domain; } set { domain = value; } }

        /// <summary>
        /// Gets or sets the user name of the user account to use on remote target.
        /// </summary>
        [Description("Specifies the name of the user account to use when executing the update file.\r\n" +
                "This option is ignored if \"Execution level\" is not set to \"As specifed account\"."),
            DisplayName("User name"), Category("\t\tExecution Context"), DefaultValue("")]
        public string Username { get { return username; } set { username = value; } }

        /// <summary>
        /// Gets or sets the password of the user account to use on remote target.
        /// </summary>
        [Description("Specifies the password of the user account to use when executing the update file.\r\n" +
                "This option is ignored if \"Execution level\" is not set to \"As specifed account\"."),
            DisplayName("Password"), Category("\t\tExecution Context"), PasswordPropertyText(true), DefaultValue("")]
        public string Password { get { return password; } set { password = value; } }

        /// <summary>
        /// Gets or sets whether to disable write filter on target.
        /// </summary>
        [Description("Specifies whether to disable the write filter before applying the update. Requires an initial reboot."),
            DisplayName("Disable EWF/UWF Before"), Category("\tWrite Filter Options"), DefaultValue(false)]
        public bool DisableEWF { get { return disableEWF; } set { disableEWF = value; } }

        /// <summary>
        /// Gets or sets whether to enable the write filter after applying to update.
        /// </summary>
        [Description("Specifies whether to enable the write filter after applying the update. Requires a reboot after enabling."),
            DisplayName("Enable EWF/UWF After"), Category("\tWrite Filter Options"), DefaultValue(false)]
        public bool EnableEWFAfter { get { return enableEWFAfter; } set { enableEWFAfter = value; } }

        /// <summary>
        /// Gets or sets whether to commit EWF on target.
        /// </summary>
        [Description("Specifies whether to commit the EWF write filter after applying the update if EWF is enabled. " +
                "If the \"Disable EWF/UWF Before\" is set, this option is ignored."),
            DisplayName("Commit EWF After"), Category("\tWrite Filter Options"), DefaultValue(false)]
        public bool CommitEWF { get { return commitEWF; } set { commitEWF = value; } }

        [Description("Specifies whether to reboot the thin client to flush any changes before applying the update if EWF Write Protection is enabled. Not applicable to UWF."),
            DisplayName("Reboot to flush"), Category("\tWrite Filter Options"), DefaultValue(false)]
        public bool FlushReboot { get { return flushReboot; } set { flushReboot = value; } }

        /// <summary>
        /// Browsable(false) keeps this property out of the rows the grid lists, even though it
        /// carries a converter and an editor.
        /// </summary>
        [Description("Specifies additional file operations to perform."), DisplayName("File Operations"),
            Category("Optional Settings"), Browsable(false), TypeConverter(typeof(WinUpdateFileOperationCollectionConverter)),
            Editor(typeof(WinUpdateFileOperationCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public WinUpdateFileOperationCollection FileOperations { get { return fileOperations; } set { fileOperations = value; } }

        #endregion

        #region Public methods

        public object Clone()
        {
            // MemberwiseClone copies fields one level deep, so the clone and the original share
            // the same FileOperations collection instance. Adding or removing operations on one
            // shows up on the other.
            return this.MemberwiseClone();
        }

        #endregion

        #region Object equality methods

        /// <summary>
        /// An obj that is null or of another type fails the is test and yields false before the
        /// typed overload runs.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is WinUpdate && Equals(obj as WinUpdate));
        }

        public bool Equals(WinUpdate other)
        {
            if (other == null) return false;

            // Name and Password use ordinary string equality, while the file, command line, domain
            // and user name go through EqualsIgnoreCase. Id takes part too, so two identical
            // settings with different ids are unequal. FileOperations is compared with
            // CollectionComparer.AreEqual.
            return (this.Id == other.Id && this.Name == other.Name && this.UpdateFile.EqualsIgnoreCase(other.UpdateFile) &&
                    this.CommandLine.EqualsIgnoreCase(other.CommandLine) && this.FlushReboot == other.FlushReboot &&
                    this.DisableEWF == other.DisableEWF && this.CommitEWF == other.CommitEWF && this.CopyToTemp == other.CopyToTemp &&
                    waitForExit == other.WaitForExit && this.ExecutionLevel == other.ExecutionLevel &&
                    this.RebootAfter == other.RebootAfter && this.EnableEWFAfter == other.EnableEWFAfter &&
                    this.DomainName.EqualsIgnoreCase(other.DomainName) && this.Username.EqualsIgnoreCase(other.Username) &&
                    this.Password.Equals(other.Password) && CollectionComparer<WinUpdateFileOperation>.AreEqual(this.FileOperations, other.FileOperations));
        }

        /// <summary>
        /// ReferenceEquals catches the case where both are null. The casts to object in the next
        /// check keep it from calling this operator again.
        /// </summary>
        public static bool operator ==(WinUpdate a, WinUpdate b)
        {
            // Check for same object reference
            if (Object.ReferenceEquals(a, b)) return true;

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null)) return false;

            return a.Equals(b);
        }

        public static bool operator !=(WinUpdate a, WinUpdate b)
        {
            return !(a == b);
        }

        public override int GetHashCode() { return base.GetHashCode(); }

        #endregion

        #region Property descriptors

        /// <summary>
        /// Each forwarding method here passes true for noCustomTypeDesc. That makes TypeDescriptor
        /// use the plain reflected type information instead of calling back into this
        /// ICustomTypeDescriptor, which would recurse without end.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // ExecutionLevel carries RefreshProperties.Repaint, so the grid calls this again when
            // that value changes, and the credential rows appear or vanish. Example: switching
            // from AsLocalSystem to AsSpecifiedAccount brings back DomainName, Username and
            // Password in their PropertySortOrder places.
            if (this.ExecutionLevel == ExecutionLevel.AsSpecifiedAccount)
            {
                return TypeDescriptor.GetProperties(this, attributes, true).Sort(PropertySortOrder);
            }
            else
            {
                // The filter keeps only descriptors whose names are not in credPropNames and wraps
                // them in a new collection. Sort returns a new sorted collection rather than
                // reordering in place.
                return new PropertyDescriptorCollection(TypeDescriptor.GetProperties(this, attributes, true)
                    .Cast<PropertyDescriptor>().Where(p => !credPropNames.Contains(p.Name)).ToArray()).Sort(PropertySortOrder);
            }
        }

        /// <summary>
        /// Same as the overload above but without an attribute filter, so both paths apply the same
        /// credential hiding and ordering.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            if (this.ExecutionLevel == ExecutionLevel.AsSpecifiedAccount)
            {
                return TypeDescriptor.GetProperties(this, true).Sort(PropertySortOrder);
            }
            else
            {
                return new PropertyDescriptorCollection(TypeDescriptor.GetProperties(this, true)
                    .Cast<PropertyDescriptor>().Where(p => !credPropNames.Contains(p.Name)).ToArray()).Sort(PropertySortOrder);
            }
        }

        /// <summary>
        /// Returning this tells callers that every descriptor reads and writes on this instance.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion
    }
}
