/*
 * Impersonates a Windows account through the Win32 LogonUser call. Username, Domain and Password
 * are set by a constructor or the properties. Impersonate or NetImpersonate logs on with them and
 * keeps the resulting impersonation context. Revert undoes that context and runs both before a new
 * impersonation and on Dispose. The static Impersonate does the logon itself and can be used
 * without an instance.
 */
using System;
using System.Security.Principal;
using System.Runtime.InteropServices;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Toolkit
{
    public class WinImpersonation : IDisposable
    {
        public WinImpersonation()
        {
        }

        public WinImpersonation(string username, string domain, string password)
        {
            this.Username = username;
            this.Domain = domain;
            this.Password = password;
        }

        public WinImpersonation(string username, string password)
        {
            string ud = "";
            string[] s = username.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            this.Username = s[s.Length - 1];
            for (int i = 0; i < s.Length - 1; i++)
            {
                // add domain separator if appending another value
                if (i > 0)
                    ud += @"\";

                ud += s[i];
            }
            this.Domain = ud;
            this.Password = password;
        }

        #region Constants
        /// <summary>
        /// These values are cast to int and passed straight to LogonUser as the Win32 logon type
        /// constants.
        /// </summary>
        public enum LogonType
        {
            LOGON32_LOGON_INTERACTIVE = 2,
            LOGON32_LOGON_NETWORK = 3,
            LOGON32_LOGON_BATCH = 4,
            LOGON32_LOGON_SERVICE = 5,
            LOGON32_LOGON_UNLOCK = 7,
            LOGON32_LOGON_NETWORK_CLEARTEXT = 8,
            LOGON32_LOGON_NEW_CREDENTIALS = 9
        }

        public enum LogonProvider
        {
            LOGON32_PROVIDER_DEFAULT = 0,
            LOGON32_PROVIDER_WINNT35 = 1,
            LOGON32_PROVIDER_WINNT40 = 2,
            LOGON32_PROVIDER_WINNT50 = 3,
            LOGON32_PROVIDER_VIRTUAL = 4
        }
        #endregion

        #region Win32 API Declarations
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(
			    string lpszUsername,
			    string lpszDomain,
			    string lpszPassword,
			    int dwLogonType,
			    int dwLogonProvider,
			    ref IntPtr phToken);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public extern static bool CloseHandle(IntPtr handle);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public extern static bool DuplicateToken(IntPtr ExistingTokenHandle,
            int SECURITY_IMPERSONATION_LEVEL, ref IntPtr DuplicateTokenHandle);
        #endregion

        WindowsImpersonationContext context = null;
        
        public WindowsImpersonationContext ImpersonationContext
        {
            get { return context; }
        }

        private string username = "";
        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        private string domain = "";
        public string Domain
        {
            get { return domain; }
            set { domain = value; }
        }

        private string password = "";
        public string Password
        {
            set { password = value; }
            get { return this.password; }
        }

        public bool Impersonate(LogonType logonType, LogonProvider logonProvider)
        {
            // Undoing any earlier context first keeps at most one impersonation active per
            // instance.
            Revert();

            try
            {
                WindowsImpersonationContext obj;
                context = obj = Impersonate(this.Username, this.Domain, this.Password, logonType, logonProvider);
                // For a new-credentials logon off Windows NT, the static call returns null without
                // impersonating, so this reports false and the stored context stays null.
                return (obj != null);
            }
            catch (Exception exception)
            {
                Log.LogException(exception, true);
                throw exception;
            }
        }

        public bool Impersonate()
        {
            return this.Impersonate(LogonType.LOGON32_LOGON_NETWORK, LogonProvider.LOGON32_PROVIDER_DEFAULT);
        }
        public bool NetImpersonate()
        {
            return this.Impersonate(LogonType.LOGON32_LOGON_NEW_CREDENTIALS, LogonProvider.LOGON32_PROVIDER_WINNT50);
        }

        private void Revert()
        {
            try
            {
                // Errors from Undo or Dispose are logged and not rethrown, so Dispose does not
                // throw from here.
                if (context != null)
                {
                    context.Undo();
                    context.Dispose();
                    context = null;
                }
            }
            catch (Exception exception)
            {
                Log.LogException(exception, true);
            }
        }

        public void Dispose()
        {
            Revert();
        }

        public static WindowsImpersonationContext Impersonate(string username, string domain, string password, LogonType logonType, LogonProvider logonProvider)
        {
            // Mono has no LogonUser. A new-credentials logon only changes the identity used for
            // network access, and this machine's shares are local folders (NetShare): the process
            // identity stays.
            if (logonType == LogonType.LOGON32_LOGON_NEW_CREDENTIALS && Environment.OSVersion.Platform != PlatformID.Win32NT)
                return null;
            IntPtr token = IntPtr.Zero;
            try
            {
                // On failure, the error code recorded through SetLastError becomes a
                // Win32Exception.
                if (LogonUser(username, domain, password, (int)logonType, (int)logonProvider, ref token))
                {
                    return WindowsIdentity.Impersonate(token);
                }
                else
                {
                    throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                // The handle from LogonUser is closed whether impersonation started or an
                // exception was thrown.
                if (token != IntPtr.Zero)
                    CloseHandle(token);
            }
        }
    }
}
