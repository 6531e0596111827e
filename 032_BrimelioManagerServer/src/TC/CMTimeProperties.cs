/*
 * Reads one user's time settings, covering NTP use, time server, refresh interval and time zone,
 * and renders them into a registry export block for the network key. Load checks every key in the
 * user's "properties" map named "time", so when there are several the last one in enumeration
 * order wins. GetRegExport copies the values stored under the given key and then, when a
 * configuration was found, upserts the time entries through SetSzValue.
 */
using System.Collections.Generic;
using System.Text;
using Brimelio.Manager.Common;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Server.DBRegistry;

namespace Brimelio.Manager.Server.TC
{
	public class CMTimeProperties
	{
		private bool _hasConfiguration, _enableNTP;
		private string _timeServer, _timeZone;
		private int _timeRefresh;

		public const string REG_KEY_NETWORK = @"HKEY_LOCAL_MACHINE\Software\CompuMaster\Network";

		/// <summary>
		/// These defaults survive only if no "time" key exists; a refresh of 1 is used in that
		/// case.
		/// </summary>
		public CMTimeProperties(int uid)
		{
			_hasConfiguration = false;
			_enableNTP = false;
			_timeServer = string.Empty;
			_timeRefresh = 1;
			_timeZone = string.Empty;

			Load(uid);
		}

		private void Load(int uid)
		{
			Dictionary<int, string> dKeys = MgrClientCfg.GetGroupRegMap(uid, "properties");
			foreach (KeyValuePair<int, string> kvp in dKeys) {
				if (kvp.Value.Equals("time")) {
					_enableNTP = MgrRegistry.GetValue(kvp.Key, "ntp").Boolean;
					_timeServer = MgrRegistry.GetValue(kvp.Key, "server").String;
					_timeRefresh = MgrRegistry.GetValue(kvp.Key, "refresh").DWord;
					_timeZone = MgrRegistry.GetValue(kvp.Key, "tz").String;

					_hasConfiguration = true;
				}
			}
		}

		/// <summary>
		/// Inserts or replaces an entry, prefixing the value with "1" in the same
		/// type-number-plus-value form used for copied entries.
		/// </summary>
		private void SetSzValue(Dictionary<string, string> map, string name, string value)
		{
			if (map.ContainsKey(name))
				map[name] = 1 + value;
			else
				map.Add(name, 1 + value);
		}

		public string GetRegExport(int keyid)
		{
			RegistryValue value = null;
			StringBuilder sb = new StringBuilder();
			Dictionary<string, string> values = new Dictionary<string, string>();

			foreach (string name in MgrRegistry.EnumerateValues(keyid)) {
				value = MgrRegistry.GetValue(keyid, name);
				values.Add(name, ((int)value.Type).ToString() + value.Value);
			}

			if (_hasConfiguration) {
				// With NTP off, the server and refresh entries become "1" followed by nothing, so
				// stored values are not exported.
				if (_enableNTP) {
					SetSzValue(values, "TIMESERVER", _timeServer);
					SetSzValue(values, "TIMEREFRESH", _timeRefresh.ToString());
				}
				else {
					SetSzValue(values, "TIMESERVER", string.Empty);
					SetSzValue(values, "TIMEREFRESH", string.Empty);
				}

				// The time zone is written whether or not NTP is enabled.
				SetSzValue(values, "TIMEZONE", _timeZone);
			}

			sb.Append("[HKEY_LOCAL_MACHINE\\Software\\CompuMaster\\Network]\r\n");
			foreach (KeyValuePair<string, string> kvp in values) {
				sb.AppendFormat("{0}={1}\r\n", kvp.Key, kvp.Value);
			}
			sb.Append("\r\n");

			return sb.ToString();
		}
	}
}
