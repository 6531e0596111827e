/*
 * Names eight USB device classes, each carrying a display label and a separate string value.
 */
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.UsbDevicesConfig
{
	public enum DeviceClass
	{
		/// <summary>
		/// Only printer has an explicit value, so inserting a member shifts the numbers of all
		/// later ones.
		/// </summary>
		[EnumDisplay("Printers"), EnumStringValue("printer")]
			printer = 0,
		/// <summary>
		/// The string value here is hyphenated, unlike the member name.
		/// </summary>
		[EnumDisplay("Smart Cards"), EnumStringValue("smart-card")]
			smartcard,
		[EnumDisplay("Mass Storage"), EnumStringValue("storage")]
			storage,
		[EnumDisplay("Security Devices"), EnumStringValue("security")]
			security,
		[EnumDisplay("Imaging Devices"), EnumStringValue("imaging")]
			imaging,
		[EnumDisplay("Web Cam Video Devices"), EnumStringValue("video")]
			video,
		[EnumDisplay("PDA Devices"), EnumStringValue("pda")]
			pda,
		[EnumDisplay("Human Interface Devices (HID)"), EnumStringValue("hid")]
			hid
	}
}
