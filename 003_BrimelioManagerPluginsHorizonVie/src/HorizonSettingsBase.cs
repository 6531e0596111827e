using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Win32;

using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;
using Brimelio.Manager.Common;
using Brimelio.Manager.Plugins;
using Brimelio.Manager.Client;

namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
    /// <summary>
    /// Represents the various enumerations used to transcode Horizon View Desktop Settings values
    /// to and from their English text equivalents in the View Client UI.
    /// While the options and resulting registries values for Horizon View Settings are rather straightforward, 
    /// C# enumerations are generally not very well suited to this kind of application since they are typically
    /// defined with 'constant' names rather expressed using (user-friendly) display-type names.
    /// As such, we employ custom converters and 'internal' names to meet the express requirement to use the exact 
    /// tokens described in the ADMX/ADML templates, while otherwise being able to employ simple and
    /// well-understood enumeration-based Settings properties.
    /// </summary>
    #region Horizon View Setting property type converters
    [Serializable]
    public class DesktopLayoutConverter : EnumConverter
    {
        /// <summary>
        /// Initializes a new <see cref="DesktopLayoutConverter"/> object.
        /// </summary>
        public DesktopLayoutConverter() : base(typeof(DesktopLayout)) { }

        #region Overrides of TypeConverter
        /// <summary>
        /// Converts from the <see cref="string"/> type to the <see cref="Enum"/> type, 
        /// returning a <see cref="DesktopLayout"/> value corresponding to the string name provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The string to be converted to a <see cref="DesktopLayout"/> value.</param>
        /// <returns>
        /// The <see cref="DesktopLayout"/> associated with the parameter string if the supplied value is a string.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string v = "";

            if (value is string)
            {
                // Null never reaches this check, since "is string" is false for null and goes to
                // the base converter; only empty or whitespace text throws.
                if (String.IsNullOrWhiteSpace(v = ((string)value).Trim()))
                {
                    throw new ArgumentNullException("DesktopLayout");
                }

                // Text is matched without regard to case after trimming, so " layout " and
                // "Layout" parse alike when either names a member.
                return EnumHelper.Parse<DesktopLayout>(v, true);
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Converts from the <see cref="Enum"/> type to the requested type, 
        /// returning a <see cref="string"/> name corresponse to the <see cref="DesktopLayout"/> value provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The value to be converted.</param>
        /// <param name="targetType">The caller-specified <see cref="Type"/> to which the value is to be converted.</param>
        /// <returns>
        /// The object type that represents the converted value, provided that the supplied <see cref="Enum"/> type
        /// is <see cref="DesktopLayout"/> and the desired type is <see cref="string"/>.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type targetType)
        {
            if (typeof(string) == targetType)
            {
                // Any target type other than string goes to the base EnumConverter; a non-Enum
                // value passes null to GetDisplayName.
                return EnumHelper.GetDisplayName(value as Enum);
            }

            return base.ConvertTo(context, culture, value, targetType);
        }
        #endregion Overrides of TypeConverter
    }

    /// <summary>
    /// This converter and the ones after it repeat the DesktopLayout pattern for their own enum:
    /// trimmed case-insensitive parse in, display name out.
    /// </summary>
    [Serializable]
    public class ExitBehaviorConverter : EnumConverter
    {
        /// <summary>
        /// Initializes a new <see cref="ExitBehaviorConverter"/> object.
        /// </summary>
        public ExitBehaviorConverter() : base(typeof(ExitBehavior)) { }

        #region Overrides of TypeConverter
        /// <summary>
        /// Converts from the <see cref="string"/> type to the <see cref="Enum"/> type, 
        /// returning a <see cref="ExitBehavior"/> value corresponding to the string name provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The string to be converted to a <see cref="ExitBehavior"/> value.</param>
        /// <returns>
        /// The <see cref="ExitBehavior"/> associated with the parameter string if the supplied value is a string.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string v = "";

            if (value is string)
            {
                if (String.IsNullOrWhiteSpace(v = ((string)value).Trim()))
                {
                    throw new ArgumentNullException("ExitBehavior");
                }

                return EnumHelper.Parse<ExitBehavior>(v, true);
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Converts from the <see cref="Enum"/> type to the requested type, 
        /// returning a <see cref="string"/> name corresponse to the <see cref="ExitBehavior"/> value provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The value to be converted.</param>
        /// <param name="targetType">The caller-specified <see cref="Type"/> to which the value is to be converted.</param>
        /// <returns>
        /// The object type that represents the converted value, provided that the supplied <see cref="Enum"/> type
        /// is <see cref="ExitBehavior"/> and the desired type is <see cref="string"/>.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type targetType)
        {
            if (typeof(string) == targetType)
            {
                return EnumHelper.GetDisplayName(value as Enum);
            }

            return base.ConvertTo(context, culture, value, targetType);
        }
        #endregion Overrides of TypeConverter
    }

    [Serializable]
    public class ColorDepthConverter : EnumConverter
    {
        /// <summary>
        /// Initializes a new <see cref="ColorDepthConverter"/> object.
        /// </summary>
        public ColorDepthConverter() : base(typeof(ColorDepth)) { }

        #region Overrides of TypeConverter
        /// <summary>
        /// Converts from the <see cref="string"/> type to the <see cref="Enum"/> type, 
        /// returning a <see cref="ColorDepth"/> value corresponding to the string name provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The string to be converted to a <see cref="ColorDepth"/> value.</param>
        /// <returns>
        /// The <see cref="ColorDepth"/> associated with the parameter string if the supplied value is a string.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string v = "";

            if (value is string)
            {
                if (String.IsNullOrWhiteSpace(v = ((string)value).Trim()))
                {
                    throw new ArgumentNullException("ColorDepth");
                }

                return EnumHelper.Parse<ColorDepth>(v, true);
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Converts from the <see cref="Enum"/> type to the requested type, 
        /// returning a <see cref="string"/> name corresponse to the <see cref="ColorDepth"/> value provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The value to be converted.</param>
        /// <param name="targetType">The caller-specified <see cref="Type"/> to which the value is to be converted.</param>
        /// <returns>
        /// The object type that represents the converted value, provided that the supplied <see cref="Enum"/> type
        /// is <see cref="ColorDepth"/> and the desired type is <see cref="string"/>.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type targetType)
        {
            if (typeof(string) == targetType)
            {
                return EnumHelper.GetDisplayName(value as Enum);
            }

            return base.ConvertTo(context, culture, value, targetType);
        }
        #endregion Overrides of TypeConverter
    }

    [Serializable]
    public class AudioRedirectionModeConverter : EnumConverter
    {
        /// <summary>
        /// Initializes a new <see cref="AudioRedirectionModeConverter"/> object.
        /// </summary>
        public AudioRedirectionModeConverter() : base(typeof(AudioRedirectionMode)) { }

        #region Overrides of TypeConverter
        /// <summary>
        /// Converts from the <see cref="string"/> type to the <see cref="Enum"/> type, 
        /// returning a <see cref="AudioRedirectionMode"/> value corresponding to the string name provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The string to be converted to a <see cref="AudioRedirectionMode"/> value.</param>
        /// <returns>
        /// The <see cref="AudioRedirectionMode"/> associated with the parameter string if the supplied value is a string.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string v = "";

            if (value is string)
            {
                if (String.IsNullOrWhiteSpace(v = ((string)value).Trim()))
                {
                    throw new ArgumentNullException("AudioRedirectionMode");
                }

                return EnumHelper.Parse<AudioRedirectionMode>(v, true);
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Converts from the <see cref="Enum"/> type to the requested type, 
        /// returning a <see cref="string"/> name corresponse to the <see cref="AudioRedirectionMode"/> value provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The value to be converted.</param>
        /// <param name="targetType">The caller-specified <see cref="Type"/> to which the value is to be converted.</param>
        /// <returns>
        /// The object type that represents the converted value, provided that the supplied <see cref="Enum"/> type
        /// is <see cref="AudioRedirectionMode"/> and the desired type is <see cref="string"/>.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type targetType)
        {
            if (typeof(string) == targetType)
            {
                return EnumHelper.GetDisplayName(value as Enum);
            }

            return base.ConvertTo(context, culture, value, targetType);
        }
        #endregion Overrides of TypeConverter
    }

    [Serializable]
    public class KeyboardHookModeConverter : EnumConverter
    {
        /// <summary>
        /// Initializes a new <see cref="KeyboardHookModeConverter"/> object.
        /// </summary>
        public KeyboardHookModeConverter() : base(typeof(KeyboardHookMode)) { }

        #region Overrides of TypeConverter
        /// <summary>
        /// Converts from the <see cref="string"/> type to the <see cref="Enum"/> type, 
        /// returning a <see cref="KeyboardHookMode"/> value corresponding to the string name provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The string to be converted to a <see cref="KeyboardHookMode"/> value.</param>
        /// <returns>
        /// The <see cref="KeyboardHookMode"/> associated with the parameter string if the supplied value is a string.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string v = "";

            if (value is string)
            {
                if (String.IsNullOrWhiteSpace(v = ((string)value).Trim()))
                {
                    throw new ArgumentNullException("KeyboardHookMode");
                }

                return EnumHelper.Parse<KeyboardHookMode>(v, true);
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Converts from the <see cref="Enum"/> type to the requested type, 
        /// returning a <see cref="string"/> name corresponse to the <see cref="KeyboardHookMode"/> value provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The value to be converted.</param>
        /// <param name="targetType">The caller-specified <see cref="Type"/> to which the value is to be converted.</param>
        /// <returns>
        /// The object type that represents the converted value, provided that the supplied <see cref="Enum"/> type
        /// is <see cref="KeyboardHookMode"/> and the desired type is <see cref="string"/>.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type targetType)
        {
            if (typeof(string) == targetType)
            {
                return EnumHelper.GetDisplayName(value as Enum);
            }

            return base.ConvertTo(context, culture, value, targetType);
        }
        #endregion Overrides of TypeConverter
    }

    [Serializable]
    public class CertCheckModeConverter : EnumConverter
    {
        /// <summary>
        /// Initializes a new <see cref="CertCheckModeConverter"/> object.
        /// </summary>
        public CertCheckModeConverter() : base(typeof(CertCheckMode)) { }

        #region Overrides of TypeConverter
        /// <summary>
        /// Converts from the <see cref="string"/> type to the <see cref="Enum"/> type, 
        /// returning a <see cref="CertCheckMode"/> value corresponding to the string name provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The string to be converted to a <see cref="CertCheckMode"/> value.</param>
        /// <returns>
        /// The <see cref="CertCheckMode"/> associated with the parameter string if the supplied value is a string.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string v = "";

            if (value is string)
            {
                if (String.IsNullOrWhiteSpace(v = ((string)value).Trim()))
                {
                    throw new ArgumentNullException("CertCheckMode");
                }

                return EnumHelper.Parse<CertCheckMode>(v, true);
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Converts from the <see cref="Enum"/> type to the requested type, 
        /// returning a <see cref="string"/> name corresponse to the <see cref="CertCheckMode"/> value provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The value to be converted.</param>
        /// <param name="targetType">The caller-specified <see cref="Type"/> to which the value is to be converted.</param>
        /// <returns>
        /// The object type that represents the converted value, provided that the supplied <see cref="Enum"/> type
        /// is <see cref="CertCheckMode"/> and the desired type is <see cref="string"/>.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type targetType)
        {
            if (typeof(string) == targetType)
            {
                return EnumHelper.GetDisplayName(value as Enum);
            }

            return base.ConvertTo(context, culture, value, targetType);
        }
        #endregion Overrides of TypeConverter
    }

    [Serializable]
    public class VchanModeConverter : EnumConverter
    {
        /// <summary>
        /// Initializes a new <see cref="VchanModeConverter"/> object.
        /// </summary>
        public VchanModeConverter() : base(typeof(VchanMode)) { }

        #region Overrides of TypeConverter
        /// <summary>
        /// Converts from the <see cref="string"/> type to the <see cref="Enum"/> type, 
        /// returning a <see cref="VchanMode"/> value corresponding to the string name provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The string to be converted to a <see cref="VchanMode"/> value.</param>
        /// <returns>
        /// The <see cref="VchanMode"/> associated with the parameter string if the supplied value is a string.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string v = "";

            if (value is string)
            {
                if (String.IsNullOrWhiteSpace(v = ((string)value).Trim()))
                {
                    throw new ArgumentNullException("VchanMode");
                }

                return EnumHelper.Parse<VchanMode>(v, true);
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Converts from the <see cref="Enum"/> type to the requested type, 
        /// returning a <see cref="string"/> name corresponse to the <see cref="VchanMode"/> value provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The value to be converted.</param>
        /// <param name="targetType">The caller-specified <see cref="Type"/> to which the value is to be converted.</param>
        /// <returns>
        /// The object type that represents the converted value, provided that the supplied <see cref="Enum"/> type
        /// is <see cref="VchanMode"/> and the desired type is <see cref="string"/>.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type targetType)
        {
            if (typeof(string) == targetType)
            {
                return EnumHelper.GetDisplayName(value as Enum);
            }

            return base.ConvertTo(context, culture, value, targetType);
        }
        #endregion Overrides of TypeConverter
    }

    [Serializable]
    public class TransportSessionPriorityConverter : EnumConverter
    {
        /// <summary>
        /// Initializes a new <see cref="TransportSessionPriorityConverter"/> object.
        /// </summary>
        public TransportSessionPriorityConverter() : base(typeof(TransportSessionPriority)) { }

        #region Overrides of TypeConverter
        /// <summary>
        /// Converts from the <see cref="string"/> type to the <see cref="Enum"/> type, 
        /// returning a <see cref="TransportSessionPriority"/> value corresponding to the string name provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The string to be converted to a <see cref="TransportSessionPriority"/> value.</param>
        /// <returns>
        /// The <see cref="TransportSessionPriority"/> associated with the parameter string if the supplied value is a string.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string v = "";

            if (value is string)
            {
                if (String.IsNullOrWhiteSpace(v = ((string)value).Trim()))
                {
                    throw new ArgumentNullException("TransportSessionPriority");
                }

                return EnumHelper.Parse<TransportSessionPriority>(v, true);
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Converts from the <see cref="Enum"/> type to the requested type, 
        /// returning a <see cref="string"/> name corresponse to the <see cref="TransportSessionPriority"/> value provided.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> object that provides additional information relative to contextual support.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/> object that represents a specific multilingual application deployment culture.
        /// </param>
        /// <param name="value">The value to be converted.</param>
        /// <param name="targetType">The caller-specified <see cref="Type"/> to which the value is to be converted.</param>
        /// <returns>
        /// The object type that represents the converted value, provided that the supplied <see cref="Enum"/> type
        /// is <see cref="TransportSessionPriority"/> and the desired type is <see cref="string"/>.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type targetType)
        {
            if (typeof(string) == targetType)
            {
                return EnumHelper.GetDisplayName(value as Enum);
            }

            return base.ConvertTo(context, culture, value, targetType);
        }
        #endregion Overrides of TypeConverter
    }
    #endregion Horizon View Setting property type converters

    #region Convenience methods for accessing the RegMgr database directly as a Registry object hierarchy
    /// <summary>
    /// Horizon View-Settings-related interface to the RegMgr database for accessing dynamic configuration values.
    /// <para/>
    /// Uses the RegMgr <see cref="RemotingClient"/> object to process requests against the "Device Profile" or "Group Profile" Virtual Registry tree.
    /// </summary>
    public static class DBRegHelper
    {
        #region Horizon View Setting and other Registry access/manipulation
        /// <summary>
        /// Public interface for setting RegMgr registry values.
        /// </summary>
        /// <param name="keyid">The RegkeyID value associated with the (already open) device or group profile Registry tree to reference.</param>
        /// <param name="value"><see cref="string"/> representing the value to set in the database.</param>
        public static void SetRegValue(int keyid, RegistryValueKind type, string name, string value)
        {
            RemotingClient.Instance.Reg_SetValue(keyid, type, name, value);
        }

        /// <summary>
        /// Public interface for getting RegMgr registry values.
        /// </summary>
        /// <param name="keyid">The RegkeyID value associated with the (already open) device or group profile Registry tree to reference.</param>
        /// <returns>The <see cref="RegistryValue"/> object corresponding to the registry value requested.</returns>
        public static RegistryValue GetRegValue(int keyid, string name)
        {
            return RemotingClient.Instance.Reg_GetValue(keyid, name);
        }

        /// <summary>
        /// Public interface for deleting RegMgr registry values.
        /// </summary>
        /// <param name="keyid">The RegkeyID value associated with the (already open) device or group profile Registry tree to reference.</param>
        public static void DeleteRegValue(int keyid, string name)
        {
            RemotingClient.Instance.Reg_DeleteValue(keyid, name);
        }

        /// <summary>
        /// Public interface for opening RegMgr registry keys, with the option to create if they do not already exist.
        /// </summary>
        /// <param name="uid">The UID value associated with the <see cref="Device"/> or <see cref="ConfigGroup"/> to open.</param>
        /// <param name="path">The path to be opened, relative to the device/group "profile" root key.</param>
        /// <param name="create">True to create the keypath if it does not already exist, false to fail instead with no action specified for case.</param>
        /// <returns>The RegKeyID corresponding to the opened registry key opened, or (-1) upon failure to open the requested key.</returns>
        public static int OpenRegKey(int uid, string path, bool create = false)
        {
            RemotingClient rc = RemotingClient.Instance;
            int rootKeyID = -1;

            // A root key id of zero or below means the profile root could not be opened; the same
            // -1 is then returned as when the sub-path itself fails.
            if ((rootKeyID = rc.Reg_OpenRoot(uid, create)) > 0)
            {
                // The id from Reg_OpenKey is returned as given, so callers test for a value above
                // zero to decide whether it worked.
                return rc.Reg_OpenKey(rootKeyID, path, create);
            }

            return (-1); // failure to open uid root key
        }

        /// <summary>
        /// Returns the RegKeyID corresponding to an existing subkey specified via path string relative to a valid parent RegKeyID.
        /// <para/>
        /// If the specified path contains multiple subkeys, each will be created if not already existing.
        /// </summary>
        /// <param name="parentKeyId">The RegKeyID corresponding to a valid existing parent key in the database.</param>
        /// <param name="subkeyPath">The specified path of the desired subkey, relative to the parent key.</param>
        /// <param name="create">True to create the subkey path at the appropriate level if it does not already exist, false to fail instead.</param>
        public static int OpenRegSubKey(int parentKeyId, string subkeyPath, bool create = false)
        {
            RemotingClient rc = RemotingClient.Instance;

            // A parent id of zero or below is turned away here without a server call.
            if (parentKeyId > 0)
            {
                return rc.Reg_OpenKey(parentKeyId, subkeyPath, create);
            }

            return (-1); // failure to open parent key
        }

        /// <summary>
        /// Returns the GroupID corresponding to the parent group assigned to the device/group profile uid specified.
        /// Useful for navigating the Registry hierarchy to locate the order of inheritance for device and group profiles.
        /// </summary>
        /// <param name="uid">The (nonzero) profile uid of the device/group to query.</param>
        /// <returns>The GroupID of the parent group associated with the profile, or 0 if the profile is top-level.</returns>
        public static int GetParentGroupId(int uid)
        {
            return RemotingClient.Instance.ConfigGroup_GetParent(uid);
        }

        /// <summary>
        /// Public interface for deleting RegMgr registry keys.
        /// </summary>
        /// <param name="uid">The UID value associated with the <see cref="Device"/> or <see cref="ConfigGroup"/> from whose profile registry tree the subkey will be deleted.</param>
        /// <param name="path">The (explicit absolute path) of the key to be deleted from the device/group "profile" root key.</param>
        public static void DeleteRegKey(int uid, string path)
        {
            int keyid = (-1);

            // Nothing is created here, so deleting a path that does not exist does nothing.
            if ((keyid = OpenRegKey(uid, path)) > 0)
            {
                RemotingClient.Instance.Reg_DeleteKey(keyid);
            }
        }

        /// <summary>
        /// Public interface for deleting RegMgr registry keys.
        /// </summary>
        /// <param name="keyid">The RegKeyID of the (opened) Registry key to be permanently deleted.</param>
        public static void DeleteRegKey(int keyid)
        {
            // Ids of zero or below are ignored, so the -1 failure result from OpenRegKey can be
            // passed in directly.
            if (keyid > 0)
            {
                RemotingClient.Instance.Reg_DeleteKey(keyid);
            }
        }

        /// <summary>
        /// Public interface for duplicating the entire contents of a *Registry* to another *Registry keypath*.
        /// </summary>
        /// <param name="srcid"><see cref="int"/> representing the database <b>UID</b> of the source <see cref="Device"/> or <see cref="ConfigGroup"/> profile to act as the <b>source</b> of the copy.</param>
        public static void DuplicateRegKey(int srcid, string path, int dstid)
        {
            int keyid = (-1);

            // The target is cleared and rebuilt only once the source key opens; a missing source
            // leaves the target unchanged.
            if ((keyid = OpenRegKey(srcid, path)) > 0)
            {
                // The old target key is deleted first so the copy replaces the target's contents
                // instead of merging with them.
                DeleteRegKey(dstid, path);

                int newkey = (-1);
                if ((newkey = OpenRegKey(dstid, path, true)) > 0)
                {
                    RemotingClient.Instance.Reg_DuplicateSubKeys(keyid, newkey, true);
                }
            }
        }

        /// <summary>
        /// Public interface for listing the immediate subkeys of a given RegMgr registry keypath.
        /// </summary>
        /// <param name="keyid">The RegKeyID of the (opened) Registry key whose subkeys are to be enumerated.</param>
        /// <returns>A <see cref="List"/> of <see cref="string"/> object containing the names of the immediate subkeys of the specified parent path.</returns>
        public static List<string> EnumerateRegSubKeys(int keyid)
        {
            return RemotingClient.Instance.Reg_EnumerateSubKeys(keyid);
        }

        public static bool RegKeyIsEmpty(int keyid)
        {
            RemotingClient rc = RemotingClient.Instance;
            // A key counts as empty only when it holds neither subkeys nor values; the subkey
            // check comes first and short-circuits the value query.
            return rc.Reg_EnumerateSubKeys(keyid).Count == 0 && rc.Reg_EnumerateValues(keyid).Count == 0;
        }


        #endregion Horizon-Agent-Settings-specific Registry access/manipulation
    }
    #endregion Convenience methods for accessing the RegMgr database directly as a Registry object hierarchy

    #region Horizon Agent-specific Settings base class
    /// <summary>
    /// Version requirement attribute.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class MinimumVersionAttribute : Attribute
    {
        /// <summary>
        /// Returns a new <see cref="MinimumVersionAttribute"/> specifying a minimum-version string.
        /// </summary>
        /// <param name="minimumVersionString">A string containing the minimum version of the attribute.</param>
        public MinimumVersionAttribute(string minimumVersionString)
        {
            MinimumVersionString = minimumVersionString;
        }

        /// <summary>
        /// Represents the minimum version number corresponding to the <see cref="MinimumVersionAttribute"/>.
        /// </summary>
        public readonly string MinimumVersionString;

        /// <summary>
        /// Gets a <see cref="System.Version"/> representing the minimum version specified by the attribute,
        /// if possible, or null if the minimum version string is not parseable.
        /// </summary>
        public Version MinimumVersion
        {
            get
            {
                Version ver = null;
                // An unparseable or null version string gives null, so callers have to handle a
                // missing minimum version.
                if (Version.TryParse(MinimumVersionString, out ver))
                {
                    return ver;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Serializable base type to encapsulate and simplify access to Horizon Agent Settings,
    /// whether they are Device, Group or Branch-derived.
    /// </summary>
    #region Horizon Agent-specific serializable Settings base class
    [Serializable]
    public abstract class HorizonSettingsBase : IHorizonSettings, ICloneable
    {
        #region Predefined Constants/ReadOnly Values
        /// <summary>
        /// Represents the "native/canonical" name of the Horizon View client.
        /// </summary>
        public const string BaseName = "HorizonViewClient";

        /// <summary>
        /// Represents the <see cref="DisplayAttribute"/> value recommended for use with Horizon Agent client.
        /// </summary>
        public const string BaseDisplayName = "VMware Horizon View Client";

        /// <summary>
        /// Represents the <see cref="DescriptionAttribute"/> value recommended for use with Horizon Agent client.
        /// </summary>
        public const string BaseDescription = "VMware Horizon View Client Settings";

        /// <summary>
        /// Represents the Windows Registry path for Local Machine-level "Policy" keys.
        /// </summary>
        public const string LocalMachinePoliciesKey = @"HKEY_LOCAL_MACHINE\Software\Policies";

        /// <summary>
        /// Represents the Windows Registry path for VDM Client-level "Policy" keys.
        /// </summary>
        public const string VdmClientPoliciesKey = @"HKEY_LOCAL_MACHINE\Software\Policies\VMware, Inc.\VMware VDM\Client";
        
        /// <summary>
        /// Represents the Windows Registry path for PCoIP Client-level "Policy" keys.
        /// </summary>
        public const string PcoipClientPoliciesKey = @"HKEY_LOCAL_MACHINE\Software\Policies\Teradici\Client\PCoIP";
        #endregion Predefined Constants

        #region Properties
        [Browsable(false)]
        public abstract string KeyPath { get; }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Initialize a new <see cref="HorizonSettingsBase"/> object.
        /// </summary>
        public HorizonSettingsBase() : base() { }

        /// <summary>
        /// Initialize a new <see cref="HorizonSettingsBase"/> object.
        /// </summary>
        protected HorizonSettingsBase(int uid) : base()
        {
            // Load runs from the base constructor, so it calls the derived KeyPath and any
            // override of Load before the derived class's own constructor body has run.
            Load(uid);
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Returns a deepcopy of this object.
        /// </summary>
        /// <returns>A deepcopy of the present object.</returns>
        public virtual object Clone()
        {
            // Clone hands the copy to the DeepCopy extension, so its depth depends on that helper
            // rather than on this class.
            return this.DeepCopy<object>();
        }

        /// <summary>
        /// Loads the settings from the device/group profile registry tree in the database.
        /// </summary>
        /// <param name="uid">The UID of the device or group profile to read.</param>
        /// <returns>True if the settings key could be opened, otherwise false.</returns>
        public virtual bool Load(int uid)
        {
            int keyid = (-1);
            int subkeyId = (-1);
            RegistryValue reg = null;

            // Load never creates keys; a profile without the settings key returns false and leaves
            // every property at its current value.
            if ((keyid = DBRegHelper.OpenRegKey(uid, Path.Combine(BaseName, KeyPath), false)) > 0)
            {
                // Only properties that carry a RegistryValueInfoAttribute and can be written are
                // loaded; everything else keeps the value set at construction.
                foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this, true))
                {
                    if (!pd.IsReadOnly)
                    {
                        RegistryValueInfoAttribute atts = (RegistryValueInfoAttribute)pd.Attributes[typeof(RegistryValueInfoAttribute)];

                        if (atts != null)
                        {
                            if (!atts.KeyPath.IsEmpty())
                            {
                                int tempKeyId = 0;
                                // The list subkey is opened without create, so a missing subkey is
                                // never made by a read.
                                if ((tempKeyId = subkeyId = DBRegHelper.OpenRegKey(uid, Path.Combine(BaseName, atts.KeyPath))) > 0)
                                {
                                    // A List<string> with its own subkey is read as every value of
                                    // that subkey in turn, whatever their names, matching the
                                    // numbered values that Save writes.
                                    if (pd.PropertyType == typeof(List<string>))
                                    {
                                        List<string> blockKeys = RemotingClient.Instance.Reg_EnumerateValues(tempKeyId)
                                            .Select((n) => RemotingClient.Instance.Reg_GetValue(tempKeyId, n).Value).ToList();

                                        pd.SetValue(this, blockKeys);
                                        // The list is set even when the subkey has no values, so
                                        // an empty subkey loads as an empty list, not as the
                                        // default.
                                        continue; // done with this property!
                                    }
                                    else // else property type is not List<string>
                                    {
                                        reg = DBRegHelper.GetRegValue(tempKeyId, atts.ValueName);
                                    }
                                }
                                else // else the subkey could not be opened, so look the value up in the main key
                                {
                                    // When the property's subkey is missing, the same value name
                                    // is tried in the main key, so a value stored at either place
                                    // is found.
                                    reg = DBRegHelper.GetRegValue(keyid, atts.ValueName);
                                }
                            }
                            else // else subkeyPath is empty, so just look up the value straight out
                            {
                                reg = DBRegHelper.GetRegValue(keyid, atts.ValueName);
                            }

                            // A missing or empty value leaves the property untouched, which keeps
                            // its default in step with Save deleting defaults.
                            if (reg != null && !reg.String.IsEmpty())
                            {
                                if (pd.PropertyType == typeof(Boolean))
                                {
                                    pd.SetValue(this, reg.Boolean);
                                }
                                else if (pd.PropertyType == typeof(Int32))
                                {
                                    pd.SetValue(this, reg.DWord);
                                }
                                else if (pd.PropertyType.BaseType == typeof(Enum))
                                {
                                    // An enum text that matches no member resets the property to
                                    // its default instead of failing the whole load.
                                    try
                                    {
                                        pd.SetValue(this, Enum.Parse(pd.PropertyType, reg.String, true));
                                    }
                                    catch (ArgumentException)
                                    {
                                        pd.ResetValue(this);
                                    }
                                }
                                else if (pd.PropertyType == typeof(String))
                                {
                                    pd.SetValue(this, reg.String);
                                }
                                else if (pd.PropertyType == typeof(List<string>))
                                {
                                    pd.SetValue(this, new List<string>(reg.MultiString));
                                }
                            }
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Saves the settings to the device/group profile registry tree in the database.
        /// </summary>
        /// <param name="uid">The UID of the device or group profile to write.</param>
        public virtual bool Save(int uid)
        {
            int keyid = (-1);
            int subkeyId = (-1);

            // The main key is created if missing so that Save always has a key to write into; the
            // empty check at the end removes it again when nothing was stored.
            if ((keyid = DBRegHelper.OpenRegKey(uid, Path.Combine(BaseName, KeyPath), true)) > 0)
            {
                // Unlike Load, read-only properties are not skipped, so a read-only property with
                // a RegistryValueInfoAttribute is written but never read back.
                foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this, true))
                {
                    RegistryValueInfoAttribute atts = (RegistryValueInfoAttribute)pd.Attributes[typeof(RegistryValueInfoAttribute)];
                    if (atts != null)
                    {
                        // A null property value writes and deletes nothing, so a value already
                        // stored for it stays unchanged.
                        object propertyValue = pd.GetValue(this);

                        if (propertyValue != null)
                        {
                            if (!atts.KeyPath.IsEmpty())
                            {
                                // The property's KeyPath counts from the client's base name, not
                                // from this class's KeyPath, so a property can live in a key
                                // beside the main one rather than beneath it.
                                subkeyId = DBRegHelper.OpenRegKey(uid, Path.Combine(BaseName, atts.KeyPath), true);
                            }
                            else
                            {
                                subkeyId = keyid;
                            }

                            // If the subkey cannot be opened or created, the property is skipped
                            // quietly and Save still returns true.
                            if (subkeyId > 0)
                            {
                                // A property still at its default has its value removed instead of
                                // written, so the profile stores only overrides and an unset value
                                // falls back to the default when loaded.
                                if (this.IsDefaultValue(pd.Name, true))
                                {
                                    if (pd.PropertyType == typeof(List<string>) && !atts.KeyPath.IsEmpty())
                                    {
                                        DBRegHelper.DeleteRegKey(subkeyId); // list entries live in their own subkey
                                    }
                                    else
                                    {
                                        DBRegHelper.DeleteRegValue(subkeyId, atts.ValueName);
                                    }
                                }
                                else if (pd.PropertyType == typeof(Boolean))
                                {
                                    // A Boolean is written as an integer string for DWord values
                                    // and as a lower-case word for any other kind, so the
                                    // attribute's ValueKind must match what the reading client
                                    // expects.
                                    if (atts.ValueKind == RegistryValueKind.DWord)
                                    {
                                        DBRegHelper.SetRegValue(subkeyId, RegistryValueKind.DWord, atts.ValueName, ConfigBool.ToIntString((bool)propertyValue));
                                    }
                                    else
                                    {
                                        DBRegHelper.SetRegValue(subkeyId, RegistryValueKind.String, atts.ValueName, ConfigBool.ToLowerString((bool)propertyValue));
                                    }
                                }
                                else if (pd.PropertyType == typeof(Int32))
                                {
                                    // Any ValueKind other than DWord is stored as a String, with
                                    // the number in plain decimal digits; for example 1920 is
                                    // written as "1920".
                                    DBRegHelper.SetRegValue(subkeyId, (atts.ValueKind == RegistryValueKind.DWord) ? RegistryValueKind.DWord : RegistryValueKind.String, atts.ValueName, ((int)propertyValue).ToString("D"));
                                }
                                else if (pd.PropertyType.BaseType == typeof(Enum))
                                {
                                    // Enums are written either as their underlying integer or by
                                    // member name; Load parses both, because Enum.Parse accepts a
                                    // numeric string as well as a name.
                                    if (atts.EnumAsInt32)
                                    {
                                        DBRegHelper.SetRegValue(subkeyId, (atts.ValueKind == RegistryValueKind.DWord) ? RegistryValueKind.DWord : RegistryValueKind.String, atts.ValueName, ((int)propertyValue).ToString("D"));
                                    }
                                    else
                                    {
                                        // The member name is written here, not the display name
                                        // used by the converters above, so the stored text must
                                        // match the enum's names.
                                        DBRegHelper.SetRegValue(subkeyId, RegistryValueKind.String, atts.ValueName, propertyValue.ToString());
                                    }
                                }
                                else if (pd.PropertyType == typeof(String))
                                {
                                    DBRegHelper.SetRegValue(subkeyId, RegistryValueKind.String, atts.ValueName, (propertyValue as string));
                                }
                                else if (pd.PropertyType == typeof(List<string>)) // List<string> -- write in separate integer-named values
                                {
                                    var list = propertyValue as List<string>;

                                    if (!atts.KeyPath.IsEmpty())
                                    {
                                        // The null check here and in the loop condition cannot
                                        // fail, since only a non-null property value reaches this
                                        // branch; a null list is skipped entirely and nothing is
                                        // written or deleted for it.
                                        if (list == null || list.Count == 0) // i.e. there are no list entries
                                        {
                                            // An empty or null list removes the whole subkey, so
                                            // Load will find no subkey for it and will look the
                                            // value up in the main key instead.
                                            DBRegHelper.DeleteRegKey(subkeyId); // delete if exists
                                        }
                                        else // else there is at least one list entry
                                        {
                                            // Entries are written as values named "1", "2", "3"
                                            // and so on under the list's own subkey; Load reads
                                            // every value of that subkey back in enumeration
                                            // order, so entry order survives only as far as the
                                            // server enumerates in that order.
                                            foreach (string oldName in RemotingClient.Instance.Reg_EnumerateValues(subkeyId).ToList())
                                            {
                                                DBRegHelper.DeleteRegValue(subkeyId, oldName);
                                            }
                                            for (int i = 0; list != null && i < list.Count; i++)
                                            {
                                                // The subkey's earlier values are removed above, so
                                                // only the current entries are read back by Load.
                                                DBRegHelper.SetRegValue(subkeyId, RegistryValueKind.String, (i + 1).ToString(), list[i]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // In the event that we are writing a MultiString into the keypath directly, we can use a RegistryValue's MultiString property. 
                                        DBRegHelper.SetRegValue(subkeyId, RegistryValueKind.MultiString, atts.ValueName, new RegistryValue() { MultiString = (propertyValue as List<string>).ToArray() }.Value);
                                    }
                                }
                            }
                        }
                    }
                }

                // If the resulting key is still empty, delete it.
                if (DBRegHelper.RegKeyIsEmpty(keyid))
                {
                    DBRegHelper.DeleteRegKey(keyid);
                }

                return true;
            }

            return false;
        }
        #endregion Methods
    }
    #endregion Horizon Agent-specific serializable Settings base class
    #endregion Horizon Agent-specific Settings base class
}
