namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Code at the start of each line of a client's upgrade report.
    /// </summary>
    public enum UpgradeRptCode
    {
        Debug = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
        Success = 4
    }
}
