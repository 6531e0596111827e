/*
 * Declares int-backed forms of the Windows service error-control, start-type and service-type
 * constants. The values equal the same-named members of the uint enums in the Service namespace,
 * which also have SERVICE_NO_CHANGE.
 */
using System;

namespace Brimelio.Manager.PelteVel
{
    public enum ServiceErrorControl : int
    {
        SERVICE_ERROR_IGNORE = 0x00000000,
        SERVICE_ERROR_NORMAL = 0x00000001,
        SERVICE_ERROR_SEVERE = 0x00000002,
        SERVICE_ERROR_CRITICAL = 0x00000003,
    }

    public enum ServiceStartType : int
    {
        SERVICE_BOOT_START = 0x00000000,
        SERVICE_SYSTEM_START = 0x00000001,
        SERVICE_AUTO_START = 0x00000002,
        SERVICE_DEMAND_START = 0x00000003,
        SERVICE_DISABLED = 0x00000004,
    }

    /// <summary>
    /// Flags lets the bits combine, e.g. SERVICE_WIN32_OWN_PROCESS | SERVICE_INTERACTIVE_PROCESS
    /// gives 0x110.
    /// </summary>
    [Flags]
    public enum ServiceType : int
    {
        SERVICE_KERNEL_DRIVER = 0x00000001,
        SERVICE_FILE_SYSTEM_DRIVER = 0x00000002,
        SERVICE_WIN32_OWN_PROCESS = 0x00000010,
        SERVICE_WIN32_SHARE_PROCESS = 0x00000020,
        SERVICE_INTERACTIVE_PROCESS = 0x00000100,
    }
}
