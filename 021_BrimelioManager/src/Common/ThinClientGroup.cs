/*
 * A serializable group of thin clients holds its identity, its place in the tree and display text,
 * plus optional membership filters (platform/agent, IP list, model, version, MAC, name,
 * registration code) and auto-naming, firmware, deferral and auto-config settings. The filter list
 * setters uppercase entries and turn null into an empty list, and IsTcMember runs the active
 * filters in a fixed order, rejecting a client on the first one it fails. Assigned
 * AutoNamingSettings and DeferralOptions objects get this group's Id and Name written into them.
 * Equality and hashing use Id alone, while MemberwiseEquals compares the configuration, and
 * ThinClientGroupComparer gives the same Id-only equality to collections.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;

using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;
#endregion // Using Directives

namespace Brimelio.Manager.Common
{
	//------------------------------------------------------------------------------------
	[ Serializable ]
	public class ThinClientGroup : ICloneable
		,IEquatable< ThinClientGroup >
	{
		#region Constants
		/// <summary>
		/// The root uses Id 0 and the search pseudo-group uses -1, so GetRoot and GetSearch never
		/// return equal groups under the Id-only equality below.
		/// </summary>
		public const int		ROOT_GROUP_ID				= 0;
		public const string		ROOT_NAME					= "Thin Clients";
		public const string		ROOT_TYPE					= "obderen";
		public const string		ROOT_DESCRIPTION			= "Thin Clients Root Group";

		public const int		SEARCH_GROUP_ID				= -1;
		public const string		SEARCH_NAME					= "Search";
		public const string		SEARCH_TYPE					= "obderen";
		public const string		SEARCH_DESCRIPTION			= "Thin Client Search Results";

		public const string		THIN_CLIENT_GROUP_TYPE		= "tcg";
		public const string		AUTO_CONFIG_GROUP_TYPE		= "acg";
		#endregion // Constants
		//--------------------------------------------------------------------------------
		#region Properties
		protected int id;
		/// <summary>
		/// May stay null until AutoNamingPattern is written or AutoNamingSettings is assigned;
		/// every reader here checks for null first.
		/// </summary>
		protected GroupAutoNamingSettings autoNamingSettings;
		protected DeferralOptions deferralOptions;
		/// <summary>
		/// Fallback count read by ClientCount only when ThinClientList is null or empty, such as a
		/// group loaded without its clients.
		/// </summary>
		protected int clientCount;

		[DbFieldName("id")]
		public int Id { 
			get { return id; }
			// The new id is pushed into existing auto-naming settings so they follow a renumbered
			// group; DeferralOptions receives the id only when it is assigned.
			set { 
				id = value;
				if (this.autoNamingSettings != null) {
					this.autoNamingSettings.GroupId = this.id;
				}
			}
		}

		[DbFieldName("pid")]
		public int ParentId { get; set; }

		[DbFieldName("name")]
		public string Name { get; set; } = string.Empty;
		
		public string Type { get; set; } = string.Empty;

		[DbFieldName("type")]
		public ThinClientGroupType GroupType { get; set; } = ThinClientGroupType.Logical;
				
		[DbFieldName("desc")]
		public string Description { get; set; } = string.Empty;

		public List<string> AuthorizedUiElements { get; set; }

		public List<string> UnAuthorizedUiElements { get; set; }

		/// <summary>
		/// False when the list is null or controlName is empty; List.Contains uses the default
		/// string comparer, so "btnSave" does not match "BTNSAVE".
		/// </summary>
		public bool IsAuthorizedControl( string controlName ) => this.AuthorizedUiElements != null && !controlName.IsEmpty() && this.AuthorizedUiElements.Contains( controlName );

		[DbFieldName( "usePlatformFilter" )]
		public bool UsePlatformFilter { get; set; } = false;
		
		[DbFieldName( "platform" )]
		public ClientPlatform Platform { get; set; } = ClientPlatform.Unknown;		// Windows, Linux, etc.

		[DbFieldName( "agentType" )]
		public AgentType AgentType { get; set; } = AgentType.Unknown;

		[DbFieldName( "useIpFilter" )]
		public bool UseIpFilter { get; set; } = false;

		[DbFieldName( "ip1" )]
		public string StartIP { get; set; } = string.Empty;

		[DbFieldName( "ip2" )]
		public string EndIP { get; set; } = string.Empty;

		[DbFieldName("ipAddressFilter")]
		public List<string> IpAddressFilter { get; set; } = new List<string>();

		/// <summary>
		/// Needs both range ends to be non-empty; IsTcMember checks the IpAddressFilter list
		/// through FilterByIpAddress and does not consult this range.
		/// </summary>
		public bool FilterByIp => UseIpFilter && StartIP.IsNotEmpty() && EndIP.IsNotEmpty();
		
		public bool FilterByIpAddress => UseIpFilter && IpAddressFilter.IsNotNullOrEmpty();
		
		
		[DbFieldName( "useModelFilter" )]
		public bool UseModelFilter { get; set; } = false;

		protected List<string> modelFilter = new List<string>();

		[DbFieldName( "modelFilter" )]
		public List<string> ModelFilter
		{
			get => this.modelFilter;
			set
			{
				// Each entry is uppercased with ToUpper and null becomes a new empty list, so the
				// getter does not return null after a set; a null entry inside the list throws
				// NullReferenceException from ConvertAll. Items added through the getter's live
				// list skip the uppercasing.
				this.modelFilter = value == null ? new List<string>( ) : value.ConvertAll( x => x.ToUpper( ) );
			}
		}

		/// <summary>
		/// Active only when the flag is set and the list has entries; a set flag with an empty list
		/// still counts for IsAutoPopulated but adds no model test in IsTcMember.
		/// </summary>
		public bool FilterByModel => UseModelFilter && ModelFilter.IsNotNullOrEmpty();

		
		[DbFieldName( "useVersionFilter" )]
		public bool UseVersionFilter { get; set; } = false;

		protected List<string> versionFilter = new List<string>();

		[DbFieldName( "versionFilter" )]
		public List<string> VersionFilter
		{
			get => this.versionFilter;
			set
			{
				// Same normalisation as ModelFilter: uppercase entries, null replaced by an empty
				// list.
				this.versionFilter = value == null ? new List<string>( ) : value.ConvertAll( x => x.ToUpper( ) );
			}
		}

		public bool FilterByVersion => UseVersionFilter && VersionFilter.IsNotNullOrEmpty();

		
		[DbFieldName( "useMacFilter" )]
		public bool UseMacFilter { get; set; } = false;

		protected List<string> macFilter = new List<string>();

		[DbFieldName( "macFilter" )]
		public List<string> MacFilter
		{
			get => this.macFilter;
			set
			{
				// Same uppercase and null-to-empty handling as the other filter lists.
				this.macFilter = value == null ? new List<string>( ) : value.ConvertAll( x => x.ToUpper( ) );
			}
		}

		public bool FilterByMac => UseMacFilter && MacFilter.IsNotNullOrEmpty();

		[DbFieldName( "useNameFilter" )]
		public bool UseNameFilter { get; set; } = false;

		protected List<string> nameFilter = new List<string>();

		[DbFieldName( "nameFilter" )]
		public List<string> NameFilter
		{
			get => nameFilter;
			set
			{
				// Same uppercase and null-to-empty handling as the other filter lists.
				this.nameFilter = value == null ? new List<string>( ) : value.ConvertAll( x => x.ToUpper( ) );
			}
		}

		public bool FilterByName => UseNameFilter && NameFilter.IsNotNullOrEmpty();

		
		[DbFieldName( "useRegCodeFilter" )]
		public bool UseRegCodeFilter { get; set; } = false;

		protected List<string> regCodeFilter = new List<string>();

		[DbFieldName( "regCodeFilter" )]
		public List<string> RegCodeFilter
		{
			get => regCodeFilter;
			set
			{
				// Same uppercase and null-to-empty handling as the other filter lists.
				this.regCodeFilter = value == null ? new List<string>( ) : value.ConvertAll( x => x.ToUpper( ) );
			}
		}

		public bool FilterByRegCode => UseRegCodeFilter && RegCodeFilter.IsNotNullOrEmpty();

		[DbFieldName( "autoNameClients" )]
		public bool AutoNameClients { get; set; } = false;

		[DbFieldName( "naming_pattern" )]
		public string AutoNamingPattern
		{
			// Reads through to the settings object and gives string.Empty when none exists.
			get => this.autoNamingSettings != null
				? this.autoNamingSettings.NamingPattern
				: string.Empty;
			// The first write creates the settings from the group's current id and the pattern,
			// passing false and empty strings for the other constructor arguments; this path does
			// not copy Name into them.
			set
			{
				if( this.autoNamingSettings != null )
				{
					this.autoNamingSettings.NamingPattern = value.IsNotEmpty() ?  value : string.Empty;
				}
				else
				{
					this.autoNamingSettings = new GroupAutoNamingSettings( this.id, value.IsNotEmpty() ? value : string.Empty, false, "" ,"", "", "" );
				}
			}
		}
		
		public GroupAutoNamingSettings AutoNamingSettings
		{
			get => this.autoNamingSettings;
			// Keeps the caller's object, not a copy, and overwrites its GroupId and GroupName with
			// this group's values. Set Name first: later Name changes are not pushed into the
			// settings.
			set
			{
				this.autoNamingSettings = value;
				if( this.autoNamingSettings != null )
				{
					if( this.autoNamingSettings.GroupId != this.id )
					{
						this.autoNamingSettings.GroupId = this.id;
					}
					if( false == this.autoNamingSettings.GroupName.Equals( this.Name ) )
					{            
						this.autoNamingSettings.GroupName = this.Name;
					}
				}
			}
		}

		#region Auto Firmware Update
		[DbFieldName( "autoFwUpdate" )]
		public bool AutoFwUpdate { get; set; } = false;

		protected string autoFwVersion = string.Empty;

		[DbFieldName( "autoFwVersion" )]
		public string AutoFwVersion
		{
			get => this.autoFwVersion;
			set
			{
				// Stores the value only when IsNotEmpty holds, otherwise string.Empty.
				this.autoFwVersion = value.IsNotEmpty() ?  value : string.Empty;
			}
		}

		[DbFieldName( "autoFwDoFactory" )]
		public bool AutoFwDoFactory { get; set; } = false;

		[DbFieldName( "autoFwUsePeer" )]
		public bool AutoFwUsePeer { get; set; } = false;

		[DbFieldName( "autoFwAddons" )]
		public List<string> AutoFwAddons { get; set; } = new List<string>();

		/// <summary>
		/// Holds only bool or int values, because the string setter below stores nothing else; it
		/// is read and written only through DfwOptionsString.
		/// </summary>
		protected Dictionary<string, object> dfwOptions = new Dictionary<string, object>();

		[DbFieldName( "dfwOptions" )]
		public string DfwOptionsString
		{
			// Joins pairs as key=value with "&" and lowercases the value text, so {reboot: true,
			// retries: 3} becomes "reboot=true&retries=3". A bool's "True" becomes "true", which
			// bool.TryParse reads back.
			get => this.dfwOptions != null && this.dfwOptions.Count > 0
				? this.dfwOptions.Select( kvp =>
					$"{kvp.Key}={(kvp.Value != null ? kvp.Value.ToString().ToLower() : string.Empty)}" )
						.StringJoin( "&" )
				: string.Empty;
			set
			{
				// Parsing merges into the existing dictionary: an empty value clears nothing, and
				// a repeated key overwrites the earlier one.
				if( value.IsNotEmpty() )
				{
					// Pairs may be separated by ';' or '&'. For "a=1;b=yes&c=False", a is stored
					// as int 1, c as bool false, and b is dropped because it is neither bool nor
					// int.
					foreach( var kvp in value.Split( new[] { ';', '&' }, StringSplitOptions.RemoveEmptyEntries ) )
					{
						var sections = kvp.Split( new[] { '=' }, StringSplitOptions.RemoveEmptyEntries );
						// Empty parts are removed by the split, so "=5" leaves just ["5"] and is
						// skipped. "a=b=c" yields "b" as the value, which is then dropped as
						// neither bool nor int.
						if( sections.Length >= 2 && false == sections[ 0 ].IsEmpty())
						{
							// The bool parse runs first, so "true" becomes a bool; "1" fails that
							// parse and is stored as int 1.
							if( bool.TryParse( sections[ 1 ], out var b))
							{
								this.dfwOptions[ sections[ 0 ] ] = b;
							}
							else if( int.TryParse( sections[ 1 ], out var i) )
							{
								this.dfwOptions[ sections[ 0 ] ] = i;
							}
						}
					}
				}
			}
		}
		#endregion

		public bool CanDefer
		{
			// Without DeferralOptions the getter reports false, and the int pass-throughs below
			// report 0.
			get => this.DeferralOptions != null && this.DeferralOptions.CanDefer;
			set
			{
				// Any write creates DeferralOptions through its property setter, which stamps
				// GroupId and GroupName. Writing a default value still creates the object, so
				// MemberwiseEquals then differs from a group whose DeferralOptions is null.
				if( this.DeferralOptions == null )
				{
					this.DeferralOptions = new DeferralOptions();
				}
				this.DeferralOptions.CanDefer = value;
			}
		}

		public int AcceptTimeout
		{
			get => this.DeferralOptions?.AcceptTimeout ?? default( int );
			set
			{
				if( this.DeferralOptions == null )
				{
					this.DeferralOptions = new DeferralOptions();
				}
				this.DeferralOptions.AcceptTimeout = value;
			}
		}

		public int IdlePeriod
		{
			get => this.DeferralOptions?.IdlePeriod ?? default( int );
			set
			{
				if( this.DeferralOptions == null )
				{
					this.DeferralOptions = new DeferralOptions();
				}
				this.DeferralOptions.IdlePeriod = value;
			}
		}

		public bool OnReboot
		{
			get => this.DeferralOptions != null && this.DeferralOptions.OnReboot;
			set
			{
				if( this.DeferralOptions == null )
				{
					this.DeferralOptions = new DeferralOptions();
				}
				this.DeferralOptions.OnReboot = value;
			}
		}

		public int MaxDeferralTime
		{
			get => this.DeferralOptions?.MaxDeferralTime ?? default( int );
			set
			{
				if( this.DeferralOptions == null )
				{
					this.DeferralOptions = new DeferralOptions();
				}
				this.DeferralOptions.MaxDeferralTime = value;
			}
		}

		#region Deferral Option attributes
		private const string CanDeferValueName = "candefer";
		private const string AcceptTimeoutValueName = "autoaccept";
		private const string IdlePeriodValueName = "idle";
		private const string OnRebootValueName = "onreboot";
		private const string MaxDeferralTimeValueName = "maxdeferral";
		#endregion

		public DeferralOptions DeferralOptions
		{
			get => this.deferralOptions;
			set
			{
				// Same contract as AutoNamingSettings: the reference is kept, and its GroupId and
				// GroupName are overwritten with this group's current values.
				this.deferralOptions = value;
				if( this.deferralOptions != null )
				{
					if( this.deferralOptions.GroupId != this.id )
					{
						this.deferralOptions.GroupId = this.id;
					}
					if( false == this.deferralOptions.GroupName.Equals( this.Name ) )
					{            
						this.deferralOptions.GroupName = this.Name;
					}
				}
			}
		}

		[DbFieldName( "configGroupIds" )]
		public List<int> ConfigGroupIds { get; set; } = new List<int>();

		[DbFieldName( "xmlConfigObjectIds" )]
		public List<string>	XmlConfigObjectIds { get; set; } = new List<string>( );

		[DbFieldName("factoryBeforeAutoConfig")]
		public bool FactoryBeforeAutoConfig { get; set; } = false;

		[DbFieldName( "configuredIds" )]
		public List<string> ConfiguredClientIds { get; set; } = new List<string>( );

		[DbFieldName("clientCount")]
		public int ClientCount
		{
			// A null list makes ?.Count null, and null > 0 is false. For example, 12 loaded
			// clients give 12, while an empty list falls back to the stored clientCount.
			get => ThinClientList?.Count > 0 ? ThinClientList.Count : this.clientCount;
			set =>  this.clientCount = value;
		}
		
		/// <summary>
		/// Tests the raw Use flags, so a flag with an empty filter list still marks the group
		/// auto-populated. FilteredBeyondPlatform instead needs the platform flag plus at least one
		/// filter that has entries.
		/// </summary>
		public bool IsAutoPopulated => UsePlatformFilter || UseModelFilter || UseVersionFilter || UseRegCodeFilter || UseIpFilter || UseMacFilter || UseNameFilter;
		public bool FilteredBeyondPlatform => UsePlatformFilter && ( FilterByModel || FilterByVersion || FilterByIpAddress || FilterByMac || FilterByName || FilterByRegCode );
		
		
		/// <summary>
		/// Not copied by Clone and not compared by MemberwiseEquals or Equals.
		/// </summary>
		public List<ThinClient>		ThinClientList { get; set; } = new List<ThinClient>();

		/// <summary>
		/// A list of config groups used for auto config Listed in order of priority (this is the new auto-config)
		/// </summary>
		public List< ConfigGroup >	ConfigGroups { get; set; } = new List<ConfigGroup>();

		/// <summary>
		/// A list of config objects used for auto config Listed in order of priority (this is the new auto-config)
		/// </summary>
		public List< XmlConfigObject >	XmlConfigObjects { get; set; } = new List< XmlConfigObject >();

		public List< int >			SubGroupIds { get; set; } = new List<int>( );


		/// <summary>
		/// Each call builds a new instance that callers may change. ParentId is -1 here, while the
		/// search group keeps the default ParentId 0, the same value as ROOT_GROUP_ID.
		/// </summary>
		public static ThinClientGroup GetRoot( ) =>
			new ThinClientGroup( ROOT_GROUP_ID, ROOT_NAME )
				{
					ParentId	= -1,
					GroupType	= ThinClientGroupType.Root,
					Description	= ROOT_DESCRIPTION
				};

		public static ThinClientGroup GetSearch( ) =>
			new ThinClientGroup( SEARCH_GROUP_ID, SEARCH_NAME )
				{
					GroupType	= ThinClientGroupType.Search,
					Description	= SEARCH_DESCRIPTION
				};
		#endregion
		//--------------------------------------------------------------------------------
		#region Ctor & Dtor
		public ThinClientGroup( ) {}

		/// <summary>
		/// Writes the field directly and skips the Id setter; no settings objects exist yet to
		/// update.
		/// </summary>
		public ThinClientGroup( int id )
		{
			this.id = id;
		}

		public ThinClientGroup( int id, string name ) : this( id ) 
		{
			Name = name;
		}

		/// <summary>
		/// Keeps the caller's list reference, so later changes to that list show in ThinClientList
		/// and ClientCount.
		/// </summary>
		public ThinClientGroup( int id, string name, List< ThinClient > clientList ) : this( id, name )
		{
			ThinClientList = clientList;
		}
		#endregion
		//--------------------------------------------------------------------------------
		#region Methods
		private bool MatchesIpFilter( ThinClient tc ) =>
			FilterByIpAddress && CriteriaCollection.MatchesAny<IpAddressCriteria>( IpAddressFilter, tc.LastIP, tc.PrivateIP );
		
		/// <summary>
		/// Each Matches helper returns false when its filter is inactive; IsTcMember calls them
		/// only after checking the same FilterBy flag.
		/// </summary>
		private bool MatchesModelFilter( ThinClient tc ) =>
			FilterByModel && CriteriaCollection.Matches<StringCriteria>( ModelFilter, tc.Model );
		
		private bool MatchesVersionFilter( ThinClient tc ) =>
			FilterByVersion && CriteriaCollection.Matches<StringCriteria>( versionFilter, tc.VersionString );
		
		private bool MatchesRegCodeFilter( ThinClient tc ) =>
			FilterByRegCode && CriteriaCollection.Matches<StringCriteria>( regCodeFilter, tc.RegistrationCode );
		
		private bool MatchesMacFilter( ThinClient tc ) =>
			FilterByMac && CriteriaCollection.Matches<StringCriteria>( MacFilter, tc.MAC );
		
		private bool MatchesNameFilter( ThinClient tc ) =>
			FilterByName && CriteriaCollection.Matches<StringCriteria>( nameFilter, tc.Name );
		
		/// <summary>
		/// Filters combine with AND: every active filter must pass. The result is true only when at
		/// least one filter section ran, so a group with no active filter returns false for every
		/// non-null client.
		/// </summary>
		public bool IsTcMember( ThinClient tc )
		{
			if( null == tc )
			{
				return false;
			}
			
			var passedFilter = false;

			// Platform rules: Linux_163 accepts only Linux clients without XML config support, and
			// Linux_164 accepts only Linux clients with it. Any other Platform ordered above
			// Unknown needs an exact match, and Unknown sets no platform limit.
			if( UsePlatformFilter )
			{
				// Check Platforms first
				if( Platform == ClientPlatform.Linux_163 )
				{
					if( tc.Platform != ClientPlatform.Linux || tc.SupportsXmlConfig )
					{
						return false;
					}
				}
				else if( Platform == ClientPlatform.Linux_164 )
				{
					if( tc.Platform != ClientPlatform.Linux || false == tc.SupportsXmlConfig )
					{
						return false;
					}
				}
				else if( Platform > ClientPlatform.Unknown && Platform != tc.Platform )
				{
					return false;
				}
			
				// An AgentType ordered above Unknown limits agents; Unknown accepts any client
				// agent.
				if( AgentType > AgentType.Unknown )
				{
					// A group set to XTC accepts clients reporting XTC or TZSA; any other group
					// agent type needs an exact match.
					if( AgentType == AgentType.XTC && tc.AgentType != AgentType.XTC && tc.AgentType != AgentType.TZSA )
					{
						return false;
					}
					else if( AgentType != AgentType.XTC && AgentType != tc.AgentType )
					{
						return false;
					}
				}
				// Reached only after the platform and agent checks pass, so a platform-only group
				// with Unknown platform and agent accepts every non-null client.
				passedFilter = true;
			}
			
			//Next, if we are filtering Reg code, this is the easy one (edge case)
			if( FilterByRegCode )
			{
				// This and each block below returns false at once on a mismatch, so later filters
				// are not evaluated for that client.
				if( MatchesRegCodeFilter( tc ) )
				{
					passedFilter = true;
				}
				else
				{
					return false;
				}
			}
			
			//Now, we check the other stuff to filter
			if( FilterByIpAddress )
			{
				if( MatchesIpFilter( tc ) )
				{
					passedFilter = true;
				}
				else
				{
					return false;
				}
			}
			
			if( FilterByMac )
			{
				if( MatchesMacFilter( tc ) )
				{
					passedFilter = true;
				}
				else
				{
					return false;
				}
			}
			
			if( FilterByModel )
			{
				if( MatchesModelFilter( tc ) )
				{
					passedFilter = true;
				}
				else
				{
					return false;
				}
			}

			if( FilterByVersion )
			{
				if( MatchesVersionFilter( tc ) )
				{
					passedFilter = true;
				}
				else
				{
					return false;
				}
			}
			
			if( FilterByName )
			{
				if( MatchesNameFilter( tc ) )
				{
					passedFilter = true;
				}
				else
				{
					return false;
				}
			}

			// False here means no filter section was active.
			return passedFilter;
		}

		public object Clone()
		{
			// Building through the (Id, Name) constructor sets Name before the AutoNamingSettings
			// and DeferralOptions setters run in the initializer, so the cloned settings get this
			// group's id and name. Filter lists pass through their setters again. ThinClientList,
			// ConfigGroups, XmlConfigObjects, SubGroupIds, the stored client count, Type and the
			// UI element lists are not copied. Options round-trip through DfwOptionsString.
			return new ThinClientGroup( this.Id, this.Name )
				{
					ParentId						= ParentId,
					GroupType						= this.GroupType,
					Description						= this.Description,

				
					UsePlatformFilter				= this.UsePlatformFilter,
					Platform						= this.Platform,
					AgentType						= this.AgentType,
				
					UseIpFilter						= UseIpFilter,
					StartIP							= StartIP,
					EndIP							= EndIP,
					IpAddressFilter					= IpAddressFilter.Clone(),
					
					UseModelFilter					= UseModelFilter,
					ModelFilter						= ModelFilter.Clone(),
				
					UseVersionFilter				= UseVersionFilter,
					VersionFilter					= VersionFilter.Clone(),

					UseMacFilter					= UseMacFilter,
					MacFilter						= MacFilter.Clone(),

					UseNameFilter					= UseNameFilter,
					NameFilter						= NameFilter.Clone(),
					
					UseRegCodeFilter				= UseRegCodeFilter,
					RegCodeFilter					= RegCodeFilter.Clone(),
				
					AutoNameClients					= this.AutoNameClients,
					AutoNamingSettings				= this.AutoNamingSettings != null
						? (GroupAutoNamingSettings)this.AutoNamingSettings.Clone()
						: null,
				
					AutoFwUpdate					= this.AutoFwUpdate,
					AutoFwVersion					= this.AutoFwVersion,
					AutoFwDoFactory					= this.AutoFwDoFactory,
					AutoFwUsePeer					= this.AutoFwUsePeer,
					AutoFwAddons					= new List<string>( this.AutoFwAddons ),
					DfwOptionsString				= this.DfwOptionsString,
				
					DeferralOptions					= this.DeferralOptions != null
						? (DeferralOptions)this.DeferralOptions.Clone()
						: null,

					ConfigGroupIds					= ConfigGroupIds.ToList(),
					XmlConfigObjectIds				= XmlConfigObjectIds.ToList(),
					FactoryBeforeAutoConfig			= this.FactoryBeforeAutoConfig,
					ConfiguredClientIds				= ConfiguredClientIds.Clone()
				};
		}
		
			/// <summary>
		/// Checks to see if all member fields are equal.
		/// Useful for unit tests, mostly.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool MemberwiseEquals( ThinClientGroup other )
		{
			// Strings and string lists compare ignoring case, but lists must match in order, so
			// ["A","B"] against ["b","a"] is false. ConfigGroupIds and XmlConfigObjectIds compare
			// exactly. StartIP, EndIP, Type and the client list are not compared.
			if( other == null )
			{
				return false;
			}
			// The static Equals is false when exactly one side's nested settings object is null.
			if( Id.Equals( other.Id ) && 
				ParentId.Equals( other.ParentId ) && 
				GroupType.Equals( other.GroupType ) &&
				Name.EqualsIgnoreCase( other.Name ) &&
				Description.EqualsIgnoreCase( other.Description ) &&
			
				//Attributes used when UsePlatformFilter is true
				UsePlatformFilter.Equals( other.UsePlatformFilter ) &&
				Platform.Equals( other.Platform ) && 
				AgentType.Equals( other.AgentType ) && 
				
				UseIpFilter.Equals( other.UseIpFilter ) &&
				IpAddressFilter.SequenceEqual( other.IpAddressFilter, StringComparer.OrdinalIgnoreCase ) &&
				
				UseModelFilter.Equals( other.UseModelFilter ) &&
				ModelFilter.SequenceEqual( other.ModelFilter, StringComparer.OrdinalIgnoreCase ) &&
				
				UseVersionFilter.Equals( other.UseVersionFilter ) &&
				VersionFilter.SequenceEqual( other.VersionFilter, StringComparer.OrdinalIgnoreCase ) &&

				UseMacFilter.Equals( other.UseMacFilter ) &&
				MacFilter.SequenceEqual( other.MacFilter, StringComparer.OrdinalIgnoreCase ) &&

				UseNameFilter.Equals( other.UseNameFilter ) &&
				NameFilter.SequenceEqual( other.NameFilter, StringComparer.OrdinalIgnoreCase ) &&
				
				UseRegCodeFilter.Equals( other.UseRegCodeFilter ) &&
				RegCodeFilter.SequenceEqual( other.RegCodeFilter, StringComparer.OrdinalIgnoreCase ) &&

				AutoNameClients.Equals( other.AutoNameClients ) &&
				Equals( AutoNamingSettings, other.AutoNamingSettings ) &&

				AutoFwUpdate.Equals( other.AutoFwUpdate ) &&
				AutoFwVersion.EqualsIgnoreCase( other.AutoFwVersion ) &&
				AutoFwAddons.SequenceEqual( other.AutoFwAddons, StringComparer.OrdinalIgnoreCase ) &&
				AutoFwDoFactory.Equals( other.AutoFwDoFactory ) &&
				AutoFwUsePeer.Equals( other.AutoFwUsePeer ) &&
				DfwOptionsString.EqualsIgnoreCase( other.DfwOptionsString ) &&
			
				Equals( DeferralOptions, other.DeferralOptions ) &&
			
				ConfigGroupIds.SequenceEqual( other.ConfigGroupIds ) &&
				XmlConfigObjectIds.SequenceEqual( other.XmlConfigObjectIds ) &&
				FactoryBeforeAutoConfig.Equals( other.FactoryBeforeAutoConfig ) &&
				ConfiguredClientIds.SequenceEqual( other.ConfiguredClientIds, StringComparer.OrdinalIgnoreCase )
			)
			{
				return true;
			}
			return false;
		}
		
		public override bool Equals( object obj )
		{
			if( ReferenceEquals( this, obj ) )
			{
				return true;
			}
			// Passes to the typed Equals, so two groups with the same Id but different names or
			// filters are equal.
			return obj is ThinClientGroup && Equals( obj as ThinClientGroup );
		}

		public bool Equals( ThinClientGroup other )
		{
			if( ReferenceEquals( this, other ) )
			{
				return true;
			}
			
			if( other == null )
			{
				return false;
			}
			// Only Id is compared; use MemberwiseEquals to compare configuration.
			return this.Id == other.Id;
		}
		
		public static bool operator ==( ThinClientGroup a, ThinClientGroup b )
		{
			// If both are null, or both are same instance, return true.
			if( ReferenceEquals( a, b ) )
			{
				return true;
			}

			// If one is null, but not both, return false.
			if( ( (object)a == null ) || ( (object)b == null ) )
			{
				return false;
			}

			return a.Equals( b );
		}

		public static bool operator !=( ThinClientGroup a, ThinClientGroup b )
		{
			return !( a == b );
		}

		public override int GetHashCode()
		{
			// Get the unique id of this instance and return it.
			return this.Id.GetHashCode();
		}

		public override string ToString( )
		{
			// A group named Lab with Id 5, an active Use flag and GroupType Logical prints "Lab"
			// (5),  AutoPopulated Logical, with two spaces after the comma from the padded text.
			return $"\"{Name}\" ({Id}), {( IsAutoPopulated ? " AutoPopulated " : string.Empty )}{GroupType}";
		}
		#endregion
	} //ThinClientGroup
	//------------------------------------------------------------------------------------


	//------------------------------------------------------------------------------------
	[ Serializable ]
	public class ThinClientGroupComparer : IEqualityComparer< ThinClientGroup >
	{
		public bool Equals( ThinClientGroup x, ThinClientGroup y )
		{
			// If both are same instance, return true.
			if( ReferenceEquals( x, y ) )
			{
				return true;
			}

			// If one is null, but not both, return false.
			if( ( x == null ) || ( y == null ) )
			{
				return false;
			}

			return x.Id == y.Id;
		}

		public int GetHashCode( ThinClientGroup group )
		{
			// A null group hashes to 0.
			if( group == null )
			{
				return 0;
			}

			// Calculate the hash using Id
			return group.Id.GetHashCode();
		}
	} //ThinClientGroupComparer
	//------------------------------------------------------------------------------------
}
