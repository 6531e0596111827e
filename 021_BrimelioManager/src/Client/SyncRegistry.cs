/*
 * Mirrors a registry tree between the local Windows registry and a remote store reached through
 * RemotingClient, one key level per recursive call. SyncFromDB copies remote values and subkeys
 * into local keys, while SyncToDB rebuilds the remote copy of a local key from its current
 * contents. Remote keys are addressed by integer ids, and a result of zero or less means the open
 * or create failed, so that whole branch is skipped.
 */
using System;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Microsoft.Win32;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Xml.XPath;
using Brimelio.Manager;

namespace Brimelio.Manager.Client
{
	public class SyncRegistry
	{
		//-------------------------------------------------------
		// SyncFromDB
		//-------------------------------------------------------
		public static void SyncFromDB(RemotingClient rem, RegistryKey key, int keyid, string subkey)
		{
			int sourceid = -1;
			// The id returned here becomes the parent id for the recursive calls below, so each
			// level is opened relative to the one above it.
			if (0 < (sourceid = rem.Reg_OpenKey(keyid, subkey, false)))
			{
				using (RegistryKey destKey = key.CreateSubKey(subkey))
				{
					foreach (string subvalue in rem.Reg_EnumerateValues(sourceid))
					{
						try
						{
							RegistryValue vl = rem.Reg_GetValue(sourceid, subvalue);
							// Only DWord, Binary and String kinds are written and any other kind
							// is skipped; a failure on one value is logged without stopping the
							// remaining values.
							if (vl.Type == RegistryValueKind.DWord)
								destKey.SetValue(subvalue, vl.DWord, RegistryValueKind.DWord);
							else if (vl.Type == RegistryValueKind.Binary)
								destKey.SetValue(subvalue, vl.Binary, RegistryValueKind.Binary);
							else if (vl.Type == RegistryValueKind.String)
								destKey.SetValue(subvalue, vl.String, RegistryValueKind.String);
						}
						catch (Exception ex)
						{
							Log.LogException(ex);
						}
					}
					foreach (string subsubkey in rem.Reg_EnumerateSubKeys(sourceid))
					{
						SyncFromDB(rem, destKey, sourceid, subsubkey);
					}
				}
			}
		}
		//-------------------------------------------------------
		// SyncToDB
		//-------------------------------------------------------
		public static void SyncToDB(RemotingClient rem, RegistryKey key, int keyid, string subkey)
		{
			// This first open only tests that the local subkey exists; the handle is disposed at
			// once and the key is reopened below after the remote side is prepared.
			using (RegistryKey localKey = key.OpenSubKey(subkey))
			{
				if (localKey == null)
					return;
			}
			int sourceid = -1;
			// An existing remote key is deleted before being created again below, so the rebuilt
			// key takes its contents from the local key.
			if (0 < (sourceid = rem.Reg_OpenKey(keyid, subkey, false)))
				rem.Reg_DeleteKey(sourceid);

			if (0 < (sourceid = rem.Reg_CreateKey(keyid, subkey)))
			{
				using (RegistryKey sourceKey = key.OpenSubKey(subkey))
				{
					foreach (string subvalue in sourceKey.GetValueNames())
					{
						RegistryValue vl = new RegistryValue();
						vl.Type = sourceKey.GetValueKind(subvalue);
						if (vl.Type == RegistryValueKind.DWord)
							vl.DWord = (int)sourceKey.GetValue(subvalue);
						else if (vl.Type == RegistryValueKind.String)
							vl.String = (string)sourceKey.GetValue(subvalue);
						else if (vl.Type == RegistryValueKind.Binary)
							vl.Binary = (byte[])sourceKey.GetValue(subvalue);

						rem.Reg_SetValue(sourceid, vl.Type, subvalue, vl.Value);
					}

					foreach (string subsubkey in sourceKey.GetSubKeyNames())
					{
						SyncToDB(rem, sourceKey, sourceid, subsubkey);
					}
				}
			}
		}
	}
}
