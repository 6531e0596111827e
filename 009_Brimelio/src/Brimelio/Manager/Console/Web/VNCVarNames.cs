/*
 * String constants naming VNC session settings such as addresses, ports, agent type and a custom
 * host and port. Each value matches its identifier, and because they are const they are compiled
 * into every caller.
 */
namespace Brimelio.Manager.Console.Web
{

    public static class VNCVarNames
    {

        public const string VNCActiveSessions = "VNCActiveSessions";
        public const string VNCDestinationPort = "VNCDestinationPort";
        public const string VNCIP = "VNCIP";
        public const string VNCName = "VNCName";
        public const string VNCPort = "VNCPort";
        public const string VNCServerDestinationIP = "VNCServerDestinationIP";
        public const string VNCTcAgentType = "VNCTcAgentType";
        public const string VNCTcId = "VNCTcId";
        public const string UseCustomCc = "UseCustomCc";
        public const string CustomCcHost = "CustomCcHost";
        public const string CustomCcPort = "CustomCcPort";

    }

}
