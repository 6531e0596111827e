/*
 * String constants naming the selected GUI, model, id and version, plus XML configuration values
 * and flags. Each value equals its identifier, including the mixed Tc and TC prefixes, so the
 * exact casing matters to any case-sensitive lookup on these keys. Because they are const, the
 * values are compiled into every caller.
 */
namespace Brimelio.Manager.Console.Web
{

    public static class TcConfigVarNames
    {
        public const string TcConfigSelectedGuiName = "TcConfigSelectedGuiName";
        public const string TcConfigSelectedModel = "TcConfigSelectedModel";
        public const string TcConfigSelectedTcId = "TcConfigSelectedTcId";
        public const string TcConfigSelectedVersion = "TcConfigSelectedVersion";
        public const string TcConfigXMLString = "TcConfigXMLString";
        public const string TcConfigSelectedXMLVersion = "TcConfigSelectedXMLVersion";
        public const string TCConfigXMLConfigList = "TCConfigXMLConfigList";
        public const string TCConfigXMLRegKey = "TCConfigXMLRegKey";
        public const string TCConfigXMLRegKeyId = "TCConfigXMLRegKeyId";
        public const string TCConfigSwatCode = "TCConfigSwatCode";
        public const string TCConfigIsPkos = "TCConfigIsPkos";
        public const string TCConfigIsNos = "TCConfigIsNos";
        public const string TCConfigIsConn = "TCConfigIsConn";
        public const string TCConfigIsTemplate = "TCConfigIsTemplate"; // use gui template.
    }
}
