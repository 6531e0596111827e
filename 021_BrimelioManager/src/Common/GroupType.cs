using System;
using Brimelio.Manager.Client;

namespace Brimelio.Manager.Common
{
	/// <summary>
	/// Group types.
	/// </summary>
	/// <remarks>
	/// Note: this enumerator must always be in sync with the sql data table of group types.
	/// </remarks>
	[Serializable]

	public enum GroupType
	{
		/// <summary>
		/// The numbers are the keys of the group-type table, so they must stay fixed; reordering or
		/// renumbering changes which rows the values point to.
		/// </summary>
		None = 0,
		ThinClientsRoot = 1,
		DomainRoot = 2,
		TemplateRoot = 3,
		ThinClientGroup = 4,
		DomainGroup = 5,
		ThinClient = 6,
		LocalUser = 7,
		DomainUser = 8,
		RoamingUser = 9,
		Template = 10,
		// The names the user-group code gives to the roots and groups above.
		GT_MACHINE = ThinClientsRoot,
		GT_SUBNET = ThinClientGroup,
		GT_USER = DomainRoot,
		TmpRoot = TemplateRoot,
		UG_USER_GROUP = DomainGroup
	}
}
