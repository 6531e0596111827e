/*
 * Declares the SID account kinds as an enum, numbered from 1 upward in declaration order. It also
 * declares a delegate type that takes a JSON-RPC request with an untyped context object and
 * returns a JsonRpcException.
 */
using System;
using System.ServiceModel;
using Newtonsoft.Json;

namespace Brimelio.Manager.Server.AccessControl
{
    /* https://msdn.microsoft.com/en-us/library/windows/desktop/aa379601%28v=vs.85%29.aspx */
    public enum SID_NAME_USE
    {
        /* A user SID. */
        SidTypeUser = 1,
        /* A group SID. */
        SidTypeGroup,
        /* A domain SID. */
        SidTypeDomain,
        /* An alias SID, defined within a security database.
         * For instance BUILTIN\Administrators.
         * */
        SidTypeAlias,
        /* A SID of a well-known group. */
        SidTypeWellKnownGroup,
        /* A SID of a user account that has been deleted from its domain. */
        SidTypeDeletedAccount,
        /* A SID that is invalid. */
        SidTypeInvalid,
        /* A SID whose type is unknown. */
        SidTypeUnknown,
        /* A SID of a computer. */
        SidTypeComputer,
    };
}
namespace Brimelio.Manager.Server.JsonRpc.Lib
{
    /// <summary>
    /// The return type lets a handler hand back an exception value instead of throwing it.
    /// </summary>
    public delegate JsonRpcException PreProcessHandler(JsonRequest request, Object context);
}
