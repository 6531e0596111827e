using System.Collections.Generic;
using Mono.Options;

namespace Brimelio.Manager.Data.Backup
{
	internal static class OptionSetExtensions
	{
		/// <summary>
		/// Parse that reports a bad switch as false instead of throwing.
		/// </summary>
		public static bool TryParse(this OptionSet options, IEnumerable<string> args, out List<string> remaining)
		{
			try
			{
				remaining = options.Parse(args);
				return true;
			}
			catch (OptionException)
			{
				remaining = null;
				return false;
			}
		}
	}
}
