/*
 * Reads, writes, deletes and copies a user's USB redirection settings. They are stored as five
 * delimited string values under one remote registry key, reached through the RemotingClient
 * singleton. Each instance holds a dictionary keyed by each entry's Value, seeded with copies of
 * the built-in device classes. Load applies the stored class and device lists onto that seed, and
 * Save splits the dictionary back into the five strings. OpenRegKey turns a user id into a key
 * handle, and its callers treat only a positive handle as usable.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;

using Brimelio.Manager.Client;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.UsbDevicesConfig
{
    public class UsbDevicesSettings : ICloneable, IEquatable<UsbDevicesSettings>
    {

        public const string CLASS_EXCLUDE_VALUE_NAME = "class_exclude";
        public const string CLASS_INCLUDE_VALUE_NAME = "class_include";
        public const string EXCLUDE_VALUE_NAME = "exclude";
        public const string INCLUDE_VALUE_NAME = "include";
        public const string DEVICES_VALUE_NAME = "devices";

        public static readonly string REG_KEY = Path.Combine(Properties.Resources.HardwareRegKey, "usbrd.cfg");

        /// <summary>
        /// Each instance gets its own clones of the static class templates, so toggling Redirect
        /// here never alters DeviceClassEntries. Keys are class names such as "printer" or device
        /// ID strings.
        /// </summary>
        protected Dictionary<string, UsbRedirectionEntry> usbRedirectionEntries = UsbRedirectionEntry.DeviceClassEntries.ToDictionary(u => u.Value, u => (UsbRedirectionEntry)u.Clone());
        public Dictionary<string, UsbRedirectionEntry> UsbRedirectionEntries
        {
            get
            {
                return usbRedirectionEntries;
            }
            set
            {
                // A non-empty dictionary is merged in: matching keys are overwritten and other
                // existing entries stay. The given entry objects are stored themselves, not
                // copies. Null or empty input resets to the default classes with no devices.
                if (value != null && value.Count > 0)
                {
                    foreach (var kvp in value)
                    {
                        usbRedirectionEntries[kvp.Key] = kvp.Value;
                    }
                }
                else
                {
                    usbRedirectionEntries = UsbRedirectionEntry.DeviceClassEntries.ToDictionary(u => u.Value, u => (UsbRedirectionEntry)u.Clone());
                }
            }
        }

        public UsbDevicesSettings() { }

        /// <summary>
        /// Opens the user's root first, passing create through to both calls. A non-positive root
        /// handle yields -1. The subkey handle is returned exactly as Reg_OpenKey gives it, so
        /// callers test it again.
        /// </summary>
        public static int OpenRegKey(int uid, bool create = false)
        {
            int kid = -1;
            RemotingClient remoting = RemotingClient.Instance;

            if (0 < (kid = remoting.Reg_OpenRoot(uid, create)))
            {
                return remoting.Reg_OpenKey(kid, REG_KEY, create);
            }

            return -1;
        }

        public static UsbDevicesSettings Load(int uid)
        {
            int kid = -1;
            RemotingClient remoting = null;
            UsbDevicesSettings settings = new UsbDevicesSettings();

            try 
	        {	        

                remoting = RemotingClient.Instance;

                // If the key cannot be opened, the default classes come back unchanged.
                if (0 < (kid = OpenRegKey(uid)))
                {
                    // Class names missing from the defaults are skipped, so the stored lists can
                    // only toggle known classes. Include is applied after exclude, so a class
                    // named in both ends up redirected.
                    foreach (string deviceClass in remoting.Reg_GetValue(kid, CLASS_EXCLUDE_VALUE_NAME).String.CsvStringToStringList(","))
                    {
                        if (settings.usbRedirectionEntries.ContainsKey(deviceClass))
                        {
                            settings.usbRedirectionEntries[deviceClass].Redirect = false;
                        }
                    }

                    foreach (string deviceClass in remoting.Reg_GetValue(kid, CLASS_INCLUDE_VALUE_NAME).String.CsvStringToStringList(","))
                    {
                        if (settings.usbRedirectionEntries.ContainsKey(deviceClass))
                        {
                            settings.usbRedirectionEntries[deviceClass].Redirect = true;
                        }
                    }

                    Dictionary<string, string> descriptions = new Dictionary<string, string>();

                    // Entries are split at ';' into an ID and an optional description after ','.
                    // For example, "046d:c52b,Mouse;1234" maps 046d:c52b to Mouse and 1234 to
                    // 1234.
                    foreach (string entry in remoting.Reg_GetValue(kid, DEVICES_VALUE_NAME).String.CsvStringToStringList(";"))
                    {
                        string[] tokens = entry.Split(',');

                        descriptions[tokens[0]] = tokens.Length > 1 ? tokens[1] : tokens[0];
                    }

                    // Unlike the class lists, unknown device IDs are added as new non-class
                    // entries, taking their description from the map or "". Include again runs
                    // last and wins.
                    foreach (string device in remoting.Reg_GetValue(kid, EXCLUDE_VALUE_NAME).String.CsvStringToStringList(","))
                    {
                        if(settings.usbRedirectionEntries.ContainsKey(device))
                        {
                            settings.usbRedirectionEntries[device].Redirect = false;
                        }
                        else
                        {
                            settings.usbRedirectionEntries[device] = new UsbRedirectionEntry(device, descriptions.ContainsKey(device)? descriptions[device]: "", false, false);
                        }
                    }

                    foreach (string device in remoting.Reg_GetValue(kid, INCLUDE_VALUE_NAME).String.CsvStringToStringList(","))
                    {
                        if (settings.usbRedirectionEntries.ContainsKey(device))
                        {
                            settings.usbRedirectionEntries[device].Redirect = true;
                        }
                        else
                        {
                            settings.usbRedirectionEntries[device] = new UsbRedirectionEntry(device, descriptions.ContainsKey(device) ? descriptions[device] : "", false, true);
                        }

                    }
                }

	        }
	        catch(System.Exception ex)
	        {
                // The failure is logged, and whatever was filled in so far is still returned
                // rather than rethrown.
                ConsoleLog.LogException(ex, true);
	        }

            return settings;

        }

        public void Save(int uid)
        {
            int kid = -1;
            RemotingClient remoting = RemotingClient.Instance;

            // Opens with create set. Without a positive handle, nothing is written and no error is
            // raised.
            if (0 < (kid = OpenRegKey(uid, true)))
            {
                StringBuilder classIncBldr = new StringBuilder();
                StringBuilder classExlBldr = new StringBuilder();
                StringBuilder descriptionsBldr = new StringBuilder();
                StringBuilder exListBldr = new StringBuilder();
                StringBuilder exList64Bldr = new StringBuilder();

                // Dictionary enumeration order decides the order of IDs in each written list.
                foreach (var entry in UsbRedirectionEntries.Values)
                {
                    if (entry.IsDeviceClass)
                    {
                        if (entry.Redirect)
                        {
                            if (classIncBldr.Length > 0) classIncBldr.Append(',');

                            classIncBldr.Append(entry.Value);
                        }
                        else
                        {
                            if (classExlBldr.Length > 0) classExlBldr.Append(',');

                            classExlBldr.Append(entry.Value);
                        }
                    }
                    else
                    {
                        //Append default device descriptions
                        if (!entry.Value.Equals(entry.Description))
                        {
                            if (descriptionsBldr.Length > 0) descriptionsBldr.Append(';');

                            descriptionsBldr.Append(entry.Value);
                            // An entry with an empty description is written as just its ID, such
                            // as "1234". Load reads that back with "1234" as the description.
                            if (!entry.Description.IsEmpty()) descriptionsBldr.AppendFormat(",{0}", entry.Description);
                        }

                        //Append to Excluded list if not set for redirection.
                        if (entry.Redirect)
                        {
                            // exListBldr collects redirected devices and is written to the include
                            // value; exList64Bldr collects the rest and is written to the exclude
                            // value.
                            if (exListBldr.Length > 0) exListBldr.Append(',');

                            exListBldr.Append(entry.Value);
                        }
                        else
                        {
                            if (exList64Bldr.Length > 0) exList64Bldr.Append(',');

                            exList64Bldr.Append(entry.Value);
                        }
                    }
                }

                // All five values are written on every save, empty strings included, so a list
                // that became empty replaces the stored one.
                remoting.Reg_SetValue(kid, RegistryValueKind.String, CLASS_EXCLUDE_VALUE_NAME, classExlBldr.ToString());
                remoting.Reg_SetValue(kid, RegistryValueKind.String, CLASS_INCLUDE_VALUE_NAME, classIncBldr.ToString());
                remoting.Reg_SetValue(kid, RegistryValueKind.String, DEVICES_VALUE_NAME, descriptionsBldr.ToString());
                remoting.Reg_SetValue(kid, RegistryValueKind.String, EXCLUDE_VALUE_NAME, exList64Bldr.ToString());
                remoting.Reg_SetValue(kid, RegistryValueKind.String, INCLUDE_VALUE_NAME, exListBldr.ToString());
            }
        }

        public static void Delete(int uid)
        {
            int kid = -1;

            // Opens without create, so nothing happens for a user with no key; otherwise the
            // opened key is deleted.
            if (0 < (kid = OpenRegKey(uid)))
            {
                RemotingClient.Instance.Reg_DeleteKey(kid);
            }
        }

        public static void Copy(int srcid, int dstid)
        {
            // If the source key cannot be opened, Load returns the defaults, and those are what
            // get saved to the destination.
            Load(srcid).Save(dstid);
        }

        #region --==[ CLONEABLE IMPLEMENTATION ]==--

        public object Clone()
        {
            // Shallow copy: the clone shares the same dictionary and entry objects, so an entry
            // changed through one is seen through the other.
            return this.MemberwiseClone();
        }

        #endregion

        #region --==[ IEQUATABLE IMPLEMENTATION ]==--

        public override bool Equals(object obj)
        {
            // Check for null and compare run-time types.
            if ((obj == null)) return false;

            UsbDevicesSettings otherObj = obj as UsbDevicesSettings;

            if ((object)otherObj == null) return false;

            return Equals(otherObj);
        }

        public bool Equals(UsbDevicesSettings other)
        {
            if (other == null) return false;

            // SequenceEqual walks both dictionaries in enumeration order and compares key–value
            // pairs, using UsbRedirectionEntry's own equality for the values. The result therefore
            // depends on order as well as content.
            return this.UsbRedirectionEntries.SequenceEqual(other.UsbRedirectionEntries);
        }

        /// <summary>
        /// Reference checks come first so the null cases never reach Equals.
        /// </summary>
        public static bool operator ==(UsbDevicesSettings a, UsbDevicesSettings b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b)) return true;
            // If one is null, but not both, return false.
            if ((object)a == null || (object)b == null) return false;

            // Return true if the fields match:
            return a.Equals(b);
        }

        public static bool operator !=(UsbDevicesSettings a, UsbDevicesSettings b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
