/*
 * Static and extension helpers that read the metadata attached to the fields of the privilege,
 * action and UI element enums, and turn sets of privileges into the actions and UI elements they
 * permit. Display names, descriptions, privilege lists and categories are all read by reflection
 * from attributes on each enum field. Most of these readers catch every exception and return an
 * empty string, an empty collection, None or null instead. The Parse methods try the member name
 * first and fall back to matching descriptions or display names. The last two methods convert a
 * SID to its bytes or to a Windows identity.
 */
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Remoting.AccessControl
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Security.Principal;

    /// <summary>
    /// Provides utility methods for working with privileges and access control.
    /// </summary>
    public static class AccessControlTool
    {
        /// <summary>
        /// Security Identifier (SID) of the local Administrators group.
        /// </summary>
        public static readonly Common.Security.TzSecurityId LocalAdminGroupSid = GetLocalAdminGroupSid();

        public const string LocalAdminGroupName = "Administrators";
        /// <summary>
        /// This is the well-known SID string of the built-in Administrators group, the same value
        /// that GetLocalAdminGroupSid builds.
        /// </summary>
        public const string LocalAdminGroupSidString = "S-1-5-32-544";
        public const string ManagerAdminGroupName = "telveNia Manager Administrators";
        public const string ManagerAdminGroupDescription = "telveNia Manager administrative users group";
        public const string ManagerTechGroupName = "telveNia Manager Technicians";
        public const string ManagerTechGroupDescription = "telveNia Manager technician users group";

        /// <summary>
        /// Builds the SID from WellKnownSidType.BuiltinAdministratorsSid, which needs no domain
        /// SID, so null is passed. Its string form is then wrapped in a TzSecurityId when the type
        /// is initialized.
        /// </summary>
        private static Common.Security.TzSecurityId GetLocalAdminGroupSid()
        {
            return new Common.Security.TzSecurityId(
                new SecurityIdentifier(
                    WellKnownSidType.BuiltinAdministratorsSid,
                    null
                ).Value
            );
        }

        /// <summary>
        /// Looks up the enum field named by GetName and reads its EnumDisplayAttribute. Returns the
        /// attribute's DisplayName, or the value's ToString when the field has no attribute.
        /// Returns an empty string when no field matches or reflection throws.
        /// </summary>
        public static string GetDisplayName(this Privilege value)
        {
            try
            {
                var fi = value.GetType().GetField(value.GetName());
                if (fi != null)
                {
                    var attribs = (EnumDisplayAttribute)Attribute.GetCustomAttribute(fi, typeof(EnumDisplayAttribute));
                    if (attribs != null)
                    {
                        return attribs.DisplayName;
                    }
                    else
                    {
                        return value.ToString();
                    }
                }
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Gives one entry per value that EnumHelper.GetValues returns, in that order, so the
        /// results line up index by index with GetDescriptions. Any failure yields an empty array,
        /// never a partial one.
        /// </summary>
        public static string[] GetDisplayNames()
        {
            try
            {
                return
                    EnumHelper
                        .GetValues<Privilege>()
                        .Cast<Privilege>()
                        .Select(v => GetDisplayName(v))
                        .ToArray();
            }
            catch
            {
            }
            return new string[] { };
        }

        /// <summary>
        /// Prefers the attribute's Description, then its DisplayName. Only when the field has no
        /// EnumDisplayAttribute at all does it read a DescriptionAttribute. Unlike GetDisplayName
        /// it never falls back to the member name, so a member with no usable text gives an empty
        /// string. This includes a member whose EnumDisplayAttribute has both texts empty.
        /// </summary>
        public static string GetDescription(this Privilege value)
        {
            try
            {
                var fi = value.GetType().GetField(value.GetName());
                if (fi != null)
                {
                    var attribs = (EnumDisplayAttribute)Attribute.GetCustomAttribute(fi, typeof(EnumDisplayAttribute));
                    if (attribs != null)
                    {
                        if (!attribs.Description.IsEmpty())
                        {
                            return attribs.Description;
                        }
                        else if (!attribs.DisplayName.IsEmpty())
                        {
                            return attribs.DisplayName;
                        }
                    }
                    else
                    {
                        var descAttrib = (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));
                        if (descAttrib != null)
                        {
                            if (!descAttrib.Description.IsEmpty())
                            {
                                return descAttrib.Description;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Works like GetDisplayNames, so entries sit at the same index as the matching display
        /// names.
        /// </summary>
        public static string[] GetDescriptions()
        {
            try
            {
                return
                    EnumHelper.GetValues<Privilege>()
                    .Cast<Privilege>()
                    .Select(v => GetDescription(v))
                    .ToArray();
            }
            catch
            {
            }
            return new string[] { };
        }

        /// <summary>
        /// Returns the Privileges list of the field's PrivilegeAttribute. Returns an empty array
        /// when the field has no such attribute or reflection fails.
        /// </summary>
        public static IEnumerable<Privilege> GetAssociatePrivileges(this ActionName value)
        {
            try
            {
                var fi = value.GetType().GetField(value.GetName());
                if (fi != null)
                {
                    var attribs = (PrivilegeAttribute)Attribute.GetCustomAttribute(fi, typeof(PrivilegeAttribute));
                    if (attribs != null)
                    {
                        return attribs.Privileges;
                    }
                }
            }
            catch
            {
            }
            return new Privilege[] { };
        }

        /// <summary>
        /// None is returned both for a field without a PrivilegeCategoryAttribute and for a failed
        /// lookup, so callers cannot tell those cases apart from a real None category.
        /// </summary>
        public static PrivilegeCategory GetAssociatePrivilegeGroup(this Privilege value)
        {
            try
            {
                var fi = value.GetType().GetField(value.GetName());
                if (fi != null)
                {
                    PrivilegeCategoryAttribute attrib = 
                        (PrivilegeCategoryAttribute)Attribute.GetCustomAttribute(fi, typeof(PrivilegeCategoryAttribute));
                    if (attrib != null)
                    {
                        return attrib.Category;
                    }
                }
            }
            catch
            {
            }
            return PrivilegeCategory.None;
        }

        /// <summary>
        /// Accepts any object: an enum is looked up by its GetName result, anything else by
        /// ToString, among the fields of the object's own type. Only the first listed privilege is
        /// returned. Returns null when the attribute is absent, its list is empty, or anything
        /// throws, including a null obj, whose GetType call throws inside the try.
        /// </summary>
        public static Privilege? GetAssociatedPrivilege(this object obj)
        {
            try
            {
                var fi = obj.GetType().GetField((obj as Enum)?.GetName() ?? obj.ToString());
                if (fi != null)
                {
                    PrivilegeAttribute attrib = 
                        (PrivilegeAttribute)Attribute.GetCustomAttribute(fi, typeof(PrivilegeAttribute));
                    if (attrib != null && attrib.Privileges.Count > 0)
                    {
                        return attrib.Privileges.First();
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Adds one combo item per privilege, labelled with its display name. If an exception is
        /// thrown, the loop stops and the items added so far are returned.
        /// </summary>
        public static BindingList<EnumComboBoxItem> GetBindingList()
        {
            BindingList<EnumComboBoxItem> bl = new BindingList<EnumComboBoxItem>();
            try
            {
                foreach (Enum val in EnumHelper.GetValues<Privilege>())
                {
                    bl.Add(new EnumComboBoxItem(val, val.GetDisplayName()));
                }
            }
            catch
            {
            }
            return bl;
        }

        /// <summary>
        /// Returns null only for null input; text that matches nothing throws ArgumentException.
        /// The name match uses Enum.Parse without ignoreCase, so it is case-sensitive, and it also
        /// accepts numeric text such as "3". The ignoreCase flag affects only the description and
        /// display-name fallback.
        /// </summary>
        public static Privilege? Parse(string value, bool ignoreCase = false)
        {
            if (value == null)
            {
                return null;
            }

            var enumType = typeof(Privilege);
            try
            {
                return (Privilege)Enum.Parse(enumType, value);
            }
            catch (ArgumentException)
            {
                // just ignore the exception
            }

            // try searching via description or display name
            foreach (Enum val in Enum.GetValues(enumType))
            {
                // Each member's description is tested before its display name, and the first
                // member in Enum.GetValues order that matches is returned. Duplicate texts
                // therefore resolve to the earliest member.
                if (val.GetDescription().Equals(value, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture) ||
                    val.GetDisplayName().Equals(value, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture))
                {
                    return (Privilege)val;
                }
            }

            throw new ArgumentException($"The specified string \"{value}\" is not a value, display name or description of the specified enum ({enumType.Name}).");
        }

        /// <summary>
        /// Returns false both for unmatched text, whose exception is caught, and for null input,
        /// for which Parse returns null without throwing.
        /// </summary>
        public static bool TryParse(string value, out Privilege? result, bool ignoreCase = false)
        {
            try
            {
                result = AccessControlTool.Parse(value, ignoreCase);
                return result.HasValue;
            }
            catch
            {
            }
            result = null;
            return false;
        }

        /// <summary>
        /// Follows the same rules as Parse, applied to ActionName.
        /// </summary>
        public static ActionName? ParseActionName(string value, bool ignoreCase = false)
        {
            if (value == null)
            {
                return null;
            }

            var enumType = typeof(ActionName);
            try
            {
                return (ActionName)Enum.Parse(enumType, value);
            }
            catch (ArgumentException)
            {
                // just ignore the exception
            }

            // try searching via description or display name
            foreach (Enum val in Enum.GetValues(enumType))
            {
                if (val.GetDescription().Equals(value, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture) ||
                    val.GetDisplayName().Equals(value, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture))
                {
                    return (ActionName)val;
                }
            }

            throw new ArgumentException($"The specified string \"{value}\" is not a value, display name or description of the specified enum ({enumType.Name}).");
        }

        /// <summary>
        /// Follows the same rules as Parse, applied to UiElementName.
        /// </summary>
        public static UiElementName? ParseUiElementName(string value, bool ignoreCase = false)
        {
            if (value == null)
            {
                return null;
            }

            var enumType = typeof(UiElementName);
            try
            {
                return (UiElementName)Enum.Parse(enumType, value);
            }
            catch (ArgumentException)
            {
                // just ignore the exception
            }

            // try searching via description or display name
            foreach (Enum val in Enum.GetValues(enumType))
            {
                if (val.GetDescription().Equals(value, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture) ||
                    val.GetDisplayName().Equals(value, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture))
                {
                    return (UiElementName)val;
                }
            }

            throw new ArgumentException($"The specified string \"{value}\" is not a value, display name or description of the specified enum ({enumType.Name}).");
        }

        /// <summary>
        /// A null or empty list authorizes nothing, not even Authorize. Otherwise Authorize is
        /// added first. Then each ActionName whose PrivilegeAttribute (read without inherit) is met
        /// is added. With RequireAll, every listed privilege must be held; without it, one is
        /// enough. Example: an action needing A and B with RequireAll passes for {A, B} but not for
        /// {A}, and without RequireAll it passes for {A}.
        /// </summary>
        public static IEnumerable<ActionName> GetAuthorizedActions(PrivilegeList privList)
        {
            List<ActionName> authorized = new List<ActionName>();

            if (privList != null && privList.Count > 0)
            {
                // add some common actions
                authorized.Add(ActionName.Authorize);

                // query for authorized actions
                var actionType = typeof(ActionName);
                foreach (var action in Enum.GetValues(actionType).Cast<ActionName>())
                {
                    var fi = actionType.GetField(action.ToString());
                    if (fi != null)
                    {
                        var attrib = (PrivilegeAttribute)Attribute.GetCustomAttribute(fi, typeof(PrivilegeAttribute), false);
                        if (attrib != null)
                        {
                            if (attrib.RequireAll)
                            {
                                // The already-added test sits inside the lambda, so an action
                                // already in the list fails both checks and is never added twice.
                                // An attribute with an empty privilege list makes All return true,
                                // so a RequireAll action with no listed privileges is granted for
                                // any non-empty list.
                                if (attrib.Privileges.All(p => privList.Contains(p) && !authorized.Contains(action)))
                                {
                                    authorized.Add(action);
                                }
                            }
                            else
                            {
                                // Any is false for an empty privilege list, so without RequireAll
                                // such an action is never granted.
                                if (attrib.Privileges.Any(p => privList.Contains(p) && !authorized.Contains(action)))
                                {
                                    authorized.Add(action);
                                }
                            }
                        }
                    }
                }
            }

            return authorized;
        }

        /// <summary>
        /// Applies the same logic to any privilege sequence. Count() and each Contains call may
        /// enumerate the sequence again, so a lazily computed sequence is evaluated several times.
        /// </summary>
        public static IEnumerable<ActionName> GetAuthorizedActions(IEnumerable<Privilege> privList)
        {
            List<ActionName> authorized = new List<ActionName>();

            if (privList != null && privList.Count() > 0)
            {
                // add some common actions
                authorized.Add(ActionName.Authorize);

                // query for authorized actions
                var actionType = typeof(ActionName);
                foreach (var action in Enum.GetValues(actionType).Cast<ActionName>())
                {
                    var fi = actionType.GetField(action.ToString());
                    if (fi != null)
                    {
                        var attrib = (PrivilegeAttribute)Attribute.GetCustomAttribute(fi, typeof(PrivilegeAttribute), false);
                        if (attrib != null)
                        {
                            if (attrib.RequireAll)
                            {
                                if (attrib.Privileges.All(p => privList.Contains(p) && !authorized.Contains(action)))
                                {
                                    authorized.Add(action);
                                }
                            }
                            else
                            {
                                if (attrib.Privileges.Any(p => privList.Contains(p) && !authorized.Contains(action)))
                                {
                                    authorized.Add(action);
                                }
                            }
                        }
                    }
                }
            }

            return authorized;
        }

        /// <summary>
        /// Follows the same rules as GetAuthorizedActions but adds nothing up front, so a list that
        /// meets no attribute yields an empty result.
        /// </summary>
        public static IEnumerable<UiElementName> GetAuthorizedUiElements(PrivilegeList privList)
        {
            List<UiElementName> authorized = new List<UiElementName>();

            if (privList != null && privList.Count > 0)
            {
                var elemType = typeof(UiElementName);
                foreach (var uiElem in Enum.GetValues(elemType).Cast<UiElementName>())
                {
                    var fi = elemType.GetField(uiElem.ToString());
                    if (fi != null)
                    {
                        var attrib = (PrivilegeAttribute)Attribute.GetCustomAttribute(fi, typeof(PrivilegeAttribute), false);
                        if (attrib != null)
                        {
                            if (attrib.RequireAll)
                            {
                                if (attrib.Privileges.All(p => privList.Contains(p) && !authorized.Contains(uiElem)))
                                {
                                    authorized.Add(uiElem);
                                }
                            }
                            else
                            {
                                if (attrib.Privileges.Any(p => privList.Contains(p) && !authorized.Contains(uiElem)))
                                {
                                    authorized.Add(uiElem);
                                }
                            }
                        }
                    }
                }
            }

            return authorized;
        }

        /// <summary>
        /// Sequence overload of the UI element check; like the action overload, it may enumerate
        /// privList several times.
        /// </summary>
        public static IEnumerable<UiElementName> GetAuthorizedUiElements(IEnumerable<Privilege> privList)
        {
            List<UiElementName> authorized = new List<UiElementName>();

            if (privList != null && privList.Count() > 0)
            {
                var elemType = typeof(UiElementName);
                foreach (var uiElem in Enum.GetValues(elemType).Cast<UiElementName>())
                {
                    var fi = elemType.GetField(uiElem.ToString());
                    if (fi != null)
                    {
                        var attrib = (PrivilegeAttribute)Attribute.GetCustomAttribute(fi, typeof(PrivilegeAttribute), false);
                        if (attrib != null)
                        {
                            if (attrib.RequireAll)
                            {
                                if (attrib.Privileges.All(p => privList.Contains(p) && !authorized.Contains(uiElem)))
                                {
                                    authorized.Add(uiElem);
                                }
                            }
                            else
                            {
                                if (attrib.Privileges.Any(p => privList.Contains(p) && !authorized.Contains(uiElem)))
                                {
                                    authorized.Add(uiElem);
                                }
                            }
                        }
                    }
                }
            }

            return authorized;
        }

        /// <summary>
        /// Allocates exactly BinaryLength bytes and has the SID write its binary form from offset
        /// 0.
        /// </summary>
        public static byte[] GetBytes(this SecurityIdentifier sid)
        {
            var buf = new byte[sid.BinaryLength];
            sid.GetBinaryForm(buf, 0);
            return buf;
        }

        public static WindowsIdentity GetWindowsIdentity(this SecurityIdentifier sid, string domainOrUsername = "")
        {
            var domainName = string.Empty;
            System.DirectoryServices.AccountManagement.PrincipalContext context = null;
            try
            {
                if (sid != null)
                {
                    // determine which domain to use
                    if (!domainOrUsername.IsEmpty())
                    {
                        if (domainOrUsername.Contains("@"))
                        {
                            domainName = domainOrUsername.Split(new char[] { '@' }, 2).Last() ?? string.Empty;
                        }
                        else if (domainOrUsername.Contains("\\"))
                        {
                            domainName = domainOrUsername.Split(new char[] { '\\' }, 2).First() ?? string.Empty;
                        }
                        else
                        {
                            domainName = domainOrUsername;
                        }
                    }

                    // set the context
                    if (!domainName.IsEmpty() &&
                        !domainName.Equals(System.Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                    {
                        context = new System.DirectoryServices.AccountManagement.PrincipalContext(
                            System.DirectoryServices.AccountManagement.ContextType.Domain,
                            domainName);
                    }
                    else
                    {
                        context = new System.DirectoryServices.AccountManagement.PrincipalContext(
                            System.DirectoryServices.AccountManagement.ContextType.Machine);
                    }

                    // Finds the user by SID string in the chosen context. If no user is found, a
                    // null name reaches the WindowsIdentity constructor, which throws, and the
                    // catch makes the method return null. A null sid or any other lookup error
                    // also returns null.
                    var p = System.DirectoryServices.AccountManagement.UserPrincipal.FindByIdentity(
                            context,
                            System.DirectoryServices.AccountManagement.IdentityType.Sid,
                            sid.Value);

                    return new WindowsIdentity(p?.UserPrincipalName);
                }
            }
            catch
            {
                // ignored
            }
            return null;
        }
    }
}
