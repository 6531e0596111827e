/*
 * Int codes for a machine's domain role, from standalone workstation at 0 up to primary domain
 * controller at 5.
 */
using System;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public enum DirectoryServiceRole : int
    {
        StandaloneWorkstation = 0,
        MemberWorkstation = 1,
        StandaloneServer = 2,
        MemberServer = 3,
        BackupDomainController = 4,
        PrimaryDomainController = 5
    }
}
