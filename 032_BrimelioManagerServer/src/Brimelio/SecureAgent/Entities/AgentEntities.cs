namespace Brimelio.SecureAgent.Entities
{
    /// <summary>
    /// Registry value types, numbered as the Windows registry numbers them.
    /// </summary>
    public enum RegValueKind
    {
        Unknown = 0,
        String = 1,
        ExpandString = 2,
        Binary = 3,
        DWord = 4,
        MultiString = 7,
        QWord = 11
    }

    public class AutoLogonSettings
    {
        public bool Enabled { get; set; }
        public string Domain { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
    }

    public class UserAccountInfo
    {
        public string Name { get; set; }
        public string SID { get; set; }
        /// <summary>
        /// Local role of the account; null when the agent gives none.
        /// </summary>
        public int? Role { get; set; }
    }

    public class ProcessStartWithLogonRequest : ProcessStartRequest
    {
        public string Domain { get; set; } = ".";
        public string UserName { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
    }
}
