/*
 * Lists USB device classes, each with an EnumDisplay label and an EnumStringValue string that can
 * differ from the member name.
 */
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.UsbDevicesConfig
{
    public enum DeviceClass
    {
        [EnumDisplay("Printers")]
        [EnumStringValue("printer")]
        printer,
        /// <summary>
        /// The string value smart-card keeps a hyphen that the member name smartcard lacks.
        /// </summary>
        [EnumDisplay("Smart Cards")]
        [EnumStringValue("smart-card")]
        smartcard,
        [EnumDisplay("Mass Storage")]
        [EnumStringValue("storage")]
        storage,
        [EnumDisplay("Security Devices")]
        [EnumStringValue("security")]
        security,
        [EnumDisplay("Imaging Devices")]
        [EnumStringValue("imaging")]
        imaging,
        /// <summary>
        /// The label reads Web Cam Video Devices, while the member and string value are both video.
        /// </summary>
        [EnumDisplay("Web Cam Video Devices")]
        [EnumStringValue("video")]
        video,
        [EnumDisplay("PDA Devices")]
        [EnumStringValue("pda")]
        pda,
        [EnumDisplay("Human Interface Devices (HID)")]
        [EnumStringValue("hid")]
        hid
    }
}
