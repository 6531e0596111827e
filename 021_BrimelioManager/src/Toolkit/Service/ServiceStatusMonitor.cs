using System;
using System.ServiceProcess;
using System.Threading;

namespace Brimelio.Manager.Toolkit.Service
{
    /// <summary>
    /// Keeps the last known status of one service and raises ServiceStatusChanged when a polled
    /// status differs from it and the new state is in the notify mask. The status is read through
    /// <see cref="ServiceControllerEx"/>.
    /// </summary>
    public class ServiceStatusMonitor : IDisposable
    {
        private const int POLL_INTERVAL = 1000;

        private readonly object _sync = new object();
        private readonly SERVICE_NOTIFY_MASK _mask;
        private Timer _timer;
        private ServiceControllerStatus? _status;

        public string ServiceName { get; }

        public event ServiceStatusChangedEventHandler ServiceStatusChanged;

        public ServiceStatusMonitor(string serviceName, ServiceStatusChangedEventHandler handler = null,
            SERVICE_NOTIFY_MASK serviceNotifyMask = SERVICE_NOTIFY_MASK.SERVICE_NOTIFY_ANY_STATUS)
        {
            ServiceName = serviceName;
            _mask = serviceNotifyMask;
            if (handler != null)
                ServiceStatusChanged += handler;
            Refresh(false);
        }

        public bool ServiceExists { get; private set; }

        /// <summary>
        /// The last status read; Stopped while the service doesn't exist.
        /// </summary>
        public ServiceControllerStatus Status
        {
            get { lock (_sync) return _status ?? ServiceControllerStatus.Stopped; }
        }

        public bool IsMonitoring
        {
            get { lock (_sync) return _timer != null; }
        }

        /// <summary>
        /// Reads the status now; with notify set, a change is reported to the handlers.
        /// </summary>
        public void Refresh(bool notify)
        {
            ServiceControllerStatus? status;
            bool exists;
            using (var controller = new ServiceControllerEx(ServiceName))
            {
                exists = controller.IsInstalled;
                status = exists ? controller.Status : null;
            }

            ServiceControllerStatus? previous;
            lock (_sync)
            {
                ServiceExists = exists;
                previous = _status;
                _status = status;
            }

            if (notify && status.HasValue && status != previous)
            {
                var state = (SERVICE_STATE)(uint)status.Value;
                if ((_mask & (SERVICE_NOTIFY_MASK)(1u << ((int)state - 1))) != 0)
                    ServiceStatusChanged?.Invoke(this, new ServiceStatusChangedEventArgs(ServiceName, state));
            }
        }

        public void StartMonitor()
        {
            lock (_sync)
            {
                if (_timer == null)
                    _timer = new Timer(_ => Refresh(true), null, 0, POLL_INTERVAL);
            }
        }

        /// <summary>
        /// Stops polling, waiting up to timeout milliseconds for a poll in progress.
        /// </summary>
        public void StopMonitor(int timeout)
        {
            Timer timer;
            lock (_sync)
            {
                timer = _timer;
                _timer = null;
            }
            if (timer == null)
                return;
            using (var done = new ManualResetEvent(false))
            {
                timer.Dispose(done);
                done.WaitOne(timeout);
            }
        }

        public void Close()
        {
            StopMonitor(0);
            ServiceStatusChanged = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
