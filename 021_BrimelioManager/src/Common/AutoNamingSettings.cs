/*
 * Carries the rename and domain-join settings for one client, identified by its MAC address, and
 * keeps the join password only as an encrypted byte buffer. Password encrypts and decrypts that
 * buffer through one static Crypto instance, while EncryptedPass shows the same buffer as hex for
 * DbFieldName storage and for the text form. ToString and TryParse write and read that text form
 * as mac,name[,join,domain[,user[,hexpass]]]. ShouldRename and GetEffectiveName check NewName
 * against the name-length limit of a ThinClient's platform.
 */
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Brimelio.Manager.Common
{
	[Serializable]
	[DefaultProperty("ID")]
	public class AutoNamingSettings : IAutoNamingSettings, IEquatable<AutoNamingSettings>, ICloneable
	{
		/// <summary>
		/// A name must be at least two characters long and must start and end with a letter or
		/// digit, with hyphens and dots allowed only inside: "PC-01" matches, while "A" and "-PC"
		/// do not.
		/// </summary>
		public static readonly Regex ValidComputerNameRegex = new Regex(@"^[a-zA-Z0-9][a-zA-Z0-9-\.]*[a-zA-Z0-9]$");
		/// <summary>
		/// Matches any single character outside letters, digits, hyphen and dot; TryParse uses it
		/// to reject a name field that contains one.
		/// </summary>
		public static readonly Regex InvalidCharsRegex = new Regex(@"[^a-zA-Z0-9-\.]");
		public const int WINDOWS_MAX_NAME_LENGTH = 15;
		public const int LINUX_MAX_NAME_LENGTH = 64;
		/// <summary>
		/// All instances share this one Crypto object for encrypting and decrypting passwords.
		/// </summary>
		private static readonly Crypto cr = new Crypto(635491506291279371);

		private string mac = string.Empty;

		private string newName = string.Empty;

		private string domainName = string.Empty;

		private string domainOu = string.Empty;

		private string username = string.Empty;

		/// <summary>
		/// The ciphertext of the password. Null means no password is set, and both Password and
		/// EncryptedPass read it as empty.
		/// </summary>
		private byte[] passBuffer;

		[ReadOnly(true)]
		[Category("AutoNaming Settings")]
		[DisplayName("ThinClient MAC")]
		[Description("ThinClient MAC Address")]
		[DefaultValue("")]
		public string Mac
		{
			get
			{
				// The setter also upper-cases, so the stored MAC and the returned MAC stay in the
				// same case.
				return mac.ToUpper();
			}
			set
			{
				mac = value.ToUpper();
			}
		}

		[Category("AutoNaming Settings")]
		[DisplayName("New Computer Name")]
		[Description("New Computer Name")]
		[DefaultValue("")]
		public string NewName
		{
			get
			{
				return newName;
			}
			set
			{
				newName = value;
			}
		}

		public bool IsValid
		{
			get
			{
				return ValidComputerNameRegex.IsMatch(newName);
			}
		}

		[Category("AutoNaming Settings")]
		[DisplayName("Join Domain")]
		[Description("Join Client to Domain")]
		[DefaultValue("")]
		public bool JoinDomain
		{
			get;
			set;
		}

		[DefaultValue("")]
		[Description("Domain Name to be Joined")]
		[DisplayName("Domain Name")]
		[Category("AutoNaming Settings")]
		public string DomainName
		{
			get
			{
				return domainName;
			}
			set
			{
				domainName = value;
			}
		}

		public string DomainOu
		{
			get
			{
				return domainOu;
			}
			set
			{
				domainOu = value;
			}
		}

		[Category("AutoNaming Settings")]
		[DisplayName("User Name")]
		[Description("Name of User with Permissions to Perform the Domain Operation")]
		[DefaultValue("")]
		public string Username
		{
			get
			{
				return username;
			}
			set
			{
				username = value;
			}
		}

		[Category("AutoNaming Settings")]
		[DisplayName("Password")]
		[DefaultValue("")]
		[Description("Password of User with Permissions to Perform the Domain Operation")]
		public string Password
		{
			get
			{
				// Decryption runs only when the buffer's first byte is non-zero; otherwise the
				// password reads as empty.
				if (passBuffer != null && passBuffer.Length > 0 && passBuffer[0] > 0)
				{
					return DecryptString(passBuffer);
				}
				return string.Empty;
			}
			set
			{
				if (!value.IsEmpty())
				{
					// EncryptString returns null if encryption throws, so a password that fails to
					// encrypt reads back as empty.
					passBuffer = EncryptString(value);
				}
				else
				{
					passBuffer = null;
				}
			}
		}

		[DbFieldName("password")]
		[Browsable(false)]
		public string EncryptedPass
		{
			// Returns the raw ciphertext as hex. Assigning a value parsed by TryParse restores the
			// buffer without re-encrypting it.
			get
			{
				if (passBuffer == null || passBuffer.Length == 0)
				{
					return string.Empty;
				}
				return passBuffer.ByteArrayToHexString();
			}
			set
			{
				passBuffer = (value.IsEmpty() ? null : value.HexStringToByteArray());
			}
		}

		public AutoNamingSettings()
		{
		}

		public AutoNamingSettings(string mac)
			: this()
		{
			Mac = mac;
		}

		public AutoNamingSettings(string mac, string newName)
			: this(mac)
		{
			NewName = newName;
		}

		public AutoNamingSettings(string mac, string newName, bool joinDomain, string domainName, string username, string password)
			: this(mac, newName)
		{
			JoinDomain = joinDomain;
			DomainName = domainName;
			Username = username;
			// Goes through the Password setter, so only the encrypted bytes are kept.
			Password = password;
		}

		/// <summary>
		/// Returns false for a null client and throws if the name fails ValidComputerNameRegex or
		/// is longer than 15 characters on Windows. Otherwise it returns true only when the
		/// effective name is non-empty and differs from tc.Name, ignoring case.
		/// </summary>
		public bool ShouldRename(ThinClient tc)
		{
			if (tc == null)
			{
				return false;
			}
			if (!IsValid)
			{
				throw new ArgumentException("The specified name '" + newName + "' is invalid or contains invalid characters.", "newName");
			}
			if ((tc.Platform == ClientPlatform.Windows) && (newName.Length > WINDOWS_MAX_NAME_LENGTH))
			{
				throw new ArgumentOutOfRangeException("newName", string.Format("The length of specified name '{0}' is too long for Windows devices. ({1} max)", newName, WINDOWS_MAX_NAME_LENGTH));
			}
			string effectiveName = GetEffectiveName(tc);
			return !effectiveName.IsEmpty() && !effectiveName.EqualsIgnoreCase(tc.Name);
		}

		public string GetEffectiveName(ThinClient tc)
		{
			if (tc == null)
			{
				return string.Empty;
			}
			// Truncates to the platform limit: a 20-character name becomes its first 15 characters
			// on Windows, and any name over 64 characters is cut to 64 on other platforms.
			if (tc.Platform == ClientPlatform.Windows)
			{
				if (newName.Length > WINDOWS_MAX_NAME_LENGTH)
				{
					return newName.Substring(0, WINDOWS_MAX_NAME_LENGTH);
				}
			}
			else if (newName.Length > LINUX_MAX_NAME_LENGTH)
			{
				return newName.Substring(0, LINUX_MAX_NAME_LENGTH);
			}
			return newName;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as AutoNamingSettings);
		}

		public bool Equals(AutoNamingSettings other)
		{
			if (other == null)
			{
				return false;
			}
			// Text fields are compared ignoring case, but the decrypted passwords must match
			// exactly.
			return Mac.EqualsIgnoreCase(other.Mac)
				&& NewName.EqualsIgnoreCase(other.NewName)
				&& JoinDomain == other.JoinDomain
				&& DomainName.EqualsIgnoreCase(other.DomainName)
				&& Username.EqualsIgnoreCase(other.Username)
				&& Password.Equals(other.Password);
		}

		public static bool operator ==(AutoNamingSettings a, AutoNamingSettings b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			// After the reference check, exactly one side being null means the two are not equal.
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}
			return a.Equals(b);
		}

		public static bool operator !=(AutoNamingSettings a, AutoNamingSettings b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder($"{Mac},{NewName}");
			// Domain fields are written only when JoinDomain is set, and the hex password only
			// when a username is present as well, so TryParse reads the fields back in the same
			// positions.
			if (JoinDomain)
			{
				sb.AppendFormat(",{0},{1}", ConfigBool.ToLowerString(JoinDomain), DomainName);
				if (!Username.IsEmpty())
				{
					sb.AppendFormat(",{0}", Username);
					if (!EncryptedPass.IsEmpty())
					{
						sb.AppendFormat(",{0}", EncryptedPass);
					}
				}
			}
			return sb.ToString();
		}

		public static bool TryParse(string valueString, out AutoNamingSettings settings)
		{
			settings = null;
			try
			{
				// Text without a comma, or with fewer than two fields, yields false and a null
				// result.
				if (!valueString.IsEmpty() && valueString.Contains(","))
				{
					string[] bits = valueString.Split(',');
					if (bits.Length >= 2)
					{
						// The name field is checked only for invalid characters and the
						// 64-character limit here; the stricter start, end and Windows checks run
						// later in ShouldRename.
						if (InvalidCharsRegex.Matches(bits[1]).Count > 0)
						{
							Log.LogError($"Compute name (\"{bits[1]}\") has invalid characters");
							return false;
						}
						if (bits[1].Length > LINUX_MAX_NAME_LENGTH)
						{
							Log.LogError($"Compute name (\"{bits[1]}\") is too long.");
							return false;
						}

						settings = new AutoNamingSettings(bits[0], bits[1]);
						bool joinDomain = false;
						// If the third field is not a valid bool, JoinDomain stays false, but any
						// domain, user and password fields are still read.
						if ((bits.Length > 2) && bool.TryParse(bits[2], out joinDomain))
						{
							settings.JoinDomain = joinDomain;
						}
						if (bits.Length > 3)
						{
							settings.DomainName = bits[3];
						}
						if (bits.Length > 4)
						{
							settings.Username = bits[4];
						}
						if (bits.Length > 5)
						{
							settings.EncryptedPass = bits[5];
						}
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception while parsing is logged, and the result is reset to null.
				Log.LogException(ex, true);
				settings = null;
			}

			return false;
		}

		private static string DecryptString(byte[] buffer)
		{
			try
			{
				return cr.DecryptString(buffer);
			}
			catch (Exception ex)
			{
				// Decryption errors are logged and turned into an empty password, not passed to
				// the caller.
				Log.LogException(ex, false);
			}
			return string.Empty;
		}

		private static byte[] EncryptString(string plaintext)
		{
			try
			{
				return cr.EncryptString(plaintext);
			}
			catch (Exception ex)
			{
				Log.LogException(ex, false);
			}
			return null;
		}

		public object Clone()
		{
			// This is a shallow copy, so the clone shares the same passBuffer array; the setters
			// assign a new array and never change an existing one.
			return MemberwiseClone();
		}
	}
}
