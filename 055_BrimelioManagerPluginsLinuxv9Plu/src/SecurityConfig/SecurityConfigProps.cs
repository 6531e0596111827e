/*
 * Declares server and user-authentication kinds; UserAuthType sets None to -1, so Local holds 0,
 * the enum's default value.
 */
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.SecurityConfig
{
	public enum ConfigServerType
	{
		[EnumDisplay("LDAP")]
        LDAP,
		[EnumDisplay("Windows Domain")]
        Domain
	}

	public enum UserAuthType
	{
		None = -1,
		Local = 0,
		Remote
	}
}
