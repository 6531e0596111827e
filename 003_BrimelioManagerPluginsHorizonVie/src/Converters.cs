using System;
using System.ComponentModel;
using System.Globalization;

namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
    /// <summary>
    /// Shows a boolean in the property grid under two given names, and reads either name back,
    /// ignoring case.
    /// </summary>
    public abstract class NamedBooleanConverter : BooleanConverter
    {
        private readonly string trueText;
        private readonly string falseText;

        protected NamedBooleanConverter(string trueText, string falseText)
        {
            this.trueText = trueText;
            this.falseText = falseText;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is bool)
                return (bool)value ? trueText : falseText;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                if (string.Equals(text.Trim(), trueText, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (string.Equals(text.Trim(), falseText, StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(new[] { true, false });
        }
    }

    /// <summary>
    /// A policy that is set or left to the client's default.
    /// </summary>
    public class PolicyStateConverter : NamedBooleanConverter
    {
        public PolicyStateConverter() : base("Configured", "Not Configured") { }
    }

    /// <summary>
    /// A feature switched on or off.
    /// </summary>
    public class EnableDisableConverter : NamedBooleanConverter
    {
        public EnableDisableConverter() : base("Enabled", "Disabled") { }
    }
}
