/*
 * Upgrades thin-client firmware by calling the upgrade CGI on the client's HTTP agent and reading
 * the log lines it streams back. Each line that matches rxUpgLogEntry carries a numeric code and a
 * message. Debug, info, warning, error and success codes lead to logging, operation status updates
 * through DAOThinClientOperation, an exception or completion. _DfwUpgradeAsync resolves the client
 * and builds the query. It waits in 30-second polls while the client reports work in progress, and
 * for two-stage upgrades it waits out the reboot and sends the request again. _AsyncCloudUpgrade
 * and _SetupInetAddrScript are single-pass variants against a given host.
 */
#define PROFILE

using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
	internal partial class ObderenAgentManager
	{
		/// <summary>
		/// Blocks on its tasks with .Result and GetAwaiter().GetResult() instead of awaiting. It
		/// returns true on a success report, or when the client says the upgrade is deferred. It
		/// returns false if the client is unregistered or offline, the lighttpd update fails, the
		/// user cancels, a wait gives up, or a reboot wait times out. Error reports and most
		/// exceptions are rethrown after the agent connection is dropped.
		/// </summary>
		static bool _DfwUpgradeAsync(int opId, string tcId, string host, string server, int port, string path, int timeout, bool doFactory = false, bool usePeer = false, bool canDefer = false, int acceptTimeout = 0, int idlePeriod = 0, bool onReboot = false, int maxDeferralTime = 0)
		{
			// A default token can never be cancelled, so Task.Delay(30000, token) below acts as a
			// plain 30-second delay.
			CancellationToken token = default(CancellationToken);

			bool success = false;
			string lastLog = string.Empty;
			List<string> warnings = new List<string>();
			// client is only used in log text and shows both addresses when they differ.
			string orig_host = host, client = string.Empty;

			// One pass sends one upgrade request. The loop repeats only when stage 1 of a
			// two-stage upgrade has rebooted the client, and each pass re-reads the client record
			// because its address can change across the reboot.
			while (true) {
				ThinClient thinClient = MgrThinClient.Instance.Get(tcId);
				if (thinClient == null) {
					ServerLog.LogWarning("({0}) Client may not be registered.", tcId);
					return false;
				}

				client = !thinClient.PrivateIP.IsEmpty() && !thinClient.LastIP.Equals(thinClient.PrivateIP) ? thinClient.LastIP + " [" + thinClient.PrivateIP + "]" : thinClient.LastIP;

				// ips obtained through heartbeat/discovery are more accurate, use those if they're available
				if (string.IsNullOrWhiteSpace(host = AgentConnections.GetIpString(thinClient.Id)))
					host = thinClient.LastIP;

				if (!thinClient.Alive) {
					ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", thinClient.Name, thinClient.Id, client);
					return false;
				}

				// The host used in the URL is whatever OndemandPort returns for "lhttp", so it
				// replaces the address chosen above.
				host = OndemandPort(thinClient, host, "lhttp");

				// Only 10.12 clients go through _UpdateLighttpd first, and a failure there ends
				// the operation as FAILED before any upgrade request is sent.
				if (thinClient.Version.IsMajor(10) && thinClient.Version.IsMinor(12) && !_UpdateLighttpd(host, opId)) {
					DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "Failed to update lighttpd.");
					return false;
				}

				StringBuilder url = new StringBuilder(string.Format(
			"http://{0}/cgi-bin/{1}?host={2}&port={3}&path={4}", host, MethodName.upgrade.Cgi(), server, port, path));

				if (doFactory) {
					url.Append("&dofactory=true");
				}

				if (usePeer) {
					url.Append("&usehost=true");
				}

				// Appended only when canDefer is true, so the parameter is absent rather than
				// false otherwise.
				if (canDefer) {
					url.Append("&candefer=" + canDefer.ToLowerString());
				}

				if (acceptTimeout > 0) {
					url.Append($"&autoaccept={acceptTimeout}");
				}

				// The value is multiplied by 60 before sending, so idlePeriod 5 is sent as
				// idle=300. maxDeferralTime below is scaled the same way.
				if (idlePeriod > 0) {
					url.Append($"&idle={idlePeriod * 60}");
				}

				if (onReboot) {
					url.Append("&onreboot=true");
				}

				if (maxDeferralTime > 0) {
					url.Append($"&maxdeferral={maxDeferralTime * 60}");
				}

				HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url.ToString());
				if (MgrSettings.Instance.BypassProxy)
					req.Proxy = null;
				bool restartUpgrade = false;
				try {
					// A timeout of zero or less falls back to FwUpdateTimeout. Both timeouts get
					// the same value, in milliseconds, and it also caps the polling loop below.
					req.Timeout = req.ReadWriteTimeout = timeout > 0 ? timeout : MgrSettings.Instance.FwUpdateTimeout;

					ServerLog.LogDebug($"URI: {req.RequestUri}, Timeout: {req.Timeout}, ReadWriteTimeout: {req.ReadWriteTimeout}");

					if (usePeer)
						DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS, $"Upgrading from peer ({server})...");
					else
						DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS, $"Upgrading from Manager repository ({path})...");

					bool upgradeInProgress = false;

					Task<WebResponse> tWeb = req.GetResponseAsync();
					int elapsedMs = 0;
					// elapsedMs advances by 30000 only when a poll expires while the client still
					// reports an upgrade in progress. With a timeout of 600000, that allows 20
					// such polls. If the cap is reached, GetResult below blocks until the request
					// task finishes.
					while (elapsedMs < req.Timeout) {
						if (Task.WhenAny(tWeb, Task.Delay(30000)).Result != tWeb) {
							// Either the return value or the out flag being true counts as still
							// working.
							if (_UpgradeInProgress(tcId, out upgradeInProgress) || upgradeInProgress) {
								elapsedMs += 30000;
								ServerLog.LogDebug(Level.Custom, "({0}, {1}) Waiting for client response ({2:mm\\:ss} elapsed)...", tcId, client, TimeSpan.FromMilliseconds(elapsedMs));
								continue;
							} else if (tWeb.IsCanceled) {
								ServerLog.LogDebug(Level.Custom, "GetResponseAsync() cancelled.");
								return success;
							} else if (!AgentConnections.IsAlive(tcId)) {
								ServerLog.LogDebug(Level.Custom, $"AgentConnections.IsAlive(\"{tcId}\") returned false.");
								return success;
							} else {
								ServerLog.LogError("Wait for GetResponseAsync() timed out.");
								DAOThinClientOperation.AppendMessage(opId, "Awaiting response timed out.");
								return success;
							}
						}
						break;
					}
					using (var response = (HttpWebResponse)tWeb.GetAwaiter().GetResult()) {
						if (response != null) {
							using (var sr = new StreamReader(response.GetResponseStream())) {
								Task<string> tReadLine = null;
								// A pending read is kept across iterations so that a line arriving
								// after a 30-second poll is not requested twice. The condition
								// keeps the loop running while that read is outstanding.
								while (tReadLine != null || !sr.EndOfStream) {
									if (tReadLine == null)
										tReadLine = sr.ReadLineAsync();
									// Unlike the response wait, this wait has no elapsed cap. It
									// keeps polling as long as the client reports an upgrade in
									// progress.
									if (Task.WhenAny(tReadLine, Task.Delay(30000, token)).Result != tReadLine) {
										if (_UpgradeInProgress(tcId, out upgradeInProgress) || upgradeInProgress) {
											ServerLog.LogDebug(Level.Custom, "({0}, {1}) Waiting for client response read...", tcId, client);
											continue;
										} else if (tWeb.IsCanceled) {
											ServerLog.LogDebug(Level.Custom, "ReadLineAsync() cancelled.");
											return success;
										} else if (!AgentConnections.IsAlive(tcId)) {
											ServerLog.LogDebug(Level.Custom, $"AgentConnections.IsAlive(\"{tcId}\")  returned false.");
											return success;
										} else {
											ServerLog.LogError("Wait for ReadLineAsync() timed out.");
											DAOThinClientOperation.AppendMessage(opId, "Reading response timed out.");
											return success;
										}
									} else {
										string line = tReadLine.GetAwaiter().GetResult();
										// Clearing the task makes the next iteration start a fresh
										// ReadLineAsync.
										tReadLine = null;
										Match m = rxUpgLogEntry.Match(line);
										if (m.Success) {
											// If the code group is not an integer, int.Parse
											// throws and the generic catch logs the error, drops
											// the connection and rethrows.
											int code = int.Parse(m.Groups["code"].Value.Trim());
											// Shell redirection text "2>&1" is removed from the
											// message before it is logged or stored.
											lastLog = m.Groups["msg"].Value.Replace("2>&1", string.Empty).Trim();
											if (code == (int)UpgradeRptCode.Debug) {
												ServerLog.LogDebug(string.Format("({0}) [Host: {1}:{2}/{3}] {4}", new object[] { client, server, port, path, lastLog }));
												continue;
											} else if (code == (int)UpgradeRptCode.Info) {
												ServerLog.LogMessage($"({client}) {lastLog}");
												// These phrases mean the client has scheduled the
												// upgrade for later. The operation becomes PENDING
												// and true is returned from inside the try, so the
												// connection removal at the end of the method is
												// skipped.
												if (lastLog.Contains("execute on reboot", StringComparison.OrdinalIgnoreCase) ||
													lastLog.Contains("User has postponed", StringComparison.OrdinalIgnoreCase) ||
													lastLog.Contains("firmware update will run after user idle", StringComparison.OrdinalIgnoreCase) ||
													lastLog.Contains("in background", StringComparison.OrdinalIgnoreCase)
													) {
													ServerLog.LogMessage($"({client}) {lastLog}");
													DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.PENDING, lastLog.Replace("INFO: ", string.Empty));
													return true; // indicates schedule
												} else if (lastLog.Contains("pending:", StringComparison.OrdinalIgnoreCase)) {
													ServerLog.LogMessage($"({client}) {lastLog}");
													DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS, $"Stage 1 complete, wating for client reboot to proceed with stage 2...");
													MgrThinClient.Instance.SetLockTag(thinClient.Id, TWO_STAGE_LOCK_TAG);
													MgrDiscovery.WaitForClientOffline(tcId, MgrSettings.Instance.FwUpdateTimeout / 1000);

													if (MgrDiscovery.WaitForClientOnline(tcId, MgrSettings.Instance.FwUpdateTimeout / 1000)) {
														Thread.Sleep(2000);
														// The break leaves only the read loop. The using
														// blocks close the response, and the check after the
														// try sends the request again.
														restartUpgrade = true;
														break;
													} else {
														ServerLog.LogError($"({client}) Waiting for client reboot timed out.");
														DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, $"Stage 1 completed, but operation timed out waiting for client reboot.");
														return false;
													}
												} else if (lastLog.Contains("User has cancelled", StringComparison.OrdinalIgnoreCase)) {
													ServerLog.LogError($"({client}) {lastLog}");
													DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, lastLog.Replace("INFO: ", string.Empty));
													return false;
												} else if (lastLog.Contains("Checking for download") || lastLog.Contains("downloading") || lastLog.Contains("md5 check")) {
													continue;
												} else {
													DAOThinClientOperation.UpdateMessage(opId, lastLog.Replace("INFO: ", string.Empty));
													continue;
												}
											} else if (code == (int)UpgradeRptCode.Warning) {
												ServerLog.LogWarning(string.Format("({0}) [Host: {1}:{2}/{3}] {4}", new object[] { client, server, port, path, lastLog }));

												// Kept for the summary printed after the loop.
												warnings.Add(lastLog);

												DAOThinClientOperation.UpdateMessage(opId, $"[Host: {server}:{port}/{path}] {lastLog}");
												continue;
											} else if (code == (int)UpgradeRptCode.Error) {
												ServerLog.LogError(string.Format("({0}) [Host: {1}:{2}/{3}] {4}", new object[] { client, server, port, path, lastLog }));

												DAOThinClientOperation.UpdateMessage(opId, $"[Host: {server}:{port}/{path}] {lastLog}");
												// Caught by the FirmwareUpdateException handler
												// below, which drops the agent connection and
												// rethrows.
												throw new FirmwareUpdateException(code, lastLog);
											} else if (code == (int)UpgradeRptCode.Success) {
												// A success report that still contains "pending:" is
												// handled like the stage-1 info message above.
												if (lastLog.Contains("pending:", StringComparison.OrdinalIgnoreCase)) {
													ServerLog.LogMessage($"({client}) {lastLog}");
													DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS, $"Stage 1 complete, wating for client reboot to proceed with stage 2...");
													MgrThinClient.Instance.SetLockTag(thinClient.Id, TWO_STAGE_LOCK_TAG);
													MgrDiscovery.WaitForClientOffline(tcId, MgrSettings.Instance.FwUpdateTimeout / 1000);

													if (MgrDiscovery.WaitForClientOnline(tcId, MgrSettings.Instance.FwUpdateTimeout / 1000)) {
														Thread.Sleep(2000);
														restartUpgrade = true;
														break;
													} else {
														ServerLog.LogError($"({client}) Waiting for client reboot timed out.");
														DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, $"Stage 1 completed, but operation timed out waiting for client reboot.");
														return false;
													}
												} else {
													success = true;
													ServerLog.LogMessage($"({client}) {lastLog}");
													DAOThinClientOperation.UpdateMessage(opId, $"Firmware Upgrade ({path}) completed successfully.");

													// if this is a 2-stage upgrade, we won't reach here until after stage 2, which does 
													// not run on a shell, and will not get the succes msg anyway due to stage 1 exit
													MgrThinClient.Instance.SetLockTag(thinClient.Id, FW_UPGRADE_LOCK_TAG);

													// Without the websocket relay, the read loop ends at
													// once. With it, the code first waits up to
													// DiscoveryTimeout/1000 seconds for the client to
													// drop offline.
													if (!AgentConnections.IsUsingWsRelay(tcId))
														break;

													// socket/http tunneling through the websocket relay server will fail when the connection is closed, after
													// a reboot because of the fw upgrade, but AgentConnection.IsUsingWsRelay is currently only concerned with Standby Mode control
													MgrDiscovery.WaitForClientOffline(tcId, MgrSettings.Instance.DiscoveryTimeout / 1000);
													break;
												}
											} else {
												// Codes outside the known set are ignored.
												continue;
											}
										} else {
											// Lines that don't match the log format are only
											// written to the debug log.
											ServerLog.LogDebug(string.Format("({0}) {1}", new object[] { client, line }));
										}
									}
								}
							}
						}
					}
				} catch (FirmwareUpdateException fuEx) {
					fuEx.LogException(true, $"({tcId}, {client})");
					AgentConnections.Remove(tcId, true);
					throw fuEx;
				} catch (WebException wEx) {
					// The timeout is recognised by its message text. If the operation is already
					// marked TimedOut, true is returned; otherwise the result is true only when
					// the client is no longer alive. This path leaves the connection open.
					if (wEx.Message.Contains("The operation has timed out", StringComparison.OrdinalIgnoreCase)) {
						if (ThinClientOperationStatus.TimedOut == DAOThinClientOperation.GetStatus(opId))
							return true;
						else
							return !AgentConnections.IsAlive(tcId);
					}
					wEx.LogException(true, $"({tcId}, {client})");
					AgentConnections.Remove(tcId, true);
					throw wEx;
				} catch (OperationCanceledException ocEx) {
					ocEx.LogException(Level.Custom, true, $"({tcId}, {client})");
				} catch (Exception ex) {
					ex.LogException(true, $"({tcId}, {client})");
					AgentConnections.Remove(tcId, true);
					throw ex;
				}

				if (restartUpgrade)
					continue;
				break;
			}

			// Warnings are printed together once the upgrade loop has finished.
			if (warnings.Count > 0) {
				ServerLog.LogWarning($"({tcId}, {client}) " + "Upgrade finished with {0} warnings.", warnings.Count);
				foreach (var w in warnings) {
					ServerLog.LogWarning($"({tcId}, {client}) {w}");
				}
			}

			AgentConnections.Remove(tcId, true); // close connection held open by reboot in progress, or any other post-upgrade shenanigans, shell or not
			return success;
		}

		/// <summary>
		/// Always adds usehost=true. It gets the response synchronously and reads lines
		/// asynchronously, returns true only on a success code, and rethrows error reports. Info
		/// lines are only logged here and do not update the operation.
		/// </summary>
		private static async Task<bool> _AsyncCloudUpgrade(
					int opId, string host, string server, int port, string path, int timeout, bool doFactory = false
					)
		{

			bool success = false;
			string lastLog = string.Empty;

			// The format arguments are out of order on purpose: {1} is the host and {0} the CGI
			// name. doFactory adds its flag just before usehost=true.
			HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(string.Format(
		"http://{1}/cgi-bin/{0}?host={2}&port={3}&path={4}{5}&usehost=true", MethodName.upgrade.Cgi(), host, server, port, path, doFactory ? "&dofactory=true" : string.Empty));

			if (MgrSettings.Instance.BypassProxy)
				req.Proxy = null;

			List<string> warnings = new List<string>();
			try {
				req.Timeout = req.ReadWriteTimeout = timeout > 0 ? timeout : MgrSettings.Instance.FwUpdateTimeout;

				ServerLog.LogDebug("URI: {0}, Timeout: {1}, ReadWriteTimeout: {2}", req.RequestUri, req.Timeout, req.ReadWriteTimeout);

				using (var response = (HttpWebResponse)req.GetResponse()) {
					if (response != null) {
						using (var sr = new StreamReader(response.GetResponseStream())) {
							while (!sr.EndOfStream) {
								string strLine = await sr.ReadLineAsync();
								Match m = rxUpgLogEntry.Match(strLine);
								if (m.Success) {
									int code = int.Parse(m.Groups["code"].Value.Trim());
									// The message is used as is here; it is not trimmed or cleaned
									// of "2>&1".
									lastLog = m.Groups["msg"].Value;
									if (code == (int)UpgradeRptCode.Debug) {
										ServerLog.LogDebug("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, lastLog);
									} else if (code == (int)UpgradeRptCode.Info) {
										ServerLog.LogMessage("({0}) {1}", host, lastLog);
									} else if (code == (int)UpgradeRptCode.Warning) {
										ServerLog.LogWarning("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, lastLog);

										warnings.Add(lastLog);

										// The format string skips {0}, so host is passed but not
										// shown in the stored message.
										DAOThinClientOperation.UpdateMessage(opId, "[{1}:{2}/{3}] {4}", host, server, port, path, lastLog);
									} else if (code == (int)UpgradeRptCode.Error) {
										ServerLog.LogError("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, lastLog);

										DAOThinClientOperation.UpdateMessage(opId, "[{1}:{2}/{3}] {4}", host, server, port, path, lastLog);
										throw new FirmwareUpdateException(code, lastLog);
									} else if (code == (int)UpgradeRptCode.Success) {
										success = true;
										ServerLog.LogMessage("({0}) {1}", host, lastLog);
										DAOThinClientOperation.UpdateMessage(opId, lastLog);
										break;
									}
								} else {
									ServerLog.LogDebug("({0}) {1}", host, strLine);
								}

								// After each line except a success, the agent is looked up by
								// host. If it is gone, a SocketException is thrown, which the
								// generic catch logs and rethrows.
								if (!success && !AgentConnections.IsAlive(host)) {
									throw new System.Net.Sockets.SocketException(10064);
								}
							}
						}
					}

				}
			} catch (FirmwareUpdateException fuEx) {
				fuEx.LogException(true, $"({host})");
				throw fuEx;
			} catch (WebException wEx) {
				wEx.LogException(true, $"({host})");
				// A timeout counts as success only if the host has stopped responding, as a reboot
				// would. No connection is removed in this method.
				if (wEx.Message.Contains("The operation has timed out", StringComparison.OrdinalIgnoreCase)) {
					return !AgentConnections.IsAlive(host);
				}
				throw wEx;
			} catch (Exception ex) {
				ex.LogException(true, $"({host})");
				throw ex;
			}

			if (warnings.Count > 0) {
				ServerLog.LogWarning("({0}) " + "Upgrade finished with {1} warnings.", host, warnings.Count);
				foreach (var w in warnings) {
					ServerLog.LogWarning("({0}) {1}", host, w);
				}

			}

			return success;
		}

		/// <summary>
		/// Reuses the upgrade CGI with a fixed path against the given host. It returns true when
		/// the client reports that the temporary inet addr script is set up, or on a success code.
		/// Settings are reloaded first so that the server address and port are current.
		/// </summary>
		public static bool _SetupInetAddrScript(string host, int opId = 0)
		{
			bool success = false;
			string lastLog = string.Empty;
			List<string> warnings = new List<string>();

			MgrSettings settings = MgrSettings.Instance;
			settings.Load();
			string server = settings.IpAddress.ToString();
			int port = settings.NxcHTTPPort;
			string path = "NOS-Q_inj_10.12.15x";
			int timeout = settings.FwUpdateTimeout;

			HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(string.Format(
		"http://{0}/cgi-bin/{1}?host={2}&port={3}&path={4}", host, MethodName.upgrade.Cgi(), server, port, path));

			if (MgrSettings.Instance.BypassProxy)
				req.Proxy = null;

			try {
				// Uses FwUpdateTimeout directly; there is no per-call override here.
				req.Timeout = req.ReadWriteTimeout = timeout;

				ServerLog.LogDebug("URI: {0}, Timeout: {1}, ReadWriteTimeout: {2}", req.RequestUri, req.Timeout, req.ReadWriteTimeout);

				using (var response = (HttpWebResponse)req.GetResponse()) {
					if (response != null) {
						using (var sr = new StreamReader(response.GetResponseStream())) {
							while (!sr.EndOfStream) {
								// A synchronous read with no polling, so a silent client blocks
								// until ReadWriteTimeout.
								string strLine = sr.ReadLine();
								Match m = rxUpgLogEntry.Match(strLine);
								if (m.Success) {
									int code = int.Parse(m.Groups["code"].Value.Trim());
									lastLog = m.Groups["msg"].Value;
									if (code == (int)UpgradeRptCode.Debug) {
										ServerLog.LogDebug("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, lastLog);
										continue;
									} else if (code == (int)UpgradeRptCode.Info) {
										ServerLog.LogMessage("({0}) {1}", host, lastLog);
										// Each info message is stored without the "INFO: " prefix.
										// For the completion message, the unprefixed version is
										// immediately overwritten by the raw one.
										DAOThinClientOperation.UpdateMessage(opId, lastLog.Replace("INFO: ", string.Empty).Trim());
										if (lastLog.Contains("Temporary inet addr script file setup complete", StringComparison.OrdinalIgnoreCase)) {
											DAOThinClientOperation.UpdateMessage(opId, lastLog);
											return true;
										}
										continue;
									} else if (code == (int)UpgradeRptCode.Warning) {
										ServerLog.LogWarning("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, lastLog);

										warnings.Add(lastLog);

										DAOThinClientOperation.UpdateMessage(opId, "[{1}:{2}/{3}] {4}", host, server, port, path, lastLog);
										continue;
									} else if (code == (int)UpgradeRptCode.Error) {
										ServerLog.LogError("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, lastLog);

										DAOThinClientOperation.UpdateMessage(opId, "[{1}:{2}/{3}] {4}", host, server, port, path, lastLog);
										throw new FirmwareUpdateException(code, lastLog);
									} else if (code == (int)UpgradeRptCode.Success) {
										success = true;
										ServerLog.LogMessage("({0}) {1}", host, lastLog);
										DAOThinClientOperation.UpdateMessage(opId, lastLog);
										return true;
									} else {
										continue;
									}
								} else {
									ServerLog.LogDebug("({0}) {1}", host, strLine);
								}
							}
						}
					}
				}
			} catch (FirmwareUpdateException fuEx) {
				fuEx.LogException(true, $"({host})");
				AgentConnections.Remove(host, true);
				throw fuEx;
			} catch (WebException wEx) {
				wEx.LogException(true, $"({host})");
				// As in the other variants, a timeout counts as success when the host is no longer
				// alive, and the connection is left in place.
				if (wEx.Message.Contains("The operation has timed out", StringComparison.OrdinalIgnoreCase)) {
					return !AgentConnections.IsAlive(host);
				}
				AgentConnections.Remove(host, true);
				throw wEx;
			} catch (Exception ex) {
				ex.LogException(true, $"({host})");
				AgentConnections.Remove(host, true);
				throw ex;
			}

			// Reached only when the stream ends without a success or completion message, so the
			// method then returns false.
			if (warnings.Count > 0) {
				ServerLog.LogWarning("({0}) " + "Upgrade finished with {1} warnings.", host, warnings.Count);
				foreach (var w in warnings) {
					ServerLog.LogWarning("({0}) {1}", host, w);
				}
			}

			return success;
		}

		private static string GetImageStoreBaseUrl(bool usingWsRelay = true) => usingWsRelay ? $"http://{IPAddress.Loopback.ToString()}:{MgrSettings.Instance.NxcHTTPPort}/ImageStore/" : $"http://{MgrSettings.Instance.IpAddress.ToString()}:{MgrSettings.Instance.NxcHTTPPort}/ImageStore/";


		/// <summary>
		/// Returns false for any arguments without contacting the client.
		/// </summary>
		public static bool FlashBios(string tcId, string biosName) => false;
	}
}
