/*
 * Declares a filter criterion that is parsed from a string and then tested against values. It also
 * declares two enums for Windows client update jobs: the account an update runs under and the file
 * action to perform.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using Brimelio.Manager.Console.Remoting;
using Brimelio.Manager.Remoting;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Common
{
    #region Public Interfaces

    /// <summary>
    /// Extending IEquatable lets two criteria be compared, e.g. to find a duplicate in a list.
    /// ParseCriteriaString reports its outcome as a bool, and RxMatch exposes a regular expression
    /// match.
    /// </summary>
    public interface IFilterCriteria : IEquatable<IFilterCriteria>
    {
        Match RxMatch { get; }
        bool IsValid { get; }

        string CriteriaString { get; }
        /// <summary>
        /// Include and Excluded are separate settable flags, so the contract itself does not tie
        /// one to the other.
        /// </summary>
        bool Include { get; set; }
        bool Excluded { get; set; }
        string BasePattern { get; set; }

        bool ParseCriteriaString(string criteriaString);
        bool Matches(string value);
    }

    #endregion
}

namespace Brimelio.Manager.Common.WinClientUpdate
{
    #region Enumerated Types

    /// <summary>
    /// The TypeConverter attribute makes property grids and other TypeDescriptor users convert
    /// values through ExecutionLevelConverter.
    /// </summary>
    [Serializable(), TypeConverter(typeof(ExecutionLevelConverter))]
    public enum ExecutionLevel : int
    {
        /// <summary>
        /// AsLocalSystem is 0, so an unset level runs the update as the local system account.
        /// </summary>
        [Toolkit.EnumDisplay("As local system account", Description = "Execute the update within the local system account context.")]
        AsLocalSystem = 0,
        [Toolkit.EnumDisplay("As the logged-on user", Description = "Execute the update within the context of the currently logged-on user.")]
        AsLoggedOnUser,
        [Toolkit.EnumDisplay("As specifed account", Description = "Execute the update with the specfied logon credentials.")]
        AsSpecifiedAccount,
        // The secure agent's name for running in the logged-on user's session.
        Admin = AsLoggedOnUser,
    }

    /// <summary>
    /// Copy is 0 and is the default; Delete is 1 and Rename is 2, and FileOperationConverter
    /// handles conversion for TypeDescriptor users.
    /// </summary>
    [Serializable(), TypeConverter(typeof(FileOperationConverter))]
    public enum FileOperation : int
    {
        [Toolkit.EnumDisplay("Copy", Description = "Copy file to target path on the client.")]
        Copy = 0,
        [Toolkit.EnumDisplay("Delete", Description = "Delete file from the target path on the client.")]
        Delete,
        [Toolkit.EnumDisplay("Rename", Description = "Rename file on client source path to target path.")]
        Rename
    }
    #endregion
}
