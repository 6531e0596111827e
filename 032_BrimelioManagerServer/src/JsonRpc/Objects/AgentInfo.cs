namespace Brimelio.Manager.Server.JsonRpc.Objects
{
    /// <summary>
    /// System information a thin client's agent sends with "connected" and getinfo replies.
    /// </summary>
    public class SysInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }
        public string OS { get; set; }
        public string MAC { get; set; }
        public string NetIp { get; set; }
        public string InetAddr { get; set; }
        public string AgentVersion { get; set; }
        public string WsAgentVersion { get; set; }
        public string FirmwareVersion { get; set; }
        public string FwHostPath { get; set; }
        /// <summary>
        /// RAM size in MB.
        /// </summary>
        public double RAMCap { get; set; }
        /// <summary>
        /// Free RAM in bytes.
        /// </summary>
        public double RAMFree { get; set; }
        public string HDCapacity { get; set; }
        public string HDFree { get; set; }
    }

    /// <summary>
    /// Access data of a "connected" call: the registration code the client was given.
    /// </summary>
    public class AccessInfo
    {
        public string RegistrationCode { get; set; }
    }

    /// <summary>
    /// The ports on the client's side of the WebSocket relay for each kind of session.
    /// </summary>
    public class WsInfo
    {
        public int HttpWsPort { get; set; }
        public int MsRpcWsPort { get; set; }
        public int VncWsPort { get; set; }
        public int RdpWsPort { get; set; }
    }
}
