/*
 * Pairs one Privilege with an enabled flag as a bindable item. Changing either property raises
 * PropertyChanged, and the display name and description are fetched from AccessControlTool on
 * every read. Two items are equal when both the privilege and the flag match. Items convert
 * implicitly to and from KeyValuePair<Privilege, bool>, so dictionary entries and items can be
 * exchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using CallerMemberName = System.Runtime.CompilerServices.CallerMemberNameAttribute;

namespace Brimelio.Manager.Remoting.AccessControl
{
    [Serializable]
    public class PrivilegeItem : IPrivilegeInfo, IEquatable<PrivilegeItem>, ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// The event's backing field is kept out of serialization, so subscribers are not
        /// serialized along with the item.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no argument is given; the
        /// setters here pass the name explicitly.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected Privilege privilegeEnum;
        protected bool enabled;

        //*******************************************************************
        //      Declares
        //*******************************************************************
        public Privilege Privilege
        {
            get { return privilegeEnum; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged;
            // PrivilegeName, PrivilegeDisplayName and PrivilegeDescription derive from this value,
            // but no notice is raised for them.
            set
            {
                privilegeEnum = value;
                NotifyPropertyChanged("Privilege");
            }
        }

        public string PrivilegeName
        {
            // The enum member's name; ToString prints this same text.
            get { return privilegeEnum.ToString(); }
        }

        public string PrivilegeDisplayName
        {
            get { return AccessControlTool.GetDisplayName(privilegeEnum); }
        }

        public string PrivilegeDescription
        {
            get { return AccessControlTool.GetDescription(privilegeEnum); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                NotifyPropertyChanged("Enabled");
            }
        }

        public PrivilegeItem(Privilege privEnum, bool enabled = false)
        {
            // Assigns through the properties, so construction raises PropertyChanged too, although
            // no handler can be attached yet.
            this.Privilege = privEnum;
            this.Enabled = enabled;
        }

        //*******************************************************************
        //      Clone
        //*******************************************************************
        public object Clone()
        {
            // Builds a new item with the same values, so event subscribers are not carried over to
            // the copy.
            return new PrivilegeItem(this.Privilege, this.Enabled);
        }

        //*******************************************************************
        //      Equals
        //*******************************************************************
        public bool MemeberwiseEquals(PrivilegeItem other)
        {
            if (other == null)
            {
                return false;
            }

            try
            {
                return Privilege.Equals(other.Privilege) && Enabled.Equals(other.Enabled);
            }
            catch (Exception ex)
            {
                Brimelio.Manager.Logging.Log.LogException(ex, true);
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            return (obj is PrivilegeItem) && Equals(obj as PrivilegeItem);
        }

        public bool Equals(PrivilegeItem other)
        {
            if (other == null) return false;
            return MemeberwiseEquals(other);
        }

        public static bool operator ==(PrivilegeItem a, PrivilegeItem b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(PrivilegeItem a, PrivilegeItem b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplies the first hash by a prime and XORs in the second, and unchecked lets
                // the product wrap instead of throwing. Example: for the same privilege, the
                // enabled and disabled items differ only in the low bit, because the bool hashes
                // to 1 or 0.
                return (privilegeEnum.GetHashCode() * 397) ^ enabled.GetHashCode();
            }
        }

        public override string ToString()
        {
            // Example output: {"Name", Enabled:True}.
            return $"{{\"{PrivilegeName}\", Enabled:{Enabled}}}";
        }

        public static implicit operator PrivilegeItem(KeyValuePair<Privilege, bool> kvp)
        {
            return new PrivilegeItem(kvp.Key, kvp.Value);
        }

        public static implicit operator KeyValuePair<Privilege, bool>(PrivilegeItem privItem)
        {
            // privItem must not be null, since its properties are read without a check.
            return new KeyValuePair<Privilege, bool>(privItem.Privilege, privItem.Enabled);
        }
    }
}
