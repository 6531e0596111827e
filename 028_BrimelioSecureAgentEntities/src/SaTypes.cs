#define TRACE

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace Brimelio.SecureAgent.Entities
{
#pragma warning disable CS8618

	public class AuthInfo
	{
		public const string ApiKey = "{00000000-0000-0000-0000-000000000000}";

		public AuthInfo()
		{
		}
	}

	public class RenameRequest
	{
		public string NewName { get; set; }
		public string DomainUserName { get; set; }
		public string DomainPassword { get; set; }
	}

	public class JoinDomainRequest
	{
		public string DomainName { get; set; }
		public string DomainUserName { get; set; }
		public string DomainPassword { get; set; }
	}

	public class UnjoinDomainRequest
	{
		public string DomainUserName { get; set; }
		public string DomainPassword { get; set; }
	}

	public class DomainMembershipInfo
	{
		public bool IsDomainMember { get; set; }
		public string DomainName { get; set; }
		public string WorkgroupName { get; set; }
	}

	public class FileUploadResponse
	{
		public string FilePath { get; set; }
	}

	public class FileUploadBeginRequest
	{
		public string TargetPath { get; set; }
		public string FileName { get; set; }
		public long TotalSize { get; set; }
	}

	public class FileUploadBeginResponse
	{
		public string TransferId { get; set; }
		public string FilePath { get; set; }
	}

	public class FileUploadCompleteRequest
	{
		public string TransferId { get; set; }
	}

	public class FileSystemItem
	{
		public string Name { get; set; }
		public bool IsDirectory { get; set; }
		public string Size { get; set; }
		public DateTime LastModified { get; set; }
	}

	public class DirectoryListing
	{
		public string Directory { get; set; }
		public List<FileSystemItem> Content { get; set; }
	}

	public class DeleteResponse
	{
		public string Message { get; set; }
	}

	public class ProcessStartRequest
	{
		public string CommandLine { get; set; } = string.Empty;
		public bool WaitForExit { get; set; }
	}

	public class ProcessInfo
	{
		protected string? cmdLine;

		public string? CommandLine
		{
			// Whitespace-only command lines become null on both set and get; the getter repeats
			// the check because derived classes can write cmdLine directly.
			get { return string.IsNullOrWhiteSpace(cmdLine) ? null : cmdLine; }
			set { cmdLine = string.IsNullOrWhiteSpace(value) ? null : value; }
		}

		public int Id { get; set; } = -1;
		public int LastError { get; set; }
		public int ExitCode { get; set; }
		public string StdOut { get; set; } = string.Empty;
		public string StdErr { get; set; } = string.Empty;
		public string Exception { get; set; } = string.Empty;

		public ProcessInfo(string? commandLine = null)
		{
			CommandLine = commandLine;
		}
	}

	public enum ProcessSortOrder
	{
		None,
		IdAscending,
		IdDescending,
		NameAscending,
		NameDescending,
	}

	public class ProcessListItem
	{
		public string ProcessName { get; set; } = "";
		public int Id { get; set; } = -1;
		public int SessionId { get; set; } = -1;
		public string MainWindowTitle { get; set; } = "";
		public DateTime? StartTime { get; set; }
		public long? WorkingSet64 { get; set; }
	}

	/// <summary>
	/// Keeps the value as text next to its key path; SetValueData turns typed data into text and
	/// GetValueData turns it back by Kind.
	/// </summary>
	public class RegValue
	{
		public string KeyPath { get; set; } = string.Empty;

		public string Name { get; set; } = string.Empty;

		public RegValueKind Kind { get; set; }

		public string? Value { get; set; }

		public RegValue()
		{}

		public RegValue(string regKeyPath, string valueName, string valueString = "", RegValueKind valueKind = RegValueKind.Unknown)
		{
			KeyPath = regKeyPath;
			Name = valueName;
			SetValueData(valueString, valueKind);
		}

		public RegValue(string regKeyPath, string valueName, RegValueKind valueKind, object? data = null)
		{
			KeyPath = regKeyPath;
			Name = valueName;
			SetValueData(data, valueKind);
		}

		/// <summary>
		/// Kind is recorded before the null check, so null data still keeps its kind and leaves
		/// Value as an empty string.
		/// </summary>
		public void SetValueData(object? valueData, RegValueKind valueKind)
		{
			Kind = valueKind;

			if (valueData == null)
			{
				Value = string.Empty;
				return;
			}

			switch (valueKind)
			{
				case RegValueKind.String:
				case RegValueKind.ExpandString:
					Value = valueData as string ?? string.Empty;
					break;

				case RegValueKind.Binary:
					var byteArray = valueData as byte[] ?? (valueData is string hexText && hexText.TryParseToByteArray(out var parsedBytes) ? parsedBytes : null);
					// BitConverter writes pairs like "0A-1B"; replacing the dashes gives "0A 1B",
					// which TryParseToByteArray reads back because it strips whitespace.
					Value = byteArray != null ? BitConverter.ToString(byteArray).Replace("-", " ") : string.Empty;
					break;

				case RegValueKind.DWord:
					// Convert.ToInt32 throws OverflowException for a uint above int.MaxValue;
					// ToIntString catches it and returns an empty string.
					Value = valueData.ToIntString();
					break;

				case RegValueKind.MultiString:
					var stringArray = valueData as string[] ?? (valueData is string multiText ? multiText.Split(new string[] { "/r/n" }, StringSplitOptions.None) : new string[] { });
					// The delimiter is the literal four-character text "/r/n", not a line break;
					// GetValueData and RegKeyValue.DataString split on the same text, so all of
					// them must change together. Example: {"a","b"} becomes "a/r/nb".
					Value = string.Join("/r/n", stringArray);
					break;

				case RegValueKind.QWord:
					Value = valueData.ToInt64String();
					break;

				default:
					Value = string.Empty;
					break;
			}
		}

		public object? GetValueData()
		{
			// A blank or whitespace Value yields null for every Kind, so an empty String value
			// reads back as null, not as "".
			if (string.IsNullOrWhiteSpace(Value))
				return null;

			switch (Kind)
			{
				case RegValueKind.String:
				case RegValueKind.ExpandString:
					// registry ValueKinds string and expandstring are treated the same as string
					return Value;

				case RegValueKind.Binary:
					byte[] byteArray;
					return Value.TryParseToByteArray(out byteArray) ? byteArray : null;

				case RegValueKind.DWord:
					uint uintResult;
					// DWord text is read back as uint, so text that does not parse as uint, such
					// as "-1", yields null rather than throwing.
					return uint.TryParse(Value, out uintResult) ? uintResult : null;

				case RegValueKind.MultiString:
					return Value.Split(new string[] { "/r/n" }, StringSplitOptions.None);

				case RegValueKind.QWord:
					long longResult;
					return long.TryParse(Value, out longResult) ? longResult : null;
			}

			return null;
		}
	}

	/// <summary>
	/// Keeps the typed Data as stored in the registry; DataString derives the text form from Kind
	/// and parses text back into Data.
	/// </summary>
	public class RegKeyValue
	{
		public string Name { get; set; } = string.Empty;

		public RegValueKind Kind { get; set; }

		public object? Data { get; set; }

		public string DataString
		{
			// Kinds not listed below, including Unknown, read back as an empty string.
			get
			{
				if (Data == null)
					return "";

				string buf = "";
				switch (this.Kind)
				{
					case RegValueKind.String:
					case RegValueKind.ExpandString:
						buf = Data as string;
						break;

					case RegValueKind.Binary:
						byte[]? dBytes = (byte[]?)Data;
						if (dBytes != null)
						{
							buf = BitConverter.ToString(dBytes).Replace("-", " ");
						}
						break;

					case RegValueKind.DWord:
						buf = Data.ToIntString();
						break;

					case RegValueKind.MultiString:
						buf = string.Join("/r/n", Data as string[]);
						break;

					case RegValueKind.QWord:
						buf = Data.ToInt64String();
						break;
				}

				return buf;
			}
			set
			{
				// is input null or Empty
				if (string.IsNullOrWhiteSpace(value))
				{
					// if so blank the Data
					this.Data = null;
					return;
				}

				// switch by ValueKind
				switch (this.Kind)
				{
					case RegValueKind.String:
					case RegValueKind.ExpandString:
						// registry ValueKinds string and expandstring are treated the same as string
						this.Data = value;
						break;

					case RegValueKind.Binary:
						// on the remote machine, binary values are stored as byte[]
						byte[] byteArray;

						// convert incoming hex string into byte[]
						this.Data = value.TryParseToByteArray(out byteArray) ? byteArray : null;
						break;

					case RegValueKind.DWord:
						// on the remote machine, dword values are stored as uint, convert incoming string to uint
						uint uintResult;

						// try to convert string to uint
						if (uint.TryParse(value, out uintResult))
						{
							this.Data = uintResult;
						}
						else
						{
							// set null if conversion failed
							this.Data = null;
						}
						break;

					case RegValueKind.MultiString:
						// on the remote machine, multistring values are stored as string[] and are returned from the client as a string containing the string values delimited by "/r/n"
						string[] stringArray = value.Split(new string[] { "/r/n" }, StringSplitOptions.None);
						this.Data = stringArray;
						break;

					case RegValueKind.QWord:
						// on the remote machine, qword values are stored as long, convert incoming string to long
						long longResult;

						// try to convert string to long
						if (long.TryParse(value, out longResult))
						{
							this.Data = longResult;
						}
						else
						{
							// set null if conversion failed
							this.Data = null;
						}
						break;

					// Unknown and any other unlisted kind store nothing, so a RegKeyValue built
					// with the default RegValueKind.Unknown always ends up with null Data.
					default:
						this.Data = null;
						break;
				}
			}
		}

		public RegKeyValue()
		{
		}

		public RegKeyValue(string valueName, RegValueKind valueKind, object valueData)
		{
			this.Name = valueName;
			this.Kind = valueKind;
			this.Data = valueData;
		}

		public RegKeyValue(string valueName, string valueString = "", RegValueKind valueKind = RegValueKind.Unknown)
		{
			this.Name = valueName;
			// Kind must be assigned before DataString, because the DataString setter switches on
			// Kind to decide how to parse the text; swapping these two lines would parse every
			// value as Unknown and leave Data null.
			this.Kind = valueKind;
			this.DataString = valueString;
		}

	}

	public class RegKey
	{
		public string? Path { get; set; }
		public List<RegKeyValue> Values { get; set; } = new List<RegKeyValue>();
		public List<RegKey> SubKeys { get; set; } = new List<RegKey>();
	}

	/// <summary>
	/// Conversion failures in these helpers are logged and turned into false or an empty string
	/// instead of an exception.
	/// </summary>
	public static class RegValueExtensions
	{

		// converts HexString to byte[]
		public static bool TryParseToByteArray(this string hexString, out byte[] byteArray)
		{
			// do the hex string contain blanks or Nulls?
			if (string.IsNullOrWhiteSpace(hexString))
			{
				// return failure
				byteArray = null;
				return false;
			}

			// remove whitespace and protection "noise" characters in hexString
			hexString = Regex.Replace(hexString, @"[\s-_.]*", "");

			// ensure all characters are on byte boundary(i.e. have even number of characters)
			if (hexString.Length % 2 != 0)
			{
				// return failure
				byteArray = null;
				return false;
			}
			// The string now has an even length and each pair of characters becomes one byte.
			// Example: "0A 1B" is stripped to "0A1B" and yields {0x0A, 0x1B}; "ABC" already failed
			// the even-length check; a non-hex pair such as "ZZ" raises FormatException, which is
			// caught below.
			try
			{
				// convert remaining characters in hex string too byte array
				byteArray = Enumerable.Range(0, hexString.Length / 2)
										.Select(i => Convert.ToByte(hexString.Substring(i * 2, 2), 16))
										.ToArray();
				return true;
			}
			catch (Exception ex) when (ex is ArgumentException || ex is ArgumentOutOfRangeException || ex is OverflowException || ex is FormatException)
			{
				// Trace.WriteLine is only compiled in because TRACE is defined at the top of this
				// file; the failure is logged and reported through the false return, never thrown.
				Trace.WriteLine(ex.ToString());

				// return failure
				byteArray = null;
				return false;
			}
		}

		// converts any object to a Hex[Pairs] string
		public static string ToHexString(this Object value)
		{
			// is value NULL?
			if (value == null)
			{
				// return blank
				return string.Empty;
			}

			// try to convert value into Hex[Pair] string
			try
			{
				// is it a byte[]?
				byte[]? dataBytes = value as byte[];
				// Only byte[] is written directly; any other object is serialized with
				// BinaryFormatter and the raw stream bytes are written as hex pairs. Exceptions
				// outside the filter below propagate to the caller.
				if (dataBytes != null)
				{
					// convert bytes to Hex[Pair] string
					return BitConverter.ToString(dataBytes).Replace("-", " ");
				}

				// serialize object to memory stream
				using (MemoryStream ms = new MemoryStream())
				{
					// create a serializer to serialize object
					BinaryFormatter serializer = new BinaryFormatter();

					// serialize object to memory stream
					serializer.Serialize(ms, value);

					// convert bytes to Hex[Pair] string
					return BitConverter.ToString(ms.ToArray()).Replace("-", " ");
				}
			}
			catch (Exception ex) when (ex is InvalidCastException || ex is OverflowException || ex is FormatException)
			{
				Trace.WriteLine(ex.ToString());

				// return blank
				return string.Empty;
			}
		}

		//converts any to an String of a Int object
		public static string ToIntString(this Object value)
		{
			// is value NULL?
			if (value == null)
			{
				// return blank
				return string.Empty;
			}

			// try to convert value into int string
			try
			{
				// is value already an int
				if (value is Int32)
				{
					int intValue = (int)value;
					return intValue.ToString();
				}

				// convert value to a int32
				int convertedValue = Convert.ToInt32(value);

				// return as string
				return convertedValue.ToString();
			}
			catch (Exception ex) when (ex is InvalidCastException || ex is OverflowException || ex is FormatException)
			{
				Trace.WriteLine(ex.ToString());

				// return blank
				return string.Empty;
			}
		}

		// converts any object to a string
		public static string ToInt64String(this Object value)
		{
			// is value NULL?
			if (value == null)
			{
				// return blank
				return string.Empty;
			}

			// try to convert value into long string
			try
			{
				// is value already a long
				if (value is Int64)
				{
					long longValue = (long)value;
					return longValue.ToString();
				}

				// convert value to a int64
				long convertedValue = Convert.ToInt64(value);

				// return as string
				return convertedValue.ToString();
			}
			catch (Exception ex) when (ex is InvalidCastException || ex is OverflowException || ex is FormatException)
			{
				Trace.WriteLine(ex.ToString());

				// return blank
				return string.Empty;
			}
		}
	}


#pragma warning disable CS8618
	public class SysInfo
	{
		public string agentVersion { get; set; } = "3.0.0.3";
		public string thinclientId { get; set; } = string.Empty;
		public string thinclientName { get; set; } = string.Empty;
		public string thinclientModel { get; set; } = string.Empty;
		public string thinclientVersion { get; set; } = string.Empty;
		public string os { get; set; } = "Windows";
		public string osDescription { get; set; } = string.Empty;
		public string osVersion { get; set; } = string.Empty;
		public string osEdition { get; set; } = string.Empty;
		public string osInstallationType { get; set; } = string.Empty;
		public string osArch { get; set; } = string.Empty;
		public bool is64BitOS { get; set; }
		public bool isWindows11 { get; set; }
		public bool isServer { get; set; }
		public string cpuModel { get; set; } = string.Empty;
		public string cpuVendor { get; set; } = string.Empty;
		public string cpuArch { get; set; } = string.Empty;
		public string cpuSpeed { get; set; } = string.Empty;
		public string hdDevice { get; set; } = string.Empty;
		public string hdModel { get; set; } = string.Empty;
		public string hdCapacity { get; set; } = string.Empty;
		public string hdFree { get; set; } = string.Empty;
		public string wsAgentVersion { get; set; } = "3.0.0.3";
		public string memTotal { get; set; } = string.Empty;
		public string memFree { get; set; } = string.Empty;
		public string netMac { get; set; } = string.Empty;
		public string netIp { get; set; } = string.Empty;
		public string inetAddr { get; set; } = string.Empty;
		public string netMask { get; set; } = string.Empty;
		public string netGw { get; set; } = string.Empty;
	}

	public class OSVERSIONINFOEX
	{
		public uint DwOSVersionInfoSize { get; set; }
		public uint MajorVersion { get; set; }
		public uint MinorVersion { get; set; }
		public uint BuildNumber { get; set; }
		public PlatformID PlatformId { get; set; }
		public string CSDVersion { get; set; }
		public short ServicePackMajor { get; set; }
		public short ServicePackMinor { get; set; }
		public short SuiteMask { get; set; }
		public byte ProductType { get; set; }
		public byte Reserved { get; set; }
	}

	public class OsVersionInfo
	{
		public OSVERSIONINFOEX OsVersionInfoEx { get; set; }

		public string OsVersion { get; set; }

		public PlatformID OsPlatform { get; set; }

		public bool Is64BitOS { get; set; }

		public string OsDescription { get; set; }

		public Architecture OsArchitecture { get; set; }

		public Version GetVersion()
		{
			// new Version throws for null OsVersion or text with fewer than two parts such as
			// "10"; "10.0.19045" gives major 10, minor 0, build 19045.
			return new Version(OsVersion);
		}
	}

	public class UserCredsRequest
	{
		public string Username { get; set; }
		public string Password { get; set; }
	}

	public class AddUserRequest
	{
		public string Username { get; set; }
		public string Password { get; set; }
		public bool AddAsAdmin { get; set; }
	}

	public class VncPromptSettings
	{
		public bool VncPromptEnabled { get; set; }
		public bool VncPromptAcceptOnTimeout { get; set; }
		public int VncPromptTimeout { get; set; } = 10;
	}

	public class WsServerTestRequest
	{
		public bool UseDnsSrv { get; set; }
		/// <summary>
		/// Starts true, unlike the other flags, so it must be cleared explicitly to accept
		/// certificate errors.
		/// </summary>
		public bool RejectCertErrors { get; set; } = true;
		public string ServerHost { get; set; }
		public int ServerPort { get; set; }
	}

	public class WsServerTestResult
	{
		public string ServerHost { get; set; }
		public int ServerPort { get; set; }
		public bool TestSuccess { get; set; }
		public string StatusMessage { get; set; }
	}
}
