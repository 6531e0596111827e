/*
 * Models a group of thin clients with id, parent id, type, name, description, IP filter range and
 * client count, each held in a mutable field behind a plain property. Identity is the Id alone:
 * Equals, the operators and GetHashCode look only at it, while MemberwiseEquals compares every
 * field. RootInstance builds the fixed root group from the constants.
 */
using System;
using System.Windows.Forms;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
	[Serializable]
	public class LogicalGroup : ICloneable, IEquatable<LogicalGroup> {
		/// <summary>
		/// Defaults are 0 for the ids and the count and empty strings for the text, which is what
		/// the parameterless constructor leaves.
		/// </summary>
		protected int _id, pid;
		protected string type = String.Empty, name = String.Empty, desc = String.Empty;
		protected bool useIpFilter;
		protected string startIp = String.Empty, endIp = String.Empty;
		protected int count;

		/// <summary>
		/// Id 0 is the root group and -1 the search-results group. Both use type "obderen".
		/// </summary>
		public const int ROOT_GROUP_ID = 0;
		public const string ROOT_NAME = "Thin Clients";
		public const string ROOT_TYPE = "obderen";
		public const string ROOT_DESCRIPTION = "Thin Clients Root Group";

		public const int SEARCH_GROUP_ID = -1;
		public const string SEARCH_NAME = "Search";
		public const string SEARCH_TYPE = "obderen";
		public const string SEARCH_DESCRIPTION = "Thin Client Search Results";

		public int Id {
		   get { return this._id; }
		   set { this._id = value; }
		}

		public int ParentId {
			get { return pid; }
			set { pid = value; }
		}

		public string Type {
			get { return type; }
			set { type = value; }
		}

		public string Name {
			get { return name; }
			set { name = value; }
		}

		public string Description {
			get { return desc; }
			set { desc = value; }
		}

		public bool UseIpFilter {
			get { return useIpFilter; }
			set { useIpFilter = value; }
		}

		public string StartIP {
			get { return startIp; }
			set { startIp = value; }
		}

		public string EndIP {
			get { return endIp; }
			set { endIp = value; }
		}

		public int ClientCount {
			get { return count; }
			set { count = value; }
		}

		/// <summary>
		/// Builds a new instance on every call; ParentId stays 0 and UseIpFilter stays false.
		/// </summary>
		public static LogicalGroup RootInstance() {
			return new LogicalGroup(LogicalGroup.ROOT_GROUP_ID, LogicalGroup.ROOT_NAME) {
				Type = LogicalGroup.ROOT_TYPE,
				Description = LogicalGroup.ROOT_DESCRIPTION
			};
		}

		public LogicalGroup() { }

		public LogicalGroup(int id) {
			this._id = id;
		}

		public LogicalGroup(int id, string name) : this(id) {
			this.name = name;
		}

		public object Clone() {
			// A shallow copy is complete here because every field is a value type or an immutable
			// string.
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Type, Name and Description compare ignoring case, the IP strings compare exactly, and
		/// the remaining fields compare by value.
		/// </summary>
		public bool MemberwiseEquals(LogicalGroup other) {
			if (other == null) return false;

			return
				 Id.Equals(other.Id) &&
				 ParentId.Equals(other.ParentId) &&
				 Type.EqualsIgnoreCase(other.Type) &&
				 Name.EqualsIgnoreCase(other.Name) &&
				 Description.EqualsIgnoreCase(other.Description) &&
				 UseIpFilter.Equals(other.UseIpFilter) &&
				 StartIP.Equals(other.StartIP) &&
				 EndIP.Equals(other.EndIP) &&
				 ClientCount.Equals(other.ClientCount);
		}

		public override bool Equals(object obj) {
			return ((obj is LogicalGroup) && this.Equals(obj as LogicalGroup));
		}

		public bool Equals(LogicalGroup other) {
			if (other == null) return false;

			// Two groups with the same Id are equal even if every other field differs;
			// MemberwiseEquals compares content instead.
			return this.Id == other.Id;
		}

		public static bool operator ==(LogicalGroup a, LogicalGroup b) {
			if(object.ReferenceEquals(a, b)) return true;
			if(((object)a == null) || ((object)b)==null) return false;

			return a.Equals(b);
		}

		public static bool operator !=(LogicalGroup a, LogicalGroup b) {
			return !(a == b);
		}

		public override int GetHashCode() {
			// The hash follows Id, so changing Id while the group is stored in a hash set or used
			// as a dictionary key makes it unfindable there.
			return this._id.GetHashCode();
		}

		public override string ToString() {
			// The root instance renders as "Thin Clients" in quotes followed by (0).
			return String.Format("\"{0}\" ({1})", Name, Id);
		}
	}
}
