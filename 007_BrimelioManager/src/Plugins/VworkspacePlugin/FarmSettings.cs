/*
 * Stores vWorkspace farm connection settings as registry subkeys named Farm1, Farm2 and so on
 * under each user's root. It reaches the registry through the handle-based Reg_* calls of the
 * RemotingClient singleton, where a returned handle above zero means success. GetFarmKeyMap builds
 * a case-insensitive map from each farm's Name value to its subkey name, and Load, Save, Delete,
 * GetAvailableId and EnumerateConnections resolve names or numbers through it. LoadFarmSettings
 * and Save walk the properties that carry RegistryValueInfoAttribute and convert each one by its
 * property type. FarmID is never written as a value; a loaded instance takes it from the numeric
 * suffix of its subkey name.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

using DynamicAccess.ComponentModel;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Plugins.VworkspacePlugin
{
    /// <summary>
    /// The TypeDescriptor.GetProperties calls in LoadFarmSettings and Save pass through the
    /// provider registered here, and they find the RegistryValueInfoAttribute on each property
    /// through it.
    /// </summary>
    [Serializable]
    [DefaultProperty( "Name" )]
    [TypeDescriptionProvider( typeof( DA_TypeDescriptionProvider ) )]
    public class FarmSettings: ICloneable, IEquatable<FarmSettings>
    {
        public const string PLUGIN_NAME = "vWorkspaceFarmSettings";
        public const string DESCRIPTION = "vWorkspace Farm Connection Settings";
        /// <summary>
        /// Path.Combine puts this after PLUGIN_NAME, giving the relative path
        /// vWorkspaceFarmSettings\HKEY_CURRENT_USER\Software\... beneath the handle from
        /// Reg_OpenRoot. The hive name is plain path text here and does not select a hive.
        /// </summary>
        public const string KeyName = @"HKEY_CURRENT_USER\Software\Provision Networks\Provision-IT Client\Server Farms";
        /// <summary>
        /// Farm subkeys are this prefix followed by a positive integer, and LoadFarmSettings
        /// returns null for any other subkey name.
        /// </summary>
        public const string FarmKeyPrefix = "Farm";
        public const string DEFAULT_CONFIG_FILE = "config.xml";

        /// <summary>
        /// Save does not write FarmID because it has no RegistryValueInfoAttribute. Save also does
        /// not use it to choose a subkey.
        /// </summary>
        public int FarmID
        {
            get { return this._farmId; }
            set { this._farmId = value; }
        }

        [RegistryValueInfo( "Name" )]
        [DisplayName( "Farm Name" )]
        [DefaultValue( "" )]
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        /// <summary>
        /// EnumAsInt32 makes Save write the enum's integer value as a DWORD instead of its member
        /// name.
        /// </summary>
        [RegistryValueInfo( "LoadFromServerProtocol", EnumAsInt32 = true, ValueKind = RegistryValueKind.DWord )]
        [DisplayName( "Protocol" )]
        [DefaultValue( Protocol.HTTP )]
        public Protocol Protocol
        {
            get { return this._protocol; }
            set { this._protocol = value; }
        }

        [RegistryValueInfo( "ConfigFile" )]
        [DisplayName( "Configuration File" )]
        [DefaultValue( DEFAULT_CONFIG_FILE )]
        public string ConfigFile
        {
            get { return this._configFile; }
            set { this._configFile = value; }
        }

        [RegistryValueInfo( "LoadFromServerURL" )]
        [DisplayName( "Configuration File" )]
        [DefaultValue( "" )]
        public string ServerURL
        {
            get { return this._serverUrl; }
            set { this._serverUrl = value; }
        }

        /// <summary>
        /// Only LoadFarmSettings sets this to true. Save does not store it, and Equals ignores it.
        /// </summary>
        public bool Existing { get; set; }

        /// <summary>
        /// A new instance starts as farm 1 with config.xml. _protocol keeps the enum's zero value
        /// until it is set or loaded.
        /// </summary>
        private int _farmId = 1;
        private string _name = string.Empty;
        private Protocol _protocol;
        private string _configFile = DEFAULT_CONFIG_FILE;
        private string _serverUrl = string.Empty;

        public FarmSettings() { }

        public FarmSettings( int id )
        {
            this.FarmID = id;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Every field is a value type or an immutable
        /// string, so the clone shares nothing that can be changed.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// The cast to object makes the null test skip the overloaded == operator, so a
        /// non-FarmSettings argument or null gives false.
        /// </summary>
        public override bool Equals( object obj )
        {
            if ( obj == null ) { return false; }
            FarmSettings fs = obj as FarmSettings;
            if ( (object)fs == null ) { return false; }
            return this.Equals( fs );
        }

        /// <summary>
        /// FarmID and Protocol must match exactly, while Name, ConfigFile and ServerURL are
        /// compared with EqualsIgnoreCase. Existing is ignored, so a loaded instance can equal a
        /// new one that holds the same values.
        /// </summary>
        public bool Equals( FarmSettings other )
        {
            // This goes through operator ==, which returns true only when other is null. For a
            // non-null other it falls through without calling back into Equals, because the
            // operator calls Equals only when both sides are non-null.
            if ( other == (FarmSettings)null) { return false; }

            return
            (
                (
                    this.FarmID.Equals( other.FarmID ) &&
                    this.Name.EqualsIgnoreCase( other.Name ) &&
                    this.Protocol.Equals( other.Protocol ) &&
                    this.ConfigFile.EqualsIgnoreCase( other.ConfigFile ) &&
                    this.ServerURL.EqualsIgnoreCase( other.ServerURL )
                )
            );
        }

        /// <summary>
        /// Identical references, including two nulls, are equal. If only one side is null, they are
        /// unequal. Otherwise the result comes from the value comparison in Equals.
        /// </summary>
        public static bool operator ==( FarmSettings a, FarmSettings b )
        {
            if (object.ReferenceEquals( a, b )) { return true; }
            if ( (object)a == null || (object)b == null ) { return false; }
            return a.Equals( b );
        }

        public static bool operator !=( FarmSettings a, FarmSettings b )
        {
            return !( a == b );
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// Builds one FarmSettings from the subkey subkeyName under the open farms key, or returns
        /// null when the key handle, the name or the subkey is unusable.
        /// </summary>
        private static FarmSettings LoadFarmSettings( int key, string subkeyName )
        {
            FarmSettings fs = null;
            if ( key > 0 && !string.IsNullOrWhiteSpace( subkeyName ) && subkeyName.StartsWith( FarmKeyPrefix ) )
            {
                RemotingClient client = RemotingClient.Instance;
                int keyFarm = client.Reg_OpenKey( key, subkeyName, false );
                int id = 0;
                // The part after the prefix must parse as a positive integer. For example,
                // "Farm12" gives id 12, while "Farm", "Farm0" and "FarmA" give null.
                if ( 0 < keyFarm && Int32.TryParse( subkeyName.Substring( FarmKeyPrefix.Length ), out id ) && id > 0 )
                {
                    fs = new FarmSettings( id );
                    foreach ( PropertyDescriptor item in TypeDescriptor.GetProperties( fs ) )
                    {
                        // Read-only properties cannot be set from the registry, so they keep their
                        // defaults.
                        if ( item.IsReadOnly ) { continue; }
                        RegistryValueInfoAttribute valueInfo = item.Attributes[typeof(RegistryValueInfoAttribute)] as RegistryValueInfoAttribute;
                        if ( null != valueInfo )
                        {
                            RegistryValue rv = client.Reg_GetValue( keyFarm, valueInfo.ValueName );
                            // The value is converted by property type. A property of any other
                            // type keeps its initialized value. An enum is parsed
                            // case-insensitively from the value's String form, and Enum.Parse
                            // accepts either a member name or a number there.
                            if ( item.PropertyType == typeof(bool) )
                            {
                                item.SetValue( fs, rv.Boolean );
                            }
                            else if ( item.PropertyType == typeof(int) )
                            {
                                item.SetValue( fs, rv.DWord );
                            }
                            else if ( item.PropertyType.BaseType == typeof(Enum) )
                            {
                                item.SetValue( fs, Enum.Parse( item.PropertyType, rv.String, true ) );
                            }
                            else if ( item.PropertyType == typeof(string) )
                            {
                                item.SetValue( fs, rv.String );
                            }
                            else if ( item.PropertyType == typeof(List<string>) )
                            {
                                item.SetValue( fs, new List<string>( rv.MultiString ) );
                            }
                        }
                    }
                    // The flag is set only after every attributed property has been read. It marks
                    // the instance as coming from the registry.
                    fs.Existing = true;
                }
            }
            return fs;
        }

        /// <summary>
        /// Maps each farm's Name value to its subkey name, for example "Sales" to "Farm2". Every
        /// subkey that opens is included, whether or not it has the Farm prefix. The comparer is
        /// OrdinalIgnoreCase, so two farms named "Sales" and "sales" collide and Add throws
        /// ArgumentException. The map is empty when the root key or the farms key cannot be opened.
        /// </summary>
        private static SortedList<string, string> GetFarmKeyMap( int uid )
        {
            int rootKey = -1;
            int keyFarms = -1;
            int keyFarm = -1;

            RemotingClient client = RemotingClient.Instance;
            SortedList<string, string> items = new SortedList<string, string>( StringComparer.OrdinalIgnoreCase );
            if ( 0 < ( rootKey = client.Reg_OpenRoot( uid, false ) ) )
            {
                if ( 0 < ( keyFarms = client.Reg_OpenKey( rootKey, Path.Combine( PLUGIN_NAME, KeyName ), false ) ) )
                {
                    foreach ( string keyName in client.Reg_EnumerateSubKeys( keyFarms ) )
                    {
                        if ( 0 < ( keyFarm = client.Reg_OpenKey( keyFarms, keyName, false ) ) )
                        {
                            items.Add( client.Reg_GetValue( keyFarm, "Name" ).String, keyName );
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Returns the lowest positive n for which "Farm" + n is not a subkey in the map.
        /// ContainsValue compares case-sensitively. For example, with Farm1 and Farm3 in use the
        /// result is 2, and an empty map gives 1. The loop always ends because the map is finite.
        /// </summary>
        public static int GetAvailableId( int uid )
        {
            SortedList<string, string> map = GetFarmKeyMap( uid );
            if ( map.Count < 1 ) { return 1; }
            for ( int i = 1; ; i++ )
            {
                if (!map.ContainsValue( FarmKeyPrefix + i.ToString() ) )
                {
                    return i;
                }
            }
        }

        /// <summary>
        /// Loads each subkey through LoadFarmSettings, drops the nulls that non-farm subkeys
        /// produce, and sorts the rest by FarmID. An empty list means the root key or the farms key
        /// could not be opened.
        /// </summary>
        public static List<FarmSettings> EnumerateFarmSettings( int uid )
        {
            int rootKey = -1;
            int parentKey = -1;

            RemotingClient client = RemotingClient.Instance;
            if ( 0 < ( rootKey = client.Reg_OpenRoot( uid, false ) ) )
            {
                if ( 0 < ( parentKey = client.Reg_OpenKey( rootKey, Path.Combine( PLUGIN_NAME, KeyName ), false ) ) )
                {
                    return ( from n in client.Reg_EnumerateSubKeys( parentKey )
                             select LoadFarmSettings( parentKey, n ) into f
                             where f != (FarmSettings)null
                             orderby f.FarmID
                             select f ).ToList();
                }
            }
            return new List<FarmSettings>();
        }

        /// <summary>
        /// name is matched against the subkey names themselves, such as "Farm2", and not against
        /// the Name values that Load and Delete take.
        /// </summary>
        public static bool Exists( int uid, string name )
        {
            int key = -1;
            int keyFarms = -1;
            RemotingClient client = RemotingClient.Instance;
            if ( 0 < ( key = client.Reg_OpenRoot( uid, false ) ) )
            {
                if ( 0 < ( keyFarms = client.Reg_OpenKey( key, Path.Combine( PLUGIN_NAME, KeyName ), false ) ) )
                {
                    return client.Reg_EnumerateSubKeys( keyFarms ).Contains( name );
                }
            }
            return false;
        }

        /// <summary>
        /// Returns one connection per farm display name, in the map's case-insensitive sorted
        /// order.
        /// </summary>
        public static List<ClientConnection> EnumerateConnections( int uid )
        {
            return ( from n in GetFarmKeyMap( uid ).Keys
                     select new ClientConnection( PLUGIN_NAME, n, uid ) ).ToList();
        }

        /// <summary>
        /// name is the farm's display Name, and GetFarmKeyMap turns it into a subkey name. The
        /// SortedList indexer throws KeyNotFoundException for an unknown name. Null is returned
        /// only when the root key or the farms key cannot be opened.
        /// </summary>
        public static FarmSettings Load( int uid, string name )
        {
            int key = -1;
            int keyFarms = -1;

            RemotingClient client = RemotingClient.Instance;
            if ( 0 < ( key = client.Reg_OpenRoot( uid, false ) ) )
            {
                if ( 0 < ( keyFarms = client.Reg_OpenKey( key, Path.Combine( PLUGIN_NAME, KeyName ), false ) ) )
                {
                    return LoadFarmSettings( keyFarms, GetFarmKeyMap( uid )[name] );
                }
            }
            return null;
        }

        /// <summary>
        /// Opens the user root for writing and creates the farms key path if needed. It then picks
        /// a subkey and writes every attributed property into it. It returns false when any of
        /// these handles is not positive.
        /// </summary>
        public bool Save( int uid )
        {
            int key = -1;
            int keyFarms = -1;
            int keyFarm = -1;

            RemotingClient client = RemotingClient.Instance;
            SortedList<string, string> map = GetFarmKeyMap( uid );
            RegistryValueInfoAttribute valueInfo = null;
            object value = null;
            if ( 0 < ( key = client.Reg_OpenRoot( uid, true ) ) )
            {
                if ( 0 < ( keyFarms = client.Reg_CreateKey( key, Path.Combine( PLUGIN_NAME, KeyName ) ) ) )
                {
                    // The subkey is chosen by Name and not by FarmID. An empty map gives Farm1. An
                    // existing Name reuses that farm's subkey and overwrites its values. A new
                    // Name takes the lowest free number, so with Farm1 and Farm3 in use it creates
                    // Farm2, which is the same rule GetAvailableId follows.
                    if ( map.Count < 1 )
                    {
                        keyFarm = client.Reg_CreateKey( keyFarms, "Farm1" );
                    }
                    else if ( map.ContainsKey( this.Name ) )
                    {
                        keyFarm = client.Reg_CreateKey( keyFarms, map[this.Name] );
                    }
                    else
                    {
                        for ( int i = 1; ; i++ )
                        {
                            if( !map.ContainsValue( FarmKeyPrefix + i.ToString() ) )
                            {
                                keyFarm = client.Reg_CreateKey( keyFarms, FarmKeyPrefix + i.ToString() );
                                break;
                            }
                        }
                    }

                    if ( keyFarm > 0 )
                    {
                        foreach ( PropertyDescriptor item in TypeDescriptor.GetProperties( this ) )
                        {
                            if ( ( valueInfo = (RegistryValueInfoAttribute)item.Attributes[typeof( RegistryValueInfoAttribute )] ) != null )
                            {
                                value = item.GetValue( this );
                                // A null property is skipped, so whatever the registry already
                                // holds for that value is left in place.
                                if ( value != null )
                                {
                                    // A bool is written as a DWORD through ConfigBool.ToIntString
                                    // when the attribute asks for DWord. Otherwise it is written
                                    // as a string through ConfigBool.ToLowerString.
                                    if ( item.PropertyType == typeof( bool ) )
                                    {
                                        if ( valueInfo.ValueKind == RegistryValueKind.DWord )
                                        {
                                            client.Reg_SetValue(
                                                keyFarm,
                                                RegistryValueKind.DWord,
                                                valueInfo.ValueName,
                                                ConfigBool.ToIntString( (bool)value ) );
                                        }
                                        else
                                        {
                                            client.Reg_SetValue(
                                                keyFarm,
                                                RegistryValueKind.String,
                                                valueInfo.ValueName,
                                                ConfigBool.ToLowerString( (bool)value ) );
                                        }
                                    }
                                    else if ( item.PropertyType == typeof( int ) )
                                    {
                                        // Both kinds receive the same decimal text. The "D" format
                                        // gives plain digits with a sign, so -5 becomes "-5".
                                        if ( valueInfo.ValueKind == RegistryValueKind.DWord )
                                        {
                                            client.Reg_SetValue(
                                                keyFarm,
                                                RegistryValueKind.DWord,
                                                valueInfo.ValueName,
                                                ( (int)value ).ToString( "D" ) );
                                        }
                                        else
                                        {
                                            client.Reg_SetValue(
                                                keyFarm,
                                                RegistryValueKind.String,
                                                valueInfo.ValueName,
                                                ( (int)value ).ToString( "D" ) );
                                        }
                                    }
                                    else if ( item.PropertyType.BaseType == typeof( Enum ) )
                                    {
                                        // Either flag writes the enum's integer value as a DWORD,
                                        // and otherwise its member name is written as a string.
                                        // Protocol sets EnumAsInt32, so it goes down the DWORD
                                        // path.
                                        if ( valueInfo.EnumAsInt32 || valueInfo.ValueKind == RegistryValueKind.DWord )
                                        {
                                            client.Reg_SetValue(
                                                keyFarm,
                                                RegistryValueKind.DWord,
                                                valueInfo.ValueName,
                                                ( (int)value ).ToString( "D" ) );
                                        }
                                        else
                                        {
                                            client.Reg_SetValue(
                                                keyFarm,
                                                RegistryValueKind.String,
                                                valueInfo.ValueName,
                                                value.ToString() );
                                        }
                                    }
                                    else if ( item.PropertyType == typeof( string ) )
                                    {
                                        client.Reg_SetValue(
                                            keyFarm,
                                            RegistryValueKind.String,
                                            valueInfo.ValueName,
                                            ( value as string ) );
                                    }
                                    else if ( item.PropertyType == typeof( List<string> ) )
                                    {
                                        // The list is wrapped in a RegistryValue so that the
                                        // multi-string payload comes from its Value property.
                                        RegistryValue rv = new RegistryValue();
                                        rv.MultiString = ( ( value as List<string> ).ToArray() );
                                        client.Reg_SetValue(
                                            keyFarm,
                                            RegistryValueKind.MultiString,
                                            valueInfo.ValueName,
                                            rv.Value );
                                    }
                                }
                            }
                        }
                        // The method reports true once the farm subkey is obtained. The results of
                        // the individual Reg_SetValue calls are not checked.
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// name is resolved among the source user's farms. Save in the destination then picks its
        /// subkey by Name there, so a destination farm with the same name is overwritten, and
        /// nothing happens when Load returns null.
        /// </summary>
        public static void Copy( int srcid, string name, int dstid )
        {
            FarmSettings fs = FarmSettings.Load( srcid, name );
            if ( null != fs ) { fs.Save( dstid ); }
        }

        /// <summary>
        /// The display name is turned into its subkey through GetFarmKeyMap, and that subkey is
        /// opened by its full combined path and deleted. An unknown name makes the indexer throw
        /// KeyNotFoundException before any key is opened.
        /// </summary>
        public static void Delete( int uid, string name )
        {
            int rootKey = -1;
            int key = -1;
            RemotingClient client = RemotingClient.Instance;
            if ( 0 < ( rootKey = client.Reg_OpenRoot( uid, false ) ) )
            {
                if ( 0 < ( key = client.Reg_OpenKey( rootKey, Path.Combine( PLUGIN_NAME, KeyName, GetFarmKeyMap( uid )[name] ), false ) ) )
                {
                    client.Reg_DeleteKey( key );
                }
            }
        }
    }
}
