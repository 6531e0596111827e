using System;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Toolkit;
using Microsoft.Win32;
using Xunit;

namespace MgrService.Tests
{
    /// <summary>The server's core remote API, called as the consoles call it (RemotingClient).</summary>
    [Collection("server")]
    public class JobTests : IDisposable
    {
        private readonly ServerFixture server;
        private readonly RemotingClient client;

        public JobTests(ServerFixture server)
        {
            this.server = server;
            client = server.SignIn();
            Assert.True(client.Start(false));
        }

        public void Dispose() => client.Close();

        [Fact]
        public void RolesPrivilegesAndAuditLog()
        {
            // The server gave the built-in Administrators group a role and its default privileges.
            Assert.True(client.AccessControl_RoleExists(AccessControlTool.LocalAdminGroupSidString));
            var adminPrivs = client.AccessControl_GetPrivilegeSet(AccessControlTool.LocalAdminGroupSidString);
            Assert.Contains(Privilege.ChangeBrimelioManagerSettings, adminPrivs);
            Assert.DoesNotContain(Privilege.GlobalSuperUser, adminPrivs);

            // A new role for a local user, with a privilege set of its own.
            Assert.True(LocalAccountHelper.CreateLocalUser("operator1", "Op-pass-1"));
            string sid = LocalAccountHelper.GetLocalUser("operator1").Sid.Value;
            Assert.True(client.AccessControl_AddOrUpdateRole(new AccessRole(sid, "", "operator1", "test operator", false)));
            Assert.Contains(client.AccessControl_GetRoles(), r => r.SidString == sid);

            Assert.False(client.AccessControl_PrivilegeSetExists(sid));

            // The audit names the signed-in user who made the change.
            Assert.Contains(client.AccessControl_GetAuditLog(), e => e.RoleSid == sid && e.Actor.EndsWith("\\" + ServerFixture.AdminUser));

            Assert.True(client.AccessControl_DeleteRole(new AccessRole(sid, "", "operator1", "test operator", false)));
            Assert.False(client.AccessControl_RoleExists(sid));
        }

        [Fact]
        public void AnEmptyPrivilegeGroupIsSavedForItsOwnDeviceGroup()
        {
            int grp = client.ThinClientGroup_Insert(client.ThinClientGroup_GetRootGroupId(), ThinClientGroupType.Logical, "Privileged", "");
            Assert.True(LocalAccountHelper.CreateLocalUser("grprole1", "Grp-pass-1"));
            string sid = LocalAccountHelper.GetLocalUser("grprole1").Sid.Value;
            var role = new AccessRole(sid, "", "grprole1", "group role", false);
            Assert.True(client.AccessControl_InsertOrUpdatePrivileges(new PrivilegeGroup(role) { GroupId = grp }));
            Assert.NotNull(client.AccessControl_GetPrivilegeGroup(sid, grp));
            Assert.Null(client.AccessControl_GetPrivilegeGroup(sid));
            Assert.True(client.AccessControl_DeleteRole(role));
            client.ThinClientGroup_Delete(grp);
        }

        [Fact]
        public void BiosFlashNeedsTheFlashPrivilegeNotThePackageOne()
        {
            // Each user's role holds sign-in and one BIOS privilege.
            foreach (var (user, privilege) in new[] { ("flasher1", Privilege.FlashClientBios), ("biospkg1", Privilege.ManageBiosPackages) })
            {
                Assert.True(LocalAccountHelper.CreateLocalUser(user, "Bios-pass-1"));
                string sid = LocalAccountHelper.GetLocalUser(user).Sid.Value;
                Assert.True(client.AccessControl_AddOrUpdateRole(new AccessRole(sid, "", user, "bios", false)));
                Assert.True(client.AccessControl_AddOrUpdatePrivilegeSet(new PrivilegeList(sid) { Privilege.GeneralAuthorization, privilege }));
            }

            // A refused call reaches the client's error handler, as the consoles show it.
            Exception refused = null;
            var handler = RemotingClient.ExceptionHandlerCallback;
            RemotingClient.ExceptionHandlerCallback = ex => refused = ex;
            try
            {
                foreach (string user in new[] { "flasher1", "biospkg1" })
                {
                    var caller = server.SignIn(user, "Bios-pass-1");
                    try
                    {
                        Assert.True(caller.Start(false));
                        refused = null;
                        caller.Bios_Flash("0A1B2C3D4E5F", "tz5000.bin");
                        if (user == "flasher1") Assert.Null(refused);
                        else Assert.Contains("Access denied", refused?.Message ?? "");
                    }
                    finally { caller.Close(); }
                }
            }
            finally { RemotingClient.ExceptionHandlerCallback = handler; }
        }

        [Fact]
        public void ThinClientsAndGroups()
        {
            int root = client.ThinClientGroup_GetRootGroupId();
            int lab = client.ThinClientGroup_Insert(root, ThinClientGroupType.Logical, "Lab", "lab group");
            int office = client.ThinClientGroup_Insert(root, ThinClientGroupType.Logical, "Office", "office group");
            Assert.True(lab > 0 && office > 0 && lab != office);

            string id = "0A1B2C3D4E5F";
            client.ThinClient_UpdateEntry(new ThinClient(id) { Name = "tc-lab-1", Platform = ClientPlatform.Linux });
            client.ThinClient_AddLogicalClient(id, root);
            Assert.Equal("tc-lab-1", client.ThinClient_Get(id).Name);
            Assert.Contains(id, client.ThinClient_GetAllIdList());

            client.ThinClient_AddLogicalClient(id, lab);
            Assert.Contains(id, client.ThinClient_GetGroupIdList(lab));
            client.ThinClient_Move(id, lab, office);
            Assert.DoesNotContain(id, client.ThinClient_GetGroupIdList(lab));
            Assert.Contains(id, client.ThinClient_GetGroupIdList(office));

            var page = client.ThinClient_GetGroupClientListPaginated(office, 1, 10);
            Assert.Equal(1, page.totalCount);
            Assert.Equal(id, page.items.Single().Id);

            var group = client.ThinClientGroup_Get(lab);
            group.Name = "Lab B";
            client.ThinClientGroup_Update(group);
            Assert.Equal("Lab B", client.ThinClientGroup_Get(lab).Name);

            client.ThinClientGroup_ChangeParent(office, lab);
            Assert.True(client.ThinClientGroup_IsChild(office, lab));

            client.ThinClient_Delete(id);
            Assert.Null(client.ThinClient_Get(id));
            client.ThinClientGroup_Delete(lab);
            Assert.DoesNotContain(lab, client.ThinClientGroup_GetAllIdList());
        }

        [Fact]
        public void GroupCannotMoveIntoItsGrandchild()
        {
            int tcRoot = client.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot);
            int a = client.ConfigGroup_Insert(tcRoot, ClientPlatform.Linux, ConfigGroupType.ThinClientGroup, "Move A", "Move A", "", "");
            int b = client.ConfigGroup_Insert(a, ClientPlatform.Linux, ConfigGroupType.ThinClientGroup, "Move B", "Move B", "", "");
            int c = client.ConfigGroup_Insert(b, ClientPlatform.Linux, ConfigGroupType.ThinClientGroup, "Move C", "Move C", "", "");
            Assert.True(client.ConfigGroup_CanMoveGroup(c, a));
            Assert.False(client.ConfigGroup_CanMoveGroup(a, c));
            client.ConfigGroup_DeleteGroup(c);
            client.ConfigGroup_DeleteGroup(b);
            client.ConfigGroup_DeleteGroup(a);
        }

        [Fact]
        public void ConfigGroupsRegistryTemplatesAndXmlConfig()
        {
            int tcRoot = client.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot);
            int grp = client.ConfigGroup_Insert(tcRoot, ClientPlatform.Linux, ConfigGroupType.ThinClientGroup, "Kiosks", "Kiosks", "", "kiosk settings");
            Assert.True(grp > 0);
            Assert.Equal("Kiosks", client.ConfigGroup_Get(grp).Name);
            Assert.Contains(grp, client.ConfigGroup_GetIdList(tcRoot));

            // The group's settings live in the database registry.
            int key = client.Reg_OpenRoot(grp, true);
            int sub = client.Reg_CreateKey(key, "Display\\Wallpaper");
            client.Reg_SetValue(sub, RegistryValueKind.String, "Color", "blue");
            Assert.Equal("blue", client.Reg_GetValue(sub, "Color").Value);
            Assert.Contains("Color", client.Reg_EnumerateValues(sub));
            Assert.Contains("Display", client.Reg_EnumerateSubKeys(key));
            Assert.Equal(sub, client.ClientCfg_FindExistingRegKey(grp, "Display\\Wallpaper"));
            client.Reg_DeleteValue(sub, "Color");
            Assert.DoesNotContain("Color", client.Reg_EnumerateValues(sub));

            Assert.NotNull(client.ClientCfg_EnumAllTemplates());

            string uid = client.XMLConfig_CreateTemplate(
                new XmlConfigObject { Name = "Kiosk template", Description = "xml", Platform = XmlConfigPlatform.NOS_C },
                new XmlConfigRegKey("Software\\Kiosk", "Mode", "locked"));
            Assert.False(string.IsNullOrEmpty(uid));
            Assert.True(client.XMLConfig_TemplateNameExists("Kiosk template"));
            Assert.Contains(client.XMLConfig_GetRegKeys(uid), k => k.ValueName == "Mode" && k.Value == "locked");
            Assert.True(client.XMLConfig_DeleteConfig(uid));
            Assert.False(client.XMLConfig_TemplateNameExists("Kiosk template"));

            client.ConfigGroup_DeleteGroup(grp);
            Assert.DoesNotContain(grp, client.ConfigGroup_GetIdList(tcRoot));
        }

        [Fact]
        public void GroupIpListKeepsAddressesBesideAClientNotYetKnown()
        {
            int grp = client.ThinClientGroup_Insert(client.ThinClientGroup_GetRootGroupId(), ThinClientGroupType.Logical, "Ip list", "");
            client.ThinClient_UpdateEntry(new ThinClient("0A1B2C3D4E60") { Name = "tc-ip-1", Platform = ClientPlatform.Linux, LastIP = "10.1.2.3" });
            client.ThinClient_AddLogicalClient("0A1B2C3D4E60", grp);
            // A client put in the group before it ever registered has no client row yet.
            client.ThinClient_AddLogicalClient("0A1B2C3D4E61", grp);

            Assert.Equal(new[] { "10.1.2.3" }, client.ThinClient_GetIpList(grp));

            client.ThinClient_Delete("0A1B2C3D4E60");
            client.ThinClientGroup_Delete(grp);
        }

        [Fact]
        public void RootListingCountsAndSortsAClientWithoutALogicalRow()
        {
            string id = "0A1B2C3D4E70";
            client.ThinClient_UpdateEntry(new ThinClient(id) { Name = "tc-root-1", Platform = ClientPlatform.Linux });
            // Sorted by the lock column in the database, and by name in memory with a platform filter.
            foreach (var (platform, sortBy) in new[] { ((int?)null, "locked"), ((int?)ClientPlatform.Linux, "name") })
            {
                var page = client.ThinClient_GetGroupClientListPaginated(0, 1, 100, platform, null, sortBy, "asc");
                Assert.Contains(page.items, c => c.Id == id);
                Assert.Equal(page.items.Count, page.totalCount);
            }
            client.ThinClient_Delete(id);
        }

        [Fact]
        public void SearchSortsByNameAndByPublicAddress()
        {
            foreach (var (id, name) in new[] { ("0A1B2C3D4E71", "srch-b"), ("0A1B2C3D4E72", "srch-a") })
            {
                client.ThinClient_UpdateEntry(new ThinClient(id) { Name = name, Platform = ClientPlatform.Linux });
                client.ThinClient_AddLogicalClient(id, 0);
            }
            Assert.Equal(new[] { "srch-a", "srch-b" }, client.ThinClient_GetGroupClientListPaginated(0, 1, 10, null, null, "name", "asc", "srch-").items.Select(c => c.Name));
            Assert.Equal(2, client.ThinClient_GetGroupClientListPaginated(0, 1, 10, null, null, "publicip", "asc", "srch-").items.Count);
            client.ThinClient_Delete("0A1B2C3D4E71");
            client.ThinClient_Delete("0A1B2C3D4E72");
        }

        [Fact]
        public void SearchInAGroupListsOnlyThatGroupsClients()
        {
            int root = client.ThinClientGroup_GetRootGroupId();
            int a = client.ThinClientGroup_Insert(root, ThinClientGroupType.Logical, "Search A", "");
            int b = client.ThinClientGroup_Insert(root, ThinClientGroupType.Logical, "Search B", "");
            foreach (var (id, grp) in new[] { ("0A1B2C3D4E90", a), ("0A1B2C3D4E91", b) })
            {
                client.ThinClient_UpdateEntry(new ThinClient(id) { Name = "grpfind-" + id, Platform = ClientPlatform.Linux });
                client.ThinClient_AddLogicalClient(id, grp);
            }
            var page = client.ThinClient_GetGroupClientListPaginated(a, 1, 10, null, null, "name", "asc", "grpfind-");
            Assert.Equal("0A1B2C3D4E90", page.items.Single().Id);
            Assert.Equal(1, page.totalCount);
            client.ThinClient_Delete("0A1B2C3D4E90");
            client.ThinClient_Delete("0A1B2C3D4E91");
            client.ThinClientGroup_Delete(a);
            client.ThinClientGroup_Delete(b);
        }
    }
}
