/*
 * Stores a client's computer name as the string value "name" under a tcname.cfg key below the
 * system key, using RemotingClient registry calls. Every method gets a handle through OpenRegKey
 * and treats only a positive handle as success.
 */
using System;
using System.IO;
using Microsoft.Win32;

using Brimelio.Manager.Client;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.HostnameConfig
{
public static class ObderenHostnameSettings
{
	public const string NAME_VALUE_NAME = "name";

	public static readonly string REG_KEY = Path.Combine(Resources.SystemRegKey, "tcname.cfg");

	public static int OpenRegKey (int uid, bool create = false)
	{
		var ret = -1;
		var clnt = RemotingClient.Instance;

		// This returns -1 when the root cannot be opened; otherwise it passes on Reg_OpenKey's
		// result.
		if (0 < (ret = clnt.Reg_OpenRoot(uid, create)))		{
			return clnt.Reg_OpenKey(ret, REG_KEY, create);
		}

		return -1;
	}

	public static string Load (int uid)
	{
		var ret = -1;
		var clnt = RemotingClient.Instance;

		try
		{
			if (0 < (ret = OpenRegKey(uid, false)))
			{
				return clnt.Reg_GetValue(ret, NAME_VALUE_NAME).String;
			}
		}
		catch (Exception e)
		{
			ConsoleLog.LogException(e, true);
		}

		// A missing key or a failed read yields an empty string; a failed read is logged first.
		return "";
	}

	public static void Save (int uid, string hostname)
	{
		var ret = -1;
		var clnt = RemotingClient.Instance;

		if (0 < (ret = OpenRegKey(uid, true)))
		{
			clnt.Reg_SetValue(ret, RegistryValueKind.String, NAME_VALUE_NAME, hostname);
		}
	}

	public static void Delete (int uid)
	{
		var ret = -1;

		if (0 < (ret = OpenRegKey(uid, false)))
		{
			RemotingClient.Instance.Reg_DeleteKey(ret);
		}
	}

	public static void Copy (int srcid, int dstid)
	{
		var ret1 = -1;
		var ret2 = -1;

		if (0 < (ret1 = OpenRegKey(srcid)))
		{
			// The destination is deleted and recreated before the sub-keys are duplicated into it,
			// and only when the source key opens.
			Delete(dstid);
			if (0 < (ret2 = OpenRegKey(dstid, true)))
			{
				RemotingClient.Instance.Reg_DuplicateSubKeys(ret1, ret2, true);
			}
		}
	}
}
}
