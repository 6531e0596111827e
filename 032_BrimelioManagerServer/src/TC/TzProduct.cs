/*
 * Turns a text report of "key:value" lines into a TzProduct holding device identity, network,
 * software version, CPU, disk, template and update settings. Parse runs one static regex per key
 * over the whole text, trims the captured value and stores it, converting disk capacity to an
 * integer and a few flags to booleans. Keys that are missing or unparsable leave the property at
 * its default (empty string, 0 or false), so a partial report still yields an object.
 */
using System;
using System.Text.RegularExpressions;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
	public class TzProduct
	{
		/// <summary>
		/// Every string property starts as string.Empty, and Parse only overwrites those whose key
		/// it finds, so Parse never leaves a string property null.
		/// </summary>
		public string Id { get; set; } = string.Empty;
		public string Name { get; set; } = string.Empty;
		public string Model { get; set; } = string.Empty;
		public string FirmwareVersion { get; set; } = string.Empty;
		public string MAC { get; set; } = string.Empty;
		public string NetIp { get; set; } = string.Empty;
		public string InetAddr { get; set; } = string.Empty;
		public string AgentVersion { get; set; } = string.Empty;
		public string KernelVersion { get; set; } = string.Empty;
		public string Architecture { get; set; } = string.Empty;
		public string CPUModel { get; set; } = string.Empty;
		public string CPUVendor { get; set; } = string.Empty;
		public string CPUSpeed { get; set; } = string.Empty;
		public string HDDev { get; set; } = string.Empty;
		public string HDModel { get; set; } = string.Empty;
		public int HDCapacity { get; set; }
		public string TemplateName { get; set; } = string.Empty;
		public string TemplateDate { get; set; } = string.Empty;
		public bool UpgradeServer { get; set; }
		public bool FwHostEnabled { get; set; }
		public string FwHostPath { get; set; } = string.Empty;
		public bool SupportsDeferral { get; set; }
		public string IdleTime { get; set; } = string.Empty;
		public string HtmlGuiVersion { get; set; } = string.Empty;
		public string XmlConfigVersion { get; set; } = string.Empty;


		/// <summary>
		/// Each pattern is Multiline, so ^ matches at the start of any line. It skips the key and
		/// colon in a non-capturing group and captures the rest of the line in the group named
		/// value. A trailing carriage return is captured too, and the Trim in Parse strips it.
		/// </summary>
		static readonly Regex rxId = new Regex(@"(?:^thinclient-id:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxName = new Regex(@"(?:^thinclient-name:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxModel = new Regex(@"(?:^thinclient-model:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxFwVer = new Regex(@"(?:^thinclient-version:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxMac = new Regex(@"(?:^net-mac:)(?'value'[^\n]+)", RegexOptions.Multiline);
		public static readonly Regex rxNetIp = new Regex(@"(?:^net-ip:)(?'value'[0-9\.]+)", RegexOptions.Multiline);
		public static readonly Regex rxInetAddr = new Regex(@"(?:^inet-addr:)(?'value'[0-9\.]+)", RegexOptions.Multiline);
		public static readonly Regex rxNetMask = new Regex(@"(?:^net-mask:)(?'value'[0-9\.]+)", RegexOptions.Multiline); // not an instance member
		static readonly Regex rxAgentVer = new Regex(@"(?:^agent-version:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxKernelVer = new Regex(@"(?:^kernel-version:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxArch = new Regex(@"(?:^kernel-arch:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxCpuModel = new Regex(@"(?:^cpu-model:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxCpuVendor = new Regex(@"(?:^cpu-vendor:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxCpuSpeed = new Regex(@"(?:^cpu-speed:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxHdDev = new Regex(@"(?:^hd-device:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxHdModel = new Regex(@"(?:^hd-model:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxHdCap = new Regex(@"(?:^hd-capacity:)(?'value'[^\n]+)", RegexOptions.Multiline);

		static readonly Regex rxRemoteIp = new Regex(@"(?:^remote-ip:)(?'value'[^\n]+)", RegexOptions.Multiline); // not instance member
		static readonly Regex rxRemotePort = new Regex(@"(?:^remote-port:)(?'value'[^\n]+)", RegexOptions.Multiline); // not instance member
		/// <summary>
		/// Only template-name allows an empty value (*), so "template-name:" followed by a newline
		/// matches and sets TemplateName to empty. For the other keys such a line fails and the
		/// search moves on to any later line with the same key.
		/// </summary>
		static readonly Regex rxTemplateName = new Regex(@"(?:^template-name:)(?'value'[^\n]*)", RegexOptions.Multiline);
		static readonly Regex rxTemplateDate = new Regex(@"(?:^template-date:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxUpgradeServer = new Regex(@"(?:^upgrade-server:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxFwHostPath = new Regex(@"(?:^fwhost-path:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxFwHostEnabled = new Regex(@"(?:^fwhost-enabled:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxSupportsDeferral = new Regex(@"(?:^supports-deferral:)(?'value'[^\n]+)", RegexOptions.Multiline);
		public static readonly Regex rxIdleTime = new Regex(@"(?:^idle-time:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxHtmlGuiVersion = new Regex(@"(?:^htmlgui-version:)(?'value'[^\n]+)", RegexOptions.Multiline);
		static readonly Regex rxXmlConfigVersion = new Regex(@"(?:^xml-version:)(?'value'[^\n]+)", RegexOptions.Multiline);


		public static TzProduct Parse(string info)
		{
			var prod = new TzProduct();
			Match m = null;
			// The product is created before this check, but empty input returns null rather than
			// an empty TzProduct, so callers must test for null.
			if (info.IsEmpty()) return null;

			// Each key takes the first line where its pattern matches, and later duplicates are
			// ignored.
			if ((m = rxId.Match(info)).Success) prod.Id = m.Groups["value"].Value.Trim();
			if ((m = rxName.Match(info)).Success) prod.Name = m.Groups["value"].Value.Trim();
			if ((m = rxModel.Match(info)).Success) prod.Model = m.Groups["value"].Value.Trim();
			if ((m = rxFwVer.Match(info)).Success) prod.FirmwareVersion = m.Groups["value"].Value.Trim();
			// The MAC is trimmed and then normalized by NetUtils.CleanUpMAC before being stored.
			if ((m = rxMac.Match(info)).Success) prod.MAC = NetUtils.CleanUpMAC(m.Groups["value"].Value.Trim());
			if ((m = rxNetIp.Match(info)).Success) prod.NetIp = m.Groups["value"].Value.Trim();
			if ((m = rxInetAddr.Match(info)).Success) prod.InetAddr = m.Groups["value"].Value.Trim();
			if ((m = rxAgentVer.Match(info)).Success) prod.AgentVersion = m.Groups["value"].Value.Trim();
			if ((m = rxKernelVer.Match(info)).Success) prod.KernelVersion = m.Groups["value"].Value.Trim();
			if ((m = rxArch.Match(info)).Success) prod.Architecture = m.Groups["value"].Value.Trim();
			if ((m = rxCpuModel.Match(info)).Success) prod.CPUModel = m.Groups["value"].Value.Trim();
			if ((m = rxCpuVendor.Match(info)).Success) prod.CPUVendor = m.Groups["value"].Value.Trim();
			if ((m = rxCpuSpeed.Match(info)).Success) prod.CPUSpeed = m.Groups["value"].Value.Trim();
			if ((m = rxHdDev.Match(info)).Success) prod.HDDev = m.Groups["value"].Value.Trim();
			if ((m = rxHdModel.Match(info)).Success) prod.HDModel = m.Groups["value"].Value.Trim();
			// A capacity that is not a valid Int32 leaves HDCapacity at 0.
			if ((m = rxHdCap.Match(info)).Success)
			{
				int cap = 0;
				// Integer division halves the reported number and drops the remainder, so
				// "hd-capacity: 1001" trims to 1001 and stores 500.
				if (Int32.TryParse(m.Groups["value"].Value.Trim(), out cap)) prod.HDCapacity = cap / 2;
			}
			if ((m = rxTemplateName.Match(info)).Success) prod.TemplateName = m.Groups["value"].Value.Trim();
			if ((m = rxTemplateDate.Match(info)).Success) prod.TemplateDate = m.Groups["value"].Value.Trim();
			// Flags take IsTrue of the trimmed text, and a missing key leaves the flag false.
			if ((m = rxUpgradeServer.Match(info)).Success) prod.UpgradeServer = m.Groups["value"].Value.Trim().IsTrue();
			if ((m = rxFwHostEnabled.Match(info)).Success) prod.FwHostEnabled = m.Groups["value"].Value.Trim().IsTrue();
			if ((m = rxFwHostPath.Match(info)).Success) prod.FwHostPath = m.Groups["value"].Value.Trim();
			if ((m = rxSupportsDeferral.Match(info)).Success) prod.SupportsDeferral = m.Groups["value"].Value.Trim().IsTrue();
			if ((m = rxIdleTime.Match(info)).Success) prod.IdleTime = m.Groups["value"].Value.Trim();
			if ((m = rxHtmlGuiVersion.Match(info)).Success) prod.HtmlGuiVersion = m.Groups["value"].Value.Trim();
			if ((m = rxXmlConfigVersion.Match(info)).Success) prod.XmlConfigVersion = m.Groups["value"].Value.Trim();

			return prod;
		}
	}
}
