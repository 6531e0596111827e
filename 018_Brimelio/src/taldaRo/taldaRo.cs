/*
 * Checks Windows credentials and looks up local and Active Directory users and groups. Logon
 * checks try PrincipalContext.ValidateCredentials first, then fall back to a native LogonUser
 * network logon and close any token it returns. When LogonUser fails, its Win32 error code and
 * message are stored in LastErrorCode and LastErrorMsg. Lookups use the local machine when the
 * domain name is blank or exactly equals the machine name, and a domain otherwise; enumeration is
 * passed to LocalAccountHelper or ADHelper. GetTreeList turns SID entries into users and groups
 * with their members, and the SID helpers return domain and built-in Administrators SIDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using Brimelio.Manager.Logging;

namespace taldaRo
{
    class taldaRo
    {
        private const int LOGON32_LOGON_NETWORK = 3; //The logon type, minimum required English AD User logon process permissions is network.
        private const int LOGON32_PROVIDER_DEFAULT = 0; //The type of logon operation to perform, this is the default setting.

        // Declare signatures for Win32 LogonUser and CloseHandle APIs
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(
          string lpszUsername,
          string lpszDomain,
          string lpszPassword,
          int dwLogonType,
          int dwLogonProvider,
          out IntPtr phToken);
        //Does the actual AD logon.  Native Win32 API call.

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern Boolean CloseHandle([In] IntPtr handle);

        /// <summary>
        /// Written only when a LogonUser call fails and never cleared on success. After a
        /// successful check it can still describe an earlier failure.
        /// </summary>
        internal int lastErrorCode = 0;

        public int LastErrorCode
        {
            get
            {
                return lastErrorCode;
            }
            set
            {
                lastErrorCode = value;
            }
        }

        internal string lastErrorMsg = "";

        public string LastErrorMsg
        {
            get
            {
                return lastErrorMsg;
            }
            set
            {
                lastErrorMsg = value;
            }
        }

        #region Logon Check
        /// <summary>
        /// A blank or whitespace domain checks only the local machine. Otherwise the domain is
        /// checked first and the machine second, so a local account with the same name and password
        /// passes when the domain check fails. Each check runs ValidateCredentials and then
        /// LogonUser, so a failing login with a domain can make up to four attempts.
        /// </summary>
        public bool CheckLogin_NTLM(string dName, string uName, string uPass)
        {
            bool retVal = false;

            if (string.IsNullOrWhiteSpace(dName))
            {
                retVal = this.CheckMachine(dName, uName, uPass);
            }
            else
            {
                retVal = this.CheckDomain(dName, uName, uPass);
                if (!retVal)
                    retVal = this.CheckMachine(dName, uName, uPass);
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// Any exception from CreateLocalGroup is swallowed and returned as false, so false does
        /// not say whether the group was refused or an error occurred.
        /// </summary>
        public bool CreateLocalUserGroup(string gName, string desc)
        {
            bool retVal = false;
            try
            {
                retVal = LocalAccountHelper.CreateLocalGroup(gName, desc);
            }
            catch (Exception ex)
            {
                retVal = false;
            }
            return retVal;
        }

        #region PrincipleContext
        public List<string> GetDomainList()
        {
            // Returns two entries, the machine name and the current user's domain name. They are
            // not compared, so the same name can appear twice.
            return new List<string> { Environment.MachineName, Environment.UserDomainName }; ;
        }

        //This uses PrincipalContext class to get info on users and groups
        //dName = '' or null for local, otherwise 'domain.ad'.
        public PrincipalContext GetUserPrincipleContext(string dName = "", string uName = "", string uPass = "")
        {
            PrincipalContext pc = null;
            try
            {
                // Equals is ordinal and case-sensitive, so 'host1' against a machine name 'HOST1'
                // takes the domain branch.
                if (Environment.MachineName.Equals(dName) || string.IsNullOrWhiteSpace(dName))
                {
                    pc = new PrincipalContext(ContextType.Machine, Environment.MachineName, uName, uPass);
                }
                else
                {
                    pc = new PrincipalContext(ContextType.Domain, dName, uName, uPass);
                }


            }
            catch (Exception ex)
            {
            }

            // Null when the context could not be created, in which case the exception is
            // discarded. The caller owns a returned context and is responsible for disposing it.
            return pc;
        }

        public Principal GetUserInfo(string dName = "", string uName = "", string uPass = "")
        {
            Principal user = null;
            // Uses the same local-or-domain choice as GetUserPrincipleContext.
            if (Environment.MachineName.Equals(dName) || string.IsNullOrWhiteSpace(dName))
            {
                user = LocalAccountHelper.GetLocalUser(uName);
            }
            else
            {
                user = LocalAccountHelper.GetDomainUser(dName, uName);
            }
            return user;
        }

        public Principal GetUserInfo(PrincipalContext pc)
        {
            return LocalAccountHelper.GetUserPrincipal(pc);
        }

        public List<Principal> GetUserList(string dName = "")
        {
            List<Principal> retVal = new List<Principal>();

            // Uses IsNullOrEmpty, not IsNullOrWhiteSpace, so a domain name made of spaces is
            // passed to ADHelper.
            if (Environment.MachineName.Equals(dName) || string.IsNullOrEmpty(dName))
            {
                retVal = LocalAccountHelper.EnumerateLocalUsers().ToList();
            }
            else
            {
                retVal = ADHelper.EnumerateAdUsers(dName).ToList();
            }
            return retVal;
        }

        //Gets both group and User list either mathcing machinename or matching domain name.
        public List<Principal> GetGroupAndUserList(string dName = "")
        {
            List<Principal> retVal = new List<Principal>();

            // Only an exact machine-name match lists local accounts. Unlike the other list
            // methods, an empty or default dName goes to ADHelper.
            if (Environment.MachineName.Equals(dName))//Machine
            {
                // Local groups come first, then local users, in one list.
                retVal = LocalAccountHelper.EnumerateLocalGroups().Concat(LocalAccountHelper.EnumerateLocalUsers()).ToList();
                return retVal;
            }
            else//Domain
            {
                retVal = ADHelper.EnumerateAdGroupsAndUsers(dName).ToList();
                return retVal;
            }
        }

        public List<Principal> GetGroupList(string dName = "")
        {
            List<Principal> retVal = new List<Principal>();

            if (Environment.MachineName.Equals(dName) || string.IsNullOrEmpty(dName))
            {
                retVal = LocalAccountHelper.EnumerateLocalGroups().ToList();
            }
            else
            {
                retVal = ADHelper.EnumerateAdGroups(dName).ToList();
            }

            return retVal;
        }

        /// <summary>
        /// Entries that resolve to null, and principals that are neither a UserPrincipal nor a
        /// GroupPrincipal, are left out of the result.
        /// </summary>
        public TreeList GetTreeList(List<TreeListUser> tlUsers)
        {
            TreeList list = new TreeList();
            foreach (TreeListUser tlUser in tlUsers)
            {
                var _principal = LocalAccountHelper.GetPrincipal(tlUser.Sid, tlUser.DomainName, tlUser.IsGroup);
                if (_principal != null)
                {
                    if (_principal is UserPrincipal)
                    {
                        // FullName is 'DOMAIN\SamAccountName', for example 'LAB\jdoe', or empty
                        // when the input has no DomainName. IsDomain comes from the resolved
                        // principal's context, while IsGroup is copied from the input entry.
                        list.Users.Add(new TreeListUser
                                       {
                                           DomainName = tlUser.DomainName,
                                           FullName = (!string.IsNullOrEmpty(tlUser.DomainName)) ? tlUser.DomainName + @"\" + _principal.SamAccountName : "",
                                           IsDomain = (_principal.ContextType == ContextType.Domain),
                                           IsGroup = tlUser.IsGroup,
                                           Name = _principal.Name,
                                           SamAccountName = _principal.SamAccountName,
                                           Sid = _principal.Sid.ToString()
                                       });
                    }
                    else if (_principal is GroupPrincipal)
                    {
                        TreeListGroup _tlGroup = new TreeListGroup
                        {
                            DomainName = tlUser.DomainName,
                            FullName = (!string.IsNullOrEmpty(tlUser.DomainName)) ? tlUser.DomainName + @"\" + _principal.SamAccountName : "",
                            IsDomain = (_principal.ContextType == ContextType.Domain),
                            IsGroup = tlUser.IsGroup,
                            Name = _principal.Name,
                            SamAccountName = _principal.SamAccountName,
                            Sid = _principal.Sid.ToString()
                        };
                        // Members are looked up through LocalAccountHelper by the group's Name,
                        // and each one takes the outer entry's DomainName. Any member that is not
                        // a UserPrincipal is marked as a group.
                        foreach (var _user in LocalAccountHelper.EnumerateGroupMembers(_principal.Name))
                        {
                            _tlGroup.Users.Add(new TreeListUser
                            {
                                DomainName = tlUser.DomainName,
                                FullName = (!string.IsNullOrEmpty(tlUser.DomainName)) ? tlUser.DomainName + @"\" + _user.SamAccountName : "",
                                IsDomain = (_user.ContextType == ContextType.Domain),
                                IsGroup = !(_user is UserPrincipal),
                                Name = _user.Name,
                                SamAccountName = _user.SamAccountName,
                                Sid = _user.Sid.ToString()
                            });
                        }
                        list.Groups.Add(_tlGroup);
                    }
                }
            }
            return list;
        }
        #endregion

        #region Windows Identity
        /// <summary>
        /// Get WindowsIdentity
        /// </summary>
        /// <param name="dName">Domain name</param>
        /// <param name="uName">User name</param>
        /// <param name="uPass">Password</param>
        /// <returns></returns>
        public WindowsIdentity GetWindowsIdentity(string dName, string uName, string uPass)
        {
            WindowsIdentity retVal = null;
            IntPtr token = IntPtr.Zero;
            // Call LogonUser to get a token for the user
            bool loggedOn = LogonUser(uName, dName, uPass, LOGON32_LOGON_NETWORK, LOGON32_PROVIDER_DEFAULT, out token);
            // On failure the result is null and the error fields hold the code from
            // GetLastWin32Error. That code is available because LogonUser is declared with
            // SetLastError = true.
            if (loggedOn)
            {
                retVal = new WindowsIdentity(token);
                // Close the token
                if (token != IntPtr.Zero)
                {
                    // WindowsIdentity duplicates the token it is given, so the original handle can
                    // be closed right after the identity is built.
                    CloseHandle(token);
                    token = IntPtr.Zero;
                }
            }
            else
            {
                this.LastErrorCode = Marshal.GetLastWin32Error();
                // Win32Exception converts the code into the system's message text.
                this.LastErrorMsg = new Win32Exception(Marshal.GetLastWin32Error()).Message;
            }
            return retVal;
        }

        /// <summary>
        /// Gets a host level directory context for a PrincipalContext.
        /// </summary>
        /// <param name="pc">PrincipalContext</param>
        /// <param name="uPass">Password</param>
        /// <returns></returns>
        public DirectoryContext GetDirectoryContext(PrincipalContext pc, string uPass)
        {
            DirectoryContext retVal = null;
            try
            {
                // Takes the domain name and user from the principal context, but the password must
                // be passed in separately. If construction throws, null is returned, including
                // when pc is null.
                retVal = new DirectoryContext(DirectoryContextType.Domain, pc.Name, pc.UserName, uPass);
            }
            catch (Exception ex)
            {
                return retVal;
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// Get Local, Domain admin System Id (sid).
        /// </summary>
        /// <param name="dName">Facility machine name, if null or empty considered as system domain.</param>
        /// <returns>Domain Sid.</returns>
        public string GetDomainAdminSid(string dName = "")
        {
            // Finds the domain's first listed domain controller, opens that computer through the
            // WinNT provider and reads objectSID from its first child entry. It returns the
            // account-domain part of that SID, so S-1-5-21-1-2-3-500 gives S-1-5-21-1-2-3. Nothing
            // is caught, so a failed lookup, no controllers or no children all throw.
            string _dc = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, dName)).DomainControllers[0].Name;
            return new SecurityIdentifier((byte[])new DirectoryEntry(string.Format("WinNT://{0},Computer", _dc)).Children.Cast<DirectoryEntry>().First().InvokeGet("objectSID"), 0).AccountDomainSid.ToString();
        }

        public string GetDomainAdminSid(DirectoryContext dc)
        {
            // Same steps as the overload above, starting from an existing DirectoryContext such as
            // one returned by GetDirectoryContext.
            string _dc = Domain.GetDomain(dc).DomainControllers[0].Name;
            return new SecurityIdentifier((byte[])new DirectoryEntry(string.Format("WinNT://{0},Computer", _dc)).Children.Cast<DirectoryEntry>().First().InvokeGet("objectSID"), 0).AccountDomainSid.ToString();
        }

        public string GetLocalAdminSid()
        {
            // The built-in Administrators group SID, S-1-5-32-544, is the same on every Windows
            // machine and needs no directory lookup.
            return new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null).ToString();
        }

        //Is the domain and user name a valid login.
        internal bool CheckDomain(string dName, string uName, string uPass)
        {
            bool retVal = false;

            IntPtr token = IntPtr.Zero;
            try
            {
                // Exceptions here, such as an unreachable domain, are logged with the call stack
                // and then fall through to LogonUser instead of ending the check.
                using (PrincipalContext pc = new PrincipalContext(ContextType.Domain, dName))
                {
                    retVal = pc.ValidateCredentials(uName, uPass);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                retVal = false;
            }

            // LogonUser runs only when ValidateCredentials returned false or threw.
            if (!retVal)
            {
                try
                {
                    // LogonUser native function to get the user token

                    if (LogonUser(uName, dName, uPass, LOGON32_LOGON_NETWORK, LOGON32_PROVIDER_DEFAULT, out token))
                    {
                        // The token is needed only as proof of logon, so it is closed at once.
                        retVal = true;
                        // Close the token
                        if (token != IntPtr.Zero)
                        {
                            CloseHandle(token);
                            token = IntPtr.Zero;
                        }
                    }
                    else
                    {
                        // Only this branch records an error, so a ValidateCredentials failure
                        // followed by a LogonUser success leaves the error fields unchanged.
                        this.LastErrorCode = Marshal.GetLastWin32Error();
                        this.LastErrorMsg = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                    }
                }
                catch (Exception ex)
                {
                    retVal = false;
                }
            }
            return retVal;
        }

        //No existence of domain, so must be a machine! 
        //Is User an machine user and does it exists on the machine.
        internal bool CheckMachine(string dName, string uName, string uPass)
        {
            bool retVal = false;
            IntPtr token = IntPtr.Zero;
            try
            {
                // Checks against the local computer whatever dName holds, and the LogonUser
                // fallback below is given an empty domain.
                using (PrincipalContext pc = new PrincipalContext(ContextType.Machine))
                {
                    retVal = pc.ValidateCredentials(uName, uPass);
                }
            }
            catch (Exception)
            {
                retVal = false;
            }
            if (!retVal)
            {
                try
                {
                    // LogonUser native function to get the user token

                    if (LogonUser(uName, "", uPass, LOGON32_LOGON_NETWORK, LOGON32_PROVIDER_DEFAULT, out token))
                    {
                        retVal = true;
                        // Close the token
                        if (token != IntPtr.Zero)
                        {
                            CloseHandle(token);
                            token = IntPtr.Zero;
                        }
                    }
                    else
                    {
                        this.LastErrorCode = Marshal.GetLastWin32Error();
                        this.LastErrorMsg = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                    }
                }
                catch (Exception ex)
                {
                    retVal = false;
                }
            }
            return retVal;
        }


        //Is the domain user or user group a domain or machine user (non admin).
        internal bool IsDomainUser(string dName, string uName)
        {
            // Returns false without any lookup when dName is null or empty.
            bool retVal = false;
            if (!string.IsNullOrEmpty(dName))
            {
                try
                {
                    // Domain lookup errors are swallowed, so an unreachable domain leaves the
                    // result false and moves on to the machine lookup.
                    using (PrincipalContext pc = new PrincipalContext(ContextType.Domain, dName))
                    {
                        using (UserPrincipal foundUser = UserPrincipal.FindByIdentity(pc, IdentityType.SamAccountName, uName))
                        {
                            if (foundUser != null)
                                retVal = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                }

                // Runs even after a domain match and sits outside the try, so a failure here
                // throws to the caller. A local account with the same SamAccountName also makes
                // the result true.
                using (PrincipalContext pc = new PrincipalContext(ContextType.Machine))
                {
                    using (UserPrincipal foundUser = UserPrincipal.FindByIdentity(pc, IdentityType.SamAccountName, uName))
                    {
                        if (foundUser != null)
                            retVal = true;
                    }
                }
            }
            return retVal;
        }
    }
}
