using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Brimelio.Manager.Sysprep
{
	/// <summary>
	/// Offers the Locale.LOCALES names for a locale name property.
	/// </summary>
	public class LocaleConverter : StringConverter
	{
		public override bool GetStandardValuesSupported( ITypeDescriptorContext context ) { return true; }
		public override bool GetStandardValuesExclusive( ITypeDescriptorContext context ) { return true; }
		public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
		{
			return new StandardValuesCollection( Locale.LOCALES.Keys.ToList() );
		}
	}

	/// <summary>
	/// Offers the display names of SysprepSettings.TimeZones.
	/// </summary>
	public class TimeZoneConverter : StringConverter
	{
		public override bool GetStandardValuesSupported( ITypeDescriptorContext context ) { return true; }
		public override bool GetStandardValuesExclusive( ITypeDescriptorContext context ) { return true; }
		public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
		{
			return new StandardValuesCollection( SysprepSettings.TimeZones.Keys.ToList() );
		}
	}

	/// <summary>
	/// Offers SysprepSettings.ColorDepths (bits per pixel).
	/// </summary>
	public class ColorDepthConverter : Int32Converter
	{
		public override bool GetStandardValuesSupported( ITypeDescriptorContext context ) { return true; }
		public override bool GetStandardValuesExclusive( ITypeDescriptorContext context ) { return true; }
		public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
		{
			return new StandardValuesCollection( SysprepSettings.ColorDepths );
		}
	}

	/// <summary>
	/// Converts a DisplayResolution to and from "width x height", or "&lt;Unspecified&gt;" for
	/// the empty one, and offers the unspecified one followed by DisplayResolution.Resolutions.
	/// </summary>
	public class ResolutionConverter : TypeConverter
	{
		public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
		{
			return sourceType == typeof( string ) || base.CanConvertFrom( context, sourceType );
		}

		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			var text = value as string;
			if( text == null )
				return base.ConvertFrom( context, culture, value );
			if( string.IsNullOrWhiteSpace( text ) || text.Trim() == DisplayResolution.UNSPECIFIED )
				return new DisplayResolution();

			var parts = text.Split( new[] { 'x', 'X', '*' }, StringSplitOptions.RemoveEmptyEntries );
			int width, height;
			if( parts.Length != 2 || !int.TryParse( parts[0].Trim(), out width ) || !int.TryParse( parts[1].Trim(), out height ) )
				throw new FormatException( string.Format( "'{0}' is not a resolution of the form 'width x height'.", text ) );
			return new DisplayResolution( width, height );
		}

		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			if( destinationType == typeof( string ) && value is DisplayResolution )
				return value.ToString();
			return base.ConvertTo( context, culture, value, destinationType );
		}

		public override bool GetStandardValuesSupported( ITypeDescriptorContext context ) { return true; }
		public override bool GetStandardValuesExclusive( ITypeDescriptorContext context ) { return false; }
		public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
		{
			var values = DisplayResolution.Resolutions;
			values.Insert( 0, new DisplayResolution() );
			return new StandardValuesCollection( values );
		}
	}
}
