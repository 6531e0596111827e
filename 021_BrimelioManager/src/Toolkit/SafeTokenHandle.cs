using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Access token handle returned by LogonUser; closed with CloseHandle when released.
    /// </summary>
    public sealed class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private SafeTokenHandle()
            : base(true)
        {
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        protected override bool ReleaseHandle()
        {
            return CloseHandle(handle);
        }
    }
}
