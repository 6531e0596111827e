using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;

namespace Brimelio.Manager.Sysprep
{
	#region Enums
	[Serializable]
	public enum ConfigPass
	{
		Generalize = 0,
		Specialize = 1,
		OobeSystem = 2
	}

	/// <summary>
	/// Starts at 1, so ImportantUpdates is 2 and Disabled is 3. The default value 0 names no
	/// member.
	/// </summary>
	[Serializable]
	public enum PcProtection
	{
		Recommended = 1, // Recommended security and quality updates
		ImportantUpdates, // Important updates only
		Disabled // Turn off Windows Update
	}
	#endregion
}
