/*
 * Authenticates a tenant user and builds the signed-in User profile. ValidateUser finds the
 * non-deleted user by name or principal name. It then checks the credentials in one of three ways:
 * an LDAP directory bind and search, an Azure AD token check for non-super-admins, or a match on
 * the encrypted password. On success it fills in the role, default company and service center,
 * image, token and sync flags. GenerateJwtToken signs a token with a key derived from the tenant
 * code and stores it per user. GetProfileImage turns an employee image record into a thumbnail
 * URL.
 */
using eWarehouse.Data;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Common;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Collections;
using System.Linq.Expressions;
using System.DirectoryServices;
using TimeZoneNames;
using System.IdentityModel.Tokens.Jwt;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Newtonsoft.Json;

namespace eWarehouse.Master
{
    public partial class UserManager
    {
        GenericRepository<MstUser> _repoUser; GenericRepository<MstRoleAuthorization> _repoRoleAuth; GenericRepository<MstRoleMenu> _repoRoleMenu; GenericRepository<MstEmployeeImage> _repoEmpImage;
        GenericRepository<MstApplicationConfiguration> _repoAppConfig; GenericRepository<MstRole> _role; GenericRepository<MstIntroduction> _repoIntroduction; GenericRepository<MstEnumData> _repoEnumData;
        private readonly IDistributedCache _distributedCache;

        /// <summary>
        /// Resolves the tenant-specific context that every LocalRepository in this class is built
        /// on.
        /// </summary>
        ConnectionSetting cs = new ConnectionSetting();
        /// <summary>
        /// Stores the injected repositories and the distributed cache. No other work is done here.
        /// </summary>
        public UserManager(GenericRepository<MstUser> repoUser, GenericRepository<MstRoleAuthorization> repoRoleAuth,
            GenericRepository<MstRoleMenu> repoRoleMenu, GenericRepository<MstEmployeeImage> repoEmpImage, GenericRepository<MstApplicationConfiguration> repoAppConfig, GenericRepository<MstRole> role, GenericRepository<MstIntroduction> repoIntroduction,
            GenericRepository<MstEnumData> repoEnumData, IDistributedCache distributedCache)
        {
            try
            {
                _repoUser = repoUser;
                _repoRoleAuth = repoRoleAuth; 
                _repoRoleMenu = repoRoleMenu; 
                _repoEmpImage = repoEmpImage;
                _repoAppConfig = repoAppConfig; 
                _role = role; 
                _repoIntroduction = repoIntroduction; 
                _repoEnumData = repoEnumData;
                _distributedCache = distributedCache;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Leaves every repository field null. Instances made this way can only use members that
        /// rely on `cs` alone, such as GenerateJwtToken or TestConnection.
        /// </summary>
        public UserManager()
        {

        }

        /// <summary>
        /// user takes precedence over appUser. When user is null, appUser must be supplied, because
        /// its fields are read without a check.
        /// </summary>
        public string GenerateJwtToken(User user, IOptions<DefaultSetting> defaultSetting, AppUser appUser = null)
        {
            string UserName,
                TenantCode;
            int UserId;

            if (user != null)
            {
                UserName = user.UserName;
                TenantCode = user.TenantCode;
                UserId = user.UserId;
            }
            else
            {
                UserName = appUser.UserName;
                TenantCode = appUser.TenantCode;
                UserId = appUser.UserId;
            }

            try
            {

                // The token carries a fresh GUID as its unique id, plus the name-identifier claim
                // set to the user name.
                var claims = new List<Claim>
                {
                    new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()),
                    new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier",UserName)
                };

                // The signing key is the UTF-8 bytes of the tenant code followed by the configured
                // JwtKey. For example, tenant "T1" with key "abc" signs with the bytes of "T1abc",
                // so tokens from different tenants use different keys.
                var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(TenantCode + defaultSetting.Value.JwtKey));
                var creds = new SigningCredentials(key, "HS256");

                var expires = DateTime.Now.AddHours(Convert.ToDouble(defaultSetting.Value.JwtExpireHours));

                // The configured issuer is used as both issuer and audience, and no not-before
                // time is set.
                var token = new JwtSecurityToken(defaultSetting.Value.JwtIssuer,
                                                 defaultSetting.Value.JwtIssuer,
                                                 claims, null,
                                                 expires, creds);

                // The header's key id is the tenant code, which is the part of the signing key
                // that varies per tenant.
                token.Header.Add("kid", TenantCode);
                var encodedToken = new JwtSecurityTokenHandler().WriteToken(token);

                // Every issued token is stored against the user id with a local-time creation date
                // before it is returned.
                TrnUserToken userToken = new TrnUserToken()
                {
                    JwtToken = encodedToken,
                    UserId = UserId,
                    CreatedDate = DateTime.Now
                };
                var repo = new LocalRepository(cs.SetContext(TenantCode));
                userToken=repo.InsertJwtToken(userToken, TenantCode);
                return encodedToken;
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        /// <summary>
        /// Returns null when no user matches or the credentials fail. Otherwise it returns the
        /// profile built from the matching user. Several configuration keys are read with `.Value`
        /// directly, so they must exist for the tenant: EnableADAuthentication,
        /// EnableAzureADAuthentication, validationtype (when AD is on), WebAPIBase and RootPath.
        /// </summary>
        public User ValidateUser(Login login, IOptions<DefaultSetting> defaultSetting)
        {
            using (NLogger nLogger = new NLogger(login.UserName, login.TenantCode, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { login, defaultSetting }))
            {
                try
                {
                    LocalRepository repo = new LocalRepository(cs.SetContext(login.TenantCode));
                    // "all" loads the tenant-wide settings. These are reloaded per user's default
                    // company further down.
                    var configDetails = repo.GetAllAppConfigDetails(login.TenantCode, "all");
                    string adSetting = configDetails.FirstOrDefault(x => x.Key.Trim() == "EnableADAuthentication").Value;
                    string azureadSetting = configDetails.FirstOrDefault(x => x.Key.Trim() == "EnableAzureADAuthentication").Value;

                    string isSuperAdmin = "false";
                    Expression<Func<MstUser, bool>> filter = PredicateBuilder.True<MstUser>();


                    // The Azure AD filter applies only when a token was sent and the setting is
                    // exactly "true". Otherwise only users not flagged as Azure AD users (false or
                    // null) can match. Both filters accept either the user name or the principal
                    // name.
                    if (login.azureAdToken != null && azureadSetting == "true")
                        filter = PredicateBuilder.And(filter, d => d.IsDelete == false && (d.UserName == login.UserName || d.PrincipalName == login.UserName) && d.IsAzureADuser == true);
                    else
                        filter = PredicateBuilder.And(filter, d => d.IsDelete == false && (d.UserName == login.UserName || d.PrincipalName == login.UserName) && (d.IsAzureADuser == false || d.IsAzureADuser == null));

                    User result = null;

                    IEnumerable<MstUser> objResult = _repoUser.GetWithFilter(login.TenantCode, filter);

                    if (objResult.Any())
                    {
                        // LastRole starts at the current UTC time. It is replaced by the first
                        // user's ModifiedOn, or CreatedOn when ModifiedOn is null. When both are
                        // null, it stays at now, which is later than any earlier LastRoleSyncDate
                        // and so forces a role sync below.
                        DateTime LastRole = DateTime.UtcNow;
                        if (objResult.Select(x => x.ModifiedOn != null ? x.ModifiedOn : x.CreatedOn).FirstOrDefault() != null)
                        {
                            if (objResult.Select(x => x.ModifiedOn != null ? x.ModifiedOn : x.CreatedOn).FirstOrDefault() != null && objResult.Select(x => x.ModifiedOn != null ? x.ModifiedOn : x.CreatedOn).FirstOrDefault().ToString() != "")
                                LastRole = (objResult.Select(x => x.ModifiedOn != null ? x.ModifiedOn : x.CreatedOn).FirstOrDefault()).Value;
                        }

                        int UserId = 0;

                        // A user id is resolved only when AD is enabled ("true" or "1"). The
                        // "userprincipalname" validation type matches on either name; any other
                        // type matches on UserName alone. When no id is found, UserId stays 0 and
                        // the AD branch is skipped.
                        if (adSetting == "true" || adSetting == "1")
                        {
                            var valType = configDetails.FirstOrDefault(x => x.Key.ToLower().Trim() == "validationtype").Value.ToLower();

                            if (valType == "userprincipalname")
                            {
                                UserId = objResult.Where(x => (x.UserName == login.UserName || x.PrincipalName == login.UserName)).Select(x => x.UserId).FirstOrDefault();
                            }
                            else
                            {
                                UserId = objResult.Where(x => x.UserName == login.UserName).Select(x => x.UserId).FirstOrDefault();
                            }
                        }

                        // The super-admin flag comes from the first matching user only.
                        isSuperAdmin = (objResult !=null && objResult.Count()>0? objResult.FirstOrDefault().IsSuperAdmin == true : false) ? "true" : "false";

                        //Local AD Authentication
                        if ((adSetting == "true" || adSetting == "1") && UserId != 0)
                        {
                            try
                            {
                                var adPath = configDetails.FirstOrDefault(x => x.Key.Trim() == "ADLDAPPath");

                                CodeSecurity objCodeSecurity = new CodeSecurity();
                                LDAPParam ldap = new LDAPParam()
                                {
                                    ldapPath = adPath.Value.Trim('/'),
                                    adUserName = login.UserName,
                                    adPassword = login.Password
                                };

                                using DirectoryEntry entry = objCodeSecurity.GetDirectoryEntry(ldap);
                                // Secure authentication is set on the entry before the searcher is
                                // created from it.
                                entry.AuthenticationType = AuthenticationTypes.Secure;
                                using DirectorySearcher search = new DirectorySearcher(entry);

                                // The search attribute follows the same validationtype setting as
                                // the id lookup: userPrincipalName or SAMAccountName. The login
                                // name is passed through CodeSecurity.GetFilter.
                                if (configDetails.FirstOrDefault(x => x.Key.ToLower().Trim() == "validationtype").Value.ToLower() == "userprincipalname")
                                {
                                    objCodeSecurity.filterVal = login.UserName;
                                    search.Filter = "(userPrincipalName=" + objCodeSecurity.GetFilter() + ")";
                                }
                                else
                                {
                                    objCodeSecurity.filterVal = login.UserName;
                                    search.Filter = "(SAMAccountName=" + objCodeSecurity.GetFilter() + ")";
                                }

                                // Only "cn" is requested, because the method only needs to know
                                // whether an entry exists.
                                search.PropertiesToLoad.Add("cn");
                                var usr = search.FindOne();

                                if (usr == null)
                                {
                                    objResult = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                nLogger.logError(ex);
                                objResult = null;
                            }
                        }
                        else if (azureadSetting.ToLower() == "true" && Convert.ToString(isSuperAdmin ?? "false").ToLower() != "true")
                        {
                            string azureAdUserEmail = string.Empty;

                            SecurityToken securityToken = ValidateAzureJwtToken(login);
                            if (securityToken != null)
                            {
                                // The claim compared is the token payload's "preferred_username".
                                azureAdUserEmail = ((JwtSecurityToken)securityToken).Payload["preferred_username"].ToString();

                                // The user is rejected only when the claim matches neither the
                                // stored principal name (compared in lower case on both sides) nor
                                // the lower-cased login name.
                                if (Convert.ToString(objResult.FirstOrDefault().PrincipalName).ToLower() != azureAdUserEmail.ToLower() && login.UserName.ToLower() != azureAdUserEmail)
                                {
                                    objResult = null;
                                }
                            }
                            else { objResult = null; }
                        }
                        else
                        {
                            // The password path encrypts the supplied password and re-queries with
                            // it as an extra filter. It also overwrites login.Password with the
                            // encrypted value, so the caller's Login object changes.
                            GeneratePassword generatePassword = new GeneratePassword();

                            login.Password = generatePassword.Encrypt(login.Password);

                            filter = PredicateBuilder.And(filter, d => d.Password == login.Password );
                            objResult = _repoUser.GetWithFilter(login.TenantCode, filter);
                        }


                        CommonManager common = new CommonManager();

                        Dictionary<string, string> dict = new Dictionary<string, string>();

                        // The profile is built only when a user survived authentication and has a
                        // user name.
                        if (objResult != null && objResult.FirstOrDefault()?.UserName != null)
                        {
                            // The check runs with a cookie hash of "0". It is true only when the
                            // repository returns exactly 1.
                            bool checkLoginExist = repo.CheckLoginExist(login.UserName, login.TenantCode, "0").Equals(1) ? true : false;

                            var localizationManager = new LocalizationManager();
                            // When several users match, each one is processed in turn, and the
                            // result from the last one is returned.
                            foreach (MstUser validUser in objResult)
                            {
                                // Culture is trimmed without a null check, so every matched user
                                // needs a culture.
                                var localization = localizationManager.GetLocalization(validUser.Culture.Trim(), login.TenantCode);
                                MstRole role = repo.GetRoleOnlyById(validUser.RoleId, login.TenantCode);
                                var companyServcenter = repo.GetbyParameters(validUser.UserId, login.TenantCode);
                                List<User> usrData = repo.GetEmpImg(login.TenantCode, validUser.EmployeeCode);
                                string path = string.Empty;
                                byte[] data = null;
                                // Only the first image record for the employee is used for the
                                // path and the data.
                                if (usrData != null && usrData.Count > 0)
                                {
                                    path = usrData?.FirstOrDefault().UserImgPath;
                                    data = usrData?.FirstOrDefault().UserImgData;
                                }
                                if (validUser.UserName != null)
                                {
                                    // TimeZone must be a system time zone id, or
                                    // FindSystemTimeZoneById throws. The short zone name is the
                                    // standard abbreviation for the user's culture. The role must
                                    // exist, because RoleName is read from it directly.
                                    result = new User()
                                    {
                                        UserId = validUser.UserId,
                                        UserName = validUser.UserName,
                                        PrincipalName=validUser.PrincipalName,
                                        EmployeeCode = validUser.EmployeeCode,
                                        EmployeeName = validUser.EmployeeName,
                                        RoleId = validUser.RoleId,
                                        Culture = validUser.Culture,
                                        TimeZone = validUser.TimeZone,
                                        ShortTimeZone = TZNames.GetAbbreviationsForTimeZone(TimeZoneInfo.FindSystemTimeZoneById(validUser.TimeZone).Id, validUser.Culture).Standard,
                                        TenantCode = login.TenantCode,
                                        Email = validUser.Email,
                                        LastActivityDate = validUser.LastActivityDate,
                                        IsActive = validUser.IsActive,
                                        RoleName = role.RoleName,
                                        UserImgPath = path,
                                        UserImgData = data,
                                        IsSuperAdmin = validUser.IsSuperAdmin,
                                        DefaultMenu = validUser.DefaultMenu,
                                        ShowIntroScreen = validUser.ShowIntro,
                                        CheckLoginExist = checkLoginExist
                                    };
                                    // Without a company and service-center record, all three
                                    // defaults are empty strings.
                                    if (companyServcenter == null)
                                    {
                                        result.DefaultCompany = "";
                                        result.DefaultServCenter = "";
                                        result.DefaultServCenterDesc = "";
                                    }
                                    else
                                    {
                                        dict["Company"] = companyServcenter.DefaultCompany;
                                        dict["TenantCode"] = login.TenantCode;
                                        // The service center is wrapped in single quotes before
                                        // being passed on. For example, "SC01" becomes "'SC01'".
                                        dict["ServiceCenterList"] = "'" + companyServcenter.DefaultServiceCenter + "'";
                                        var servicecenterresult = common.GetServiceCenterList(dict);
                                        result.DefaultCompany = companyServcenter.DefaultCompany;
                                        result.DefaultServCenter = companyServcenter.DefaultServiceCenter;
                                        result.DefaultServCenterDesc = servicecenterresult.FirstOrDefault()?.WareHouseDesc ?? "";
                                    }
                                    
                                    // A new token is generated and stored on every successful
                                    // login.
                                    result.JwtToken = GenerateJwtToken(result, defaultSetting);

                                    // The image URL is built from the tenant's WebAPIBase and
                                    // RootPath settings.
                                    result.ProfileImage = GetProfileImage(configDetails.FirstOrDefault(x => x.Key.Trim() == "WebAPIBase").Value, configDetails.FirstOrDefault(x => x.Key.Trim() == "RootPath").Value, result.EmployeeCode, result.UserId.ToString(), login.TenantCode);
                                    // The last-activity time is stamped in UTC and saved back to
                                    // the user row.
                                    validUser.LastActivityDate = DateTime.UtcNow;
                                    _repoUser.Update(validUser, validUser.UserId, login.TenantCode);
                                }
                                // The settings are reloaded for the user's default company, which
                                // is an empty string when none is set. The config-sync check below
                                // uses this reloaded list.
                                configDetails = repo.GetAllAppConfigDetails(login.TenantCode, result.DefaultCompany);
                                // SyncConfigSettings becomes true when any reloaded setting was
                                // modified after the client's last sync. It is left unset when the
                                // client sent no sync date.
                                if (login.LastConfigSyncDate != null)
                                {
                                    if (configDetails.Where(x => x.ModifiedOn != null && x.ModifiedOn > login.LastConfigSyncDate).Count() > 0)
                                    {
                                        result.SyncConfigSettings = true;
                                    }
                                    else
                                    {
                                        result.SyncConfigSettings = false;
                                    }
                                }

                                // A role sync is flagged when the user's last change is later than
                                // the client's last role sync. Otherwise it is flagged when the
                                // user has any warehouse role authorization.
                                if (login.LastRoleSyncDate != null)
                                {
                                    if (LastRole > login.LastRoleSyncDate)
                                    {
                                        result.SyncRoleAuthorization = true;
                                    }
                                    else
                                    {
                                        result.SyncRoleAuthorization = repo.GetRoleAuthorizationByUser(result.UserName, login.TenantCode).Where(x => x.IsWareHouse == true).Count() > 0 ? true : false;
                                    }
                                }

                            }
                        }
                    }
                    // A null return means authentication failed.
                    return result;
                }
                catch (Exception ex)
                { nLogger.logError(ex); throw ex; }
            }
        }

        /// <summary>
        /// Returns a thumbnail endpoint URL, not the image itself. ApiBase needs its own trailing
        /// separator, because it is joined directly to "api/Common/GetThumbnailByLink".
        /// </summary>
        public string GetProfileImage(string ApiBase, string RootPath, string EmpCode, string UserId, string TenantCode)
        {
            using (NLogger nLogger = new NLogger(UserId, TenantCode, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { ApiBase, RootPath, EmpCode,UserId,TenantCode }))
            {
                try
                {
                    EmployeeImageManager eManager = new EmployeeImageManager(_repoEmpImage, _repoUser);
                    EmployeeImageView imgModel = eManager.GetEmployeeImage(UserId, TenantCode, EmpCode);
                    string path = RootPath + imgModel.ImagePath;
                    // The path is set on CheckString before FileExists reads it, so these two
                    // steps must stay in this order.
                    CheckString.filePath = path;
                    if (!CheckString.FileExists())
                    {
                        // A missing image file falls back to a default image under the
                        // employeeImages folder of RootPath.
                        path = RootPath + "\\employeeImages\\default.png";
                    }
                    // The file path is appended to the query string as is, without encoding.
                    return ApiBase + "api/Common/GetThumbnailByLink?filePath=" + path;
                }
                catch (Exception ex)
                {
                    nLogger.logError(ex); throw ex;
                }
            }
        }
    }
}
