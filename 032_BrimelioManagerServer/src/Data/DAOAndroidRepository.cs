/*
 * Init sets up nothing and returns true; its catch logs an exception and returns false.
 */
using System;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.Data
{
	public class DAOAndroidRepository
	{
		public static bool Init()
		{
			try
			{
				return true;
			}
			catch (Exception e)
			{
				ServerLog.LogException(e);
			}

			return false;
		}
	}
}
