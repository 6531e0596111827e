using System;
using System.Linq;
using Brimelio.Manager.Client;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Toolkit;
using Xunit;

namespace MgrService.Tests
{
    [Collection("server")]
    public class SignInTests
    {
        private readonly ServerFixture server;
        public SignInTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void GoodPasswordSignsInAndBadOneIsRefused()
        {
            var client = server.SignIn();
            Assert.NotNull(client);
            try
            {
                Assert.True(client.Start(false));
                Assert.True(client.Authorized);
                Assert.Equal(RemotingClient.REMOTING_INTERFACE_VERSION, client.Remoting_GetVersion());
            }
            finally { client.Close(); }

            Assert.ThrowsAny<Exception>(() => server.SignIn(ServerFixture.AdminUser, "wrong-password"));
            Assert.ThrowsAny<Exception>(() => server.SignIn("nobody-here", ServerFixture.AdminPassword));
        }

        [Fact]
        public void PerCallClientIsServedOnlyForTheSystemAccount()
        {
            // The per-call endpoint admits only the machine's system account (root), as LocalSystem on Windows.
            using (var pc = new RemotingPcClient("127.0.0.1", server.Port))
            {
                if (System.Security.Principal.WindowsIdentity.GetCurrent().IsSystem)
                {
                    Assert.True(pc.HasAccess());
                    Assert.True(pc.ThinClientGroup_GetRootGroupId() >= 0);
                }
                else
                    Assert.Contains("Access denied", Assert.ThrowsAny<Exception>(() => pc.HasAccess()).Message);
            }
        }

        [Fact]
        public void AccountWithoutAnAuthorizedRoleIsRefused()
        {
            // The technicians' default privileges lack GeneralAuthorization: a right password alone
            // does not let a member in.
            Assert.True(LocalAccountHelper.CreateLocalUser("tech1", "Tech-pass-1"));
            Assert.True(LocalAccountHelper.AddUserToGroup("tech1", AccessControlTool.ManagerTechGroupName));

            var refused = Assert.ThrowsAny<Exception>(() => server.SignIn("tech1", "Tech-pass-1"));
            Assert.Contains("not authorized", refused.Message);
        }
    }
}
