/*
 * Lets a property grid edit int properties as text. Strings convert to a parsed int and ints
 * convert back to their decimal string, while every other source or target type goes to the
 * TypeConverter base.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Brimelio.Manager.Plugins.ObderenQuestPlugin
{
    [SerializableAttribute()]
    public class IntegerTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // The culture argument is not used here. Text that is not a whole number in int
                // range, such as "8o" or "3000000000", returns null instead of throwing.
                if (!int.TryParse((string)value, out int ret))
                    return null;
                else
                    return ret;
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type targetType)
        {
            if (targetType == typeof(string))
                return true;

            return base.CanConvertTo(context, targetType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type targetType)
        {
            // The value must be a boxed int here; for example, 443 becomes "443".
            if (targetType == typeof(string))
                return ((int)value).ToString();
            return base.ConvertTo(context, culture, value, targetType);
        }
    }
}
