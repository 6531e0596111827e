using System;
using System.Collections.Generic;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.VncShadowingConfig
{
	/// <summary>
	/// Linux thin client VNC shadowing configuration settings stored in the legacy sessions.conf registry.
	/// </summary>
	public class ObderenVncShadowingSettings : ICloneable, IEquatable<ObderenVncShadowingSettings>
	{
		#region Constants

		/// <summary>Base configuration registry key.</summary>
		public const string REG_KEY = "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\PrinoTec\\Term";

		/// <summary>REG_SZ - Specifies whether the VNC server starts at boot (1) or only on demand (0).</summary>
		public const string ON_BOOT_VALUE_NAME = "VNCEnable";

		/// <summary>REG_SZ - Opposite of ON_BOOT_VALUE_NAME.</summary>
		public const string ON_DEMAND_VALUE_NAME = "VNCOnDemand";

		/// <summary>REG_SZ - Specifies whether to automatically accept incoming connections when the timer expires.</summary>
		public const string AUTO_ACCEPT_VALUE_NAME = "ShadowAutoAccept";

		/// <summary>REG_DWORD - Specifies the amount of seconds to wait before automatically accepting/rejecting incoming connections.</summary>
		public const string TIMEOUT_VALUE_NAME = "ShadowAutoTimeout";

		/// <summary>REG_DWORD - Specifies whether to use VNC password authentication for incoming connections.</summary>
		public const string PROTECTED_VALUE_NAME = "bPasswd";

		/// <summary>REG_SZ - Specifies the encrypted VNC password string to use for incoming connections.</summary>
		public const string PASSWORD_VALUE_NAME = "VNCPassword";

		/// <summary>Default amount of seconds to wait before automatically accepting/rejecting incoming connections.</summary>
		public const int DEFAULT_TIMEOUT = 10;

		/// <summary>Default valuenames to check when checking if settings values exist.</summary>
		private static readonly List<string> VALUE_NAMES = new List<string> { ON_BOOT_VALUE_NAME, ON_DEMAND_VALUE_NAME, AUTO_ACCEPT_VALUE_NAME, TIMEOUT_VALUE_NAME, PROTECTED_VALUE_NAME, PASSWORD_VALUE_NAME };
		#endregion

		/// <summary>
		/// Specifies whether the VNC server starts at boot (true) or only on demand (false).
		/// </summary>
		public bool OnBoot { get; set; }

		/// <summary>
		/// Specifies whether to allow a prompt dialog to accept/reject incoming connections.
		/// </summary>
		public bool ShowAccept
		{
			// The prompt counts as shown whenever a timeout is set or connections are not
			// auto-accepted; AutoAccept true with Timeout 0 is the only pair that means no prompt,
			// which is how the form encodes an unchecked prompt box.
			get { return (Timeout > 0) || (AutoAccept == false); }
		}

		/// <summary>
		/// Specifies whether to automatically accept incoming connections when the timer expires (if ShowAccept is true).
		/// </summary>
		public bool AutoAccept
		{
			get { return autoAccept; }
			set { this.autoAccept = value; }
		}
		/// <summary>
		/// Starts true so a fresh object has AutoAccept true and Timeout 0, which makes ShowAccept
		/// false by default.
		/// </summary>
		private bool autoAccept = true;

		/// <summary>
		/// Specifies the amount of seconds to wait before automatically accepting/rejecting incoming connections.
		/// </summary>
		public int Timeout { get; set; }

		/// <summary>
		/// Specifies whether to use VNC password authentication for incoming connections.
		/// </summary>
		public bool Protected { get; set; }

		/// <summary>
		/// Specifies the VNC password to use for incoming connections if Protected is true.
		/// </summary>
		public string Password
		{
			get { return password; }
			set { password = value;; }
		}
		private string password = "";

		/// <summary>
		/// Instantiates a ObderenVncShadowingSettings object.
		/// </summary>
		public ObderenVncShadowingSettings() : base()
		{
		}

		/// <summary>
		/// Attempts to open the VNC settings key on the registry.
		/// </summary>
		/// <param name="uid">UID of the registry settings.</param>
		/// <param name="create">True if missing keys should be created, false otherwise.</param>
		public static int OpenRegKey(int uid, bool create = false)
		{
			// Root and key handles are treated as valid only when positive; any other value counts
			// as failure.
			int keyPtr = -1;
			var rc = RemotingClient.Instance;

			// The root must open before the settings key can be opened under it; with create true
			// both are created when missing.
			if ((keyPtr = rc.Reg_OpenRoot(uid, create)) > 0)
			{
				return rc.Reg_OpenKey(keyPtr, REG_KEY, create);
			}

			// Callers test for a positive handle, so -1 stands for either the root or the key
			// failing to open.
			return -1;
		}

		/// <summary>
		/// Checks if the VNC shadowing settings exists in the registry.
		/// </summary>
		/// <param name="uid">UID to check.</param>
		/// <returns>True if exists.</returns>
		public static bool Exists(int uid)
		{
			int keyPtr = -1;
			var rc = RemotingClient.Instance;

			try
			{
				if ((keyPtr = OpenRegKey(uid, false)) > 0)
				{
					var names = rc.Reg_EnumerateValues(keyPtr);

					// Only the two start-mode values decide existence; the other four may be
					// absent and still count as existing settings.
					return names.Contains(ON_BOOT_VALUE_NAME) && names.Contains(ON_DEMAND_VALUE_NAME);
				}
			}
			catch (Exception ex)
			{
				// Remote errors are logged and reported as "not present" instead of being thrown
				// to the console.
				ConsoleLog.LogException(ex, true);
			}

			return false;
		}

		/// <summary>
		/// Loads the ObderenVncShadowingSettings from the registry.
		/// </summary>
		/// <param name="uid">UID to load.</param>
		/// <returns>ObderenVncShadowingSettings.</returns>
		public static ObderenVncShadowingSettings Load(int uid)
		{
			int keyPtr = -1;
			var rc = RemotingClient.Instance;
			// Values are read onto a default object, so a missing key or a read that throws
			// part-way returns defaults for every field not yet read.
			var lvss = new ObderenVncShadowingSettings();

			string pass = "";
			try
			{
				if ((keyPtr = OpenRegKey(uid, false)) > 0)
				{
					lvss.OnBoot = rc.Reg_GetValue(keyPtr, ON_BOOT_VALUE_NAME).Boolean;
					lvss.AutoAccept = rc.Reg_GetValue(keyPtr, AUTO_ACCEPT_VALUE_NAME).Boolean;
					lvss.Timeout = rc.Reg_GetValue(keyPtr, TIMEOUT_VALUE_NAME).DWord;
					lvss.Protected = rc.Reg_GetValue(keyPtr, PROTECTED_VALUE_NAME).Boolean;
					// Whitespace is trimmed before the empty check, so a blank stored value leaves
					// Password as the empty default and is never decrypted.
					pass = rc.Reg_GetValue(keyPtr, PASSWORD_VALUE_NAME).String.Trim();
					if (!pass.IsEmpty())
					{
						lvss.Password = NxcCrypto.Decrypt(pass);
					} // if pass
				} // if keyPtr
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex, true);
			}

			return lvss;
		} // Load

		/// <summary>
		/// Saves the ObderenVncShadowingSettings to the registry.
		/// </summary>
		/// <param name="uid">UID to save.</param>
		public void Save(int uid)
		{
			int keyPtr = -1;
			var rc = RemotingClient.Instance;

			if ((keyPtr = OpenRegKey(uid, true)) > 0)
			{
				rc.Reg_SetValue(keyPtr, Microsoft.Win32.RegistryValueKind.String, ON_BOOT_VALUE_NAME, ConfigBool.ToNxcString(this.OnBoot));
				// Both start-mode values are always written as opposites of each other; Exists
				// needs both of them.
				rc.Reg_SetValue(keyPtr, Microsoft.Win32.RegistryValueKind.String, ON_DEMAND_VALUE_NAME, ConfigBool.ToNxcString(!this.OnBoot));
				rc.Reg_SetValue(keyPtr, Microsoft.Win32.RegistryValueKind.String, AUTO_ACCEPT_VALUE_NAME, ConfigBool.ToNxcString(this.AutoAccept));
				// Timeout and Protected are stored as DWORD kind but passed in as decimal strings.
				rc.Reg_SetValue(keyPtr, Microsoft.Win32.RegistryValueKind.DWord, TIMEOUT_VALUE_NAME, this.Timeout.ToString());
				rc.Reg_SetValue(keyPtr, Microsoft.Win32.RegistryValueKind.DWord, PROTECTED_VALUE_NAME, ConfigBool.ToIntString(this.Protected));
				// The password is always written encrypted, even when Protected is false or the
				// password is empty.
				rc.Reg_SetValue(keyPtr, Microsoft.Win32.RegistryValueKind.String, PASSWORD_VALUE_NAME, NxcCrypto.Encrypt(this.Password));
			} // if keyPtr
		} // Save

		/// <summary>
		/// Deletes the specified UID's ObderenVncShadowingSettings from the registry.
		/// </summary>
		/// <param name="uid">UID to delete.</param>
		public static void Delete(int uid)
		{
			int keyPtr = -1;

			if ((keyPtr = OpenRegKey(uid, false)) > 0)
			{
				foreach (string name in VALUE_NAMES)
				{
					// Every known value name is removed, but the key itself is left in place.
					RemotingClient.Instance.Reg_DeleteValue(keyPtr, name);
				}
			}
		}

		/// <summary>
		/// Copies the registry settings from one settings UID to another.
		/// </summary>
		/// <param name="srcid">Source UID.</param>
		/// <param name="dstid">Destination UID.</param>
		public static void Copy(int srcid, int dstid)
		{
			// Copying goes through Load, so a missing or unreadable source still saves default
			// settings to the destination.
			Load(srcid).Save(dstid);
		}

		/// <summary>
		/// Gets a new copy of the this object.
		/// </summary>
		/// <returns>Cloned ObderenVncShadowingSettings object.</returns>
		public object Clone()
		{
			// A shallow copy is enough because every field is a value type or an immutable string.
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Checks if this ObderenVncShadowingSettings equals an object.
		/// </summary>
		/// <param name="obj">Object to check.</param>
		/// <returns>True if equal, false otherwise.</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			ObderenVncShadowingSettings vss = obj as ObderenVncShadowingSettings;
			if ((object) vss == null)
			{
				return false;
			}

			return this.Equals(vss);
		}

		/// <summary>
		/// Checks if this ObderenVncShadowingSettings equals another.
		/// </summary>
		/// <param name="other">Other object to check.</param>
		/// <returns>True if equal, false otherwise.</returns>
		public bool Equals(ObderenVncShadowingSettings other)
		{
			if (other == null)
			{
				return false;
			}

			// ShowAccept is derived from AutoAccept and Timeout, so comparing it adds no extra
			// condition.
			return (this.OnBoot.Equals(other.OnBoot) &&
					this.ShowAccept.Equals(other.ShowAccept) &&
					this.AutoAccept.Equals(other.AutoAccept) &&
					this.Timeout.Equals(other.Timeout) &&
					this.Protected.Equals(other.Protected) &&
					this.Password.Equals(other.Password));
		}

		/// <summary>
		/// Checks if two ObderenVncShadowingSettings objects are equal.
		/// </summary>
		/// <param name="a">Operand 1.</param>
		/// <param name="b">Operand 2.</param>
		/// <returns>True/false.</returns>
		public static bool operator ==(ObderenVncShadowingSettings a, ObderenVncShadowingSettings b)
		{
			// If both are null, or both are same instance, return true.
			if (System.Object.ReferenceEquals(a, b))
			{
				return true;
			}

			// If one is null, but not both, return false.
			if (((object) a == null) || ((object) b == null))
			{
				return false;
			}

			return a.Equals(b);
		}

		/// <summary>
		/// Checks if two ObderenVncShadowingSettings objects are not equal.
		/// </summary>
		/// <param name="a">Operand 1.</param>
		/// <param name="b">Operand 2.</param>
		/// <returns>True/false.</returns>
		public static bool operator !=(ObderenVncShadowingSettings a, ObderenVncShadowingSettings b)
		{
			// Built on ==, so the null handling is the same for both operators.
			return !(a == b);
		}

		/// <summary>
		/// Gets a hash code for this ObderenVncShadowingSettings.
		/// </summary>
		/// <returns>Hash code.</returns>
		public override int GetHashCode()
		{
			// Reference-based hash, so two equal settings objects can have different hash codes
			// and should not be used as dictionary keys by value.
			return base.GetHashCode();
		}
	} // ObderenVncShadowingSettings
} // Brimelio
