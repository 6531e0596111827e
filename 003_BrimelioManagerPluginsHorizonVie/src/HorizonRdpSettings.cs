/*
 * Models the client RDP policy options as one serializable object whose properties carry two kinds
 * of metadata: property-grid metadata (category, display name, description, default) and a
 * RegistryValueInfo attribute naming each registry value. KeyPath supplies the fixed registry key
 * those values belong to, and enum and size properties additionally declare a DWORD kind. Equality
 * walks every setting declared in this class one by one and stops at the first mismatch. The
 * ICustomTypeDescriptor members feed a property grid: they pass most queries straight to
 * TypeDescriptor, and while AudioRedirectionEnable is false they drop AudioRedirectionMode from
 * the property list.
 */
using DynamicAccess.ComponentModel;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
    /// <summary>
    /// Marks the type for runtime serialization, which takes in the protected backing fields and
    /// the compiler-generated fields of the auto-properties alike. The attribute that follows
    /// registers DA_TypeDescriptionProvider for this class with TypeDescriptor.
    /// </summary>
    [Serializable]
    [TypeDescriptionProvider( typeof( DA_TypeDescriptionProvider ) )]
    public class HorizonRdpSettings : HorizonSettingsBase, IEquatable<HorizonRdpSettings>, ICustomTypeDescriptor
    {
        /// <summary>
        /// Full registry path with the hive included, written as a verbatim string so the
        /// backslashes stay literal. It is the only value KeyPath ever returns.
        /// </summary>
        private const string KeyName = @"HKEY_LOCAL_MACHINE\Software\Policies\VMware, Inc.\VMware VDM\Client\RDP Settings";

        /// <summary>
        /// Hidden from the property grid and marked read-only, so the key path is never offered for
        /// editing. It overrides the base member and always returns KeyName, whatever the instance
        /// holds.
        /// </summary>
        [Browsable( false )]
        [ReadOnly( true )]
        public override string KeyPath
        {
            get { return KeyName; }
        }

        #region color depth
        /// <summary>
        /// Initialised to the same member named in DefaultValue, so a freshly built object already
        /// holds the declared default and the grid shows it as unchanged. Every explicit field
        /// below that starts as true follows the same pairing.
        /// </summary>
        protected ColorDepth colorDepth = ColorDepth.ThirtyTwoBit;
        /// <summary>
        /// EnumAsInt32 together with the DWord kind declares that the enum is written as its
        /// integer value rather than as text. The same two settings recur on every enum-typed
        /// property in this class.
        /// </summary>
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "ColorDepth", EnumAsInt32 = true, ValueKind = RegistryValueKind.DWord )]
        [DisplayName( "Color depth" )]
        [Description( "Determines the color depth of the remote desktop.\r\n" +
            "\r\n" +
            "For 24 bit Windows XP systems, ensure that the Limit Maximum Color Depth policy in " +
            "Computer Configuration/Administrative Templates/Windows Components/Terminal Services " +
            "is Enabled and 24 bit." )]
        [DefaultValue( ColorDepth.ThirtyTwoBit )]
        [Browsable( true )]
        public ColorDepth ColorDepth
        {
            get { return colorDepth; }
            // Plain store with no validation; any member of the enum, or any integer cast to it,
            // is kept as given.
            set { colorDepth = value; }
        }
        #endregion

        #region desktop background
        /// <summary>
        /// An auto-property starts at false, which matches DefaultValue(false), so no explicit
        /// field is needed. The grid label names the feature, but the stored bool and the registry
        /// value name are both in the Disable form, and no inversion happens anywhere in this
        /// class.
        /// </summary>
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "DisableWallpaper" )]
        [DisplayName( "Desktop background" )]
        [Description( "Determines if the desktop background is displayed when clients connect to the remote desktop." )]
        [DefaultValue( false )]
        [Browsable( true )]
        public bool DisableWallpaper { get; set; }
        #endregion

        #region show contents of window while dragging
        /// <summary>
        /// Same Disable-form pattern as DisableWallpaper: it starts false and is stored without
        /// inversion under a positively worded label.
        /// </summary>
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "DisableFullWindowDrag" )]
        [DisplayName( "Show contents of window while dragging" )]
        [Description( "Determines if folder contents are displayed when users drag a folder to a new location." )]
        [DefaultValue( false )]
        [Browsable( true )]
        public bool DisableFullWindowDrag { get; set; }
        #endregion

        #region menu and window animation
        /// <summary>
        /// Same Disable-form pattern: false by default, kept as given, and compared as-is in
        /// Equals.
        /// </summary>
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "DisableMenuAnimations" )]
        [DisplayName( "Menu and window animation" )]
        [Description( "Determines how menus and windows behave when clients connect to the remote computer." )]
        [DefaultValue( false )]
        [Browsable( true )]
        public bool DisableMenuAnimations { get; set; }
        #endregion

        #region themes
        /// <summary>
        /// Same Disable-form pattern: false by default and stored without inversion.
        /// </summary>
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "DisableTheming" )]
        [DisplayName( "Themes" )]
        [Description( "Determines if themes are displayed when clients connect to the remote desktop." )]
        [DefaultValue( false )]
        [Browsable( true )]
        public bool DisableTheming { get; set; }
        #endregion

        #region cursor shadow
        /// <summary>
        /// Same Disable-form pattern: false by default and stored without inversion.
        /// </summary>
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "DisableCursorShadow" )]
        [DisplayName( "Cursor shadow" )]
        [Description( "Determines if a shadow is displayed under the cursor on the remote desktop." )]
        [DefaultValue( false )]
        [Browsable( true )]
        public bool DisableCursorShadow { get; set; }
        #endregion

        #region font smoothing
        /// <summary>
        /// Explicit field initialised to true. An auto-property without an initialiser would start
        /// at false and disagree with DefaultValue(true).
        /// </summary>
        protected bool fontSmoothing = true;
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "FontSmoothing" )]
        [DisplayName( "Font smoothing" )]
        [Description( "(Windows Vista or later) Determines if anti-aliasing is applied to the fonts on " +
        "the remote desktop." )]
        [DefaultValue( true )]
        [Browsable( true )]
        public bool FontSmoothing
        {
            get { return fontSmoothing; }
            set { fontSmoothing = value; }
        }
        #endregion

        #region desktop composition
        /// <summary>
        /// Starts true so that the initial value equals DefaultValue(true) and the grid reports the
        /// setting as unmodified on a new object.
        /// </summary>
        protected bool desktopComposition = true;
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "DesktopComposition" )]
        [DisplayName( "Desktop composition" )]
        [Description(
        "(Windows Vista or later) Determines if desktop composition is enabled on the remote " +
        "desktop.\r\n" +
        "\r\n" +
        "When desktop composition is enabled, individual windows no longer draw directly to the " +
        "screen or primary display device as they did in previous versions of Microsoft Windows. " +
        "Instead, their drawing is redirected to off-screen surfaces in video memory, which are " +
        "then rendered into a desktop image and presented on the display." )]
        [DefaultValue( true )]
        [Browsable( true )]
        public bool DesktopComposition
        {
            get { return desktopComposition; }
            set { desktopComposition = value; }
        }
        #endregion

        #region audio redirection enable
        /// <summary>
        /// Drives which properties the grid sees, because GetProperties keeps AudioRedirectionMode
        /// only while this is true. RefreshProperties.All makes the grid fetch the property list
        /// again after this value changes, so toggling it hides or shows the mode row at once.
        /// PolicyStateConverter is the converter the grid uses to display and parse this bool.
        /// </summary>
        protected bool audioRedirectionEnable = true;
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "AudioRedirectionEnable" )]
        [DisplayName( "Audio redirection" )]
        [Description(
        "Determines how audio information is channelled when played on the remote desktop. When " +
        "this property is enabled, the available settings are:\r\n" +
        "\r\n" +
        "  * Disable Audio - no audio\r\n" +
        "  * Play in VM (needed for VoIP USB support) - audio plays within the remote desktop " +
        "(requires a shared USB audio device to provide sound on the client)\r\n" +
        "  * Redirect to client - audio is redirected to the client. This is the default mode.\r\n" +
        "\r\n" +
        "Note: This property only applies to RDP audio — audio that is redirected via MMR will " +
        "play in the client." )]
        [DefaultValue( true )]
        [Browsable( true )]
        [TypeConverter( typeof( PolicyStateConverter ) )]
        [RefreshProperties( RefreshProperties.All )]
        public bool AudioRedirectionEnable
        {
            get { return audioRedirectionEnable; }
            set { audioRedirectionEnable = value; }
        }
        #endregion

        #region audio redirection mode
        /// <summary>
        /// No initialiser, so the field starts at the enum's zero value. Whether that equals the
        /// declared default RedirectToClient depends on the enum's numbering. While hidden from the
        /// grid the mode is still stored and still compared in Equals, so a value chosen before
        /// turning redirection off is kept if it is turned back on.
        /// </summary>
        protected AudioRedirectionMode audioRedirectionMode;
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "AudioRedirectionMode", EnumAsInt32 = true, ValueKind = RegistryValueKind.DWord )]
        [DisplayName( "    Audio redirection mode" )]
        [Description(
        "Determines how audio information is channelled when played on the remote desktop. When " +
        "this property is enabled, the available settings are:\r\n" +
        "\r\n" +
        "  * Disable Audio - no audio\r\n" +
        "  * Play in VM (needed for VoIP USB support) - audio plays within the remote desktop " +
        "(requires a shared USB audio device to provide sound on the client)\r\n" +
        "  * Redirect to client - audio is redirected to the client. This is the default mode.\r\n" +
        "\r\n" +
        "Note: This property only applies to RDP audio — audio that is redirected via MMR will " +
        "play in the client." )]
        [DefaultValue( AudioRedirectionMode.RedirectToClient )]
        [Browsable( true )]
        public AudioRedirectionMode AudioRedirectionMode
        {
            get { return audioRedirectionMode; }
            set { audioRedirectionMode = value; }
        }
        #endregion

        #region redirect drives
        /// <summary>
        /// Auto-property starting false, in step with its DefaultValue.
        /// </summary>
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "RedirectDrives" )]
        [DisplayName( "Redirect drives" )]
        [Description( "Determines if local disk drives are automatically redirected when clients connect to the remote " +
        "computer." )]
        [DefaultValue( false )]
        [Browsable( true )]
        public bool RedirectDrives { get; set; }
        #endregion

        #region redirect printers
        /// <summary>
        /// Explicit field initialised to true to match DefaultValue(true), unlike the
        /// auto-properties that start false.
        /// </summary>
        protected bool redirectPrinters = true;
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "RedirectPrinters" )]
        [DisplayName( "Redirect printers" )]
        [Description( "Determines if local printers are automatically redirected when clients connect to the remote " +
        "desktop." )]
        [DefaultValue( true )]
        [Browsable( true )]
        public bool RedirectPrinters
        {
            get { return redirectPrinters; }
            set { redirectPrinters = value; }
        }
        #endregion

        #region redirect serial ports
        /// <summary>
        /// The property and the registry value name say Ports while the grid label says serial
        /// ports. The auto-property starts false, which matches its default.
        /// </summary>
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "RedirectPorts" )]
        [DisplayName( "Redirect serial ports" )]
        [Description( "Determines if local COM ports are automatically redirected when clients connect to the remote " +
        "desktop." )]
        [DefaultValue( false )]
        [Browsable( true )]
        public bool RedirectPorts { get; set; }
        #endregion

        #region redirect smart cards
        /// <summary>
        /// Starts true, matching DefaultValue(true).
        /// </summary>
        protected bool redirectSmartcards = true;
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "RedirectSmartcards" )]
        [DisplayName( "Redirect smart cards" )]
        [Description( "Determines if local smart cards are automatically redirected when clients connect to the remote " +
        "desktop." )]
        [DefaultValue( true )]
        [Browsable( true )]
        public bool RedirectSmartcards
        {
            get { return redirectSmartcards; }
            set { redirectSmartcards = value; }
        }
        #endregion

        #region redirect clipboard
        /// <summary>
        /// Starts true, matching DefaultValue(true).
        /// </summary>
        protected bool redirectClipboard = true;
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "RedirectClipboard" )]
        [DisplayName( "Redirect clipboard" )]
        [Description( "This setting determines if local clipboard information will be automatically redirected when " +
        "clients connect to the remote desktop." )]
        [DefaultValue( true )]
        [Browsable( true )]
        public bool RedirectClipboard
        {
            get { return redirectClipboard; }
            set { redirectClipboard = value; }
        }
        #endregion

        #region redirect plug and play devices
        /// <summary>
        /// Auto-property starting false, matching its DefaultValue.
        /// </summary>
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "RedirectPlugAndPlayDevices" )]
        [DisplayName( "Redirect supported plug-and-play devices" )]
        [Description( "Determines if local plug-and-play and point-of-sale devices are automatically redirected when " +
        "clients connect to the remote desktop. This is distinct from the redirection managed by " +
        "the USB Redirection component of View Agent." )]
        [DefaultValue( false )]
        [Browsable( true )]
        public bool RedirectPlugAndPlayDevices { get; set; }
        #endregion

        #region shadow bitmaps
        /// <summary>
        /// Auto-property starting false, matching its DefaultValue. Nothing in this class reacts to
        /// full-screen mode, which is mentioned only in the description text.
        /// </summary>
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "ShadowBitmap" )]
        [DisplayName( "Shadow bitmaps" )]
        [Description( "Determines if shadow bitmaps should be used.\r\n" +
        "\r\n" +
        "Note: Shadow bitmaps are always disabled in full-screen mode, therefore this property has no effect when in full-screen mode." )]
        [DefaultValue( false )]
        [Browsable( true )]
        public bool ShadowBitmap { get; set; }
        #endregion

        #region bitmap caching / cache persistence active
        /// <summary>
        /// Auto-property starting false, matching its DefaultValue.
        /// </summary>
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "CachePersistenceActive" )]
        [DisplayName( "Bitmap caching / cache persistence active" )]
        [Description( "Determines if persistent bitmap caching should be used. Persistent caching " +
        "can improve performance but requires additional disk space." )]
        [DefaultValue( false )]
        [Browsable( true )]
        public bool CachePersistenceActive { get; set; }
        #endregion

        #region enable compression
        /// <summary>
        /// Starts true, matching DefaultValue(true).
        /// </summary>
        protected bool enableCompression = true;
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "EnableCompression" )]
        [DisplayName( "Enable compression" )]
        [Description( "Determines if the compression of RDP data is used, and is enabled by default." )]
        [DefaultValue( true )]
        [Browsable( true )]
        public bool EnableCompression
        {
            get { return enableCompression; }
            set { enableCompression = value; }
        }
        #endregion

        #region keyboard hook mode
        /// <summary>
        /// Like the audio mode, this has no initialiser and so starts at the enum's zero value.
        /// Whether that is ApplyLocally, the declared default, depends on the enum's numbering.
        /// </summary>
        protected KeyboardHookMode keyboardHookMode;
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "KeyboardHookMode", EnumAsInt32 = true, ValueKind = RegistryValueKind.DWord )]
        [DisplayName( "Windows key combination redirection" )]
        [Description( "Determines where Windows key combinations are applied." )]
        [DefaultValue( KeyboardHookMode.ApplyLocally )]
        [Browsable( true )]
        public KeyboardHookMode KeyboardHookMode
        {
            get { return keyboardHookMode; }
            set { keyboardHookMode = value; }
        }
        #endregion

        #region enable credential security service provider
        /// <summary>
        /// Starts true, matching DefaultValue(true). The conditions in the description are not
        /// checked in this class.
        /// </summary>
        protected bool enableCredSspSupport = true;
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "EnableCredSspSupport" )]
        [DisplayName( "Enable Credential Security Service Provider" )]
        [Description( "Specifies whether the View desktop connection uses Network Level " +
        "Authentication (NLA). " +
        "In Windows Vista, remote desktop connections require NLA by default." +
        "\r\n" +
        "\r\n" +
        "If the guest operating system requires NLA for remote desktop connections, you must " +
        "enable this setting or View Client will not be able to connect to the View desktop." +
        "\r\n" +
        "\r\n" +
        "In addition to enabling this setting, you must also verify that the following conditions " +
        "are met:" +
        "\r\n" +
        "   1) Both the client and guest operating systems support NLA." +
        "\r\n" +
        "   2) Direct client connections are enabled for the View Connection Server instance. " +
        "Tunneled connections are not supported with NLA." )]
        [DefaultValue( true )]
        [Browsable( true )]
        public bool EnableCredSspSupport
        {
            get { return enableCredSspSupport; }
            set { enableCredSspSupport = value; }
        }
        #endregion

        #region bitmapCache size
        /// <summary>
        /// Plain int written with the DWord kind, starting at 0 to match DefaultValue(0). The
        /// setter keeps any int, including negatives. The scaling by bytes per pixel described in
        /// the text is not computed here. For example, 100 KB at a 2-byte-per-pixel depth would
        /// mean a 200 KB cache, but the stored value remains 100.
        /// </summary>
        protected int bitmapCacheSize;
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "BitmapCacheSize", ValueKind = RegistryValueKind.DWord )]
        [DisplayName( "In-memory bitmap cache size in KB for 8bpp bitmaps" )]
        [Description( "Specifies the size, in kilobytes, of the RAM bitmap cache to use for the 8 bits " +
        "per pixel color setting. If ScaleBitmapCachesByBPP is true (default), this cache size will be multiplied by " +
        "the bytes per pixel to determine the actual RAM cache size.\r\n" +
        "\r\n" +
        "When this property is enabled, enter a size in KB." )]
        [DefaultValue( 0 )]
        [Browsable( true )]
        public int BitmapCacheSize
        {
            get { return bitmapCacheSize; }
            set { bitmapCacheSize = value; }
        }
        #endregion

        #region bitmapVirtualCacheSize
        /// <summary>
        /// The setter stores any int. The 1 to 32 range stated in the description is not checked in
        /// this class, and the field starts at 0 to match DefaultValue(0).
        /// </summary>
        protected int bitmapVirtualCacheSize;
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "BitmapVirtualCacheSize", ValueKind = RegistryValueKind.DWord )]
        [DisplayName( "Bitmap cache file size in MB for 8bpp bitmaps" )]
        [Description( "Specifies the size, in megabytes, of the persistent bitmap cache file to use for " +
        "the 8 bits per pixel color setting.\r\n" +
        "\r\n" +
        "When this property is enabled, enter a file size in MB. The valid values are 1 to 32 inclusive." )]
        [DefaultValue( 0 )]
        [Browsable( true )]
        public int BitmapVirtualCacheSize
        {
            get { return bitmapVirtualCacheSize; }
            set { bitmapVirtualCacheSize = value; }
        }
        #endregion

        #region bitmapVirtualCache16BppSize
        /// <summary>
        /// Same shape as the 8 bpp file size: a DWord int that starts at 0, with no range check on
        /// assignment.
        /// </summary>
        protected int bitmapVirtualCache16BppSize;
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "BitmapVirtualCache16BppSize", ValueKind = RegistryValueKind.DWord )]
        [DisplayName( "Bitmap cache file size in MB for 16bpp bitmaps" )]
        [Description( "Specifies the size, in megabytes, of the persistent bitmap cache file to use for " +
        "the 15/16 bits per pixel color setting.\r\n" +
        "\r\n" +
        "When this property is enabled, enter a file size in MB. The valid values are 1 to 32 inclusive." )]
        [DefaultValue( 0 )]
        [Browsable( true )]
        public int BitmapVirtualCache16BppSize
        {
            get { return bitmapVirtualCache16BppSize; }
            set { bitmapVirtualCache16BppSize = value; }
        }
        #endregion

        #region bitmapVirtualCache24BppSize
        /// <summary>
        /// Same shape as the other file sizes: a DWord int that starts at 0, with no range check on
        /// assignment.
        /// </summary>
        protected int bitmapVirtualCache24BppSize;
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "BitmapVirtualCache24BppSize", ValueKind = RegistryValueKind.DWord )]
        [DisplayName( "Bitmap cache file size in Mb for 24bpp bitmaps" )]
        [Description( "Specifies the size, in megabytes, of the persistent bitmap cache file to use for " +
        "the 24 bits per pixel color setting.\r\n" +
        "\r\n" +
        "When this property is enabled, enter a file size in MB. The valid values are 1 to 32 inclusive." )]
        [DefaultValue( 0 )]
        [Browsable( true )]
        public int BitmapVirtualCache24BppSize
        {
            get { return bitmapVirtualCache24BppSize; }
            set { bitmapVirtualCache24BppSize = value; }
        }
        #endregion

        #region bitmapVirtualCache32BppSize
        /// <summary>
        /// Same shape as the other file sizes: a DWord int that starts at 0, with no range check on
        /// assignment.
        /// </summary>
        protected int bitmapVirtualCache32BppSize;
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "BitmapVirtualCache32BppSize", ValueKind = RegistryValueKind.DWord )]
        [DisplayName( "Bitmap cache file size in MB for 32bpp bitmaps" )]
        [Description( "Specifies the size, in megabytes, of the persistent bitmap cache file to use for " +
        "the 32 bits per pixel color setting.\r\n" +
        "\r\n" +
        "When this property is enabled, enter a file size in MB. The valid values are 1 to 32 inclusive." )]
        [DefaultValue( 0 )]
        [Browsable( true )]
        public int BitmapVirtualCache32BppSize
        {
            get { return bitmapVirtualCache32BppSize; }
            set { bitmapVirtualCache32BppSize = value; }
        }
        #endregion

        #region enable RDP auto-reconnect
        /// <summary>
        /// Auto-property starting false, matching its DefaultValue. The tunnel interaction in the
        /// description is not modelled here.
        /// </summary>
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "EnableAutoReconnect" )]
        [DisplayName( "Enable RDP Auto-Reconnect" )]
        [Description( "Specifies whether to allow the RDP client component to attempt to reconnect " +
        "automatically to a desktop in the event of an RDP protocol connection failure. " +
        "This setting is disabled by default. This setting has no effect when the " +
        "\"Use secure tunnel connection to desktop\" option is enabled." )]
        [DefaultValue( false )]
        [Browsable( true )]
        public bool EnableAutoReconnect { get; set; }
        #endregion

        #region redirect audio capture
        /// <summary>
        /// Auto-property starting false, matching its DefaultValue.
        /// </summary>
        [Category( "RDP Settings" )]
        [RegistryValueInfo( "RedirectAudioCapture" )]
        [DisplayName( "Enable audio capture redirection" )]
        [Description( "Specifies whether the default audio input device is redirected from the client " +
        "to the remote session. The default is off." )]
        [DefaultValue( false )]
        [Browsable( true )]
        public bool RedirectAudioCapture { get; set; }
        #endregion

        /// <summary>
        /// Both constructors only forward to the base. Field initialisers run before the base
        /// constructor in either case, so every setting starts at the value given above.
        /// </summary>
        public HorizonRdpSettings() : base() { }
        /// <summary>
        /// Passes uid to the base constructor unchanged; nothing in this class reads it afterwards.
        /// </summary>
        public HorizonRdpSettings( int uid ) : base( uid ) { }

        #region public bool Equals( object obj )
        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current
        /// <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current
        /// <see cref="T:System.Object"/>.</param>
        /// <returns> 
        /// true if the specified <see cref="T:System.Object"/> is equal to the current
        /// <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override bool Equals( object obj )
        {
            // A null argument is never equal to an existing instance.
            if ( obj == null )
            {
                return false;
            }

            // The as cast yields null for any object that is not a HorizonRdpSettings or a
            // subclass, so other types compare unequal instead of throwing.
            HorizonRdpSettings p = obj as HorizonRdpSettings;
            // The cast to object makes this a reference test, so the null check does not go
            // through the overloaded operator ==.
            if ( (object) p == null )
            {
                return false;
            }

            // Return true if the fields match:
            return Equals( p );
        }
        #endregion // public bool Equals( object obj )

        #region public bool Equals( HorizonRdpSettings other )
        /// <summary>
        /// Determines whether the specified <see cref="HorizonRdpSettings"/> is equal to the
        /// current <see cref="HorizonRdpSettings"/>.
        /// </summary>
        /// <param name="other">The <see cref="HorizonRdpSettings"/> to compare with the current
        /// <see cref="HorizonRdpSettings"/>.</param>
        /// <returns> 
        /// true if the specified <see cref="HorizonRdpSettings"/> is equal to the current
        /// <see cref="HorizonRdpSettings"/>; otherwise, false.
        /// </returns>
        public bool Equals( HorizonRdpSettings other )
        {
            // This goes through the overloaded operator ==. For a null other,
            // ReferenceEquals(null, null) is true, the operator returns true, and Equals returns
            // false. For a non-null other, the operator returns false at its one-side-null test
            // without calling Equals, so the two never recurse into each other.
            if ( other == null )
            {
                return false;
            }

            // Each nested if compares one property with its counterpart, and the first mismatch
            // skips all remaining checks so control falls to the final return false. Only the
            // properties declared in this class are compared, and the base class is not consulted.
            // For example, two objects that differ only in RedirectClipboard pass every test down
            // to the clipboard check, fail there and return false.
            if ( ColorDepth.Equals( other.ColorDepth ) )
            {
                if ( DisableWallpaper.Equals( other.DisableWallpaper ) )
                {
                    if ( DisableFullWindowDrag.Equals( other.DisableFullWindowDrag ) )
                    {
                        if ( DisableMenuAnimations.Equals( other.DisableMenuAnimations ) )
                        {
                            if ( DisableTheming.Equals( other.DisableTheming ) )
                            {
                                if ( DisableCursorShadow.Equals( other.DisableCursorShadow ) )
                                {
                                    if ( FontSmoothing.Equals( other.FontSmoothing ) )
                                    {
                                        if ( DesktopComposition.Equals( other.DesktopComposition ) )
                                        {
                                            // The enable flag and the mode are tested together.
                                            // The mode is compared even when redirection is off,
                                            // so two objects with audio redirection disabled but
                                            // different stored modes are unequal although the grid
                                            // shows them alike.
                                            if ( AudioRedirectionEnable.Equals( other.AudioRedirectionEnable ) && AudioRedirectionMode.Equals( other.AudioRedirectionMode ) )
                                            {
                                                if ( RedirectDrives.Equals( other.RedirectDrives ) )
                                                {
                                                    if ( RedirectPrinters.Equals( other.RedirectPrinters ) )
                                                    {
                                                        if ( RedirectPorts.Equals( other.RedirectPorts ) )
                                                        {
                                                            if ( RedirectSmartcards.Equals( other.RedirectSmartcards ) )
                                                            {
                                                                if ( RedirectClipboard.Equals( other.RedirectClipboard ) )
                                                                {
                                                                    if ( RedirectPlugAndPlayDevices.Equals( other.RedirectPlugAndPlayDevices ) )
                                                                    {
                                                                        if ( ShadowBitmap.Equals( other.ShadowBitmap ) )
                                                                        {
                                                                            if ( CachePersistenceActive.Equals( other.CachePersistenceActive ) )
                                                                            {
                                                                                // Bool comparisons through Equals behave the same as
                                                                                // ==; each one here is a straight value match.
                                                                                if ( EnableCompression.Equals( other.EnableCompression ) )
                                                                                {
                                                                                    if ( KeyboardHookMode.Equals( other.KeyboardHookMode ) )
                                                                                    {
                                                                                        if ( EnableCredSspSupport.Equals( other.EnableCredSspSupport ) )
                                                                                        {
                                                                                            // The five cache sizes are compared as raw ints, so
                                                                                            // 0 and any out-of-range number count as distinct
                                                                                            // values like any other.
                                                                                            if ( BitmapCacheSize.Equals( other.BitmapCacheSize ) )
                                                                                            {
                                                                                                if ( BitmapVirtualCacheSize.Equals( other.BitmapVirtualCacheSize ) )
                                                                                                {
                                                                                                    if ( BitmapVirtualCache16BppSize.Equals( other.BitmapVirtualCache16BppSize ) )
                                                                                                    {
                                                                                                        if ( BitmapVirtualCache24BppSize.Equals( other.BitmapVirtualCache24BppSize ) )
                                                                                                        {
                                                                                                            if ( BitmapVirtualCache32BppSize.Equals( other.BitmapVirtualCache32BppSize ) )
                                                                                                            {
                                                                                                                if ( EnableAutoReconnect.Equals( other.EnableAutoReconnect ) )
                                                                                                                {
                                                                                                                    // The innermost test supplies the result directly,
                                                                                                                    // because reaching it means every earlier property
                                                                                                                    // matched.
                                                                                                                    return RedirectAudioCapture.Equals( other.RedirectAudioCapture );
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached whenever any comparison above fails.
            return false;
        }
        #endregion // public bool Equals( HorizonRdpSettings other )

        #region public static bool operator ==( HorizonRdpSettings a, HorizonRdpSettings b )
        /// <summary>
        /// == operator
        /// </summary>
        /// <param name="a"> "a" value </param>
        /// <param name="b"> "b" value </param>
        /// <returns> equality value </returns>
        public static bool operator ==( HorizonRdpSettings a, HorizonRdpSettings b )
        {
            // If both are null, or both are same instance, return true.
            if ( ReferenceEquals( a, b ) )
            {
                // Covers both-null and same-instance in one test, and short-circuits before any
                // property comparison.
                return true;
            }

            // If one is null, but not both, return false.
            if ( (object) a == null || (object) b == null )
            {
                // Exactly one side is null at this point, because both-null was handled above. The
                // object casts keep this test from re-entering the operator.
                return false;
            }

            // Return true if the fields match:
            return a.Equals( b );
        }
        #endregion // public static bool operator ==( HorizonRdpSettings a, HorizonRdpSettings b )

        #region public static bool operator !=( HorizonRdpSettings a, HorizonRdpSettings b )
        /// <summary>
        /// != operator
        /// </summary>
        /// <param name="a"> "a" value </param>
        /// <param name="b"> "b" value </param>
        /// <returns> non-equality value </returns>
        public static bool operator !=( HorizonRdpSettings a, HorizonRdpSettings b )
        {
            // Defined as the negation of ==, so the null rules carry over: null != null is false,
            // and an instance compared with null gives true.
            return !( a == b );
        }
        #endregion // public static bool operator !=( HorizonRdpSettings a, HorizonRdpSettings b )

        #region public override int GetHashCode()
        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode()
        {
            // The hash is whatever the base class computes; this class adds none of its own
            // settings to it.
            return base.GetHashCode();
        }
        #endregion // public override int GetHashCode()

        #region public override string ToString()
        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current
        /// <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns> 
        /// A <see cref="T:System.String"/> that represents the current
        /// <see cref="T:System.Object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            // Returns the base class text unchanged, with no setting values added.
            return base.ToString();
        }
        #endregion // public override string ToString()

        #region ICustomTypeDescriptor
        /// <summary>
        /// Each ICustomTypeDescriptor member passes true as the noCustomTypeDesc argument, which
        /// tells TypeDescriptor not to call back into this instance's own descriptor methods.
        /// Without it, these members would re-enter themselves.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes( this, true );
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName( this, true );
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName( this, true );
        }

        /// <summary>
        /// Returns the converter for the object as a whole. Per-property converters such as
        /// PolicyStateConverter are found through the property descriptors instead.
        /// </summary>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter( this, true );
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent( this, true );
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty( this, true );
        }

        /// <summary>
        /// Looks up an editor of the requested base type through the same path that bypasses this
        /// instance's custom descriptor.
        /// </summary>
        public object GetEditor( Type editorBaseType )
        {
            return TypeDescriptor.GetEditor( this, editorBaseType, true );
        }

        /// <summary>
        /// Events are passed through unfiltered, unlike the property lists below.
        /// </summary>
        public EventDescriptorCollection GetEvents( Attribute[] attributes )
        {
            return TypeDescriptor.GetEvents( this, attributes, true );
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents( this, true );
        }

        /// <summary>
        /// Filtered form of the attribute-based property query. The predicate keeps every
        /// descriptor while AudioRedirectionEnable is true, and when it is false it drops only the
        /// one named AudioRedirectionMode. For example, with audio redirection off the grid
        /// receives every RDP property except the mode; after it is switched back on,
        /// RefreshProperties prompts a new call and the mode reappears. Cast is needed because
        /// PropertyDescriptorCollection is non-generic, and the result is a new collection.
        /// </summary>
        public PropertyDescriptorCollection GetProperties( Attribute[] attributes )
        {
            return new PropertyDescriptorCollection(
            TypeDescriptor.GetProperties( this, attributes, true )
                .Cast<PropertyDescriptor>()
                .Where( p => AudioRedirectionEnable || !AudioRedirectionEnable && !p.Name.Equals( nameof( AudioRedirectionMode ) ) )
                .ToArray() );
        }

        /// <summary>
        /// Applies the same filter to the parameterless overload, so the mode stays hidden
        /// whichever overload the grid calls. A change to the predicate has to be made in both
        /// places.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            return new PropertyDescriptorCollection(
                TypeDescriptor.GetProperties( this, true )
                .Cast<PropertyDescriptor>()
                .Where( p => AudioRedirectionEnable || !AudioRedirectionEnable && !p.Name.Equals( nameof( AudioRedirectionMode ) ) )
                .ToArray() );
        }

        /// <summary>
        /// Reports this instance as the owner of every descriptor, so value reads and writes made
        /// through them land on this object.
        /// </summary>
        public object GetPropertyOwner( PropertyDescriptor pd )
        {
            return this;
        }
        #endregion // ICustomTypeDescriptor
    }
}
