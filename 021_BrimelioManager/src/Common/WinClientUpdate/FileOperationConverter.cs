/*
 * Converts the FileOperation enum to and from text for component-model binding. Parsing ignores
 * case, output uses each value's display name, and other source or target types go to
 * EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common.WinClientUpdate
{
    [Serializable]
    public class FileOperationConverter : EnumConverter
    {
        public FileOperationConverter() : base(typeof(FileOperation)) { }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string stringValue = "";
            if (value is string)
            {
                // Surrounding whitespace is trimmed first, so blank or whitespace-only text throws
                // instead of parsing.
                if (String.IsNullOrWhiteSpace(stringValue = (value as string).Trim()))
                    throw new ArgumentNullException("FileOperation");
                return Brimelio.Manager.Toolkit.EnumHelper.Parse<FileOperation>(stringValue, true);						//  second argument is case insensitive
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type targetType)
        {
            if (typeof(String) == targetType)
                return (value as Enum).GetDisplayName();
            return base.ConvertTo(context, culture, value, targetType);
        }
    }
}
