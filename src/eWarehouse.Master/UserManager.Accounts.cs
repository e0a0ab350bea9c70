/*
 * Handles tenant user accounts: editing and deleting users, loading a user with their company and
 * service-centre assignments and the culture list, reading login-page environment settings,
 * storing mobile device tokens, searching user names by prefix, validating Azure AD tokens and
 * authenticating API clients into a JWT. Each method runs inside an NLogger scope built from the
 * tenant code and the call arguments. Data access goes through a LocalRepository bound to the
 * tenant by cs.SetContext, or through the shared _repoUser field. Errors are logged and rethrown,
 * except in Azure token validation, which logs and returns null.
 */
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Reflection;

namespace eWarehouse.Master
{
    public partial class UserManager
    {
        #region User Edit

        /// <summary>
        /// Method for editing user
        /// </summary>
        public UserDetails Edit(Dictionary<string, object> dictionary)
        {
            // The user payload arrives as a JSON string under "UserData". It is parsed before the
            // logger is created because the logger needs its TenantCode, so a parse failure here
            // is neither caught nor logged by this method.
            var entity = JsonConvert.DeserializeObject<UserDetails>(dictionary["UserData"].ToString());
            using (var logger = new NLogger(string.Empty, entity.TenantCode, MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    // Shift and the company/service-centre list are separate dictionary entries,
                    // not part of the UserData JSON, so callers must supply both "Shift" and
                    // "LstObject" keys.
                    var shift = Convert.ToString(dictionary["Shift"]);
                    var LstCompSerCent = JsonConvert.DeserializeObject<List<CompanyServiceCentre>>(dictionary["LstObject"].ToString());
                    var _reposUser = new LocalRepository(cs.SetContext(entity.TenantCode));
                    // UserName, EmployeeCode and Email are trimmed without a null check, so each
                    // must be present; EmployeeName below is the one text field that tolerates
                    // null.
                    MstUser user = new MstUser
                    {
                        UserId = entity.UserId,
                        UserName = entity.UserName.Trim(),
                        EmployeeCode = entity.EmployeeCode.Trim(),
                        RoleId = entity.RoleId,
                        Culture = entity.Culture,
                        TimeZone = entity.TimeZone,
                        TechnicianType = entity.TechnicianType,
                        Email = entity.Email.Trim(),
                        IsActive = entity.IsActive
                    };
                    // Null Ixberia ids are stored as empty strings rather than nulls.
                    user.IxberiaDistributerId = entity.IxberiaDistributerId ?? string.Empty;
                    user.IxberiaUserId = entity.IxberiaUserId ?? string.Empty;
                    user.LastActivityDate = entity.LastActivityDate;
                    // The user row's ModifiedOn is the server's UTC time, while the assignment
                    // rows below take ModifiedOn from the incoming entity.
                    user.ModifiedOn = System.DateTime.UtcNow;
                    user.ModifiedBy = entity.ModifiedBy;
                    user.Shift = shift;
                    user.EmpCompany = entity.EmpCompany;
                    user.EmployeeName = entity.EmployeeName?.Trim() ?? string.Empty;
                    user.DefaultMenu = entity.DefaultMenu;
                    user.EditionID = entity.EditionId;
                    user.IsSuperAdmin = entity.IsSuperAdmin ?? false;
                    // An inactive user gets InActiveDate set to the current UTC time on every
                    // save, not only on the first deactivation. Reactivating leaves InActiveDate
                    // unset on this object.
                    if (entity.IsActive == false)
                    {
                        user.InActiveDate = System.DateTime.UtcNow;
                    }

                    // The repository's returned MstUser replaces the local one, so the UserId and
                    // audit fields copied back to the caller come from the stored row.
                    user = _reposUser.UpdateUserDetails(user, entity.TenantCode);
                    // Existing assignments are deleted before the new list is written, so the
                    // saved set is exactly LstCompSerCent. An empty list leaves the user with no
                    // company or service-centre rows.
                    _reposUser.DeleteCompServiceCenterDetailsOfUser(user.UserId, entity.TenantCode);
                    // One instance is created and re-filled on each loop pass, so every
                    // UpdateCompServiceCenterDetails call receives the same object carrying that
                    // pass's values.
                    MstCompanyAndServiceCenterDetail MstCompanyAndServiceCenterDetail = new MstCompanyAndServiceCenterDetail();

                    foreach (CompanyServiceCentre detail in LstCompSerCent)
                    {
                        MstCompanyAndServiceCenterDetail.UserId = user.UserId;
                        MstCompanyAndServiceCenterDetail.Company = detail.Company;
                        MstCompanyAndServiceCenterDetail.ServiceCenter = detail.ServiceCenter;
                        // The default company and service centre come from the entity, not the
                        // list item, so every assignment row carries the same defaults. For
                        // example, two rows for companies A and B with DefaultCompany "A" both
                        // store "A".
                        MstCompanyAndServiceCenterDetail.DefaultCompany = entity.DefaultCompany;
                        MstCompanyAndServiceCenterDetail.DefaultServiceCenter = entity.DefaultServCenter;
                        MstCompanyAndServiceCenterDetail.ModifiedBy = entity.ModifiedBy;
                        MstCompanyAndServiceCenterDetail.ModifiedOn = entity.ModifiedOn;
                        _reposUser.UpdateCompServiceCenterDetails(MstCompanyAndServiceCenterDetail, entity.TenantCode);
                    }

                    // Distinct is applied so each company is checked once even when it appears
                    // under several service centres. For example, rows (A,SC1), (A,SC2) and
                    // (B,SC3) yield companies A and B.
                    List<string> companies = LstCompSerCent.Select(x => x.Company).Distinct().ToList();
                    foreach (string distinctcomp in companies)
                    {
                        // App configuration for a company is created only when none exists yet,
                        // and the editing user's id, as a string, is passed with it.
                        var result = _reposUser.checkAppConfExistForComp(distinctcomp, entity.TenantCode);
                        if (result == false)
                        {
                            _reposUser.insertAppConfigForComp(distinctcomp, entity.TenantCode,user.UserId.ToString());
                        }
                    }
                    // The caller's entity is refreshed from the saved user, so it reflects what
                    // the repository stored. Fields not listed here, such as Shift and EmpCompany,
                    // keep the values the caller sent.
                    entity.UserId = user.UserId;
                    entity.UserName = user.UserName;
                    entity.EmployeeCode = user.EmployeeCode;
                    entity.RoleId = user.RoleId;
                    entity.Culture = user.Culture;
                    entity.TimeZone = user.TimeZone;
                    entity.TechnicianType = user.TechnicianType;
                    entity.Email = user.Email;
                    entity.IsActive = user.IsActive;
                    entity.IxberiaDistributerId = user.IxberiaDistributerId;
                    entity.IxberiaUserId = user.IxberiaUserId;
                    entity.LastActivityDate = user.LastActivityDate;
                    entity.CreatedOn = user.CreatedOn;
                    entity.CreatedBy = user.CreatedBy;
                    entity.ModifiedOn = user.ModifiedOn;
                    entity.ModifiedBy = user.ModifiedBy;
                    entity.IsSuperAdmin = user.IsSuperAdmin;
                    return entity;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    // Exceptions are rethrown after logging so the caller still sees the failure.
                    throw ex;
                }
            }
        }
        #endregion

        #region User Delete

        /// <summary>
        /// Method for deleting user
        /// </summary>
        public void DeleteUser(int userId, string tenantCode, string deleteDate)
        {
            // The user id is the logger's user key and the arguments are logged with the call.
            // DeleteUser passes deleteDate through unchanged, as a string, to the repository.
            using (var logger = new NLogger(userId.ToString(), tenantCode, MethodBase.GetCurrentMethod(), userId, tenantCode, deleteDate))
            {
                try
                {
                    var _reposUser = new LocalRepository(cs.SetContext(tenantCode));
                    _reposUser.DeleteUser(userId, tenantCode, deleteDate);
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }

        #endregion

        #region Get User By Id

        /// <summary>
        /// Method for getting user
        /// </summary>
        public UserDetails GetUserById(int userId, string tenantCode)
        {
            using (var logger = new NLogger(userId.ToString(), tenantCode, MethodBase.GetCurrentMethod(), userId, tenantCode))
            {
                try
                {
                    var _repoRole = new LocalRepository(cs.SetContext(tenantCode));
                    // The tenant's first edition is read up front and serves as the fallback when
                    // the user has no edition set.
                    var defaultedition = _repoRole.GetEdition().FirstOrDefault();
                    // The user is read through the shared _repoUser field, while the
                    // service-centre and culture lookups below use a repository bound to the
                    // tenant.
                    MstUser user = _repoUser.GetbyId(userId, tenantCode);
                    UserDetails userdetails = new UserDetails();
                    // When no user matches the id, an empty UserDetails is returned rather than
                    // null. Its lists stay unset in that case.
                    if (user != null)
                    {
                        userdetails.UserId = user.UserId;
                        userdetails.UserName = user.UserName;
                        userdetails.PrincipalName = user.PrincipalName;
                        userdetails.EmployeeCode = user.EmployeeCode;
                        userdetails.EmployeeName = user.EmployeeName;
                        userdetails.RoleId = user.RoleId;
                        userdetails.Culture = user.Culture;
                        userdetails.TimeZone = user.TimeZone;
                        userdetails.EmpCompany = user.EmpCompany;
                        userdetails.TechnicianType = user.TechnicianType;
                        userdetails.Email = user.Email;
                        userdetails.IsActive = user.IsActive;
                        userdetails.IxberiaDistributerId = user.IxberiaDistributerId;
                        userdetails.IxberiaUserId = user.IxberiaUserId;
                        userdetails.MobileView = user.MobileView;
                        userdetails.MobileDeviceToken = user.MobileDeviceToken;
                        userdetails.MobileDeviceType = user.MobileDeviceType;
                        userdetails.LastActivityDate = user.LastActivityDate;
                        userdetails.CreatedOn = user.CreatedOn;
                        userdetails.CreatedBy = user.CreatedBy;
                        userdetails.ModifiedOn = user.ModifiedOn;
                        userdetails.ModifiedBy = user.ModifiedBy;
                        userdetails.Shift = user.Shift;
                        userdetails.DefaultMenu = user.DefaultMenu;
                        // An EditionID of 0 means none is assigned, so the default edition's id is
                        // reported instead. For example, a stored 0 with a first edition of 3
                        // gives 3, while a stored 5 stays 5.
                        userdetails.EditionId = user.EditionID == 0 ? defaultedition.EditionID : user.EditionID;
                        userdetails.IsSuperAdmin = user.IsSuperAdmin;
                        userdetails.IsADUser = user.IsADUser;
                        userdetails.IsAzureADUser = user.IsAzureADuser;

                        List<ComServCentr> LstDetails = new List<ComServCentr>();
                        var _repoCulture = new LocalRepository(cs.SetContext(tenantCode));
                        // Each stored assignment row is projected into a ComServCentr with its
                        // company, service centre and the defaults stored on that row.
                        var Details = _repoCulture.GetComServByUser(user.UserId, tenantCode);

                        if (Details != null && Details.Count() > 0)
                        {
                            foreach (MstCompanyAndServiceCenterDetail data in Details)
                            {
                                ComServCentr ObjDetails = new ComServCentr()
                                {
                                    Company = data.Company,
                                    ServiceCenter = data.ServiceCenter,
                                    DefaultCompany = data.DefaultCompany,
                                    DefaultServiceCenter = data.DefaultServiceCenter
                                };
                                LstDetails.Add(ObjDetails);
                            }
                        }
                        /* Fetch Company Service Center List End */
                        userdetails.listComServCentr = LstDetails;

                        /* Fetch Culture List Start */
                        List<Culture> LstCulture = new List<Culture>();
                        // The full culture list is attached alongside the user, presumably for
                        // populating a selection, and it is an empty list when none are stored.
                        var cultures = _repoCulture.GetCulture();
                        if (cultures != null && cultures.Count() > 0)
                        {
                            foreach (MstCulture data in cultures)
                            {
                                Culture ObjCulture = new Culture()
                                {
                                    CultureCode = data.CultureCode,
                                    CultureDesc = data.CultureDesc
                                };
                                LstCulture.Add(ObjCulture);
                            }
                        }
                        /* Fetch Culture List End */
                        userdetails.ListCulture = LstCulture;
                    }
                    return userdetails;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }

        #endregion

        #region Get User ADEnvironment Details

        /// <summary>
        /// Method for getting user AD Environment details
        /// </summary>
        public Login GetADEnvironment(string tenantCode)
        {
            using (var logger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode))
            {
                try
                {
                    Login login = new Login();
                    var repoUser = new LocalRepository(cs.SetContext(tenantCode));
                    // The "all" argument loads every app-config entry for the tenant, and each
                    // setting below is found by trimmed key.
                    var list = repoUser.GetAllAppConfigDetails(tenantCode, "all");
                    // The login object is built from these settings: AD and Azure AD flags,
                    // environment code, validation type, version values, customer code and the app
                    // image link.
                    login.ADEnabled = Convert.ToBoolean(list.FirstOrDefault(x => (x.Key.Trim() == "EnableADAuthentication")).Value);
                    login.Environment = list.FirstOrDefault(x => (x.Key.Trim() == "EnvironmentCode")).Value;
                    login.ValidationType = list.FirstOrDefault(x => (x.Key.Trim() == "ValidationType")).Value;
                    var imageappconfig = list.FirstOrDefault(x => x.Key.Trim() == "eInspectionLogoPath");
                    // A configured logo path is looked up as an app image record. If no logo is
                    // configured, or the image record has an empty path, the default intro image
                    // under ApplicationImages is used instead.
                    if (imageappconfig.Value != null && imageappconfig.Value != "")
                    {
                        var image = repoUser.GetAppImageDetails(imageappconfig.Value, tenantCode);
                        if (image != null && image.ImagePath != "")
                        {
                            // The image link routes through the Web API thumbnail endpoint, with
                            // the file path built from ThumbLocalUrl plus the image's stored path.
                            login.AppImage = list.FirstOrDefault(x => x.Key.Trim() == "WebAPIBase").Value + "api/Common/GetThumbnailByLink?filePath=" + list.FirstOrDefault(x => x.Key.Trim() == "ThumbLocalUrl").Value + image.ImagePath;
                        }
                        else
                        {
                            login.AppImage = list.FirstOrDefault(x => x.Key.Trim() == "WebAPIBase").Value + "api/Common/GetThumbnailByLink?filePath=" + list.FirstOrDefault(x => x.Key.Trim() == "ThumbLocalUrl").Value + "\\ApplicationImages\\ic_intro_image1.png";
                        }
                    }
                    else
                    {
                        login.AppImage = list.FirstOrDefault(x => x.Key.Trim() == "WebAPIBase").Value + "api/Common/GetThumbnailByLink?filePath=" + list.FirstOrDefault(x => x.Key.Trim() == "ThumbLocalUrl").Value + "\\ApplicationImages\\ic_intro_image1.png";
                    }
                    // The image date is the logo setting's ModifiedOn, or its CreatedOn when it
                    // was never modified, so clients can tell when the image changed.
                    login.AppImageModifiedDate = imageappconfig.ModifiedOn ?? imageappconfig.CreatedOn;
                    login.Version = list.FirstOrDefault(x => (x.Key.Trim() == "Version")).Value;
                    login.VersionCode = list.FirstOrDefault(x => (x.Key.Trim() == "VersionCode")).Value;
                    login.CustomerCode = list.FirstOrDefault(x => (x.Key.Trim() == "LMSCustomerCode")).Value;
                    login.IsAzureAD = Convert.ToBoolean(list.FirstOrDefault(x => (x.Key.Trim() == "EnableAzureADAuthentication")).Value);

                    // The flag is compared as lower-case text "true" to decide whether to attach
                    // Azure configuration. Only in that case is the Azure AD configuration for the
                    // default AD service fetched, with an empty user name, through the distributed
                    // cache.
                    if (list.Where(x => x.Key.Trim() == "EnableAzureADAuthentication").FirstOrDefault().Value.ToLower() == "true")
                    {
                        AzureConfigurationManager _azureManager = new AzureConfigurationManager(_distributedCache);
                        var details = _azureManager.GetAzureADConfguration(tenantCode, "", Common.AppEnums.DefaultADService);
                        login.azureConfiguration = details;
                    }
                    return login;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }

        #endregion

        #region Set Device Token value

        /// <summary>
        /// Method for set device token
        /// </summary>
        public bool SetDeviceToken(int userId, string token, string deviceType, string tenantCode)
        {
            using (var logger = new NLogger(userId.ToString(), tenantCode, MethodBase.GetCurrentMethod(), userId, token, deviceType, tenantCode))
            {
                try
                {
                    var _reposUser = new LocalRepository(cs.SetContext(tenantCode));
                    // Success is judged only by whether the repository returned a non-null result
                    // after storing the token and device type.
                    var dt = _reposUser.UpdateDeviceToken(userId, token, deviceType, tenantCode);
                    if (dt == null)
                        return false;
                    else
                        return true;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }
        #endregion

        #region User Name based on Prefix

        /// <summary>
        /// Method for get user name based on prefix
        /// </summary>
        public List<User> GetUserNames(Dictionary<string, string> dictionary)
        {
            using (var logger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    List<User> userslist = new List<User>();
                    var _reposUser = new LocalRepository(cs.SetContext(dictionary["TenantCode"]));
                    // The AD authentication setting is read from tenant app config and passed to
                    // the prefix search, so the set of matching users depends on that flag.
                    bool adEnabled = Convert.ToBoolean(_reposUser.GetAppConfigDetails("EnableADAuthentication", dictionary["TenantCode"]).Value);
                    var users = _reposUser.GetUserNameByPrefix(dictionary["Prefix"], adEnabled);
                    // Only UserId and UserName are copied into the result, and no matches give an
                    // empty list.
                    if (users != null && users.Count() > 0)
                    {
                        foreach (MstUser data in users)
                        {
                            User EmployeeDetail = new User();
                            EmployeeDetail.UserId = data.UserId;
                            EmployeeDetail.UserName = data.UserName;
                            userslist.Add(EmployeeDetail);
                        }
                    }
                    return userslist;
                }
                catch (Exception ex)
                {

                    logger.logError(ex);
                    throw ex;
                }
            }
        }
        #endregion

        #region Validate Azure Jwt Token

        /// <summary>
        /// Method for validating azure JWT Token
        /// </summary>
        public SecurityToken ValidateAzureJwtToken(Login login)
        {
            // This method logs with the login's user name and tenant, and any failure is logged
            // and turned into a null return rather than rethrown.
            using (var logger = new NLogger(login.UserName, login.TenantCode, MethodBase.GetCurrentMethod(), login))
            {
                try
                {
                    var userRepo = new LocalRepository(cs.SetContext(login.TenantCode));
                    // The tenant's Azure setup for this user and the default AD service supplies
                    // the directory tenant id and application client id. Both are lower-cased
                    // before use.
                    AzureConfiguration azureConfiguration = userRepo.GetAzureServiceSetup(login.TenantCode, login.UserName, Common.AppEnums.DefaultADService);
                    string tenantId = azureConfiguration.TenantID.ToLower();
                    string clientId = azureConfiguration.ClientID.ToLower();
                    // The expected issuer is the v2.0 endpoint of the directory tenant, and tokens
                    // from a v1 issuer fail validation against it.
                    string authority = String.Format(CultureInfo.InvariantCulture, "https://login.microsoftonline.com/{0}/v2.0", tenantId);

                    //We have to hit the discovery url  to get to signing key so that we can varify the recieved token now that we know the issuer, this is critical piece.
                    string discoveryEndpoint = String.Format(CultureInfo.InvariantCulture, "https://login.microsoftonline.com/{0}/.well-known/openid-configuration", tenantId);
                    ConfigurationManager<OpenIdConnectConfiguration> configurationManager = new(discoveryEndpoint, new OpenIdConnectConfigurationRetriever());
                    // Signing keys are fetched from the tenant's OpenID discovery document and
                    // waited on synchronously. ConfigureAwait(false) keeps the blocking wait from
                    // resuming on the captured context.
                    OpenIdConnectConfiguration config = configurationManager.GetConfigurationAsync().ConfigureAwait(continueOnCapturedContext: false).GetAwaiter().GetResult();

                    JwtSecurityTokenHandler jwtHandler = new();

                    // The token must be issued for this client id by the tenant authority, carry a
                    // signature from one of the discovered keys, and be within its validity
                    // period.
                    TokenValidationParameters parameters = new ()
                    {
                        ValidAudience = clientId,
                        ValidIssuer = authority,
                        IssuerSigningKeys = config.SigningKeys,
                        ValidateLifetime = true
                    };
                    // ValidateToken throws on any failed check, which the catch below turns into
                    // null. On success, the parsed token is returned to the caller.
                    jwtHandler.ValidateToken(login.azureAdToken, parameters, out var securityToken);
                    return securityToken;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    return null;
                }
            }
        }
        #endregion

        #region User Authentication

        /// <summary>
        /// Method for validating the user
        /// </summary>
        public User Authenticate(Dictionary<string, string> dictionary, IOptions<DefaultSetting> defaultSetting)
        {
            using (var logger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary, defaultSetting))
            {
                try
                {
                    Login login = new Login();
                    // The API client is looked up by ClientId, ClientSecretKey and tenant, and no
                    // match returns null before any user lookup.
                    var apiDetails = new LocalRepository(cs.SetContext(dictionary["TenantCode"].ToString())).GetAuthrizedUser(dictionary["ClientId"], dictionary["ClientSecretKey"], dictionary["TenantCode"].ToString());
                    if (apiDetails.FirstOrDefault() == null)
                    {
                        return null;
                    }
                    GeneratePassword DecryptPassword = new GeneratePassword();
                    login.UserName = apiDetails.FirstOrDefault().UserName;
                    // The client's stored password is decrypted into the login object, while the
                    // user query below matches on user name only.
                    login.Password = DecryptPassword.Decrypt(apiDetails.FirstOrDefault().Password);
                    login.TenantCode = dictionary["TenantCode"].ToString();
                    // The filter starts from an always-true predicate and adds the conditions that
                    // the user is not deleted and matches the client's user name.
                    Expression<Func<MstUser, bool>> whereClause = PredicateBuilder.And(PredicateBuilder.True<MstUser>(), d => (d.IsDelete == false && d.UserName == login.UserName));
                    var _reposRole = new LocalRepository(cs.SetContext(login.TenantCode));
                    IEnumerable<MstUser> users = _repoUser.GetWithFilter(login.TenantCode, whereClause);
                    User _user = null;
                    if (users != null)
                    {
                        // Each matching user overwrites _user, so with several matches the last
                        // one processed is returned. With no matches the result stays null.
                        foreach (MstUser item in users)
                        {
                            // Role and assignment are read per user. RoleName is read without a
                            // null check, so the role must exist.
                            var role = _reposRole.GetRoleOnlyById(item.RoleId, login.TenantCode);
                            var compMaster = _reposRole.GetbyParameters(item.UserId, login.TenantCode);
                            if (item.UserName != null)
                            {
                                _user = new User()
                                {
                                    UserId = item.UserId,
                                    UserName = item.UserName,
                                    EmployeeCode = item.EmployeeCode,
                                    RoleId = item.RoleId,
                                    Culture = item.Culture,
                                    TimeZone = item.TimeZone,
                                    TenantCode = login.TenantCode,
                                    Email = item.Email,
                                    LastActivityDate = item.LastActivityDate,
                                    IsActive = item.IsActive,
                                    RoleName = role.RoleName
                                };
                                // A user with no assignment row gets empty default company and
                                // service centre instead of null.
                                if (compMaster == null)
                                {
                                    _user.DefaultCompany = "";
                                    _user.DefaultServCenter = "";
                                }
                                else
                                {
                                    _user.DefaultCompany = compMaster.DefaultCompany;
                                    _user.DefaultServCenter = compMaster.DefaultServiceCenter;
                                }
                                // The JWT is built from the completed user, after the defaults are
                                // set, so any claims taken from them are filled in.
                                _user.JwtToken = GenerateJwtToken(_user, defaultSetting, null);
                                // Each successful authentication records the current UTC time as
                                // the user's last activity and saves the row.
                                item.LastActivityDate = System.DateTime.UtcNow;
                                _repoUser.Update(item, item.UserId, login.TenantCode);
                            }
                        }
                    }
                    return _user;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    // A bare throw keeps the original stack trace after logging.
                    throw;
                }
            }
        }
        
        #endregion
    }
}
