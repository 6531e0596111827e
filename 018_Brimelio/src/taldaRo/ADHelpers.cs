using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Diagnostics;                       // Process, etc...
using System.Reflection;                        // MethodBase, Assembly, Assembly Name
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;             // For cert stuff
using System.Text.RegularExpressions;           // Regular Expressions

using System.IO;                                // Path
using System.IO.Compression;                    // GZip
using System.Security.Principal;                // WindowsIdentity
using System.Security.Permissions;              // Allow stuff

using System.Threading;                         // Thread
using System.Threading.Tasks;                   // Task<>

using System.DirectoryServices;                 // DirectorySearcher, DirectoryEntry
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory; // Domain, DirectoryContext

using Microsoft.Win32;                          // Registry

using Newtonsoft.Json;

using Brimelio.Manager.Logging;

namespace taldaRo
{
    /// <summary>
    /// Provides active directory user info struct
    /// </summary>
    public class ADUserInfo
    {
        /// <summary>
        /// Plain data holder: every property may be null or empty, and ToString skips whichever
        /// parts are blank.
        /// </summary>
        public string               SamAccountName          { get; set; }
        public string               DomainName              { get; set; }
        public string               DisplayName             { get; set; }
        public string               FullName                { get; set; }
        public string               AdsPath                 { get; set; }

        /// <summary>
        /// Builds "DOMAIN\sam (name)", preferring FullName over DisplayName; e.g. DomainName
        /// "corp.local", SamAccountName "jdoe", DisplayName "John Doe" gives "corp.local\jdoe (John
        /// Doe)". With every field blank the result is an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder userInfo = new StringBuilder();

            if (!String.IsNullOrWhiteSpace(DomainName))
                userInfo.AppendFormat("{0}\\", DomainName);

            if (!String.IsNullOrWhiteSpace(SamAccountName))
                userInfo.Append(SamAccountName);

            if (!String.IsNullOrWhiteSpace(FullName))
                userInfo.AppendFormat(" ({0})", FullName);
            else if (!String.IsNullOrWhiteSpace(DisplayName))
                userInfo.AppendFormat(" ({0})", DisplayName);

            return userInfo.ToString();
        }
    }


    /// <summary>
    /// Provides helper methods for Active Directory functions
    /// </summary>
    public class ADHelper
    {
        public const String CN_PREFIX = "CN=";
        public const String OU_PREFIX = "OU=";
        private const String CN_USERS = "CN=Users";
        
        /// <summary>
        /// Gets the full FQDN for the domain
        /// </summary>
        /// <param name="domainName">Domain name</param>
        /// <returns>The FQDN for the domain, an empty string if domain not found.</returns>
        public static String GetFullDomainName(String domainName = null)
        {
            // Three outcomes: the resolved dotted name on success, "" when the directory reports
            // no such domain, and the input name unchanged on any other failure.
            try
            {
                // Null, empty or whitespace input falls back to the current user's domain, so the
                // default parameter means "my domain".
                if (String.IsNullOrWhiteSpace(domainName))
                    domainName  = Environment.UserDomainName;

                // Get domain context using AD context type 'Domain'
                DirectoryContext context    = new DirectoryContext(DirectoryContextType.Domain, domainName);
                Domain domain               = Domain.GetDomain(context);

                // A missing or blank resolved name falls through to return the input (or
                // environment) name rather than "".
                if (domain != null && !String.IsNullOrWhiteSpace(domain.Name))
                    return domain.Name;
            }
            catch (ActiveDirectoryObjectNotFoundException)
            {
                // This exception occurs if the domain name cannot be found
                // - Simply return an empty string in this case
                return "";
            }
            catch (Exception ex)
            {
                // Any other failure is logged with its call stack and the unresolved name is
                // returned, so callers cannot tell it apart from success by the return value
                // alone.
                Log.LogException(ex, true, "Domain Name: '{0}'", domainName);
            }

            // Unable to get domain name
            return domainName;
        }


        /// <summary>
        /// Gets LDAP path for specified domain
        /// </summary>
        /// <param name="domainName">Domain name</param>
        /// <returns>LDAP path of the domain or null if it cannot be determined</returns>
        public static String GetLdapDomainPath(String domainName = null)
        {
            // Stays null when resolution yields no name; callers pass this straight into
            // DirectoryEntry.
            String ldapDomainPath = null;

            try
            {
                // GetFullDomainName may return "" or the raw input; Domain.GetDomain then fails
                // for an unknown domain, and only DirectoryServicesCOMException is caught here, so
                // other exception types reach the caller.
                Domain domain = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, GetFullDomainName(domainName)));
                if (domain != null && !String.IsNullOrWhiteSpace(domain.Name))
                {
                    // Create 'LDAP://' path for domain
                    ldapDomainPath = "LDAP://DC=" + String.Join(",DC=", domain.Name.Split('.'));
                }
            }
            catch (DirectoryServicesCOMException ex)
            {
                Log.LogException(ex, true, "Domain Name: '{0}'", domainName);
            }

            return ldapDomainPath;
        }


        /// <summary>
        /// Parses the specified LDAP path for the corresponding domain name
        /// or empty string if parsing fails.
        /// </summary>
        /// <param name="ldapPath">LDAP path containing 'DC=' segments</param>
        /// <returns>Dotted domain name</returns>
        public static String ParseLdapDomainName(String ldapPath)
        {
            // Word characters and '-' are taken, so "DC=my-corp" contributes "my-corp".
            Regex reg = new Regex(@"DC=(?<dc_value>[\w-]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            if (!String.IsNullOrWhiteSpace(ldapPath))
            {
                MatchCollection matches = reg.Matches(ldapPath);
                if (matches != null && matches.Count > 0)
                    return matches.Cast<Match>()
                                    .Select(m => m.Groups["dc_value"].Value)
                                    .Aggregate((w, n) => w + '.' + n);
            }
            
            // No path or no DC segment gives "" rather than null.
            return "";
        }


        /// <summary>
        /// Returns directory entries for person-category user objects that carry both
        /// samaccountname and displayname, or null on failure.
        /// </summary>
        public static IEnumerable<DirectoryEntry> GetUsersDirectoryEntries(String domainName = null)
        {
            try
            {
                // A null LDAP path from GetLdapDomainPath lets DirectoryEntry bind to its default
                // root rather than a named domain.
                using (DirectoryEntry     domainRootDirectoryEntry        = new DirectoryEntry(GetLdapDomainPath(domainName)))
                {
                    using (DirectorySearcher directorySearcher            = new DirectorySearcher(domainRootDirectoryEntry))
                    {
                        // objectCategory=person together with objectClass=user leaves out computer
                        // accounts, which also have objectClass user.
                        directorySearcher.Filter = @"(&(objectClass=user)(objectCategory=person))";
                        directorySearcher.PropertiesToLoad.Add(@"samaccountname");
                        directorySearcher.PropertiesToLoad.Add(@"displayname");

                        // The page size is set so that results beyond the first 1000 come back in
                        // pages.
                        directorySearcher.PageSize = 1000;
                        SearchResultCollection  directorySearchResults        = directorySearcher.FindAll();

                        // The returned sequence is lazy: it is enumerated only after the using
                        // blocks have disposed the searcher and the root entry.
                        if (directorySearchResults != null)
                            return directorySearchResults.Cast<SearchResult>()
                                                        .Where(r => r != null && r.Properties.Contains("samaccountname") && r.Properties.Contains("displayname"))
                                                        .Select(r => r.GetDirectoryEntry());
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }

            return null;
        }


        /// <summary>
        /// Same search as GetUsersDirectoryEntries, projected into ADUserInfo; FullName is never
        /// set here.
        /// </summary>
        public static IEnumerable<ADUserInfo> GetADUsersInfo(String domainName = null)
        {
            try
            {
                using (DirectoryEntry     domainRootDirectoryEntry        = new DirectoryEntry(GetLdapDomainPath(domainName)))
                {
                    using (DirectorySearcher directorySearcher            = new DirectorySearcher(domainRootDirectoryEntry))
                    {
                        directorySearcher.Filter = @"(&(objectClass=user)(objectCategory=person))";
                        directorySearcher.PropertiesToLoad.Add(@"samaccountname");
                        directorySearcher.PropertiesToLoad.Add(@"displayname");

                        directorySearcher.PageSize = 1000;
                        SearchResultCollection  directorySearchResults        = directorySearcher.FindAll();

                        // As above, enumeration is deferred until after disposal, so exceptions
                        // from reading results occur outside this try block and are not logged.
                        if (directorySearchResults != null)
                            return directorySearchResults.Cast<SearchResult>()
                                                        .Where(r => r != null && r.Properties.Contains("samaccountname") && r.Properties.Contains("displayname"))
                                                        .Select(r => new ADUserInfo() {
                                                            DomainName          = ADHelper.ParseLdapDomainName(r.Properties["ADsPath"][0].ToString()),
                                                            AdsPath             = r.Properties["ADsPath"][0].ToString(),
                                                            SamAccountName      = r.Properties["samaccountname"][0].ToString(),
                                                            DisplayName         = r.Properties["displayname"][0].ToString()
                                                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }

            return null;
        }


        /// <summary>
        /// Returns every user principal in the domain as a list (materialised, so it survives this
        /// call), or null on failure.
        /// </summary>
        public static List<Principal>  EnumerateAdUsers(String domainName)
        {
            try
            {
                // Resolves to the dotted domain name; "" or the raw input is passed on unchanged
                // when resolution fails.
                String domainPrefix = GetFullDomainName(domainName);
                
                PrincipalContext adDomain            = new PrincipalContext(ContextType.Domain, domainPrefix);
                // The "*" wildcard on SamAccountName matches any user that has one, i.e. all
                // users.
                PrincipalSearcher searcher           = new PrincipalSearcher(new UserPrincipal(adDomain) { SamAccountName = "*" });

                PrincipalSearchResult<Principal> members  = searcher.FindAll();                
                return members.ToList();
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to enumerate all domain users.");
            }

            return null;
        }


        /// <summary>
        /// Returns every group principal in the domain, or null on failure.
        /// </summary>
        public static List<Principal> EnumerateAdGroups(String domainName)
        {
            try
            {
                String domainPrefix = GetFullDomainName(domainName);

                PrincipalContext adDomain           = new PrincipalContext(ContextType.Domain, domainPrefix);
                PrincipalSearcher searcher          = new PrincipalSearcher(new GroupPrincipal(adDomain));

                PrincipalSearchResult<Principal> members = searcher.FindAll();
                return members.ToList();
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to enumerate all domain groups.");
            }

            return null;
        }


        /// <summary>
        /// Returns groups first and then users in one list, or null if either search fails.
        /// </summary>
        public static List<Principal> EnumerateAdGroupsAndUsers(String domainName)
        {
            try
            {
                String domainPrefix = GetFullDomainName(domainName);

                PrincipalContext adDomain           = new PrincipalContext(ContextType.Domain, domainPrefix);

                // Enumerate all groups
                PrincipalSearcher searcher          = new PrincipalSearcher(new GroupPrincipal(adDomain));
                PrincipalSearchResult<Principal> groups  = searcher.FindAll();

                // Enumerate all users
                searcher                            = new PrincipalSearcher(new UserPrincipal(adDomain) { SamAccountName = "*" });
                PrincipalSearchResult<Principal> users  = searcher.FindAll();

                // Return combined result
                return groups.Concat(users).ToList();;
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to enumerate all domain groups and users.");
            }

            return null;
        }


        /// <summary>
        /// Checks for existences of a computer account.
        /// </summary>
        /// <param name="computerName">Computer name without the 'CN=' and without the following path segments</param>
        /// <param name="domainName">Concanical domain name</param>
        /// <returns>True if the specified computer account exists, false otherwise.</returns>
        public static Boolean ComputerAccountExists(String computerName, String domainName)
        {
            // Only null and empty are rejected; whitespace names get as far as the search.
            if (String.IsNullOrEmpty(computerName))
                throw new ArgumentException(@"Invalid computer name provided.", @"computerName");

            // The parameter name in the exception is "domain", not "domainName".
            if (String.IsNullOrEmpty(domainName))
                throw new ArgumentException(@"Invalid domain name provided.", @"domain");

            try
            {
                // Runs with the current process credentials; DeleteComputerAccount and
                // MoveComputerToOU take explicit ones.
                DirectoryContext        adContext   = new DirectoryContext(DirectoryContextType.Domain, domainName);

                using (DirectoryEntry   domainRoot      = Domain.GetDomain(adContext).GetDirectoryEntry())
                using (DirectorySearcher searcher       = new DirectorySearcher(domainRoot, "(&(objectCategory=computer)(" + CN_PREFIX + computerName + "))"))
                {

                    // FindOne returns only the first match when several objects share the CN.
                    SearchResult            account         = searcher.FindOne();

                    if (account != null)
                    {
                        using (DirectoryEntry adObject      = account.GetDirectoryEntry())
                        {

                            if (adObject != null)
                                return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Lookup errors are logged and reported as "does not exist", so false does not
                // prove absence.
                Log.LogException(ex, true);
            }

            // Unable to locate corresponding computer account
            return false;
        }


        /// <summary>
        /// Deletes a computer account for the specified computer from Active Directory
        /// </summary>
        /// <param name="computerName">Computer name without the 'CN=' and without the following path segments</param>
        /// <param name="domain">Concanical domain name</param>
        /// <param name="username">Administrator username with enough privileges to remove a computer account</param>
        /// <param name="password">Password for the specified Administrator account</param>
        /// <returns>True if account successfully deleted, false otherwise.</returns>
        public static Boolean DeleteComputerAccount(String computerName, String domain, String username, String password)
        {
            // All four arguments must be non-empty; each failure throws before the directory is
            // contacted.
            if (String.IsNullOrEmpty(computerName))
                throw new ArgumentException(@"Invalid computer name provided.", @"computerName");

            if (String.IsNullOrEmpty(domain))
                throw new ArgumentException(@"Invalid domain name provided.", @"domain");

            if (String.IsNullOrEmpty(username))
                throw new ArgumentException(@"Invalid user name provided.", @"username");

            if (String.IsNullOrEmpty(password))
                throw new ArgumentException(@"Invalid password provided.", @"password");

            try
            {
                // These credentials are used both to locate the domain and for the delete.
                DirectoryContext adContext = new DirectoryContext(DirectoryContextType.Domain, domain, username, password);

                using (DirectoryEntry   domainRoot      = Domain.GetDomain(adContext).GetDirectoryEntry())
                using (DirectorySearcher searcher       = new DirectorySearcher(domainRoot, "(&(objectCategory=computer)(" + CN_PREFIX + computerName + "))"))
                {

                    // Matches any computer object whose CN equals the name; the first match found
                    // is the one deleted.
                    SearchResult account = searcher.FindOne();

                    // Confirm account exists
                    if (account != null)
                    {
                        // DeleteTree removes the object together with any children it has.
                        using (DirectoryEntry adObject = account.GetDirectoryEntry())
                        {

                            // Delete account
                            adObject.DeleteTree();
                        }
                    }
                }

                // Also reached when no account matched, so true means "not present afterwards",
                // not "something was deleted".
                return true;
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                // Rethrowing with "throw ex" resets the stack trace to this frame; the logged copy
                // keeps the original.
                throw ex;
            }
        }


        /// <summary>
        /// Parses the specified OU path and finds the deepest OU matching
        /// its OU segments, starting below the domain root.
        /// </summary>
        /// <param name="domainEntry">The parent domain to search</param>
        /// <param name="ouPath">OU path that needs to be searched from the domain root</param>
        /// <returns>The deepest matching OU or null if any segment is not found</returns>
        public static DirectoryEntry ParseOuPath(DirectoryEntry domainEntry, String ouPath)
        {
            // Matches any string containing at least one "OU=" followed by a non-comma character;
            // anything else returns null before searching.
            Regex OUMatcher = new Regex(@".*(OU=[^,]+,*)+.*");
            // Stays null only if no segment is processed, which the match check above rules out.
            DirectoryEntry deepestOU = null;

            // A null or empty path or one without an OU segment gives null.
            if (String.IsNullOrEmpty(ouPath) || !OUMatcher.IsMatch(ouPath))
                return null;

            // The caller owns domainEntry; the searcher does not dispose it.
            using (DirectorySearcher searcher = new DirectorySearcher(domainEntry))
            {
                // Split the path by commas
                String[] pathSegmentsOut = ouPath.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                // Leave only the OU segments
                IEnumerable<String> outPathSegments = pathSegmentsOut.Where(s =>
                {
                    // StartsWith is case sensitive and sees the segment before trimming, so "ou=x"
                    // or " OU=x" (after ", ") is dropped from the walk.
                    return s.StartsWith(OU_PREFIX);
                });

                // Search from the top-most OU downwards
                IEnumerable<String> pathSegmentsIn = outPathSegments.Reverse();

                // Find last OU in sub-tree, if any
                foreach (String subPath in pathSegmentsIn)
                {
                    // Apply filter to exclude any '(' or ')' that might exist
                    String subOuPath = subPath.Trim('(', ')');

                    // If missing, make sure the path started with 'OU='
                    if (!subOuPath.StartsWith(OU_PREFIX))
                        subOuPath = subOuPath.Insert(0, OU_PREFIX);

                    // Set searcher's filter
                    // Can't stack the filters because the search is hierarchical
                    searcher.Filter = subOuPath;
                    
                    // The searcher's default scope is subtree, so each step can match an OU at any
                    // depth below the current root, not only a direct child.
                    SearchResult nextOU = searcher.FindOne();
                    if (nextOU != null)
                    {
                        // Earlier intermediate entries are replaced without being disposed; only
                        // the returned one is the caller's to dispose.
                        deepestOU = nextOU.GetDirectoryEntry();

                        // Continue searching below the found OU
                        searcher.SearchRoot = deepestOU;
                    }
                    else
                    {
                        // One missing segment fails the whole path even if deeper ones would
                        // match.
                        return null;
                    }
                }
                
                return deepestOU;        
            }
        }


        /// <summary>
        /// Moves a computer account for the specified computer to the specified OU
        /// </summary>
        /// <param name="computerName">Computer name without the 'CN=' and without the following path segments</param>
        /// <param name="domain">Concanical domain name</param>
        /// <param name="destOuPath">Path to relocate the computer to, without the 'OU=' (e.g. "Machines\OU=Local Admin Test")</param>
        /// <param name="username">Administrator username with enough privileges to move computer to specified location</param>
        /// <param name="password">Password for the specified Administrator account</param>
        /// <returns>True if account successfully moved, false otherwise.</returns>
        public static Boolean MoveComputerToOU(String computerName, String domain, String destOuPath, String username, String password)
        {
            // Local aliases of the class prefixes; they hold the same values.
            const String CN_COMPUTER_PREFIX = CN_PREFIX;
            const String OU_OU_PREFIX = OU_PREFIX;

            if (String.IsNullOrEmpty(computerName))
                throw new ArgumentException(@"Invalid computer name provided.", @"computerName");

            if (String.IsNullOrEmpty(domain))
                throw new ArgumentException(@"Invalid domain name provided.", @"domain");

            // This re-tests domain, so an empty destOuPath passes here and is only caught by the
            // regex check in ParseOuPath; a null one throws at Trim below.
            if (String.IsNullOrEmpty(domain))
                throw new ArgumentException(@"Invalid OU name provided.", @"newOu");

            if (String.IsNullOrEmpty(username))
                throw new ArgumentException(@"Invalid user name provided.", @"username");

            if (String.IsNullOrEmpty(password))
                throw new ArgumentException(@"Invalid password provided.", @"password");

            try
            {
                // Fix path (sometimes has extra chars)
                destOuPath = destOuPath.Trim(' ', '(', ')');
                
                // Make sure portion starts with OU=
                if (!destOuPath.StartsWith(OU_OU_PREFIX))
                    destOuPath = destOuPath.Insert(0, OU_OU_PREFIX);
                                
                // Connect to the domain
                DirectoryContext adContext = new DirectoryContext(DirectoryContextType.Domain, domain, username, password);

                // Both entries are disposed on return; ParseOuPath's result is owned here.
                using (DirectoryEntry domainRootDirectoryEntry = Domain.GetDomain(adContext).GetDirectoryEntry())
                using (DirectoryEntry destOuDirectoryEntry = ADHelper.ParseOuPath(domainRootDirectoryEntry, destOuPath))
                {
                    // A missing OU returns false instead of throwing, and the warning is only sent
                    // to syslog.
                    if (destOuDirectoryEntry == null)
                    {
                        Log.LogWarning("Could not locate OU '{0}'.", destOuPath);
                        return false;
                    }
                                    
                    using (DirectorySearcher searcher = new DirectorySearcher(domainRootDirectoryEntry))
                    {
                        // Fix computer path (sometimes has extra chars)
                        computerName = computerName.Trim(' ', '(', ')');

                        // Make sure portion starts with CN=
                        searcher.Filter = !computerName.StartsWith(CN_COMPUTER_PREFIX) ? computerName.Insert(0, CN_COMPUTER_PREFIX) : computerName;
                                                
                        SearchResult account = searcher.FindOne();
                        if (account == null) {
                            // No matching account: false and no log, the same result as "already
                            // in place".
                            return false;
                        }

                        using (DirectoryEntry adComputerObject = account.GetDirectoryEntry())
                        {
                            // Move the account to a new OU
                            if (!adComputerObject.Parent.Path.Equals(destOuDirectoryEntry.Path))
                            {
                                adComputerObject.MoveTo(destOuDirectoryEntry);
                                return true;
                            } 
                            else
                            {
                                // False here means the computer is already in the destination OU.
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are not logged here, unlike the other methods; "throw ex" resets the
                // stack trace.
                throw ex;
            }
        }
    }
}
