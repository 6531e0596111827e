/*
 * Drives the thin client list pane of a console snap-in control. The write-filter helpers ask the
 * user to confirm in dialogs before starting remote operations through rem, and they request a
 * list refresh afterwards. The list view setup formats status, IP and capacity columns. Before a
 * configuration is edited, any stored password is checked. The list's mouse, keyboard and
 * selection events feed the status label, the toolbar and the shared olvTcClicked field. Click
 * handlers fetch the clicked client again from the server before any menu action runs.
 */
using Microsoft.ManagementConsole;
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console.ClientConfiguration;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Properties;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

using VBIO = Microsoft.VisualBasic.FileIO;

namespace Brimelio.Manager.Console
{
	public partial class SnapinControl : UserControl, IFormViewControl
	{
		#region Private Members

		/// <summary>
		/// Null entries are dropped first. Exactly one remaining client goes through the
		/// single-client overload, and more than one shows one EWFDisableForm for the whole set.
		/// allowIgnore is passed through unchanged in both paths.
		/// </summary>
		private DialogResult CheckEWFState(IEnumerable<Common.ThinClient> clients, bool allowIgnore = false)
		{
			if (clients != null)
			{
				List<Common.ThinClient> tcWhere = clients.Where(tc => (tc != null))?.ToList() ?? Enumerable.Empty<Common.ThinClient>().ToList();
				if (tcWhere.Count == 1)
				{
					// Drop into the notification dialog if only one is selected from the group of clients specified
					return CheckEWFState(tcWhere.First(), allowIgnore);
				}
				else if (tcWhere.Count > 1)
				{
					return ShowDialog(new EWFDisableForm(tcWhere, allowIgnore));
				}
			}

			// Abort is returned both for a null collection and for one whose entries are all null,
			// so callers can treat it as nothing to act on.
			return DialogResult.Abort;
		}

		/// <summary>
		/// Only a client with EWF enabled on a Windows version before 10 triggers the prompt, and
		/// the user's OK/Cancel answer is returned. Any other client, including null, gets OK
		/// without a prompt.
		/// </summary>
		private DialogResult CheckEWFCommit(Common.ThinClient tc)
		{
			if (tc != null && tc.EWFState == Common.EWFState.Enabled && !tc.WindowsVersion.IsWin10OrLater)
			{
				return MmcMessageBox.Show("EWF Write Protection is currently enabled on the selected thin client.\r\n\r\n" +
				                      "The client will be rebooted once initially to flush any unwanted changes and again after the operation to commit the new changes.\r\n\r\n" +
				                      "Do you wish to continue?",
				                      "EWF Commit and Reboot Required",
				                      MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
			return DialogResult.OK;
		}

		private DialogResult CheckEWFCommit(IEnumerable<Common.ThinClient> clients)
		{
			if (clients != null)
			{
				// Null entries are skipped in the count. For example, five selected clients with
				// two enabled pre-Windows 10 ones give the message "on 2 of the selected thin
				// clients". A count of zero or a null collection returns OK.
				int tcWhere = clients.Count(tc => (tc != null && tc.EWFState == Common.EWFState.Enabled && !tc.WindowsVersion.IsWin10OrLater));
				if (tcWhere > 0)
				{
					return MmcMessageBox.Show(String.Format("EWF Write Protection is currently enabled on {0} of the selected thin clients.\r\n\r\n", tcWhere) +
					                      "The EWF enabled clients will be rebooted once initially to flush any unwanted changes and again after the operation to commit the new changes.\r\n\r\n" +
					                      "Do you wish to continue?",
					                      "EWF Commit and Reboot Required",
					                      MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				}
			}
			return DialogResult.OK;
		}

		private void SetEWFState(IEnumerable<Common.ThinClient> clients, bool bEnable)
		{
			// Selects live, authorized Windows clients whose EWFState, as an int, is 1 when
			// enabling and 0 when disabling. The lambda dereferences each entry, so clients must
			// be non-null and hold no nulls.
			var tcWhere = clients.Where(tc => (tc.Platform == ClientPlatform.Windows && tc.Authorized && tc.Alive && (int)(tc.EWFState) == (bEnable ? 1 : 0)));
			if (tcWhere != null && tcWhere.Any())
			{
				// The UWF dialog is used only when every matched client is WE8 or later. A single
				// older client sends the whole set through the EWF dialog.
				if (tcWhere.All(tc => tc.WindowsVersion.IsWE8OrLater))
				{
					UWFOpForm uwfop = new UWFOpForm(bEnable ? UWFOpForm.Mode.Enable : UWFOpForm.Mode.Disable);
					if (ShowDialog(uwfop) == DialogResult.OK)
					{
						// The argument array has four positions. The UWF path fills the second and
						// third with false, where the EWF path passes the flush-reboot flag and
						// bEnable.
						BeginRemoteOperation(tcWhere, Common.ThinClientOperationType.ThinClientWriteFilterPersistent, new[]{bEnable.ToString(), bool.FalseString, bool.FalseString, uwfop.Reboot.ToString()});
					}
				}
				else
				{
					EWFOpForm ewfop = new EWFOpForm(bEnable ? EWFOpForm.Mode.Enable : EWFOpForm.Mode.Disable);
					if (ShowDialog(ewfop) == DialogResult.OK)
					{
						BeginRemoteOperation(tcWhere, Common.ThinClientOperationType.ThinClientWriteFilterPersistent, new[]{bEnable.ToString(), ewfop.FlushReboot.ToString(), bEnable.ToString(), ewfop.Reboot.ToString()});
					}
				}
				// A refresh is requested whenever at least one client matched, even if the user
				// cancelled the dialog.
				RequestTcPopulate(false);
			}
		}

		private void CommitEWF(IEnumerable<Common.ThinClient> clients)
		{
			if (clients != null)
			{
				// Only live, authorized Windows clients with EWF enabled and a version before
				// Windows 10 are committed. The entries must be non-null because the filter
				// dereferences them.
				List<Common.ThinClient> tcWhere = clients.Where(tc => (tc.Platform == ClientPlatform.Windows && tc.Authorized && tc.Alive && tc.EWFState == Common.EWFState.Enabled && !tc.WindowsVersion.IsWin10OrLater))?.ToList() ?? Enumerable.Empty<Common.ThinClient>().ToList();
				if (tcWhere.Count > 0)
				{
					EWFOpForm opform = new EWFOpForm(EWFOpForm.Mode.Commit);
					// Cancelling the form returns before any remote operation starts and before
					// any refresh.
					if (ShowDialog(opform) != DialogResult.OK)
						return;
					BeginRemoteOperation(tcWhere, Common.ThinClientOperationType.COMMIT_EWF, new[]{opform.Reboot.ToString()});
					RequestTcPopulate(false);
				}
			}
		}

		/// <summary>
		/// The value is treated as kilobytes and divided by 1024 while the quotient stays at least
		/// 1, counting the steps. For example, 3145728 becomes 3072 and then 3, so degree is 2 and
		/// the result is "3.00 GB". Values below 1, such as zero, give an empty string. The value
		/// must be a boxed double, or the cast throws.
		/// </summary>
		private string CapacityToStringConverter(object value)
		{
			int degree = 0;
			double capacity = (Double)value, mag;

			if (capacity < 1.0)
				return String.Empty;

			while (1.0 <= (mag = capacity / 1024.0))
			{
				degree++;
				capacity = mag;
			}
			switch (degree)
			{
				case 0:
					// F00 rounds to a whole number, so 512.4 is shown as "512 KB".
					return String.Format("{0:F00} KB", capacity);
				case 1:
					return String.Format("{0:F00} MB", capacity);
				case 2:
					return String.Format("{0:F02} GB", capacity);
				case 3:
					return String.Format("{0:F02} TB", capacity);
			}
			return String.Format("{0:F00} KB", capacity);
		}

		/// <summary>
		/// Returns repSubfolder joined with the file name, relative to the share root, so the
		/// caller can store it. On the local host the file is written through the local share path,
		/// and otherwise through the UNC path. For example, "C:\img\a.bin" with "Images" returns
		/// "Images\a.bin".
		/// </summary>
		private string CopyFileToRep(string filepath, string repSubfolder)
		{
			bool bLocalHost = false;
			string uncFolder = String.Empty;
			string destFolder = String.Empty;
			FileInfo srcFi = null, dstFi = null;

			try
			{
				bLocalHost = ConsoleSettings.Instance.IsLocalHost;
				// The UNC folder is resolved even on the local host, because the check below
				// compares the source against it.
				uncFolder = Path.Combine(rem.Share_GetUncPath(), repSubfolder);
				destFolder = !bLocalHost ? uncFolder : Path.Combine(ShareSettings.Instance.SharePath, repSubfolder);

				// The check runs only after the share paths are resolved. An empty path throws
				// here, and the outer catch logs it and rethrows it.
				if (filepath.IsEmpty())
					throw new ArgumentException("The specified filepath is either null or empty.", "filepath");

				if (!Directory.Exists(destFolder))
					Directory.CreateDirectory(destFolder);

				// When the source already sits in the UNC folder, or on the local host in the
				// local share folder, nothing is copied.
				srcFi = new FileInfo(filepath);
				if (!srcFi.DirectoryName.EqualsIgnoreCase(uncFolder))
				{
					// This reduces to: remote, or local with the source outside the local share
					// folder.
					if (!bLocalHost || (bLocalHost && !srcFi.DirectoryName.EqualsIgnoreCase(destFolder)))
					{
						// UIOption.AllDialogs shows the shell's progress and overwrite dialogs.
						// UICancelOption.ThrowException turns a user cancel into an
						// OperationCanceledException, which the first catch handles.
						dstFi = new FileInfo(Path.Combine(destFolder, srcFi.Name));
						try
						{
							// An existing destination is overwritten when either the creation
							// time or the length differs.
							if (!dstFi.Exists || (dstFi.Exists && (srcFi.CreationTime != dstFi.CreationTime || srcFi.Length != dstFi.Length)))
								VBIO.FileSystem.CopyFile(srcFi.FullName, dstFi.FullName, VBIO.UIOption.AllDialogs, VBIO.UICancelOption.ThrowException);
						}
						catch (OperationCanceledException ex)
						{
							// Each inner failure shows a message box first and then rethrows. The
							// outer catch then logs the error as well, so the caller still
							// receives the exception.
							MessageBox.Show("Copy " + filepath + " to " + destFolder + " canceled.", "Copy File Canceled", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							throw ex;
						}
						catch (Exception ex)
						{
							MessageBox.Show("Error occurred while copying file to server repository. (" + ex.Message + ")", "File Copy Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
							throw ex;
						}
					}
				}
				// The relative path is returned whether or not a copy took place.
				return Path.Combine(repSubfolder, srcFi.Name);
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex, true, "Failed to copy file to server repository.");
				throw ex;
			}
		}

		/// <summary>
		/// InfoString is read as lines of key=value. Each line is split at the first '=', so values
		/// may themselves contain '='. Keys are trimmed and compared case-sensitively, and the last
		/// matching line wins. A missing key gives an empty string. For example, "Model = X=1" with
		/// key "Model" gives "X=1". A null InfoString makes the StringReader constructor throw.
		/// </summary>
		private string ParseInfoStringValue(Common.ThinClient tc, string key)
		{
			string line = null;
			string val = String.Empty;
			StringReader sr = new StringReader(tc.InfoString);

			while ((line = sr.ReadLine()) != null)
			{
				string[] arrLine = line.Split(new char[] { '=' }, 2);
				if (2 == arrLine.Length)
				{
					if (arrLine[0].Trim() == key)
					{
						val = arrLine[1].Trim();
					}
				}
			}
			return val;
		}

		/// <summary>
		/// Returns true once the list view is configured. If any step throws, it logs the exception
		/// and returns false.
		/// </summary>
		private bool InitTcObjectListView()
		{
			try
			{
				tcObjectListView.UnfocusedSelectedBackColor = Color.SlateGray;
				tcObjectListView.UnfocusedSelectedForeColor = Color.WhiteSmoke;
				ObjectListView.EditorRegistry.Register(typeof(string), typeof(TextBox)); // little weird but it allows the info tip editor to allow newlines for multi-line editing

				if (null != Properties.Settings.Default.TcOlvState)
				{
					// The saved setting is converted to a byte array for RestoreState. The
					// grouping rules below are applied on top of the restored state.
					byte[] olvState = (byte[])Properties.Settings.Default.TcOlvState.ToArray(typeof(byte));
					tcObjectListView.RestoreState(olvState);

					if (!Properties.Settings.Default.TcOlvAlwaysGroupByColumn.IsEmpty())
					{
						// A saved column name that matches no column leaves the grouping exactly
						// as the restored state set it.
						OLVColumn grpByColumn = tcObjectListView.GetColumn(Properties.Settings.Default.TcOlvAlwaysGroupByColumn);
						if (null != grpByColumn)
						{
							tcObjectListView.AlwaysGroupByColumn = grpByColumn;
						}
					}
					else
					{
						// With saved state but no saved group-by name, the defaults are grouping
						// by the status icon column and sorting by name, as in the no-state
						// branch.
						tcObjectListView.AlwaysGroupByColumn = tcIconOlvColumn;
						tcObjectListView.AlwaysGroupBySortOrder = SortOrder.Ascending;
						tcObjectListView.ShowGroups = true;
						tcObjectListView.PrimarySortColumn = tcNameOlvColumn;
						tcObjectListView.PrimarySortOrder = SortOrder.Ascending;
					}
				}
				else
				{
					tcObjectListView.AlwaysGroupByColumn = tcIconOlvColumn;
					tcObjectListView.AlwaysGroupBySortOrder = SortOrder.Ascending;
					tcObjectListView.ShowGroups = true;
					tcObjectListView.PrimarySortColumn = tcNameOlvColumn;
					tcObjectListView.PrimarySortOrder = SortOrder.Ascending;
				}

				// The data source and the secondary sort are set after any restore, so they apply
				// regardless of saved settings. Rows that tie on the primary sort are ordered by
				// name.
				tcObjectListView.VirtualListDataSource = new CustomSortingDataSource(tcObjectListView);
				tcObjectListView.SecondarySortColumn = tcNameOlvColumn;
				tcObjectListView.SecondarySortOrder = SortOrder.Ascending;
				// A group header reads like "<title>   (12 devices)". A group counted as singular
				// shows only its title.
				tcObjectListView.GroupWithItemCountFormat = "{0}   ({1} devices)";
				tcObjectListView.GroupWithItemCountSingularFormat = "{0}";

				tcIconOlvColumn.AspectGetter = delegate (object data)
				{
					// Using the status as the aspect makes the groups keyed by status. The cast
					// throws if a row is not a ThinClient.
					return ((Common.ThinClient)data).Status; // Means all ThinClient objects are cast to the correct type (Very Important)
				};

				tcIconOlvColumn.AspectToStringConverter = delegate (object data)
				{
					// The column shows only the image, with no text.
					return String.Empty;
				};

				tcIconOlvColumn.ImageGetter = delegate (object data)
				{
					Common.ThinClientStatus status = ((Common.ThinClient)data).Status;
					// The status enum value is used directly as an index into tcImageList, so the
					// image order must follow the enum values.
					return tcImageList.Images[(int)status];
				};

				tcIconOlvColumn.GroupKeyToTitleConverter = delegate (object data)
				{
					// The group key here is the boxed status, which is converted to its display
					// name for the header.
					return ((Common.ThinClientStatus)data).GetDisplayName();
				};

				tcUserBusyOlvColumn.AspectGetter = delegate (object data)
				{
					Common.ThinClient tc = data as Common.ThinClient;
					return tc != null ? tc.IsUserBusy : false;
				};

				tcUserBusyOlvColumn.AspectToStringConverter = delegate (object data)
				{
					return String.Empty;
				};

				tcUserBusyOlvColumn.ImageGetter = delegate (object data)
				{
					// false maps to index 0 and true to index 1 in userImageList.
					int index = Convert.ToInt32(((Common.ThinClient)data).IsUserBusy);
					return userImageList.Images[index];
				};

				tcLastIpOlvColumn.AspectGetter = delegate (object data)
				{
					Common.ThinClient tc = data as Common.ThinClient;
					Version ver;
					if (Version.TryParse(tc.LastIP, out ver))
					{
						return ver;
					}
					return null;
				};

				tcPrivateIpOlvColumn.AspectGetter = delegate (object data)
				{
					Common.ThinClient tc = data as Common.ThinClient;
					Version ver;
					if (Version.TryParse(tc.PrivateIP, out ver))
					{
						return ver;
					}
					return null;
				};

				tcTemplateDateOlvColumn.AspectToStringConverter = delegate (object data)
				{
					DateTime? dt = data as DateTime?;
					// A null date shows as empty text rather than a default date.
					return dt == null ? String.Empty : dt.ToString();
				};

				tcHddCapOlvColumn.AspectToStringConverter = delegate (object data)
				{
					// All three capacity columns share this converter, so their values must be
					// boxed doubles in kilobytes.
					return CapacityToStringConverter(data);
				};

				tcHddFreeOlvColumn.AspectToStringConverter = delegate (object data)
				{
					return CapacityToStringConverter(data);
				};

				tcRamOlvColumn.AspectToStringConverter = delegate (object data)
				{
					return CapacityToStringConverter(data);
				};

				tcBiosVersionOlvColumn.AspectGetter = delegate (object data)
				{
					Common.ThinClient tc = data as Common.ThinClient;
					// A null BIOS version is normalized to an empty string.
					if (tc.BiosVersion.IsEmpty())
						return String.Empty;
					return tc.BiosVersion;
				};

				return true;
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex, true);
			}
			return false;
		}

		#endregion



		#region Interfaces...

		#region IFormViewControl Members...

		/// <summary>
		/// Checks for a Configuration Password stored in the Registry for the Thin Client
		/// </summary>
		public bool ConfigAuthenticate(Common.ThinClient tc, string title, string caption)
		{
			// Returns false for a null client, a client with no group id above zero, or a locked
			// client. Returns true when no password check applies. Otherwise it keeps prompting
			// until the entry is correct (true) or the dialog is closed another way (false).
			int hGroup = -1;
			int hRoot = -1;
			int hRegKey = -1;
			string passwd = string.Empty;
			ConfigGroup group = null;
			// The one dialog instance is reused for every retry.
			ConfigPasswordDlg dlg = new ConfigPasswordDlg(title, caption);

			// The group id is assigned inside the condition. Short-circuit evaluation skips the
			// lookup when tc is null.
			if (null == tc || (hGroup = rem.ConfigGroup_FindThinClientGroupId(tc.Id)) <= 0)
				return false;

			// Check that the config in question is not locked by another process
			if (tc.Locked)
			{
				MmcMessageBox.Show("The client configuration has been locked by another process and can not be edited at this time.", "Client configuration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			group = rem?.ConfigGroup_Get(hGroup);
			if (null != group && group.Type == ConfigGroupType.ImageTemp)
			{
				if (group.Platform == ClientPlatform.Linux)
				{
					// Check for and authenticate a WinLT configuration password
					if ((hRoot = rem.Reg_OpenRoot(hGroup)) > 0)
					{
						// For Linux groups, the sessions.conf key is tried only when the sec.cfg
						// key cannot be opened. If sec.cfg opens but is not protected or has a
						// blank password, no prompt appears and the method falls through to true.
						if ((hRegKey = rem.Reg_OpenKey(hRoot, @"registry.ini\system\sec.cfg")) > 0)
						{
							if (rem.Reg_GetValue(hRegKey, "protected").Boolean)
							{
								if (!String.IsNullOrWhiteSpace(passwd = rem.Reg_GetValue(hRegKey, "password").String))
								{
									do
									{
										// Ignore accepts without a password. OK compares the entry
										// with the decoded stored value. Any other result returns
										// false. A wrong password shows an error and prompts
										// again.
										DialogResult dr = dlg.ShowDialog(new Win32WindowWrapper());
										switch (dr)
										{
											case DialogResult.Ignore:
												return true;
											case DialogResult.OK:
												if (dlg.Password.Equals(ObderenCrypto.Decode("OBDEREN_CONFIG_KEY_PLACEHOLDER", passwd)))
												{
													return true;
												}
												MessageBox.Show("You have specified an invalid or incorrect password for this configuration.", "Invalid Password", MessageBoxButtons.OK, MessageBoxIcon.Error);
												break;
											default:
												return false;
										}
									} while (true);
								}
							}
						}
						else
						{
							// Check for and authenticate a TCOS configuration password
							if ((hRegKey = rem.Reg_OpenKey(hRoot, @"sessions.conf\HKEY_LOCAL_MACHINE\Software\CompuMaster\Term")) > 0)
							{
								// NeedAuthentication is compared case-insensitively with "Yes".
								// Any other value means no prompt.
								if ("Yes".Equals(rem.Reg_GetValue(hRegKey, "NeedAuthentication").String, StringComparison.OrdinalIgnoreCase))
								{
									if (!String.IsNullOrWhiteSpace(passwd = rem.Reg_GetValue(hRegKey, "Password").String))
									{
										do
										{
											DialogResult dr = dlg.ShowDialog(new Win32WindowWrapper());
											if (DialogResult.OK == dr)
											{
												// The stored value is passed as the second argument
												// to CryptPasswd and compared with the result. A
												// correct entry must therefore reproduce the stored
												// string exactly.
												if (CManager.CMCrypt.CryptPasswd(dlg.Password, passwd).Equals(passwd))
												{
													return true;
												}
												MessageBox.Show("You have specified an invalid or incorrect password for this configuration.", "Invalid Password", MessageBoxButtons.OK, MessageBoxIcon.Error);
											}
											else
											{
												return false;
											}
										} while (true);
									}
								}
							}
						}
					}
				}
				else if (group.Platform == ClientPlatform.WinCE)
				{
					// Check for and authenticate a WinLT configuration password
					if ((hRoot = rem.Reg_OpenRoot(hGroup)) > 0)
					{
						// For WinCE groups, the entered text is compared directly,
						// case-sensitively, with the stored SetupPassword.
						if ((hRegKey = rem.Reg_OpenKey(hRoot, @"registry.reg\HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\WBT")) > 0)
						{
							if (!String.IsNullOrWhiteSpace(passwd = rem.Reg_GetValue(hRegKey, "SetupPassword").String))
							{
								do
								{
									DialogResult dr = dlg.ShowDialog(new Win32WindowWrapper());
									if (DialogResult.OK == dr)
									{
										if (dlg.Password.Equals(passwd))
										{
											return true;
										}
										MessageBox.Show("You have specified an invalid or incorrect password for this configuration.", "Invalid Password", MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
									else
									{
										return false;
									}
								} while (true);
							}
						}
					}
				}
			}
			// Reached when no check applies: a null or non-ImageTemp group, another platform, keys
			// that cannot be opened, or no password set.
			return true;
		}

		/// <remarks>Must support being passed a null thinclient object</remarks>
		void EditThinClientConfig(Common.ThinClient tc)
		{
			if (tc != null)
			{
				// Check that the config in question is not locked by another process
				if (tc.Locked)
				{
					MmcMessageBox.Show("The client configuration has been locked by another process and can not be edited at this time.", "Client configuration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				Cursor = System.Windows.Forms.Cursors.WaitCursor;
				int groupId = rem.ConfigGroup_FindThinClientGroupId(tc.Id);
				// Clients with XML config open in the XML editor, without ConfigAuthenticate, when
				// their config object id is above zero. All others need a group id and must pass
				// the password check.
				if (tc.SupportsXmlConfig)
				{
					int cfgId = rem.XMLConfig_GetConfigObjectId(tc.Id);
					if (cfgId > 0)
					{
						this.EditXmlConfiguration(cfgId, groupId, false);
					}
				}
				else if (groupId > 0)
				{
					if (ConfigAuthenticate(tc, null, null))
					{
						this.EditConfiguration(groupId, false);
					}
				}
				else
				{
					// When there is no group, Windows clients get an ownership warning, and other
					// platforms are offered a configuration retrieval.
					if (tc.Platform == ClientPlatform.Windows)
					{
						MmcMessageBox.Show("You currently do not have ownership of this thin client and therefore cannot configure it.", "Client configuration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else
					{
						if (MmcMessageBox.Show("The configuration for this thin client does not exist.\r\n\r\nDo you wish to retrieve the configuration now?", "Client configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
						{
							// Passing null sender and args reuses the toolbar handler's retrieval
							// logic.
							this.tcRetrieveCfgToolStripButton_Click(null, null);
						}
					}
				}
				Cursor = Cursors.Default;
			}
		}

		#endregion

		#region ObjectListView (tcObjectListView) Control Event Handlers...

		private void tcObjectListView_AfterCreatingGroups(object sender, CreateGroupsEventArgs e)
		{
			// The group-by column's Name is stored in the settings object every time groups are
			// rebuilt.
			Properties.Settings.Default.TcGroupByColumn = ((ColumnHeader)e.Parameters.GroupByColumn).Name;
		}

		private void tcObjectListView_ItemsChanged(object sender, ItemsChangedEventArgs e)
		{
			// Reuses the selection handler so the status label and the toolbar also follow item
			// changes.
			tcObjectListView_SelectionChanged(null, null);
		}

		private void tcObjectListView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// The selected clients are copied into a new list. The drag data carries the list
			// view, the current group id and that list.
			List<Common.ThinClient> tcs = new List<Common.ThinClient>(tcObjectListView.SelectedObjects.ToArray<Common.ThinClient>());
			this.DoDragDrop(new TzDragData(tcObjectListView, currentGroupId, tcs), DragDropEffects.Move);
		}

		private void tcObjectListView_KeyDown(object sender, KeyEventArgs e)
		{
			// Alt+Enter opens the properties of the selection.
			if (e.Alt && e.KeyCode == Keys.Return)
			{
				this.tcPropertiesToolStripMenuItem_Click(null, null);
			}
		}

		private void tcObjectListView_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				// Shift+Delete, or Delete while the current group id is 0, deletes the clients.
				// Otherwise Delete only removes them from the current group.
				if (e.Modifiers.HasFlag(Keys.Shift) || currentGroupId == 0)
				{
					DeleteThinClients(tcObjectListView.SelectedObjects.Cast<Common.ThinClient>());
				}
				else
					RemoveTcFromGroup(tcObjectListView.SelectedObjects.Cast<Common.ThinClient>());
				return;
			}
			else if (e.KeyCode == Keys.F2)
			{
				this.tcRenameToolStripMenuItem_Click(null, null);
			}
			else if (e.KeyCode == Keys.V && e.Shift)
			{
				this.tcVNCToolStripMenuItem_Click(null, null);
			}
		}

		private void tcObjectListView_KeyPress(object sender, KeyPressEventArgs e)
		{
		}



		private void tcObjectListView_MouseClick(object sender, MouseEventArgs e)
		{
			// The row under the pointer is fetched again by Id from the server and stored in
			// olvTcClicked for the menu handlers. If the server returns null, the field is cleared
			// and no menu appears.
			olvTcClicked = tcObjectListView.OlvHitTest(e.X, e.Y).RowObject as Common.ThinClient;
			if (olvTcClicked != null)
			{
				if (null != (olvTcClicked = rem.ThinClient_Get(olvTcClicked.Id)))
				{
					if (e.Button == MouseButtons.Right)
					{
						tcContextMenuStrip.Show(tcObjectListView, e.Location);
					}
				}
			}
		}

		private void tcObjectListView_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// After the same refetch, a left double-click opens the configuration editor through
			// the menu handler.
			olvTcClicked = tcObjectListView.OlvHitTest(e.X, e.Y).RowObject as Common.ThinClient;
			if (olvTcClicked != null)
			{
				if (null != (olvTcClicked = rem.ThinClient_Get(olvTcClicked.Id)))
				{
					if (e.Button == MouseButtons.Left)
					{
						this.tcEditCfgToolStripMenuItem_Click(null, null);
					}
				}
			}
		}

		private void tcObjectListView_SelectionChanged(object sender, EventArgs e)
		{
			try
			{
				// Nothing is updated while the list is hidden. Any exception is logged rather than
				// raised to the event source.
				if (tcObjectListView.Visible)
				{
					// With nothing selected, the label shows the item count, or stays empty for an
					// empty list. With a non-null SelectedObject it shows that client's name.
					// Otherwise it shows how many clients are selected.
					if (tcObjectListView.SelectedObjects.Count == 0)
					{
						// When initially selecting treeview node, when there are more then 0 objects in the list, set default text
						if (tcObjectListView.Items.Count > 0)
							clientCountToolStripStatusLabel.Text = String.Format("{0} clients", tcObjectListView.Items.Count);
						else
							clientCountToolStripStatusLabel.Text = String.Empty;
					}
					else if (tcObjectListView.SelectedObject != null)
					{
						clientCountToolStripStatusLabel.Text = (tcObjectListView.SelectedObject as Common.ThinClient).Name;
					}
					else
					{
						clientCountToolStripStatusLabel.Text = String.Format("{0} clients selected", tcObjectListView.SelectedObjects.Count);
					}
					this.UpdateTcToolStrip();
				}
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex, true);
			}
		}

		#endregion


		#region Structure and Data Update Methods...

		/// <summary>
		/// Update the tree node of the specified group.
		/// </summary>
		TreeNode UpdateTcGroupNode(int grpid)
		{
			// Updates the node's Tag with the refreshed group and sets its text to "Name (count)".
			// Returns the node, or null when the node is missing or the refresh throws.
			Common.ThinClientGroup grp = null;

			try
			{
				TreeNode tn = tcTreeView.FindNode(grpid);
				if (null != tn)
				{
					// Id -1 re-runs the current search. An empty searchString leaves the node
					// unchanged, but the node is still returned.
					if (-1 == grpid) // pseudo search result group
					{
						if (!searchString.IsEmpty())
						{
							grp = rem.ThinClientGroup_GetWithClientListWhere(searchString);
						}
					}
					else
					{
						grp = rem.ThinClientGroup_GetWithClientList(grpid);
					}
					if (null != grp)
					{
						tn.Tag = grp;
						tn.Text = String.Format("{0} ({1})", grp.Name, grp.ClientCount);
					}
					return tn;
				}
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex, true);
			}
			return null;
		}

		#endregion

		#endregion
	}
}
