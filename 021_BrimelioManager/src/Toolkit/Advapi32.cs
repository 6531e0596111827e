/*
 * Holds Windows interop types for registry access, network resources and shares: access-right and
 * save-format flags, resource scope, type, display and usage codes, a security attributes struct,
 * share error codes, share types and a share-information struct. The structs rely on field order,
 * because C# structs get sequential layout by default and that layout is what native code reads.
 */
using System;
using System.Runtime.InteropServices;

namespace Brimelio.Manager.Toolkit
{
    #region Registry Stuff
    [Serializable, Flags]
    public enum REGSAM : uint
    {
        KEY_QUERY_VALUE = 0x0001,
        KEY_SET_VALUE = 0x0002,
        KEY_CREATE_SUB_KEY = 0x0004,
        KEY_ENUMERATE_SUB_KEYS = 0x0008,
        KEY_NOTIFY = 0x0010,
        KEY_CREATE_LINK = 0x0020,
        /// <summary>
        /// The low six bits (0x3F) are every right listed above OR-ed together; the 0x000F0000 part
        /// carries further rights that have no member here.
        /// </summary>
        KEY_ALL_ACCESS = 0x000f003f,
    }

    [Serializable]
    public enum RegSaveKeyFlag : uint
    {
        REG_STANDARD_FORMAT = 1,
        REG_LATEST_FORMAT = 2,
        REG_NO_COMPRESSION = 4,
    }

    [Serializable]
    public enum ResourceScope : uint
    {
        Connected = 1,
        GlobalNetwork = 2,
        Remembered = 3,
        Recent = 4,
        Context = 5
    }

    [Serializable]
    public enum ResourceType : uint
    {
        Any = 0,
        Disk = 1,
        Print = 2,
        Reserved = 8,
        /// <summary>
        /// All 32 bits are set, so cast to a signed int this value reads as -1.
        /// </summary>
        Unknown = 0xFFFFFFFF
    }

    [Serializable]
    public enum ResourceDisplayType : uint
    {
        Generic = 0x0,
        Domain = 0x01,
        Server = 0x02,
        Share = 0x03,
        File = 0x04,
        Group = 0x05,
        Network = 0x06,
        Root = 0x07,
        ShareAdmin = 0x08,
        Directory = 0x09,
        Tree = 0x0a,
        NdsContainer = 0x0b
    }

    public enum SeverityCode : byte
    {
        Success = 0x0,
        Fail = 0x1,
    }

    [Serializable, Flags]
    public enum ResourceUsage : uint
    {
        Zero = 0x00000000,
        Connectable = 0x00000001,
        Container = 0x00000002,
        NoLocalDevice = 0x00000004,
        Sibling = 0x00000008,
        Attached = 0x00000010,
        /// <summary>
        /// Evaluates to 0x13 (0x1 | 0x2 | 0x10), which leaves out NoLocalDevice and Sibling.
        /// </summary>
        All = (Connectable | Container | Attached),
        Reserved = 0x80000000
    }

    public struct SECURITY_ATTRIBUTES
    {
        /// <summary>
        /// By Win32 convention this is set to the struct's marshaled size, e.g.
        /// Marshal.SizeOf(typeof(SECURITY_ATTRIBUTES)), before the struct is passed.
        /// </summary>
        public int nLength;
        public IntPtr lpSecurityDescriptor;
        /// <summary>
        /// A Win32 BOOL held as int: any nonzero value makes the handle inheritable.
        /// </summary>
        public int bInheritHandle;
    }
    #endregion

    #region Share information
    [Serializable]
    public enum ShareError : uint
    {
        Success = 0,
        AccessDenied = 2,
        UnknownFailure = 8,
        InvalidName = 9,
        InvalidLevel = 10,
        InvalidParameter = 21,
        DuplicateShare = 22,
        RedirectedPath = 23,
        UnknownDeviceOrDirectory = 24,
        NetNameNotFound = 25,
    }

    [Serializable]
    public enum ShareType : uint
    {
        DiskDrive = 0x0,
        PrintQueue = 0x1,
        Device = 0x2,
        IPC = 0x3,
        /// <summary>
        /// Each admin variant is its base type with the high bit 0x80000000 set. Masking with
        /// 0x7FFFFFFF recovers the base, e.g. IPCAdmin gives IPC (3).
        /// </summary>
        DiskDriveAdmin = 0x80000000,
        PrintQueueAdmin = 0x80000001,
        DeviceAdmin = 0x80000002,
        IPCAdmin = 0x80000003
    }

    [Serializable]
    public struct ShareInfo2
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string NetName;
        /// <summary>
        /// A raw uint; cast it to ShareType to compare it with the named values.
        /// </summary>
        public uint ShareType;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Remark;
        public uint Permissions;
        public uint MaxUsers;
        public uint CurrentUsers;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Path;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Password;
    }
    #endregion
}
