using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.DirectoryServices.AccountManagement;
#if UAC_MANIFEST
using System.Security.Principal;
#endif /// UAC_MANIFEST
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Toolkit {
  /// <summary>
  /// Class to hold some basic Active Directory user information.
  /// </summary>
  public class ADUserInfo {
    /// <summary>
    /// Gets or sets the Security Account Manager (SAM) account name (aka. short
    /// username) on Active Directory.
    /// </summary>
    public string SamAccountName {
      get; set;
    }

    /// <summary>
    /// Gets or sets the name of the domain that the user is assigned to.
    /// </summary>
    public string DomainName {
      get; set;
    }

    /// <summary>
    /// Gets or sets the name of the user as it is defined in Active Directory.
    /// </summary>
    public string DisplayName {
      get; set;
    }

    /// <summary>
    /// Gets or sets the full name (ie. first and last name) of the user.
    /// </summary>
    public string FullName {
      get; set;
    }

    /// <summary>
    /// Gets or sets the ActiveDirectory path of the user.
    /// </summary>
    public string AdsPath {
      get; set;
    }

    public override string ToString() {
      StringBuilder s = new StringBuilder();

      if (!DomainName.IsEmpty())
        s.AppendFormat("{0}\\", DomainName);

      if (!SamAccountName.IsEmpty())
        s.Append(SamAccountName);

      if (!FullName.IsEmpty())
        s.AppendFormat(" ({0})", FullName);
      else if (!DisplayName.IsEmpty())
        s.AppendFormat(" ({0})", DisplayName);

      return s.ToString();
    }
  } /// ./ ADUserInfo

  /// <summary>
  /// Basic (and perhaps kind of a grab-bag) of Active Directory (AD) helper methods,
  /// that use a combination of System.DirectoryServices (DS) and 
  /// System.DirectoryServices.AccountManagement (AM).
  /// </summary>
  public class ADHelper {
    #region Constants ---------------------------------------------------------
    /// <summary>
    /// The common-name prefix tag.
    /// </summary>
    public const string CN_PREFIX = "CN=";

    /// <summary>
    /// The organizational-unit prefix tag.
    /// </summary>
    public const string OU_PREFIX = "OU=";

    const string CN_USERS = "CN=Users";
    #endregion // ./ Constants --------------------------------------------------

    #region String helper methods ---------------------------------------------
    /// <summary>
    /// Helper method to return the top-level Active Directory domain name
    /// </summary>
    public static string GetFullDomainName(string domainName = "") {
      Domain domain = null;
      try {
        if (domainName.IsEmpty())
          domain = Domain.GetComputerDomain();
        else
          domain = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, domainName));

        if (domain != null && !domain.Name.IsEmpty())
          return domain.Name;
      } catch (ActiveDirectoryObjectNotFoundException) {
        return domainName;
      } catch (Exception e) {
        Log.LogException(e, true, "Domain Name: '{0}'", domainName);
      }
      return domainName;
    }

    /// <summary>
    /// Returns the LDAP path of the domain.
    /// 
    /// domainName = 'corp.example'; returns 'LDAP://DC=corp,DC=example'
    /// 
    /// </summary>
    public static string GetLdapDomainPath(string domainName = null) {
      //# domainName = if null then current computer setup _should_ be on a domain.
      string ldapPath = null;
      try {
        Domain domain = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, GetFullDomainName(domainName)));
        if (domain != null && !domain.Name.IsEmpty()) {
          ldapPath = "LDAP://DC=" + domain.Name.Split('.').Aggregate((string r, string n) => r + ",DC=" + n);
        }
      } catch (DirectoryServicesCOMException de) {
        Log.LogException(de, true, "Domain Name: '{0}'", domainName);
      }
      return ldapPath;
    }

    /// <summary>
    /// Convert the LDAP domain path (ie. 'DC=corp,DC=example') to a fully qualified 
    /// domain name (FQDN).
    /// 
    /// FQDN = 'corp.example'
    /// </summary>
    public static string ParseLdapDomainName(string ldapPath) {
      Regex regex = new Regex(@"DC=(?<dc_value>[^,]+)",
        RegexOptions.IgnoreCase | RegexOptions.Singleline);
      if (!ldapPath.IsEmpty()) {
        MatchCollection matches = regex.Matches(ldapPath);
        if (matches != null && matches.Count > 0) {
          return matches.Cast<Match>().Select(m => m.Groups["dc_value"].Value)
              .Aggregate((string r, string n) => r + "." + n);
        }
      }
      return string.Empty;
    }

    public static IEnumerable<DirectoryEntry> GetUsersDirectoryEntries(string domainName = null) {
      try {
        using (DirectoryEntry entry = new DirectoryEntry(GetLdapDomainPath(domainName))) {
          using (DirectorySearcher searcher = new DirectorySearcher(entry)) {
            searcher.Filter = "(&(objectClass=user)(objectCategory=person))";
            searcher.PropertiesToLoad.Add("samaccountname");
            searcher.PropertiesToLoad.Add("displayname");
            searcher.PageSize = 1000;

            var results = searcher.FindAll();
            if (results != null) {
              return results.Cast<SearchResult>()
                  .Where(r => r != null && r.Properties.Contains("samaccountname") && r.Properties.Contains("displayname"))
                  .Select(r => r.GetDirectoryEntry());
            }
          }
        }
      } catch (Exception e) {
        Log.LogException(e, true);
      }
      return null;
    }

    public static IEnumerable<ADUserInfo> GetADUsersInfo(string domainName = null) {
      try {
        using (DirectoryEntry entry = new DirectoryEntry(GetLdapDomainPath(domainName))) {
          using (DirectorySearcher searcher = new DirectorySearcher(entry)) {
            searcher.Filter = "(&(objectClass=user)(objectCategory=person))";
            searcher.PropertiesToLoad.Add("samaccountname");
            searcher.PropertiesToLoad.Add("displayname");
            searcher.PageSize = 1000;

            var results = searcher.FindAll();
            if (results != null) {
              return results.Cast<SearchResult>()
                  .Where(r => r != null && r.Properties.Contains("samaccountname") && r.Properties.Contains("displayname"))
                  .Select(r => new ADUserInfo {
                    DomainName = ADHelper.ParseLdapDomainName(r.Properties["ADsPath"][0].ToString()),
                    AdsPath = r.Properties["ADsPath"][0].ToString(),
                    SamAccountName = r.Properties["samaccountname"][0].ToString(),
                    DisplayName = r.Properties["displayname"][0].ToString()
                  });
            }
          }
        }
      } catch (Exception e) {
        Log.LogException(e, true);
      }
      return null;
    }

    /// <summary>
    /// Helper method to retrieve all users defined in current Active Directory domain.
    /// This method can take a while to retrieve a lot of users and there is currently no
    /// way to modify the the timeout limit. So getting a lot of users could throw
    /// an exception of:
    ///   System.DirectoryServices.DirectoryServicesCOMException (0x800706B5): Timeout.
    /// </summary>
    /// <param name="domainName">
    /// Optional domain name, if not provided name will be pulled from the 
    /// underlying system.
    /// </param>
    /// <remarks>
    /// Information from: http://msdn.microsoft.com/en-us/library/bb360141.aspx
    /// </remarks>
    public static List<Principal> EnumerateAdUsers(string domainName, string name = null) {
      try {
        HashSet<Principal> users =
          new HashSet<Principal>(ProjectionEqualityComparer<Principal>.Create(p => p.Sid));

        string nameCriteria = (!name.IsEmpty()) ? name : "*";
        if (!nameCriteria.EndsWith("*"))
          nameCriteria += "*";

        string fullDomainName = GetFullDomainName(domainName);
        var context = new PrincipalContext(ContextType.Domain, fullDomainName);
        var search = new PrincipalSearcher(new UserPrincipal(context) {
          Name = nameCriteria
        });
        users.AddRange(search.FindAll());

        search = new PrincipalSearcher(new UserPrincipal(context) {
          SamAccountName = nameCriteria
        });
        users.AddRange(search.FindAll());

        Log.LogMessage("Successfully enumerated all users in domain '{0}'.",
          fullDomainName);
        return users.ToList();
      } catch (Exception e) {
        Log.LogException(e, true, "Failed to enumerate all domain users.");
      }
      return null;
    }

    /// <summary>
    /// Helper method to retrieve all groups defined in current Active Directory domain.
    /// </summary>
    /// <remarks>
    /// Information from: http://msdn.microsoft.com/en-us/library/bb360141.aspx
    /// </remarks>
    public static List<Principal> EnumerateAdGroups(string domainName, string name = null) {
      try {
        HashSet<Principal> groups =
          new HashSet<Principal>(ProjectionEqualityComparer<Principal>.Create(p => p.Sid));

        string nameCriteria = (!name.IsEmpty()) ? name : "*";
        if (!nameCriteria.EndsWith("*"))
          nameCriteria += "*";

        string fullDomainName = GetFullDomainName(domainName);
        var search = new PrincipalSearcher(new GroupPrincipal(
            new PrincipalContext(ContextType.Domain, fullDomainName)) {
          Name = nameCriteria
        });
        groups.AddRange(search.FindAll());

        Log.LogMessage("Successfully enumerated all groups in domain '{0}'.",
          fullDomainName);
        return groups.ToList();
      } catch (Exception e) {
        Log.LogException(e, true, "Failed to enumerate all domain groups.");
      }
      return null;
    }

    /// <summary>
    /// Helper method to retrieve all groups and users defined in current Active Directory domain.
    /// </summary>
    /// <remarks>
    /// Information from: http://msdn.microsoft.com/en-us/library/bb360141.aspx
    /// </remarks>
    public static List<Principal> EnumerateAdGroupsAndUsers(string domainName, string name = null) {
      try {
        HashSet<Principal> objects =
          new HashSet<Principal>(ProjectionEqualityComparer<Principal>.Create(p => p.Sid));

        string nameCriteria = (!name.IsEmpty()) ? name : "*";
        if (!nameCriteria.EndsWith("*"))
          nameCriteria += "*";

        string fullDomainName = GetFullDomainName(domainName);
        var context = new PrincipalContext(ContextType.Domain, fullDomainName);
        var search = new PrincipalSearcher(new GroupPrincipal(context) {
          Name = nameCriteria
        });
        objects.AddRange(search.FindAll());

        search = new PrincipalSearcher(new UserPrincipal(context) {
          Name = nameCriteria
        });
        objects.AddRange(search.FindAll());

        search = new PrincipalSearcher(new UserPrincipal(context) {
          SamAccountName = nameCriteria
        });
        objects.AddRange(search.FindAll());

        Log.LogMessage("Successfully enumerated all groups and users in domain '{0}'.",
          fullDomainName);

        return objects.ToList();
      } catch (Exception e) {
        Log.LogException(e, true, "Failed to enumerate all domain groups and users.");
      }
      return null;
    }
    #endregion // ./ String helper methods -----------------------------------------

    #region Active Directory methods -----------------------------------------------
    /// <summary>
    /// Basic check to see if a computer object has been defined on Active Directory.
    /// </summary>
    public static bool ComputerAccountExists(string computerName, string domainName) {
      if (computerName.IsEmpty())
        throw new ArgumentException("Invalid computer name provided.", "computerName");
      if (domainName.IsEmpty())
        throw new ArgumentException("Invalid domain name provided.", "domain");

      try {
        using (DirectoryEntry configEntry
            = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, domainName)).GetDirectoryEntry()) {
          using (DirectorySearcher adSearcher = new DirectorySearcher(configEntry, "(&(objectClass=computer)(" + CN_PREFIX + computerName + "))")) {
            SearchResult result = adSearcher.FindOne();
            if (result != null) {
              using (DirectoryEntry entry = result.GetDirectoryEntry()) {
                return entry != null;
              }
            }
          }
        }
      } catch (Exception e) {
        Log.LogException(e, true);
      }
      return false;
    }

    /// <summary>
    /// Basic helper method to remove an existing computer account from Active Directory.
    /// </summary>
    public static bool DeleteComputerAccount(string computerName, string domain, string username, string password) {
      if (computerName.IsEmpty())
        throw new ArgumentException("Invalid computer name provided.", "computerName");
      if (domain.IsEmpty())
        throw new ArgumentException("Invalid domain name provided.", "domain");
      if (username.IsEmpty())
        throw new ArgumentException("Invalid user name provided.", "username");
      if (password.IsEmpty())
        throw new ArgumentException("Invalid password provided.", "password");

      try {
        using (DirectoryEntry configEntry =
            Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, domain, username, password)).GetDirectoryEntry()) {
          using (DirectorySearcher adSearcher = new DirectorySearcher(configEntry, "(&(objectClass=computer)(" + CN_PREFIX + computerName + "))")) {
            SearchResult result = adSearcher.FindOne();
            if (result != null) {
              using (DirectoryEntry entry = result.GetDirectoryEntry()) {
                entry.DeleteTree();
              }
            }
          }
        }
        return true;
      } catch (Exception e) {
        Log.LogException(e, true);
        throw e;
      }
    }

    public static DirectoryEntry ParseOuPath(DirectoryEntry domainEntry, string ouPath) {
      Regex ouPathRegex = new Regex(@".*(OU=[^,]+,*)+.*");
      DirectoryEntry entry = null;

      if (ouPath.IsEmpty() || !ouPathRegex.IsMatch(ouPath)) {
        return null;
      }

      using (DirectorySearcher adSearcher = new DirectorySearcher(domainEntry)) {
        string[] ouPathPart = ouPath.Split(new [] { ',' }, StringSplitOptions.RemoveEmptyEntries).Where(s => s.StartsWith(OU_PREFIX)).Reverse().ToArray();
        foreach (var part in ouPathPart) {
          string filter = part.Trim(new [] { '(', ')'});
          if (!filter.StartsWith(OU_PREFIX)) {
            filter = filter.Insert(0, OU_PREFIX);
          }

          adSearcher.Filter = filter;
          SearchResult result = adSearcher.FindOne();
          if (result == null) {
            return null;
          }

          entry = result.GetDirectoryEntry();
          adSearcher.SearchRoot = entry;
        }
      }
      return entry;
    }

    public static bool MoveComputerToOU(string computerName, string domain, string destOuPath, string username, string password) {

      if (computerName.IsEmpty())
        throw new ArgumentException("Invalid computer name provided.", "computerName");
      if (domain.IsEmpty())
        throw new ArgumentException("Invalid domain name provided.", "domain");
      if (domain.IsEmpty())
        throw new ArgumentException("Invalid OU name provided.", "newOu");
      if (username.IsEmpty())
        throw new ArgumentException("Invalid user name provided.", "username");
      if (password.IsEmpty())
        throw new ArgumentException("Invalid password provided.", "password");

      try {
        destOuPath = destOuPath.Trim(new [] { ' ', '(', ')' });
        if (!destOuPath.StartsWith(OU_PREFIX))
          destOuPath = destOuPath.Insert(0, OU_PREFIX);

        var configEntry =
            Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, domain, username, password)).GetDirectoryEntry();

        using (configEntry) {
          using (DirectoryEntry destEntry = ADHelper.ParseOuPath(configEntry, destOuPath)) {
            if (destEntry == null) {
              Log.LogWarning("Could not locate OU '{0}'.", destOuPath);
              return false;
            }

            using (DirectorySearcher adSearcher = new DirectorySearcher(configEntry)) {
              computerName = computerName.Trim(new [] { ' ', '(', ')' });
              adSearcher.Filter = "(&(objectClass=computer)(" + ((!computerName.StartsWith(CN_PREFIX)) ?
                  computerName.Insert(0, CN_PREFIX) : computerName) + "))";

              SearchResult result = adSearcher.FindOne();
              if (result == null) {
                Log.LogWarning("Unable to locate directory entry for \"{0}\".", adSearcher.Filter);
                return false;
              }

              using (DirectoryEntry entry = result.GetDirectoryEntry()) {
                Log.LogDebug("Directory entry: \"{0}\"", entry.Path);

                if (entry.Parent.Path.Equals(destEntry.Path)) {
                  Log.LogDebug(Level.Warning, "'{0}' already belongs to '{1}'.",
                    computerName, destEntry.Path);
                  return false;
                }

                Log.LogMessage("Moving directory entry \"{0}\" into \"{1}\"...",
                  entry.Path, destEntry.Path);

                entry.MoveTo(destEntry);
                Log.LogMessage("Successfully moved '{0}' to '{1}'.", entry.Name, destEntry.Path);
                return true;
              }
            }
          }
        }
      } catch (Exception e) {
        Log.LogException(e, true);
        throw e;
      }
    }
    #endregion // ./ Active Directory methods --------------------------------------
  } // ./ ADHelper
} // ./ Brimelio.Manager.Toolkit
