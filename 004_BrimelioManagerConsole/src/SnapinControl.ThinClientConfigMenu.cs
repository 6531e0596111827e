/*
 * Context-menu handlers for the thin-client list in the management console. They open a process
 * window or the client's C$ share, edit or factory-reset a configuration, clone or template a
 * configuration, remove configuration overrides, and delete stored configurations. Most handlers
 * branch on the list selection. When tcObjectListView.SelectedObject is set they treat it as one
 * client; otherwise they filter SelectedObjects (usually to authorized, alive clients) and act on
 * them together. Modal dialogs collect the user's choices, which are then packed as strings in a
 * fixed order and queued through BeginRemoteOperation or sent straight to the rem service. Several
 * handlers act on olvTcClicked, the clicked row, rather than on the selection.
 */
using Microsoft.ManagementConsole;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.ClientConfiguration;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Remoting;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Console
{
    public partial class SnapinControl : UserControl, IFormViewControl
    {
        /// <summary>
        /// Opens a modeless process window for the clicked client, keyed by its Id. Nothing happens
        /// when no row was clicked, and an unauthorized client gets a warning instead.
        /// </summary>
        private void tcWinProcessesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (olvTcClicked != null)
            {
                if (!olvTcClicked.Authorized)
                {
                    MmcMessageBox.Show("You currently do not have ownership of this thin client.", "Explore Client System Drive", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                WinProcessesForm form = null;

                try
                {
                    // The wait cursor covers only form construction and display. The finally block
                    // restores it even when the form throws, and the exception is logged rather
                    // than rethrown.
                    this.Cursor = Cursors.WaitCursor;
                    form = new WinProcessesForm(olvTcClicked.Id);

                    this.ShowModeless(form);
                }
                catch (Exception ex)
                {
                    ConsoleLog.LogException(ex, true);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Maps the clicked client's C$ share and opens it in Explorer. The connection attempt runs
        /// inside a cancellable progress dialog, and a rejected login is retried with an
        /// interactive prompt. Clients with UsingWsRelay set are skipped with no message.
        /// </summary>
        private void tcWinSysDriveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string remoteWinSystemName = string.Empty;
            WNetConnection newConn = null;
            if (olvTcClicked != null && !olvTcClicked.UsingWsRelay)
            {
                if (!olvTcClicked.Authorized)
                {
                    MmcMessageBox.Show("You currently do not have ownership of this thin client.", "Explore Client System Drive", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                try
                {
                    try
                    {
                        // The lookup result is discarded; it only tests whether the name resolves.
                        // An unresolvable name raises SocketException, so the UNC path falls back
                        // to the last known IP, giving "\\<LastIP>\C$" instead of "\\<Name>\C$".
                        System.Net.Dns.GetHostEntry(olvTcClicked.Name);

                        remoteWinSystemName = "\\\\" + olvTcClicked.Name + "\\C$";
                    }
                    catch (System.Net.Sockets.SocketException)
                    {
                        remoteWinSystemName = "\\\\" + olvTcClicked.LastIP + "\\C$";
                    }

                    newConn = new WNetConnection(remoteWinSystemName, olvTcClicked.Name + "\\", string.Empty);
                    // AllowCancel with Abort lets the user stop a hanging connect attempt. The
                    // completion handler checks Cancelled first, so an aborted run does nothing
                    // further.
                    ProgressDialogBox conPrg = new ProgressDialogBox(null, "Connecting to system drive on '{0}'...", olvTcClicked.Name)
                    {
                        AllowCancel = true,
                        ActionOnCancel = ProgressDialogBox.CancelType.Abort
                    };

                    // Runs off the UI thread with newConn as its argument, the second argument of
                    // the ShowDialog call below. Its Result is the bool the completion handler
                    // casts, so it must stay a bool.
                    conPrg.DoWork += (workSender, workArgs) =>
                    {
                        try
                        {
                            workArgs.Result = ((WNetConnection)workArgs.Argument).ConnectInteractive();
                        }
                        catch (Exception wnEx)
                        {
                            workArgs.Result = false;
                            // Setting Result before rethrowing keeps it a bool. The rethrow lets
                            // the completion handler see the failure through doneArgs.Error.
                            throw wnEx;
                        }
                    };
                    // A failure from the work step is rethrown here so the Win32Exception catch
                    // can inspect its native code. Other exception types escape this handler and
                    // are not caught by it.
                    conPrg.RunWorkerCompleted += (doneSender, doneArgs) =>
                    {
                        try
                        {
                            if (!doneArgs.Cancelled)
                            {
                                if (doneArgs.Error != null)
                                    throw doneArgs.Error;

                                // Explorer opens only when ConnectInteractive returned true. A
                                // false result leaves the user with no message.
                                if ((bool)doneArgs.Result)
                                {
                                    System.Diagnostics.Process.Start("explorer", remoteWinSystemName);
                                }
                            }
                        }
                        catch (System.ComponentModel.Win32Exception doneWin32Ex)
                        {
                            // Only native codes 1326, 86 and 1396 trigger the retry. Any other
                            // code shows the error text immediately.
                            if (doneWin32Ex.NativeErrorCode == 1326 || doneWin32Ex.NativeErrorCode == 86 || doneWin32Ex.NativeErrorCode == 1396)
                            {
                                // Wrong username OR password, try again with an interactive prompt allowed
                                try
                                {
                                    // This retry passes the control as the owner and runs on the
                                    // UI thread, not in the progress dialog.
                                    if (newConn.ConnectInteractive(this))
                                    {
                                        System.Diagnostics.Process.Start("explorer", remoteWinSystemName);
                                    }
                                }
                                catch (System.ComponentModel.Win32Exception prevWin32Ex)
                                {
                                    // Native code 1223 from the retry is ignored silently. Every
                                    // other code is reported with the exception message.
                                    if (prevWin32Ex.NativeErrorCode != 1223)
                                    {
                                        MmcMessageBox.Show("Error connecting to system drive on '" + olvTcClicked.Name + "'. (" + prevWin32Ex.Message + ")", "Network Drive Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                    }
                                }
                            }
                            else
                            {
                                MmcMessageBox.Show("Error connecting to system drive on '" + olvTcClicked.Name + "'. (" + doneWin32Ex.Message + ")", "Network Drive Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                        }
                    };
                    // newConn is passed as the worker argument, which is how DoWork receives the
                    // connection.
                    _ = conPrg.ShowDialog(null, newConn);
                }
                catch (Exception tcEx)
                {
                    // Catches failures while building the path, connection or dialog before the
                    // worker starts.
                    MmcMessageBox.Show("Error connecting to system drive on '" + olvTcClicked.Name + "'. (" + tcEx.Message + ")", "Network Drive Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        private void tcEditCfgToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu item's Name is the key checked by IsAuthorizedControl, so renaming the item
            // changes which permission applies.
            if (IsAuthorizedControl(tcEditCfgToolStripMenuItem.Name) && olvTcClicked != null)
            {
                EditThinClientConfig(olvTcClicked);
            }
        }

        /// <summary>
        /// Queues FACTORY operations. A single selection sends its choices for that client; a
        /// multiple selection sends them for the authorized, alive clients only.
        /// </summary>
        private void tcFactoryCfgToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcObjectListView.SelectedObjects.Count > 0)
            {
                if (tcObjectListView.SelectedObject != null)
                {
                    ThinClient selectedTc = tcObjectListView.SelectedObject as ThinClient;

                    FactoryDefaultForm endForm = new FactoryDefaultForm(selectedTc.Name);

                    if (this.ShowDialog(endForm) == DialogResult.OK)
                    {
                        // For one client the FullReset flag is appended only when set. When it is
                        // clear the operation carries just the DeleteConfig flag, so it has one
                        // parameter instead of two.
                        if (endForm.FullReset)
                        {
                            _ = this.BeginRemoteOperation(selectedTc.Id, ThinClientOperationType.FACTORY, ConfigBool.ToLowerString(endForm.DeleteConfig), ConfigBool.ToLowerString(endForm.FullReset));
                        }
                        else
                        {
                            _ = this.BeginRemoteOperation(selectedTc.Id, ThinClientOperationType.FACTORY, ConfigBool.ToLowerString(endForm.DeleteConfig));
                        }
                    }
                }
                else
                {
                    // The count constructor serves the multi-select case. Both flags are always
                    // sent there, and clients that are unauthorized or offline are dropped from
                    // the query without notice.
                    FactoryDefaultForm endForm = new FactoryDefaultForm(tcObjectListView.SelectedObjects.Count);

                    if (this.ShowDialog(endForm) == DialogResult.OK)
                    {
                        IEnumerable<ThinClient> selectedTcs =
                        from tc in tcObjectListView.SelectedObjects.Cast<ThinClient>()
                        where tc.Authorized && tc.Alive
                        select tc;
                        this.BeginRemoteOperation(selectedTcs, ThinClientOperationType.FACTORY, ConfigBool.ToLowerString(endForm.DeleteConfig), ConfigBool.ToLowerString(endForm.FullReset));
                    }
                }
            }
        }

        /// <summary>
        /// Generates a temporary template from a chosen source client, then applies it to one
        /// selected client or clones it to several. The template is requested before the target
        /// dialogs, so cancelling a later dialog does not withdraw that generate operation.
        /// </summary>
        private void tcCloneCfgToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // ToFileTime gives a large tick count, so each click produces a name such as "tmpl_"
            // followed by that number. The generate and apply steps must share this exact string.
            string uniqueCfgName = "tmpl_" + DateTime.Now.ToFileTime().ToString();

            if (tcObjectListView.SelectedObjects.Count < 1)
            {
                return;
            }

            this.Cursor = Cursors.WaitCursor;

            // The wait cursor covers only the dialog's construction, which receives every selected
            // client as a source candidate.
            CloneSourceDlg cloneSource = new CloneSourceDlg(tcObjectListView.SelectedObjects.Cast<ThinClient>().ToList());

            this.Cursor = Cursors.Default;

            if (this.ShowDialog(cloneSource) != DialogResult.OK)
            {
                return;
            }

            int sourceCfgId;
            // The source needs a config group id above zero; otherwise the handler returns
            // silently before any operation is queued.
            if ((sourceCfgId = rem.ConfigGroup_FindThinClientGroupId(cloneSource.SourceId)) <= 0)
            {
                return;
            }

            ProgressDialogBox genProgDlg = ProgressDialogBox.Show("Generating configuration template...");

            // The parameters are the template name and two "False" strings (bool.ToString
            // capitalises them). The generate handler below sends "True" as its third value.
            int opId = this.BeginRemoteOperation(cloneSource.SourceId, ThinClientOperationType.GENERATE_CFG_TEMPLATE, uniqueCfgName, false.ToString(), false.ToString());
            ThinClientOperation optrc;
            if (opId > -1)
            {
                // Polls the operation state. QUEUED sleeps 250 ms before the next poll,
                // IN_PROGRESS ends the loop, and a null result or SUCCEEDED closes the progress
                // dialog, shows the failure message and returns. Other states poll again with no
                // delay. When opId is -1 no polling happens and the flow continues.
                do
                {
                    optrc = rem.RPC_GetOp(opId);

                    if (optrc is null || optrc.Status == ThinClientOperationStatus.SUCCEEDED)
                    {
                        genProgDlg?.Complete();

                        this.Cursor = Cursors.Default;

                        MmcMessageBox.Show("Failed to generate client configuration for cloning.", "Clone Client Configuration Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    else if (optrc.Status == ThinClientOperationStatus.QUEUED)
                    {
                        Thread.Sleep(250);
                    }
                } while (optrc.Status != ThinClientOperationStatus.IN_PROGRESS);
            }

            genProgDlg?.Complete();

            // SelectedObject being set means exactly one client is selected. That client gets
            // APPLY_CFG_TEMPLATE; several clients take the CLONE_CLIENT_CFG path below.
            if (tcObjectListView.SelectedObject != null)
            {
                ThinClient selectedTc = tcObjectListView.SelectedObject as ThinClient;

                CloneTargetDlg cloneTarget = new CloneTargetDlg();

                cloneTarget.CurrentHostname = selectedTc.Name;
                // Offline clients start with immediate push unchecked. _immediate below also
                // requires Alive, so an offline client is never pushed to immediately.
                cloneTarget.PushImmediately = selectedTc.Alive;

                if (this.ShowDialog(cloneTarget) == DialogResult.OK)
                {
                    Boolean _immediate = cloneTarget.PushImmediately && selectedTc.Alive;
                    // Order matters to the receiver: template name, immediate flag,
                    // change-hostname flag, new hostname. The four deferral values may follow.
                    List<string> cloneParms = new List<string>() { uniqueCfgName, _immediate.ToString(), cloneTarget.ChangeHostname.ToString(), cloneTarget.NewHostname };

                    if (_immediate)
                    {
                        // The deferral form appears only for clients that support deferral or run
                        // the Linux thin-client platform. Other clients are pushed with just the
                        // four base parameters.
                        if (selectedTc.SupportsDeferral || selectedTc.PlatformName.Equals(LinuxPlatform.ThinClient.ToString()))
                        {
                            DeferrableRebootOpForm _drebForm = new DeferrableRebootOpForm(true);

                            // Cancelling the form or leaving it invalid abandons the whole apply.
                            // No operation is queued.
                            if (this.ShowDialog(_drebForm) == DialogResult.OK && _drebForm.Valid)
                            {
                                cloneParms.Add(_drebForm.CanDefer.ToString());
                                cloneParms.Add(_drebForm.AcceptTimeout.ToString());
                                cloneParms.Add(_drebForm.IdlePeriod.ToString());
                                cloneParms.Add(_drebForm.MaxDeferralTime.ToString());
                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    _ = this.BeginRemoteOperation(selectedTc.Id, ThinClientOperationType.APPLY_CFG_TEMPLATE, cloneParms.ToArray());
                }
            }
            else
            {
                // Only authorized, alive clients are kept. If none remain, the handler returns
                // before showing the target dialog.
                IEnumerable<ThinClient> selectedTcs = null;

                if (tcObjectListView.SelectedObjects.Count > 0)
                {
                    selectedTcs =
                    from tc in tcObjectListView.SelectedObjects.Cast<ThinClient>()
                    where tc.Authorized && tc.Alive
                    select tc;
                }

                if (selectedTcs is null || !selectedTcs.Any())
                {
                    return;
                }

                CloneTargetDlg cloneTarget = new CloneTargetDlg() { MultipleTargets = true, PushImmediately = true };
                if (this.ShowDialog(cloneTarget) == DialogResult.OK)
                {
                    // The third value is the client ids joined with ';', so for ids A and B it is
                    // "A;B". The receiver finds its targets in this string.
                    List<string> opParm = new List<string>() { uniqueCfgName, cloneTarget.PushImmediately.ToString(), selectedTcs.Select(x => x.Id).StringJoin(";") };

                    if (cloneTarget.PushImmediately)
                    {
                        // The deferral values are appended only when every target supports
                        // deferral or is a Linux thin client. A single client without support
                        // leaves them off for all targets.
                        if (selectedTcs.All(tc => tc.SupportsDeferral || tc.PlatformName.Equals(LinuxPlatform.ThinClient.ToString())))
                        {
                            DeferrableRebootOpForm _drebForm = new DeferrableRebootOpForm(true);

                            if (this.ShowDialog(_drebForm) == DialogResult.OK && _drebForm.Valid)
                            {
                                opParm.Add(_drebForm.CanDefer.ToString());
                                opParm.Add(_drebForm.AcceptTimeout.ToString());
                                opParm.Add(_drebForm.IdlePeriod.ToString());
                                opParm.Add(_drebForm.MaxDeferralTime.ToString());
                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    this.BeginRemoteOperation(selectedTcs, ThinClientOperationType.CLONE_CLIENT_CFG, opParm.ToArray());
                }
            }
        }

        /// <summary>
        /// Asks for a template name and queues GENERATE_CFG_TEMPLATE for the clicked client. The
        /// client's configuration is refreshed first when the user agrees and the client is online.
        /// </summary>
        private void tcGenCfgTemplateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult retrConfigAR = DialogResult.None;

            if (olvTcClicked == null)
            {
                return;
            }

            // The stored-config id comes from the XML store or the group store depending on
            // SupportsXmlConfig. The handler refuses only when no config is stored and the client
            // is offline. An offline client with stored id 7 proceeds, as does an online client
            // with none.
            if ((! olvTcClicked.SupportsXmlConfig ? rem.ConfigGroup_FindThinClientGroupId(olvTcClicked.Id) : rem.XMLConfig_GetConfigObjectId(olvTcClicked.Id)) <= 0 && ! olvTcClicked.Alive)
            {
                MmcMessageBox.Show("A configuration template cannot be generated from this thin client because it is not online and a configuration\r\n\r\nhas not been retrieved yet.", "Cannnot Generate Template", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // The two branches differ only in the platform given to the dialog: the XML platform
            // derived from the model, or the client's Platform.
            if (olvTcClicked.SupportsXmlConfig)
            {
                using (CfgTemplateDlg cfgTemplate = new CfgTemplateDlg(ThinClient.GetXmlConfigPlatform(olvTcClicked.Model), CfgTemplateDlg.Mode.Generate))
                {
                    if (this.ShowDialog(cfgTemplate) == DialogResult.OK)
                    {
                        if (olvTcClicked.Alive)
                        {
                            // The retrieve prompt appears only for online clients. Otherwise
                            // retrConfigAR stays None and the second parameter becomes "False".
                            retrConfigAR = MmcMessageBox.Show("If any configuration changes have been made directly on the source device, its configuration should be retrieved now\r\nto ensure the server-stored configuration is in sync prior to template generation.\r\n\r\nDo you wish to retrieve the client's configuration now?\r\n\r\n(Choose \"Yes\" to retrieve the configuration before proceeding or \"No\" to use the current configuration on the server.)", "Retrieve Device Configuration?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        }

                        // Parameters are the template name, the retrieve flag and "True".
                        this.BeginRemoteOperation(olvTcClicked.Id, ThinClientOperationType.GENERATE_CFG_TEMPLATE, cfgTemplate.TemplateName, (retrConfigAR == DialogResult.Yes && olvTcClicked.Alive).ToString(), true.ToString());
                    }
                }
            }
            else
            {
                using (CfgTemplateDlg cfgTemplate = new CfgTemplateDlg(olvTcClicked.Platform, CfgTemplateDlg.Mode.Generate))
                {
                    if (this.ShowDialog(cfgTemplate) == DialogResult.OK)
                    {
                        if (olvTcClicked.Alive)
                        {
                            retrConfigAR = MmcMessageBox.Show("If any configuration changes have been made directly on the source device, its configuration should be retrieved now\r\nto ensure the server-stored configuration is in sync prior to template generation.\r\n\r\nDo you wish to retrieve the client's configuration now?\r\n\r\n(Choose \"Yes\" to retrieve the configuration before proceeding or \"No\" to use the current configuration on the server.)", "Retrieve Device Configuration?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        }

                        this.BeginRemoteOperation(olvTcClicked.Id, ThinClientOperationType.GENERATE_CFG_TEMPLATE, cfgTemplate.TemplateName, (retrConfigAR == DialogResult.Yes && olvTcClicked.Alive).ToString(), true.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Applies a saved template to the selection, for one client directly or for several in one
        /// clone operation. The template dialog is set up from olvTcClicked, not from the
        /// selection.
        /// </summary>
        private void tcApplyCfgTemplateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcObjectListView.SelectedObjects.Count < 1)
            {
                return;
            }

            CfgTemplateDlg cfgTemplate = null;

            if (olvTcClicked.SupportsXmlConfig)
            {
                cfgTemplate = new CfgTemplateDlg(ThinClient.GetXmlConfigPlatform(olvTcClicked.Model), CfgTemplateDlg.Mode.Apply);
            }
            else
            {
                cfgTemplate = new CfgTemplateDlg(olvTcClicked.Platform, CfgTemplateDlg.Mode.Apply);
            }

            // A cancelled template choice ends the handler before any target dialog.
            if (this.ShowDialog(cfgTemplate) != DialogResult.OK)
            {
                return;
            }

            if (tcObjectListView.SelectedObject != null)
            {
                ThinClient selectedTc = tcObjectListView.SelectedObject as ThinClient;

                CloneTargetDlg cloneTarget = new CloneTargetDlg();

                cloneTarget.CurrentHostname = selectedTc.Name;
                cloneTarget.PushImmediately = selectedTc.Alive;

                if (this.ShowDialog(cloneTarget) == DialogResult.OK)
                {
                    Boolean _immediate = cloneTarget.PushImmediately && selectedTc.Alive;
                    // For one client the template is named by TemplateRuid when the target
                    // supports XML config and the Ruid is not empty. Otherwise TemplateName is
                    // used.
                    List<string> cloneParms = new List<string>() { selectedTc.SupportsXmlConfig && !cfgTemplate.TemplateRuid.IsEmpty() ? cfgTemplate.TemplateRuid : cfgTemplate.TemplateName, _immediate.ToString(), cloneTarget.ChangeHostname.ToString(), cloneTarget.NewHostname };

                    // XML-config clients never get the deferral form here, even when pushed
                    // immediately.
                    if (_immediate && !selectedTc.SupportsXmlConfig)
                    {
                        if (selectedTc.SupportsDeferral || selectedTc.PlatformName.Equals(LinuxPlatform.ThinClient.ToString()))
                        {
                            DeferrableRebootOpForm _drebForm = new DeferrableRebootOpForm(true);

                            if (this.ShowDialog(_drebForm) == DialogResult.OK && _drebForm.Valid)
                            {
                                cloneParms.Add(_drebForm.CanDefer.ToString());
                                cloneParms.Add(_drebForm.AcceptTimeout.ToString());
                                cloneParms.Add(_drebForm.IdlePeriod.ToString());
                                cloneParms.Add(_drebForm.MaxDeferralTime.ToString());
                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    _ = this.BeginRemoteOperation(selectedTc.Id, ThinClientOperationType.APPLY_CFG_TEMPLATE, cloneParms.ToArray());
                }
            }
            else
            {
                IEnumerable<ThinClient> selectedTcs = null;

                if (tcObjectListView.SelectedObjects.Count > 0)
                {
                    selectedTcs =
                    from tc in tcObjectListView.SelectedObjects.Cast<ThinClient>()
                    where tc.Authorized && tc.Alive
                    select tc;
                }

                if (selectedTcs is null || !selectedTcs.Any())
                {
                    return;
                }

                CloneTargetDlg cloneTarget = new CloneTargetDlg() { MultipleTargets = true, PushImmediately = true };
                if (this.ShowDialog(cloneTarget) == DialogResult.OK)
                {
                    // For several targets, the identifier follows the dialog's platform:
                    // TemplateRuid when XmlConfigPlatform is not None, else TemplateName. The
                    // ';'-joined ids follow it.
                    List<string> opParm = new List<string>() { (cfgTemplate.XmlConfigPlatform != XmlConfigPlatform.None ? cfgTemplate.TemplateRuid : cfgTemplate.TemplateName), cloneTarget.PushImmediately.ToString(), selectedTcs.Select(x => x.Id).StringJoin(";") };

                    if (cloneTarget.PushImmediately)
                    {
                        // Deferral values are added only when all targets lack XML support and
                        // each supports deferral or is a Linux thin client.
                        if (selectedTcs.All(tc => !tc.SupportsXmlConfig && (tc.SupportsDeferral || tc.PlatformName.Equals(LinuxPlatform.ThinClient.ToString()))))
                        {
                            DeferrableRebootOpForm _drebForm = new DeferrableRebootOpForm(true);

                            if (this.ShowDialog(_drebForm) == DialogResult.OK && _drebForm.Valid)
                            {
                                opParm.Add(_drebForm.CanDefer.ToString());
                                opParm.Add(_drebForm.AcceptTimeout.ToString());
                                opParm.Add(_drebForm.IdlePeriod.ToString());
                                opParm.Add(_drebForm.MaxDeferralTime.ToString());
                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    // The target ids travel inside opParm, the third value, while the id argument
                    // is an empty string.
                    _ = this.BeginRemoteOperation(string.Empty, ThinClientOperationType.CLONE_CLIENT_CFG, opParm.ToArray());
                }
            }
        }

        /// <summary>
        /// Queues REMOVE_CLIENT_CFG_OVERRIDES per client. It applies only to XML-config clients.
        /// </summary>
        private void tcRemoveCfgOverridesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcObjectListView.SelectedObjects.Count < 1)
            {
                return;
            }

            // With one selection, the clicked client is used directly when it supports XML config.
            // A single non-XML client falls through to the filter below, which drops it, so
            // nothing is queued.
            if (tcObjectListView.SelectedObject != null && olvTcClicked.SupportsXmlConfig)
            {
                _ = this.BeginRemoteOperation(olvTcClicked.Id, ThinClientOperationType.REMOVE_CLIENT_CFG_OVERRIDES);
            }
            else
            {
                IEnumerable<ThinClient> selectedTcs = null;

                if (tcObjectListView.SelectedObjects.Count > 0)
                {
                    selectedTcs =
                    from tc in tcObjectListView.SelectedObjects.Cast<ThinClient>()
                    where tc.Authorized && tc.Alive && tc.SupportsXmlConfig
                    select tc;
                }

                // The query is lazy, so it is evaluated here, and each matching client gets its
                // own operation.
                foreach (ThinClient remTarget in selectedTcs)
                {
                    _ = this.BeginRemoteOperation(remTarget.Id, ThinClientOperationType.REMOVE_CLIENT_CFG_OVERRIDES);
                }
            }
        }

        /// <summary>
        /// Deletes the stored group and XML configurations, for one selected client or for several.
        /// Background refresh is stopped first.
        /// </summary>
        private void tcDeleteCfgToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcObjectListView.SelectedObject != null)
            {
                ThinClient tc = tcObjectListView.SelectedObject as ThinClient;

                if (MmcMessageBox.Show($"Are you sure you want to delete the stored configuration for '{tc.Name}'?", "Confirm Delete Configuration", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    int tcCfgId;
                    // Get the configuration ID of the thin client we're going to delete.
                    tcCfgId = rem.ConfigGroup_FindThinClientGroupId(tc.Id);
                    // Both stores are checked, because a client may have a group config, an XML
                    // config or both.
                    int tcXmlCfgId = rem.XMLConfig_GetConfigObjectId(tc.Id);

                    if (tcCfgId > 0 || tcXmlCfgId > 0) // It exists
                    {
                        // Refresh is cancelled before deleting so a refresh does not run while
                        // configs are removed.
                        if (this.IsRefreshTaskActive())
                        {
                            this.CancelRefreshTask();
                        }

                        if (this.IsManuallyRefreshing())
                        {
                            this.CancelManualRefresh();
                        }

                        // Show the temporary progress dialog to the user
                        ProgressDialogBox deletingProgressDlg = new ProgressDialogBox(null, "Deleting client configuration for '{0}'...", tc.Name);

                        // The worker captures tcCfgId, tcXmlCfgId and tc from the UI thread. The
                        // group delete takes the group id, but the XML delete takes the client id.
                        deletingProgressDlg.DoWork += (workSender, workArgs) =>
                        {
                            if (tcCfgId > 0)
                            {
                                rem.ConfigGroup_DeleteGroup(tcCfgId);
                                // The view is refreshed on the UI thread. It runs only when a
                                // group config was deleted.
                                this.Invoke(new MethodInvoker(this.UpdateCfgView));
                            }

                            if (tcXmlCfgId > 0)
                            {
                                rem.XMLConfig_DeleteConfig(tc.Id);
                            }
                        };

                        // Do the deletion
                        _ = deletingProgressDlg.ShowDialog(null, null);
                    }
                }
            }
            else if (tcObjectListView.SelectedObjects.Count > 1)
            {
                // Reached only when more than one client is selected and SelectedObject is null.
                // With nothing selected, neither branch runs.
                if (MmcMessageBox.Show(string.Format($"Are you sure you want to delete the stored configurations for these {tcObjectListView.SelectedObjects.Count} devices?"), "Confirm Delete Configurations", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    if (this.IsRefreshTaskActive())
                    {
                        this.CancelRefreshTask();
                    }

                    if (this.IsManuallyRefreshing())
                    {
                        this.CancelManualRefresh();
                    }

                    ProgressDialogBox progDialog = new ProgressDialogBox("Deleting thin client configurations...")
                    {
                        Value = 0,
                        Maximum = tcObjectListView.SelectedObjects.Count,
                        Step = 1
                    };

                    // The selection is copied to a list before the worker starts, because the
                    // worker must not read the list view.
                    List<ThinClient> selectedTcs = tcObjectListView.SelectedObjects.Cast<ThinClient>().ToList();

                    progDialog.DoWork += (workSender, workArgs) =>
                    {
                        // The loop reads a copy of the selection taken on the UI thread. The progress step
                        // runs once per device, with or without a config, so it reaches Maximum.
                        foreach (ThinClient tc in selectedTcs)
                        {
                            int tcCfgId = rem.ConfigGroup_FindThinClientGroupId(tc.Id);
                            int tcXmlCfgId = rem.XMLConfig_GetConfigObjectId(tc.Id);

                            if (tcCfgId > 0 || tcXmlCfgId > 0)
                            {
                                // The step carries the client name only when something is deleted.
                                progDialog.PerformStep("Deleting client configuration for '{0}'...", tc.Name);
                                if (tcCfgId > 0)
                                {
                                    rem.ConfigGroup_DeleteGroup(tcCfgId);
                                }

                                if (tcXmlCfgId > 0)
                                {
                                    rem.XMLConfig_DeleteConfig(tc.Id);
                                }
                            }
                            else
                            {
                                progDialog.PerformStep();
                            }
                        }

                    };

                    // The view is refreshed once, after every client has been processed, instead
                    // of per deletion as in the single-client path.
                    progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                    {
                        this.UpdateCfgView();
                    };

                    _ = progDialog.ShowDialog(null, null);
                }
            }
        }
    }
}
