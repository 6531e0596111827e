using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.CitrixPlugin
{
    /// <summary>
    /// Converts <see cref="LogonMethod"/> enum value to and from a <see cref="System.String"/>.
    /// For use at design time or conversely, in the Windows Registry.
    /// </summary>
    public class LogonMethodConverter : EnumConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LogonMethodConverter"/> class.
        /// </summary>
        public LogonMethodConverter()
            : base(typeof(LogonMethod))
        {
        }

        /// <summary>
        /// Converts given <see cref="System.String"/> value to an equivalent <see cref="LogonMethod"/>.
        /// </summary>
        /// <param name="context">Ignored.</param>
        /// <param name="culture">Ignored.</param>
        /// <param name="value"><see cref="System.String"/> to convert to <see cref="LogonMethod"/> equivalent.</param>
        /// <returns><see cref="LogonMethod"/> equivalent of the given <see cref="System.String"/>.</returns>
        /// <exception cref="System.ArgumentNullException">The given <see cref="System.String"/> is null or contains only whitespace.</exception>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Starts empty so that only a trimmed string value reaches the parse below.
            string str = string.Empty;

            if (value is string)
            {
                // Trimming comes before the check, so a value of only spaces is rejected here
                // rather than handed to the parser.
                if (string.IsNullOrWhiteSpace(str = (value as string).Trim()))
                {
                    // The reported parameter name is the registry value name, not "value", so the
                    // message points at the setting.
                    throw new ArgumentNullException("LogonMethod");
                }

                // Parsing ignores case, so text typed by hand or stored with any casing maps to
                // the same member.
                return EnumHelper.Parse<LogonMethod>(str, true);
            }

            // Values that are not strings, including null, go to the EnumConverter base.
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Converts given <see cref="LogonMethod"/> to an a String equivalent.
        /// </summary>
        /// <param name="context">Ignored.</param>
        /// <param name="culture">Ignored.</param>
        /// <param name="value">Instance of <see cref="LogonMethod"/> to convert to <see cref="System.String"/> equivalent.</param>
        /// <param name="targetType">Should equal typeof(<see cref="System.String"/>).</param>
        /// <returns><see cref="System.String"/> equivalent of given <see cref="LogonMethod"/></returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type targetType)
        {
            // Only a string target gets the display name; every other target type goes to the base
            // converter.
            if (typeof(string) == targetType)
            {
                return EnumHelper.GetDisplayName(value as Enum);
            }

            return base.ConvertTo(context, culture, value, targetType);
        }
    }
}
