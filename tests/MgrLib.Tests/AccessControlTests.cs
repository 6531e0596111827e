using System.Linq;
using Brimelio.Manager.Remoting.AccessControl;
using Xunit;

namespace MgrLib.Tests
{
    public class AccessControlTests
    {
        [Fact]
        public void AuthorizedActionsFollowHeldPrivileges()
        {
            var privileges = new PrivilegeList("S-1-5-21-1-2-3-1001") { Privilege.GeneralAuthorization, Privilege.CreateNewGroup };

            var actions = AccessControlTool.GetAuthorizedActions(privileges).ToList();

            Assert.Contains(ActionName.Authorize, actions);
            Assert.Contains(ActionName.ThinClientGroup_Insert, actions);
            Assert.DoesNotContain(ActionName.ThinClientGroup_Delete, actions);
            Assert.DoesNotContain(ActionName.ConfigGroup_DeleteGroup, actions);
            // One of the privileges an action lists is enough.
            privileges.AddPrivilege(nameof(Privilege.DeleteClientConfiguration));
            Assert.Contains(ActionName.ConfigGroup_DeleteGroup, AccessControlTool.GetAuthorizedActions(privileges));

            // No privileges: nothing at all, not even Authorize.
            Assert.Empty(AccessControlTool.GetAuthorizedActions(new PrivilegeList()));
        }
    }
}
