/*
 * Talks to a thin client's agent over HTTP CGI calls, reads the replies, and files the results in
 * the local repository folders and database records. Most calls follow the same steps. A request
 * is built from HttpAgent.BuildCgiUri, and the proxy is dropped when MgrSettings asks for it. The
 * shared _timeout is applied, the whole body is read and parsed, and any failure becomes null, -1,
 * false or an empty string instead of an exception. Several getters first call SupportsMethod,
 * which asks the client for its method list, so each of those calls costs two round trips. The
 * high-level actions also record progress in operation rows and the server log, and the download
 * helpers write configuration, manifest and GUI archives to disk.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.XmlConfig;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.Http;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
	internal partial class ObderenAgentManager
	{
		#region Private vars
		private const string CONFIG_MANIFEST = "config.manifest";
		/// <summary>
		/// File name given to the registry that _GetConfigFiles_v10 downloads into the
		/// configuration root.
		/// </summary>
		private const string REGISTRY_INI = "registry.ini";
		/// <summary>
		/// Local file names written into a configuration folder by _GetXmlConfigManifest and
		/// _GetXmlConfigFiles.
		/// </summary>
		private const string XMLCONFIG_MANIFEST = "xmlconfig.manifest";
		private const string XMLCONFIG_TAR = "xmlconfig.tar";
		private const string V9_HOSTNAME_KEY = @"sessions.conf\HKEY_LOCAL_MACHINE\Software\CompuMaster\Network";
		private const string V9_HOSTNAME_VALUE = "HOSTNAME";
		private const string V10_COMPNAME_KEY = @"registry.ini\system\tcname.cfg";
		/// <summary>
		/// Besides naming a value, this string is the regex group that GetSupportedMethods and
		/// SupportsMethod read from each rxMethodEntry match, so changing it changes how method
		/// lists are parsed.
		/// </summary>
		private const string V10_COMPNAME_VALUE = "name";
		private const string WALLPAPERS_REPOSITORY = "wallpapers";
		private const string WP_EXT = "*.jpg";
		private const string SCREENSAVERS_REPOSITORY = "screensavers";
		public const string FW_UPGRADE_LOCK_TAG = "FirmwareUpgrade";
		public const string TWO_STAGE_LOCK_TAG = "2StageFirmwareUpgrade";
		#endregion

		public static bool IsAlive(string host, int timeout)
		{
			return HttpAgent.IsAlive(host, timeout);
		}
		/// <summary>
		/// The discovery timeout is read from MgrSettings on every call, so a settings change
		/// applies to the next check.
		/// </summary>
		public static bool IsAlive(string host)
		{
			int timeout = MgrSettings.Instance.DiscoveryTimeout;

			return HttpAgent.IsAlive(host, timeout);
		}
		/// <summary>
		/// Returns the distinct method names the client lists, parsing the reply as plain text
		/// first and decoding it only when no line matched; null means the request threw, while an
		/// empty list means the body was empty or nothing matched in either form.
		/// </summary>
		public static List<string> GetSupportedMethods(string host)
		{
			HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(HttpAgent.BuildCgiUri(false, host, MethodName.methods.Cgi()));

			if (MgrSettings.Instance.BypassProxy)
			{
				// A null proxy sends the request straight to the client rather than through the
				// default system proxy.
				wr.Proxy = null;
			}

			// A set keeps a method listed more than once from appearing twice in the result.
			HashSet<string> methodNameSet = new HashSet<string>();

			try
			{
				wr.Timeout = _timeout;

				using (HttpWebResponse response = (HttpWebResponse)wr.GetResponse())
				{
					if (null != response)
					{
						using (StreamReader reader = new StreamReader(response.GetResponseStream()))
						{
							if (!reader.EndOfStream)
							{
								string reply = reader.ReadToEnd();

								foreach (string methodDef in reply.Split('\n'))
								{
									// TrimEnd strips the carriage return left by CRLF line
									// endings, plus trailing spaces, before the line is matched.
									Match match = rxMethodEntry.Match(methodDef.TrimEnd());

									if (match.Success)
									{
										methodNameSet.Add(match.Groups[V10_COMPNAME_VALUE].Value);
									}
								}

								// The reply goes through ObderenStringBlur.Decode only when no plain
								// line matched, so a reply that parses as plain text is never
								// decoded.
								if (0 == methodNameSet.Count)
								{
									string decodedReply = ObderenStringBlur.Decode(reply);

									foreach (string methodDef in decodedReply.Split('\n'))
									{
										Match match = rxMethodEntry.Match(methodDef.TrimEnd());

										if (match.Success)
										{
											methodNameSet.Add(match.Groups[V10_COMPNAME_VALUE].Value);
										}
									}
								}
							}
						}
					}
				}
			}
			catch
			{
				// Null rather than an empty list lets callers tell an unreachable host from one
				// that lists no methods.
				return null;
			}

			return methodNameSet.ToList();
		}

		/// <summary>
		/// Checks for one method case-insensitively against the enum name; unlike
		/// GetSupportedMethods, it also tries the decoded reply whenever the wanted name is missing
		/// from the plain lines, even if other plain lines matched.
		/// </summary>
		public static bool SupportsMethod(string host, MethodName method)
		{
			HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(HttpAgent.BuildCgiUri(false, host, MethodName.methods.Cgi()));

			if (MgrSettings.Instance.BypassProxy)
			{
				wr.Proxy = null;
			}

			string methodName = method.ToString();

			try
			{
				wr.Timeout = _timeout;

				using (HttpWebResponse response = (HttpWebResponse)wr.GetResponse())
				{
					if (null != response)
					{
						using (StreamReader reader = new StreamReader(response.GetResponseStream()))
						{
							if (!reader.EndOfStream)
							{
								string reply = reader.ReadToEnd();

								foreach (string methodDef in reply.Split('\n'))
								{
									Match match = rxMethodEntry.Match(methodDef.TrimEnd());

									if (match.Success && match.Groups[V10_COMPNAME_VALUE].Value.EqualsIgnoreCase(methodName))
									{
										return true;
									}
								}

								// Reached only when no plain line named the method, so a reply
								// that is already plain is decoded and scanned a second time.
								string decodedReply = ObderenStringBlur.Decode(reply);

								foreach (string methodDef in decodedReply.Split('\n'))
								{
									Match match = rxMethodEntry.Match(methodDef.TrimEnd());

									if (match.Success && match.Groups[V10_COMPNAME_VALUE].Value.EqualsIgnoreCase(methodName))
									{
										return true;
									}
								}

								return false;
							}
						}
					}
				}
			}
			catch { }

			// An unreachable host, an empty body and an unlisted method all give the same false.
			return false;
		}
		/// <summary>
		/// Returns the parsed product info, or null for an empty body or any failure; network
		/// errors are logged at Error level, while other exceptions go through the other
		/// LogException overload.
		/// </summary>
		public static TzProduct GetInfo(string host)
		{
			HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(HttpAgent.BuildCgiUri(false, host, MethodName.info.Cgi()));

			if (MgrSettings.Instance.BypassProxy)
			{
				wr.Proxy = null;
			}

			string result = string.Empty;

			try
			{
				wr.Timeout = _timeout;

				using (HttpWebResponse response = (HttpWebResponse)wr.GetResponse())
				{
					if (null != response)
					{
						using (StreamReader reader = new StreamReader(response.GetResponseStream()))
						{
							result = reader.ReadToEnd();
						}
					}
				}
			}
			catch (WebException e)
			{
				ServerLog.LogException(Level.Error, e, false, "({0})", host);
				return null;
			}
			catch (Exception e)
			{
				ServerLog.LogException(e, true, "({0})", host);
				return null;
			}

			if (result.IsEmpty())
			{
				return null;
			}

			return TzProduct.Parse(result);
		}
		/// <summary>
		/// Same request pattern as GetInfo, but failures are swallowed without logging and give
		/// null.
		/// </summary>
		public static TzMemInfo GetMemInfo(string host)
		{
			HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(HttpAgent.BuildCgiUri(false, host, MethodName.mem.Cgi()));

			if (MgrSettings.Instance.BypassProxy)
			{
				wr.Proxy = null;
			}

			string result = string.Empty;

			try
			{
				wr.Timeout = _timeout;

				using (HttpWebResponse response = (HttpWebResponse)wr.GetResponse())
				{
					if (null != response)
					{
						using (StreamReader reader = new StreamReader(response.GetResponseStream()))
						{
							result = reader.ReadToEnd();
						}
					}
				}
			}
			catch
			{
				return null;
			}

			if (result.IsEmpty())
			{
				return null;
			}

			return TzMemInfo.Parse(result);
		}
		/// <summary>
		/// Returns the idle time in seconds from the "value" group of TzProduct.rxIdleTime; every
		/// failure gives -1, including no match or a number too large for int.
		/// </summary>
		public static int GetIdleTime(string host)
		{
			HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(HttpAgent.BuildCgiUri(false, host, MethodName.get_idletime.Cgi()));

			if (MgrSettings.Instance.BypassProxy)
			{
				wr.Proxy = null;
			}

			try
			{
				wr.Timeout = _timeout;

				using (HttpWebResponse response = (HttpWebResponse)wr.GetResponse())
				{
					if (null != response)
					{
						using (StreamReader reader = new StreamReader(response.GetResponseStream()))
						{
							string result = reader.ReadToEnd();

							if (!result.IsEmpty())
							{
								Match match = TzProduct.rxIdleTime.Match(result);

								if (match.Success)
								{
									int timeInSeconds = -1;

									if (int.TryParse(match.Groups["value"].Value, out timeInSeconds))
									{
										return timeInSeconds;
									}
								}
							}
						}
					}
				}
			}
			catch { }

			return -1;
		}
		/// <summary>
		/// The list is filled only when the client advertises get_xproplist, so an unsupported
		/// method gives an empty list and only an exception gives null.
		/// </summary>
		public static List<XPropSignature> GetXpropList(string host)
		{
			HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(HttpAgent.BuildCgiUri(false, host, MethodName.get_xproplist.Cgi()));

			if (MgrSettings.Instance.BypassProxy)
			{
				wr.Proxy = null;
			}

			List<XPropSignature> sigList = new List<XPropSignature>();
			XPropSignature sig = null;

			try
			{
				if (SupportsMethod(host, MethodName.get_xproplist))
				{
					wr.Timeout = _timeout;

					using (HttpWebResponse response = (HttpWebResponse)wr.GetResponse())
					{
						if (null != response)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								while (!reader.EndOfStream)
								{
									// Each reply line becomes a signature, and only lines whose
									// signature reports IsValid are kept.
									if ((sig = new XPropSignature(reader.ReadLine())).IsValid)
									{
										sigList.Add(sig);
									}
								}
							}
						}
					}
				}
			}
			catch
			{
				return null;
			}

			return sigList;
		}
		/// <summary>
		/// Fetches one extended property by passing "xprop=" plus sig.Name in the query, and
		/// returns the raw body.
		/// </summary>
		public static string GetXprop(string host, XPropSignature sig)
		{
			HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(HttpAgent.BuildCgiUri(false, host, MethodName.get_xprop.Cgi(), "xprop=" + sig.Name));

			if (MgrSettings.Instance.BypassProxy)
			{
				wr.Proxy = null;
			}

			string result = string.Empty;

			try
			{
				if (SupportsMethod(host, MethodName.get_xprop))
				{
					wr.Timeout = _timeout;

					using (HttpWebResponse response = (HttpWebResponse)wr.GetResponse())
					{
						if (null != response)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								result = reader.ReadToEnd();
							}
						}
					}
				}
			}
			catch
			{
				// An unsupported method, an empty reply and a failure all come back as an empty
				// string.
				return string.Empty;
			}

			return result;
		}

		/// <summary>
		/// Builds "&lt;assembly folder&gt;\repository\&lt;id&gt;\" with a trailing backslash; for
		/// example, an assembly in C:\Mgr and id "abc" give C:\Mgr\repository\abc\.
		/// </summary>
		public static string GetConfigPath(string id, bool createIfNotExist = true)
		{
			string host = string.Format("{0}\\repository\\{1}\\",
				Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), id);

			if (!Directory.Exists(host) & createIfNotExist)
			{
				Directory.CreateDirectory(host);
			}

			return host;
		}

		/// <summary>
		/// Each call picks a new random folder name under the repository, so two calls never return
		/// the same path, and the folder is created only when asked.
		/// </summary>
		public static string GetTempConfigPath(bool createIfNotExist = true)
		{
			string host = string.Format("{0}\\repository\\{1}\\",
				Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Path.GetRandomFileName());

			if (createIfNotExist && !Directory.Exists(host))
			{
				Directory.CreateDirectory(host);
			}

			return host;
		}

		/// <summary>
		/// Returns the configuration group id for a known thin client, updating its existing row or
		/// inserting one under the organization root, and returns -1 when MgrThinClient has no such
		/// client.
		/// </summary>
		private static int InsertCfgEntry(string id, ClientPlatform platform)
		{
			int ccId = -1;
			ThinClient tc = null;

			if (null != (tc = MgrThinClient.Instance.Get(id)))
			{
				// A positive id from FindThinClient marks an existing row; zero or a negative
				// value leads to the insert branch.
				if (0 < (ccId = DAOConfigGroup.FindThinClient(id)))
				{
					DAOConfigGroup.UpdateInfo(ccId, ConfigGroupType.ThinClient, tc.Name, id, "Local Machine", "Thin client " + tc.Model, platform);
				}
				else
				{
					ccId = DAOConfigGroup.Insert(DAOConfigGroup.GetRootId(ConfigGroupType.Organization), ConfigGroupType.ThinClient, tc.Name, id, "Local Machine", "Thin client " + tc.Model, platform);
				}
			}

			return ccId;
		}
		/// <summary>
		/// Updates the existing XML config object and resets its created fields with nulls, or
		/// inserts a new one and treats a positive new id as success; a null client gives false.
		/// </summary>
		private static bool InsertXmlConfigEntry(ThinClient tc)
		{
			if (null != tc)
			{
				XmlConfigObject entry = new XmlConfigObject(tc);

				if (0 < (entry.Id = DAOXmlConfigObject.FindConfigObjectId(tc.Id)))
				{
					DAOXmlConfigObject.Update(entry);

					return DAOXmlConfigObject.SetCreated(entry.Id, null, null);
				}
				else
				{
					return DAOXmlConfigObject.Insert(entry) > 0;
				}
			}

			return false;
		}
		#region High level actions
		private static bool _Shutdown(string host, bool reboot)
		{
			try
			{
				// Waits 5000 ms, and the reboot flag is sent as a lowercase boolean string.
				return HttpAgent.ExecCgi(false, host, 5000, false, MethodName.shutdown.Cgi(),
					"reboot=" + ConfigBool.ToLowerString(reboot));
			}
			catch
			{
			}

			return false;
		}

		private static bool _GetLanBoot(string host)
		{
			try
			{
				string response = string.Empty;

				if (HttpAgent.GetCgiResponse(host, MethodName.get_lanboot.Cgi(), out response, false))
				{
					ServerLog.LogMessage("({0}) {1}", host, response);

					// Only this exact sentence, compared without regard to case, counts as
					// enabled; any other reply, including an error text, reads as disabled.
					return response.Equals("Onboard Lan Boot Rom Enable.", StringComparison.OrdinalIgnoreCase);
				}
			}
			catch
			{
			}

			return false;
		}
		private static bool _SetLanBoot(string host, bool enable)
		{
			string response = string.Empty;

			try
			{
				if (HttpAgent.GetCgiResponse(false, host, MethodName.set_lanboot.Cgi(), out response,
					"enable=" + ConfigBool.ToLowerString(enable)))
				{
					// Each direction checks for its own success phrase, so a reply for the
					// opposite action does not count as success.
					if (enable && response.Contains("Enable Lan Boot Success"))
					{
						return true;
					}
					else if (!enable && response.Contains("Disable Lan Boot Rom Success"))
					{
						return true;
					}
				}
			}
			catch
			{ }

			return false;
		}
		private static bool _Factory(string host, bool fullReset = false)
		{
			try
			{
				if (fullReset)
				{
					// Both variants wait 10000 ms and do not wait for a result; only the full
					// reset adds "full=true".
					return HttpAgent.FireAndForgetCgi(false, host, 10000, false, MethodName.factory.Cgi(), "full=true");
				}
				else
				{
					return HttpAgent.FireAndForgetCgi(false, host, 10000, false, MethodName.factory.Cgi());
				}
			}
			catch { }

			return false;
		}

		/// <summary>
		/// Runs a factory reset that keeps its state in an operation row. It reuses a queued or
		/// in-progress row when one exists, otherwise inserts one, then marks the row in progress
		/// before checking for firmware support.
		/// </summary>
		protected static bool _SoftFactory(ThinClient tc, string host)
		{
			// FirstOrDefault gives 0 when no matching operation exists, which the next check
			// treats as "insert a new row".
			int opId = DAOThinClientOperationBase.Find(tc.Id, ThinClientOperationType.RestoreFactory, ThinClientOperationStatus.IN_PROGRESS, ThinClientOperationStatus.QUEUED, ThinClientOperationStatus.QUEUED).FirstOrDefault();

			if (0 >= opId)
			{
				opId = DAOThinClientOperation.Insert(tc.Id, tc.Name, ThinClientOperationType.RestoreFactory);
			}

			DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS, "Resetting '{0}' to factory default ...", tc.Name);

			if (!SupportsMethod(host, MethodName.soft_factory))
			{
				ServerLog.LogWarning("({0}, {1}, {2}) Client firmware does not support factory reset during auto-configuration.", tc.Name, tc.Id, host);
				DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "'{0}' Client firmware does not support factory reset during auto-configuration.", tc.Name);

				return false;
			}

			ServerLog.LogMessage("({0}, {1}, {2}) Resetting client to factory default ...", tc.Name, tc.Id, host);

			string response;
			bool success = HttpAgent.GetCgiResponse(host, MethodName.soft_factory.Cgi(), out response, false);
			string message = null;

			try
			{
				// A reply that is not JSON or lacks Result.HasError or Result.Message throws here,
				// is logged, and counts as failure; message may then still be null in the failure
				// log.
				JObject jret = JObject.Parse(response);
				message = jret["Result"]["Message"].Value<string>();

				// Success needs all three: the HTTP call succeeded, HasError is false, and Message
				// is "OK" in any case.
				success = success && !jret["Result"]["HasError"].Value<bool>()
					&& message.Equals("OK", StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception e)
			{
				ServerLog.LogException(e, true, "({0})", host);
				success = false;
			}

			if (success)
			{
				ServerLog.LogMessage("({0}, {1}, {2}) Successfully reset client to factory default.", tc.Name, tc.Id, host);
				DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.SUCCEEDED, "Successfully reset '{0}' to factory default.", tc.Name);
			}
			else
			{
				ServerLog.LogMessage("({0}, {1}, {2}) Failed to reset client to factory default. ({3})", tc.Name, tc.Id, host, message);
				DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "Failed to reset '{0}' to factory default.", tc.Name);
			}

			return success;
		}
		private static bool _Freeze(string host)
		{
			try
			{
				string response = string.Empty;

				if (HttpAgent.GetCgiResponse(host, MethodName.freeze.Cgi(), out response, false))
				{
					// Any non-empty reply counts as a successful freeze.
					return !response.IsEmpty();
				}
			}
			catch { }

			return false;
		}

		private static bool _CleanXmlConfigConns(string host, params string[] pathes)
		{
			try
			{
				string response = string.Empty;

				// Always asks the client to remove all connections, and success means a non-empty
				// reply.
				if (HttpAgent.GetCgiResponse(false, host, MethodName.clean_xmlconn.Cgi(), out response, "removeall=true"))
				{
					return !response.IsEmpty();
				}
			}
			catch { }

			return false;
		}
		private static bool _CommitXmlConfig(string host, bool clearConns = false)
		{
			string response = string.Empty;

			try
			{
				// Keeping connections sends "keep=true"; clearing them sends the commit with no
				// parameter.
				if (!clearConns)
				{
					return HttpAgent.GetCgiResponse(false, host, MethodName.commit_xmlconfig.Cgi(), out response, "keep=true") && !response.IsEmpty();
				}
				else
				{
					return HttpAgent.GetCgiResponse(host, MethodName.commit_xmlconfig.Cgi(), out response, false) && !response.IsEmpty();
				}
			}
			catch { }

			return false;
		}
		#endregion
		#region HTTP protocol methods
		private static bool _Shadowing(string host, bool enable)
		{
			string response = string.Empty;

			// Uses a 10000 ms timeout and sends "start" or "stop"; unlike its neighbours,
			// exceptions from HttpAgent are not caught here.
			return HttpAgent.GetCgiResponse(false, host, 10000, true, MethodName.shadowing.Cgi(), out response, "option=" + (enable ? "start" : "stop")) && !response.IsEmpty();
		}
		private static bool _GetConfigFile(string host, string localpath, string filename, bool usingWsRelay = false)
		{
			string httpPath = "config/" + filename;

			// Downloads "config/<filename>" into localpath, and usingWsRelay inverts the flag
			// passed as the fourth argument.
			return HttpAgent.DownloadFile(host, httpPath, PathExtensions.AppendPath(localpath, filename), !usingWsRelay, true);
		}
		private static bool _GetTar(string host, string localpath, string filename, bool usingWsRelay = false)
		{
			// The name query goes through CleanUpSubPath, while the local file keeps the name as
			// given.
			string cgiFilename = MethodName.get_tar.Cgi() + "?name=" + PathExtensions.CleanUpSubPath(filename);

			return HttpAgent.CgiDownloadFile(host, cgiFilename, PathExtensions.AppendPath(localpath, filename), !usingWsRelay, true);
		}
		/// <summary>
		/// The result depends only on sessions.conf and every TAR_FILES entry; Citrix and optional
		/// files are fetched, but their results are ignored.
		/// </summary>
		private static bool _GetConfigFiles(string host, string cfgRoot, bool usingWsRelay = false)
		{
			bool success = _GetConfigFile(host, cfgRoot, "sessions.conf", usingWsRelay);

			foreach (string ext in TAR_FILES)
			{
				// With &= every archive is still attempted after one fails, and a single failure
				// makes the result false.
				success &= _GetTar(host, cfgRoot, ext, usingWsRelay);
			}

			foreach (string file in CITRIX_FILES)
			{
				_GetConfigFile(host, cfgRoot, file, usingWsRelay);
			}

			foreach (string file in OPTIONAL_FILES)
			{
				_GetConfigFile(host, cfgRoot, file, usingWsRelay);
			}

			return success;
		}

		private static bool _GetConfigFiles_v10(string host, string cfgRoot, bool usingWsRelay = false)
		{
			PathExtensions.CleanUpRootPath(cfgRoot);

			// The non-short-circuit & fetches files.tar.gz even if the registry download failed,
			// and both must succeed.
			return HttpAgent.CgiDownloadFile(host, MethodName.get_registry.Cgi(), PathExtensions.AppendPath(cfgRoot, REGISTRY_INI), !usingWsRelay, true) & _GetTar(host, cfgRoot, "files.tar.gz", usingWsRelay);
		}
		private static Dictionary<string, string> _GetXmlConfigManifest(string host, string cfgRoot, bool usingWsRelay = false)
		{
			try
			{
				string response = string.Empty;

				// Makes at most two attempts and sleeps five seconds after each miss, including
				// the last, so a dead client costs about ten seconds plus two request timeouts.
				for (int i = 0; 2 > i; i++)
				{
					if (HttpAgent.GetCgiResponse(host, MethodName.get_manifest.Cgi(), out response, false) && !response.IsEmpty())
					{
						// The raw manifest is saved as xmlconfig.manifest before parsing, so the
						// file exists even if ParseMap later fails.
						File.WriteAllText(Path.Combine(cfgRoot, XMLCONFIG_MANIFEST), response);

						return XmlConfigMd5.ParseMap(response);
					}
					else
					{
						System.Threading.Thread.Sleep(5 * 1000);
					}
				}

				if (response.IsEmpty())
				{
					return null;
				}
			}
			catch { }

			return null;
		}
		private static bool _GetXmlConfigFiles(string host, string cfgRoot, bool usingWsRelay = false)
		{
			string cfgRootPath = PathExtensions.CleanUpRootPath(cfgRoot);

			// The archive is saved as xmlconfig.tar under the cleaned root path.
			bool response = HttpAgent.CgiDownloadFile(host, MethodName.get_xmlconfigtar.Cgi(), PathExtensions.AppendPath(cfgRootPath, XMLCONFIG_TAR), false, true);
			
			return response;
		}
		private static bool _GetHtmlGuiTar(string host, string htmlGuiVersion, out string destPath, bool overwrite = false)
		{
			string tempPath = MgrSettings.Instance.HttpsRoot;

			if (!Directory.Exists(tempPath))
			{
				Directory.CreateDirectory(tempPath);
			}

			// The version's dots are removed for the file name; for example, version "1.2.3" gives
			// htmlgui_123.tar.gz under HttpsRoot.
			destPath = PathExtensions.AppendPath(tempPath, string.Format("htmlgui_{0}.tar.gz", htmlGuiVersion.Replace(".", string.Empty)));

			if (HttpAgent.CgiDownloadFile(host, MethodName.get_htmlguitar.Cgi(), destPath, false, overwrite)
				&& SevenZip.ExtractArchiveTo(destPath, tempPath, true, true))
			{
				// The first extraction leaves the inner .tar next to the archive; it is extracted
				// into the same folder and then deleted, while the .tar.gz itself is kept.
				SevenZip sz = new SevenZip(destPath.Replace(".gz", string.Empty));

				sz.Extract(tempPath);

				if (sz.File.Exists)
				{
					sz.File.Delete();
				}

				// A hash.md5 left among the extracted files is removed.
				FileInfo file = new FileInfo(Path.Combine(tempPath, "hash.md5"));

				if (file.Exists)
				{
					file.Delete();
				}
				
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the client's extended info as JSON, or null when the method is not listed, the
		/// call fails or the reply does not parse.
		/// </summary>
		private static JObject _GetExtendedInfo(string host)
		{
			JObject jret = null;

			if (ObderenAgentManager.SupportsMethod(host.ToString(), MethodName.extended_inf))
			{
				string response = string.Empty;

				if (HttpAgent.GetCgiResponse(host, "extended_inf.cgi", out response, false))
				{
					try
					{
						// Every character outside printable ASCII 0x20–0x7E is removed before
						// parsing, including tabs and line breaks.
						jret = JObject.Parse(Regex.Replace(response, @"[^\x20-\x7E]", string.Empty));
					}
					catch (Exception e)
					{
						ServerLog.LogException(e, true, "({0})", host);
					}
				}
				else
				{
					ServerLog.LogError("ExtendedInfo: http call failed");
				}
			}
			else
			{
				ServerLog.LogDebug("ExtendedInfo: method not supported");
			}

			return jret;
		}
		#endregion
	}
}
