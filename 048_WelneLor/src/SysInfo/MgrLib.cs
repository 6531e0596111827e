using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using Brimelio.Manager.Settings;
using Microsoft.Win32;

// The system information the window's "System Info" tab shows: this machine's hardware (WMI),
// network adapters, operating system, installation folder and the manager service's figures.
namespace MgrLib {
    internal static class Wmi {
        /// <summary>The property of each instance of the WMI class, in order ("" where it is empty).</summary>
        internal static List<string> All( string wmiClass, string property ) {
            using( var searcher = new ManagementObjectSearcher( $"SELECT {property} FROM {wmiClass}" ) )
                return searcher.Get().Cast<ManagementBaseObject>().Select( o => o[property]?.ToString() ?? "" ).ToList();
        }

        internal static string First( string wmiClass, string property ) => All( wmiClass, property ).FirstOrDefault() ?? "";
    }

    public static class Hardware {
        public static string Get_Serial() => Wmi.First( "Win32_BIOS", "SerialNumber" );
        public static string Get_BiosVendor() => Wmi.First( "Win32_BIOS", "Manufacturer" );
        public static string Get_BiosVersion() => Wmi.First( "Win32_BIOS", "SMBIOSBIOSVersion" );
        public static string Get_BiosDate() {
            string date = Wmi.First( "Win32_BIOS", "ReleaseDate" );
            return date.Length >= 8 ? ManagementDateTimeConverter.ToDateTime( date ).ToShortDateString() : date;
        }
        /// <summary>The processor's L2 cache in KB, "" where it isn't reported.</summary>
        public static string Get_CacheSize() => Wmi.First( "Win32_Processor", "L2CacheSize" );
        /// <summary>Total physical memory in KB.</summary>
        public static string Get_MemorySize() => Wmi.First( "Win32_OperatingSystem", "TotalVisibleMemorySize" );
        /// <summary>The size in KB of the memory module in the idx'th used slot.</summary>
        public static ulong Get_MemorySize( int idx ) => Convert.ToUInt64( Wmi.All( "Win32_PhysicalMemory", "Capacity" )[idx] ) / 1024;
        /// <summary>The speed in MHz of the memory module in the idx'th used slot.</summary>
        public static uint Get_MemorySpeed( int idx ) => Convert.ToUInt32( Wmi.All( "Win32_PhysicalMemory", "Speed" )[idx] );
        public static int GetTotalMemorySlots() => Wmi.All( "Win32_PhysicalMemoryArray", "MemoryDevices" ).Sum( n => Convert.ToInt32( n ) );
        public static int GetUsedMemorySlotCount() => Wmi.All( "Win32_PhysicalMemory", "Capacity" ).Count;
    }

    public static class Processor {
        public static string Get_Brand() => Wmi.First( "Win32_Processor", "Manufacturer" );
        public static string Get_Model() => Wmi.First( "Win32_Processor", "Name" ).Trim();
        public static string Get_Frequency() {
            string mhz = Wmi.First( "Win32_Processor", "MaxClockSpeed" );
            return mhz == "" ? "" : mhz + "MHz";
        }
        /// <summary>"true" when the processor runs more threads than it has cores.</summary>
        public static string Get_Hyperthreading() =>
            ( Convert.ToInt32( Wmi.First( "Win32_Processor", "NumberOfLogicalProcessors" ) ) > Convert.ToInt32( Wmi.First( "Win32_Processor", "NumberOfCores" ) ) ).ToString().ToLower();
        public static string Get_Threads() => Environment.ProcessorCount.ToString();
    }

    public static class OperatingSystem {
        public static string Get_Name() => Wmi.First( "Win32_OperatingSystem", "Caption" );
        public static string Get_Ver() => Environment.OSVersion.Version.ToString();
    }

    public static class NetworkInfo {
        private static NetworkInterface Adapter( string id ) => NetworkInterface.GetAllNetworkInterfaces().First( n => n.Id == id );

        public static string Get_AdDomain() => IPGlobalProperties.GetIPGlobalProperties().DomainName;
        public static bool GetAdapterIsDhcpEnabled( string id ) => Adapter( id ).GetIPProperties().GetIPv4Properties()?.IsDhcpEnabled ?? false;
        public static UnicastIPAddressInformation GetAdapterIpDetails( string id ) =>
            Adapter( id ).GetIPProperties().UnicastAddresses.FirstOrDefault( a => a.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork );
        public static PhysicalAddress GetAdapterMacAddress( string id ) => Adapter( id ).GetPhysicalAddress();
        public static IEnumerable<string> GetAdapterDnsIpAddresses( string id ) => Adapter( id ).GetIPProperties().DnsAddresses.Select( a => a.ToString() );
        /// <summary>The prefix length of a subnet mask: the count of its set bits.</summary>
        public static int GetSubnetMaskCidr( IPAddress mask ) => mask.GetAddressBytes().Sum( b => Convert.ToString( b, 2 ).Count( c => c == '1' ) );
    }

    public class RegEdit {
        /// <summary>The manager's installation folder as its installer recorded it in the registry.</summary>
        public string GetBaseRegKey() {
            using( var key = Registry.LocalMachine.OpenSubKey( MgrSettings.REG_INSTALLATION_KEY ) )
                return key?.GetValue( MgrSettings.REG_INSTALL_PATH_VALUE ) as string ?? MgrSettings.Instance.InstallationPath;
        }
    }

    /// <summary>The manager service's figures as this machine has them: its program's version and the image store's drive.</summary>
    public class MgrServiceRemote {
        public string GetVersion() {
            string exe = Path.Combine( MgrSettings.Instance.InstallationPath, "MgrService.exe" );
            return File.Exists( exe ) ? FileVersionInfo.GetVersionInfo( exe ).FileVersion : "";
        }

        /// <summary>Calls back with the image store drive's size, the space free to the service's user and the total free space.</summary>
        public void GetStorageInfo( Action<long, long, ulong> callback ) {
            var drive = new DriveInfo( Path.GetPathRoot( Path.GetFullPath( ShareSettings.Instance.SharePath ) ) );
            callback( drive.TotalSize, drive.AvailableFreeSpace, (ulong)drive.TotalFreeSpace );
        }
    }
}
