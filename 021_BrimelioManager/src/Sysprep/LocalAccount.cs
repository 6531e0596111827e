using System;
using System.ComponentModel;

namespace Brimelio.Manager.Sysprep
{
	/// <summary>
	/// A local account that Windows Setup creates, written under UserAccounts/LocalAccounts.
	/// </summary>
	[Serializable]
	public class LocalAccount : IEquatable<LocalAccount>
	{
		/// <summary>
		/// Built-in local groups offered for Group; index 2 ("Users") is the default user group.
		/// </summary>
		public static readonly string[] LOCAL_GROUPS = { "Administrators", "Power Users", "Users", "Guests" };

		public string Name { get; set; }
		public string DisplayName { get; set; }
		public string Description { get; set; }
		public string Group { get; set; }
		[PasswordPropertyText( true )]
		public string Password { get; set; }

		public LocalAccount()
		{ }

		public LocalAccount( string name, string displayName, string description, string group, string password )
		{
			Name = name;
			DisplayName = displayName;
			Description = description;
			Group = group;
			Password = password;
		}

		public override string ToString()
		{
			return Name ?? "";
		}

		public bool Equals( LocalAccount other )
		{
			return other != null && string.Equals( Name, other.Name ) && string.Equals( DisplayName, other.DisplayName ) &&
				string.Equals( Description, other.Description ) && string.Equals( Group, other.Group ) && string.Equals( Password, other.Password );
		}

		public override bool Equals( object obj )
		{
			return Equals( obj as LocalAccount );
		}

		public override int GetHashCode()
		{
			return Name != null ? Name.GetHashCode() : 0;
		}
	}
}
