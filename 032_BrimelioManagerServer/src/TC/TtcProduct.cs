/*
 * Turns a key:value text report from a thin client into a TtcProduct object. Parse runs one static
 * pattern per key over the whole report and copies each trimmed value into the matching property.
 * Some values are converted on the way: the MAC is passed through CleanUpMAC, the disk capacity is
 * parsed and halved, and flag keys become booleans through IsTrue. Keys are independent of each
 * other and can appear in any order. A key that is absent leaves its property at its default
 * value.
 */
namespace Brimelio.Manager.Server.TC
{
    using Brimelio.Manager;
    using Brimelio.Manager.Settings;
    using Brimelio.Manager.Toolkit;
    using System;
    using System.Text.RegularExpressions;

    public class TtcProduct
    {
        public static TtcProduct Parse(string info)
        {
            TtcProduct product = new TtcProduct();
            // The instance created above is dropped here, so an empty report yields null rather
            // than an object with every property unset.
            if (info.IsEmpty())
            {
                return null;
            }
            // Regex.Match returns only the first hit, so if a key appears twice the first line
            // wins. Lines with unknown keys are ignored. A property whose key is missing stays
            // null, false or 0.
            Match match = null;
            if ((match = rxId.Match(info)).Success)
            {
                // The value is the rest of the line after the colon. Trim removes spaces that
                // follow the colon and the trailing carriage return left by CRLF line endings.
                product.Id = match.Groups["value"].Value.Trim();
            }
            if ((match = rxName.Match(info)).Success)
            {
                product.Name = match.Groups["value"].Value.Trim();
            }
            if ((match = rxModel.Match(info)).Success)
            {
                product.Model = match.Groups["value"].Value.Trim();
            }
            if ((match = rxFwVer.Match(info)).Success)
            {
                product.FirmwareVersion = match.Groups["value"].Value.Trim();
            }
            if ((match = rxMac.Match(info)).Success)
            {
                // After trimming, the MAC is also normalised by CleanUpMAC.
                product.MAC = match.Groups["value"].Value.Trim().CleanUpMAC();
            }
            if ((match = rxNetIp.Match(info)).Success)
            {
                product.NetIp = match.Groups["value"].Value.Trim();
            }
            if ((match = rxInetAddr.Match(info)).Success)
            {
                product.InetAddr = match.Groups["value"].Value.Trim();
            }
            if ((match = rxAgentVer.Match(info)).Success)
            {
                product.AgentVersion = match.Groups["value"].Value.Trim();
            }
            if ((match = rxKernelVer.Match(info)).Success)
            {
                product.KernelVersion = match.Groups["value"].Value.Trim();
            }
            if ((match = rxArch.Match(info)).Success)
            {
                product.Architecture = match.Groups["value"].Value.Trim();
            }
            if ((match = rxCpuModel.Match(info)).Success)
            {
                product.CPUModel = match.Groups["value"].Value.Trim();
            }
            if ((match = rxCpuVendor.Match(info)).Success)
            {
                product.CPUVendor = match.Groups["value"].Value.Trim();
            }
            if ((match = rxCpuSpeed.Match(info)).Success)
            {
                product.CPUSpeed = match.Groups["value"].Value.Trim();
            }
            if ((match = rxHdDev.Match(info)).Success)
            {
                product.HDDev = match.Groups["value"].Value.Trim();
            }
            if ((match = rxHdModel.Match(info)).Success)
            {
                product.HDModel = match.Groups["value"].Value.Trim();
            }
            if ((match = rxHdCap.Match(info)).Success)
            {
                int result = 0;
                // Integer division halves the number, so "hd-capacity: 1000001" gives 500000. A
                // value that is not numeric, or that overflows an int, leaves HDCapacity at 0.
                if (int.TryParse(match.Groups["value"].Value.Trim(), out result))
                {
                    product.HDCapacity = result / 2;
                }
            }
            if ((match = rxTemplateName.Match(info)).Success)
            {
                // Unlike the other keys, template-name allows an empty value. A bare
                // "template-name:" line therefore sets TemplateName to an empty string instead of
                // leaving it null.
                product.TemplateName = match.Groups["value"].Value.Trim();
            }
            if ((match = rxTemplateDate.Match(info)).Success)
            {
                product.TemplateDate = match.Groups["value"].Value.Trim();
            }
            if ((match = rxUpgradeServer.Match(info)).Success)
            {
                // Flag keys go through IsTrue. A missing line leaves the flag false, and the same
                // conversion is used below for fwhost-enabled and supports-deferral.
                product.UpgradeServer = match.Groups["value"].Value.Trim().IsTrue();
            }
            if ((match = rxFwHostEnabled.Match(info)).Success)
            {
                product.FwHostEnabled = match.Groups["value"].Value.Trim().IsTrue();
            }
            if ((match = rxFwHostPath.Match(info)).Success)
            {
                product.FwHostPath = match.Groups["value"].Value.Trim();
            }
            if ((match = rxSupportsDeferral.Match(info)).Success)
            {
                product.SupportsDeferral = match.Groups["value"].Value.Trim().IsTrue();
            }
            if ((match = rxIdleTime.Match(info)).Success)
            {
                product.IdleTime = match.Groups["value"].Value.Trim();
            }
            if ((match = rxHtmlGuiVersion.Match(info)).Success)
            {
                product.HtmlGuiVersion = match.Groups["value"].Value.Trim();
            }
            if ((match = rxXmlConfigVersion.Match(info)).Success)
            {
                product.XmlConfigVersion = match.Groups["value"].Value.Trim();
            }
            return product;
        }

        /// <summary>
        /// Every pattern uses Multiline, so ^ matches at each line start and a key must begin its
        /// line with no leading spaces. Matching is case-sensitive because no IgnoreCase option is
        /// given. The value group requires at least one character after the colon.
        /// </summary>
        private static readonly Regex rxId = new Regex("(?:^thinclient-id:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxName = new Regex("(?:^thinclient-name:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxModel = new Regex("(?:^thinclient-model:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxFwVer = new Regex("(?:^thinclient-version:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxMac = new Regex("(?:^net-mac:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        public static readonly Regex rxNetIp = new Regex("(?:^net-ip:)(?'value'[0-9\\.]+)", RegexOptions.Multiline);
        public static readonly Regex rxInetAddr = new Regex("(?:^inet-addr:)(?'value'[0-9\\.]+)", RegexOptions.Multiline);
        public static readonly Regex rxNetMask = new Regex("(?:^net-mask:)(?'value'[0-9\\.]+)", RegexOptions.Multiline);
        private static readonly Regex rxAgentVer = new Regex("(?:^agent-version:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxKernelVer = new Regex("(?:^kernel-version:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxArch = new Regex("(?:^kernel-arch:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxCpuModel = new Regex("(?:^cpu-model:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxCpuVendor = new Regex("(?:^cpu-vendor:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxCpuSpeed = new Regex("(?:^cpu-speed:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxHdDev = new Regex("(?:^hd-device:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxHdModel = new Regex("(?:^hd-model:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxHdCap = new Regex("(?:^hd-capacity:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxRemoteIp = new Regex("(?:^remote-ip:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxRemotePort = new Regex("(?:^remote-port:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxTemplateName = new Regex("(?:^template-name:)(?'value'[^\\n]*)", RegexOptions.Multiline);
        private static readonly Regex rxTemplateDate = new Regex("(?:^template-date:)(?'value'[^\\n]+)", RegexOptions.Multiline);

        private static readonly Regex rxUpgradeServer = new Regex("(?:^upgrade-server:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxFwHostPath = new Regex("(?:^fwhost-path:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxFwHostEnabled = new Regex("(?:^fwhost-enabled:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxSupportsDeferral = new Regex("(?:^supports-deferral:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        public static readonly Regex rxIdleTime = new Regex("(?:^idle-time:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxHtmlGuiVersion = new Regex("(?:^htmlgui-version:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        private static readonly Regex rxXmlConfigVersion = new Regex("(?:^xml-version:)(?'value'[^\\n]+)", RegexOptions.Multiline);
        /// <summary>
        /// Plain auto-properties; Parse fills them without any validation beyond the conversions
        /// noted above.
        /// </summary>
        public string Id {get;set;}
        public string Name {get;set;}
        public string Model {get;set;}

        public string FirmwareVersion {get;set;}
        public string MAC {get;set;}
        public string NetIp {get;set;}
        public string InetAddr {get;set;}
        public string AgentVersion {get;set;}
        public string KernelVersion {get;set;}
        public string Architecture {get;set;}
        public string CPUModel {get;set;}
        public string CPUVendor {get;set;}
        public string CPUSpeed {get;set;}
        public string HDDev {get;set;}
        public string HDModel {get;set;}
        /// <summary>
        /// Half of the reported hd-capacity number; 0 when the key is absent or its value does not
        /// parse.
        /// </summary>
        public int HDCapacity {get;set;}
        public string TemplateName {get;set;}
        public string TemplateDate {get;set;}

        /// <summary>
        /// These flags are false unless their key is present and IsTrue accepts the value.
        /// </summary>
        public bool UpgradeServer {get;set;}
        public bool FwHostEnabled { get;set; }
        public string FwHostPath {get;set;}
        public bool SupportsDeferral {get;set;}
        /// <summary>
        /// Idle time and the two version strings below are kept as the raw trimmed text, without
        /// being parsed.
        /// </summary>
        public string IdleTime {get;set;}
        public string HtmlGuiVersion {get;set;}
        public string XmlConfigVersion {get;set;}
    }
}
