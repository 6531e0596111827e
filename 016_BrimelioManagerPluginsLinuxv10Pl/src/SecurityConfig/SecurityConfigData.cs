using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.SecurityConfig
{
	public enum ConfigServerType
	{
		[EnumDisplay("LDAP")]
		LDAP = 0,
		/// <summary>
		/// Domain takes the implicit value 1.
		/// </summary>
		[EnumDisplay("Windows Domain")]
		Domain
	}

	/// <summary>
	/// None is -1, outside the 0-based range of the real sources.
	/// </summary>
	public enum UserAuthType
	{
		None = -1,
		Local = 0, // for username/password there is only Local and Remote
		Remote
	}
}
