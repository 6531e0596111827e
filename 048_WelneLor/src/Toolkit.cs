using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;

namespace Brimelio.Manager.Toolkit {
    /// <summary>The manager service (telveNiaMgr) as the service control manager sees it.</summary>
    public static class MgrService {
        public const string SERVICE_NAME = "telveNiaMgr";

        public static bool IsRunning() {
            try {
                using( var sc = new ServiceController( SERVICE_NAME ) )
                    return sc.Status == ServiceControllerStatus.Running;
            }
            catch( Exception ) {
                return false;
            }
        }

        public static bool IsEnabled() {
            try {
                using( var sc = new ServiceController( SERVICE_NAME ) )
                    return sc.StartType != ServiceStartMode.Disabled;
            }
            catch( Exception ) {
                return false;
            }
        }
    }

    public static class FileSystem {
        /// <summary>True when an allow rule of the folder's ACL gives the user full control (inherited rules counted when asked).</summary>
        public static bool HasFullControl( string path, string username, bool includeInherited ) {
            var rules = new DirectoryInfo( path ).GetAccessControl().GetAccessRules( true, includeInherited, typeof( NTAccount ) );
            string name = username.Contains( "\\" ) ? username.Substring( username.IndexOf( '\\' ) + 1 ) : username;
            return rules.Cast<FileSystemAccessRule>().Any( r => r.AccessControlType == AccessControlType.Allow
                && ( r.FileSystemRights & FileSystemRights.FullControl ) == FileSystemRights.FullControl
                && r.IdentityReference.Value.Split( '\\' ).Last().Equals( name, StringComparison.OrdinalIgnoreCase ) );
        }
    }

    /// <summary>The DNS SRV record calls of NetAdapter in the static form the window calls them.</summary>
    public static class NetAdapterExtension {
        public static bool DnsSrvRecordExists( NetAdapter adapter, string ownerName, ref bool equalsThis ) => adapter.DnsSrvRecordExists( ownerName, out equalsThis );
        public static bool DeleteExistingSrvRecords( NetAdapter adapter, string ownerName ) => adapter.DeleteExistingSrvRecords( ownerName );
        public static bool AddDnsSrvRecord( NetAdapter adapter, string ownerName, ushort priority, ushort weight, ushort port ) => adapter.AddDnsSrvRecord( ownerName, priority, weight, port );
    }
}
