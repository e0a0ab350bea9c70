/*
 * Searches user directories and checks for existing local users, returning results as plain lists
 * for the callers of `UserManager`. It supports a tenant's on-premises directory over LDAP and
 * Azure AD through Microsoft Graph. Tenant settings come from the app configuration rows loaded
 * per tenant code. These settings decide which name field is matched, the LDAP path and
 * credentials, and the page size. Each public method wraps its work in an `NLogger` scope built
 * from the request dictionary, logs any exception and rethrows it. The two private helpers escape
 * user search text before it is inserted into an LDAP or OData filter.
 */
using Azure.Core;
using Azure.Identity;
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Graph;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.DirectoryServices;
using System.Linq;
using System.Reflection;
using static eWarehouse.Model.Master.GeneralResult;

namespace eWarehouse.Master
{
    public partial class UserManager
    {
        /// <summary>
        /// Returns true when at least one non-deleted `MstUser` in the tenant matches the
        /// `UserName` entry. The dictionary must hold `UserName` and `TenantCode`, or the lookup
        /// throws before logging starts.
        /// </summary>
        public bool CheckDuplicateUser(Dictionary<string, string> dictionary)
        {

            using (NLogger nlog = new NLogger(dictionary["UserName"].ToString(), dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    // The "all" configuration list supplies the `EnableADAuthentication` and
                    // `validationtype` flags read below.
                    var lstConfig = new LocalRepository(cs.SetContext(dictionary["TenantCode"].ToString())).GetAllAppConfigDetails(dictionary["TenantCode"].ToString(), "all");
                    var predicate = PredicateBuilder.True<MstUser>();
                    // The predicate starts from True, so each `And` narrows it. Rows with
                    // `IsDelete` set are never counted as duplicates.
                    predicate = predicate.And(d => d.IsDelete == false);

                    // The key match here is exact after trimming, while the `validationtype`
                    // lookup below lower-cases its key. The values of both settings are compared
                    // case-insensitively.
                    if (lstConfig.FirstOrDefault(x => x.Key.Trim() == "EnableADAuthentication").Value.ToLower() == "true")
                    {
                        // With AD authentication on and validation by user principal name, the
                        // incoming name is compared against `PrincipalName`. Every other
                        // combination compares it against `UserName`.
                        if (lstConfig.FirstOrDefault(x => x.Key.ToLower().Trim() == "validationtype").Value.ToLower() == "userprincipalname")
                        {
                            predicate = predicate.And(d => d.PrincipalName == dictionary["UserName"].ToString());
                        }
                        else
                        {
                            predicate = predicate.And(d => d.UserName == dictionary["UserName"].ToString());
                        }
                    }
                    else
                    {
                        predicate = predicate.And(d => d.UserName == dictionary["UserName"].ToString());
                    }

                    // Any non-empty result counts as a duplicate. For example, two matching rows
                    // give `Count()` = 2, which returns true.
                    var getUser = _repoUser.GetWithFilter(dictionary["TenantCode"].ToString(), predicate);
                    if (getUser != null && getUser.Count() > 0)
                    {
                        return true;
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    nlog.logError(ex);
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Reads person accounts from an LDAP directory and maps each one to an `ADUsers` entry.
        /// When `VerifyADSetUp` is present, the search runs with caller-supplied settings only to
        /// prove the connection and filter work, and an empty list comes back.
        /// </summary>
        public List<ADUsers> GetADUserList(Dictionary<string, string> dictionary)
        {
            using (NLogger nlog = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    var _repo = new LocalRepository(cs.SetContext(dictionary["TenantCode"].ToString()));
                    var lstADUsers = new List<ADUsers>();

                    var lstConfig = _repo.GetAllAppConfigDetails(dictionary["TenantCode"].ToString(), "all");

                    // Used below as the `DirectorySearcher` page size.
                    var ADUserLimit = lstConfig.FirstOrDefault(x => x.Key.Trim() == "ADUserlimit").Value;

                    string adUserName, adPassword, ADLDAPPath, ADRoot, ADFilter, ValidationType;

                    // Added for Setup 
                    if (dictionary.ContainsKey("VerifyADSetUp"))
                    {
                        // Setup mode reads every connection value from the request dictionary. All
                        // six keys must be present.
                        adUserName = dictionary["ADUserName"];
                        adPassword = dictionary["ADPassword"];
                        ADLDAPPath = dictionary["ADLDAPPath"];
                        ADRoot = dictionary["ADRoot"];
                        ADFilter = dictionary["ADFilter"];
                        ValidationType = dictionary["ValidationType"];

                        // Setup derives `FilterByRoot` itself. `Add` throws if the caller already
                        // sent `FilterByRoot` or `SearchUser`, so those keys must be absent in
                        // setup mode.
                        if (!string.IsNullOrEmpty(ADRoot))
                        {
                            dictionary.Add("FilterByRoot", "true");
                        }
                        else
                        {
                            dictionary.Add("FilterByRoot", "false");
                        }

                        // An empty `SearchUser` makes the filter below match all person accounts.
                        dictionary.Add("SearchUser", "");
                    }
                    else
                    {
                        // The stored AD password is kept encrypted in configuration and decrypted
                        // here before binding.
                        GeneratePassword _generatePassword = new GeneratePassword();
                        adUserName = lstConfig.FirstOrDefault(x => x.Key.Trim() == "ADUserName").Value;
                        adPassword = _generatePassword.Decrypt(lstConfig.FirstOrDefault(x => x.Key.Trim() == "ADPassword").Value);
                        ADLDAPPath = lstConfig.FirstOrDefault(x => x.Key.Trim() == "ADLDAPPath").Value;
                        ADRoot = lstConfig.FirstOrDefault(x => x.Key.Trim() == "ADRoot").Value;
                        ValidationType = lstConfig.FirstOrDefault(x => x.Key.Trim() == "ValidationType").Value;
                        // With `ADFilter` empty in this branch, only the first and last LDAP path
                        // branches below can be taken. The caller must also supply `SearchUser`
                        // and `FilterByRoot`.
                        ADFilter = string.Empty;
                    }

                    try
                    {
                        string filterSearch = string.Empty;
                        // Search text becomes a substring match on `name` plus the login attribute
                        // that `ValidationType` selects. For example, "ann" becomes
                        // `(|(name=*ann*)(userPrincipalName=*ann*))` in UPN mode.
                        if (dictionary["SearchUser"].ToString() != string.Empty && ValidationType == "UserPrincipalName")
                        {
                            filterSearch = "(|(name=*" + EscapeLdapFilterValue(dictionary["SearchUser"].ToString()) + "*)(userPrincipalName=*" + EscapeLdapFilterValue(dictionary["SearchUser"].ToString()) + "*))";
                        }
                        else if (dictionary["SearchUser"].ToString() != string.Empty)
                        {
                            // Any `ValidationType` other than exactly "UserPrincipalName" matches
                            // against `sAMAccountName` instead.
                            filterSearch = "(|(name=*" + EscapeLdapFilterValue(dictionary["SearchUser"].ToString()) + "*)(sAMAccountName=*" + EscapeLdapFilterValue(dictionary["SearchUser"].ToString()) + "*))";
                        }
                        else
                        {
                            filterSearch = "";
                        }

                        DirectoryEntry directoryRoot = null;
                        CodeSecurity _codeSecurity = new CodeSecurity();

                        if (dictionary["FilterByRoot"].ToString() == "true" && string.IsNullOrEmpty(ADFilter))
                        {
                            LDAPParam ldapParam = new LDAPParam
                            {
                                ldapPath = ADLDAPPath + ADRoot,
                                adUserName = adUserName,
                                adPassword = adPassword
                            };
                            directoryRoot = _codeSecurity.GetDirectoryEntry(ldapParam);
                        }
                        else if (dictionary["FilterByRoot"].ToString() == "true" && !string.IsNullOrEmpty(ADFilter))
                        {
                            // When both are set, `ADFilter` is placed between the base path and
                            // `ADRoot`.
                            LDAPParam ldapParam = new LDAPParam
                            {
                                ldapPath = ADLDAPPath + ADFilter + ADRoot,
                                adUserName = adUserName,
                                adPassword = adPassword
                            };
                            directoryRoot = _codeSecurity.GetDirectoryEntry(ldapParam);
                        }
                        else if (dictionary["FilterByRoot"].ToString() != "true" && !string.IsNullOrEmpty(ADFilter))
                        {
                            LDAPParam ldapParam = new LDAPParam
                            {
                                ldapPath = ADLDAPPath + ADFilter,
                                adUserName = adUserName,
                                adPassword = adPassword
                            };
                            directoryRoot = _codeSecurity.GetDirectoryEntry(ldapParam);
                        }                      
                        else
                        {
                            LDAPParam ldapParam = new LDAPParam
                            {
                                ldapPath = ADLDAPPath.Trim('/'),
                                adUserName = adUserName,
                                adPassword = adPassword
                            };
                            directoryRoot = _codeSecurity.GetDirectoryEntry(ldapParam);
                        }

                        // Restricts results to person user objects and ANDs in any search clause.
                        // The negated `userAccountControl` clause drops accounts that match that
                        // bitwise test.
                        string strDirectoryFilter = "(&(objectClass=user)(objectCategory=person)" + filterSearch + "(!userAccountControl:1.2.840.113556.1.4.803:=2))";
                        _codeSecurity.filterVal = strDirectoryFilter;
                        DirectorySearcher directorySearch = _codeSecurity.DirectorySearcher();
                        directorySearch.SearchRoot = directoryRoot;
                        directorySearch.SearchScope = SearchScope.Subtree;
                        // `PageSize` sets paging, not a total cap: `FindAll` keeps fetching pages.
                        // A missing or zero limit converts to 0, which turns paging off.
                        directorySearch.PageSize = Convert.ToInt32(ADUserLimit);
                        using SearchResultCollection allUsers = directorySearch.FindAll();

                        // In setup mode, results are not read; a successful `FindAll` is the whole
                        // check.
                        if (!dictionary.ContainsKey("VerifyADSetUp"))
                        {
                            foreach (System.DirectoryServices.SearchResult user in allUsers)
                            {
                                using DirectoryEntry aduser = user.GetDirectoryEntry();

                                // Entries without a `cn` value are skipped even when the search
                                // returned them.
                                if (aduser.Properties["objectClass"].Contains("user") && aduser.Properties["cn"].Count > 0)
                                {
                                    ADUsers objADUsers = new ADUsers();
                                    if (ValidationType == "UserPrincipalName")
                                    {
                                        objADUsers.userName = Convert.ToString(aduser.Properties["userPrincipalName"].Value);
                                    }
                                    else
                                    {
                                        objADUsers.userName = Convert.ToString(aduser.Properties["sAMAccountName"].Value);
                                    }

                                    objADUsers.fullName = Convert.ToString(aduser.Properties["name"].Value);
                                    objADUsers.emailId = Convert.ToString(aduser.Properties["mail"].Value);
                                    objADUsers.UPNUsername = Convert.ToString(aduser.Properties["userPrincipalName"].Value);
                                    objADUsers.SAMUsername = Convert.ToString(aduser.Properties["sAMAccountName"].Value);

                                    // Deduplicates on the chosen login name, so the first entry
                                    // seen for a name wins.
                                    if (!lstADUsers.Exists(p => p.userName == objADUsers.userName))
                                    {
                                        lstADUsers.Add(objADUsers);
                                    }
                                }
                            }
                        }
                        // Both are disposed only when no exception occurred earlier in this block.
                        directorySearch.Dispose();
                        directoryRoot.Dispose();
                    }
                    catch (Exception ex)
                    {
                        nlog.logError(ex);
                        throw;
                    }
                    // The list is empty in setup mode and when no account matched.
                    return lstADUsers;
                }
                catch (Exception ex)
                {
                    nlog.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Lists Azure AD groups whose display name starts with the `SearchGroup` text, using the
        /// tenant's app registration for client-credential access to Graph. `CurrentUser`,
        /// `TenantCode` and `SearchGroup` are required keys.
        /// </summary>
        public List<AzureADGroups> GetAzureAdGroups(Dictionary<string, string> reqDictionary)
        {
            using (NLogger nlog = new NLogger(reqDictionary["CurrentUser"].ToString(), reqDictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), reqDictionary))
            {
                try
                {
                    var lstADGroups = new List<AzureADGroups>();
                    AzureConfigurationManager azureConfigurationManager = new AzureConfigurationManager(_distributedCache);
                    AzureConfiguration azureConfiguration = azureConfigurationManager.GetAzureADConfguration(reqDictionary["TenantCode"], reqDictionary["CurrentUser"], AppEnums.DefaultADService);

                    // Quotes are doubled before insertion. For example, "O'Neil" yields
                    // `startswith(displayName, 'O''Neil')`.
                    string query = "startswith(displayName, '" + EscapeODataValue(reqDictionary["SearchGroup"].ToString()) + "')";

                    var scopes = new[] { "https://graph.microsoft.com/.default" };

                    var tenantId = azureConfiguration.TenantID;
                    var clientId = azureConfiguration.ClientID;
                    var clientSecret = azureConfiguration.ClientSecretValue;

                    // The authority is fixed to the Azure public cloud, and the `.default` scope
                    // requests the application permissions granted to the registration.
                    var options = new TokenCredentialOptions
                    {
                        AuthorityHost = AzureAuthorityHosts.AzurePublicCloud
                    };

                    var clientSecretCredential = new Azure.Identity.ClientSecretCredential(tenantId, clientId, clientSecret, options);

                    var graphClient = new GraphServiceClient(clientSecretCredential, scopes);

                    // The Graph call is asynchronous. The result is awaited synchronously below,
                    // so this method blocks its thread until Graph answers.
                    var groupList = graphClient.Groups
                                        .Request()
                                        .Filter(query)
                                        .GetAsync()
                                        .ConfigureAwait(false);

                    var awaiter = groupList.GetAwaiter();
                    foreach (var group in awaiter.GetResult().ToList())
                    {
                        // The exact type test keeps only objects materialised as `Group`.
                        if (group.GetType() == typeof(Microsoft.Graph.Group))
                        {
                            lstADGroups.Add(new AzureADGroups()
                            {
                                groupName = group.DisplayName,
                                groupId = group.Id
                            });
                        }
                    }
                    return (lstADGroups);
                }
                catch (Exception ex)
                {
                    nlog.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns Azure AD users, either transitive members of the group id in `FilterByGroup` or
        /// users matching `SearchUser`, depending on `FilterByType`. Any other `FilterByType` value
        /// yields an empty list.
        /// </summary>
        public List<AzureADUsers> GetAzureADUserList(Dictionary<string, string> reqDictionary)
        {
            using (NLogger nlog = new NLogger(reqDictionary["CurrentUser"].ToString(), reqDictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), reqDictionary))
            {
                try
                {
                    var lstADUsers = new List<AzureADUsers>();
                    AzureConfigurationManager azureConfigurationManager = new AzureConfigurationManager(_distributedCache);
                    AzureConfiguration azureConfiguration = azureConfigurationManager.GetAzureADConfguration(reqDictionary["TenantCode"], reqDictionary["CurrentUser"], AppEnums.DefaultADService);
                    string filter = string.Empty;
                    // The prefix filter is built only for user mode. It matches display name,
                    // given name or user principal name.
                    if (reqDictionary["FilterByType"].ToString().ToLower() == "user")
                    {
                        filter = $"startswith(displayName, '{EscapeODataValue(reqDictionary["SearchUser"].ToString())}') OR startswith(givenName, '{EscapeODataValue(reqDictionary["SearchUser"].ToString())}') OR startswith(UserPrincipalName, '{EscapeODataValue(reqDictionary["SearchUser"].ToString())}')";
                    }
                    var scopes = new[] { "https://graph.microsoft.com/.default" };

                    var tenantId = azureConfiguration.TenantID;
                    var clientId = azureConfiguration.ClientID;
                    var clientSecret = azureConfiguration.ClientSecretValue;

                    var options = new TokenCredentialOptions
                    {
                        AuthorityHost = AzureAuthorityHosts.AzurePublicCloud
                    };

                    var clientSecretCredential = new Azure.Identity.ClientSecretCredential(tenantId, clientId, clientSecret, options);

                    var graphClient = new GraphServiceClient(clientSecretCredential, scopes);

                    if (reqDictionary["FilterByType"].ToString().ToLower() == "group")
                    {
                        // Transitive members include users reached through nested groups, not only
                        // direct members.
                        var memberList = graphClient.Groups[reqDictionary["FilterByGroup"].ToString()].TransitiveMembers
                                  .Request()
                                  .GetAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                        if (memberList != null)
                        {
                            foreach (var member in memberList.ToList())
                            {
                                // Members that are groups, devices or other directory objects are
                                // skipped.
                                if (member.GetType() == typeof(Microsoft.Graph.User))
                                {
                                    var user = graphClient.Users[member.Id]
                                        .Request()
                                        .GetAsync().ConfigureAwait(false).GetAwaiter().GetResult();

                                    // Fields are copied from the member object. A null mail
                                    // becomes an empty string, so `emailId` is never null.
                                    var memberObject = ((Microsoft.Graph.User)member);
                                    lstADUsers.Add(new AzureADUsers()
                                    {
                                        ObjectId = memberObject.Id,
                                        userName = memberObject.UserPrincipalName,
                                        fullName = memberObject.DisplayName,
                                        emailId = memberObject.Mail == null ? string.Empty : memberObject.Mail
                                    });
                                }
                            }
                        }
                    }
                    else if (reqDictionary["FilterByType"].ToString().ToLower() == "user")
                    {
                        // `filter` is non-empty here because this branch runs only in user mode.
                        var memberList = graphClient.Users
                                            .Request()
                                            .Filter(query: filter)
                                            .GetAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                        if (memberList != null)
                        {
                            foreach (var member in memberList.ToList())
                            {
                                if (member.GetType() == typeof(Microsoft.Graph.User))
                                {
                                    var user = graphClient.Users[member.Id]
                                        .Request()
                                        .GetAsync().ConfigureAwait(false).GetAwaiter().GetResult();

                                    // Same mapping as the group branch: object id, principal name
                                    // as `userName`, display name, and mail defaulting to an empty
                                    // string.
                                    lstADUsers.Add(new AzureADUsers()
                                    {
                                        ObjectId = member.Id,
                                        userName = member.UserPrincipalName,
                                        fullName = member.DisplayName,
                                        emailId = member.Mail == null ? string.Empty : member.Mail
                                    });
                                }
                            }
                        }
                    }
                    return (lstADUsers);
                }
                catch (Exception ex)
                {
                    nlog.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Escapes LDAP filter special characters as backslash-hex pairs. Null or empty input is
        /// returned unchanged.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Backslash is replaced first, so the backslashes added by later replacements are not
            // escaped again. For example, "a*b" becomes `a\2ab`.
            return value.Replace("\\", "\\5c")
                        .Replace("*", "\\2a")
                        .Replace("(", "\\28")
                        .Replace(")", "\\29")
                        .Replace("\0", "\\00");
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside an OData string literal. Null input
        /// returns null.
        /// </summary>
        private static string EscapeODataValue(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
