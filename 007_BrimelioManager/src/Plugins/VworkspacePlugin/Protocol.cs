namespace Brimelio.Manager.Plugins.VworkspacePlugin
{
    /// <summary>
    /// Protocol the client uses to load the farm's configuration file from the server; kept as
    /// its number in LoadFromServerProtocol.
    /// </summary>
    public enum Protocol
    {
        HTTP = 0,
        HTTPS = 1
    }
}
