/*
 * Holds one role's privileges as a list of PrivilegeItem entries, normally at most one entry per
 * Privilege, together with the AccessRole they belong to and a PrivilegeCategory. The IAccessRole
 * members pass through to that role and fall back to empty values when there is none. The Add and
 * Remove overloads keep entries unique by Privilege, and they attach or detach the group's current
 * PropertyChanged handlers on each item so item changes reach the same listeners.
 * GetPrivilegeGroup and GetPrivilegeCategories split the list into per-category groups that share
 * the same item instances. Handlers already subscribed when items are added or split off are the
 * ones that get wired, so listeners should subscribe before those calls.
 */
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
    #region PrivGroup Class
    [Serializable]
    public class PrivilegeGroup : List<PrivilegeItem>, IAccessRole, IEquatable<IAccessRole>, IPrivilegeInfo, IEquatable<PrivilegeGroup>, ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// The handler list is excluded from serialization, so a deserialized group starts with no
        /// subscribers and PropertyChanged is null.
        /// </summary>
        [field:NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        private AccessRole rolePrincipal;

        public bool IsNew { get; set; }
        public int GroupId { get; set; }
        public AccessRole RolePrincipal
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

        #region IAccessRole Interface Implementation
        public string SidString
        {
            get
            {
                // With no role assigned, every IAccessRole member returns an empty string, false
                // or ContextType.Machine, so callers never have to null-check the principal.
                if (rolePrincipal != null)
                    return rolePrincipal.SidString;
                else
                    return "";
            }
        }
        public string Domain
        {
            get
            {
                if (rolePrincipal != null)
                    return rolePrincipal.Domain;
                else
                    return "";
            }
        }
        public string Name
        {
            get
            {
                if (rolePrincipal != null)
                    return rolePrincipal.Name;
                else
                    return "";
            }
        }
        public bool IsGroup
        {
            get
            {
                if (rolePrincipal != null)
                    return rolePrincipal.IsGroup;
                else
                    return false;
            }
        }
        public string Description
        {
            get
            {
                if (rolePrincipal != null)
                    return rolePrincipal.Description;
                else
                    return "";
            }
        }
        public ContextType ContextType
        {
            get
            {
                if (rolePrincipal != null)
                    return rolePrincipal.ContextType;
                else
                    return ContextType.Machine;
            }
        }
        #endregion

        #region IPrivilegeInfo Interface Implementation
        /// <summary>
        /// Backing field for Category; PrivilegeName, PrivilegeDisplayName and PrivilegeDescription
        /// all derive their text from it, not from any single privilege.
        /// </summary>
        protected PrivilegeCategory privilegeEnum;
        public PrivilegeCategory Category
        {
            get
            {
                return privilegeEnum;
            }
            set
            {
                privilegeEnum = value;
                // Notify
                NotifyPropertyChanged("Category");
            }
        }
        public string PrivilegeName
        {
            get
            {
                return privilegeEnum.ToString();
            }
        }
        public string PrivilegeDisplayName
        {
            get
            {
                return Manager.Toolkit.EnumHelper.GetDisplayName(privilegeEnum);
            }
        }
        public string PrivilegeDescription
        {
            get
            {
                return Manager.Toolkit.EnumHelper.GetDescription(privilegeEnum);
            }
        }
        #endregion

        public bool? Enabled
        {
            get
            {
                // All returns true for an empty sequence, so an empty group reports true. Items
                // {true, false} fail both checks and give null, meaning mixed.
                if (this.All(p => p.Enabled))
                    return true;
                if (this.All(p => !p.Enabled))
                    return false;
                return null;
            }
            
            set
            {
                // Assigning null is ignored, so the mixed state cannot be set directly, only
                // produced by differing items.
                if (value.HasValue)
                {
                    foreach (var item in this)
                        item.Enabled = value.Value;
                    // Notify
                    NotifyPropertyChanged("Enabled");
                }
            }
        }

        public bool this[Privilege priv]
        {
            get
            {
                // Find returns the first item whose Privilege matches, so a privilege that is not
                // in the list reads as disabled.
                var it = this.Find(p => p.Privilege.Equals(priv));
                if (it != null)
                    return it.Enabled;
                return false;
            }
            set
            {
                // The setter goes through Add(Privilege, bool), which updates an existing entry in
                // place or appends a new one.
                this.Add(priv, value);
            }
        }

        #region Constructors
        public PrivilegeGroup(bool newRole = false)
        {
            IsNew = newRole;
            // Only new roles are seeded with every Privilege value. A group for an existing role
            // starts empty and expects its stored privileges to be added.
            if (IsNew)
                AddDefaultPrivileges();
        }
        public PrivilegeGroup(AccessRole role, bool newRole = false)
            : this(newRole)
        {
            // Role Principal
            if (role != null)
                RolePrincipal = role;
        }
        public PrivilegeGroup(Principal principal, bool newRole = false)
            : this(newRole)
        {
            // Role Principal
            if (principal != null)
                RolePrincipal = new AccessRole(principal);
        }
        /// <summary>
        /// This constructor does not chain to the bool constructor, so IsNew stays false and no
        /// defaults are added. Duplicates in the params array are dropped through a
        /// PropertyComparer built for the Privilege property. base.AddRange bypasses handler
        /// wiring, which matters little here because no subscriber can exist during construction.
        /// </summary>
        public PrivilegeGroup(AccessRole role, PrivilegeCategory category, params PrivilegeItem[] privileges)
        {
            // Role Principal
            if (role != null)
                RolePrincipal = role;

            // Category
            Category = category;

            // Privileges
            if (privileges != null && privileges.Length > 0)
                base.AddRange(privileges.Distinct(new PropertyComparer<PrivilegeItem>("Privilege")));
        }
        public PrivilegeGroup(Principal principal, PrivilegeCategory category, params PrivilegeItem[] privileges)
        {
            // Role Principal
            if (principal != null)
                RolePrincipal = new AccessRole(principal);

            // Category
            Category = category;

            // Privileges
            if (privileges != null && privileges.Length > 0)
                base.AddRange(privileges.Distinct(new PropertyComparer<PrivilegeItem>("Privilege")));
        }
        /// <summary>
        /// A null collection becomes a null params array, which the target constructor's null check
        /// skips, giving an empty group.
        /// </summary>
        public PrivilegeGroup(Principal principal, IEnumerable<PrivilegeItem> collection)
            : this(principal, PrivilegeCategory.None, collection?.ToArray())
        {

        }
        public PrivilegeGroup(Principal principal, params PrivilegeItem[] privileges)
            : this(principal, PrivilegeCategory.None, privileges)
        {

        }
        #endregion

        /// <summary>
        /// CallerMemberName supplies the caller's name only when no argument is given; the Add and
        /// Remove methods pass their own labels such as "Add" and "Remove" instead of property
        /// names.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Add Methods
        /// <summary>
        /// Adds a new PrivilegeItem to the collection.
        /// </summary>
        /// <param name="item">The PrivilegeItem to add</param>
        public new void Add(PrivilegeItem item)
        {
            if (item != null)
            {
                // The item receives the handlers subscribed at this moment; subscribers added to
                // the group later are not attached to existing items.
                if (PropertyChanged != null)
                    item.PropertyChanged += PropertyChanged;

                // An item with a Privilege already in the list replaces that entry at the same
                // position, so a Privilege is never listed twice through this method.
                int idx = this.FindIndex(p => p.Privilege.Equals(item.Privilege));
                if (idx > -1)
                    this[idx] = item;
                else
                    base.Add(item);

                // Notify
                NotifyPropertyChanged("Add");
            }
        }

        /// <summary>
        /// Adds a new Privilege to the collection.
        /// </summary>
        /// <param name="privName">The Privilege to add</param>
        /// <param name="enabled">A boolean value indicating whether or not the privilege should be enabled</param>
        public void Add(Privilege privName, bool enabled = false)
        {
            // An existing entry is updated in place, so its handler subscriptions are unchanged;
            // only a newly created item is wired to the group's handlers.
            var idx = this.FindIndex(p => p.Privilege.Equals(privName));
            if (idx > -1)
            {
                this[idx].Enabled = enabled;
            }
            else
            {
                var item = new PrivilegeItem(privName, enabled);

                if (PropertyChanged != null)
                    item.PropertyChanged += PropertyChanged;

                base.Add(item);
            }

            // Notify
            NotifyPropertyChanged("Add");
        }

        /// <summary>
        /// Adds multiple PrivilegeItems to the collection.
        /// </summary>
        /// <param name="collection">A collection of PrivilegeItems to add to the collection</param>
        public new void AddRange(IEnumerable<PrivilegeItem> collection)
        {
            // Each item goes through Add, so a later duplicate overwrites an earlier one. For
            // example, [Edit:true, Edit:false] leaves one Edit entry that is false.
            if (collection != null)
                foreach (PrivilegeItem item in collection)
                    this.Add(item);
        }

        /// <summary>
        /// Adds the default privileges, setting all values to false except: Privilege.View.
        /// </summary>
        private void AddDefaultPrivileges()
        {
            foreach (Privilege rolePriv in EnumHelper.GetValues<Privilege>())
            {
                // The Privilege member whose numeric value is 0 starts enabled and every other
                // member starts disabled.
                if ((int)rolePriv == 0)
                    Add(rolePriv, true);
                else
                    Add(rolePriv, false);
            }
        }

        /// <summary>
        /// Adds the default Admin privileges, setting all privilege values to true.
        /// </summary>
        private void AddDefaultAdminPrivileges()
        {
            foreach (Privilege rolePriv in EnumHelper.GetValues<Privilege>())
                Add(rolePriv, true);
        }
        #endregion

        #region Clone, Euqals, GetHashCode, and ToString Methods
        // Deep copy the entire Privilege group
        public object Clone()
        {
            // Items are copied through their own Clone. The new group shares the same
            // RolePrincipal reference, has IsNew false and GroupId 0, and carries no
            // PropertyChanged subscribers.
            var clone = new PrivilegeGroup(RolePrincipal, Category, this.Select(p => (PrivilegeItem)p.Clone()).ToArray());
            return clone;
        }

        public bool Equals(PrivilegeGroup other)
        {
            if (other == null)
                return false;

            // A null principal matches only another null principal.
            // SequenceEqual depends on order, so the same items in a different order compare
            // unequal.
            return this.Category.Equals(other.Category) &&
                   object.Equals(this.RolePrincipal, other.RolePrincipal) &&
                   this.SequenceEqual(other);
        }

        public override int GetHashCode()
        {
            // The hash depends only on the role's SID, so all groups without a role share the hash
            // of the empty string.
            return SidString.GetHashCode();
        }

        public override string ToString()
        {
            // For a role named Ops with mixed items this yields {"Ops", Enabled:}, because a null
            // Enabled formats as an empty string.
            return string.Format(@"{{""{0}"", Enabled:{1}}}", this.Name, this.Enabled);
        }
        #endregion

        #region Private/Protected Methods
        /// <summary>
        /// This method provides access to an index of a privilege in the PrivilegeGroup.
        /// </summary>
        /// <param name="privName">Privilege enum</param>
        /// <returns>Returns an index of the specified privilege, if it exists in the PrivilegeGroup, otherwise return -1.</returns>
        public int IndexOf(Privilege privName)
        {
            // Matches on the Privilege value rather than item identity, unlike the inherited List
            // IndexOf(PrivilegeItem).
            return this.FindIndex(i => i.Privilege.Equals(privName));
        }

        /// <summary>
        /// This method determines whether or not a PrivilegeGroup contains the specified privilege.
        /// </summary>
        /// <param name="priv">Privilege enum</param>
        /// <returns>Returns a boolean result indicating whether or not the PrivilegeGroup contains the specified privilege.</returns>
        public bool Contains(Privilege priv)
        {
            int idx = IndexOf(priv);

            if (idx > -1)
                return true;
            else
                return false;
        }
        #endregion

        #region Remove Methods
        public bool Remove(PrivilegeItem privItem)
        {
            // Only the handlers currently subscribed to the group are detached. The "Remove"
            // notification is raised whether or not the item was found.
            if(PropertyChanged != null)
                privItem.PropertyChanged -= PropertyChanged;
            bool success = base.Remove(privItem);
            // Notify
            NotifyPropertyChanged("Remove");
            return success;
        }
        public bool Remove(Privilege priv)
        {
            // Only the first entry with this Privilege is removed. That is enough as long as
            // entries were added through the Add overloads, which keep Privileges unique.
            int idx = this.IndexOf(priv);
            if (idx > -1)
            {
                if (PropertyChanged != null)
                    this[idx].PropertyChanged -= PropertyChanged;
                this.RemoveAt(idx);
                // Notify
                NotifyPropertyChanged("Remove");
                return true;
            }
            return false;
        }
        #endregion

        #region Privilege Utility Methods
        public PrivilegeGroup GetPrivilegeGroup(PrivilegeCategory category)
        {
            try
            {
                // PrivilegeCategory.None never yields a group and returns null.
                if (!category.Equals(PrivilegeCategory.None))
                {
                    var privItems = this.Where(p => AccessControlTool.GetAssociatePrivilegeGroup(p.Privilege).Equals(category));
                    // Where never returns null, so every category other than None produces a
                    // group, possibly an empty one.
                    if (privItems != null)
                    {
                        if(PropertyChanged != null)
                            foreach (var item in privItems)
                            {
                                // Removing before adding ensures each current handler is
                                // subscribed once, even if the item was already wired by Add.
                                item.PropertyChanged -= PropertyChanged;
                                item.PropertyChanged += PropertyChanged;
                            }
                        // The new group holds the same PrivilegeItem instances, not copies, so
                        // toggling an item there changes this group too. The temp group forwards
                        // its own notifications to the same handlers.
                        var temp = new PrivilegeGroup(RolePrincipal, category, privItems.ToArray());
                        if (PropertyChanged != null)
                            temp.PropertyChanged += PropertyChanged;
                        return temp;
                    }
                }
            }
            catch { }
            // Any exception, including one thrown by the category lookup, is swallowed and
            // reported as null.
            return null;
        }

        public List<PrivilegeGroup> GetPrivilegeCategories()
        {
            try
            {
                // SettingsManagement is included only when GroupId is 0. None is dropped because
                // GetPrivilegeGroup returns null for it, so the list has one group for each other
                // category.
                var groups = Enum.GetValues(typeof(PrivilegeCategory)).Cast<PrivilegeCategory>()
                                .Where(c => !c.Equals(PrivilegeCategory.SettingsManagement) || GroupId == 0)
                                .Select(c => GetPrivilegeGroup(c))
                                .Where(g => g != null);
                return groups.ToList();
            }
            catch { }
            return null;
        }
        #endregion

        #region IAccessRole Methods
        /// <summary>
        /// Identity comparison, separate from the content comparison in Equals(PrivilegeGroup).
        /// Privileges and Category are ignored. Strings are compared case-insensitively, and only
        /// another PrivilegeGroup can match.
        /// </summary>
        public bool Equals(IAccessRole other)
        {
            if (other == null)
                return false;

            try
            {
                return other is PrivilegeGroup &&
                       this.SidString.Equals(other.SidString, StringComparison.OrdinalIgnoreCase) &&
                       this.Domain.Equals(other.Domain, StringComparison.OrdinalIgnoreCase) &&
                       this.Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase) &&
                       this.IsGroup.Equals(other.IsGroup) &&
                       this.ContextType.Equals(other.ContextType) &&
                       this.Description.Equals(other.Description, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                // Any exception during the comparison is logged and the comparison reports false.
                Log.LogException(ex, true);
            }
            return false;
        }
        #endregion

        #region Operators
        public static explicit operator AccessRole(PrivilegeGroup privGroup)
        {
            // A null group converts to null. Otherwise the conversion returns the group's role
            // object itself, not a copy.
            if (privGroup == null)
                return null;
            return privGroup.RolePrincipal;
        }
        #endregion
    }
    #endregion
}
