/*
 * Holds the display text for a set of client policy settings as compile-time string constants,
 * grouped by region into USB forwarding, client options, default connection, security, remote
 * display, local mode, miscellaneous and a final protocol section. Most settings have a short
 * title and a longer help text. Most title and help pairs follow a Name / NameExplain naming
 * pattern, while the last region links the members of one setting by _Policy, _Explain, _Part and
 * _Text suffixes instead. The class holds no mutable state and has no methods, so nothing needs
 * initializing and no call order applies; callers only read values.
 */
using System;

namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
    /// <summary>
    /// The class is static and holds only const members, so it has no instances and no runtime
    /// state. The compiler replaces each reference to one of these constants with its literal
    /// value, so an edited value shows up wherever it is read once the assembly is rebuilt. The
    /// members are declared public but the class is internal, so only code in this assembly can
    /// reach them.
    /// </summary>
    [Serializable]
    internal static class Definitions
    {
        #region USB Redirection

        /// <summary>
        /// Heading value for the first USB group. Like the other heading constants in this class,
        /// it has no Explain partner. The titles and help texts for this group follow it, up to the
        /// next heading at VMwareViewAgentToClientUSB.
        /// </summary>
        public const string VMwareViewClientUSB = "USB Configuration";

        /// <summary>
        /// A second heading-style label in the same region. It also has no Explain partner, so only
        /// the label text is defined for it.
        /// </summary>
        public const string VMwareViewClientOnlySetting = "Settings not configurable by Agent";

        /// <summary>
        /// The pairing rule for most settings is visible here: the help text constant carries the
        /// title constant's name with Explain appended, as with ExcludePath and ExcludePathExplain.
        /// Keeping that suffix lets the help text for a title be found from the title's name alone.
        /// </summary>
        public const string ExcludePath = "Exclude Path";

        /// <summary>
        /// The @ prefix makes this a verbatim literal, so backslashes and line breaks inside it are
        /// taken as written rather than read as escape sequences. This text fits on one line, so
        /// the prefix changes nothing in its value.
        /// </summary>
        public const string ExcludePathExplain = @"Exclude a device at a specified hub or port path from being forwarded.";

        public const string IncludePath = "Include Path";
        public const string IncludePathExplain = @"Include a device at a specified hub or port path that can be forwarded.";

        public const string SplitExcludeVidPid = "Exclude Vid/Pid Device from Split";
        /// <summary>
        /// This verbatim literal spans several source lines, so every line break in the source
        /// becomes part of the string, including the empty lines between paragraphs. The breaks use
        /// the line-ending characters of this source file. Indenting the continuation lines to
        /// match the code would add those spaces to the displayed text.
        /// </summary>
        public const string SplitExcludeVidPidExplain = @"Exclude the component devices of a composite device specified by its Vendor ID and Product ID from being treated as separate devices for filtering.

Syntax: <vid-<xxxx>_pid-<xxxx|*>>[;...]

For example: vid-0781_pid-554c;vid-0781_pid-9999";

        public const string SplitVidPid = "Split Vid/Pid Device";
        /// <summary>
        /// In the example inside this text, entries are separated by semicolons, and each
        /// parenthesised exintf list belongs to the entry just before it. Traced through the
        /// example, the first entry lists two interfaces and the second entry lists one.
        /// </summary>
        public const string SplitVidPidExplain = @"Treat the component devices of a composite device specified by its Vendor and Product ID as separate devices for filtering.

Syntax: <vid-<xxxx>_pid-<xxxx|*>(exintf:xx[;exintf:xx])>[;...]

For example: vid-0781_pid-554c(exintf:01;exintf:02);vid-0781_pid-9999(exintf:02)";

        public const string ExcludeVidPid = "Exclude Vid/Pid Device";
        /// <summary>
        /// The syntax and example lines in this and the next help text are only text. Nothing in
        /// this class parses or checks a vid/pid entry against the syntax shown.
        /// </summary>
        public const string ExcludeVidPidExplain = @"Exclude a device with a specified Vendor ID and Product ID from being forwarded.

Syntax: <vid-<xxxx>_pid-<xxxx | *>>[;...]

For example: vid-0781_pid-554c;vid-0781_pid-9999";

        public const string IncludeVidPid = "Include Vid/Pid Device";
        public const string IncludeVidPidExplain = @"Include a device with a specified Vendor ID and Product ID that can be forwarded.

Syntax: <vid-<xxxx>_pid-<xxxx | *>>[;...]

For example: vid-0781_pid-554c;vid-0781_pid-9999";

        /// <summary>
        /// Family names in these two examples are given as lowercase words separated by semicolons.
        /// The class holds only the description and no list of accepted family names.
        /// </summary>
        public const string ExcludeFamily = "Exclude Device Family";
        public const string ExcludeFamilyExplain = @"Exclude a family of devices from being forwarded.

Syntax: <family-name>[;...]

For example: bluetooth;audio-in";

        public const string IncludeFamily = "Include Device Family";
        public const string IncludeFamilyExplain = @"Include a family of devices that can be forwarded.

Syntax: <family-name>[;...]

For example: storage;audio-out";

        /// <summary>
        /// The Default line at the end of this and several following help texts is descriptive text
        /// only. Nothing in this class sets or checks that default.
        /// </summary>
        public const string ExcludeAllDevices = "Exclude All Devices";
        public const string ExcludeAllDevicesExplain = @"Block all devices unless they are included via Include filter rule.

Default: Allow all devices";

        /// <summary>
        /// Heading for the second USB group. The titles from AllowHID down to AllowDevDescFailsafe
        /// follow it, and like the first heading it has no Explain partner.
        /// </summary>
        public const string VMwareViewAgentToClientUSB = "Client Downloadable only Settings";

        /// <summary>
        /// Titles in this group are worded as permissions ("Allow ..."). Where a help text in this
        /// group ends with a Default line, that line gives the forwarding default, and the defaults
        /// differ from one entry to the next.
        /// </summary>
        public const string AllowHID = "Allow other input devices";
        public const string AllowHIDExplain = @"Allow input devices other than hid-bootable devices, keyboards and mouse device to be forwarded.

Default: Allow Forwarding";

        public const string AllowHIDBootable = "Allow HID-Bootable";
        public const string AllowHIDBootableExplain = @"Allow bootable input devices (also known as hid-bootable devices) to be forwarded.

Default: Allow Forwarding";

        public const string AllowAudioIn = "Allow Audio Input Devices";
        public const string AllowAudioInExplain = @"Allow audio input devices to be forwarded.

Default: Allow Forwarding";

        /// <summary>
        /// Checked entry by entry, three help texts in this group give Block Forwarding as the
        /// default: audio output, keyboard and mouse, and smart cards. Other input devices,
        /// HID-bootable devices, audio input and video give Allow Forwarding. The last three
        /// entries in the group have no Default line.
        /// </summary>
        public const string AllowAudioOut = "Allow Audio Output Devices";
        public const string AllowAudioOutExplain = @"Allow audio output devices to be forwarded.

Default: Block Forwarding";

        public const string AllowKeyboardMouse = "Allow keyboard and Mouse Devices";
        public const string AllowKeyboardMouseExplain = @"Allow keyboard and mouse devices to be forwarded.

Default: Block Forwarding";

        public const string AllowVideo = "Allow Video Devices";
        public const string AllowVideoExplain = @"Allow video devices to be forwarded

Default: Allow Forwarding";

        public const string AllowSmartcard = "Allow Smart Cards";
        public const string AllowSmartcardExplain = @"Allow smart-card devices to be forwarded.

Default: Block Forwarding";

        /// <summary>
        /// The title and the help text are independent literals, and editing one leaves the other
        /// unchanged. A change in wording has to be made in both strings.
        /// </summary>
        public const string AllowAutoDeviceSplitting = "Allow Auto Device Splitting";
        public const string AllowAutoDeviceSplittingExplain = @"Exclude the component devices of any composite device from being automatically treated as separate devices.";

        public const string DisableRemoteConfig = "Disable Remote Configuration";
        public const string DisableRemoteConfigExplain = @"Disable downloads for remote configuration.";

        public const string AllowDevDescFailsafe = "Allow Device Descriptor Failsafe behavior";
        public const string AllowDevDescFailsafeExplain = @"Enable Descriptor Failsafe behavior. Devices are not blocked if fetching of descriptor(s) failed";

        #endregion USB Redirection

        /// <summary>
        /// Heading for the client options that run up to the default connection region. This group
        /// sits outside any #region block, which affects only folding in the editor and nothing in
        /// the compiled code.
        /// </summary>
        public const string VMwareViewClient = "Client Configuration";

        public const string EnableShade = "Enable the shade";
        /// <summary>
        /// The square brackets around "menu bar" are literal characters of the displayed text.
        /// Inside a string they have no meaning to the compiler.
        /// </summary>
        public const string EnableShadeExplain = @"Determines if the shade [menu bar] at the top of the View Client window is enabled.

This property is enabled by default.";

        public const string InitialPinState = "Pin the shade";
        /// <summary>
        /// This help text makes the pin setting depend on EnableShade, stating that it has no
        /// effect when the shade is disabled. The two settings are still separate constants with
        /// nothing linking them in code.
        /// </summary>
        public const string InitialPinStateExplain = @"Determines if the pin on the shade at the top of the View Client window is enabled, in order to prevent auto-hiding of the menu bar. Note: this property has no effect if the shade is disabled.

This property is enabled by default.";

        public const string DisableSpanChecks = "Don't check monitor alignment on spanning";
        public const string DisableSpanChecksExplain = @"By default, the client desktop will not span multiple monitors if the screens do not form an exact rectangle when in combination (that is, identical heights if positioned left and right monitors, or identical widths if positioned top and bottom).

This property overrides this rule and is disabled by default.";

        public const string EnableMMR = "Enable multi-media acceleration";
        public const string EnableMMRExplain = @"Specifies if multimedia redirection (MMR) is enabled on the client. MMR is a Microsoft DirectShow filter that forwards multimedia data from specific codecs on the remote system directly through a TCP socket to the client. The data is then decoded directly on the client, where it is played. Administrators can disable MMR if the client has insufficient resources to handle local multimedia decoding.

Note: MMR will not work correctly if the View Client video display hardware does not have overlay support. MMR policy does not apply to Offline Desktop sessions.";

        public const string AlwaysOnTop = "Always on top";
        public const string AlwaysOnTopExplain = @"Specifies whether the View Client window is always on top. This is enabled by default to avoid cases where the Windows taskbar will activate itself over a fullscreen session.";

        /// <summary>
        /// Single quotes inside a verbatim literal need no escaping. Only a double quote must be
        /// written doubled, as HideClientAfterLaunchSession's quoted checkbox name shows by not
        /// needing it.
        /// </summary>
        public const string HideClientAfterLaunchSession = "Default value of the 'Hide the selector after launching an item' checkbox";
        public const string HideClientAfterLaunchSessionExplain = @"Sets whether the 'Hide the selector after launching an item' checkbox is checked by default.

This setting is disabled by default.";

        #region Scripting Definition

        /// <summary>
        /// Heading for the default connection group. According to its help texts, the group covers
        /// the server, the logon name, domain and password, the desktop to select, and how the
        /// desktop window is laid out.
        /// </summary>
        public const string VMwareViewClientScripting = "Default Connection";

        public const string ServerURL = "Server URL";
        /// <summary>
        /// The constant holds only the title and help text for the server setting. It holds no
        /// server address itself; the address in the text is an example.
        /// </summary>
        public const string ServerURLExplain = @"Determines the URL used by View Client during login. For example: http://view1.example.com";

        public const string UserName = "Logon UserName";
        public const string UserNameExplain = @"Determines the username used by View Client during login.";

        public const string DomainName = "Logon DomainName";
        public const string DomainNameExplain = @"Determines the NETBIOS domain used by View Client during login. For example: EXAMPLE";

        /// <summary>
        /// This is the label for the password setting, not a password. No entered value is stored
        /// in this class, because every member here is a compile-time constant.
        /// </summary>
        public const string Password = "Logon Password";
        public const string PasswordExplain = @"Determines the password used by View Client during login.

Warning: this password is stored in plain text by Active Directory";

        public const string DesktopName = "DesktopName to select";
        public const string DesktopNameExplain = @"Determines the default desktop used by View Client during login.";

        public const string DesktopLayout = "DesktopLayout";
        public const string DesktopLayoutExplain = @"Determines the display state of the View Client window when the desktop is launched.";

        /// <summary>
        /// FullScreen, Window and MultiMonitor sit directly after DesktopLayout and have no Explain
        /// partner of their own. The only help text near them is DesktopLayoutExplain.
        /// </summary>
        public const string FullScreen = "FullScreen";

        public const string Window = "Window";

        public const string MultiMonitor = "MultiMonitor";

        public const string LockedGuestSize = "Locked Guest Size";

        /// <summary>
        /// The leading and trailing spaces are part of these two values. "    Locked Width " is 4 +
        /// 12 + 1 = 17 characters and "    Locked Height" is 4 + 13 = 17 characters, so the two
        /// labels are the same length. Trimming or re-padding one changes that.
        /// </summary>
        public const string LockedGuestWidth = "    Locked Width ";

        public const string LockedGuestHeight = "    Locked Height";

        /// <summary>
        /// The help text for LockedGuestSize is declared after the width and height labels.
        /// Declaration order of constants does not matter in C#. The trailing spaces after
        /// "disabled." and after the minimum size line are kept in the value because the literal is
        /// verbatim. The 640x480 to 4096x4096 range exists only as text, and this class does not
        /// check a width or height against it.
        /// </summary>
        public const string LockedGuestSizeExplain = @"Determines the screen resolution of the remote desktop. Once you have enabled the setting, remote desktop autofit functionality will be disabled. 

Minimum screen size: 640x480 
Maximum screen size: 4096x4096

Note: this setting does not apply to RDP connections";

        public const string NonInteractive = "Suppress error messages (when fully scripted only)";
        /// <summary>
        /// The title's parenthetical and both notes in this text limit the setting to logins whose
        /// details are all supplied beforehand. The wording is repeated across two independent
        /// literals.
        /// </summary>
        public const string NonInteractiveExplain = @"Determines if error messages are displayed during login.

Note: This property is only applied when the login process is fully scripted, that is, when all the requisite login information has been pre-populated beforehand through policy.

Note: If the login fails on account of incorrect login information being entered, the user is not notified and the View Client wswc.exe process will be terminated automatically.";

        public const string SingleAutoConnect = "Automatically connect if only one launch item is entitled";
        public const string SingleAutoConnectExplain = @"Automatically connect to the desktop or app if it is the only one entitled for the login user.";
        #endregion Scripting Definition

        #region Security Settings

        /// <summary>
        /// Heading for the security group. The #region and #endregion markers around it affect
        /// editor folding only. Any name written after #endregion, as at the end of the previous
        /// region, is ignored by the compiler.
        /// </summary>
        public const string VMwareViewClientSecurity = "Security Settings";

        /// <summary>
        /// The underscore in this name does not break the pairing rule, because the help text
        /// constant is LogInAsCurrentUser_Display with Explain appended.
        /// </summary>
        public const string LogInAsCurrentUser_Display = "Display option to Log in as current user";
        /// <summary>
        /// This help text ties the visibility of the checkbox to the LogInAsCurrentUser setting
        /// that follows. When the checkbox is hidden, the text says the user cannot override the
        /// default set there.
        /// </summary>
        public const string LogInAsCurrentUser_DisplayExplain = @"Determines if the Log in as current user checkbox is visible in the Windows View Client.

This setting is enabled by default.

If this option is set to 'off', the user will not be able to override the 'Default value of Log in as current user checkbox' option.";

        public const string LogInAsCurrentUser = "Default value of the 'Log in as current user' checkbox";
        public const string LogInAsCurrentUserExplain = @"Sets whether the 'Log in as current user' checkbox is checked by default.

This setting is disabled by default.";

        public const string BrokersTrustedForDelegation = "Servers Trusted For Delegation";
        /// <summary>
        /// In a verbatim literal, the backslash in domain\system$ is an ordinary character; in a
        /// regular string it would have to be doubled. The three accepted formats are listed one
        /// per line, so each line break is part of the value.
        /// </summary>
        public const string BrokersTrustedForDelegationExplain = @"Sets the list of View Connection Servers that are allowed to have credentials delegated to them. This is used with 'Log in as current user'.

By default all servers are trusted.

You can add servers using any of 3 different formats:
domain\system$
system$@domain.dom
SPN (Service Principal Name).";

        /// <summary>
        /// "[Deprecated]" is part of the title text, not a C# attribute. The same marker appears in
        /// the titles of IgnoreCertDateInvalid, IgnoreUnknownCa, IgnoreWrongUsage and
        /// UseProxyDotPacFile.
        /// </summary>
        public const string IgnoreCertCnInvalid = "Ignore incorrect SSL certificate common name (host name field) [Deprecated]";
        public const string IgnoreCertCnInvalidExplain = @"This policy is deprecated and is only respected by View 4.x clients and earlier.

Determines if errors associated with incorrect server certificate common names are disabled.

This error occurs when the common name on the certificate does not correlate with the hostname of the server that sends it.";

        public const string IgnoreCertDateInvalid = "Ignore bad SSL certificate date received from the server [Deprecated]";
        public const string IgnoreCertDateInvalidExplain = @"This policy is deprecated and is only respected by View 4.x clients and earlier.

Determines if errors associated with invalid server certificate dates are disabled.

This error occurs when the date on certificate sent by the server has passed.";

        public const string IgnoreUnknownCa = "Ignore unknown certificate authority problems [Deprecated]";
        public const string IgnoreUnknownCaExplain = @"This policy is deprecated and is only respected by View 4.x clients and earlier.

Determines if errors associated with an unknown certification authority on the server certificate are ignored.

This error occurs when the certificate sent by the server is signed by an untrusted third-party authority.";

        /// <summary>
        /// Unlike the deprecated certificate entries around it, this title has no [Deprecated]
        /// marker, and its help text ends with a statement of the default.
        /// </summary>
        public const string IgnoreRevocation = "Ignore certificate revocation problems";
        public const string IgnoreRevocationExplain = @"Determines if errors associated with a revoked server certificate are ignored.

These errors occur when the certificate sent by the server has been revoked or the client cannot verify the certificate's revocation status.

This setting is disabled by default.";

        public const string IgnoreWrongUsage = "Ignore incorrect usage problems [Deprecated]";
        public const string IgnoreWrongUsageExplain = @"This policy is deprecated and is only respected by View 4.x clients and earlier.

Determines if errors associated with incorrect usage of a server certificate are ignored.

This error occurs when the certificate sent by the server intended for some purpose other than verifying the identity of the sender and encrypting server communications.";

        public const string CertCheckMode = "Certificate verification mode";
        /// <summary>
        /// The three mode names appear only as quoted words inside this help text. None of them is
        /// a separate constant in this class, so no labels for the individual choices are defined
        /// here.
        /// </summary>
        public const string CertCheckModeExplain = @"Configures the certificate checking behavior of the View Client.

When this property is set to 'No Security', no certificate checking is performed.

When this property is set to 'Warn But Allow', the user is warned but allowed to proceed if the server certificate is self-signed. If the server certificate is self-signed, the certificate name is allowed to not match the server name. This is the default value.

When this property is set to 'Full Security', all certificate errors are reported to the user and they are not allowed to connect to the server.";

        public const string EnableSmartCardSSO = "Enable Single Sign-On for smart card authentication";
        public const string EnableSmartCardSSOExplain = @"Enables Single Sign-On for smart card authentication. This requires the View Client to store the encrypted smart card PIN in memory momentarily before submitting it to the View Connection Server.";

        public const string EnableJumplist = "Enable jump list integration";
        public const string EnableJumplistExplain = @"Enables adding a jump list to the View Client icon in the taskbar on Windows 7 and later to allow users to easily connect to recent View Connection Servers and remote desktops. This feature is enabled by default.";

        public const string AllowCmdLineCredentials = "Allow command line credentials";
        public const string AllowCmdLineCredentialsExplain = @"Allow credentials such as a password or PIN to be provided via command line parameters.

This setting is enabled by default.";

        public const string EnableTicketSSLAuth = "Enable SSL encrypted framework channel";
        /// <summary>
        /// Enable, Disable and Enforce appear in this text as three choices, one per line. As with
        /// CertCheckMode, none of them is a constant of its own.
        /// </summary>
        public const string EnableTicketSSLAuthExplain = @"Enable SSL encrypted framework channel

Enable: Enable SSL, allow fallback to desktops with no SSL support
Disable: Disable SSL
Enforce: Enable SSL, refuse to connect to desktops with no SSL support";

        public const string SSLCipherList = "Configures SSL protocols and cryptographic algorithms";
        /// <summary>
        /// The default cipher string quoted here is help text only, and nothing in this class
        /// applies it. The text is split into paragraphs by blank lines, which the verbatim literal
        /// keeps as part of the value.
        /// </summary>
        public const string SSLCipherListExplain = @"Configures cipher list to restrict the use of certain cryptographic algorithms and protocols before establishing an encrypted SSL connection. The cipher list consists of one or more cipher strings separated by colons. Note that all cipher strings are case sensitive.

If the feature is enabled, the default value is: 
   'SSLv3:TLSv1:TLSv1.1:AES:!aNULL:@STRENGTH'

That means: SSL v3.0, TLS v1.0 and TLS v1.1 are enabled(SSL v2.0 and TLS v1.2 are disabled). Cipher suites using 128 or 256 bit AES and remove anonymous DH algorithms, then sort the current cipher list in order of encryption algorithm key length.

Reference link for the configuration:
http://www.openssl.org/docs/apps/ciphers.html#";
        #endregion

        #region RDP Settings

        /// <summary>
        /// Heading for the remote display group. The titles and help texts from ColorDepth down to
        /// RedirectAudioCapture follow it.
        /// </summary>
        public const string VMwareViewRdpSettings = "RDP Settings";

        public const string ColorDepth = "Color depth";
        /// <summary>
        /// The policy path in this text uses forward slashes. In a verbatim literal, forward
        /// slashes and backslashes are both ordinary characters.
        /// </summary>
        public const string ColorDepthExplain = @"Determines the color depth of the remote desktop.

For 24 bit Windows XP systems, ensure that the Limit Maximum Color Depth policy in Computer Configuration/Administrative Templates/Windows Components/Terminal Services is Enabled and 24 bit.";

        public const string AudioRedirectionMode = "Audio redirection";
        /// <summary>
        /// The bulleted list is plain text: the asterisks and the two-space indents are characters
        /// of the string, not formatting. The dash in the final note is a non-ASCII character, so
        /// the source file has to be saved in an encoding that keeps it.
        /// </summary>
        public const string AudioRedirectionModeExplain = @"Determines how audio information is channelled when played on the remote desktop. When this property is enabled, the available settings are:

  * Disable Audio - no audio
  * Play in VM (needed for VoIP USB support) - audio plays within the remote desktop (requires a shared USB audio device to provide sound on the client)
  * Redirect to client - audio is redirected to the client. This is the default mode.

Note: This property only applies to RDP audio — audio that is redirected via MMR will play in the client.";

        public const string KeyboardHookMode = "Windows key combination redirection";
        public const string KeyboardHookModeExplain = @"Determines where Windows key combinations are applied.";

        /// <summary>
        /// Several constants here have names that start with Disable, while their titles name the
        /// feature itself ("Desktop background", "Themes", "Cursor shadow"). The constant name and
        /// the displayed wording are independent, so the name alone does not show which answer
        /// turns a feature off.
        /// </summary>
        public const string DisableWallpaper = "Desktop background";
        public const string DisableWallpaperExplain = @"Determines if the desktop background is displayed when clients connect to the remote desktop.";

        public const string DisableFullWindowDrag = "Show contents of window while dragging";
        public const string DisableFullWindowDragExplain = @"Determines if folder contents are displayed when users drag a folder to a new location.";

        public const string DisableMenuAnimations = "Menu and window animation";
        public const string DisableMenuAnimationsExplain = @"Determines how menus and windows behave when clients connect to the remote computer.";

        public const string DisableTheming = "Themes";
        public const string DisableThemingExplain = @"Determines if themes are displayed when clients connect to the remote desktop.";

        public const string DisableCursorShadow = "Cursor shadow";
        public const string DisableCursorShadowExplain = @"Determines if a shadow is displayed under the cursor on the remote desktop.";

        public const string FontSmoothing = "Font smoothing";
        public const string FontSmoothingExplain = @"(Windows Vista or later) Determines if anti-aliasing is applied to the fonts on the remote desktop.";

        public const string DesktopComposition = "Desktop composition";
        public const string DesktopCompositionExplain = @"(Windows Vista or later) Determines if desktop composition is enabled on the remote desktop.

When desktop composition is enabled, individual windows no longer draw directly to the screen or primary display device as they did in previous versions of Microsoft Windows. Instead, their drawing is redirected to off-screen surfaces in video memory, which are then rendered into a desktop image and presented on the display.";

        public const string RedirectDrives = "Redirect drives";
        public const string RedirectDrivesExplain = @"Determines if local disk drives are automatically redirected when clients connect to the remote computer.";

        public const string RedirectPrinters = "Redirect printers";
        public const string RedirectPrintersExplain = @"Determines if local printers are automatically redirected when clients connect to the remote desktop.";

        public const string RedirectPorts = "Redirect serial ports";
        public const string RedirectPortsExplain = @"Determines if local COM ports are automatically redirected when clients connect to the remote desktop.";

        public const string RedirectSmartcards = "Redirect smart cards";
        public const string RedirectSmartcardsExplain = @"Determines if local smart cards are automatically redirected when clients connect to the remote desktop.";

        public const string RedirectClipboard = "Redirect clipboard";
        public const string RedirectClipboardExplain = @"This setting determines if local clipboard information will be automatically redirected when clients connect to the remote desktop.";

        /// <summary>
        /// The help text for this title is named ExplainRedirectPlugAndPlayDevices, with Explain as
        /// a prefix. Unlike its neighbouring pairs, appending Explain to the title's name does not
        /// give the name of its help text.
        /// </summary>
        public const string RedirectPlugAndPlayDevices = "Redirect supported plug-and-play devices";
        public const string ExplainRedirectPlugAndPlayDevices = @"Determines if local plug-and-play and point-of-sale devices are automatically redirected when clients connect to the remote desktop. This is distinct from the redirection managed by the USB Redirection component of View Agent.";

        public const string ShadowBitmap = "Shadow bitmaps";
        public const string ShadowBitmapExplain = @"Determines if shadow bitmaps should be used.

Note: Shadow bitmaps are always disabled in full-screen mode, therefore this property has no effect when in full-screen mode.";

        public const string CachePersistenceActive = "Bitmap caching / cache persistence active";
        public const string CachePersistenceActiveExplain = @"Determines if persistent bitmap caching should be used. Persistent caching can improve performance but requires additional disk space.";

        public const string EnableCompression = "Enable compression";
        public const string EnableCompressionExplain = @"Determines if the compression of RDP data is used, and is enabled by default.";

        public const string BitmapCacheSize = "In-memory bitmap cache size in KB for 8bpp bitmaps";
        /// <summary>
        /// The multiplication by bytes per pixel is described here but not carried out in this
        /// class. Following the stated rule, a value of 1500 KB at 32 bits per pixel, which is 4
        /// bytes, would give 6000 KB.
        /// </summary>
        public const string BitmapCacheSizeExplain = @"Specifies the size, in kilobytes, of the RAM bitmap cache to use for the 8 bits per pixel color setting. If ScaleBitmapCachesByBPP is true (default), this cache size will be multiplied by the bytes per pixel to determine the actual RAM cache size.

When this property is enabled, enter a size in KB.";

        public const string BitmapVirtualCacheSize = "Bitmap cache file size in MB for 8bpp bitmaps";
        /// <summary>
        /// This help text and the three that follow state a valid range of 1 to 32 MB for the cache
        /// file size. These constants only state that range, and nothing here enforces it.
        /// </summary>
        public const string BitmapVirtualCacheSizeExplain = @"Specifies the size, in megabytes, of the persistent bitmap cache file to use for the 8 bits per pixel color setting.

When this property is enabled, enter a file size in MB. The valid values are 1 to 32 inclusive.";

        public const string BitmapVirtualCache16BppSize = "Bitmap cache file size in MB for 16bpp bitmaps";
        public const string BitmapVirtualCache16BppSizeExplain = @"Specifies the size, in megabytes, of the persistent bitmap cache file to use for the 15/16 bits per pixel color setting.

When this property is enabled, enter a file size in MB. The valid values are 1 to 32 inclusive.";

        public const string BitmapVirtualCache24BppSize = "Bitmap cache file size in Mb for 24bpp bitmaps";
        public const string BitmapVirtualCache24BppSizeExplain = @"Specifies the size, in megabytes, of the persistent bitmap cache file to use for the 24 bits per pixel color setting.

When this property is enabled, enter a file size in MB. The valid values are 1 to 32 inclusive.";

        public const string BitmapVirtualCache32BppSize = "Bitmap cache file size in MB for 32bpp bitmaps";
        public const string BitmapVirtualCache32BppSizeExplain = @"Specifies the size, in megabytes, of the persistent bitmap cache file to use for the 32 bits per pixel color setting.

When this property is enabled, enter a file size in MB. The valid values are 1 to 32 inclusive.";

        public const string NoTSCAddins = "Disable 3rd-party Terminal Services plugins";
        public const string NoTSCAddinsExplain = @"When this property is set to true, no checking takes place for 3rd-party Terminal Services plugins installed as normal RDP plugins. This setting does not affect View specific plugins, such as USB redirection. If this policy is not configured, the detection and use of 3rd-party plugins is enabled by default.";

        public const string DisableTimeZoneForwarding = "Disable time zone forwarding";
        public const string DisableTimeZoneForwardingExplain = @"Determines if the time zone of the View desktop is synchronized with that of the connected client. When enabled, this property will only apply if the Disable Time Zone Synchronization property of the View Agent Configuration policy is not set to disabled.

This property is disabled by default.";

        public const string EnableCredSspSupport = "Enable Credential Security Service Provider";
        /// <summary>
        /// The two numbered conditions are indented with three spaces inside the verbatim literal,
        /// so that indentation is part of the displayed value along with the line breaks.
        /// </summary>
        public const string EnableCredSspSupportExplain = @"Specifies whether the View desktop connection uses Network Level Authentication (NLA). In Windows Vista, remote desktop connections require NLA by default.

If the guest operating system requires NLA for remote desktop connections, you must enable this setting or View Client will not be able to connect to the View desktop.

In addition to enabling this setting, you must also verify that the following conditions are met:
   1) Both the client and guest operating systems support NLA.
   2) Direct client connections are enabled for the View Connection Server instance. Tunneled connections are not supported with NLA.";

        public const string TunnelProxyBypass = "Tunnel proxy bypass address list";
        /// <summary>
        /// The constant holds only the description of the semicolon-separated format. No address
        /// list is stored here.
        /// </summary>
        public const string TunnelProxyBypassExplain = @"Do not use proxy server for tunnel addresses beginning with specified string, use semicolon (;) to separate entries.";

        public const string UseProxyDotPacFile = "Determines if the VMware View Client should use proxy.pac file [Deprecated]";
        public const string UseProxyDotPacFileExplain = @"This policy is deprecated and is only respected by View 4.x clients and earlier. View 5.0 clients and later automatically use a proxy.pac file if Windows is configured to use it.

A proxy.pac file defines how web browsers and other user agents can automatically choose the appropriate proxy server for fetching a given URL. If proxy.pac file is used on a multi-core machine, on some rare occasions, WININET used by VMware View Client 4.x and earlier to find the proxy server information might crash. If WININET crashes on your machine, do not use this property. This property is disabled by default.";

        public const string HelpURL = "URL for View Client online help";
        public const string HelpURLExplain = @"Specifies an alternate URL from which View Client can retrieve help pages. This property is intended for use in environments that do not possess Internet access and can therefore not retrieve the remotely-hosted help system.";

        public const string ConnectUSBOnStartup = "Connect all USB devices to the desktop on launch";
        public const string ConnectUSBOnStartupExplain = @"Automatically connects all available USB devices on the host to a desktop when that desktop is launched.";

        public const string EnableAutoReconnect = "Enable RDP Auto-Reconnect";
        /// <summary>
        /// A doubled double quote inside a verbatim literal produces a single quote character. The
        /// option name in this text is therefore shown wrapped in one pair of ordinary double
        /// quotes.
        /// </summary>
        public const string EnableAutoReconnectExplain = @"Specifies whether to allow the RDP client component to attempt to reconnect automatically to a desktop in the event of an RDP protocol connection failure. This setting is disabled by default. This setting has no effect when the ""Use secure tunnel connection to desktop"" option is enabled.";

        public const string RedirectAudioCapture = "Enable audio capture redirection";
        public const string RedirectAudioCaptureExplain = @"Specifies whether the default audio input device is redirected from the client to the remote session. The default is off.";
        #endregion

        #region View Client with Local Mode

        /// <summary>
        /// The local mode region starts directly with a setting and has no heading constant of its
        /// own. The same holds for the miscellaneous region, unlike the USB, client, connection,
        /// security and display groups.
        /// </summary>
        public const string ConnectUSBOnInsert = "Connect USB devices to the desktop when they are plugged in";
        public const string ConnectUSBOnInsertExplain = @"Automatically connects USB devices when they are plugged in to the host to the desktop with which the user is currently working.";

        public const string RedirectSmartCardsInLocalMode = "Redirect smart card readers in Local Mode";
        public const string RedirectSmartCardsInLocalModeExplain = @"Determines if smart card readers are automatically redirected to Local Mode desktops. The readers will be shared with the client machine. This setting is enabled by default.";

        public const string ReplicationStartupDelay = "Delay the start of replications when starting the View Client with Local Mode";
        /// <summary>
        /// The default of 900 seconds and its conversion to 15 minutes (900 / 60) appear only in
        /// this text. No numeric constant backs them.
        /// </summary>
        public const string ReplicationStartupDelayExplain = @"Delay all replications by this many seconds after the View Client with Local Mode is started. Replications will continue on their normal schedule after this delay. The default delay is 900 seconds (15 minutes).";

        public const string LocalModeExitBehavior = "Default Exit Behavior For Local Mode Desktops";
        public const string LocalModeExitBehaviorExplain = @"Determines the default exit behavior of desktops running in Local Mode. The default exit behavior is to initiate a guest shutdown.";
        #endregion

        #region Miscellaneous
        /// <summary>
        /// Like the local mode region, this region has no heading constant. Its three settings
        /// follow the Name / NameExplain pattern.
        /// </summary>
        public const string DisableToastNotifications = "Disable toast notifications";
        public const string DisableToastNotificationsExplain = @"This setting disables the toast notifications from the View Client. Enable this setting if you do not want the user to see toast notifications in the corner of their screen. Note that enabling this GPO will cause the user to not see a 5-minute warning when the Session Timeout functionality is active. This setting is disabled by default.";

        public const string EnableRelativeMouse = "Enable relative mouse";
        public const string EnableRelativeMouseExplain = @"This setting enables relative mouse from the View Client for PCoIP desktops. Enable this setting if you want the user to always use relative mouse mode with PCoIP desktops. Relative mouse mode improves mouse behavior for certain graphics applications and games. If the remote desktop does not support relative mouse then this setting will not be used. This setting is disabled by default.";

        public const string DisableDisconnectMessages = "Disable desktop disconnect messages";
        public const string DisableDisconnectMessagesExplain = @"Specifies whether messages that are normally shown upon desktop disconnection should be disabled. These messages are shown by default. This setting does not apply to user-initiated disconnection from the View Client UI.";
        #endregion

        #region PCoIP Definitions
        /// <summary>
        /// Three category names open the protocol region: one for the protocol settings themselves,
        /// and two that, going by their wording, separate administrator defaults that can be
        /// overridden from administrator settings that cannot.
        /// </summary>
        public const string PCoIPCategoryName = "PCoIP Settings";
        public const string AdminDefaultCategoryName = "Overridable Administrator Defaults";
        public const string AdminCategoryName = "Not Overridable Administrator Settings";

        /// <summary>
        /// From here on, the naming pattern changes. Each setting has a _Policy title, an _Explain
        /// help text, one or more _Part labels for individual inputs and, for some settings, a
        /// _Text line of guidance. These suffixes on a shared stem link the members of one setting,
        /// not Explain appended to the title's full name.
        /// </summary>
        public const string PCoIPMaxLinkRate_Policy = @"Configure the maximum PCoIP session bandwidth";
        /// <summary>
        /// The text describes a symmetric limit where the lower of the two endpoint values applies.
        /// For example, 5000 kilobits per second on one endpoint and 3000 on the other would give
        /// 3000 for the session. The 900000 default is stated only in this text.
        /// </summary>
        public const string PCoIPMaxLinkRate_Explain = @"Specifies the maximum bandwidth, in kilobits per second, in a PCoIP session. The bandwidth includes all imaging, audio, virtual channel, USB, and control PCoIP traffic.

Set this value based on the overall capacity of the link to which your endpoint is connected, taking into consideration the number of expected concurrent PCoIP sessions. For example, with a single user VDI configuration (e.g. a single PCoIP session) that connects through a 4Mbit/s Internet connection, set this value to 4Mbit (or 10% less than this value to leave some allowance for other network traffic). When you expect multiple concurrent PCoIP sessions to share a link (e.g. multiple VDI users or a RDSH configuration), you may want to adjust the setting accordingly, however this will restrict the maximum bandwidth for each active session.

Setting this value prevents the agent from attempting to transmit at a higher rate than the link capacity, which would cause excessive packet loss and a poorer user experience. This value is symmetric. It forces the client and agent to use the lower of the two values that are set on the client and agent side. For example, setting a 4Mbit/s maximum bandwidth forces the agent to transmit at a lower rate, even though the setting is configured on the client.

When this setting is disabled or not configured on an endpoint, the endpoint imposes no bandwidth constraints. When this setting is configured, the setting is used as the endpoint's maximum bandwidth constraint in kilobits per second.

The default value when this setting is not configured is 900000 kilobits per second.

This setting applies to the agent and client. If the two endpoints have different settings, the lower value is used."; 
        /// <summary>
        /// This input label names the unit, kilobits per second, to match the help text. The
        /// entered value is not stored in this class.
        /// </summary>
        public const string PCoIPMaxLinkRate_Part = @"Set PCoIP session bandwidth in kilobits per second to:";

        public const string PCoIPBandwidthFloor_Policy = @"Configure the PCoIP session bandwidth floor";
        /// <summary>
        /// Unlike the maximum in PCoIPMaxLinkRate_Policy, this text describes the floor as
        /// affecting only the endpoint it is set on, with 0 meaning nothing is reserved.
        /// </summary>
        public const string PCoIPBandwidthFloor_Explain = @"Specifies a lower limit, in kilobits per second, for the bandwidth that is reserved by the PCoIP session.

This setting configures the minimum expected bandwidth transmission rate for the endpoint. When you use this setting to reserve bandwidth for an endpoint, the session does not have to wait for bandwidth to become available, which improves session responsiveness.

Make sure that you do not over-subscribe the total reserved bandwidth for all endpoints. Make sure that the sum of bandwidth floors for all connections in your configuration does not exceed the network capability.

The default value is 0, which means that no minimum bandwidth is reserved. When this setting is disabled or not configured, no minimum bandwidth is reserved.

This setting applies to the server and client, but the setting only affects the endpoint on which it is configured.

When this setting is modified during an active PCoIP session, it will take effect immediately.";
        public const string PCoIPBandwidthFloor_Part = @"Set PCoIP session bandwidth floor in kilobits per second to:";

        public const string PCoIPMtuSize_Policy = @"Configure the PCoIP session MTU";
        /// <summary>
        /// The help text gives an MTU range of 500 to 1500 bytes with 1200 as the default. Those
        /// bounds exist only in this string, and this class does not check any value against them.
        /// </summary>
        public const string PCoIPMtuSize_Explain = @"Specifies the Maximum Transmission Unit (MTU) size for UDP packets for a PCoIP session.

The MTU size includes IP and UDP packet headers. TCP uses the standard MTU discovery mechanism to set MTU and is not affected by this setting. The maximum MTU size is 1500 bytes. The minimum MTU size is 500 bytes. The default value is 1200 bytes.

Typically, you do not have to change the MTU size. Change this value if you have an unusual network setup that causes PCoIP packet fragmentation.

This setting applies to the server and client. If the two endpoints have different MTU size settings, the lowest size is used.

If this setting is disabled or not configured, the client uses the default value in the negotiation with the server."; 
        public const string PCoIPMtuSize_Part = @"Set PCoIP MTU size in bytes to:";
       
        public const string PCoIPAudio_Policy = @"Enable/disable audio in the PCoIP session";
        /// <summary>
        /// The literal ends with two line breaks after its last sentence, so the value finishes
        /// with an empty line. PCoIPFipsMode_Explain ends the same way.
        /// </summary>
        public const string PCoIPAudio_Explain = @"Determines whether audio is enabled in PCoIP sessions. Both endpoints must have audio enabled. When this setting is enabled, PCoIP audio is allowed. When it is disabled, PCoIP audio is disabled. When this setting is not configured, audio is enabled by default.

"; 
        /// <summary>
        /// The input label's name uses the stem PCoIPDisableAudio, while the title and help text
        /// use PCoIPAudio. For this setting, the members are matched by those two stems rather than
        /// by one shared prefix.
        /// </summary>
        public const string PCoIPDisableAudio_Part = @"Enable/disable audio in PCoIP sessions";

        public const string PCoIPSessionNegotiationSSL_Policy = @"Configure SSL connections to satisfy Security Tools";
        /// <summary>
        /// The curly quotation marks around ROOT and MY are non-ASCII characters stored exactly as
        /// typed. The source file's encoding has to preserve them for the displayed text to keep
        /// them.
        /// </summary>
        public const string PCoIPSessionNegotiationSSL_Explain = @"Specifies how SSL session negotiation connections are established.

In order to satisfy port scanners, enable this 'Configure SSL connections' setting and do the following:

1. Store the certificate for the Certificate Authority that signed any Server certificate to be used with PCoIP in the Trusted Root certificate store.
2. Configure the agent to load certificates only from the Certificate Store. If the Personal store for the Local Machine is used, leave the CA Certificate store name unchanged with the value, “ROOT” (without the quotes), unless a different store location was used in step 1.

The resulting PCoIP Client will satisfy Security Tools such as port scanners.

If this 'Configure SSL connections' setting is disabled or not configured:

1. The endpoint will use certificates Certification Authority certificates from the machine account's “MY” store and Certification Authority certificates from the “ROOT” store.
2. The AES-128 cipher suite will be available."; 
        /// <summary>
        /// Two certificate store name labels and one checkbox label belong to
        /// PCoIPSessionNegotiationSSL_Policy. They share no name stem with it, so only their
        /// position ties them to that setting.
        /// </summary>
        public const string PCoIPCertificateStoreName_Part = @"Name of the Machine account's Certificate Store to search for a certificate:";
        public const string PCoIPCertificateCAStoreName_Part = @"Name of the Machine account's Certificate Store to search for a Certificate Authority's certificate:";
        public const string PCoIPCipherAES128_Part = @"Enforce AES-256 or stronger ciphers for SSL connection negotiation";

        public const string PCoIPEncryption_Policy = @"Configure PCoIP session encryption algorithms";
        /// <summary>
        /// The rule that at least one algorithm stays enabled is stated here and again in
        /// PCoIPEncryption_Text, but it is not checked in this class. Doubled quotes around
        /// "Configure SSL Connections" produce ordinary quote marks in the value.
        /// </summary>
        public const string PCoIPEncryption_Explain = @"Controls the encryption algorithms advertised by the PCoIP endpoint during session negotiation.

Checking one of the check boxes disables the associated encryption algorithm. You must enable at least one algorithm.

This setting applies to both agent and client. The endpoints negotiate the actual session encryption algorithm that is used. If FIPS140-2 approved mode is enabled, the Disable AES-128-GCM encryption value is always overridden so that AES-128-GCM encryption is enabled.

If the overall ""Configure SSL Connections"" is disabled or not configured, both the Salsa20-256round12 and AES-128-GCM algorithms are available for negotiation by this endpoint.

Supported encryption algorithms, in order of preference, are SALSA20/12-256, AES-GCM-128, and AES-GCM-256. By default, all supported encryption algorithms are available for negotiation by this endpoint. 

If both endpoints are configured to support all 3 algorithms and the connection does not use a Security Gateway (SG), the SALSA20 algorithm will be negotiated and used.  However if the connection uses a SG then SALSA20 is automatically disabled and AES128 will be negotiated and used. If either endpoint or the SG disables SALSA20 and either endpoint disables AES128, then AES256 will be negotiated and used."; 
        public const string PCoIPEncryption_Text = @"At least one encryption algorithm must be enabled. (See Explain)";
        /// <summary>
        /// There is one checkbox label per algorithm, in the same order as the preference list in
        /// the help text: Salsa20, then AES-128, then AES-256.
        /// </summary>
        public const string PCoIPDisableSalsa20256Round12_Part = @"Disable Salsa20-256-round12 encryption";
        public const string PCoIPDisableAes128Gcm_Part = @"Disable AES-128-GCM encryption";
        public const string PCoIPDisableAes256Gcm_Part = @"Disable AES-256-GCM encryption";

        public const string PCoIPUdpClient_Policy = @"Configure the Client PCoIP UDP port";
        /// <summary>
        /// Worked from the text's example, a base port of 50002 with a range of 64 spans 50002
        /// through 50066. Counting the base port, that is 65 candidate ports.
        /// </summary>
        public const string PCoIPUdpClient_Explain = @"Specifies the UDP client port that is used by software PCoIP clients, this can be manually configured or automatically determined by the client Operating System (OS). This setting applies to the client only.

To configure manually, enter both a UDP port and retry port range. The UDP port value specifies the base UDP port to use. The UDP port range value determines how many additional ports to try if the base port is not available. The range spans from the base port to the sum of the base port and port range. For example, if the base port is 50002 and the port range is 64, the range spans from 50002 to 50066. By default, the base port is 50002 and the port range is 64.

Checking 'Allow OS to automatically determine UDP port' instructs the client OS to ignore the manually set values and automatically choose a UDP port not in use by other programs.";
        /// <summary>
        /// These are the labels for the base port, the retry range size and a checkbox. According
        /// to the help text, checking the box makes the two manual values ignored.
        /// </summary>
        public const string PCoIPUdpport_Text = @"Set a UDP port and the size of the retry range.";
        public const string PCoIPUdpport_Part = @"Choose a UDP port:";
        public const string PCoIPUdpportRange_Part = @"Set the size of the retry port range:";
        public const string PCoIPUdpportClientBindToPort_Part = @"Allow OS to automatically determine UDP port";

        public const string PCoIPVchan_Policy = @"Configure PCoIP virtual channels";
        /// <summary>
        /// Because the literal is verbatim, the escaping example awk\|ward\channel appears with its
        /// backslashes exactly as typed, with no doubling. The vertical bars used as separators are
        /// likewise plain characters. The limit of 15 channels is stated here but not enforced in
        /// this class.
        /// </summary>
        public const string PCoIPVchan_Explain = @"Specifies the virtual channels that can and cannot operate over PCoIP sessions. This setting also determines whether to disable clipboard processing on the PCoIP host.

Virtual channels that are used in PCoIP sessions must appear on the virtual channel authorization list. Virtual channels that appear in the unauthorized virtual channel list cannot be used in PCoIP sessions.

You can specify a maximum of 15 virtual channels for use in PCoIP sessions.

Separate multiple channel names with the vertical bar (|) character. Forexample, the virtual channel authorization string to allow the mksvchan and vdp_rdpvcbridge virtual channels is mksvchan|vdp_vdpvcbridge.

If a channel name contains the vertical bar or backslash (\) character, insert a backslash character before it. For example, type the channel name awk|ward\channel as awk\|ward\channel.

When the authorized virtual channel list is empty, all virtual channels are disallowed. When the unauthorized virtual channel list is empty, all virtual channels are allowed.

The virtual channels setting applies to both agent and client. Virtual channels must be enabled on both agent and client for virtual channels to be used.

The virtual channels setting provides a separate check box that allows you to disable remote clipboard processing on the PCoIP host. This value applies to the agent only.

By default, all virtual channels are enabled, including clipboard processing."; 
        public const string PCoIPDisableVchan_Part = @"Virtual channel setting:";
        public const string PCoIPVchan_Text = @"See the Explain tab for string formats and examples.";
        /// <summary>
        /// These two hints refer to choices only by number. The numbers are part of the text and
        /// have no matching constants in this class.
        /// </summary>
        public const string PCoIPVchanAuthList_Text = @"The following setting is only required and applicable if 2 is selected.";
        public const string PCoIPVchanAuthList_Part = @"Enter the authorized virtual channel list:";
        public const string PCoIPVchanUnauthList_Text = @"The following setting is only required and applicable if 3 is selected.";
        public const string PCoIPVchanUnauthList_Part = @"Enter the unauthorized virtual channel list:";

        public const string PCoIPImageCaching_Policy = @"Configure PCoIP client image cache size policy";
        /// <summary>
        /// The range of 50 to 1024 MB and the 250 MB default appear in this text and again in the
        /// "(default 250 MB)" of PCoIPImageCachingCacheSizeMb_Part. Both are literals, so changing
        /// the stated default means editing both strings.
        /// </summary>
        public const string PCoIPImageCaching_Explain = @"Controls the size of the PCoIP client image cache. The client uses image caching to store portions of the display that were previously transmitted. Image caching reduces the amount of data that is retransmitted.

This setting applies only to Windows and Linux clients when View Client, View Agent, and View Connection Server are a View 5.0 or later release.

When this setting is not configured or disabled, PCoIP uses a default client image cache size of 250MB.

When you enable this setting, you can configure a client image cache size from a minimum of 50 MB to a maximum of 1024 MB. The default value is 250MB."; 
        public const string PCoIPImageCaching_Text = @"See the Explain tab for the explanation of image caching and values.";
        public const string PCoIPImageCachingCacheSizeMb_Part = @"Set the Image Cache Size in Megabytes (default 250 MB):";
        
        public const string PCoIPFipsMode_Policy = @"Enable the FIPS 140-2 approved mode of operation";
        /// <summary>
        /// The rule that FIPS mode overrides disabling AES-128-GCM is also stated in
        /// PCoIPEncryption_Explain. The two are independent literals, so the wording has to be kept
        /// matching by hand.
        /// </summary>
        public const string PCoIPFipsMode_Explain = @"Determines whether to use only FIPS 140-2 approved cryptographic algorithms and protocols to establish a remote PCoIP connection. Enabling this setting overrides the disabling of AES128-GCM encryption.

This setting applies to both agent and client. You can configure either endpoint or both endpoints to operate in FIPS mode. Configuring a single endpoint to operate in FIPS mode limits the encryption algorithms that are available for session negotiation.

FIPS mode is available for View 4.5 and later. For View 4.0.x and earlier, FIPS mode is not available, and configuring this setting has no effect. When this setting is disabled or not configured, FIPS mode is not used.

";

        public const string PCoIPTransportHdr_Policy = @"Configure the PCoIP transport header";
        /// <summary>
        /// The priority rule in this text resolves in order: the agent's value if it set one,
        /// otherwise the client's value, otherwise medium. For example, an undefined value on the
        /// agent and low on the client gives low.
        /// </summary>
        public const string PCoIPTransportHdr_Explain = @"Configures the PCoIP transport header. 

PCoIP transport header is a 32-bit long header which is added to all PCoIP UDP packets (only if the transport header is enabled/supported by both sides). PCoIP transport header allows network devices to make better prioritization/Qos decisions when dealing with network congestions. The transport header is enabled by default.  

The transport session priority determines the PCoIP session priority reported in the PCoIP Transport Header. Network devices make better prioritization/Qos decisions based on the specified transport session priority.  The transport session priority value is negotiated by the PCoIP agent and client.  If agent has specified a transport session priority value (high, medium, or low), then the session uses the agent specified session priority.  If only the client has specified a transport session priority (high, medium, or low), then the session uses the client specified session priority.  If neither agent nor client has specified a transport session priority (or specified 'undefined priority'), then the session uses/defaults to the medium session priority."; 
        /// <summary>
        /// This is the label for the priority choice. The choices themselves, high, medium, low and
        /// undefined, are named only inside the help text above.
        /// </summary>
        public const string PCoIPTransportSessionPriorityList_Text = @"Transport session priority";

        /// <summary>
        /// This title uses a regular literal rather than a verbatim one. With no backslashes or
        /// line breaks in it, the two forms give the same value.
        /// </summary>
        public const string PCoIPEventLogFilter_Policy = "Configure PCoIP event log verbosity";
        /// <summary>
        /// The verbosity range of 0 to 3 and the default of 2 appear here and again in the "(2 for
        /// default)" of PCoIPEventLogFilter_Part.
        /// </summary>
        public const string PCoIPEventLogFilter_Explain = @"This policy enables the configuration of the PCoIP event log verbosity ranging from 0 (least verbose) to 3 (most verbose).

When this policy is Disabled or Not Configured, the default event log verbosity setting is 2.  When this policy is Configured, the setting controls the verbosity level as described above.

When this setting is modified during an active PCoIP session, it will take effect immediately.";
        public const string PCoIPEventLogFilter_Text = @"See the Explain tab for example values.";
        public const string PCoIPEventLogFilter_Part = @"Set the event log verbosity value (2 for default):";

        public const string PCoIPEventCleanLogFilesTime_Policy = @"Configure PCoIP event log cleanup by time in days";
        /// <summary>
        /// By the rule in this text, a value of 7 deletes log files older than 7 days once at
        /// session start, and 0 turns time-based cleanup off. The default of 7 is repeated in the
        /// input label below.
        /// </summary>
        public const string PCoIPEventCleanLogFilesTime_Explain = @"This policy enables the configuration of the PCoIP event log cleanup by time in days.

When this policy is Configured, the setting controls the log file cleanup by time in days, i.e for a non-zero setting of n, log files older than n days will be automatically (and silently) deleted; a setting of 0 indicates no file cleanup by time. When this policy is Disabled or Not Configured, the default event log cleanup by time in days setting is 7.  

The log file cleanup is performed once at session startup; any change to the setting will not be applied until the next session.";
        public const string PCoIPEventCleanLogFilesTime_Text = @"See the Explain tab for example values.";
        /// <summary>
        /// The input label is split across two constants. _Part ends mid-sentence with "for no" and
        /// _Part2 supplies "cleanup by time):", so the label reads as a sentence only when both are
        /// shown, _Part first.
        /// </summary>
        public const string PCoIPEventCleanLogFilesTime_Part = @"Set the event log cleanup by time value in days (7 default, 0 for no";
        public const string PCoIPEventCleanLogFilesTime_Part2 = @"cleanup by time):";

        public const string PCoIPEventCleanLogFilesSize_Policy = @"Configure PCoIP event log cleanup by size in MB";
        /// <summary>
        /// By this text, a value of m deletes log files larger than m MB at session start, and 0
        /// turns size-based cleanup off. For example, the default of 100 removes files over 100 MB.
        /// </summary>
        public const string PCoIPEventCleanLogFilesSize_Explain = @"This policy enables the configuration of the PCoIP event log cleanup by size in MB.

When this policy is Configured, the setting controls the log file cleanup by size in MB, i.e for a non-zero setting of m, log files larger than m MB will be automatically (and silently) deleted; a setting of 0 indicates no file cleanup by size. When this policy is Disabled or Not Configured, the default event log cleanup by size in MB setting is 100.  

The log file cleanup is performed once at session startup; any change to the setting will not be applied until the next session.";
        public const string PCoIPEventCleanLogFilesSize_Text = @"See the Explain tab for example values.";
        /// <summary>
        /// The same split as the time-based labels applies here: _Part ends at "for no" and _Part2
        /// finishes the sentence with "cleanup by size):".
        /// </summary>
        public const string PCoIPEventCleanLogFilesSize_Part = @"Set the event log cleanup by size value in MB (100 default, 0 for no";
        public const string PCoIPEventCleanLogFilesSize_Part2 = @"cleanup by size):";
        #endregion PCoIP Definitions

    }
}
