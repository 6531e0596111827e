using System;
using System.Runtime.InteropServices;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// The values are read once in the static constructor. Being native info, they report the
    /// machine's own architecture even in a 32-bit process.
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// Values not listed here are still cast and match no named member.
        /// </summary>
        public enum ProcessorArchitecture : ushort
        {
            INTEL = 0,
            IA64 = 6,
            AMD64 = 9,
            UNKNOWN = 0xFFFF,
        };

        /// <summary>
        /// Field order and widths must match the native layout. wReserved keeps dwPageSize at
        /// offset 4.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEM_INFO
        {
            public ushort wProcessorArchitecture;
            private ushort wReserved;
            public uint dwPageSize;
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public IntPtr dwActiveProcessorMask;
            public uint dwNumberOfProcessors;
            public uint dwProcessorType;
            public uint dwAllocationGranularity;
            public ushort dwProcessorLevel;
            public ushort dwProcessorRevision;
        }

        static SYSTEM_INFO g_systemInfo;

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        static SystemInfo()
        {
            GetNativeSystemInfo(ref g_systemInfo);
        }

        public static ProcessorArchitecture Architecture => (ProcessorArchitecture)g_systemInfo.wProcessorArchitecture;
        public static uint PageSize => g_systemInfo.dwPageSize;
        public static IntPtr MinimumApplicationAddress => g_systemInfo.lpMinimumApplicationAddress;
        public static IntPtr MaximumApplicationAddress => g_systemInfo.lpMaximumApplicationAddress;
        public static IntPtr ActiveProcessorMask => g_systemInfo.dwActiveProcessorMask;
        public static uint NumberOfProcessors => g_systemInfo.dwNumberOfProcessors;
        public static uint AllocationGranularity => g_systemInfo.dwAllocationGranularity;
        public static ushort ProcessorLevel => g_systemInfo.dwProcessorLevel;
        public static ushort ProcessorRevision => g_systemInfo.dwProcessorRevision;
    }
}
