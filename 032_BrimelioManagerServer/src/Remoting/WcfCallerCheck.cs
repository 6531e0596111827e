using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common.Security;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.AccessControl;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Remoting
{
    /// <summary>
    /// Stands in for WCF's own caller check when WcfSecurityMode is None (Mono's WCF lacks
    /// TransportWithMessageCredential and never calls a ServiceAuthorizationManager). Before each
    /// operation: a caller that sent a user name (WcfCallerCredentials header) must pass the machine's
    /// account check and hold the operation through TzServiceAuthPolicy's roles and privileges; a
    /// caller that sent none is the local process at the other end of the loopback connection, let in
    /// only when it runs as the system account, and carries the LocalSystem identity (as on Windows).
    /// The operation then runs under the service's own identity, as TzPermissionsPrincipalStore does
    /// without a caller context; the checked caller is handed on as Caller (and CallerSid), which the
    /// server reads where it names the caller.
    /// </summary>
    public class WcfCallerCheck : IServiceBehavior
    {
        private const string ACTION_PREFIX = "http://vendor.example/Brimelio.Manager.Remoting/";

        /// <summary>
        /// The caller the check let in for the current operation (kept with its OperationContext, which
        /// the server's jobs take along); null outside a checked call.
        /// </summary>
        public static IIdentity Caller => OperationContext.Current?.Extensions.Find<CheckedCaller>()?.Identity;

        /// <summary>The SID of Caller.</summary>
        public static string CallerSid => OperationContext.Current?.Extensions.Find<CheckedCaller>()?.Sid;

        private class CheckedCaller : IExtension<OperationContext>
        {
            public IIdentity Identity;
            public string Sid;
            public void Attach(OperationContext owner) { }
            public void Detach(OperationContext owner) { }
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher cd in serviceHostBase.ChannelDispatchers)
                foreach (EndpointDispatcher ed in cd.Endpoints)
                    foreach (DispatchOperation op in ed.DispatchRuntime.Operations)
                        op.Invoker = new CheckingInvoker(op.Invoker);
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
            Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) { }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) { }

        /// <summary>Null when the caller may invoke the operation, else the reason it may not.</summary>
        public static string Check(OperationContext context)
        {
            MessageHeaders headers = context.IncomingMessageHeaders;
            int i = headers.FindHeader(WcfCallerCredentials.HEADER_NAME, WcfCallerCredentials.HEADER_NAMESPACE);
            string action = headers.Action;

            if (i < 0)
            {
                // No credentials: only the system account of this machine, seen across loopback.
                int uid = PeerUid(context);
                if (uid != 0)
                    return $"Access denied. The caller (uid {uid}) sent no credentials.";
                context.Extensions.Add(new CheckedCaller { Identity = new GenericIdentity(@"NT AUTHORITY\SYSTEM"), Sid = TzPermissionsPrincipal.LocalSystemSid.UID });
                return null;
            }

            string[] creds = headers.GetHeader<string[]>(i);
            string username = creds.Length > 0 ? creds[0] : "";
            string password = creds.Length > 1 ? creds[1] : "";

            using (var machine = new PrincipalContext(ContextType.Machine))
            {
                if (!machine.ValidateCredentials(username, password))
                    return $"Access denied. Unknown user name or bad password for \"{username}\".";

                using (UserPrincipal user = UserPrincipal.FindByIdentity(machine, username))
                {
                    var userSid = new TzSecurityId(user.Sid.Value);
                    var groupSids = user.GetGroups().Select(g => new TzSecurityId(g.Sid.Value)).ToArray();

                    // The roles TzPermissionsPrincipal.EnsureRoles gathers from a Windows token.
                    var roles = new HashSet<TzSecurityId>();
                    if (DAOAccessControl.RoleExists(userSid)) roles.Add(userSid);
                    roles.AddRange(DAOAccessControl.GetAuthorizedRoleGroupSids(groupSids) ?? new List<TzSecurityId>());
                    if (groupSids.Any(g => g.UID == TzPermissionsPrincipal.LocalAdminsSid.UID)) roles.Add(TzPermissionsPrincipal.LocalAdminsSid);

                    int rootGroupId = roles.Count == 0 ? -1 : (DAOAccessControl.GetRootGroupInfo(roles.ToArray())?.RootGroupId ?? 0);

                    // Only IRemoteServer's operations are granted by privileges; the per-call service
                    // admits the system account alone, as TzServiceAuthManager does.
                    var allowed = TzServiceAuthPolicy.GetAllowedOpList(user.Sid, false, roles.ToList(), rootGroupId, username);
                    if (!allowed.Contains(action))
                        return $"Access denied. User \"{username}\" may not call {action.Replace(ACTION_PREFIX, "")}.";

                    // Signing in makes the next call read the privileges afresh, as RemoteServer.Authorize does.
                    if (action.EndsWith("/Authorize")) TzServiceAuthPolicy.RemoveAuthorizedOpCache(user.Sid);
                    context.Extensions.Add(new CheckedCaller { Identity = new GenericIdentity(Environment.MachineName + "\\" + user.SamAccountName), Sid = user.Sid.Value });
                    return null;
                }
            }
        }

        /// <summary>
        /// The account (uid) of the local process at the other end of the caller's TCP connection,
        /// read from the kernel's socket tables; -1 when it is not a loopback connection of this machine.
        /// </summary>
        private static int PeerUid(OperationContext context)
        {
            try
            {
                // Mono hands out no RemoteEndpointMessageProperty on net.tcp: the connection's
                // socket is found behind the channel (or the request context of a per-call channel).
                var socket = FindSocket(context.RequestContext, 0, new HashSet<object>())
                    ?? FindSocket(System.Runtime.Remoting.RemotingServices.IsTransparentProxy(context.Channel)
                        ? System.Runtime.Remoting.RemotingServices.GetRealProxy(context.Channel) : (object)context.Channel, 0, new HashSet<object>());
                var remote = socket?.RemoteEndPoint as IPEndPoint;
                var local = socket?.LocalEndPoint as IPEndPoint;
                if (remote == null || local == null || !IPAddress.IsLoopback(remote.Address)) return -1;

                foreach (string table in new[] { "/proc/net/tcp", "/proc/net/tcp6" })
                {
                    if (!File.Exists(table)) continue;
                    foreach (string line in File.ReadLines(table).Skip(1))
                    {
                        // sl local_address rem_address st tx:rx tr:when retrnsmt uid ...
                        string[] f = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (f.Length > 7 && Convert.ToInt32(f[1].Split(':')[1], 16) == remote.Port
                            && Convert.ToInt32(f[2].Split(':')[1], 16) == local.Port)
                            return int.Parse(f[7]);
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, false);
            }
            return -1;
        }

        private static System.Net.Sockets.Socket FindSocket(object o, int depth, HashSet<object> seen)
        {
            if (o == null || depth > 8 || o is string || o.GetType().IsPrimitive || !seen.Add(o)) return null;
            if (o is System.Net.Sockets.Socket s) return s.Connected ? s : null;
            for (Type t = o.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // The dispatcher leads to the listening socket, not the caller's.
                    if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.Name == "dispatcher" || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    var found = FindSocket(f.GetValue(o), depth + 1, seen);
                    if (found != null) return found;
                }
            }
            return null;
        }

        private class CheckingInvoker : IOperationInvoker
        {
            private readonly IOperationInvoker inner;

            public CheckingInvoker(IOperationInvoker inner) { this.inner = inner; }

            public object[] AllocateInputs() => inner.AllocateInputs();

            public object Invoke(object instance, object[] inputs, out object[] outputs)
            {
                string denied = Check(OperationContext.Current);
                if (denied != null)
                {
                    ServerLog.LogError(denied);
                    // Mono's dispatcher turns only exceptions of the invoked method, which reach it
                    // wrapped like this, into a fault for the caller.
                    throw new TargetInvocationException(new FaultException(denied));
                }
                return inner.Invoke(instance, inputs, out outputs);
            }

            public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
                => inner.InvokeBegin(instance, inputs, callback, state);

            public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
                => inner.InvokeEnd(instance, out outputs, result);

            public bool IsSynchronous => inner.IsSynchronous;
        }
    }
}
