using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading;
using Brimelio.Manager.Settings;

namespace Brimelio.Manager.Toolkit.Service
{
    /// <summary>
    /// A service controller that tells "not installed" apart from a status, so callers can ask
    /// IsInstalled first and read a nullable Status. On Windows it wraps ServiceController. Where no
    /// Windows service manager exists (Mono on Unix), the services the manager depends on are
    /// looked up in <see cref="HostedServices"/>: a service there is installed, runs while its
    /// endpoint accepts connections, and is started and stopped by the host, not by this process;
    /// a service in WindowsService's local table is started and stopped here through mono-service.
    /// </summary>
    public class ServiceControllerEx : IDisposable
    {
        /// <summary>
        /// Services kept by the host on non-Windows machines: name and a probe that returns the
        /// TCP endpoint (host, port) the service listens on.
        /// </summary>
        public static readonly Dictionary<string, Func<Tuple<string, int>>> HostedServices =
            new Dictionary<string, Func<Tuple<string, int>>>(StringComparer.OrdinalIgnoreCase)
            {
                { "TzMySQL", () => DbEndPoint(MgrSettings.Instance.DBConnectionString) },
            };

        public static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        private readonly ServiceController _controller;

        public string ServiceName { get; }

        public ServiceControllerEx(string serviceName)
        {
            ServiceName = serviceName;
            if (IsWindows)
                _controller = new ServiceController(serviceName);
        }

        public bool IsInstalled
        {
            get
            {
                if (_controller == null)
                    return HostedServices.ContainsKey(ServiceName) || WindowsService.LocalTableEntry(ServiceName) != null;
                try
                {
                    var name = _controller.ServiceName;
                    return true;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Null when the service is not installed or its status cannot be read.
        /// </summary>
        public ServiceControllerStatus? Status
        {
            get
            {
                if (_controller == null)
                {
                    if (!HostedServices.TryGetValue(ServiceName, out var probe))
                        return WindowsService.LocalStatus(ServiceName);
                    return IsListening(probe()) ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
                }
                try
                {
                    return _controller.Status;
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }
        }

        public ServiceStartMode StartMode
        {
            get
            {
                if (_controller == null)
                    return IsInstalled ? ServiceStartMode.Manual : ServiceStartMode.Disabled;
                return _controller.StartType;
            }
        }

        public bool CanStop => _controller != null ? _controller.CanStop : WindowsService.LocalStatus(ServiceName) == ServiceControllerStatus.Running;

        public void Refresh()
        {
            _controller?.Refresh();
        }

        public void Start()
        {
            if (_controller == null && WindowsService.LocalTableEntry(ServiceName) != null) { WindowsService.LocalStart(ServiceName); return; }
            if (_controller == null)
                throw new InvalidOperationException($"Service '{ServiceName}' is run by this machine's host and can't be started from here.");
            _controller.Start();
        }

        public void Stop()
        {
            if (_controller == null && WindowsService.LocalTableEntry(ServiceName) != null) { WindowsService.LocalStop(ServiceName); return; }
            if (_controller == null)
                throw new InvalidOperationException($"Service '{ServiceName}' is run by this machine's host and can't be stopped from here.");
            _controller.Stop();
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            WaitForStatus(desiredStatus, TimeSpan.MaxValue);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            if (_controller != null)
            {
                if (timeout == TimeSpan.MaxValue)
                    _controller.WaitForStatus(desiredStatus);
                else
                    _controller.WaitForStatus(desiredStatus, timeout);
                return;
            }

            var until = timeout == TimeSpan.MaxValue ? DateTime.MaxValue : DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow >= until)
                    throw new System.ServiceProcess.TimeoutException($"Service '{ServiceName}' did not reach {desiredStatus}.");
                Thread.Sleep(250);
            }
        }

        public void Dispose()
        {
            _controller?.Dispose();
        }

        /// <summary>
        /// Host and port of a MySQL connection string (Server/Host/Data Source, Port; 3306 by
        /// default).
        /// </summary>
        public static Tuple<string, int> DbEndPoint(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString ?? "" };
            string host = "localhost";
            foreach (var key in new[] { "Server", "Host", "Data Source", "DataSource", "Address" })
                if (builder.TryGetValue(key, out var value) && !string.IsNullOrWhiteSpace(value?.ToString()))
                {
                    host = value.ToString();
                    break;
                }
            int port = 3306;
            if (builder.TryGetValue("Port", out var p) && int.TryParse(p?.ToString(), out var parsed))
                port = parsed;
            return Tuple.Create(host, port);
        }

        private static bool IsListening(Tuple<string, int> endPoint)
        {
            try
            {
                // A connect in progress is waited for by Poll, not by a thread-pool completion: on a
                // busy host that came later than the 2 seconds, and the service read as stopped.
                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { Blocking = false })
                {
                    try { socket.Connect(endPoint.Item1, endPoint.Item2); }
                    catch (SocketException e) when (e.SocketErrorCode == SocketError.WouldBlock || e.SocketErrorCode == SocketError.InProgress) { }
                    return socket.Poll(2000000, SelectMode.SelectWrite) && (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error) == 0;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
