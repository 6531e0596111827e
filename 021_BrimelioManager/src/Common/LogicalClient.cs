/*
 * Identifies a client by an id, a group number and a dynamic flag, with value equality and a text
 * form "id_group_dynamic" or "id_group_static" that Parse reads back.
 */
using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
	[Serializable]
	public class LogicalClient : IEquatable<LogicalClient>
	{
		private string id = "";
		private int grpid;
		private bool dynamic;

		public string Id
		{
			get => id;
			set => id = value;
		}

		public int GroupId
		{
			get => grpid;
			set => grpid = value;
		}

		public bool Dynamic
		{
			get => dynamic;
			set => dynamic = value;
		}

		public LogicalClient(string id, int grpid, bool dynamic)
		{
			this.id = id;
			this.grpid = grpid;
			this.dynamic = dynamic;
		}

		public LogicalClient(string id, int grpid)
			: this(id, grpid, false)
		{

		}

		public LogicalClient(string id)
			: this(id, 0, false)
		{

		}

		public LogicalClient()
		{

		}

		public override bool Equals(object obj)
		{
			return obj is LogicalClient && Equals(obj as LogicalClient);
		}

		/// <summary>
		/// The id is compared ignoring case; the group and the flag must match exactly.
		/// </summary>
		public bool Equals(LogicalClient other)
		{
			if (other == null)
			{
				return false;
			}

			if (Id.EqualsIgnoreCase(other.Id) &&
			    GroupId.Equals(other.GroupId))
			{
				return Dynamic.Equals(other.Dynamic);
			}

			return false;
		}

		public static bool operator ==(LogicalClient a, LogicalClient b)
		{
			if (ReferenceEquals(a, b))
				return true;

			if (((object)a == null) || ((object)b == null))
				return false;

			return a.Equals(b);
		}

		public static bool operator !=(LogicalClient a, LogicalClient b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			// Leaves out the id, so clients that are equal under the case-insensitive id
			// comparison always share a hash.
			return (grpid * 397) ^ dynamic.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("{0}_{1}_{2}", this.id, this.grpid, this.dynamic ? "dynamic" : "static");
		}

		/// <summary>
		/// Splits on underscores, dropping empty pieces, so "pc7_3_dynamic" gives id pc7, group 3,
		/// dynamic. Missing pieces default to group 0 and static, and a non-numeric group makes
		/// int.Parse throw.
		/// </summary>
		public static LogicalClient Parse(string idString)
		{
			string[] parts = idString.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
			LogicalClient client = new LogicalClient(parts[0], 0, false);

			if (parts.Length > 1)
			{
				client.GroupId = int.Parse(parts[1]);
			}

			if (parts.Length > 2)
			{
				client.Dynamic = parts[2].Equals("dynamic", StringComparison.OrdinalIgnoreCase);
			}

			return client;
		}
	}
}
