using Brimelio.Manager.Common.Security;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Principal;

namespace Brimelio.Manager.Remoting.AccessControl
{
    /// <summary>
    /// Maps each Privilege to its enabled flag for one principal. Optionally, a category narrows it
    /// to one part of the privileges.
    /// </summary>
    public class PrivilegeSet : Dictionary<Privilege, bool>, IEquatable<PrivilegeSet>, ICloneable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Null means no category. In that case Category reports None, while Name, DisplayName and
        /// Description return an empty string.
        /// </summary>
        protected PrivilegeCategory? category = null;

        public PrivilegeCategory Category
        {
            get
            {
                return (!category.HasValue) ? PrivilegeCategory.None : category.Value;
            }
            set
            {
                category = value;
            }
        }

        public bool IsNew { get; set; }

        private Principal rolePrincipal;
        public Principal RolePrincipal
        {
            get
            {
                return rolePrincipal;
            }
            set
            {
                if (value != rolePrincipal)
                {
                    rolePrincipal = value;
                    // Notify
                    NotifyPropertyChanged("RolePrincipal");
                }
            }
        }

        private TzSecurityId sid;

        /// <summary>
        /// The principal's SID takes precedence over the stored one. A value set here only shows
        /// once the principal is null or has no SID. Each read creates a new TzSecurityId.
        /// </summary>
        public TzSecurityId Sid
        {
            get
            {
                if (RolePrincipal != null && RolePrincipal.Sid != null)
                    return new TzSecurityId(RolePrincipal.Sid.Value); 
                else
                    return sid;
            }
            set
            {
                sid = value;
            }
        }
        /// <summary>
        /// Gets or sets the identifier of the role.
        /// </summary>
        /// <value>
        /// The identifier of the role.
        /// </value>
        public string SidString
        {
            get
            {
                if (this.RolePrincipal != null && this.RolePrincipal.Sid != null)
                {
                    return this.RolePrincipal.Sid.Value;
                }
                else
                {
                    return this.sid != null ? this.sid.UID : "";
                }
            }
            set
            {
                // Empty or unparsable input clears the stored SID instead of throwing.
                if (!value.IsEmpty())
                    try
                    {
                        sid = new TzSecurityId(value);
                    }
                    catch
                    {
                        sid = null;
                    }
                else
                    sid = null;
            }
        }

        public int GroupId { get; set; }

        public bool this[string privName]
        {
            get
            {
                Privilege priv;
                // Enum.TryParse is case-sensitive and also accepts numeric text. An unknown name
                // reads as false, and writing to it is ignored.
                if (Enum.TryParse<Privilege>(privName, out priv))
                    if (ContainsKey(priv))
                        return this[priv];
                return false;
            }
            set
            {
                Privilege priv;
                if (Enum.TryParse<Privilege>(privName, out priv))
                {
                    // The typed indexer notifies only on a change, but the unconditional "Item"
                    // below fires even when the value is the same.
                    this[priv] = value;
                    // Notify
                    NotifyPropertyChanged("Item");
                }
            }
        }

        public new bool this[Privilege privilege]
        {
            get
            {
                // Throws KeyNotFoundException for a privilege that is not in the set.
                return base[privilege];
            }
            set
            {
                bool oldValue = false;
                var found = this.TryGetValue(privilege, out oldValue);
                base[privilege] = value;
                // Notifies when the key is new or its value changes. Rewriting the same value is
                // silent.
                if (!found || (found && value != oldValue))
                    // Notify
                    NotifyPropertyChanged("Item");
            }
        }

        public string Name
        {
            get
            {
                if (!category.HasValue)
                    return "";
                return category.Value.ToString();
            }
        }

        public string DisplayName
        {
            get
            {
                if (!category.HasValue)
                    return "";
                return Manager.Toolkit.EnumHelper.GetDisplayName(category.Value);
            }
        }

        public string Description
        {
            get
            {
                if (!category.HasValue)
                    return "";
                return Manager.Toolkit.EnumHelper.GetDescription(category.Value);
            }
        }

        private bool? enabled = false;
        public bool? Enabled
        {
            get
            {
                // While the stored flag is null, the getter returns null no matter what the
                // entries are. Otherwise an empty set reports true.
                if (enabled.HasValue)
                {
                    if (this.All(kvp => kvp.Value))
                        return true;
                    else if (this.All(kvp => !kvp.Value))
                        return false;
                }
                return null;
            }
            set
            {
                if (value.HasValue)
                {
                    this.enabled = value;
                    // The keys are copied first, because in .NET Framework assigning to an
                    // existing key during enumeration of Keys throws InvalidOperationException.
                    foreach (var key in this.Keys.ToList())
                        this[key] = value.Value;
                }
                else
                    this.enabled = null;
            }
        }

        public IEnumerable<PrivilegeItem> PrivilegeItems
        {
            get
            {
                // Evaluated lazily, so each enumeration reflects the current entries.
                return this.Select(kvp => (PrivilegeItem)kvp);
            }
        }

        #region Constructors
        public PrivilegeSet(bool newRole = false)
        {
            IsNew = newRole;
            if (IsNew)
                AddDefaultPrivileges();
        }
        public PrivilegeSet(Principal rolePrincipal, int groupId = 0, IEnumerable<KeyValuePair<Privilege, bool>> privileges = null, bool newRole = false)
        {
            IsNew = newRole;
            RolePrincipal = rolePrincipal;
            GroupId = groupId;
            // Supplied privileges take precedence over the defaults: with a non-empty source,
            // newRole only sets IsNew.
            if (privileges != null && privileges.Count() > 0)
                foreach (var kvp in privileges)
                    this[kvp.Key] = kvp.Value;
            else if (IsNew)
                AddDefaultPrivileges();
        }
        protected PrivilegeSet(Principal rolePrincipal, int groupId, PrivilegeCategory category, IEnumerable<KeyValuePair<Privilege, bool>> privileges = null, bool newRole = false)
        {
            IsNew = newRole;
            RolePrincipal = rolePrincipal;
            GroupId = groupId;
            this.category = category;
            if (privileges != null && privileges.Count() > 0)
                foreach (var kvp in privileges)
                    this[kvp.Key] = kvp.Value;
            else if (IsNew)
                AddDefaultPrivileges();
        }
        #endregion

        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region CopyFrom, and AllAdminPrivileges Methods

        /// <summary>
        /// Adds the default privileges, setting all values to false except: Privilege.View.
        /// </summary>
        private void AddDefaultPrivileges()
        {
            // Only the member with value 0 starts enabled.
            foreach (Privilege rolePriv in EnumHelper.GetValues<Privilege>())
                if ((int)rolePriv == 0)
                    this[rolePriv] = true;
                else
                    this[rolePriv] = false;
        }

        /// <summary>
        /// Adds the default Admin privileges, setting all privilege values to true.
        /// </summary>
        private void AddDefaultAdminPrivileges()
        {
            foreach (Privilege rolePriv in EnumHelper.GetValues<Privilege>())
                this[rolePriv] = true;
        }

        /// <summary>
        /// Only enables privileges. Entries already present are set to true and never disabled.
        /// </summary>
        public void AddRange(IEnumerable<Privilege> privileges)
        {
            if (privileges != null && privileges.Count() > 0)
                foreach (var privName in privileges)
                    this[privName] = true;
        }


        /// <summary>
        /// This method copies the privileges from the Privilege Set into the current corresponding privileges.
        /// </summary>
        /// <param name="privileges">PrivilegeSet object</param>
        public void CopyFrom(IEnumerable<KeyValuePair<Privilege, bool>> privileges)
        {
            // Overwrites matching keys and adds missing ones. Keys absent from the source keep
            // their current values.
            if (privileges != null && privileges.Count() > 0)
                foreach (var kvp in privileges)
                    this[kvp.Key] = kvp.Value;
        }
        #endregion

        #region Privilege Utility Methods
        public PrivilegeGroup GetPrivilegeGroup(PrivilegeCategory category)
        {
            try
            {
                // The None category, or any exception, yields null. The result carries no GroupId.
                if (!category.Equals(PrivilegeCategory.None))
                {
                    var privItems = this.Where(p => AccessControlTool.GetAssociatePrivilegeGroup(p.Key).Equals(category))
                                        .Select(kvp => (PrivilegeItem)kvp)
                                        .ToArray();
                    if (privItems != null)
                        return new PrivilegeGroup(RolePrincipal, category, privItems);
                }
            }
            catch { }
            return null;
        }

        public List<PrivilegeGroup> GetAllPrivilegeGroups()
        {
            try
            {
                // Unlike PrivilegeGroup.GetPrivilegeCategories, SettingsManagement is not filtered
                // by GroupId here. Empty categories still yield empty groups.
                var groups = Enum.GetValues(typeof(PrivilegeCategory)).Cast<PrivilegeCategory>()
                                .Select(g => GetPrivilegeGroup(g))
                                .Where(s => s != null);
                return groups.ToList();
            }
            catch { }
            return null;
        }
        #endregion

        #region IClonable Methods
        public object Clone()
        {
            // Copies the principal reference, GroupId and entries. Category, IsNew, the stored SID
            // and subscribers are not copied.
            return new PrivilegeSet(RolePrincipal, GroupId, this.Cast<KeyValuePair<Privilege, bool>>());
        }
        #endregion

        #region IEquatable Methods
        #region Euqality
        /// <summary>
        /// This method compares each of the PrivilegeSets' members and returns a boolean value indicating whether or not the member variables are the same.
        /// </summary>
        /// <param name="other">Privilege Role</param>
        /// <returns>Returns a boolean value indicating whether or not the PrivilegeSets have the same member variables.</returns>
        public bool MemeberwiseEquals(PrivilegeSet other)
        {
            if (other == null)
                return false;
            try
            {
                // A null principal matches only another null principal.
                // Category and IsNew are ignored. SequenceEqual follows dictionary enumeration
                // order, so equal entries added in a different order may compare unequal.
                return object.Equals(RolePrincipal, other.RolePrincipal) &&
                        GroupId.Equals(other.GroupId) &&
                        this.SequenceEqual(other);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }
            return false;
        }

        /// <summary>
        /// This method returns a boolean result indicating whether or not two System.Object are the same object.
        /// </summary>
        /// <param name="obj">A Privilege Role object</param>
        /// <returns>Returns a boolean value indicating whether or not the objects' are the same.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is PrivilegeSet))
                return false;

            return Equals(obj as PrivilegeSet);
        }

        /// <summary>
        /// This method returns a boolean result indicating whether or not two PrivilegeSets are the same object.
        /// </summary>
        /// <param name="other">A PrivilegeSet object</param>
        /// <returns>Returns a boolean value indicating whether or not the objects' are the same.</returns>
        public bool Equals(PrivilegeSet other)
        {
            if (other == null)
                return false;

            return MemeberwiseEquals(other);
        }

        /// <summary>
        /// This method defines the "==" operator for the PrivilegeSet class.
        /// </summary>
        /// <param name="a">PrivilegeSet A</param>
        /// <param name="b">PrivilegeSet B</param>
        /// <returns>Returns a boolean value indicating if both PrivilegeSets are the same.</returns>
        public static bool operator ==(PrivilegeSet a, PrivilegeSet b)
        {
            // If both are null, or both are same instance, return true
            if (System.Object.ReferenceEquals(a, b))
                return true;

            // If one is null, but not both, return false
            if (((object)a == null) || ((object)b == null))
                return false;

            // Return true if the fields match
            return a.Equals(b);
        }

        /// <summary>
        /// This method defines the not equal "!=" operator for the PrivilegeSet class.
        /// </summary>
        /// <param name="a">PrivilegeSet A</param>
        /// <param name="b">PrivilegeSet B</param>
        /// <returns>Returns a boolean value indicating if both PrivilegeSets are not the same.</returns>
        public static bool operator !=(PrivilegeSet a, PrivilegeSet b)
        {
            return !(a == b);
        }
        #endregion

        #region Default Methods
        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <remarks>See https://msdn.microsoft.com/ms224763%28VS.100%29.aspx for more details.</remarks>
        /// <returns>Returns the base hash code.</returns>
        public override int GetHashCode()
        {
            // Uses object's reference-based hash, so it stays fixed while entries or the principal
            // change.
            return base.GetHashCode();
        }

        /// <summary>
        /// This method returns the name, sid and privilege count of the role.
        /// </summary>
        /// <returns>Returns a string containing the name, sid and privilege count of the role.</returns>
        public override string ToString()
        {
            // Produces "Operators" {S-1-5-21-1-2-3-1001} (Count: 5). Needs both a principal and a
            // SID, or it throws.
            return string.Format(@"""{0}"" {{{1}}} (Count: {2})", RolePrincipal.Name, Sid.UID, this.Count);
        }
        #endregion
        #endregion
    }
}
