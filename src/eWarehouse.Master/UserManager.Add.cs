/*
 * Creates a user for one tenant from a request dictionary and returns the result of the
 * account-created notification. The user JSON is deserialized, and the login name and principal
 * name are taken either from that JSON or from the directory fields, depending on the AD flags.
 * The user row is inserted first, because its generated UserId feeds the company and
 * service-centre rows, the app-config seeding for new companies and the encrypted reset link. The
 * link is shortened when the tenant enables it, and then the notification is sent. Errors inside
 * the try are logged and rethrown.
 */
using eWarehouse.Common;
using eWarehouse.Common.CustomObjects;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Entity;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Master;
using eWarehouse.Notification;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Data.SqlClient;
using System.IdentityModel.Tokens.Jwt;
using System.Reflection;
using System.Security.Claims;
using System.Web;
using static eWarehouse.Common.Constants.Constants;
using static eWarehouse.Common.Master;

namespace eWarehouse.Master
{
    public partial class UserManager
    {
        #region Public Methods - (Add)

        /// <summary>
        /// To Insert The User Details
        /// </summary>
        /// <param name="dictionary"> dictionary object as params</param>
        /// <returns>User details returned by the notification</returns>
        public UserDetails Add(Dictionary<string, dynamic> dictionary)
        {
            // Deserialized before the logger is created, because the logger needs TenantCode. A
            // missing "UserData" key or bad JSON fails here, outside the try, so it is not logged.
            var user = JsonConvert.DeserializeObject<UserDetails>(dictionary["UserData"].ToString());
            using (var logger = new NLogger(string.Empty, user.TenantCode, MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    var callbackUrl = dictionary["CallBackUrl"].ToString();
                    // The flags are lowered before comparison, so "True" and "TRUE" both match
                    // "true". Any other value is treated as neither "true" nor "false".
                    var isAd = dictionary["IsAD"].ToString().ToLower();
                    var isAzureAD = dictionary["IsAzureAD"].ToString().ToLower();
                    var shift = Convert.ToString(dictionary["Shift"]);

                    dynamic username, principalName;
                    // Local names are used only when both flags are exactly "false". For example,
                    // IsAD "false" with IsAzureAD "true" takes the directory branch.
                    if (isAd == "false" && isAzureAD == "false")
                    {
                        username = Convert.ToString(user.UserName.Trim());
                        principalName = Convert.ToString(user.Email.Trim());
                    }
                    else
                    {
                        username = Convert.ToString(dictionary["SAMAccountName"]);
                        principalName = Convert.ToString(dictionary["UPNUserName"]);
                    }

                    List<CompanyServiceCentre> companyServiceCentreData = JsonConvert.DeserializeObject<List<CompanyServiceCentre>>(dictionary["LstObject"].ToString());

                    // Repository bound to the tenant's context, used for the detail rows and the
                    // app-config checks below.
                    LocalRepository localRepository = new LocalRepository(cs.SetContext(user.TenantCode));
                    // No password is stored. The reset link built below carries the encrypted
                    // UserId instead.
                    var objMstEntityUser = new MstUser
                    {
                        UserName = username,
                        Password = string.Empty,
                        EmployeeCode = user.EmployeeCode.Trim(),
                        EmployeeName = user.EmployeeName.Trim(),
                        RoleId = user.RoleId,
                        Culture = user.Culture,
                        TimeZone = user.TimeZone,
                        IxberiaUserId = user.IxberiaUserId ?? string.Empty,
                        IxberiaDistributerId = user.IxberiaDistributerId ?? string.Empty,
                        TechnicianType = user.TechnicianType,
                        Email = user.Email.Trim(),
                        IsActive = user.IsActive,
                        MobileView = user.MobileView,
                        MobileDeviceToken = user.MobileDeviceToken,
                        MobileDeviceType = user.MobileDeviceType,
                        LastActivityDate = user.LastActivityDate,
                        IsDelete = false,
                        CreatedOn = DateTime.UtcNow,
                        CreatedBy = user.CreatedBy,
                        IsADUser = isAd == "true" ? true : false,
                        IsAzureADuser = isAzureAD == "true" ? true : false,
                        Shift = shift,
                        EmpCompany = user.EmpCompany,
                        IsSuperAdmin = user.IsSuperAdmin ?? false,
                        DefaultMenu = user.DefaultMenu,
                        ShowIntro = true,
                        EditionID = user.EditionId,
                        PrincipalName = principalName

                    };

                    // Users created inactive get their InActiveDate stamped at creation time.
                    if (!(user.IsActive))
                    {
                        objMstEntityUser.InActiveDate = DateTime.UtcNow;
                    }

                    // The returned entity carries the generated UserId that every later step
                    // depends on.
                    var dbUser = _repoUser.Insert(objMstEntityUser, user.TenantCode);

                    // One instance is reused for all iterations. Each pass overwrites every field
                    // before the repository call, and DefaultCompany and DefaultServiceCenter are
                    // the same on every row.
                    var objMstCompanyAndServiceCenterDetail = new MstCompanyAndServiceCenterDetail();

                    foreach (var item in companyServiceCentreData)
                    {
                        objMstCompanyAndServiceCenterDetail.UserId = dbUser.UserId;
                        objMstCompanyAndServiceCenterDetail.Company = item.Company;
                        objMstCompanyAndServiceCenterDetail.ServiceCenter = item.ServiceCenter;
                        objMstCompanyAndServiceCenterDetail.DefaultCompany = user.DefaultCompany;
                        objMstCompanyAndServiceCenterDetail.DefaultServiceCenter = user.DefaultServCenter;
                        objMstCompanyAndServiceCenterDetail.CreatedBy = user.CreatedBy;
                        objMstCompanyAndServiceCenterDetail.CreatedOn = DateTime.UtcNow;
                        localRepository.UpdateCompServiceCenterDetails(objMstCompanyAndServiceCenterDetail, user.TenantCode);
                    }

                    // Duplicates are removed so each company is checked once. For example,
                    // (C1,S1), (C1,S2), (C2,S1) yields C1 and C2, and config is inserted only for
                    // those that lack it.
                    var distinctCompanies = companyServiceCentreData.Select(x => x.Company).Distinct().ToList();

                    foreach (var distinctCompany in distinctCompanies.ToList())
                    {
                        // check whether the company id exists already or Not
                        if (!localRepository.checkAppConfExistForComp(distinctCompany, user.TenantCode))
                        {
                            localRepository.insertAppConfigForComp(distinctCompany, user.TenantCode, dbUser.UserId.ToString());
                        }
                    }

                    // Copied onto the user object so the notification sees the new id.
                    user.UserId = dbUser.UserId;
                    var generatePassword = new GeneratePassword();
                    var objNotificationManager = new NotificationManager();
                    // Only IsAD chooses the event type. Azure AD users get the normal
                    // account-created notification.
                    var notificationType = isAd == "true" ? NotificationEventType.NonEwarehouseUserAccountCreated : NotificationEventType.UserAccountCreatedNotification;
                    // For IsAD "true" the link is empty. Otherwise it is
                    // callbackUrl?userId=…&customerCode=…, with each value encrypted and then
                    // URL-encoded so it can travel in the query string.
                    string passwordResetUrl = isAd == "true" ? "" : (callbackUrl.Trim() +
                                            "?userId=" + HttpUtility.UrlEncode(generatePassword.Encrypt(Convert.ToString(dbUser.UserId).Trim())) +
                                            "&customerCode=" + HttpUtility.UrlEncode(generatePassword.Encrypt(user.TenantCode.Trim())));

                    #region URL Shortner

                    var tinyURLClient = new TinyURLClient(_repoAppConfig);
                    localRepository.GetAllAppConfigDetails(user.TenantCode.Trim(), "all");
                    // Shortening happens only when UseTinyURL equals "true" exactly, since this
                    // comparison is case-sensitive. An empty AD link is also passed to the
                    // shortener when the setting is enabled.
                    if (string.Compare(localRepository.GetAppConfigDetails("UseTinyURL", user.TenantCode.Trim()).Value, "true", StringComparison.CurrentCulture) == 0)
                    {
                        passwordResetUrl = tinyURLClient.MakeRequestPost(passwordResetUrl, user.TenantCode);
                    }

                    #endregion

                    // The user object returned by the notification manager replaces the local one
                    // and becomes the method's result.
                    user = objNotificationManager.SendUserNotification(notificationType, (int)AppEnums.Module.UserApprovalMail, user.DefaultCompany, user.DefaultServCenter, user.TenantCode, user, passwordResetUrl);

                    return user;
                }
                catch (Exception ex)
                {
                    // The error is logged with the tenant context before being rethrown, so the
                    // caller still sees the failure.
                    logger.logError(ex);
                    throw ex;
                }
            }
        }
        #endregion      
    }
}
