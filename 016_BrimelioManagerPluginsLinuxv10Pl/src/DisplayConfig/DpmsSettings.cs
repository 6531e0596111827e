/*
 * Stores one client display's DPMS timeouts (poweroff, standby, suspend) in a remote registry
 * reached through RemotingClient.Instance, with load, save, existence check, copy and delete over
 * that store. Each operation opens the client root by uid, then REG_KEY, then a display subkey
 * named from the display index, and treats a handle of zero or below as failure. Saving also
 * records the subkey's path in a newline-separated list held in the hardware key's default value.
 * Exceptions from the client are logged and turned into false, null or a plain return.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Brimelio.Manager.Client;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.DisplayConfig
{
	/// <summary>
	///     Client specific DPMS settings.
	/// </summary>
	[Serializable]
	public class DpmsSettings : ICloneable, IEquatable<DpmsSettings>
	{
		/// <summary>
		/// Starts at -1, so an instance made with the parameterless constructor, or from a null
		/// status, passes -1 to Reg_OpenRoot in SaveToDatabase until UID is set.
		/// </summary>
		protected int uid = -1;

		public const string DISPLAY_PREFIX = "display_";
		public const string STATUS_FILE_EXTENSION = ".stat";
		public const string DISPLAY_VALUE = "display";
		public const string CONFIG_FILE_EXTENSION = ".cfg";

		public const string DPMS_POWEROFF_VALUE = "dpms_poweroff";
		public const string DPMS_STANDBY_VALUE = "dpms_standby";
		public const string DPMS_SUSPEND_VALUE = "dpms_suspend";

		public static readonly string REG_KEY = Path.Combine(Resources.HardwareRegKey, DISPLAY_VALUE);

		public int UID
		{
			get => uid;
			set => uid = value;
		}

		public int Index { get; set; }

		/// <summary>
		/// Index 2 gives "display_2.cfg"; the static methods rebuild this same format inline, so a
		/// change here must be repeated there.
		/// </summary>
		public string KeyName => $"{DISPLAY_PREFIX}{Index}{CONFIG_FILE_EXTENSION}";
		public int DpmsPoweroff { get; set; }
		public int DpmsStandby { get; set; }
		public int DpmsSuspend { get; set; }

		public DpmsSettings()
		{
		}

		public DpmsSettings(int uid, int index)
		{
			UID = uid;
			Index = index;
		}

		/// <summary>
		/// With a null status nothing is copied, leaving UID -1, Index 0 and all three timeouts 0.
		/// </summary>
		public DpmsSettings(DisplayStatus status)
		{
			if (status != null)
			{
				UID = status.UID;
				Index = status.Index;
				DpmsPoweroff = status.DpmsPoweroff;
				DpmsStandby = status.DpmsStandby;
				DpmsSuspend = status.DpmsSuspend;
			}
		}

		/// <summary>
		/// Gives true only when the display subkey holds at least one of the three DPMS value
		/// names, compared ignoring case; a missing root, key or subkey, or any exception, gives
		/// false.
		/// </summary>
		public static bool Exists(int uid, int index)
		{
			var rootKey = -1;
			var keyId = -1;
			var keyId1 = -1;

			var client = RemotingClient.Instance;
			try
			{
				if (0 < (rootKey = client.Reg_OpenRoot(uid))) //open client root
					if (0 < (keyId = client.Reg_OpenKey(rootKey, REG_KEY)))
						if (0 < (keyId1 = client.Reg_OpenKey(keyId, $"{DISPLAY_PREFIX}{index}{CONFIG_FILE_EXTENSION}")))
							return client.Reg_EnumerateValues(keyId1)
								.Count(v => v.EqualsIgnoreCase(DPMS_POWEROFF_VALUE)
								            || v.EqualsIgnoreCase(DPMS_STANDBY_VALUE)
								            || v.EqualsIgnoreCase(DPMS_SUSPEND_VALUE))
							       > 0;
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex);
			}

			return false;
		}

		/// <summary>
		/// Opens the root for writing, then creates keys as needed, so it works on a client with no
		/// display settings yet. It returns true only after all three values are written, and false
		/// if any handle is zero or below or a call throws.
		/// </summary>
		public bool SaveToDatabase()
		{
			var rootKey = -1;
			var keyId = -1;
			var keyId1 = -1;

			var client = RemotingClient.Instance;
			try
			{
				if (0 < (rootKey = client.Reg_OpenRoot(uid, true))) //open client root
					if (0 < (keyId = client.Reg_CreateKey(rootKey, Resources.HardwareRegKey)))
					{
						// With Index 0 this is "display/display_0.cfg", relative to the hardware
						// key; Contains keeps a repeated save from adding it twice.
						var registryKey = $"{DISPLAY_VALUE}/{KeyName}";

						// get existing key
						var value = client.Reg_GetValue(keyId, string.Empty).String;
						// Add the key
						if (value.IsEmpty())
							value = registryKey;
						// We don't have the key yet, so add it
						else if (!value.Contains(registryKey))
							value += "\n" + registryKey;

						// write configuration file keys to Registry
						client.Reg_SetValue(keyId, RegistryValueKind.String, string.Empty, value);

						// keyId is reused here because the hardware key handle is no longer needed
						// once the path list has been written.
						if (0 < (keyId = client.Reg_CreateKey(rootKey, $"{REG_KEY}")))
							if (0 < (keyId1 = client.Reg_CreateKey(keyId, KeyName)))
							{
								// Each timeout is stored as its decimal text under a String value
								// kind.
								client.Reg_SetValue(keyId1, RegistryValueKind.String, DPMS_POWEROFF_VALUE,
									DpmsPoweroff.ToString());
								client.Reg_SetValue(keyId1, RegistryValueKind.String, DPMS_STANDBY_VALUE,
									DpmsStandby.ToString());
								client.Reg_SetValue(keyId1, RegistryValueKind.String, DPMS_SUSPEND_VALUE,
									DpmsSuspend.ToString());
								return true;
							}
					}
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex);
			}

			return false;
		}

		/// <summary>
		/// Returns null when the root or REG_KEY cannot be opened, when KeyName is not among the
		/// listed subkeys, or on an exception. If the subkey is listed but cannot be opened, a
		/// settings object with all timeouts 0 is returned instead.
		/// </summary>
		public static DpmsSettings LoadFromDatabase(int uid, int index)
		{
			var rootKey = -1;
			var keyId = -1;
			var keyId1 = -1;

			var client = RemotingClient.Instance;
			try
			{
				if (0 < (rootKey = client.Reg_OpenRoot(uid))) //open client root
					if (0 < (keyId = client.Reg_OpenKey(rootKey, REG_KEY)))
					{
						var settings = new DpmsSettings(uid, index);
						if (client.Reg_EnumerateSubKeys(keyId).Contains(settings.KeyName))
						{
							if (0 < (keyId1 = client.Reg_OpenKey(keyId, settings.KeyName)))
							{
								settings.DpmsPoweroff = client.Reg_GetValue(keyId1, DPMS_POWEROFF_VALUE).DWord;
								settings.DpmsStandby = client.Reg_GetValue(keyId1, DPMS_STANDBY_VALUE).DWord;
								settings.DpmsSuspend = client.Reg_GetValue(keyId1, DPMS_SUSPEND_VALUE).DWord;
							}

							return settings;
						}
					}
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex);
			}

			return null;
		}

		/// <summary>
		/// Source and destination display subkeys are resolved first; any missing level logs an
		/// error and returns with nothing written. The destination subkey is deleted and recreated,
		/// so only the DPMS values copied below remain in it, and the hardware key's path list is
		/// left untouched.
		/// </summary>
		public static void Copy(int srcId, int srcIndex, int dstId, int dstIndex)
		{
			var rootKey = -1;
			var keyId = -1;
			var keyId1 = -1;
			var keyId2 = -1;

			var client = RemotingClient.Instance;
			try
			{
				if (0 >= (rootKey = client.Reg_OpenRoot(srcId)))
				{
					ConsoleLog.LogError("The source client configuration do not exist.");
					return;
				}

				if (0 >= (keyId = client.Reg_OpenKey(rootKey, REG_KEY)))
				{
					ConsoleLog.LogError("The source client display settings do not exist.");
					return;
				}

				// keyId now moves from the REG_KEY handle to the source display subkey, which the
				// copy loop below reads.
				if (0 >= (keyId = client.Reg_OpenKey(keyId, $"{DISPLAY_PREFIX}{srcIndex}{CONFIG_FILE_EXTENSION}")))
				{
					ConsoleLog.LogError("The source client display settings do not exist.");
					return;
				}

				// keyId1 is reassigned along the way: destination root, then its REG_KEY, then the
				// new display subkey.
				if (0 >= (keyId1 = client.Reg_OpenRoot(dstId, true)))
				{
					ConsoleLog.LogError("The destination client configuration does not exist.");
					return;
				}

				if (0 >= (keyId1 = client.Reg_CreateKey(keyId1, REG_KEY)))
				{
					ConsoleLog.LogError("Failed to create destination client display settings key.");
					return;
				}

				// we have to clear out the old keys on the destination client, if they exist
				if (0 < (keyId2 = client.Reg_OpenKey(keyId1, $"{DISPLAY_PREFIX}{dstIndex}{CONFIG_FILE_EXTENSION}")))
					client.Reg_DeleteKey(keyId2);

				if (0 >= (keyId1 = client.Reg_CreateKey(keyId1, $"{DISPLAY_PREFIX}{dstIndex}{CONFIG_FILE_EXTENSION}")))
				{
					ConsoleLog.LogError("Failed to create destination client display settings key.");
					return;
				}

				foreach (var name in client.Reg_EnumerateValues(keyId))
					if (name.EqualsIgnoreCase(DPMS_POWEROFF_VALUE) || name.EqualsIgnoreCase(DPMS_STANDBY_VALUE)
					                                               || name.EqualsIgnoreCase(DPMS_SUSPEND_VALUE))
					{
						var value = client.Reg_GetValue(keyId, name);
						// Null or empty source values are skipped, and each value is written with
						// the String kind whatever kind it had at the source.
						if (null != value && !value.Value.IsEmpty())
							client.Reg_SetValue(keyId1, RegistryValueKind.String, name, value.Value);
					}
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex);
			}
		}

		/// <summary>
		/// Only the three DPMS values are removed; the subkey itself goes only when no values of
		/// any name are left in it, so other settings stored there survive.
		/// </summary>
		public static void Delete(int uid, int index)
		{
			var rootKey = -1;
			var keyId = -1;

			var client = RemotingClient.Instance;
			try
			{
				if (0 >= (rootKey = client.Reg_OpenRoot(uid)))
				{
					ConsoleLog.LogError("The client configuration do not exist.");
					return;
				}

				if (0 >= (keyId = client.Reg_OpenKey(rootKey, REG_KEY)))
				{
					ConsoleLog.LogError("The client display settings do not exist.");
					return;
				}

				if (0 >= (keyId = client.Reg_OpenKey(keyId, $"{DISPLAY_PREFIX}{index}{CONFIG_FILE_EXTENSION}")))
				{
					ConsoleLog.LogError("The client display settings do not exist.");
					return;
				}

				foreach (var name in client.Reg_EnumerateValues(keyId))
					if (name.EqualsIgnoreCase(DPMS_POWEROFF_VALUE) || name.EqualsIgnoreCase(DPMS_STANDBY_VALUE)
					                                               || name.EqualsIgnoreCase(DPMS_SUSPEND_VALUE))
						client.Reg_DeleteValue(keyId, name);

				// if there are no more values in this key, delete it
				if (client.Reg_EnumerateValues(keyId).Count == 0)
					client.Reg_DeleteKey(keyId);
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex);
			}
		}

		/// <summary>
		/// A shallow copy is enough here because every field is a value type, so the clone shares
		/// no state with the original.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		public override bool Equals(object obj)
		{
			return obj is DpmsSettings && Equals(obj as DpmsSettings);
		}

		/// <summary>
		/// UID is not compared, so the same display index with equal timeouts counts as equal
		/// across different clients.
		/// </summary>
		public bool Equals(DpmsSettings other)
		{
			if (other == null)
				return false;

			return Index == other.Index &&
			       DpmsPoweroff == other.DpmsPoweroff &&
			       DpmsStandby == other.DpmsStandby &&
			       DpmsSuspend == other.DpmsSuspend;
		}

		/// <summary>
		/// Null cases are settled before Equals is reached, so two nulls are equal and a null never
		/// equals an instance.
		/// </summary>
		public static bool operator ==(DpmsSettings a, DpmsSettings b)
		{
			if (ReferenceEquals(a, b))
				return true;

			if (a is null || b is null)
				return false;

			return a.Equals(b);
		}

		public static bool operator !=(DpmsSettings a, DpmsSettings b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
