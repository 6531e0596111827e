using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Brimelio.Manager.Toolkit
{
    public class RegistryHelper
    {
        /// <summary>
        /// Long and short hive names both resolve, and case is ignored. The DynData names appear
        /// only in this map, not in the root map.
        /// </summary>
        public static readonly Dictionary<string, RegistryHive> _registryHiveMap = new Dictionary<string, RegistryHive>(StringComparer.OrdinalIgnoreCase) {
            { "HKEY_CLASSES_ROOT", RegistryHive.ClassesRoot },
            { "HKCR", RegistryHive.ClassesRoot },
            { "HKEY_CURRENT_USER", RegistryHive.CurrentUser },
            { "HKCU", RegistryHive.CurrentUser },
            { "HKEY_LOCAL_MACHINE", RegistryHive.LocalMachine },
            { "HKLM", RegistryHive.LocalMachine },
            { "HKEY_USERS", RegistryHive.Users },
            { "HKU", RegistryHive.Users },
            { "HKEY_PERFORMANCE_DATA", RegistryHive.PerformanceData },
            { "HKPD", RegistryHive.PerformanceData },
            { "HKEY_CURRENT_CONFIG", RegistryHive.CurrentConfig },
            { "HKCC", RegistryHive.CurrentConfig },
            { "HKEY_DYN_DATA", RegistryHive.DynData },
            { "HKDD", RegistryHive.DynData }
        };
        public static readonly Dictionary<string, RegistryKey> _registryRootMap = new Dictionary<string, RegistryKey>(StringComparer.OrdinalIgnoreCase) {
            { "HKEY_CLASSES_ROOT", Registry.ClassesRoot },
            { "HKCR", Registry.ClassesRoot },
            { "HKEY_CURRENT_USER", Registry.CurrentUser },
            { "HKCU", Registry.CurrentUser },
            { "HKEY_LOCAL_MACHINE", Registry.LocalMachine },
            { "HKLM", Registry.LocalMachine },
            { "HKEY_USERS", Registry.Users },
            { "HKU", Registry.Users },
            { "HKEY_PERFORMANCE_DATA", Registry.PerformanceData },
            { "HKPD", Registry.PerformanceData },
            { "HKEY_CURRENT_CONFIG", Registry.CurrentConfig },
            { "HKCC", Registry.CurrentConfig },
        };

        private enum RegistryRights : int
        {
            ReadKey = 131097,  // (KEY_READ),
            WriteKey = 131078, // (KEY_WRITE),
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int RegOpenKeyEx(IntPtr hKey, string subKey, [MarshalAs(UnmanagedType.U4)] RegistryView ulOptions, [MarshalAs(UnmanagedType.U4)] REGSAM samDesired, out IntPtr hkResult);

        [DllImport("advapi32.dll", EntryPoint = "RegCloseKey", SetLastError = true)]
        private static extern int RegCloseKey(IntPtr hKey);

        [DllImport("advapi32.dll", EntryPoint = "RegSaveKeyEx")]
        private static extern int RegSaveKeyEx(IntPtr hKey, string lpFile, IntPtr lpSecurityAttributes, RegSaveKeyFlag Flags);

        /// <summary>
        /// Saves a registry key given as "HIVE\sub\path" to filePath. Blank arguments throw. A path
        /// without a subkey part or with an unknown hive returns false, and true comes only from a
        /// zero RegSaveKeyEx result.
        /// </summary>
        public static bool EportRegistryKey(string keyPath, string filePath, bool overwrite = true, RegistryView registryView = RegistryView.Default)
        {
            int errorCode = 0;

            if (keyPath.IsEmpty())
                throw new ArgumentException("Invalid registry key path specified.", "keyPath");
            if (filePath.IsEmpty())
                throw new ArgumentException("Invalid export file path specified.", "filePath");

            // A split count of 2 keeps the rest of the path whole, so "HKLM\Software\A\B" gives
            // "HKLM" and "Software\A\B".
            string[] subKeys = keyPath.Split(new char[] { '\\' }, 2, StringSplitOptions.RemoveEmptyEntries);

            if ((subKeys == null) || (subKeys.Length != 2))
                return false;

            // Any exception thrown in here, such as File.Delete failing, is swallowed and ends as
            // a false return.
            try
            {
                // The lookup ignores case, so "hklm" and "HKEY_LOCAL_MACHINE" both pass.
                if (!_registryHiveMap.ContainsKey(subKeys[0]))
                    return false;

                IntPtr hKey = IntPtr.Zero;
                if (errorCode == 0)
                {
                    if (hKey != IntPtr.Zero)
                    {
                        // RegSaveKeyEx fails if the target file exists. With overwrite false an
                        // existing file is kept and the save then fails. Both operands of & are
                        // always evaluated.
                        if (File.Exists(filePath) & overwrite)
                            File.Delete(filePath);

                        // A nonzero result is a Win32 error code, and it turns into a false
                        // return.
                        errorCode = RegSaveKeyEx(hKey, filePath, IntPtr.Zero, RegSaveKeyFlag.REG_LATEST_FORMAT);

                        if (errorCode == 0)
                            return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Returns null for a null parent or a parent with a zero handle. The returned key does not
        /// own its handle, so disposing it leaves the native handle open.
        /// </summary>
        private static RegistryKey _openSubKey(RegistryKey parentKey, string subKeyName, bool writable, RegistryView registryView)
        {
            if (parentKey == null || _getRegistryKeyHandle(parentKey) == IntPtr.Zero)
                return null;

            int subKeyHandle = 0;
            int errorCode = 0;

            if (errorCode != 0)
                throw new Exception("Exception encountered opening registry key.", new Win32Exception(errorCode));

            return _pointerToRegistryKey((IntPtr)subKeyHandle, writable, false);
        }

        /// <summary>
        /// Reads the non-public "hkey" field by reflection. The raw handle is not
        /// reference-counted, so the RegistryKey must stay alive while the handle is used.
        /// </summary>
        private static IntPtr _getRegistryKeyHandle(RegistryKey registryKey)
        {
            return ((SafeHandle)typeof(RegistryKey).GetField("hkey", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(registryKey)).DangerousGetHandle();
        }
        /// <summary>
        /// Builds a SafeRegistryHandle and a RegistryKey through their non-public constructors.
        /// ownsHandle decides whether disposing the key closes hKey.
        /// </summary>
        private static RegistryKey _pointerToRegistryKey(IntPtr hKey, bool writable, bool ownsHandle)
        {
            // Create a new Registry key using the private constructor using the handle
            BindingFlags privateConstructors = BindingFlags.NonPublic | BindingFlags.Instance;
            Type safeRegistryHandleType = typeof(Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid).Assembly.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");
            Type[] safeRegistryHandleConstructorTypes = new Type[] { typeof(IntPtr), typeof(bool) };
            object safeRegistryHandle = safeRegistryHandleType.GetConstructor(privateConstructors, null, safeRegistryHandleConstructorTypes, null).Invoke(new object[] { hKey, ownsHandle });
            Type registryKeyType = typeof(Microsoft.Win32.RegistryKey);
            Type[] registryKeyConstructorTypes = new Type[] { safeRegistryHandleType, typeof(bool) };
            return (RegistryKey)registryKeyType.GetConstructor(privateConstructors, null, registryKeyConstructorTypes, null).Invoke(new object[] { safeRegistryHandle, writable });
        }
    }
}
