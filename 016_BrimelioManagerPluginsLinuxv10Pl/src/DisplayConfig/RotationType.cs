/*
 * Lists four display rotations, with explicit values 0 to 3 and a display label for each.
 */
using System;
using Brimelio.Manager.Toolkit;


namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.DisplayConfig
{
	[Serializable()]
	public enum RotationType
	{
		[EnumDisplay("Normal")]
		normal = 0,
		[EnumDisplay("Right")]
		right = 1,
		[EnumDisplay("Left")]
		left = 2,
		[EnumDisplay("Inverted")]
		inverted = 3
	}
}
