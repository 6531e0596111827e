/*
 * Stores one display configuration per client in the remote registry reached through
 * RemotingClient, index N being the subkey display_N.cfg under the display key. SaveToDatabase
 * writes one value per setting plus resolution_i, rate_i, position_i and rotation_i for each
 * output i, and LoadFromDatabase reads those names back into a new instance. Delete and DeleteAll
 * remove all values but the three DPMS ones and drop a key only once it is empty, so Exists
 * ignores those three when deciding whether a configuration is present. Handles above zero count
 * as success, and exceptions are logged, not thrown.
 */
using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Linq;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties;
using Brimelio.Manager.Toolkit;
using System.IO;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.DisplayConfig
{
    /// <summary>
    /// Equality covers every setting except UID; Clone is memberwise, so a clone shares the Outputs
    /// list with its source until one of them is given a new list.
    /// </summary>
    [Serializable]
    public class DisplaySettings : ICloneable, IEquatable<DisplaySettings>
    {
        #region Fields

        /// <summary>
        /// Names of the registry values under a display_N.cfg or display_N.stat key; the *_PREFIX
        /// names get an output index appended, so output 0's resolution is stored as resolution_0
        /// and mode 2 of output 1 as mode_1_2.
        /// </summary>
        public const string DISPLAY_PREFIX               = "display_";
        public const string STATUS_FILE_EXTENSION        = ".stat";
        public const string DISPLAY_VALUE                = "display";
        public const string ACTIVE_OUTPUTS_VALUE         = "active_outputs";
        public const string OUTPUTS_VALUE                = "outputs";
        public const string MAIN_SCREEN_INDEX            = "mainscreenidx";
        public const string EXTENDED_DESKTOP_SUPPORT_VALUE = "extended_desktop_support";
        public const string ROTATION_SUPPORT_VALUE        = "rotation_support";
        public const string TYPE_VALUE                    = "type";
        public const string USE_VIRTUAL_SCREEN_VALUE      = "use_virtual_screen";
        public const string OUTPUT_PREFIX                 = "output_";
        public const string OUTPUT_INDEX_PREFIX           = "output_index_";
        public const string OUTPUT_DESCRIPTION_PREFIX     = "output_desc_";
        public const string MODES_PREFIX                  = "modes_";
        public const string MODE_PREFIX                   = "mode_";
        public const string RESOLUTION_PREFIX             = "resolution_";
        public const string RATE_PREFIX                   = "rate_";
        public const string POSITION_PREFIX               = "position_";
        public const string ROTATION_PREFIX               = "rotation_";
        public  const string CONFIG_FILE_EXTENSION        = ".cfg";
        public const string COLOR_DEPTH_VALUE             = "depth";
        public const string DPMS_POWEROFF_VALUE           = "dpms_poweroff";
        public const string DPMS_STANDBY_VALUE            = "dpms_standby";
        public const string DPMS_SUSPEND_VALUE            = "dpms_suspend";
        public const string ML_METHOD_VALUE               = "mlmethod";
        public const string VIRTUAL_SCREEN_SIZE_VALUE     = "virtual_screen";
        public const string DEFAULT_VIRTUAL_SCREEN        = "3840 1280";
        public const string DEFAULT_MLMETHOD              = "cvt";

        /// <summary>
        /// Path of the display key below a client's root: the hardware key with display appended by
        /// Path.Combine, which joins them with the platform's directory separator.
        /// </summary>
        public static readonly string REG_KEY = Path.Combine(
            Resources.HardwareRegKey,
            DISPLAY_VALUE);
        #endregion

        #region Protected Fields

        /// <summary>
        /// Number of outputs written and read by SaveToDatabase and LoadFromDatabase. It is kept
        /// apart from Outputs.Count, and SaveToDatabase indexes Outputs up to this count, so
        /// Outputs needs at least this many entries or the save ends in a logged exception and
        /// returns false.
        /// </summary>
        protected int outputsCount         = 0;

        #endregion

        #region Properties

        /// <summary>
        /// Client id whose registry root SaveToDatabase opens; it stays -1 unless set, and
        /// LoadFromDatabase does not set it on the instance it returns.
        /// </summary>
        public int UID
        {
            get { return uid; }
            set { uid = value; }
        }

        public int Index { get; set; }

        /// <summary>
        /// Subkey name for this index, e.g. display_3.cfg for Index 3. DisplayStatus hides this
        /// with a .stat name declared with new, so calls through a DisplaySettings reference,
        /// SaveToDatabase included, still get the .cfg name.
        /// </summary>
        public string KeyName
        {
            get { return( DISPLAY_PREFIX + Index.ToString() + CONFIG_FILE_EXTENSION ); }
        }

        public int OutputsCount
        {
            get { return( outputsCount ); }
            set { outputsCount = value; }
        }

        public List<OutputConfig> Outputs
        {
            get { return( outputs ); }
            set { outputs = value; }
        }

        public bool ExtendDisplays { get; set; }

        /// <summary>
        /// Read by ObderenDisplayForm under this spelling; renaming it means changing every caller.
        /// </summary>
        public int MainScreeenIndex { get; set; }

        public string VirtualScreen
        {
            get { return( virtualScreen ); }
            set { virtualScreen = value; }
        }

        public int DisplayColorDepth
        {
            get { return( colorDepth ); }
            set { colorDepth = value; }
        }

        public int DpmsPoweroff   { get; set; }

        public int DpmsStandby    { get; set; }

        public int DpmsSuspend    { get; set; }

        public string MlMethod
        {
            get { return( mlMethod ); }
            set { mlMethod = value; }
        }
        #endregion

        #region Protected Fields

        /// <summary>
        /// -1 marks an instance not yet tied to a client.
        /// </summary>
        protected int uid = -1;

        protected List<OutputConfig> outputs = new List<OutputConfig>();

        /// <summary>
        /// Defaults that remain whenever these values are never loaded or set, for example on a
        /// DisplayStatus, whose loader reads neither virtual_screen nor mlmethod.
        /// </summary>
        protected string virtualScreen = DEFAULT_VIRTUAL_SCREEN;
        protected int    colorDepth    = ColorDepth.TrueColor.Depth;
        protected string mlMethod      = DEFAULT_MLMETHOD;
        #endregion

        #region Constructors

        public DisplaySettings()
        {
        }

        public DisplaySettings( int index )
        {
            this.Index = index;
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// Returns true only when the client's display_N.cfg key opens and holds at least one value
        /// other than dpms_poweroff, dpms_standby and dpms_suspend. Delete leaves those three
        /// behind, so a key holding only them counts as absent. Any failed open or exception gives
        /// false.
        /// </summary>
        public static bool Exists( int uid, int index = 0 )
        {
            int hRoot = -1;
            int hKey  = -1;
            int hSub  = -1;

            RemotingClient rc = RemotingClient.Instance;

            try
            {
                if( 0 < ( hRoot = rc.Reg_OpenRoot( uid, false ) ) &&
                    0 < ( hKey = rc.Reg_OpenKey( hRoot, REG_KEY, false ) ) &&
                    0 < ( hSub = rc.Reg_OpenKey( hKey, ( DISPLAY_PREFIX + index.ToString() ) +
                CONFIG_FILE_EXTENSION, false ) ) )
                {
                    return( rc.Reg_EnumerateValues( hSub ).Count( v =>
                        !v.EqualsIgnoreCase( DPMS_POWEROFF_VALUE ) &&
                        !v.EqualsIgnoreCase( DPMS_STANDBY_VALUE ) &&
                        !v.EqualsIgnoreCase( DPMS_SUSPEND_VALUE ) ) > 0 );
                }
            }
            catch( Exception ex )
            {
                ConsoleLog.LogException( ex );
            }

            return( false );
        }

        /// <summary>
        /// Writes this instance under the client given by UID and returns true once every value is
        /// written; any handle that fails to open, or any exception, gives false. It first records
        /// the display subkey in the hardware key's unnamed value, then creates display_N.cfg and
        /// writes every setting as a string.
        /// </summary>
        public bool SaveToDatabase()
        {
            int hRoot   = -1;
            int hKey    = -1;
            int hSub    = -1;

            RemotingClient rc = RemotingClient.Instance;

            try
            {
                if( 0 < ( hRoot = rc.Reg_OpenRoot( uid, true ) ) )
                {
                    // This key is the hardware key itself, the parent of the display key created
                    // further down.
                    if( 0 < ( hKey = rc.Reg_CreateKey( hRoot, Resources.HardwareRegKey ) ) )
                    {
                        string subKeyName        = DISPLAY_VALUE + "/" + KeyName;
                        // The hardware key's unnamed value lists saved display keys one per line:
                        // when empty it becomes display/display_0.cfg, and saving index 1
                        // afterwards appends a newline and display/display_1.cfg. The Contains
                        // test keeps a name already listed from being added twice.
                        string availableSettings = rc.Reg_GetValue( hKey, "" ).String;

                        if( availableSettings.IsEmpty() )
                        {
                            availableSettings = subKeyName;
                        }
                        else if( !availableSettings.Contains( subKeyName ) )
                        {
                            availableSettings += '\n' + subKeyName;
                        }

                        rc.Reg_SetValue( hKey, RegistryValueKind.String, "", availableSettings );

                        // hKey is reused for the display key below the hardware key, reached
                        // through REG_KEY.
                        if( 0 < ( hKey = rc.Reg_CreateKey( hRoot, REG_KEY ) ) )
                        {
                            if( 0 < ( hSub = rc.Reg_CreateKey( hKey, KeyName ) ) )
                            {
                                rc.Reg_SetValue( hSub, RegistryValueKind.String, OUTPUTS_VALUE, OutputsCount.ToString() );
                                rc.Reg_SetValue( hSub, RegistryValueKind.String, COLOR_DEPTH_VALUE, DisplayColorDepth.ToString() );
                                rc.Reg_SetValue( hSub, RegistryValueKind.String, DPMS_POWEROFF_VALUE, DpmsPoweroff.ToString() );
                                rc.Reg_SetValue( hSub, RegistryValueKind.String, DPMS_STANDBY_VALUE, DpmsStandby.ToString() );
                                rc.Reg_SetValue( hSub, RegistryValueKind.String, DPMS_SUSPEND_VALUE, DpmsSuspend.ToString() );
                                rc.Reg_SetValue( hSub, RegistryValueKind.String, ML_METHOD_VALUE, MlMethod );
                                rc.Reg_SetValue( hSub, RegistryValueKind.String, USE_VIRTUAL_SCREEN_VALUE, ExtendDisplays.ToLowerString() );
                                rc.Reg_SetValue( hSub, RegistryValueKind.String, VIRTUAL_SCREEN_SIZE_VALUE, VirtualScreen );
                                rc.Reg_SetValue( hSub, RegistryValueKind.String, MAIN_SCREEN_INDEX, MainScreeenIndex.ToString() );

                                // Output i goes to values suffixed with i, so the order of Outputs
                                // decides which index each output is saved under; a null entry is
                                // written with the values of a fresh OutputConfig(i).
                                for( int i = 0; i < OutputsCount; i++ )
                                {
                                    OutputConfig output = this.Outputs[i];

                                    if( output == null )
                                    {
                                        output = new OutputConfig( i );
                                    }

                                    rc.Reg_SetValue( hSub, RegistryValueKind.String, RESOLUTION_PREFIX + i.ToString(), output.ResolutionString );
                                    rc.Reg_SetValue( hSub, RegistryValueKind.String, RATE_PREFIX + i.ToString(), output.RefreshRateString );
                                    rc.Reg_SetValue( hSub, RegistryValueKind.String, POSITION_PREFIX + i.ToString(), output.PositionString );
                                    rc.Reg_SetValue( hSub, RegistryValueKind.String, ROTATION_PREFIX + i.ToString(), output.Rotation.ToString() );
                                }

                                return( true );
                            }
                        }
                    }
                }
            }
            catch( Exception ex )
            {
                ConsoleLog.LogException( ex );
            }

            return( false );
        }

        /// <summary>
        /// Reads display_N.cfg for the client into a new instance with Index set and UID left at
        /// -1. It returns null when the root or display key cannot be opened, when no such subkey
        /// is listed, or on any exception, an unknown rotation name included.
        /// </summary>
        public static DisplaySettings LoadFromDatabase( int uid, int index )
        {
            int hRoot   = -1;
            int hKey    = -1;
            int hSub    = -1;

            RemotingClient rc = RemotingClient.Instance;

            try
            {
                if( 0 < ( hRoot = rc.Reg_OpenRoot( uid, false ) ) )
                {
                    if( 0 < ( hKey = rc.Reg_OpenKey( hRoot, REG_KEY, false ) ) )
                    {
                        DisplaySettings settings = new DisplaySettings( index );

                        // Checking the enumerated subkey names first lets an absent configuration
                        // return null; once the name is listed, a failed open still returns an
                        // instance holding only defaults.
                        if( rc.Reg_EnumerateSubKeys( hKey ).Contains( settings.KeyName ) )
                        {
                            if( 0 < ( hSub = rc.Reg_OpenKey( hKey, settings.KeyName, false ) ) )
                            {
                                settings.OutputsCount = rc.Reg_GetValue( hSub, OUTPUTS_VALUE ).DWord;
                                settings.DisplayColorDepth = rc.Reg_GetValue( hSub, COLOR_DEPTH_VALUE ).DWord;
                                settings.DpmsPoweroff = rc.Reg_GetValue( hSub, DPMS_POWEROFF_VALUE ).DWord;
                                settings.DpmsStandby = rc.Reg_GetValue( hSub, DPMS_STANDBY_VALUE ).DWord;
                                settings.DpmsSuspend = rc.Reg_GetValue( hSub, DPMS_SUSPEND_VALUE ).DWord;
                                settings.MlMethod = rc.Reg_GetValue( hSub, ML_METHOD_VALUE ).String;
                                settings.ExtendDisplays = rc.Reg_GetValue( hSub, USE_VIRTUAL_SCREEN_VALUE ).Boolean;
                                settings.VirtualScreen = rc.Reg_GetValue( hSub, VIRTUAL_SCREEN_SIZE_VALUE ).String;
                                settings.MainScreeenIndex = rc.Reg_GetValue( hSub, MAIN_SCREEN_INDEX ).DWord;

                                // Outputs are appended in index order, so Outputs[i] is output i,
                                // which DisplayStatus.LoadFromDatabase relies on when it looks up
                                // saved values by an output's Index.
                                for( int i = 0; i < settings.OutputsCount; i++ )
                                {
                                    OutputConfig output = new OutputConfig( i );
                                    output.ResolutionString = rc.Reg_GetValue( hSub, RESOLUTION_PREFIX + i.ToString() ).String;
                                    output.RefreshRateString = rc.Reg_GetValue( hSub, RATE_PREFIX + i.ToString() ).String;
                                    output.PositionString = rc.Reg_GetValue( hSub, POSITION_PREFIX + i.ToString() ).String;

                                    string rotationString = rc.Reg_GetValue( hSub, ROTATION_PREFIX + i.ToString() ).String;

                                    // An empty rotation value falls back to normal; any other text
                                    // must be a RotationType member name, since Enum.Parse throws
                                    // otherwise and the catch below turns the whole load into
                                    // null.
                                    if( !rotationString.IsEmpty() )
                                    {
                                        output.Rotation = ( RotationType )Enum.Parse( typeof( RotationType ), rotationString );
                                    }
                                    else
                                    {
                                        output.Rotation = RotationType.normal;
                                    }

                                    settings.Outputs.Add( output );
                                }
                            }

                            return( settings );
                        }
                    }
                }
            }
            catch( Exception ex )
            {
                ConsoleLog.LogException( ex );
            }

            return( null );
        }

        /// <summary>
        /// Copies the display_N.cfg key of one client and index to another client and index. Each
        /// failed step logs an error and returns, and nothing is reported back to the caller. The
        /// hardware key's list of display keys is not touched here, unlike in SaveToDatabase.
        /// </summary>
        public static void Copy( int srcId, int srcIndex, int dstId, int dstIndex )
        {
            int hRoot = -1;
            int hKey  = -1;
            int hDisp = -1;
            int hSub  = -1;

            RemotingClient rc = RemotingClient.Instance;

            try
            {
                if( 0 >= ( hRoot = rc.Reg_OpenRoot( srcId, false ) ) )
                {
                    ConsoleLog.LogError( "The source client configuration do not exist." );
                    return;
                }

                // hDisp first holds the source display key and is then replaced by the source's
                // display_N.cfg key, which is the handle copied from at the end.
                if( 0 >= ( hDisp = rc.Reg_OpenKey( hRoot, REG_KEY, false ) ) )
                {
                    ConsoleLog.LogError( "The source client display settings do not exist." );
                    return;
                }

                if( 0 >= ( hDisp = rc.Reg_OpenKey( hDisp, DISPLAY_PREFIX + srcIndex.ToString() + CONFIG_FILE_EXTENSION, false ) ) )
                {
                    ConsoleLog.LogError( "The source client display settings do not exist." );
                    return;
                }

                if( 0 >= ( hRoot = rc.Reg_OpenRoot( dstId, true ) ) )
                {
                    ConsoleLog.LogError( "The destination client configuration does not exist." );
                    return;
                }

                if( 0 >= ( hKey = rc.Reg_CreateKey( hRoot, REG_KEY ) ) )
                {
                    ConsoleLog.LogError( "Failed to create destination client display settings key." );
                    return;
                }

                // An existing destination key is deleted before it is recreated so no values from
                // the old configuration survive; resolution_2 of a three-output setup, for
                // instance, would otherwise remain after copying a two-output one.
                if( 0 < ( hSub = rc.Reg_OpenKey( hKey, DISPLAY_PREFIX + dstIndex.ToString() + CONFIG_FILE_EXTENSION, false ) ) )
                {
                    rc.Reg_DeleteKey( hSub );
                }

                if( 0 >= ( hSub = rc.Reg_CreateKey( hKey, DISPLAY_PREFIX + dstIndex.ToString() + CONFIG_FILE_EXTENSION ) ) )
                {
                    ConsoleLog.LogError( "Failed to create destination client display settings key." );
                    return;
                }

                // Hands the source configuration handle and the freshly created destination key to
                // Reg_DuplicateSubKeys.
                rc.Reg_DuplicateSubKeys( hDisp, hSub, true );
            }
            catch( Exception ex )
            {
                ConsoleLog.LogException( ex );
            }
        }

        /// <summary>
        /// Removes one configuration while keeping its DPMS values: every other value in
        /// display_N.cfg is deleted, and the key itself goes only if nothing is left. A key holding
        /// resolution_0 and dpms_standby keeps dpms_standby, after which Exists reports false for
        /// it.
        /// </summary>
        public static void Delete( int uid, int index )
        {
            RemotingClient rc = RemotingClient.Instance;

            try
            {
                int hRoot = rc.Reg_OpenRoot( uid, false );

                if( hRoot <= 0 )
                {
                    ConsoleLog.LogError( "The client configuration do not exist." );
                    return;
                }

                int hDisp = rc.Reg_OpenKey( hRoot, REG_KEY, false );

                if( hDisp <= 0 )
                {
                    ConsoleLog.LogError( "The client display settings do not exist." );
                    return;
                }

                int hSub = rc.Reg_OpenKey( hDisp, DISPLAY_PREFIX + index.ToString() + CONFIG_FILE_EXTENSION, false );

                if( hSub <= 0 )
                {
                    ConsoleLog.LogError( "The client display settings do not exist." );
                    return;
                }

                foreach( string value in rc.Reg_EnumerateValues( hSub ) )
                {
                    if( !value.EqualsIgnoreCase( DPMS_POWEROFF_VALUE ) &&
                        !value.EqualsIgnoreCase( DPMS_STANDBY_VALUE ) &&
                        !value.EqualsIgnoreCase( DPMS_SUSPEND_VALUE ) )
                    {
                        rc.Reg_DeleteValue( hSub, value );
                    }
                }

                // Values are enumerated again because the earlier list was taken before the
                // deletions.
                if( rc.Reg_EnumerateValues( hSub ).Count == 0 )
                {
                    rc.Reg_DeleteKey( hSub );
                }
            }
            catch( Exception ex )
            {
                ConsoleLog.LogException( ex );
            }
        }

        /// <summary>
        /// Applies Delete's rule to every subkey whose name starts with display_ and ends with
        /// .cfg, compared without regard to case, so display_N.stat keys are left untouched.
        /// </summary>
        public static void DeleteAll( int uid )
        {
            RemotingClient rc = RemotingClient.Instance;

            try
            {
                int hRoot = rc.Reg_OpenRoot( uid, false );

                if( hRoot <= 0 )
                {
                    ConsoleLog.LogError( "The client configuration do not exist." );
                    return;
                }

                int hDisp = rc.Reg_OpenKey( hRoot, REG_KEY, false );

                if( hDisp <= 0 )
                {
                    ConsoleLog.LogError( "The client display settings do not exist." );
                    return;
                }

                // If Reg_EnumerateSubKeys returns null, the ?. hands null to foreach, which
                // throws; the catch below logs it and nothing is deleted.
                foreach( string subkeyName in rc.Reg_EnumerateSubKeys( hDisp )?.Where( n => n.StartsWith( DISPLAY_PREFIX, StringComparison.OrdinalIgnoreCase ) && n.EndsWith( CONFIG_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase ) ) )
                {
                    int hSub = rc.Reg_OpenKey( hDisp, subkeyName, false );

                    if( hSub > 0 )
                    {
                        foreach( string value in rc.Reg_EnumerateValues( hSub ) )
                        {
                            if( !value.EqualsIgnoreCase( DPMS_POWEROFF_VALUE ) &&
                                !value.EqualsIgnoreCase( DPMS_STANDBY_VALUE ) &&
                                !value.EqualsIgnoreCase( DPMS_SUSPEND_VALUE ) )
                            {
                                rc.Reg_DeleteValue( hSub, value );
                            }
                        }

                        if( rc.Reg_EnumerateValues( hSub ).Count == 0 )
                        {
                            rc.Reg_DeleteKey( hSub );
                        }
                    }
                }
            }
            catch( Exception ex )
            {
                ConsoleLog.LogException( ex );
            }
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// The clone shares the Outputs list object, so adding to one list shows in the other
        /// unless a new list is assigned, as GenerateConfig does. Cloning a DisplayStatus yields a
        /// DisplayStatus at run time.
        /// </summary>
        public object Clone()
        {
            return( this.MemberwiseClone() );
        }

        #endregion

        #region IEquatable Members

        public override bool Equals( object obj )
        {
            return( obj is DisplaySettings && Equals( obj as DisplaySettings ) );
        }

        /// <summary>
        /// Compares all settings except UID; Outputs go through CollectionComparer, and
        /// OutputsCount is compared on its own since it can differ from the list's length.
        /// </summary>
        public bool Equals( DisplaySettings other )
        {
            if( other == null )
            {
                return( false );
            }

            return( ( Index                   == other.Index ) &&
                    ( OutputsCount            == other.OutputsCount ) &&
                      CollectionComparer<OutputConfig>.AreEqual( Outputs, other.Outputs ) &&
                    ( ExtendDisplays          == other.ExtendDisplays ) &&
                    ( VirtualScreen           == other.VirtualScreen ) &&
                    ( MainScreeenIndex        == other.MainScreeenIndex ) &&
                    ( DisplayColorDepth       == other.DisplayColorDepth ) &&
                    ( DpmsPoweroff            == other.DpmsPoweroff ) &&
                    ( DpmsStandby             == other.DpmsStandby ) &&
                    ( DpmsSuspend             == other.DpmsSuspend ) &&
                    ( MlMethod                == other.MlMethod ) );
        }

        /// <summary>
        /// The casts to object make the null checks compare references instead of calling this
        /// operator again, which would recurse.
        /// </summary>
        public static bool operator ==( DisplaySettings a, DisplaySettings b )
        {
            if( ReferenceEquals( a, b ) )
            {
                return( true );    // handles case both a and b are null
            }

            // Only one is null?
            if( ( ( object )a == null ) || ( ( object )b == null ) )
            {
                return( false );
            }

            return( a.Equals( b ) );
        }

        public static bool operator !=( DisplaySettings a, DisplaySettings b )
        {
            return( !( a == b ) );
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
