/*
 * Handles the forgot-password flow and several user-administration lookups, all scoped to a tenant
 * code. Every method wraps its work in an NLogger using block, logs any exception and rethrows it.
 * Most methods open a tenant-bound LocalRepository through cs.SetContext; CheckDuplicateEmp uses
 * _repoUser only. GenerateLinkForgotPassword mails an encrypted reset link and stamps the link
 * date. GetCultureForUser later reports whether that link is still within ForgotLinkExpHrs.
 * UpdateNewPassword or ChangePassword then encrypt and store the new password, while the remaining
 * methods serve user lists, cultures, editions, duplicate checks and licence requests.
 */
using eWarehouse.Data.Local.Models;
namespace eWarehouse.Master
{
    #region Imports

    using eWarehouse.Common;
    using eWarehouse.Data.Common;
    using eWarehouse.Data.Local;
    using eWarehouse.Model.Master;
    using eWarehouse.Notification;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Security.Principal;
    using System.Text;
    using System.Web;
    using System.Net.Http;
    using System.Reflection;
    using System.Linq.Expressions;
    using eWarehouse.Data.Local.Models;
    using eWarehouse.Model.Request;
    using eWarehouse.Model;
    using System.Net.Http.Headers;
    using System.Security.Claims;
    using static eWarehouse.Common.Constants.Constants;
    #endregion Imports

    public partial class UserManager
    {
        /// <summary>
        /// Reads the "UserName" and "TenantCode" keys, which must both exist or the indexer throws
        /// before logging starts. A found local account gets a notification with a reset link.
        /// Otherwise the result has UserExists false and ErrorMsg "UserNotExist".
        /// </summary>
        public UserDetails GenerateLinkForgotPassword(Dictionary<string, string> dictionary)
        {
            using (NLogger classLogger = new NLogger(dictionary["UserName"].ToString(), Convert.ToString(dictionary["TenantCode"]), MethodInfo.GetCurrentMethod(), dictionary))
            {
                try
                {
                    var objLocalRepository = new LocalRepository(cs.SetContext(dictionary["TenantCode"].ToString()));
                    // Only local accounts qualify: IsADUser must be false and IsAzureADuser false
                    // or null. Directory-backed users therefore fall into the "UserNotExist"
                    // branch and never receive a link.
                    var userDetails = objLocalRepository.GetUserByUserName(dictionary["UserName"].ToString(), dictionary["TenantCode"].ToString()).FirstOrDefault(x => x.IsADUser == false && (x.IsAzureADuser == false || x.IsAzureADuser == null));
                    GeneratePassword convertPassword = new GeneratePassword();
                    var ret = new UserDetails();
                    // UserExists starts true and is cleared only in the else branch.
                    ret.UserExists = true;
                    if (userDetails != null)
                    {
                        ret.UserName = userDetails.UserName;
                        ret.EmployeeCode = userDetails.EmployeeCode;
                        ret.EmployeeName = userDetails.EmployeeName;
                        var companylst = objLocalRepository.GetComServByUser(userDetails.UserId, dictionary["TenantCode"].ToString()).ToList();
                        // A user with no company/service-center mapping gets empty codes.
                        // Otherwise only the first mapping's defaults are used, and that company
                        // code selects which app config rows are read next.
                        string companyCode = companylst.Count < 1 ? "" : companylst[0].DefaultCompany;
                        string servCode = companylst.Count < 1 ? "" : companylst[0].DefaultServiceCenter;
                        ret.DefaultCompany = companyCode;
                        ret.DefaultServCenter = servCode;
                        ret.Email = userDetails.Email;
                        ret.TimeZone = userDetails.TimeZone;
                        var appConfig = objLocalRepository.GetAllAppConfigDetails(dictionary["TenantCode"].ToString(), companyCode);
                        // The link is the configured ForgetPasswordUrl plus the user id and tenant
                        // code, each encrypted with GeneratePassword.Encrypt and then URL-encoded.
                        // That lets the ciphertext survive as query values. If the config has no
                        // ForgetPasswordUrl entry, FirstOrDefault yields null and .Value throws,
                        // which is logged and rethrown.
                        string viewUrl = appConfig.Where(x => x.Key == "ForgetPasswordUrl").FirstOrDefault().Value + "?userId=" + HttpUtility.UrlEncode(convertPassword.Encrypt(userDetails.UserId.ToString())) + "&customerCode=" + HttpUtility.UrlEncode(convertPassword.Encrypt(dictionary["TenantCode"].ToString()));
                        TinyURLClient tinyURLClient = new TinyURLClient(this._repoAppConfig);
                        var useTinyURL = objLocalRepository.GetAppConfigDetails("UseTinyURL", dictionary["TenantCode"]);
                        // The comparison is case-sensitive, so only the exact value "true"
                        // shortens the link. "True" or "TRUE" leaves the long URL in place.
                        if (string.Compare(useTinyURL.Value, "true", StringComparison.CurrentCulture) == 0)
                        {
                            viewUrl = tinyURLClient.MakeRequestPost(viewUrl, dictionary["TenantCode"].ToString());
                        }
                        var objNotificationHelper = new NotificationManager();
                        // The notification result replaces ret entirely. The ForgotLinkExpHrs
                        // value is passed along with the link. ErrorMsg and UserId are assigned
                        // after this call, so they overwrite whatever the returned object held.
                        ret = objNotificationHelper.SendUserNotification(NotificationEventType.ForgotPassword, (int)AppEnums.Module.UserApprovalMail, companyCode, servCode, dictionary["TenantCode"].ToString(), ret, viewUrl, "", appConfig.Where(x => x.Key == "ForgotLinkExpHrs").FirstOrDefault().Value);
                        // Stamps the link date for this user name only after the notification call
                        // returns. If sending throws, no date is recorded. GetCultureForUser later
                        // passes the same user name with ForgotLinkExpHrs to
                        // ValidateResetPasswordLink.
                        objLocalRepository.UpdateForgotPwdLinkDate(dictionary["UserName"].ToString(), dictionary["TenantCode"].ToString());
                        ret.ErrorMsg = "";
                        ret.UserId = userDetails.UserId;
                    }
                    else
                    {
                        ret.UserExists = false;
                        ret.ErrorMsg = "UserNotExist";
                    }
                    return ret;
                }
                catch (Exception e)
                {
                    classLogger.logError(e);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Takes an already-plain userId. It returns the user's profile fields plus ValidateLnk,
        /// which is the result of the repository's link-expiry check. An unknown id yields an empty
        /// UserDetails with every field at its default.
        /// </summary>
        public UserDetails GetCultureForUser(int userId, string tenantCode)
        {
            using (NLogger classLogger = new NLogger(userId.ToString(), tenantCode, MethodInfo.GetCurrentMethod(), userId, tenantCode))
            {
                try
                {
                    LocalRepository objLocalRepository = new LocalRepository(cs.SetContext(tenantCode));                   
                    var userDetails = _repoUser.GetbyId(userId, tenantCode);
                    // Passes "all" as the company code, whereas GenerateLinkForgotPassword reads
                    // config for the user's default company. The ForgotLinkExpHrs lookup here
                    // therefore draws on the "all" rows.
                    var appConfig = objLocalRepository.GetAllAppConfigDetails(tenantCode, "all");
                    var ret = new UserDetails();
                    if (userDetails != null)
                    {
                        // The user name is trimmed before the check. ValidateLnk simply mirrors
                        // the boolean returned by ValidateResetPasswordLink.
                        if (objLocalRepository.ValidateResetPasswordLink(userDetails.UserName.Trim(), appConfig.Where(x => x.Key == "ForgotLinkExpHrs").FirstOrDefault().Value, tenantCode) == false)
                        {
                            ret.ValidateLnk = false;
                        }
                        else
                        {
                            ret.ValidateLnk = true;
                        }
                        ret.UserId = userDetails.UserId;
                        ret.UserName = userDetails.UserName;
                        ret.Email = userDetails.Email;
                        ret.Culture = userDetails.Culture;
                        ret.EmployeeCode = userDetails.EmployeeCode;
                    }
                    return ret;
                }
                catch (Exception e)
                {
                    classLogger.logError(e);
                    throw e;
                }
            }
        }
        /// <summary>
        /// Encrypts "NewPassword" in place inside the caller's dictionary before the repository
        /// update. The caller sees ciphertext afterwards, and reusing the same dictionary for a
        /// second call would encrypt the value twice.
        /// </summary>
        public void UpdateNewPassword(Dictionary<string, string> dictionary)
        {
            using (NLogger classLogger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod(), dictionary))
            {
                try
                {
                    var objLocalRepository = new LocalRepository(cs.SetContext(dictionary["TenantCode"].ToString()));
                    GeneratePassword convertPassword = new GeneratePassword();
                    string strPassword = convertPassword.Encrypt(dictionary["NewPassword"]);
                    dictionary["NewPassword"] = strPassword;
                    objLocalRepository.UpdateNewPassword(dictionary);
                }
                catch (Exception e)
                {
                    classLogger.logError(e);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Builds an optional filter predicate and a sort expression, then asks the repository for
        /// one page of users. The out totalCount is copied onto every returned row.
        /// </summary>
        public List<UserDetails> GetAllUsers(string tenantCode, int pageNumber, int pageSize, string filter, string sortBy, string sortOrder, string company, bool isSuperAdmin)
        {
            using (NLogger classLogger = new NLogger(string.Empty, tenantCode, MethodInfo.GetCurrentMethod(), tenantCode, pageNumber, pageSize, filter, sortBy, sortOrder, company, isSuperAdmin))
            {
                try
                {
                    int totalCount;
                    var objLocalRepository = new LocalRepository(cs.SetContext(tenantCode));
                    var usrs = new List<UserDetails>();
                    Expression<Func<UserDetails, bool>> searchPredicate = null;
                    // A null or empty filter leaves searchPredicate null, and it is passed to the
                    // repository as null.
                    if (filter != null && filter != System.String.Empty)
                    {
                        // Default text search: a row matches when the filter is a substring of any
                        // of seven columns, UserName through Edition.
                        searchPredicate = u => u.UserName.Contains(filter)
                                    || u.EmployeeName.Contains(filter)
                                    || u.EmployeeCode.Contains(filter)
                                    || u.Email.Contains(filter)
                                    || u.TimeZone.Contains(filter)
                                    || u.RoleName.Contains(filter)
                                    || u.Edition.Contains(filter);

                        // The keywords active, inactive, web and mobile, in any letter case,
                        // replace the text search with a flag filter. For example, filter "Active"
                        // becomes IsActive == true, so users whose names merely contain "active"
                        // are no longer matched.
                        if (filter.ToLower() == "active")
                        {
                            searchPredicate = u => u.IsActive == (filter.ToLower() == "active" ? true : false);
                        }
                        if (filter.ToLower() == "inactive")
                        {
                            searchPredicate = u => u.IsActive == false;
                        }
                        if (filter.ToLower() == "web")
                        {
                            searchPredicate = u => u.MobileView == false;
                        }
                        if (filter.ToLower() == "mobile")
                        {
                            searchPredicate = u => u.MobileView == true;
                        }
                    }
                    // Lower-cased EmployeeName, descending, is the fallback whenever sortBy is
                    // null or matches no case below, since the switch has no default.
                    SortExpression<UserDetails> sort = new SortExpression<UserDetails>(u => u.EmployeeName.ToLower(), System.ComponentModel.ListSortDirection.Descending);
                    if (sortBy == null)
                    {
                        sort = new SortExpression<UserDetails>(u => u.EmployeeName.ToLower(), System.ComponentModel.ListSortDirection.Descending);
                    }
                    else
                    {
                        switch (sortBy.Trim().ToLower())
                        {
                            case "username":
                                // Any sortOrder other than "asc", after trimming and lower-casing,
                                // sorts descending. When sortBy matches a case, sortOrder must be
                                // non-null or Trim throws.
                                sort = sortOrder.Trim().ToLower() == "asc" ? new SortExpression<UserDetails>(u => u.UserName, System.ComponentModel.ListSortDirection.Ascending) : new SortExpression<UserDetails>(u => (u.UserName), System.ComponentModel.ListSortDirection.Descending);
                                break;
                            case "status":
                                sort = sortOrder.Trim().ToLower() == "asc" ? new SortExpression<UserDetails>(u => u.IsActive, System.ComponentModel.ListSortDirection.Ascending) : new SortExpression<UserDetails>(u => (u.IsActive), System.ComponentModel.ListSortDirection.Descending);
                                break;
                            case "email":
                                sort = sortOrder.Trim().ToLower() == "asc" ? new SortExpression<UserDetails>(u => u.Email, System.ComponentModel.ListSortDirection.Ascending) : new SortExpression<UserDetails>(u => (u.Email), System.ComponentModel.ListSortDirection.Descending);
                                break;
                            case "tzone":
                                sort = sortOrder.Trim().ToLower() == "asc" ? new SortExpression<UserDetails>(u => u.TimeZone, System.ComponentModel.ListSortDirection.Ascending) : new SortExpression<UserDetails>(u => (u.TimeZone), System.ComponentModel.ListSortDirection.Descending);
                                break;
                            case "trmode":
                                sort = sortOrder.Trim().ToLower() == "asc" ? new SortExpression<UserDetails>(u => u.MobileView, System.ComponentModel.ListSortDirection.Ascending) : new SortExpression<UserDetails>(u => (u.MobileView), System.ComponentModel.ListSortDirection.Descending);
                                break;
                            case "empname":
                                // Only employee name is lower-cased before ordering, so its order
                                // ignores letter case while the other text columns sort on raw
                                // values.
                                sort = sortOrder.Trim().ToLower() == "asc" ? new SortExpression<UserDetails>(u => u.EmployeeName.ToLower(), System.ComponentModel.ListSortDirection.Ascending) : new SortExpression<UserDetails>(u => (u.EmployeeName.ToLower()), System.ComponentModel.ListSortDirection.Descending);
                                break;
                            case "role":
                                sort = sortOrder.Trim().ToLower() == "asc" ? new SortExpression<UserDetails>(u => u.RoleName, System.ComponentModel.ListSortDirection.Ascending) : new SortExpression<UserDetails>(u => (u.RoleName), System.ComponentModel.ListSortDirection.Descending);
                                break;
                            case "edition":
                                sort = sortOrder.Trim().ToLower() == "asc" ? new SortExpression<UserDetails>(u => u.Edition, System.ComponentModel.ListSortDirection.Ascending) : new SortExpression<UserDetails>(u => (u.Edition), System.ComponentModel.ListSortDirection.Descending);
                                break;
                        }
                    }

                    usrs = objLocalRepository.GetAllUsers(tenantCode, sort, out totalCount, searchPredicate, pageNumber, pageSize, isSuperAdmin).ToList();
                    // Each row carries the same totalCount, letting the caller read it from any
                    // element. An empty page returns no count at all.
                    usrs.ForEach(x =>
                    {
                        x.TotalCount = totalCount;
                    });
                    return usrs;
                }
                catch (Exception e)
                {
                    classLogger.logError(e);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Resolves edition IDs to edition codes and assembles a JSON request from tenant app
        /// config. It sends the request through RestClientAPI and deserializes the reply as an
        /// LMSResponse.
        /// </summary>
        public LMSResponse ValidateLic(string loggedUser, string request, string userName, string editionId, string newEditionId, string tenantCode, string comp)
        {
            using (NLogger classLogger = new NLogger(userName, tenantCode, MethodInfo.GetCurrentMethod(), loggedUser, request, userName, editionId, newEditionId, tenantCode, comp))
            {
                try
                {
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    LocalRepository objLocalRepository = new LocalRepository(cs.SetContext(tenantCode));
                    var editions = objLocalRepository.GetEdition().ToList();
                    // editionId must parse as an integer, or Convert.ToInt32 throws a
                    // FormatException during the query. An unmatched id leaves editionCode null,
                    // and it is still added under "EditionCode".
                    var editionCode = editions.Where(x => x.EditionID == Convert.ToInt32(editionId)).Select(x => x.EditionCode).FirstOrDefault();
                    string newEditionCode = string.Empty;
                    // NewEditionCode is added only when newEditionId is non-empty and resolves to
                    // a non-empty code. Otherwise the key is absent from the JSON rather than
                    // null.
                    if (!String.IsNullOrEmpty(newEditionId))
                        newEditionCode = editions.Where(x => x.EditionID == Convert.ToInt32(newEditionId)).Select(x => x.EditionCode).FirstOrDefault();
                    var appConfig = objLocalRepository.GetAllAppConfigDetails(tenantCode, comp);
                    dictionary.Add("AppUser", userName);
                    // Each FirstOrDefault(...).Value here requires the named key to exist in the
                    // config for this tenant and company, or a NullReferenceException is thrown,
                    // logged and rethrown.
                    dictionary.Add("ApplicationCode", appConfig.FirstOrDefault(x => x.Key.Trim() == "ProductCode").Value);
                    dictionary.Add("CustomerCode", appConfig.FirstOrDefault(x => x.Key.Trim() == "LMSCustomerCode").Value);
                    dictionary.Add("EditionCode", editionCode);
                    if (!String.IsNullOrEmpty(newEditionCode))
                        dictionary.Add("NewEditionCode", newEditionCode);
                    dictionary.Add("EnvironmentCode", appConfig.FirstOrDefault(x => x.Key.Trim() == "EnvironmentCode").Value);
                    dictionary.Add("RequestBy", loggedUser);
                    dictionary.Add("RequestName", request);
                    var jsonContent = JsonConvert.SerializeObject(dictionary);
                    HttpContent content = new StringContent(jsonContent, UnicodeEncoding.UTF8, "application/json");
                    // IntegratorUrl is a static member set to this tenant's LMSApi value just
                    // before MakeRequest, so it stays set after this call returns.
                    RestClientAPI.IntegratorUrl = appConfig.FirstOrDefault(x => x.Key.Trim() == "LMSApi").Value;
                    var res = RestClientAPI.MakeRequest(jsonContent, "", true);
                    return JsonConvert.DeserializeObject<LMSResponse>(res);
                }
                catch (Exception e)
                {
                    classLogger.logError(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Copies only CultureCode and CultureDesc into new Culture objects. A null or empty
        /// repository result gives an empty list, never null.
        /// </summary>
        public List<Culture> GetCulture(string tenantCode)
        {
            using (NLogger classLogger = new NLogger(string.Empty, tenantCode, MethodInfo.GetCurrentMethod(), tenantCode))
            {
                try
                {
                    var tmpCulture = new List<Culture>();
                    LocalRepository objLocalRepository = new LocalRepository(cs.SetContext(tenantCode));
                    var culture = objLocalRepository.GetCulture();
                    if (culture != null && culture.Count() > 0)
                    {
                        foreach (var i in culture)
                        {
                            var tmpCult = new Culture();
                            tmpCult.CultureCode = i.CultureCode;
                            tmpCult.CultureDesc = i.CultureDesc;
                            tmpCulture.Add(tmpCult);
                        }
                    }
                    return tmpCulture;

                }
                catch (Exception e)
                {
                    classLogger.logError(e);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Copies EditionID, EditionCode and EditionDesc into new Edition objects. A null or empty
        /// repository result returns an empty list.
        /// </summary>
        public List<Edition> GetEditions(string tenantCode)
        {
            using (NLogger classLogger = new NLogger(string.Empty, tenantCode, MethodInfo.GetCurrentMethod(), tenantCode))
            {
                try
                {
                    var tmpEdition = new List<Edition>();
                    LocalRepository objLocalRepository = new LocalRepository(cs.SetContext(tenantCode));
                    var mstEditions = objLocalRepository.GetEdition();
                    if (mstEditions != null && mstEditions.Count() > 0)
                    {
                        foreach (var i in mstEditions)
                        {
                            var editions = new Edition();
                            editions.EditionID = i.EditionID;
                            editions.EditionCode = i.EditionCode;
                            editions.EditionDesc = i.EditionDesc;
                            tmpEdition.Add(editions);
                        }
                    }
                    return tmpEdition;

                }
                catch (Exception e)
                {
                    classLogger.logError(e);
                    throw e;
                }
            }
        }

        /// <summary>
        /// The logger reads "EmployeeCode", while the filter reads "EmpCode", "Company", "UserId"
        /// and "TenantCode". All of these keys must be present or the indexer throws. The method
        /// returns true when any non-deleted user in the same company already has that employee
        /// code.
        /// </summary>
        public bool CheckDuplicateEmp(Dictionary<string, string> dictionary)
        {
            using (NLogger classLogger = new NLogger(dictionary["EmployeeCode"].ToString(), dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod(), dictionary))
            {
                try
                {
                    Expression<Func<MstUser, bool>> wherePredicate = PredicateBuilder.True<MstUser>();
                    wherePredicate = wherePredicate.And(d => d.IsDelete == false);
                    wherePredicate = wherePredicate.And(d => d.EmployeeCode == dictionary["EmpCode"].ToString());
                    wherePredicate = wherePredicate.And(d => d.EmpCompany == dictionary["Company"].ToString());
                    // A blank UserId means a new user, so no row is excluded. With UserId "42",
                    // user 42's own row is skipped, so saving an unchanged code for that user is
                    // not reported as a duplicate.
                    if (!String.IsNullOrEmpty(Convert.ToString(dictionary["UserId"])))
                    {
                        wherePredicate = wherePredicate.And(d => d.UserId != Convert.ToInt32(dictionary["UserId"]));
                    }
                    var users = _repoUser.GetWithFilter(dictionary["TenantCode"].ToString(), wherePredicate);
                    if (users != null && users.Count() > 0)
                    {
                        return true;
                    }
                    return false;
                }
                catch (Exception e)
                {
                    classLogger.logError(e);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Same encrypt-in-place-then-update steps as UpdateNewPassword, including mutating the
        /// caller's dictionary. It returns a fresh User that this method never populates.
        /// </summary>
        public User ChangePassword(Dictionary<string, string> dictionary)
        {
            using (NLogger classLogger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod(), dictionary))
            {
                try
                {
                    var objLocalRepository = new LocalRepository(cs.SetContext(dictionary["TenantCode"].ToString()));
                    User ret = new User();
                    GeneratePassword convertPassword = new GeneratePassword();
                    string strPassword = convertPassword.Encrypt(dictionary["NewPassword"]);
                    dictionary["NewPassword"] = strPassword;
                    objLocalRepository.UpdateNewPassword(dictionary);
                    return ret;
                }
                catch (Exception e)
                {
                    classLogger.logError(e);
                    throw e;
                }
            }
        }
    }
}
