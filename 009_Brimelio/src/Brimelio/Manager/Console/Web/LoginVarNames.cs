/*
 * String constants naming login state and policy values: lockout times, failed-attempt limits per
 * address and per name, activity timeouts for private and public computers, credentials and
 * authentication flags. Each value is spelled exactly like its identifier. Because they are const,
 * the strings are copied into calling assemblies at compile time, so changing one means rebuilding
 * those callers.
 */
namespace Brimelio.Manager.Console.Web
{

    public static class LoginVarNames
    {
        public const string AddressLockoutTime = "AddressLockoutTime";
        public const string AuthCookie = "AuthCookie";
        public const string IPAddress = "IPAddress";
        public const string MaxFailedAttemptsFromAddress = "MaxFailedAttemptsFromAddress";
        public const string MaxFailedAttemptsWithName = "MaxFailedAttemptsWithName";
        public const string PrivateActivityTimeout = "PrivateActivityTimeout";
        public const string PrivateComputer = "PrivateComputer";
        public const string PublicActivityTimeout = "PublicActivityTimeout";
        public const string ActivityTimeout = "ActivityTimeout";
        public const string UserLockoutTime = "UserLockoutTime";
        public const string Username = "Username";
        public const string UserPass = "UserPass";
        public const string UsernameLastAttempt = "UsernameLastAttempt";
        public const string WindowsUserIdentity = "WindowsUserIdentity";
        public const string Authenticated = "Authenticated";
    }
}
