using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Sysprep
{
	/// <summary>
	/// A locale named by its English display name, e.g. "English (United States)"; LocaleId is the
	/// culture name written to the answer file, e.g. "en-US".
	/// </summary>
	[Serializable]
	public class Locale : IEquatable<Locale>
	{
		/// <summary>
		/// English display name to culture name, for every specific culture; a repeated display
		/// name keeps the first culture.
		/// </summary>
		public static readonly SortedList<string, string> LOCALES = GetLocales();

		[TypeConverter( typeof( LocaleConverter ) )]
		public string Name { get; set; }

		public string LocaleId
		{
			get
			{
				string id;
				return (Name != null && LOCALES.TryGetValue( Name, out id )) ? id : "";
			}
		}

		public Locale()
		{ }

		public Locale( string name )
		{
			Name = name;
		}

		/// <summary>
		/// One Locale per locale id (culture name or "LCID:keyboard" as in "0409:00000409").
		/// </summary>
		public static Locale[] Parse( params string[] localeIds )
		{
			return localeIds.Select( id => new Locale( FindLocaleName( id ) ) ).ToArray();
		}

		/// <summary>
		/// Gives the LOCALES name for a culture name, an "LCID:keyboard" id or a name already in
		/// LOCALES. A blank id (the invariant culture) gives the en-US name; an unknown id is given
		/// back as it is.
		/// </summary>
		public static string FindLocaleName( string cultureName )
		{
			var id = string.IsNullOrWhiteSpace( cultureName ) ? "en-US" : cultureName.Trim();
			if( LOCALES.ContainsKey( id ) )
				return id;

			try
			{
				if( id.Contains( ":" ) )
					id = new CultureInfo( int.Parse( id.Substring( 0, id.IndexOf( ':' ) ), NumberStyles.HexNumber ) ).Name;
				var name = LOCALES.FirstOrDefault( l => l.Value.EqualsIgnoreCase( id ) ).Key;
				if( name == null && !string.IsNullOrEmpty( id = CultureInfo.CreateSpecificCulture( id ).Name ) )
					name = LOCALES.FirstOrDefault( l => l.Value.EqualsIgnoreCase( id ) ).Key;
				if( name != null )
					return name;
			}
			catch( Exception )
			{ }
			return cultureName;
		}

		protected static SortedList<string, string> GetLocales()
		{
			var locales = new SortedList<string, string>();
			foreach( var ci in CultureInfo.GetCultures( CultureTypes.SpecificCultures ) )
			{
				if( !string.IsNullOrEmpty( ci.Name ) && !locales.ContainsKey( ci.EnglishName ) )
					locales.Add( ci.EnglishName, ci.Name );
			}
			return locales;
		}

		public override string ToString()
		{
			return Name ?? "";
		}

		public bool Equals( Locale other )
		{
			return other != null && string.Equals( Name, other.Name );
		}

		public override bool Equals( object obj )
		{
			return Equals( obj as Locale );
		}

		public override int GetHashCode()
		{
			return Name != null ? Name.GetHashCode() : 0;
		}
	}
}
