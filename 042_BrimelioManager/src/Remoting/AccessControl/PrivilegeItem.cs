using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Remoting.AccessControl
{
    /// <summary>
    /// PrivilegeItem is a tuple of a Privilege and its enabled status.  It can be databound to the IsChecked property of a GUI
    /// control element.
    /// </summary>
    [Serializable]
    public class PrivilegeItem : IPrivilegeInfo, IEquatable<PrivilegeItem>, ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// Privilege
        /// </summary>
        protected Privilege privilegeEnum;

        /// <summary>
        /// The Privilege 
        /// </summary>
        public Privilege Privilege
        {
            // Setter always raises PropertyChanged, even when the value is unchanged.
            get { return this.privilegeEnum; }
            set {
                this.privilegeEnum = value; 
                this.NotifyPropertyChanged("Privilege");
            }
        }

        /// <summary>
        /// Name of the Privilege.
        /// </summary>
        public string PrivilegeName
        {
            get
            {
                return this.privilegeEnum.ToString();
            }
        }

        /// <summary>
        /// Display Name of the Privilege.
        /// </summary>
        public string PrivilegeDisplayName
        {
            get
            {
                // Display name and description come from EnumHelper reading the enum's attributes.
                return EnumHelper.GetDisplayName<Privilege>(this.privilegeEnum);
            }
        }

        public string PrivilegeDescription
        {
            get
            {
                return EnumHelper.GetDescription<Privilege>(this.privilegeEnum);
            }
        }

        /// <summary>
        /// indicates whether the privilege is enabled/effective or not.
        /// </summary>
        protected bool enabled;

        /// <summary>
        /// is enabled or not 
        /// </summary>
        public bool Enabled
        {
            get { return this.enabled; }

            set
            {
                this.enabled = value;
                this.NotifyPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// The event is excluded from binary serialization so bound UI handlers are not serialized
        /// with the item.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="privEnum">SecurityPrivilge Enum to be used when ordering this item in a grid.</param>
        /// <param name="enabled">true indicates that the privilege is effective or enabled, false indicates override or not effective.
        /// </param>
        public PrivilegeItem(Privilege privEnum, bool enabled = false)
        {
            // Assigned through the properties, so PropertyChanged fires during construction,
            // though no handler can be attached yet.
            this.Privilege = privEnum;
            this.Enabled = enabled;
        }

        /// <summary>
        /// Notifies bound elements of the property change.
        /// </summary>
        /// <param name="propertyName"></param>
        protected void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
        {
            // Null check guards against raising with no subscribers.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region ICloneable, IEquatable, comparison operator overrides

        /// <summary>
        /// Clone this object to allow individual network client to have customized ordered and named list.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Not useful for Privileges in this version, but use the copy constructor
            //   to facilitate reference type members in the future.
            return new PrivilegeItem(this.Privilege, this.Enabled);
        }

        /// <summary>
        /// Member-wise compare this PrivilegeItem to another, to see if they are equal in privilege name and enabled status
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool MemeberwiseEquals(PrivilegeItem other)
        {
            // Equality compares both Privilege and Enabled, so the same privilege with different
            // Enabled values is not equal.
            if (other == null)
                return false;
            try
            {
                return this.Privilege.Equals(other.Privilege) && this.Enabled.Equals(other.Enabled);
            }
            catch ( Exception ex )
            {
                // Any exception is logged and treated as not equal.
                Log.LogException(ex, true);
            }
            return false;
        }

        /// <summary>
        /// IEquatable member overrides.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return (obj is PrivilegeItem ) && this.Equals(obj as PrivilegeItem);
        }
        public bool Equals(PrivilegeItem other)
        {
            if (other == null)
                return false;
            return this.MemeberwiseEquals(other);
        }
        /// <summary>
        /// Casts to object avoid recursing into this operator when checking for null.
        /// </summary>
        public static bool operator ==(PrivilegeItem a, PrivilegeItem b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match:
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
                return (this.privilegeEnum.GetHashCode() * 397) ^ this.enabled.GetHashCode();
            }
        }
        public override string ToString()
        {
            // Example output: {"PowerOnClient", Enabled:True}.
            return string.Format("{{\"{0}\", Enabled:{1}}}", this.PrivilegeName, this.Enabled);
        }
        /// <summary>
        /// Conversions map Privilege to Key and Enabled to Value; converting a null item throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator PrivilegeItem(KeyValuePair<Privilege, bool> kvp)
        {
            return new PrivilegeItem(kvp.Key, kvp.Value);
        }
        public static implicit operator KeyValuePair<Privilege, bool>(PrivilegeItem privItem)
        {
            return new KeyValuePair<Privilege, bool>(privItem.Privilege, privItem.Enabled);
        }
        #endregion
    }
}
