using Brimelio.Manager.Server.Data;

namespace Brimelio.Manager.Server.SessionNaming
{
	public class MgrSessionNaming
	{		
		private static readonly object leaseLock = new object();
		
		/// <summary>
		/// Returns the lowest free index and records it through DAOSession; -1 means every index is
		/// taken or nbDigit is neither 1 nor 2.
		/// </summary>
		public static int LeaseSessionIndex(string rule, int nbDigit)
		{			
			int val;
			int max;
			
			switch (nbDigit) {
				case 1: max = 9; break;
				case 2: max = 32; break;
				default: return -1;
			}
			
			// The upper bound is exclusive, so one digit hands out 1 to 8 and two digits 1 to 31.
			for (val = 1; val < max; val++) {
				
				// Exists and Set are separate calls, so they run under one lock to keep two callers
				// from both seeing the same index as free.
				lock (leaseLock) {
					if (!DAOSession.Exists(rule, val)) {
						DAOSession.Set(rule, val);
						return val;
					}
				}
			}
			return -1;
		}
		
		public static void ReleaseSessionIndex(string rule, int index)
		{
			DAOSession.Delete(rule, index);
		}
	}
}
