/*
 * Contract for a server plugin: a name, per-host pull and push of configuration, bool-returning
 * hooks for a host's logon, logoff, startup and shutdown, and client registration.
 */
using System;
using System.Resources;

namespace Brimelio.Manager.XtcServer
{
    public interface IXtcSrvPlugin
    {
        String GetName();
        bool PullConfig(string host);
        bool PushConfig(string host);
        bool ProcessLogoff(string host);
        bool ProcessLogon(string host);
        bool ProcessShutdown(string host);
        bool ProcessStartup(string host);
        void RegisterClient(string host);
    }
}
