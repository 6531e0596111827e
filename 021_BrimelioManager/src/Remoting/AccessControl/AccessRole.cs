/*
 * Describes one Windows security principal, a user or a group, that can be given access. It can be
 * built from raw values or from an AccountManagement Principal. The string fields start as
 * string.Empty, and the setters replace any value IsEmpty reports as empty with string.Empty.
 * Equality compares SID, domain, name, group flag, context type and description, ignoring case on
 * the strings, while the hash uses only the SID string. The SID string can be turned into a
 * TzSecurityId or its binary form on demand.
 */
using System;
using System.DirectoryServices.ActiveDirectory;
using Domain = System.DirectoryServices.ActiveDirectory.Domain;
using System.Text;
using System.DirectoryServices.AccountManagement;
using ContextType = System.DirectoryServices.AccountManagement.ContextType;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;
using Brimelio.Manager.Common.Security;

namespace Brimelio.Manager.Remoting.AccessControl
{
    [Serializable]
    public class AccessRole : IAccessRole, IEquatable<IAccessRole>, IEquatable<AccessRole>, ICloneable
    {
        //*******************************************************************
        //      Declares
        //*******************************************************************
        [DbFieldName("sidString")]
        public string SidString 
        {
            get { return sidString; }
            // Any value IsEmpty reports as empty is stored as string.Empty; Domain, Name and
            // Description use the same rule.
            set { sidString = (value.IsEmpty() == false) ? value : string.Empty ;}
        }

        [DbFieldName("domain")]
        public string Domain
        {
            get { return domain; }
            set { domain = (value.IsEmpty() == false) ? value : string.Empty; }
        }

        [DbFieldName("name")]
        public string Name 
        {
            get { return name; }
            set { name = (value.IsEmpty() == false) ? value : string.Empty; }
        }

        [DbFieldName("isGroup")]
        public bool IsGroup { get; set; } = false;

        [DbFieldName("description")]
        public string Description 
        {
            get { return description; }
            set { description = (value.IsEmpty() == false) ? value : string.Empty; }
        }

        /// <summary>
        /// Defaults to Machine; the string constructor picks Domain when a domain is given, and the
        /// Principal constructor copies the principal's own context type.
        /// </summary>
        public ContextType ContextType { get; set; } = ContextType.Machine;

        //*******************************************************************
        //      Constructors
        //*******************************************************************
        protected string sidString = string.Empty;
        protected string domain = string.Empty;
        protected string name = string.Empty;
        protected string description = string.Empty;

        public AccessRole()
        {
        }

        /// <summary>
        /// Example: new AccessRole(sid, "D", "N") gets ContextType.Domain, while new
        /// AccessRole(sid) with the default empty domain gets ContextType.Machine.
        /// </summary>
        public AccessRole(string sidString, string domain = "", string name = "", string description = "", bool isGroup = false)
        {
            SidString = sidString;
            Domain = domain;
            // Reads back the Domain property rather than the parameter, so the context type is
            // decided on the already normalised value.
            ContextType = (Domain.IsEmpty() == false) ? ContextType.Domain : ContextType.Machine;
            Name = name;
            Description = description;
            IsGroup = isGroup;
        }

        public AccessRole(Principal rolePrincipal)
        {
            // A null principal leaves every property at its default: empty strings, not a group,
            // Machine context.
            if (rolePrincipal != null)
            {
                SidString = rolePrincipal.Sid.Value;
                // Domain takes the name of the principal's context, not a value read from the SID.
                Domain = rolePrincipal.Context.Name;
                Name = rolePrincipal.Name;
                Description = rolePrincipal.Description;
                // Only GroupPrincipal instances count as groups; every other principal type leaves
                // IsGroup false.
                IsGroup = (rolePrincipal is GroupPrincipal);
                ContextType = rolePrincipal.ContextType;
            }
        }

        public TzSecurityId GetSid()
        {
            // An empty SID string gives null instead of an identifier, so callers must handle
            // null.
            return (SidString.IsEmpty()) ? null : new TzSecurityId(SidString);
        }

        public byte[] GetBinarySid()
        {
            // Same empty-SID rule as GetSid; otherwise the string is parsed again and converted to
            // its byte form.
            return (SidString.IsEmpty()) ? null : (new TzSecurityId(SidString)).GetBytes();
        }

        public object Clone()
        {
            // ContextType is set after construction because that constructor derives it from
            // Domain, which need not match the value this instance holds, for example on a
            // Principal-built role whose context type was copied directly.
            IAccessRole clone = new AccessRole(SidString, Domain, Name, Description, IsGroup)
            {
                ContextType = ContextType
            };
            return clone;
        }

        //*******************************************************************
        //      Equal
        //*******************************************************************
        public bool MemeberwiseEquals(AccessRole other)
        {
            if (other == null)
            {
                return false;
            }

            try
            {
                // All strings compare ignoring case, so "Admins" and "ADMINS" name the same role;
                // any exception is logged and counts as not equal.
                return SidString.Equals(other.SidString, StringComparison.OrdinalIgnoreCase) &&
                       Domain.Equals(other.Domain, StringComparison.OrdinalIgnoreCase) &&
                       Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase) &&
                       IsGroup.Equals(other.IsGroup) &&
                       ContextType.Equals(other.ContextType) &&
                       Description.Equals(other.Description, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                Brimelio.Manager.Logging.Log.LogException(ex, true);
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            // Null and non-AccessRole objects are never equal; there is no same-instance shortcut
            // here, so the field comparison always runs.
            return (obj is AccessRole) && Equals(obj as AccessRole);
        }

        public bool Equals(AccessRole other)
        {
            if (other == null)
            {
                return false;
            }
            return MemeberwiseEquals(other);
        }

        /// <summary>
        /// Accepts the interface but returns false for any implementation other than AccessRole,
        /// even one with identical values; the field checks mirror MemeberwiseEquals through the
        /// interface properties.
        /// </summary>
        public bool Equals(IAccessRole other)
        {
            if (other == null)
            {
                return false;
            }

            try
            {
                return (other is AccessRole &&
                        SidString.Equals(other.SidString, StringComparison.OrdinalIgnoreCase) &&
                        Domain.Equals(other.Domain, StringComparison.OrdinalIgnoreCase) &&
                        Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase) &&
                        IsGroup.Equals(other.IsGroup) &&
                        ContextType.Equals(other.ContextType) &&
                        Description.Equals(other.Description, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception ex)
            {
                Brimelio.Manager.Logging.Log.LogException(ex, true);
            }
            return false;
        }

        //*******************************************************************
        //      ==, != Operators
        //*******************************************************************
        public static bool operator ==(AccessRole a, AccessRole b)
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

        public static bool operator !=(AccessRole a, AccessRole b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            // Hashes only the SID string, so roles that differ only in name, domain or description
            // share a hash code.
            return SidString.GetHashCode();
        }

        //*******************************************************************
        //      ToString
        //*******************************************************************
        public override string ToString()
        {
            // Example output: {sid, "D", "N", IsGroup: False, ContextType: Machine, "text"}.
            return $"{{{SidString}, \"{Domain}\", \"{Name}\", IsGroup: {IsGroup}, ContextType: {ContextType}, \"{Description}\"}}";
        }
    }
}
