using System;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// Explicit numbers are what gets serialized, so never renumber existing kinds.
    /// </summary>
    [Serializable]
    public enum AgentType
    {
        Unknown = 0,
        XTC = 1,
        CMLX = 2,
        CMCE = 3,
        OBDEREN = 4,
        OBDEREN10 = 5,
        WTC = 6,
        WS_XTC = 7,
        WS_OBDEREN = 8,
        WS_OBDEREN10 = 9,
        WS_WTC = 10,
        PHAROS = 11,
        TZSA = 12,
        BCT,
        Console,
        GaldaVio,
        HTTP,
        LTClient,
        LTrax,
        Linux,
        LinuxCM,
        LinuxTC,
        LinuxThinClient,
        MON,
        MgrThinClientService,
        Mini,
        Omnissa,
        RDA,
        SSH,
        SSHObderen,
        SecureAgent,
        TC,
        TCP_Transport,
        TZOLER,
        TZSAA,
        TZSEC,
        ThinWorkbench,
        TypeWindowsMsRpc,
        TypeWindowsV3MsRpc,
        TypeXtc,
        WTCAGENT,
        WinCE,
        WinCM,
        WinCeThinClient,
        WindowsTC,
        WsAgent,
        Wtc9,
        XTA,
        Xta,
        XtcLegacy
    }
}
