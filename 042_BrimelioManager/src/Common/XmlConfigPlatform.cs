/*
 * Platform kinds, each with an EnumDisplay label. None is 0 and the default, and it is labelled
 * "Unknown".
 */
using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
	[Serializable]
	public enum XmlConfigPlatform
	{
		[EnumDisplay("Unknown")]
		None,
		[EnumDisplay("NOS-C")]
		NOS_C,
		[EnumDisplay("NOS-M")]
		NOS_M,
		[EnumDisplay("NOS-O")]
		NOS_V,
		[EnumDisplay("PKOS")]
		PKOS,
		[EnumDisplay("RPOS")]
		RPOS
	};
}
