using System.Security.Cryptography;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// Interface to identify auto-naming client data. This interface allows clients
    /// to serialize ths xml as choose. Also provides a mechanism to parse data obtained from 
    /// third party sources.
    /// </summary>
    public interface IAutoNamingSettings
    {
        /// <summary>
        /// NewName holds the name to apply, and IsValid reports whether the settings are usable.
        /// </summary>
        string NewName { get; set; }
        bool IsValid { get; }

        bool JoinDomain { get; set; }
        string DomainName { get; set; }
        string DomainOu { get; set; }
        string Username { get; set; }
        /// <summary>
        /// Password and EncryptedPass are separate members; this interface does not say how one
        /// relates to the other.
        /// </summary>
        string Password { get; set; }
        string EncryptedPass { get; set; }

        /// <summary>
        /// Decides whether the given client needs renaming; GetEffectiveName gives the expected
        /// result.
        /// </summary>
        bool ShouldRename(ThinClient tc);

        /// <summary>
        /// return the expected name of this ThinClient after the group's NamingStrategy is applied.
        /// </summary>
        /// <param name="tc"></param>
        /// <returns></returns>
        string GetEffectiveName(ThinClient tc);
    }
}
