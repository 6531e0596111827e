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
        // Other names of the Windows agent (XtcAgentManager registers and serves it).
        XTA = XTC,
        Xta = XTC,
        TypeXtc = XTC,
        TypeWindowsMsRpc = XTC,
        TypeWindowsV3MsRpc = XTC,
        Windows = XTC,
        Windows10 = XTC,
        XtcLegacy = XTC,
        SmodTC = XTC,
        // Other names of the other Windows agent kind (the console pairs it with XTC).
        SmodTCIBR = WS_XTC,
        // Other names of the CM Linux agent (CMAgentManager registers it).
        Linux = CMLX,
        LinuxCM = CMLX,
        // Other names of the CM WinCE agent (CMAgentManager registers it).
        WinCE = CMCE,
        WinCM = CMCE,
        // Other names of the Linux agent ObderenAgentManager serves.
        LTClient = OBDEREN,
        LTrax = OBDEREN,
        LinuxTC = OBDEREN,
        LinuxThinClient = OBDEREN,
        TZOLER = OBDEREN,
        MON = OBDEREN,
        TC = OBDEREN,
        Console = OBDEREN,
        SSHObderen = OBDEREN,
        // Other names of the WinCE agent WtcAgentManager registers and serves.
        WindowsTC = WTC,
        WinCeThinClient = WTC,
        WTCAGENT = WTC,
        SSH = WTC,
        Wtc9 = WTC,
        // Other names of the secure agent GaldaVioAgentManager registers and serves.
        GaldaVio = TZSA,
        WsAgent = TZSA,
        TZSAA = TZSA,
        TZSEC = TZSA,
        SecureAgent = TZSA,
        // No original kind means these.
        BCT = 13,
        HTTP,
        MgrThinClientService,
        Mini,
        Omnissa,
        RDA,
        TCP_Transport,
        ThinWorkbench,
        WinCE50,
        WinCE60,
        Xp,
        AgentX86,
        BTLessAgent,
        Select
    }
}
