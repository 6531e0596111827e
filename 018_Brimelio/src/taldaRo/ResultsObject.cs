using System.Collections.Generic;

namespace brimelio
{
    /// <summary>
    /// The one JSON object taldaRo prints: the outcome of the request and what it found.
    /// </summary>
    public class ResultsObject
    {
        public bool HasError { get; set; }
        public string Message { get; set; } = "";
        public bool LoginValid { get; set; }
        public UserAccount CurrentUser { get; set; } = new UserAccount();
        public List<UserAccount> GroupList { get; set; } = new List<UserAccount>();
        public List<UserAccount> GroupAndUserList { get; set; } = new List<UserAccount>();
        public List<UserAccount> UserList { get; set; } = new List<UserAccount>();
        public taldaRo.TreeList TreeList { get; set; }
    }

    /// <summary>
    /// A user or group with its roles and, for a user, its direct groups.
    /// </summary>
    public class UserAccount
    {
        public string Description { get; set; }
        public string Domain { get; set; }
        public string Name { get; set; }
        public string SamAccountName { get; set; }
        public string Sid { get; set; }
        public bool IsGroup { get; set; }
        public bool IsLocalAdmin { get; set; }
        public bool IsCertAdmin { get; set; }
        public bool IsCertTech { get; set; }
        public bool IsDomainAdmin { get; set; }
        public bool IsMemberOfGroup { get; set; }
        public List<GroupInfo> GroupList { get; set; } = new List<GroupInfo>();
    }

    public class GroupInfo
    {
        public string Description { get; set; }
        public string Guid { get; set; }
        public string Name { get; set; }
        public string SamAccountName { get; set; }
        public string Sid { get; set; }
    }
}

namespace taldaRo
{
    /// <summary>
    /// The users and groups (with their members) that a TreeList request names by SID.
    /// </summary>
    public class TreeList
    {
        public List<TreeListUser> Users { get; set; } = new List<TreeListUser>();
        public List<TreeListGroup> Groups { get; set; } = new List<TreeListGroup>();
    }

    public class TreeListUser
    {
        public string DomainName { get; set; }
        public string FullName { get; set; }
        public bool IsDomain { get; set; }
        public bool IsGroup { get; set; }
        public string Name { get; set; }
        public string SamAccountName { get; set; }
        public string Sid { get; set; }
    }

    public class TreeListGroup : TreeListUser
    {
        public List<TreeListUser> Users { get; set; } = new List<TreeListUser>();
    }
}
