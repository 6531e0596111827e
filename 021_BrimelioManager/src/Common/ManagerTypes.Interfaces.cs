/*
 * Declares three contracts. The first is a configuration object with a numeric id, a unique-id
 * string, names and a read-only group type. The second holds auto-naming and domain-join settings
 * that decide, per client, whether to rename and what name to use. The third is a read-only view
 * of a firmware file with its version, generation and directory.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Brimelio.Manager.Console.Remoting;
using Brimelio.Manager.Remoting;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Common
{
    #region Public Interfaces
    public interface IConfigObject
    {
        int Id { get;  set; }
        string UID { get; set; }
        string Name { get; set; }
        string DisplayName { get; set; }
        string Description { get;  set;  }
        ConfigGroupType CfgGroupType { get;  }
    }

    public interface IAutoNamingSettings
    {
        string NewName { get; set; }
        bool IsValid { get; }
        bool JoinDomain { get; set; }
        string DomainName { get; set; }
        string DomainOu { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        string EncryptedPass { get; set; }
        /// <summary>
        /// ShouldRename and GetEffectiveName take the client, so their result can depend on that
        /// client as well as on these settings.
        /// </summary>
        bool ShouldRename(ThinClient tc);
        string GetEffectiveName(ThinClient tc);
    }

    public interface IFirmwareInfo
    {
        string Name { get; }
        bool Exists { get; }
        string FullName { get; }
        Version Version { get; }
        FirmwareGeneration Generation { get; }
        DirectoryInfo Directory { get; }
    }

    #endregion
}
