/*
 * Holds an administrative group's integer id, an optional Guid and an administrator flag as plain
 * settable properties; the Guid stays null until assigned.
 */
using System;

namespace Brimelio.Manager.Server.AccessControl
{
    /// <summary>
    /// Record containing identifiers for an administrative group.
    /// </summary>
    public class RootGroupInfo
    {
        public RootGroupInfo() { }

        public RootGroupInfo(Int32 rootGroupId)
        {
            this.rootGroupId = rootGroupId;
        }

        /// <summary>
        /// -1 marks an id that was never assigned; only the one-argument constructor or the setter
        /// replaces it.
        /// </summary>
        private Int32 rootGroupId = (-1);
        public Int32 RootGroupId
        {
            get { return rootGroupId; }
            set { rootGroupId = value; }
        }

        private Guid? rootGroupUuid;
        public Guid? RootGroupUuid
        {
            get { return rootGroupUuid; }
            set { rootGroupUuid = value; }
        }

        public Boolean IsMgrAdministrator { get; set; }
    }
}
