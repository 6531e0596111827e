// Placeholder for the plug-in's resources, which the new copy does not ship: blank icons of the
// sizes the names tell; each string is the registry key, value or file name its callers use.
namespace Brimelio.Manager.Plugins.SolrizaPlugin.Properties
{
    using System.Drawing;
    using System.IO;

    internal static class Resources
    {
        internal static string AdmSet1SubKey { get { return "SOFTWARE\\SolriZa\\Admin\\Set1"; } }
        internal static string Advanced { get { return "Advanced"; } }
        internal static string AuthenticationEnabled { get { return "AuthenticationEnabled"; } }
        internal static string BaseHostName { get { return "BaseHostName"; } }
        internal static Icon bosemul16 { get { return BlankIcon(16); } }
        internal static Icon bosemul32 { get { return BlankIcon(32); } }
        internal static Icon bosemul32_alt { get { return BlankIcon(32); } }
        internal static string Cfg { get { return "Cfg"; } }
        internal static string CfgKey { get { return "SOFTWARE\\SolriZa\\Set1\\Cfg"; } }
        internal static string ClientRegistrationKey { get { return "Software\\Brimelio\\AMS\\2.0\\ClientPlugins"; } }
        internal static string DefaultHostName { get { return "DefaultHostName"; } }
        internal static string DefaultPassword { get { return "DefaultPassword"; } }
        internal static string DefaultUserID { get { return "DefaultUserID"; } }
        internal static string DoSSO { get { return "DoSSO"; } }
        internal static string DTF { get { return "DTF"; } }
        internal static string DTFDownload { get { return "DTFDownload"; } }
        internal static string DTFProfile { get { return "DTFProfile"; } }
        internal static string DTFUpload { get { return "DTFUpload"; } }
        internal static string EmulCfg { get { return "EmulCfg"; } }
        internal static string EmulCfgDiag { get { return "EmulCfgDiag"; } }
        internal static string EmulCfgDisplayProp { get { return "EmulCfgDisplayProp"; } }
        internal static string EmulCfgKeyboard { get { return "EmulCfgKeyboard"; } }
        internal static string EmulCfgMorphExpress { get { return "EmulCfgMorphExpress"; } }
        internal static string EmulCfgMouse { get { return "EmulCfgMouse"; } }
        internal static string EmulCfgOptions { get { return "EmulCfgOptions"; } }
        internal static string EmulCfgSession { get { return "EmulCfgSession"; } }
        internal static string EmulCfgSessionPref { get { return "EmulCfgSessionPref"; } }
        internal static string EmulCfgSSO { get { return "EmulCfgSSO"; } }
        internal static string EmulExe { get { return "bosemul.exe"; } }
        internal static string EnableCaseSensitivity { get { return "EnableCaseSensitivity"; } }
        internal static string ExePath { get { return "ExePath"; } }
        internal static string FTPClient { get { return "FTPClient"; } }
        internal static string FTPPort { get { return "FTPPort"; } }
        internal static string FTPProxy { get { return "FTPProxy"; } }
        internal static string FTPProxyEnabled { get { return "FTPProxyEnabled"; } }
        internal static string HostDNSName { get { return "HostDNSName"; } }
        internal static string HostExplFolders { get { return "HostExplFolders"; } }
        internal static string HostExplorer { get { return "HostExplorer"; } }
        internal static string HostExplPrinters { get { return "HostExplPrinters"; } }
        internal static string HostIPAddress { get { return "HostIPAddress"; } }
        internal static string Hosts { get { return "Hosts"; } }
        internal static string IFSCfg { get { return "IFSCfg"; } }
        internal static string KbCustMainDlg { get { return "KbCustMainDlg"; } }
        internal static string KbCustMainDlgDelete { get { return "KbCustMainDlgDelete"; } }
        internal static string KbCustMainDlgEdit { get { return "KbCustMainDlgEdit"; } }
        internal static string KbCustMainDlgExport { get { return "KbCustMainDlgExport"; } }
        internal static string KbCustMainDlgImport { get { return "KbCustMainDlgImport"; } }
        internal static string KbCustMainDlgOK { get { return "KbCustMainDlgOK"; } }
        internal static string KbCustMapEditor { get { return "KbCustMapEditor"; } }
        internal static string KbCustMapEditorOK { get { return "KbCustMapEditorOK"; } }
        internal static string KbCustMapEditorSaveAs { get { return "KbCustMapEditorSaveAs"; } }
        internal static string KbCustomize { get { return "KbCustomize"; } }
        internal static string KeepAliveMode { get { return "KeepAliveMode"; } }
        internal static string KeepAlivePeriod { get { return "KeepAlivePeriod"; } }
        internal static string LDP { get { return "LDP"; } }
        internal static string LDPCfg { get { return "LDPCfg"; } }
        internal static string LPDPort { get { return "LPDPort"; } }
        internal static string MacroOrganizer { get { return "MacroOrganizer"; } }
        internal static string MacroOrgMain { get { return "MacroOrgMain"; } }
        internal static string MacroOrgMainAdd { get { return "MacroOrgMainAdd"; } }
        internal static string MacroOrgMainEdit { get { return "MacroOrgMainEdit"; } }
        internal static string MacroOrgMainExport { get { return "MacroOrgMainExport"; } }
        internal static string MacroOrgMainImport { get { return "MacroOrgMainImport"; } }
        internal static string MacroOrgMainRemove { get { return "MacroOrgMainRemove"; } }
        internal static string MacroOrgMainRename { get { return "MacroOrgMainRename"; } }
        internal static string MDI { get { return "MDI"; } }
        internal static string MDIDlgMacro { get { return "MDIDlgMacro"; } }
        internal static string MDIDlgMacroOK { get { return "MDIDlgMacroOK"; } }
        internal static string MDIDlgMacroPlay { get { return "MDIDlgMacroPlay"; } }
        internal static string MDIDlgMacroRemove { get { return "MDIDlgMacroRemove"; } }
        internal static string MDIDlgToolBars { get { return "MDIDlgToolBars"; } }
        internal static string MDIDlgToolBarsCustom { get { return "MDIDlgToolBarsCustom"; } }
        internal static string MDIDlgToolBarsMSIEStyle { get { return "MDIDlgToolBarsMSIEStyle"; } }
        internal static string MDIDlgToolBarsOK { get { return "MDIDlgToolBarsOK"; } }
        internal static string MDIDlgToolBarsReset { get { return "MDIDlgToolBarsReset"; } }
        internal static string MDIDlgToolBarsShowTips { get { return "MDIDlgToolBarsShowTips"; } }
        internal static string MDIMenuDSP { get { return "MDIMenuDSP"; } }
        internal static string MDIMenuPRT { get { return "MDIMenuPRT"; } }
        internal static string MDIPropDSPSession { get { return "MDIPropDSPSession"; } }
        internal static string MDIPropMacrosHidFields { get { return "MDIPropMacrosHidFields"; } }
        internal static string MDIPropMorphExpress { get { return "MDIPropMorphExpress"; } }
        internal static string MDIPropPRTSession { get { return "MDIPropPRTSession"; } }
        internal static string MDIPropRecordMacro { get { return "MDIPropRecordMacro"; } }
        internal static string MDIPropRunAdmin { get { return "MDIPropRunAdmin"; } }
        internal static string MDIPropRunCfg { get { return "MDIPropRunCfg"; } }
        internal static string MDIPropRunFileTrans { get { return "MDIPropRunFileTrans"; } }
        internal static string MDIPropShowToolbars { get { return "MDIPropShowToolbars"; } }
        internal static string MDIPropToolbarRClick { get { return "MDIPropToolbarRClick"; } }
        internal static string Password { get { return "Password"; } }
        internal static string PermanentSessionName { get { return "PermanentSessionName"; } }
        internal static string PoliciesKey { get { return "SOFTWARE\\SolriZa\\Policies"; } }
        internal static string Port { get { return "Port"; } }
        internal static string PrintingCfgAdv { get { return "PrintingCfgAdv"; } }
        internal static string ServerAddress { get { return "ServerAddress"; } }
        internal static string SessDynamicIndex { get { return "SessDynamicIndex"; } }
        internal static string SessIndexType { get { return "SessIndexType"; } }
        internal static string SessionName { get { return "SessionName"; } }
        internal static string SessionNameRule { get { return "SessionNameRule"; } }
        internal static string SessionsKey { get { return "SOFTWARE\\SolriZa\\Set1\\Sessions"; } }
        internal static string SessNameFactory { get { return "SessNameFactory"; } }
        internal static string SessNameFactoryFormat { get { return "SessNameFactoryFormat"; } }
        internal static string Set1Key { get { return "SOFTWARE\\SolriZa\\Set1"; } }
        internal static string SOCKS4 { get { return "SOCKS4"; } }
        internal static string SOCKS5 { get { return "SOCKS5"; } }
        internal static string SOCKSType { get { return "SOCKSType"; } }
        internal static string SolrizaAdmin { get { return "SolrizaAdmin"; } }
        internal static string SolrizaConfigFile { get { return "solriza.cfg"; } }
        internal static string SolrizaKey { get { return "SOFTWARE\\SolriZa"; } }
        internal static string SolrizaSettingsJS { get { return ""; } }
        internal static string SolrizaTcpipMainKey { get { return "SOFTWARE\\SolriZa\\Set1\\TCPIP"; } }
        internal static string SolrizaTcpipUserKey { get { return "SOFTWARE\\SolriZa\\User\\TCPIP"; } }
        internal static string SolrizaTemplate { get { return "SolrizaTemplate"; } }
        internal static string SolrizaUserPolicyFile { get { return "userpolicy.reg"; } }
        internal static string SvrMapPort { get { return "SvrMapPort"; } }
        internal static string SystemName { get { return "SystemName"; } }
        internal static string TCPIP { get { return "TCPIP"; } }
        internal static string TCPIPCfg { get { return "TCPIPCfg"; } }
        internal static string TCPIPKey { get { return "SOFTWARE\\SolriZa\\Set1\\TCPIP"; } }
        internal static string TelnetPort { get { return "TelnetPort"; } }
        internal static string TelnetProxy { get { return "TelnetProxy"; } }
        internal static string TelnetProxyEnabled { get { return "TelnetProxyEnabled"; } }
        internal static string TelnetSslPort { get { return "TelnetSslPort"; } }
        internal static string TemplateName { get { return "SolrizaTemplate.xml"; } }
        internal static string UseIPAddress { get { return "UseIPAddress"; } }
        internal static string UserID { get { return "UserID"; } }
        internal static string UserName { get { return "UserName"; } }
        internal static string UseSSL { get { return "UseSSL"; } }
        internal static string UseWindCred { get { return "UseWindCred"; } }

        /// <summary>
        /// A transparent square icon: one 32-bit image with its header, pixels and mask.
        /// </summary>
        private static Icon BlankIcon(int size)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            int image = 40 + size * size * 4 + size * size / 8;
            w.Write((short)0); w.Write((short)1); w.Write((short)1);
            w.Write((byte)size); w.Write((byte)size); w.Write((short)0); w.Write((short)1); w.Write((short)32); w.Write(image); w.Write(22);
            w.Write(40); w.Write(size); w.Write(size * 2); w.Write((short)1); w.Write((short)32);
            w.Write(new byte[24 + image - 40]);
            ms.Position = 0;
            return new Icon(ms);
        }
    }
}
