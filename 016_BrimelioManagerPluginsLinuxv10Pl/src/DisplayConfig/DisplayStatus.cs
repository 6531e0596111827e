/*
 * Holds what a client reported about its display, read from the display_N.stat key beside the base
 * class's display_N.cfg key, together with each active output's modes. LoadFromDatabase reads the
 * status and then overlays any saved configuration, so callers see saved values wherever one
 * exists. GenerateConfig turns a status back into a DisplaySettings with the main screen at the
 * origin. Members declared with new hide the base versions only for calls through a DisplayStatus
 * reference.
 */
using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties;
using Brimelio.Manager.Toolkit;


namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.DisplayConfig
{
    /// <summary>
    /// Reported outputs live in ActiveOutputs; the inherited Outputs list is left empty by
    /// LoadFromDatabase.
    /// </summary>
    [Serializable]
    public class DisplayStatus : DisplaySettings, IEquatable<DisplayStatus>
    {
        /// <summary>
        /// For Index 1 this is display_1.stat. Only calls through a DisplayStatus reference see it;
        /// inherited methods such as SaveToDatabase still use the .cfg name.
        /// </summary>
        public new string KeyName
        {
            get { return( DISPLAY_PREFIX + Index.ToString() + STATUS_FILE_EXTENSION ); }
        }

        /// <summary>
        /// The count read from active_outputs; ActiveOutputs can hold fewer entries, since
        /// LoadFromDatabase skips outputs whose name value is blank.
        /// </summary>
        public int ActiveOutputsCount { get; set; }

        public List<OutputStatus> ActiveOutputs
        {
            get { return( activeOutputs ); }
            set { activeOutputs = value; }
        }

        /// <summary>
        /// Finds an output by its Index, not by its position in ActiveOutputs; null if none
        /// matches.
        /// </summary>
        public OutputStatus GetOutputStatus( int index )
        {
            foreach( OutputStatus output in activeOutputs )
            {
                if( output.Index == index )
                {
                    return( output );
                }
            }

            return( null );
        }

        /// <summary>
        /// Same lookup by Index, but returns the output's Clone cast to OutputConfig, which
        /// GenerateConfig then repositions; null when no output has that Index.
        /// </summary>
        public OutputConfig GetOutputConfig( int index )
        {
            OutputStatus output = activeOutputs.Find( s => s.Index == index );

            if( output != null )
            {
                return( output.Clone() as OutputConfig );
            }

            return( null );
        }

        public bool ExtendedDesktopSupport { get; set; }

        public bool RotationSupport { get; set; }

        public string Type
        {
            get { return( type ); }
            set { type = value; }
        }

        protected List<OutputStatus> activeOutputs = new List<OutputStatus>();

        public string type = string.Empty;

        public DisplayStatus()
        {
        }

        public DisplayStatus( int uid, int index )
        {
            this.UID = uid;
            this.Index = index;
        }

        /// <summary>
        /// Unlike the base Exists, true as soon as display_N.stat opens, whatever values it holds.
        /// </summary>
        public new static bool Exists( int uid, int index = 0 )
        {
            int hRoot = -1;
            int hKey  = -1;

            RemotingClient rc = RemotingClient.Instance;

            try
            {
                if( 0 < ( hRoot = rc.Reg_OpenRoot( uid, false ) ) &&
                    0 < ( hKey = rc.Reg_OpenKey( hRoot, REG_KEY, false ) ) )
                {
                    return( ( 0 < rc.Reg_OpenKey( hKey, ( DISPLAY_PREFIX + index.ToString() +
                        STATUS_FILE_EXTENSION ), false ) ) );
                }
            }
            catch( Exception ex )
            {
                ConsoleLog.LogException( ex );
            }

            return( false );
        }

        /// <summary>
        /// Returns null only if the client's root or display key cannot be opened or an exception
        /// is thrown, an unknown rotation name included. When no display_N.stat key is listed it
        /// returns a status holding only defaults, with UID and Index set.
        /// </summary>
        public new static DisplayStatus LoadFromDatabase( int uid, int index )
        {
            int hRoot   = -1;
            int hKey    = -1;
            int hStatus = -1;

            RemotingClient rc = RemotingClient.Instance;

            try
            {
                if( 0 < ( hRoot = rc.Reg_OpenRoot( uid, false ) ) )
                {
                    if( 0 < ( hKey = rc.Reg_OpenKey( hRoot, REG_KEY, false ) ) )
                    {
                        DisplayStatus status = new DisplayStatus( uid, index );

                        if( rc.Reg_EnumerateSubKeys( hKey ).Contains( status.KeyName ) )
                        {
                            if( 0 < ( hStatus = rc.Reg_OpenKey( hKey, status.KeyName, false ) ) )
                            {
                                status.ActiveOutputsCount = rc.Reg_GetValue( hStatus, ACTIVE_OUTPUTS_VALUE ).DWord;
                                status.MainScreeenIndex = rc.Reg_GetValue( hStatus, MAIN_SCREEN_INDEX ).DWord;

                                // A negative main screen index is raised to 0.
                                if( status.MainScreeenIndex < 0 ) status.MainScreeenIndex = 0;

                                status.OutputsCount = rc.Reg_GetValue( hStatus, OUTPUTS_VALUE ).DWord;

                                // A missing or non-positive depth falls back to true color.
                                int colorDepth = rc.Reg_GetValue( hStatus, COLOR_DEPTH_VALUE ).DWord;

                                if( colorDepth > 0 )
                                {
                                    status.DisplayColorDepth = colorDepth;
                                }
                                else
                                {
                                    status.DisplayColorDepth = ColorDepth.TrueColor.Depth;
                                }

                                status.ExtendedDesktopSupport = rc.Reg_GetValue( hStatus, EXTENDED_DESKTOP_SUPPORT_VALUE ).Boolean;
                                status.RotationSupport = rc.Reg_GetValue( hStatus, ROTATION_SUPPORT_VALUE ).Boolean;
                                status.Type = rc.Reg_GetValue( hStatus, TYPE_VALUE ).String;
                                status.ExtendDisplays = rc.Reg_GetValue( hStatus, USE_VIRTUAL_SCREEN_VALUE ).Boolean;

                                status.ActiveOutputs = new List<OutputStatus>();

                                // Loops over the reported count; an output whose name value is
                                // blank or whitespace is skipped entirely, so positions in
                                // ActiveOutputs and output Index values need not line up.
                                for( int i = 0; i < status.ActiveOutputsCount; i++ )
                                {
                                    OutputStatus output = new OutputStatus( i );

                                    if( !string.IsNullOrWhiteSpace( output.Name = rc.Reg_GetValue( hStatus, output.IdString ).String ) )
                                    {
                                        // The index comes from output_index_i and may differ from
                                        // the loop position i.
                                        output.Index = rc.Reg_GetValue( hStatus, OUTPUT_INDEX_PREFIX + i.ToString() ).DWord;
                                        output.Description = rc.Reg_GetValue( hStatus, OUTPUT_DESCRIPTION_PREFIX + i.ToString() ).String;
                                        output.ModesCount = rc.Reg_GetValue( hStatus, MODES_PREFIX + i.ToString() ).DWord;

                                        // Mode j of output i is read from mode_i_j, e.g. mode_0_3
                                        // for the fourth mode of output 0.
                                        for( int j = 0; j < output.ModesCount; j++ )
                                        {
                                            output.Modes.Add( new DisplayMode( rc.Reg_GetValue( hStatus, MODE_PREFIX + i.ToString() + "_" + j.ToString() ).String ) );
                                        }

                                        output.ResolutionString = rc.Reg_GetValue( hStatus, RESOLUTION_PREFIX + i.ToString() ).String;
                                        output.RefreshRateString = rc.Reg_GetValue( hStatus, RATE_PREFIX + i.ToString() ).String;
                                        output.PositionString = rc.Reg_GetValue( hStatus, POSITION_PREFIX + i.ToString() ).String;

                                        string rotationString = rc.Reg_GetValue( hStatus, ROTATION_PREFIX + i.ToString() ).String;

                                        if( !rotationString.IsEmpty() )
                                        {
                                            output.Rotation = ( RotationType )Enum.Parse( typeof( RotationType ), rotationString );
                                        }
                                        else
                                        {
                                            output.Rotation = RotationType.normal;
                                        }

                                        status.ActiveOutputs.Add( output );
                                    }
                                }
                            }

                            // A saved configuration with at least one output overrides the
                            // reported color depth, extend flag, DPMS timeouts and main screen
                            // index; VirtualScreen and MlMethod are not taken over and keep their
                            // defaults.
                            DisplaySettings settings = DisplaySettings.LoadFromDatabase( uid, index );

                            if( settings != null && settings.OutputsCount > 0 )
                            {
                                status.DisplayColorDepth = settings.DisplayColorDepth;
                                status.ExtendDisplays = settings.ExtendDisplays;
                                status.DpmsPoweroff = settings.DpmsPoweroff;
                                status.DpmsStandby = settings.DpmsStandby;
                                status.DpmsSuspend = settings.DpmsSuspend;
                                status.MainScreeenIndex = settings.MainScreeenIndex;

                                // Saved values are matched by the output's Index, since the saved
                                // Outputs list holds output i at position i.
                                foreach( OutputStatus output in status.ActiveOutputs )
                                {
                                    // Outputs whose index has no saved entry keep the values the
                                    // client reported.
                                    if( output.Index < 0 || output.Index >= settings.Outputs.Count ) continue;

                                    output.Resolution = settings.Outputs[output.Index].Resolution;
                                    output.RefreshRate = settings.Outputs[output.Index].RefreshRate;
                                    output.Position = settings.Outputs[output.Index].Position;
                                    output.Rotation = settings.Outputs[output.Index].Rotation;
                                }
                            }
                        }

                        return( status );
                    }
                }
            }
            catch( Exception ex )
            {
                ConsoleLog.LogException( ex );
            }

            return( null );
        }

        #region IEquatable Members

        public override bool Equals( object obj )
        {
            return( obj is DisplayStatus && Equals( obj as DisplayStatus ) );
        }

        /// <summary>
        /// Equality over the status fields and the inherited settings, with ActiveOutputs compared
        /// through CollectionComparer; UID and the inherited Outputs list are not compared.
        /// </summary>
        public bool Equals( DisplayStatus other )
        {
            if( other == null )
            {
                return( false );
            }

            return( ( Index                      == other.Index ) &&
                    ( OutputsCount               == other.OutputsCount ) &&
                    ( ActiveOutputsCount         == other.ActiveOutputsCount ) &&
                      CollectionComparer<OutputStatus>.AreEqual( ActiveOutputs, other.ActiveOutputs ) &&
                    ( ExtendedDesktopSupport     == other.ExtendedDesktopSupport ) &&
                    ( RotationSupport            == other.RotationSupport ) &&
                    ( Type                       == other.Type ) &&
                    ( ExtendDisplays             == other.ExtendDisplays ) &&
                    ( VirtualScreen              == other.VirtualScreen ) &&
                    ( DisplayColorDepth          == other.DisplayColorDepth ) &&
                    ( DpmsPoweroff               == other.DpmsPoweroff ) &&
                    ( DpmsStandby                == other.DpmsStandby ) &&
                    ( DpmsSuspend                == other.DpmsSuspend ) &&
                    ( MlMethod                   == other.MlMethod ) &&
                    ( MainScreeenIndex           == other.MainScreeenIndex ) );
        }

        /// <summary>
        /// Same reference-then-null pattern as the base operator; the object casts keep the checks
        /// from calling this operator again.
        /// </summary>
        public static bool operator ==( DisplayStatus a, DisplayStatus b )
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

        public static bool operator !=( DisplayStatus a, DisplayStatus b )
        {
            return( !( a == b ) );
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        private void PositionDisplays()
        {
        }

        /// <summary>
        /// Builds a configuration with one entry per OutputsCount: index o takes the active output
        /// whose Index is o, moved to the origin if it is the main screen and to point (1, 0)
        /// otherwise, or a fresh OutputConfig(o) when none reports that Index. With OutputsCount 2,
        /// main screen 0 and only output 1 reported, the result holds a default output 0 and output
        /// 1 at (1, 0). Returns null after logging on any exception.
        /// </summary>
        public DisplaySettings GenerateConfig()
        {
            DisplaySettings settings = null;

            try
            {
                // The clone would share this object's Outputs list, so it gets a list of its own
                // and the outputs added below leave the status's Outputs as they were.
                settings = this.Clone() as DisplaySettings;
                // The clone's run-time type is still DisplayStatus and it shares ActiveOutputs
                // with this object; only Outputs is separated here.
                settings.Outputs = new List<OutputConfig>();

                for( int o = 0; o < settings.OutputsCount; o++ )
                {
                    OutputConfig outConfig = GetOutputConfig( o );

                    if( outConfig != null )
                    {
                        if( outConfig.Index == this.MainScreeenIndex )
                        {
                            outConfig.Position = Point.Empty;
                        }
                        else
                        {
							outConfig.Position = new Point(1, 0);
						}
                    }
                    else
                    {
                        outConfig = new OutputConfig( o );
                    }

                    settings.Outputs.Add( outConfig );
                }
            }
            catch( Exception ex )
            {
                ConsoleLog.LogException( ex );

                settings = null;
            }

            return( settings );
        }
    }
}
