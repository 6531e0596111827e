/*
 * Declares seven settings tables: display, keyboard, mouse, network, sound, USB devices and
 * Chrome. Each is a class tagged with XMLConfigAttr, which carries a lowercase key and a display
 * label. Each table holds only instance fields initialized with descriptor objects.
 * XMLCategoryAttribute sets the group, "Hardware" for six tables and "Application" for Chrome.
 * XMLValueAttribute fields describe top-level values by Name, and XMLValueTypeAttribute fields
 * describe nested values by ValueName. Display and Network alone add XMLDataAttributes flags, and
 * the two Json classes give a serializable shape for a value, its selected setting and its nested
 * name/value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;
using Newtonsoft.Json;

namespace XMLRegKeyWrapper {
    #region Classes
    // Look up table for each value, from a more computer savy type of language into more of user friendly layout 
        // Display
    [XMLConfigAttr("display", "Display")]
    public class XMLValues_Display
    {
        // Display
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("Hardware");
        /// <summary>
        /// HasNestedValues is set only here and in Network, the two tables that also declare
        /// XMLValueTypeAttribute fields. The initializer runs per instance, so each
        /// XMLValues_Display object gets its own flags object.
        /// </summary>
        public XMLDataAttributes DataAttributes = new XMLDataAttributes() { HasNestedValues = true };
        /// <summary>
        /// The Type strings used across these tables are "bool", "int", "string" and "array". A
        /// descriptor that leaves Type unset keeps whatever default its class assigns.
        /// </summary>
        public XMLValueAttribute ExtendedDisplays = new XMLValueAttribute() { Name = "extendeddisplays", Type = "bool", Description = "Multiple screen display type" };
        public XMLValueAttribute ColorQuality = new XMLValueAttribute() { Name = "colorquality", Type = "int", Description = "Display color quality" };
        public XMLValueAttribute DPMS = new XMLValueAttribute() { Name = "dpms", Type = "bool", Description = "Whether to use DPMS to turn off the monitor" };
        /// <summary>
        /// DRI sets only Name and Type, so it carries no Description, unlike its neighbours.
        /// </summary>
        public XMLValueAttribute DRI = new XMLValueAttribute() { Name = "dri", Type = "int" };
        public XMLValueAttribute StandBy = new XMLValueAttribute() { Name = "standby", Type = "int", Description = "Time until the display goes into stand by mode" };
        public XMLValueAttribute Suspend = new XMLValueAttribute() { Name = "suspend", Type = "int", Description = "Time until the display goes into suspend mode" };
        public XMLValueAttribute PowerOff = new XMLValueAttribute() { Name = "poweroff", Type = "int", Description = "Time until the display turn off" };
        public XMLValueAttribute DisableXrender = new XMLValueAttribute() { Name = "disablexrender", Type = "bool", Description = "Disable/Enable Xrender" };

        /// <summary>
        /// There are exactly four fixed display slots, display1 to display4, none with a Type. A
        /// fifth slot would need its own field here.
        /// </summary>
        public XMLValueAttribute Display1 = new XMLValueAttribute() { Name = "display1", Description = "Display 1 of X" };
        public XMLValueAttribute Display2 = new XMLValueAttribute() { Name = "display2", Description = "Display 2 of X" };
        public XMLValueAttribute Display3 = new XMLValueAttribute() { Name = "display3", Description = "Display 3 of X" };
        public XMLValueAttribute Display4 = new XMLValueAttribute() { Name = "display4", Description = "Display 4 of X" };

        // Display Type
        public XMLValueTypeAttribute VideoCard = new XMLValueTypeAttribute() { ValueName = "card", Type = "int", Description = "Display setting of which video card to use (0 by default)" };
        /// <summary>
        /// Nested entries are keyed by ValueName rather than Name. The same key, such as "id", can
        /// therefore sit beside a top-level key without sharing a property.
        /// </summary>
        public XMLValueTypeAttribute Id = new XMLValueTypeAttribute() { ValueName = "id", Type = "int", Description = "Display setting ID" };
        public XMLValueTypeAttribute Name = new XMLValueTypeAttribute() { ValueName = "name", Description = "Display setting Name" };
        public XMLValueTypeAttribute Type = new XMLValueTypeAttribute() { ValueName = "type", Description = "Display setting connection type" };
        public XMLValueTypeAttribute MainDisplay = new XMLValueTypeAttribute() { ValueName = "maindisplay", Type = "bool", Description = "Whether the selected display is the main display" };
        /// <summary>
        /// Resolution, Rotation and Position leave Type unset, as do Name and Type above.
        /// </summary>
        public XMLValueTypeAttribute Resolution = new XMLValueTypeAttribute() { ValueName = "resolution", Description = "Display setting resolution" };
        public XMLValueTypeAttribute EnableRefresh = new XMLValueTypeAttribute() { ValueName = "enablerefresh", Type = "bool", Description = "Display setting disable/enable refresh manual refresh" };
        /// <summary>
        /// RefreshRate is an int, and EnableRefresh just above is the bool that goes with it.
        /// </summary>
        public XMLValueTypeAttribute RefreshRate = new XMLValueTypeAttribute() { ValueName = "refreshrate", Type = "int", Description = "Display setting refresh rate" };
        public XMLValueTypeAttribute Rotation = new XMLValueTypeAttribute() { ValueName = "rotation", Description = "Display setting screen rotation" };
        public XMLValueTypeAttribute Position = new XMLValueTypeAttribute() { ValueName = "position", Description = "Display setting for the grid position" };
        public XMLValueTypeAttribute Scaling = new XMLValueTypeAttribute() { ValueName = "scaling", Description = "Display setting for the grid position", Type = "int" };
        /// <summary>
        /// This is the only descriptor in the file with MultipleValues = true. It also states Type
        /// = "string" explicitly, where most string-like fields omit Type.
        /// </summary>
        public XMLValueTypeAttribute AvailableResolutions = new XMLValueTypeAttribute() { ValueName = "availableresolutions", Description = "Available resolutions for the display", Type = "string", MultipleValues = true };
    }
        // Keyboard
    [XMLConfigAttr("keyboard", "Keyboard")]
    public class XMLValues_Keyboard
    {
        /// <summary>
        /// Keyboard has no XMLDataAttributes field and no nested descriptors, so all six of its
        /// values are flat XMLValueAttribute entries.
        /// </summary>
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("Hardware");
        public XMLValueAttribute Model = new XMLValueAttribute() { Name = "model", Description = "Keyboard model type" };
        public XMLValueAttribute Layout = new XMLValueAttribute() { Name = "layout", Description = "Keyboard language layout" };
        /// <summary>
        /// The key string is "repeatrate", so the spelling of the field identifier has no effect on
        /// the key.
        /// </summary>
        public XMLValueAttribute RepeateRate = new XMLValueAttribute() { Name = "repeatrate", Description = "Keyboard key repeate rate", Type = "int" };
        public XMLValueAttribute RepeateDelay = new XMLValueAttribute() { Name = "repeatdelay", Description = "Keyboard key repeate delay", Type = "int" };
        /// <summary>
        /// NumberLock and CapsLock are the table's two bool values; Model and Layout leave Type
        /// unset.
        /// </summary>
        public XMLValueAttribute NumberLock = new XMLValueAttribute() { Name = "numlock", Type = "bool", Description = "Keyboard number lock" };
        public XMLValueAttribute CapsLock = new XMLValueAttribute() { Name = "capslock", Type = "bool", Description = "Keyboard caps lock" };
    }
        // Mouse
    [XMLConfigAttr("mouse", "Mouse")]
    public class XMLValues_Mouse
    {
        /// <summary>
        /// Mouse, like Keyboard, is a flat table with no XMLDataAttributes and no
        /// XMLValueTypeAttribute fields.
        /// </summary>
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("Hardware");
        public XMLValueAttribute Type = new XMLValueAttribute() { Name = "type", Description = "Connection type for the mouse" };
        public XMLValueAttribute Speed = new XMLValueAttribute() { Name = "speed", Type = "int", Description = "Speed of the mouse" };
        public XMLValueAttribute Acceleration = new XMLValueAttribute() { Name = "acceleration", Type = "int", Description = "Acceleration of the mouse" };
        public XMLValueAttribute ThreeButtonEmulation = new XMLValueAttribute() { Name = "threebuttonemulation", Type = "bool", Description = "Three button mouse emulation" };
        public XMLValueAttribute LeftHandedEmulation = new XMLValueAttribute() { Name = "lefthandedemulation", Type = "bool", Description = "Left hand emulation" };

        /// <summary>
        /// The touchpad settings live in this same flat table and share the "tp_" key prefix,
        /// rather than forming a nested group.
        /// </summary>
        public XMLValueAttribute TouchPad_Enable = new XMLValueAttribute() { Name = "tp_enable", Type = "bool", Description = "Enable TouchPad" };
        public XMLValueAttribute TouchPad_Accelerate = new XMLValueAttribute() { Name = "tp_accel", Type = "int", Description = "TouchPad Acceleration" };
        /// <summary>
        /// Edge and two-finger scrolling are separate bool keys, so each can be set independently.
        /// </summary>
        public XMLValueAttribute TouchPad_EdgeScrolling = new XMLValueAttribute() { Name = "tp_edge_scrolling", Type = "bool", Description = "TouchPad Edge Scrolling" };
        public XMLValueAttribute TouchPad_TwoFinger_Scrolling = new XMLValueAttribute() { Name = "tp_twofinger_scrolling", Type = "bool", Description = "TouchPad Two Finger Scrolling" };
        public XMLValueAttribute TouchPad_PalmDetection = new XMLValueAttribute() { Name = "tp_palm_detection", Type = "bool", Description = "TouchPad Palm Detection" };
    }
        // Network
    [XMLConfigAttr("networkconfig", "Network")]
    public class XMLValues_Network
    {
        /// <summary>
        /// Network is a Hardware category table, like Display, Keyboard, Mouse, Sound and USB
        /// Devices.
        /// </summary>
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("Hardware");
        /// <summary>
        /// Network is the only table that sets CreateValuesIfDoesntExist and
        /// RemoveAllExistingValues, besides sharing HasNestedValues with Display. Because the flags
        /// object is built per instance, editing it changes only this table.
        /// </summary>
        public XMLDataAttributes DataAttributes = new XMLDataAttributes() { CreateValuesIfDoesntExist = true, HasNestedValues = true, RemoveAllExistingValues = true };
        /// <summary>
        /// The key "DNScache" appears twice in this class: here as a top-level XMLValueAttribute
        /// and again at DNScache below as a nested, bool-typed XMLValueTypeAttribute.
        /// </summary>
        public XMLValueAttribute DNSCache = new XMLValueAttribute() { Name = "DNScache" };
        /// <summary>
        /// Lan is one of the table's top-level values, alongside DNSCache, BypassResolved and
        /// Modem.
        /// </summary>
        public XMLValueAttribute Lan = new XMLValueAttribute() { Name = "lan", Description = "Default LAN connection" };

        // Network Modes
        public XMLValueTypeAttribute Name = new XMLValueTypeAttribute() { ValueName = "name", Description = "Name of the connection" };
        public XMLValueTypeAttribute SecurityMode = new XMLValueTypeAttribute() { ValueName = "security_mode", Description = "Security mode for the connection" };
        /// <summary>
        /// Each ValueName is the literal key, so editing its spelling, "security_encypt_protocol"
        /// included, changes the key itself and not just a label.
        /// </summary>
        public XMLValueTypeAttribute SecurityEncryptProtocol = new XMLValueTypeAttribute() { ValueName = "security_encypt_protocol", Description = "Security encrypt protocol for the connection" };
        /// <summary>
        /// Identity, both certificates, password and key carry EncryptionType with IsBlured = true.
        /// Together with the two SCEP OTP credential fields below, that makes seven IsBlured
        /// entries in this table.
        /// </summary>
        public XMLValueTypeAttribute SecurityIdentity = new XMLValueTypeAttribute() { ValueName = "security_identity", Description = "Security identity for the connection", EncryptionType = new XMLEncryptionType() { IsBlured = true } };
        public XMLValueTypeAttribute SecurityClientCertificate = new XMLValueTypeAttribute() { ValueName = "security_client_cert", Description = "Security client certificate for the connection", EncryptionType = new XMLEncryptionType() { IsBlured = true } };
        public XMLValueTypeAttribute SecurityCACertificate = new XMLValueTypeAttribute() { ValueName = "security_ca_cert", Description = "Security CA certificate for the connection", EncryptionType = new XMLEncryptionType() { IsBlured = true } };
        public XMLValueTypeAttribute SecurityPassword = new XMLValueTypeAttribute() { ValueName = "security_password", Description = "Security password for the connection", EncryptionType = new XMLEncryptionType() { IsBlured = true } };
        public XMLValueTypeAttribute SecurityKey = new XMLValueTypeAttribute() { ValueName = "security_key", Description = "Security key for the connection", EncryptionType = new XMLEncryptionType() { IsBlured = true } };
        /// <summary>
        /// This is the only bool among the security_ entries; the others leave Type unset.
        /// </summary>
        public XMLValueTypeAttribute SecurityVerifyServerCertificate = new XMLValueTypeAttribute() { ValueName = "security_verify_server_cert", Type = "bool", Description = "Security verify the certificate for the connection" };
        /// <summary>
        /// The two tcpip_use_static_ flags are bools. The address, netmask, gateway and DNS entries
        /// that follow leave Type unset.
        /// </summary>
        public XMLValueTypeAttribute TCPIP_UseStaticIP = new XMLValueTypeAttribute() { ValueName = "tcpip_use_static_ip", Type = "bool", Description = "TCP IP use static IP addresses" };
        public XMLValueTypeAttribute TCPIP_UseStaticDNS = new XMLValueTypeAttribute() { ValueName = "tcpip_use_static_dns", Type = "bool", Description = "TCP IP use static DNS" };
        public XMLValueTypeAttribute TCPIP_IPAddress = new XMLValueTypeAttribute() { ValueName = "tcpip_ipaddr", Description = "TCP IP address" };
        public XMLValueTypeAttribute TCPIP_Netmask = new XMLValueTypeAttribute() { ValueName = "tcpip_netmask", Description = "TCP IP netmask" };
        public XMLValueTypeAttribute TCPIP_Gateway = new XMLValueTypeAttribute() { ValueName = "tcpip_gateway", Description = "TCP IP gateway" };
        public XMLValueTypeAttribute TCPIP_PreferedDNS = new XMLValueTypeAttribute() { ValueName = "tcpip_prefered_dns", Description = "TCP IP prefered DNS" };
        /// <summary>
        /// TCPIP_AlternateDNS pairs with TCPIP_PreferedDNS above as a second DNS entry.
        /// </summary>
        public XMLValueTypeAttribute TCPIP_AlternateDNS = new XMLValueTypeAttribute(){ValueName = "tcpip_alternate_dns", Description = "TCP IP alternate DNS"};
        /// <summary>
        /// The search list is a single entry with no MultipleValues flag, unlike
        /// AvailableResolutions in Display.
        /// </summary>
        public XMLValueTypeAttribute TCPIP_SearchList = new XMLValueTypeAttribute() { ValueName = "tcpip_search_list", Description = "TCP IP search list" };

        // SCEP
        public XMLValueTypeAttribute ScepEnable = new XMLValueTypeAttribute() { ValueName = "scepEnable", Description = "Enable SCEP for the connection" };
        /// <summary>
        /// The SCEP entries are nested XMLValueTypeAttribute fields. They sit at the same level as
        /// the security_ and tcpip_ keys, not in a separate table.
        /// </summary>
        public XMLValueTypeAttribute ScepServer = new XMLValueTypeAttribute() { ValueName = "scepServer", Description = "SCEP server address for the connection" };
        public XMLValueTypeAttribute ScepProxy = new XMLValueTypeAttribute() { ValueName = "scepProxy", Description = "SCEP proxy address for the connection" };
        public XMLValueTypeAttribute ScepCsrType = new XMLValueTypeAttribute() { ValueName = "scepCsrType", Description = "SCEP certificate signing request type for the connection" };
        /// <summary>
        /// The scepCsr keys cover common name, organizational unit, organization, locality, state
        /// and country. Only the key length below is typed int.
        /// </summary>
        public XMLValueTypeAttribute ScepCsrCN = new XMLValueTypeAttribute() { ValueName = "scepCsrCN", Description = "SCEP certificate signing request common name for the connection" };
        public XMLValueTypeAttribute ScepCsrOU = new XMLValueTypeAttribute() { ValueName = "scepCsrOU", Description = "SCEP certificate signing request organization unit for the connection" };
        public XMLValueTypeAttribute ScepCsrOrg = new XMLValueTypeAttribute() { ValueName = "scepCsrOrg", Description = "SCEP certificate signing request organization for the connection" };
        public XMLValueTypeAttribute ScepCsrLocality = new XMLValueTypeAttribute() { ValueName = "scepCsrLocality", Description = "SCEP certificate signing request locality for the connection" };
        public XMLValueTypeAttribute ScepCsrState = new XMLValueTypeAttribute() { ValueName = "scepCsrState", Description = "SCEP certificate signing request state for the connection" };
        public XMLValueTypeAttribute ScepCsrCountry = new XMLValueTypeAttribute() { ValueName = "scepCsrCountry", Description = "SCEP certificate signing request country for the connection" };
        /// <summary>
        /// The key is "scepCsrKeyLen", shorter than the field identifier, and Type "int" is set.
        /// </summary>
        public XMLValueTypeAttribute ScepCsrKeyLength = new XMLValueTypeAttribute() { ValueName = "scepCsrKeyLen", Type = "int", Description = "SCEP certificate signing request key length for the connection" };
        /// <summary>
        /// ScepAutoEnroll, ScepAutoRenew and ScepDebug are the SCEP bools.
        /// </summary>
        public XMLValueTypeAttribute ScepAutoEnroll = new XMLValueTypeAttribute() { ValueName = "scepAutoEnroll", Type = "bool", Description = "SCEP automatic enrollment for the connection" };
        public XMLValueTypeAttribute ScepAutoRenew = new XMLValueTypeAttribute() { ValueName = "scepAutoRenew", Type = "bool", Description = "SCEP automatic certificate renewal for the connection" };
        /// <summary>
        /// ScepRenewDays is typed int, like ScepCsrKeyLength above.
        /// </summary>
        public XMLValueTypeAttribute ScepRenewDays = new XMLValueTypeAttribute() { ValueName = "scepRenewDays", Type = "int", Description = "SCEP certificate automatic renewal days for the connection" };
        public XMLValueTypeAttribute ScepDebug = new XMLValueTypeAttribute() { ValueName = "scepDebug", Type = "bool", Description = "SCEP debug for the connection" };
        public XMLValueTypeAttribute ScepOtpUrl = new XMLValueTypeAttribute() { ValueName = "scepOtpUrl", Description = "SCEP one time password URL for the connection" };
        /// <summary>
        /// ScepOtpUser and ScepOtpPassword carry IsBlured, the same flag as the security_
        /// credential and certificate entries.
        /// </summary>
        public XMLValueTypeAttribute ScepOtpUser = new XMLValueTypeAttribute() { ValueName = "scepOtpUser", Description = "SCEP one time password username for the connection", EncryptionType = new XMLEncryptionType() { IsBlured = true } };
        public XMLValueTypeAttribute ScepOtpPassword = new XMLValueTypeAttribute() { ValueName = "scepOtpPassword", Description = "SCEP one time password user password for the connection", EncryptionType = new XMLEncryptionType() { IsBlured = true } };
        public XMLValueTypeAttribute ScepOtpChallengePassword = new XMLValueTypeAttribute() { ValueName = "scepOtpChalPass", Description = "SCEP one time password server challenge password for the connection" };
        public XMLValueTypeAttribute ScepOtpGetAtEnroll = new XMLValueTypeAttribute() { ValueName = "scepOtpGetAtEnroll", Description = "SCEP one time password get challenge password at enroll time for the connection" };
        /// <summary>
        /// Hostnames is a single nested entry with no Type and no MultipleValues flag.
        /// </summary>
        public XMLValueTypeAttribute Hostnames = new XMLValueTypeAttribute() { ValueName = "hostnames", Description = "Set the IP and hostname for local servers for the connection" }; 
        /// <summary>
        /// This nested entry reuses the top-level DNSCache key "DNScache" but adds Type = "bool",
        /// which the top-level one does not set.
        /// </summary>
        public XMLValueTypeAttribute DNScache = new XMLValueTypeAttribute() { ValueName = "DNScache", Description = "", Type = "bool" };
        /// <summary>
        /// SpeedDuplex, MtuSize and SecFallback8021x keep the capitalized spelling of their keys
        /// exactly as written.
        /// </summary>
        public XMLValueTypeAttribute SpeedDuplex = new XMLValueTypeAttribute() { ValueName = "SpeedDuplex", Description = "" };
        public XMLValueTypeAttribute MtuSize = new XMLValueTypeAttribute() { ValueName = "MtuSize", Description = "" };
        public XMLValueTypeAttribute SecFallback8021x = new XMLValueTypeAttribute() { ValueName = "SecFallback8021x", Description = "" };

        /// <summary>
        /// BypassResolved is declared after the nested entries but typed XMLValueAttribute, so it
        /// joins DNSCache, Lan and Modem as a top-level value.
        /// </summary>
        public XMLValueAttribute BypassResolved = new XMLValueAttribute() { Name = "BypassResolved", Description = "", Type = "bool" };

        // Modem
        public XMLValueAttribute Modem = new XMLValueAttribute() { Name = "modem", Description = "" };
        /// <summary>
        /// ModemName reuses ValueName "name", which the connection Name field also uses with the
        /// same descriptor type. The key string alone does not tell the two apart; only the field
        /// identifiers differ.
        /// </summary>
        public XMLValueTypeAttribute ModemName = new XMLValueTypeAttribute() { ValueName = "name", Description = "" };
        /// <summary>
        /// ModemConfig is the second nested entry under the modem group.
        /// </summary>
        public XMLValueTypeAttribute ModemConfig = new XMLValueTypeAttribute() { ValueName = "config", Description = "" };
    }
        // Sound
    [XMLConfigAttr("sound", "Sound")]
    public class XMLValues_Sound
    {
        /// <summary>
        /// Sound is a flat table: Hardware category, no XMLDataAttributes and only
        /// XMLValueAttribute fields.
        /// </summary>
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("Hardware");

        // Sound
        public XMLValueAttribute OutputVolume = new XMLValueAttribute() { Name = "outputvolume", Description = "Sound output Volume", Type = "int" };
        /// <summary>
        /// OutputVolume and InputVolume are the table's two int values.
        /// </summary>
        public XMLValueAttribute InputVolume = new XMLValueAttribute() { Name = "inputvolume", Description = "Sound input Volume", Type = "int" };
        /// <summary>
        /// The selected output and input devices are keyed "audio" and "mic" and leave Type unset.
        /// </summary>
        public XMLValueAttribute SeclectedAudio = new XMLValueAttribute() { Name = "audio", Description = "Selected audio device" };
        public XMLValueAttribute SelectedMic = new XMLValueAttribute() { Name = "mic", Description = "Selected microphone device" };
        public XMLValueAttribute DisabledDivice = new XMLValueAttribute() { Name = "disable_device", Description = "" };
        /// <summary>
        /// "disable_Speaker", "enable_PADebug" and "enable_Hotplug" mix letter case within the key,
        /// and the key is kept exactly as written.
        /// </summary>
        public XMLValueAttribute DisableSpeaker = new XMLValueAttribute() { Name = "disable_Speaker", Description = "", Type = "bool" };
        public XMLValueAttribute EnablePADebug = new XMLValueAttribute() { Name = "enable_PADebug", Description = "", Type = "bool" };
        public XMLValueAttribute EnableHotplug = new XMLValueAttribute() { Name = "enable_Hotplug", Description = "", Type = "bool" };
        /// <summary>
        /// The key is "hdmi", typed bool, so the field identifier's spelling has no effect on it.
        /// </summary>
        public XMLValueAttribute HMDIOutput = new XMLValueAttribute() { Name = "hdmi", Description = "Output sound through the HDMI", Type = "bool" };
        /// <summary>
        /// SuspendOnIdle and UseCombinedAudio are bools whose keys are all lowercase.
        /// </summary>
        public XMLValueAttribute SuspendOnIdle = new XMLValueAttribute() { Name = "suspendonidle", Description = "", Type = "bool" };
        public XMLValueAttribute UseCombinedAudio = new XMLValueAttribute() { Name = "use_combined_audio", Description = "", Type = "bool" };
    }
        // USB Redirection
    [XMLConfigAttr("usbdevices", "USB Devices")]
    public class XMLValues_USBRedirection
    {
        /// <summary>
        /// USB Devices is the last Hardware table and, like Sound, is flat.
        /// </summary>
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("Hardware");
        /// <summary>
        /// The four include/exclude keys are hyphenated strings. Per their descriptions they each
        /// hold one comma-separated list rather than multiple values.
        /// </summary>
        public XMLValueAttribute ClassExclude = new XMLValueAttribute() { Name = "class-exclude", Description = "Comma seperated string list for excluded classes" };
        public XMLValueAttribute ClassInclude = new XMLValueAttribute() { Name = "class-include", Description = "Comma seperated string list for included classes" };
        public XMLValueAttribute ExcludeDevice = new XMLValueAttribute() { Name = "device-exclude", Description = "Comma seperated string list for excluded devices" };
        public XMLValueAttribute IncludeDevice = new XMLValueAttribute() { Name = "device-include", Description = "Comma seperated string list for included devices" };
        /// <summary>
        /// "array" appears as a Type only on this descriptor in the file.
        /// </summary>
        public XMLValueAttribute UserDevices = new XMLValueAttribute() { Name = "userDefinedList", Description = "User defined devices", Type = "array" };
    }

    // json helper class
    public class JsonValueClass{
        /// <summary>
        /// Json.NET serializes public fields under their identifiers by default, so the JSON
        /// members are "name", "selectedValue" and "valueTypes". Each starts as an empty string or
        /// an empty list, so a new instance has no null members until one is assigned.
        /// </summary>
        public string name = "";
        public string selectedValue = "";
        /// <summary>
        /// The list is created up front, so callers can Add nested entries without a null check.
        /// </summary>
        public List<JsonNestedValueClass> valueTypes = new List<JsonNestedValueClass>();
    }

    /// <summary>
    /// Carries one nested name and its selected value. It matches JsonValueClass minus the list, so
    /// this shape holds exactly one level of nesting.
    /// </summary>
    public class JsonNestedValueClass
    {
        /// <summary>
        /// Both fields start empty rather than null, so a new instance serializes with two empty
        /// strings.
        /// </summary>
        public string name = "";
        public string selectedValue = "";
    }

    /// <summary>
    /// Chrome is the only table tagged with the "Application" category; the other six use
    /// "Hardware".
    /// </summary>
    [XMLConfigAttr("chrome", "Chrome")]
    public class XMLValues_Chrome
    {
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("Application");
        /// <summary>
        /// Chrome is a flat table of XMLValueAttribute fields with no XMLDataAttributes and no
        /// nested entries.
        /// </summary>
        public XMLValueAttribute HomepageUrl = new XMLValueAttribute() { Name = "url", Description = "Homepage URL" };
        public XMLValueAttribute ConnName = new XMLValueAttribute() { Name = "connName", Description = "Connection Name" };
        public XMLValueAttribute RequirePassword = new XMLValueAttribute() { Name = "requirepassword", Description = "", Type = "bool" };
        /// <summary>
        /// Password is the only descriptor in the file using IsEncoded; every other protected field
        /// in the file uses IsBlured.
        /// </summary>
        public XMLValueAttribute Password = new XMLValueAttribute() { Name = "passwd", Description = "", EncryptionType = new XMLEncryptionType() { IsEncoded = true } };
        /// <summary>
        /// The enable flags from here through incognito are all typed bool.
        /// </summary>
        public XMLValueAttribute EnableAutoConnect = new XMLValueAttribute() { Name = "enableautoconnect", Description = "Enable automatic start", Type = "bool" };
        public XMLValueAttribute EnableAutoReconnect = new XMLValueAttribute() { Name = "enableautoreconnect", Description = "Enable automatic reconnection", Type = "bool" };
        public XMLValueAttribute EnableHidingInfoBar = new XMLValueAttribute() { Name = "hideinfobar", Description = "Enable hiding of the information bar", Type = "bool" };
        public XMLValueAttribute EnableKiosk = new XMLValueAttribute() { Name = "kiosk", Description = "Enable kiosk mode", Type = "bool" };
        public XMLValueAttribute EnableIncognito = new XMLValueAttribute() { Name = "incognito", Description = "Enable incognito mode", Type = "bool" };
        /// <summary>
        /// SavePasswords and ClearData are bools and keep the short keys "savepwds" and
        /// "cleardata".
        /// </summary>
        public XMLValueAttribute SavePasswords = new XMLValueAttribute() { Name = "savepwds", Description = "", Type = "bool" };
        public XMLValueAttribute ClearData = new XMLValueAttribute() { Name = "cleardata", Description = "", Type = "bool" };
        /// <summary>
        /// The three extension entries leave Type unset and set no MultipleValues flag, so each is
        /// a single value.
        /// </summary>
        public XMLValueAttribute ForcedExtensions = new XMLValueAttribute() { Name = "forcedExtensions", Description = "" };
        public XMLValueAttribute AllowedExtensions = new XMLValueAttribute() { Name = "allowedExtensions", Description = "" };
        public XMLValueAttribute BlockedExtensions = new XMLValueAttribute() { Name = "blockedExtensions", Description = "" };
    }
    #endregion
}
