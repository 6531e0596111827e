/*
 * Runs as a command-line helper that reads one JSON request from its arguments. It dispatches on
 * the request's Method field to a taldaRo instance, which handles Windows login checks, local
 * group creation and directory listings. It then writes one ResultsObject as JSON to standard
 * output. Main parses the request, applies an optional log level, fills the result for the chosen
 * method and serializes it. Each principal returned by the listing calls is turned into a
 * UserAccount by SetUserAccountValues. An exception escaping the dispatch instead produces an
 * error ResultsObject on standard output, and the process exits with code 160.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.DirectoryServices.AccountManagement;
using SysADM = System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using Brimelio.Manager.Logging;
using brimelio;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Security.Principal;
using System.DirectoryServices;
using System.Runtime.Serialization.Formatters;
using taldaRo;

namespace taldaRo
{
    class Program
    {
        public static int g_ExitCode = 0;
        /// <summary>
        /// Stores the code in g_ExitCode before ending the process, so the field holds the value
        /// that Environment.Exit reports. The only caller is Main's catch block, which passes 160;
        /// a successful run returns from Main without calling this.
        /// </summary>
        public static void ExitProgram(int exitCode)
        {
            g_ExitCode = exitCode;
            Environment.Exit(g_ExitCode);
        }

        /// <summary>
        /// Expects args to hold one JSON object, for example
        /// {"Method":"UserList","Parameters":{"Domain":"x"}}. Missing arguments or unparseable text
        /// end up in the catch block.
        /// </summary>
        static  void Main(string[] args)
        {
            // UTF-8 output keeps non-ASCII names intact in the serialized JSON for whatever
            // process reads standard output.
            Console.OutputEncoding = Encoding.UTF8;
            ResultsObject ro = new ResultsObject();
            Dictionary<string, string> roles = new Dictionary<string, string>();

            try
            {
                if (args != null && args.Length > 0)
                {
                    // Arguments are concatenated without separators, so a JSON object split by the
                    // shell into several arguments is rebuilt. For example, the two arguments
                    // {"Method": and "UserList"} become {"Method":"UserList"}, and any whitespace
                    // that only separated arguments is dropped.
                    var param = string.Join("", args);
                    dynamic argParams = JObject.Parse(param);

                    taldaRo h = new taldaRo();
                    var argList = args.ToList();
                   
                    string domainName = "";
                    string userName = "";
                    string password = "";
                    string samAccountName = "";
                    string groupName = "";
                    WindowsIdentity wi = null;

                    // LogLevel is optional. A value that does not convert to int is ignored by the
                    // empty catch, and the logger keeps its current level.
                    if (argParams.LogLevel != null)
                    {
                        try
                        {
                            var ll = (int)argParams.LogLevel;
                            // Clamps into the range 0..7 before the cast to Level, so 9 becomes 7
                            // and -2 becomes 0.
                            if (ll < 0) ll = 0;
                            if (ll > 7) ll = 7;

                            Log.SetLogLevel((Level)ll);
                        }
                        catch (Exception) { }
                    }

                    // Method names are matched case-sensitively. An unknown or missing Method
                    // falls to default, and an empty ResultsObject is still printed.
                    switch ((string)argParams.Method)
                    {
                        case "CheckLogin":
                            domainName = (string)argParams.Parameters.Domain;
                            userName = (string)argParams.Parameters.Name;
                            password = (string)argParams.Parameters.Password;

                            // A blank domain only changes the log text here; the same value is
                            // passed to GetWindowsIdentity unchanged.
                            if (String.IsNullOrWhiteSpace(domainName))
                            {
                                Log.LogMessage($"Checking NTLM login for: {userName}");
                            }
                            else
                            {
                                Log.LogMessage($"Checking NTLM login for: {domainName}\\{userName}");
                            }

                            // Only a null or empty user name takes the "Username not found"
                            // branch, and GetWindowsIdentity is not called in that case.
                            if (!String.IsNullOrEmpty(userName))
                            {
                                wi = h.GetWindowsIdentity(domainName, userName, password);

                                // Success needs a non-null identity that reports IsAuthenticated.
                                // Any other outcome gives the generic invalid-credentials message.
                                if (wi != null && wi.IsAuthenticated)
                                {
                                    ro.LoginValid = true;
                                   
                                    ro.CurrentUser.Domain = domainName;
                                    ro.CurrentUser.SamAccountName = userName;
                                    ro.CurrentUser.Name = wi.Name;
                                    // Sid is filled from the token's User, the user's own SID.
                                    ro.CurrentUser.Sid = wi.User.ToString();

                                    // Each of the three roles is checked only when both its Name
                                    // and Sid are non-blank. The flag becomes true when that Sid
                                    // string equals the Value of one of the token's group SIDs;
                                    // roles that are not checked keep their initial value.
                                    if (argParams.RoleAdmin != null)
                                    {
                                        if (!String.IsNullOrWhiteSpace((string)argParams.RoleAdmin.Default.Name))
                                        {
                                            if (!String.IsNullOrWhiteSpace((string)argParams.RoleAdmin.Default.Sid))
                                            {
                                                ro.CurrentUser.IsLocalAdmin = wi.Groups.Any(x => x.Value == (string)argParams.RoleAdmin.Default.Sid);
                                            }
                                        }

                                        if (!String.IsNullOrWhiteSpace((string)argParams.RoleAdmin.Admin.Name))
                                        {
                                            if (!String.IsNullOrWhiteSpace((string)argParams.RoleAdmin.Admin.Sid))
                                            {
                                                ro.CurrentUser.IsCertAdmin = wi.Groups.Any(x => x.Value == (string)argParams.RoleAdmin.Admin.Sid);
                                            }
                                        }

                                        if (!String.IsNullOrWhiteSpace((string)argParams.RoleAdmin.Tech.Name))
                                        {
                                            if (!String.IsNullOrWhiteSpace((string)argParams.RoleAdmin.Tech.Sid))
                                            {
                                                ro.CurrentUser.IsCertTech = wi.Groups.Any(x => x.Value == (string)argParams.RoleAdmin.Tech.Sid);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    ro.HasError = true;
                                    ro.Message = "Invalid Username and/or password";
                                    Log.LogWarning($"Login invalid for: {userName}");
                                }
                            }
                            else
                            {
                                ro.HasError = true;
                                ro.Message = "Username not found";
                                Log.LogWarning($"Username not found for: {userName}");
                            }

                            // Runs after both the success and failure branches, so a failed login
                            // also logs the current flag and user-field values.
                            Log.LogDebug($@"
HasError: {ro.HasError}
Message: {ro.Message}
IsLocalAdmin: {ro.CurrentUser.IsLocalAdmin}
IsCertAdmin: {ro.CurrentUser.IsCertAdmin}
IsCertTech: {ro.CurrentUser.IsCertTech}
SamAccountName: {ro.CurrentUser.SamAccountName}
Sid: {ro.CurrentUser.Sid}");

                            break;

                        case "CreateLocalUserGroup":
                            Log.LogMessage("Creating Local User Group...");
                            var name = (string)argParams.Parameters.Name;
                            var desc = (string)argParams.Parameters.Description;

                            // CreateLocalUserGroup reports failure through its return value, and
                            // LastErrorMsg becomes the result Message.
                            if (!h.CreateLocalUserGroup(name, desc))
                            {
                                ro.HasError = true;
                                ro.Message = h.LastErrorMsg;
                            }
                            break;

                        case "GroupList":
                            Log.LogMessage("Fetching Group List...");
                            domainName = (string)argParams.Parameters.Domain;

                            // Each principal is converted with only its Principal argument, so pc,
                            // roles and dc are null inside SetUserAccountValues.
                            foreach (var item in h.GetGroupList(domainName))
                            {
                                ro.GroupList.Add(SetUserAccountValues(item));
                            }
                            break;

                        case "GroupAndUserList":
                            Log.LogMessage("Fetching Group and User List...");
                            domainName = (string)argParams.Parameters.Domain;
                            foreach (var item in h.GetGroupAndUserList(domainName))
                            {
                                ro.GroupAndUserList.Add(SetUserAccountValues(item));
                            }
                            break;

                        case "TreeList":
                            Log.LogMessage("Fetching AD Tree List...");
                            // Parameters.Data is converted from a JSON array into a typed list
                            // before GetTreeList is called. Its return value replaces TreeList
                            // rather than being appended to it.
                            List<TreeListUser> data = argParams.Parameters.Data.ToObject(typeof(List<TreeListUser>));
                            ro.TreeList = h.GetTreeList(data);
                            break;

                        case "UserList":
                            Log.LogMessage("Fetching User List...");
                            domainName = (string)argParams.Parameters.Domain;
                            foreach (var item in h.GetUserList(domainName))
                            {
                                ro.UserList.Add(SetUserAccountValues(item));
                            }
                            break;

                        default:
                            break;
                    }

                    // JavaScriptSerializer writes the whole ResultsObject, including any error
                    // fields set above, as one JSON text with no trailing newline.
                    Console.Write(new JavaScriptSerializer().Serialize(ro));
                }
                else
                {
                    // Thrown so that a call without arguments produces the same JSON error output
                    // and exit code as any other failure.
                    throw new Exception("Arguments not found");
                }

            }
            catch (Exception ex)
            {
                // After logging, the caller receives a fresh result in which only HasError and
                // Message are set.
                Log.LogException(ex, true);
                
                Console.Write(new JavaScriptSerializer().Serialize(new ResultsObject
                {
                    HasError = true,
                    Message = ex.Message
                }));

                // Exit code 160 lets a caller distinguish failure from the normal exit code 0
                // without parsing the JSON.
                ExitProgram(160);
            }
        }

        /// <summary>
        /// Builds a UserAccount from a directory principal. Identity fields are always filled; for
        /// non-groups, local admin, role, domain admin and group membership data are added as well.
        /// When roles is null, the local admin test uses GetLocalAdminSid against pc instead of the
        /// role map.
        /// </summary>
        internal static UserAccount SetUserAccountValues(Principal p, PrincipalContext pc = null, Dictionary<string, string> roles = null, DirectoryContext dc = null)
        {
            taldaRo h = new taldaRo();
            UserAccount ua = new UserAccount();

            string domainAdminValue = "";
            ua.Description = p.Description;
            // Without a PrincipalContext the domain is recorded as the literal "unknown", which is
            // the case for every call from Main.
            ua.Domain = pc != null ? pc.Name : "unknown";
            ua.Name = p.Name;
            ua.SamAccountName = p.SamAccountName?.ToString();
            ua.Sid = p.Sid.ToString();

            // A principal that is neither a user nor a group leaves IsGroup at its initial value.
            if (p is UserPrincipal)
            {
                ua.IsGroup = false;
            }
            else if (p is GroupPrincipal)
            {
                ua.IsGroup = true;
            }

            if (!ua.IsGroup)
            {
                /*Local Admins*/
                try
                {
                    PrincipalContext MachineContext = new PrincipalContext(ContextType.Machine);
                    SysADM.IdentityType identType = SysADM.IdentityType.Sid;

                    // With a role map, keys are compared case-insensitively against three fixed
                    // group names, and each matching value is used as a group SID in the machine
                    // context. Keys that match none of the names are skipped. Each check catches
                    // its own exception, so one failing role does not prevent the others from
                    // being set.
                    if (roles != null)
                    {
                        foreach (var role in roles)
                        {
                            if (String.Compare(role.Key, "Administrators", true) == 0)
                            {
                                try
                                {
                                    Log.LogDebug($"Checking local Administrator group for: {ua.Name}");
                                    h.GetLocalAdminSid();
                                    UserPrincipal up = (UserPrincipal)p;
                                    ua.IsLocalAdmin = up.IsMemberOf(MachineContext, identType, role.Value);
                                }
                                catch (Exception) { }
                            }

                            if (String.Compare(role.Key, "telveNia Cert Manager Administrators", true) == 0)
                            {
                                try
                                {
                                    Log.LogDebug($"Checking Cert Manager Administrator group for: {ua.Name}");
                                    ua.IsCertAdmin = p.IsMemberOf(MachineContext, identType, role.Value);
                                }
                                catch (Exception) { }
                            }

                            if (String.Compare(role.Key, "telveNia Cert Manager Technicians", true) == 0)
                            {
                                try
                                {
                                    Log.LogDebug($"Checking Cert Manager Technician group for: {ua.Name}");
                                    ua.IsCertTech = p.IsMemberOf(MachineContext, identType, role.Value);
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                    else
                    {
                        // Without a role map, local admin membership is tested against the SID
                        // from GetLocalAdminSid using pc as given, which is null for calls from
                        // Main.
                        ua.IsLocalAdmin = p.IsMemberOf(pc, identType, h.GetLocalAdminSid());
                    }

                }
                catch (Exception exLocalAdmin)
                {
                    // Any failure outside the per-role catches, such as creating the machine
                    // context, is logged and counted as not a local admin.
                    Log.LogException(exLocalAdmin, true);
                    ua.IsLocalAdmin = false;
                }

                try
                {
                    IdentityType idType = SysADM.IdentityType.SamAccountName;

                    // The domain admin group SID is built only for domain principals, by appending
                    // the well-known relative ID 512 to the domain SID; for example,
                    // S-1-5-21-1-2-3 becomes S-1-5-21-1-2-3-512. For other principals,
                    // domainAdminValue stays empty.
                    if (!ua.IsGroup && p.ContextType == ContextType.Domain)
                    {
                        Log.LogDebug($"Checking Domain Sid for: {ua.Name}");
                        domainAdminValue = h.GetDomainAdminSid(dc) + "-512";
                    }

                    Log.LogDebug($"Checking Domain Admin role for: {ua.Name}");
                    ua.IsDomainAdmin = p.IsMemberOf(pc, idType, domainAdminValue);
                }
                catch (Exception exDomainAdmin)
                {
                    // A failed membership query is logged only at debug level and sets
                    // IsDomainAdmin to false, but the group scan below can still set it to true.
                    Log.LogDebug(exDomainAdmin.ToString());
                    ua.IsDomainAdmin = false;
                }

                // The result of GetGroups is enumerated twice: once by Count and once by the loop.
                var groupTest = p.GetGroups();

                // IsMemberOfGroup is assigned only when at least one group is returned; with none,
                // it keeps its initial value.
                if (groupTest.Count() > 0)
                {
                    ua.IsMemberOfGroup = groupTest.Count() > 0;

                    foreach (var gr in groupTest)
                    {
                        GroupInfo g = new GroupInfo()
                        {
                            Description = gr.Description,
                            Guid = gr.Guid.ToString(),
                            Name = gr.Name,
                            SamAccountName = gr.SamAccountName,
                            Sid = gr.Sid.ToString()
                        };

                        Log.LogDebug($"Group Info: {g.Name} | {g.SamAccountName} | {g.Sid}");

                        ua.GroupList.Add(g);

                        // Fallback for the domain admin flag: a group whose Sid string equals the
                        // built value, such as S-1-5-21-1-2-3-512, sets IsDomainAdmin. The check
                        // is skipped once the flag is already true, and it never runs for
                        // non-domain principals, whose value is empty.
                        if (!String.IsNullOrWhiteSpace(domainAdminValue))
                        {
                            if (g.Sid != null && !ua.IsDomainAdmin)
                            {
                                if (g.Sid.Equals(domainAdminValue))
                                {
                                    ua.IsDomainAdmin = true;
                                }
                            }
                        }
                    }
                }
            }
            // Groups reach this return with only the identity fields and IsGroup filled.
            return ua;
        }
    }
}
