/*
 * Lists four Serializable rotation values, each with a capitalised EnumDisplay label over a
 * lower-case member name.
 */
using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.DisplayConfig
{
	[Serializable]
	public enum RotationType
	{
		[EnumDisplay("Normal")] normal,
		[EnumDisplay("Right")] right,
		[EnumDisplay("Left")] left,
		[EnumDisplay("Inverted")] inverted
	}
}
