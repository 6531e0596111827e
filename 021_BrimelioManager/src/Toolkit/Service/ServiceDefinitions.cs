/*
 * Declares Windows service-control-manager definitions: an event delegate for status changes, flag
 * sets for accepted controls, manager access and notifications, and codes for error control,
 * configuration info levels, failure actions, SID types, control requests, service types and start
 * types. It also declares the SERVICE_STATUS_PROCESS struct. The error-control, type and start
 * enums add SERVICE_NO_CHANGE (all bits set) for configuration changes that keep a setting as it
 * is.
 */
using System;

namespace Brimelio.Manager.Toolkit.Service
{
    /// <summary>
    /// Follows the .NET (sender, e) event-handler shape, so it can back a C# event.
    /// </summary>
    public delegate void ServiceStatusChangedEventHandler(object sender,
    ServiceStatusChangedEventArgs e);

    #region Enumerators

    /// <summary>
    /// Bits combine, e.g. SERVICE_ACCEPT_STOP | SERVICE_ACCEPT_SHUTDOWN is 0x5. Declaration order
    /// does not follow bit order: PRESHUTDOWN (0x100) comes before 0x20.
    /// </summary>
    [Flags]
    public enum CONTROLS_ACCEPTED : uint
    {
        SERVICE_ACCEPT_STOP = 0x00000001,
        SERVICE_ACCEPT_PAUSE_CONTINUE = 0x00000002,
        SERVICE_ACCEPT_SHUTDOWN = 0x00000004,
        SERVICE_ACCEPT_PARAMCHANGE = 0x00000008,
        SERVICE_ACCEPT_NETBINDCHANGE = 0x00000010,
        SERVICE_ACCEPT_PRESHUTDOWN = 0x00000100,
        SERVICE_ACCEPT_HARDWAREPROFILECHANGE = 0x00000020,
        SERVICE_ACCEPT_POWEREVENT = 0x00000040,
        SERVICE_ACCEPT_SESSIONCHANGE = 0x00000080
    }

    public enum ERROR_CONTROL : uint
    {
        SERVICE_ERROR_IGNORE = 0x00000000,
        SERVICE_ERROR_NORMAL = 0x00000001,
        SERVICE_ERROR_SEVERE = 0x00000002,
        SERVICE_ERROR_CRITICAL = 0x00000003,
        SERVICE_NO_CHANGE = 0xffffffff
    }

    /// <summary>
    /// The level chooses which configuration structure a QueryServiceConfig2 or
    /// ChangeServiceConfig2 call reads or writes.
    /// </summary>
    public enum INFO_LEVEL : uint
    {
        SERVICE_CONFIG_DESCRIPTION = 0x00000001,
        SERVICE_CONFIG_FAILURE_ACTIONS = 0x00000002,
        SERVICE_CONFIG_DELAYED_AUTO_START_INFO = 0x00000003,
        SERVICE_CONFIG_FAILURE_ACTIONS_FLAG = 0x00000004,
        SERVICE_CONFIG_SERVICE_SID_INFO = 0x00000005,
        SERVICE_CONFIG_REQUIRED_PRIVILEGES_INFO = 0x00000006,
        SERVICE_CONFIG_PRESHUTDOWN_INFO = 0x00000007
    }

    [Flags]
    public enum SCM_ACCESS : uint
    {
        SC_MANAGER_CONNECT = 0x00000001,
        SC_MANAGER_CREATE_SERVICE = 0x00000002,
        SC_MANAGER_ENUMERATE_SERVICE = 0x00000004,
        SC_MANAGER_LOCK = 0x00000008,
        SC_MANAGER_QUERY_LOCK_STATUS = 0x00000010,
        SC_MANAGER_MODIFY_BOOT_CONFIG = 0x00000020,
        /// <summary>
        /// Evaluates to 0xF003F, the same number as GENERIC_ALL below, so Enum.ToString on that
        /// value may show either name.
        /// </summary>
        SC_MANAGER_ALL_ACCESS = 0x000F0000 | 0x00000001 | 0x00000002 |
0x00000004 | 0x00000008 | 0x00000010 | 0x00000020,
        GENERIC_READ = 0x00020014,
        GENERIC_WRITE = 0x00020022,
        GENERIC_EXECUTE = 0x00020009,
        GENERIC_ALL = 0x000F003F,
    }

    public enum SC_ACTION_TYPE : uint
    {
        SC_ACTION_NONE = 0x00000000,
        SC_ACTION_RESTART = 0x00000001,
        SC_ACTION_REBOOT = 0x00000002,
        SC_ACTION_RUN_COMMAND = 0x00000003,
    }

    public enum SC_STATUS_TYPE : uint
    {
        /// <summary>
        /// The only level here; it selects SERVICE_STATUS_PROCESS as the data that
        /// QueryServiceStatusEx fills.
        /// </summary>
        SC_STATUS_PROCESS_INFO = 0x00000000
    }

    /// <summary>
    /// Values are consecutive codes from 1 to 0x0E rather than single bits, so CONTINUE (3) has the
    /// same bits as STOP | PAUSE. Compare these values by equality.
    /// </summary>
    [Flags]
    public enum SERVICE_CONTROL : uint
    {
        SERVICE_CONTROL_STOP = 0x00000001,
        SERVICE_CONTROL_PAUSE = 0x00000002,
        SERVICE_CONTROL_CONTINUE = 0x00000003,
        SERVICE_CONTROL_INTERROGATE = 0x00000004,
        SERVICE_CONTROL_SHUTDOWN = 0x00000005,
        SERVICE_CONTROL_PARAMCHANGE = 0x00000006,
        SERVICE_CONTROL_NETBINDADD = 0x00000007,
        SERVICE_CONTROL_NETBINDREMOVE = 0x00000008,
        SERVICE_CONTROL_NETBINDENABLE = 0x00000009,
        SERVICE_CONTROL_NETBINDDISABLE = 0x0000000A,
        SERVICE_CONTROL_DEVICEEVENT = 0x0000000B,
        SERVICE_CONTROL_HARDWAREPROFILECHANGE = 0x0000000C,
        SERVICE_CONTROL_POWEREVENT = 0x0000000D,
        SERVICE_CONTROL_SESSIONCHANGE = 0x0000000E,
    }

    [Flags]
    public enum SERVICE_NOTIFY_MASK : uint
    {
        SERVICE_NOTIFY_STOPPED = 0x00000001,
        SERVICE_NOTIFY_START_PENDING = 0x00000002,
        SERVICE_NOTIFY_STOP_PENDING = 0x00000004,
        SERVICE_NOTIFY_RUNNING = 0x00000008,
        SERVICE_NOTIFY_CONTINUE_PENDING = 0x00000010,
        SERVICE_NOTIFY_PAUSE_PENDING = 0x00000020,
        SERVICE_NOTIFY_PAUSED = 0x00000040,
        SERVICE_NOTIFY_CREATED = 0x00000080,
        SERVICE_NOTIFY_DELETED = 0x00000100,
        SERVICE_NOTIFY_DELETE_PENDING = 0x00000200,
        /// <summary>
        /// 0x7F ORs the seven status bits from STOPPED (0x1) to PAUSED (0x40). It leaves out
        /// CREATED, DELETED and DELETE_PENDING.
        /// </summary>
        SERVICE_NOTIFY_ANY_STATUS = 0x0000007F,
    }

    public enum SERVICE_SID_TYPE : uint
    {
        SERVICE_SID_TYPE_NONE = 0x00000000,
        SERVICE_SID_TYPE_UNRESTRICTED = 0x00000001,
        /// <summary>
        /// The value 3 includes the UNRESTRICTED bit (1).
        /// </summary>
        SERVICE_SID_TYPE_RESTRICTED = 0x00000003
    }



    /// <summary>
    /// Filled by QueryServiceStatusEx, so the field order must match the native layout.
    /// dwCheckPoint and dwWaitHint track progress while a state change is pending.
    /// </summary>
    public struct SERVICE_STATUS_PROCESS
    {
        public SERVICE_TYPE dwServiceType;
        public SERVICE_STATE dwCurrentState;
        public CONTROLS_ACCEPTED dwControlsAccepted;
        public uint dwWin32ExitCode;
        public uint dwServiceSpecificExitCode;
        public uint dwCheckPoint;
        public uint dwWaitHint;
        public uint dwProcessId;
        public uint dwServiceFlags;
    }

    /// <summary>
    /// Unlike the int ServiceType, this is not a Flags enum, so a combination such as OWN_PROCESS |
    /// INTERACTIVE (0x110) has no named member here.
    /// </summary>
    public enum SERVICE_TYPE : uint
    {
        SERVICE_KERNEL_DRIVER = 0x00000001,
        SERVICE_FILE_SYSTEM_DRIVER = 0x00000002,
        SERVICE_WIN32_OWN_PROCESS = 0x00000010,
        SERVICE_WIN32_SHARE_PROCESS = 0x00000020,
        SERVICE_INTERACTIVE_PROCESS = 0x00000100,
        SERVICE_NO_CHANGE = 0xffffffff
    }

    public enum START_TYPE : uint
    {
        SERVICE_BOOT_START = 0x00000000,
        SERVICE_SYSTEM_START = 0x00000001,
        SERVICE_AUTO_START = 0x00000002,
        SERVICE_DEMAND_START = 0x00000003,
        SERVICE_DISABLED = 0x00000004,
        SERVICE_NO_CHANGE = 0xffffffff
    }
    #endregion
}
