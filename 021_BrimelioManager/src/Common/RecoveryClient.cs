/*
 * Holds the state reported for one client machine, identified by its MAC address: network details,
 * activity, disk data, the current and on-boot task and query, and a growing report. Equals, the
 * operators and GetHashCode use only the MAC, ignoring case, so a client works as a key in sets
 * and dictionaries. MemberwiseEquals compares nearly every property to tell whether anything else
 * differs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
	[Serializable]
	public class RecoveryClient : IEquatable<RecoveryClient>
	{
		public const string IN_PROGRESS = "In progress...";
		private string mac = "";
		private string ip = "";
		private string version = "";
		private bool pxe = true;
		private string status = "";
		private string task = "";
		private string hddDesc = "";
		private string query = "";
		private StringBuilder report = new StringBuilder();
		private string taskOnBoot = "";
		private string queryOnBoot = "";

		public string MAC
		{
			get => mac;
			set => mac = value;
		}

		public string IP
		{
			get => ip;
			set => ip = value;
		}

		public string Version
		{
			get => version;
			set => version = value;	
		}

		public bool PXE
		{
			get => pxe;
			set => pxe = value;
		}

		public bool Alive { get; set; }

		public bool IsBusy { get; set; }

		public string Status
		{
			get => status;
			set => status = value;
		}

		public string Task
		{
			get => task;
			set => task = value;
		}

		public long HDDCapacity { get; set; }

		/// <summary>
		/// Shows the value divided by 2048 as megabytes, switching to gigabytes with two decimals
		/// once that reaches 1024; the loop runs at most once. For example, 4194304 gives 2048 MB,
		/// hence "2.00 GB", and 1000000 gives "488 MB"; zero or a negative value gives an empty
		/// string.
		/// </summary>
		public string HDDCapacityString
		{
			get
			{
				decimal cap = HDDCapacity,
					div;
				int dec = 0;

				if (cap < 1)
				{
					return ("");
				}

				cap /= 2048m;

				dec = 0;
				while (dec < 1 && (div = cap/1024m) >= 1)
				{
					cap = div;
					dec++;
				}

				return cap.ToString("F" + (dec == 1
					? "02"
					: "00")) + (dec == 1
					? " GB"
					: " MB");
			}
		}

		public string HDDDescription
		{
			get => hddDesc;
			set => hddDesc = value.Trim();
		}

		/// <summary>
		/// Returns the trimmed, upper-cased description, replaced by a short code when it contains
		/// one of three marker substrings; the first match in the order shown wins.
		/// </summary>
		public string HDDType
		{
			get
			{
				string diskDescUpper = hddDesc.Trim().ToUpper();
				if     (diskDescUpper.Contains("INNO"))  { diskDescUpper = "IDOM"; }
				else if (diskDescUpper.Contains("PQI"))   { diskDescUpper = "PDOM"; }
				else if (diskDescUpper.Contains("AFAYA")) { diskDescUpper = "ADOM"; }
				return diskDescUpper;
			}
		}

		public string Query
		{
			get => query;
			set => query = value;
		}

		/// <summary>
		/// Reading builds a string from the buffer; setting replaces the buffer instead of
		/// appending to it.
		/// </summary>
		public string Report
		{
			get => report.ToString();
			set => report = new StringBuilder(value);
		}

		public bool ExecOnBoot { get; set; }

		public string TaskOnBoot
		{
			get => taskOnBoot;
			set => taskOnBoot = value;
		}

		public string QueryOnBoot
		{
			get => queryOnBoot;
			set => queryOnBoot = value;
		}

		public RecoveryClient(string mac)
		{
			this.mac = mac;
		}

		/// <summary>
		/// Locks the instance for each append, since StringBuilder isn't safe for concurrent
		/// writers.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddReportLine(string str)
		{
			report.AppendLine(str);
		}

		/// <summary>
		/// Compares every property except Version; IP must match exactly, while most other text
		/// ignores case.
		/// </summary>
		public bool MemberwiseEquals(RecoveryClient other)
		{
			if (other == null)
			{
				return false;
			}

			return 
				MAC.EqualsIgnoreCase(other.MAC) &&
			    IP == other.IP &&
			    PXE == other.PXE &&
			    Alive == other.Alive &&
			    IsBusy == other.IsBusy &&
				Task.EqualsIgnoreCase(other.Task) &&
			    Status.EqualsIgnoreCase(other.Status) &&
				HDDDescription.EqualsIgnoreCase(other.HDDDescription) &&
			    HDDCapacity == other.HDDCapacity &&
				Query.EqualsIgnoreCase(other.Query) &&
				Report.EqualsIgnoreCase(other.Report) &&
				ExecOnBoot == other.ExecOnBoot &&
				TaskOnBoot.EqualsIgnoreCase(other.TaskOnBoot) &&
				QueryOnBoot.EqualsIgnoreCase(other.QueryOnBoot) &&
				HDDType.Equals(other.HDDType);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
				return true;

			return obj is RecoveryClient && Equals(obj as RecoveryClient);
		}

		public bool Equals(RecoveryClient other)
		{
			if (ReferenceEquals(this, other))
				return true;

			if (other == null)
				return false;

			return MAC.EqualsIgnoreCase(other.MAC);
		}

		public static bool operator ==(RecoveryClient a, RecoveryClient b)
		{
			if (ReferenceEquals(a, b))
				return true;

			if (((object)a == null) || ((object)b == null))
				return false;

			return a.Equals(b);
		}

		public static bool operator !=(RecoveryClient a, RecoveryClient b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Case-insensitive hashing matches the case-insensitive MAC comparison in Equals.
		/// </summary>
		public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.MAC);
		}

		public override string ToString()
		{
			return string.Format(
				"{0}, {1}, {2}, {3}, {4}, {5}",
				mac,
				ip,
				Alive ? "online" : "offline",
				IsBusy ? "busy" : "idle",
				Task,
				Status);
		}
	}
}
