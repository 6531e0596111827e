using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.ThinClientGroups;
using CmDevice;
using MgrService.Tests;
using Xunit;
using static MgrConsole.Tests.ConsoleFixture;

namespace MgrConsole.Tests
{
    /// <summary>The thin-client tab: the group tree and device list, device actions and the jobs pane: listing, cancelling, clearing.</summary>
    [Collection("console")]
    public class ThinClientTabTests
    {
        private readonly ConsoleFixture c;

        public ThinClientTabTests(ConsoleFixture c) => this.c = c;

        private TreeNode Group(string name) => c.Node("tcTreeView", t => (t as ThinClientGroup)?.Name == name);

        private void OkGroupForm(ThinClientGroupForm f, string name, string description)
        {
            Field<TextBox>(f, "nameTextBox").Text = name;
            Field<TextBox>(f, "descriptionTextBox").Text = description;
            Press(f, "okButton");
        }

        [Fact]
        public void GroupTree_NewPropertiesCopyCutPaste()
        {
            TreeNode root = c.Node("tcTreeView", t => (t as ThinClientGroup)?.Id == 0);
            c.Click(root, MouseButtons.Right);
            c.Modal<ThinClientGroupForm>(() => c.Press("tcGroupNewGroupToolStripMenuItem"), f => OkGroupForm(f, "Lab", ""));
            TreeNode lab = Group("Lab");
            int id = ((ThinClientGroup)lab.Tag).Id;

            // Properties: the group's name (the tree renames a group only here) and description.
            c.Click(lab, MouseButtons.Right);
            c.Modal<ThinClientGroupForm>(() => c.Press("tcGroupPropertiesToolStripMenuItem"), f => OkGroupForm(f, "Lab B", "second floor"));
            Assert.Equal("Lab B", c.Client.ThinClientGroup_Get(id).Name);
            Assert.Equal("second floor", c.Client.ThinClientGroup_Get(id).Description);

            // A copy pasted into another group; cut and paste moves the copy into the first.
            c.Click(root, MouseButtons.Right);
            c.Modal<ThinClientGroupForm>(() => c.Press("tcGroupNewGroupToolStripMenuItem"), f => OkGroupForm(f, "Shelf", ""));
            c.Click(Group("Lab B"), MouseButtons.Right);
            c.Press("tcGroupCopyToolStripMenuItem");
            c.Click(Group("Shelf"), MouseButtons.Right);
            c.Wait(c.Begin(() => c.Press("tcGroupPasteToolStripMenuItem")));
            int copy = ((ThinClientGroup)Group("Copy of Lab B").Tag).Id;
            Assert.Equal(((ThinClientGroup)Group("Shelf").Tag).Id, c.Client.ThinClientGroup_Get(copy).ParentId);

            c.Click(Group("Copy of Lab B"), MouseButtons.Right);
            c.Press("tcGroupCutToolStripMenuItem");
            c.Click(Group("Lab B"), MouseButtons.Right);
            c.Wait(c.Begin(() => c.Press("tcGroupPasteToolStripMenuItem")));
            Until(() => c.Client.ThinClientGroup_Get(copy).ParentId == id, "the moved group");
        }

        [Fact]
        public void GroupTree_CutGroupPastedOntoItsSubgroupIsRefused()
        {
            c.Click(c.Node("tcTreeView", t => (t as ThinClientGroup)?.Id == 0));
            int hall = c.Client.ThinClientGroup_Insert(0, ThinClientGroupType.Logical, "Hall", "");
            int wing = c.Client.ThinClientGroup_Insert(c.Client.ThinClientGroup_Insert(hall, ThinClientGroupType.Logical, "Hall A", ""), ThinClientGroupType.Logical, "Hall A1", "");
            c.Press("refreshToolStripButton");
            c.Click(Group("Hall"), MouseButtons.Right);
            c.Press("tcGroupCutToolStripMenuItem");
            c.Click(Group("Hall A1"), MouseButtons.Right);
            IAsyncResult paste = c.Begin(() => c.Press("tcGroupPasteToolStripMenuItem"));
            Assert.Contains("subgroup of the source group", c.Answer(DialogResult.OK));
            c.Wait(paste);
            TzTreeView tree = c.Field<TzTreeView>("tcTreeView");
            Assert.True(c.Ui(() => tree.FindNode(wing)?.TreeView == tree && tree.FindNode(hall).Parent.Tag is ThinClientGroup g && g.Id == 0));
            c.Client.ThinClientGroup_Delete(hall);
        }

        [Fact]
        public void GroupTree_DeletingTheSelectedGroupShowsItsParent()
        {
            int dock = c.Client.ThinClientGroup_Insert(0, ThinClientGroupType.Logical, "Dock", "");
            c.Click(c.Node("tcTreeView", t => (t as ThinClientGroup)?.Id == 0));
            c.Press("refreshToolStripButton");
            c.Click(Group("Dock"));
            c.Click(Group("Dock"), MouseButtons.Right);
            IAsyncResult delete = c.Begin(() => c.Press("tcGroupDeleteToolStripMenuItem"));
            Assert.Contains("'Dock'", c.Answer(DialogResult.OK));
            c.Wait(delete);
            TzTreeView tree = c.Field<TzTreeView>("tcTreeView");
            Assert.Null(c.Ui(() => tree.FindNode(dock)));
            Assert.Equal(0, c.Ui(() => c.Field<int>("currentGroupId")));
            Assert.True(c.Ui(() => tree.SelectedNode?.Tag is ThinClientGroup g && g.Id == 0));
        }

        [Fact]
        public void GroupTree_GroupRefreshDropsNeighbouringSubgroupsDeletedElsewhere()
        {
            c.Click(c.Node("tcTreeView", t => (t as ThinClientGroup)?.Id == 0));
            int rack = c.Client.ThinClientGroup_Insert(0, ThinClientGroupType.Logical, "Rack", "");
            int[] subs = "ABCDE".Select(n => c.Client.ThinClientGroup_Insert(rack, ThinClientGroupType.Logical, "Rack " + n, "")).ToArray();
            c.Press("refreshToolStripButton");
            Group("Rack E");
            // Four neighbouring subgroups deleted as by another console, then the group refreshed from its menu.
            foreach (int id in subs.Take(4)) c.Client.ThinClientGroup_Delete(id);
            c.Click(Group("Rack"), MouseButtons.Right);
            c.Wait(c.Begin(() => c.Press("tcGroupRefreshToolStripMenuItem")));
            TzTreeView tree = c.Field<TzTreeView>("tcTreeView");
            Assert.Empty(c.Ui(() => subs.Take(4).Where(id => tree.FindNode(id) != null).ToList()));
            c.Client.ThinClientGroup_Delete(subs[4]);
            c.Client.ThinClientGroup_Delete(rack);
        }

        [Fact]
        public void EditConfiguration_LinuxGroupWithOnlyXmlConfiguration()
        {
            string uid = c.Client.XMLConfig_CreateTemplate(new XmlConfigObject { Name = "lx-kiosk", Description = "xml", Platform = XmlConfigPlatform.NOS_C },
                new XmlConfigRegKey("Software\\Kiosk", "Mode", "locked"));
            int id = c.Client.ThinClientGroup_InsertGroupObject(new ThinClientGroup
            {
                ParentId = 0, GroupType = ThinClientGroupType.AutoConfig, Name = "Linux kiosks", Platform = ClientPlatform.Linux,
                XmlConfigObjectIds = new List<string> { uid }
            });
            c.Click(c.Node("tcTreeView", t => (t as ThinClientGroup)?.Id == 0));
            c.Press("refreshToolStripButton");
            c.Click(Group("Linux kiosks"), MouseButtons.Right);
            c.Press("tcGroupEditConfigToolStripMenuItem");
            Assert.Equal(new[] { uid }, c.Client.ThinClientGroup_Get(id).XmlConfigObjectIds);
            c.Client.ThinClientGroup_Delete(id);
            c.Client.XMLConfig_DeleteConfig(uid);
        }

        [Fact]
        public void Search_ListShowsOnlyTheFoundDevice()
        {
            ThinClient tc = c.Device("02AB34CD5710", "tc-search", "127.0.0.5");
            ThinClient other = c.Device("02AB34CD5716", "tc-other", "127.0.0.11");
            ObjectListView list = c.Field<ObjectListView>("tcObjectListView");
            c.ClickClient(other);

            c.Ui(() => c.Field<ToolStripComboBox>("tcKeywordToolStripComboBox").Text = "Id = " + tc.Id);
            c.Wait(c.Begin(() => c.Press("tcSearchToolStripButton")));
            Assert.Equal(new[] { tc.Id }, c.Ui(() => list.Objects.Cast<ThinClient>().Select(t => t.Id).ToList()));
            c.Client.ThinClient_Delete(tc.Id);
            c.Client.ThinClient_Delete(other.Id);
        }

        [Fact]
        public void Refresh_ListsASelectedClientThatCameBackUnderOnline()
        {
            ThinClient tc = c.Device("02AB34CD5717", "tc-back", "127.0.0.12");
            ObjectListView list = c.Field<ObjectListView>("tcObjectListView");
            c.Click(c.Node("tcTreeView", t => (t as ThinClientGroup)?.Id == tc.GroupId));
            // The group's list as it stood while the client was offline; the client selected as Refresh is clicked.
            ThinClient offline = (ThinClient)tc.Clone();
            offline.Alive = false;
            var shown = c.Client.ThinClientGroup_GetWithClientList(tc.GroupId).ThinClientList.Select(t => t.Equals(tc) ? offline : t).ToList();
            c.Ui(() => list.SetObjects(shown));
            c.Click(list, offline);
            c.Press("refreshToolStripButton");
            Until(() => c.Ui(() => list.ModelToItem(tc).Group.Header.StartsWith("Online")), "the client under Online");
            c.Client.ThinClient_Delete(tc.Id);
        }

        [Fact]
        public void DeviceActions_QueueJobsOnTheDevice_JobsPaneListsCancelsAndClears()
        {
            ThinClient tc = c.Device("02AB34CD5711", "tc-console-ops", "127.0.0.6");
            c.Menu(tc, "tcTakeOwnershipToolStripMenuItem");
            Until(() => c.Succeeded(tc.Id, ThinClientOperationType.TAKE_OWNERSHIP), "the ownership job");
            Assert.Contains(" REBOOT ", c.ExecLog("127.0.0.6"));
            GlacialList jobs = c.Field<GlacialList>("jobsListView");
            ThinClientOperation op = c.Client.RPC_GetOpList().First(o => o.ThinClientId == tc.Id);

            // A deferrable firmware upgrade of a Linux client for its model, whose agent (port 80) waits for the device's user to accept it: the job stays pending.
            Directory.CreateDirectory(Path.Combine(c.Store, "fw-tbt"));
            File.WriteAllText(Path.Combine(c.Store, "fw-tbt", "TBT-4810"), "image");
            Process.Start("tar", $"-czf \"{Path.Combine(c.Store, "TZX_9.0.4.tar")}\" -C \"{Path.Combine(c.Store, "fw-tbt")}\" TBT-4810").WaitForExit();
            Assert.True(c.Client.Firmware_Install("TZX_9.0.4.tar"));
            using (var device = CmDevices.Start(c.Server, "0002AB34CD5A4400", "ltc-fw", "127.0.0.44"))
            {
                int gid = c.Client.ConfigGroup_Insert(c.Client.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot), ClientPlatform.Linux, ConfigGroupType.ThinClient, "ltc-fw", device.Id, "", "");
                device.Register(c.Client);
                int fw = c.Client.RPC_BeginCall(device.Id, ThinClientOperationType.FW_UPGRADE_DEFERRABLE, new[] { "TZX_9.0.4", "False", "False", "", "True", "0", "0", "False", "0" });
                Func<ThinClientOperation> fwJob = () => c.Client.RPC_GetOpList().Single(o => o.Id == fw);
                Until(() => fwJob().Message.Contains("Upgrading from Manager repository"), "the upgrade request");

                // The jobs pane, refreshed from its context menu, shows the jobs' rows in its columns.
                c.Ui(() => Mouse(jobs, new Point(5, 5), MouseButtons.Right));
                c.Wait(c.Begin(() => c.Press("jobsRefreshToolStripMenuItem")));
                Until(() => c.Ui(() => jobs.Items[op.Id.ToString()] != null && jobs.Items[fw.ToString()] != null), "the jobs' rows");
                c.Ui(() =>
                {
                    GLItem row = jobs.Items[op.Id.ToString()];
                    Assert.True(((ListView)jobs).Columns.Count >= row.SubItems.Count);
                    Assert.Equal(tc.Name, row.SubItems[1].Text);
                });

                // The firmware job's row selected and right-clicked: Cancel in its menu cancels the job on the server.
                c.Ui(() =>
                {
                    ListViewItem row = ((ListView)jobs).Items[fw.ToString()];
                    row.Selected = true;
                    Mouse(jobs, new Point(row.Bounds.Left + 5, row.Bounds.Top + row.Bounds.Height / 2), MouseButtons.Right);
                });
                c.Wait(c.Begin(() => c.Press("jobsCancelToolStripMenuItem")));
                Until(() => fwJob().Status == ThinClientOperationStatus.CANCELLED, "the cancelled firmware job");
                c.Client.ConfigGroup_DeleteGroup(gid);
                c.Client.ThinClient_Delete(device.Id);
            }
            Assert.True(c.Client.Firmware_Remove("TZX_9.0.4"));

            c.Ui(() => Mouse(jobs, new Point(5, 5), MouseButtons.Right));
            c.Wait(c.Begin(() => c.Press("jobsClearToolStripMenuItem")));
            Until(() => !c.Client.RPC_GetOpList().Any(o => o.ThinClientId == tc.Id), "the cleared list");
            c.Client.ThinClient_Delete(tc.Id);
        }
    }
}
