using System;

namespace Brimelio.Manager.Toolkit.Service
{
    /// <summary>
    /// Current state of a Windows service (the dwCurrentState values of SERVICE_STATUS_PROCESS).
    /// </summary>
    public enum SERVICE_STATE : uint
    {
        SERVICE_STOPPED = 0x00000001,
        SERVICE_START_PENDING = 0x00000002,
        SERVICE_STOP_PENDING = 0x00000003,
        SERVICE_RUNNING = 0x00000004,
        SERVICE_CONTINUE_PENDING = 0x00000005,
        SERVICE_PAUSE_PENDING = 0x00000006,
        SERVICE_PAUSED = 0x00000007
    }

    /// <summary>
    /// Names the service whose status changed and its new state.
    /// </summary>
    public class ServiceStatusChangedEventArgs : EventArgs
    {
        public string ServiceName { get; }
        public SERVICE_STATE ServiceStatus { get; }

        public ServiceStatusChangedEventArgs(string serviceName, SERVICE_STATE serviceStatus)
        {
            ServiceName = serviceName;
            ServiceStatus = serviceStatus;
        }
    }
}
