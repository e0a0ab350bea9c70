/*
 * Signs a mobile app user in to a tenant and returns a fully populated AppUser, or null when
 * sign-in fails. Tenant settings in the application configuration pick the check: Azure AD, an
 * on-premises directory bind over LDAP, or a local encrypted password match. Those settings also
 * shape the user filter built with PredicateBuilder. Once a user passes, the method fills the
 * profile, default company and service center, a JWT from GenerateJwtToken, menus with ERP
 * parameter flags, transaction types and history filters. When the client sends last sync dates,
 * it also returns role authorizations and configuration rows changed since then. The list
 * lMstApplicationConfiguration is loaded for "all" first, then reloaded for the user's default
 * company, and every later lookup reads that reloaded list.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Dynamic;
using System.Linq.Expressions;
using System.Net.Http;
using System.Web;
using eWarehouse.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Master;
using Microsoft.Extensions.Options;
using System.Security.Cryptography;
using eWarehouse.Model.Common;
using eWarehouse.Model.Application;
using eWarehouse.Model.Common.Request;
using eWarehouse.Model.Common.Response;
using eWarehouse.Notification.Application;
using TimeZoneNames;
using eWarehouse.ERPIntegrator;
using Microsoft.IdentityModel.Tokens;
using System.Security.Claims;
using System.IdentityModel.Tokens.Jwt;
using Microsoft.Graph;

namespace eWarehouse.Master
{
    public partial class UserManager
    {
        /// <summary>
        /// Reads UserName, TenantCode, Password, IsAzureAD, LastRoleSyncDate and LastConfigSyncDate
        /// from login; defaultSetting is only passed on to GenerateJwtToken.
        /// </summary>
        public AppUser ValidateAppUser(Login login, IOptions<DefaultSetting> defaultSetting)
        {
            // The logger records the user, tenant, current method and arguments, and is disposed
            // when the method leaves; both catch blocks below write to it.
            using (NLogger logger = new NLogger(login.UserName, login.TenantCode, System.Reflection.MethodBase.GetCurrentMethod(),
                                                                                new object[] { login, defaultSetting }))
            {
                // Any exception that escapes the inner steps is logged and then rethrown by the
                // outer catch, so the caller still receives it.
                try
                {
                    // Gathers mapped configuration entries during the config sync; it stays empty
                    // unless that sync finds changed rows.
                    var applicationConfigurations = new List<Model.Master.ApplicationConfiguration>();
                    // repo1 is bound to the tenant's own context through cs.SetContext and serves
                    // every configuration, default, menu and role lookup below.
                    LocalRepository repo1 = new LocalRepository(cs.SetContext(login.TenantCode));
                    // This first load uses the company value "all"; the list is reloaded later
                    // with the user's default company.
                    List<MstApplicationConfiguration> lMstApplicationConfiguration = repo1.GetAllAppConfigDetails(login.TenantCode, "all");
                    // The key is trimmed but the value is not normalized, so the AD checks below
                    // match only the exact strings "true"/"1" or "false"/"0"; a value such as
                    // "True" matches neither.
                    string ADAuthenticationEnabled = lMstApplicationConfiguration.FirstOrDefault(x => x.Key.Trim() == "EnableADAuthentication").Value;
                    // Lowercased here, so any casing of "userprincipalname" selects principal-name
                    // matching; every other value falls back to matching on the user name.
                    string validationType = lMstApplicationConfiguration.FirstOrDefault(x => x.Key.ToLower().Trim() == "validationtype").Value.ToLower();
                    // Compared through ToLower wherever it is used, unlike the AD flag above.
                    string EnableAzureADAuthentication = Convert.ToString(lMstApplicationConfiguration.Where(x => x.Key == "EnableAzureADAuthentication").FirstOrDefault().Value);

                    // Starting from an always-true predicate lets each branch just AND its clauses
                    // onto it.
                    var expression = PredicateBuilder.True<MstUser>();

                    // The Azure path needs both the client's IsAzureAD request and the tenant
                    // switch; if either is missing, the directory or local rules apply instead.
                    if (login.IsAzureAD && EnableAzureADAuthentication.ToLower() == "true")
                    {
                        // The login name may match either UserName or PrincipalName, and the user
                        // must be active, flagged as an Azure user and not deleted.
                        expression = expression.And(d => d.IsDelete == false && d.IsAzureADuser == true && d.IsActive == true && (d.UserName == login.UserName || d.PrincipalName == login.UserName));
                    }
                    else
                    {
                        // Directory mode restricts the query to rows flagged IsADUser.
                        if (ADAuthenticationEnabled == "true" || ADAuthenticationEnabled == "1")


                        {
                            // Must agree with the LDAP attribute chosen later: principal name
                            // pairs with userPrincipalName, user name with SAMAccountName.
                            if (validationType == "userprincipalname")
                            {
                                expression = expression.And(d => d.IsDelete == false && d.IsADUser == true && d.PrincipalName == login.UserName);

                            }
                            else
                            {
                                expression = expression.And(d => d.IsDelete == false && d.IsADUser == true && d.UserName == login.UserName);
                            }
                        }
                        else
                        {
                            // Local mode only excludes deleted rows; the password is not part of
                            // this first query and is checked by a second query further down.
                            expression = expression.And(d => d.IsDelete == false && d.UserName == login.UserName);
                        }
                    }

                    // Check whether the Email-Id is registered or not
                    var userEntity = _repoUser.GetWithFilter(login.TenantCode, expression);
                    // appUser stays null, and null is returned, unless a row survives every check
                    // below.
                    MstUser firstUser = null;
                    AppUser appUser = null;
                    // No matching row at all skips straight to the final return with null.
                    if (userEntity != null && userEntity.Count() > 0)
                    {
                        //Check whether ADAuthenitcation is enabled or not
                        firstUser = userEntity.FirstOrDefault();

                        // Super admins skip the mode checks. IsSuperAdmin is turned into a string,
                        // so a null value yields an empty string and is treated as not super
                        // admin.
                        if (Convert.ToString(userEntity.FirstOrDefault().IsSuperAdmin).ToLower() != "true")
                        {
                            // This uses the tenant switch, not login.IsAzureAD, so while Azure is
                            // enabled a non-super-admin must be an Azure user even on a non-Azure
                            // sign-in.
                            if (EnableAzureADAuthentication.ToLower() == "true")
                            {
                                if (!(userEntity.FirstOrDefault().IsAzureADuser != null && Convert.ToBoolean(firstUser.IsAzureADuser)))
                                {
                                    return null;
                                }
                            }
                            // If both Azure and directory modes are enabled, a non-super-admin
                            // must pass both checks, being flagged as an Azure user and as an AD
                            // user.
                            if (ADAuthenticationEnabled == "true" || ADAuthenticationEnabled == "1")
                            {
                                if (!(userEntity.FirstOrDefault().IsADUser != null && Convert.ToBoolean(firstUser.IsADUser)))
                                {
                                    return null;
                                }
                            }
                            // The reverse rule: with directory sign-in off ("false" or "0"),
                            // accounts flagged as AD users are refused, so they cannot sign in
                            // with a local password.
                            if (ADAuthenticationEnabled == "false" || ADAuthenticationEnabled == "0")
                            {
                                if (userEntity.FirstOrDefault().IsADUser != null && Convert.ToBoolean(firstUser.IsADUser))
                                {
                                    return null;
                                }
                            }
                        }
                       
                        // Takes the first row's ModifiedOn, or CreatedOn when ModifiedOn is null;
                        // this is compared with the client's LastRoleSyncDate later.
                        DateTime UserModifiedOn = (from x in userEntity
                                                   select (x.ModifiedOn == null ? Convert.ToDateTime(x.CreatedOn) : Convert.ToDateTime(x.ModifiedOn))).FirstOrDefault();
                        // userID only decides whether the directory bind runs; FirstOrDefault on
                        // an int yields 0 when no row matches the name.
                        int userID;
                        if (ADAuthenticationEnabled == "true" || ADAuthenticationEnabled == "1")

                        {
                            // In principal-name mode the row must also be flagged IsADUser to
                            // produce a non-zero id.
                            if (validationType == "userprincipalname")
                            {
                                userID = (from x in userEntity
                                          where x.PrincipalName.Equals(login.UserName) && x.IsADUser == true
                                          select x.UserId).FirstOrDefault();
                            }
                            else
                            {
                                userID = (from x in userEntity
                                          where x.UserName.Equals(login.UserName)
                                          select x.UserId).FirstOrDefault();

                            }

                        }
                        else
                        {
                            userID = (from x in userEntity
                                      where x.UserName.Equals(login.UserName)
                                      select x.UserId).FirstOrDefault();
                        }

                        // The directory bind runs only in AD mode with a resolved id. AD mode with
                        // userID 0 falls into the else branch and is checked against the local
                        // password instead.
                        if ((ADAuthenticationEnabled == "true" || ADAuthenticationEnabled == "1") && userID != 0)

                        {
                            // Any bind or search failure is logged and turned into a rejected
                            // sign-in (userEntity null) instead of reaching the outer catch.
                            try
                            {
                                //Get the details for Login
                                CodeSecurity security = new CodeSecurity();
                                // SingleOrDefault throws if ADLDAPPath appears more than once;
                                // slashes are trimmed from both ends of the stored path.
                                MstApplicationConfiguration mstappCon = lMstApplicationConfiguration.SingleOrDefault(x => x.Key.Trim() == "ADLDAPPath");
                                // The directory entry is opened with the signing-in user's own
                                // name and password.
                                LDAPParam lParams = new LDAPParam
                                {
                                    ldapPath = mstappCon.Value.Trim('/'),
                                    adUserName = login.UserName,
                                    adPassword = login.Password
                                };
                                using DirectoryEntry entry = security.GetDirectoryEntry(lParams);
                                // Secure authentication is set on the entry before the searcher is
                                // built on it.
                                entry.AuthenticationType = AuthenticationTypes.Secure;
                                using DirectorySearcher search = new DirectorySearcher(entry);

                                // filterVal is assigned before GetFilter is called, and
                                // GetFilter's result is placed inside the search filter below.
                                security.filterVal = login.UserName;
                                // The attribute follows validationType, in step with the database
                                // filter chosen earlier.
                                if (validationType == "userprincipalname")
                                {
                                    search.Filter = "(userPrincipalName=" + security.GetFilter() + ")";
                                }
                                else
                                {
                                    search.Filter = "(SAMAccountName=" + security.GetFilter() + ")";
                                }
                                // Only cn is loaded, since the result is tested just for presence.
                                search.PropertiesToLoad.Add("cn");
                                SearchResult result = search.FindOne();

                                // No directory match clears userEntity, so no AppUser is built and
                                // null is returned.
                                if (result == null)
                                {
                                    userEntity = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.logError(ex);
                                userEntity = null;
                            }
                        }
                        else
                        {
                            //Check password
                            if (!(login.IsAzureAD && EnableAzureADAuthentication.ToLower() == "true"))
                            {
                                // An empty or null password is refused outright.
                                if (!string.IsNullOrEmpty(login.Password))
                                {
                                    GeneratePassword generatePassword = new GeneratePassword();
                                    // The stored password must equal the output of
                                    // GeneratePassword.Encrypt for the supplied password.
                                    string password = generatePassword.Encrypt(login.Password);
                                    // The password clause is ANDed onto the same filter, so the
                                    // second query keeps every earlier condition.
                                    expression = expression.And(d => d.Password == password);

                                    // Replaces userEntity. A wrong password yields no rows, the
                                    // loop below does nothing, and null is returned.
                                    userEntity = _repoUser.GetWithFilter(login.TenantCode, expression);
                                }
                                else
                                {
                                    userEntity = null;
                                }
                            }
                        }

                        #region check the user is available in DB
                        // parameters is filled with the default company inside the loop and is
                        // read again by the configuration filter in the config sync.
                        CommonManager commonManager = new CommonManager();
                        Dictionary<string, string> parameters = new Dictionary<string, string>();

                        if (userEntity != null)
                        {
                            LocalizationManager localizationManager = new LocalizationManager();
                            // Each matching row rebuilds appUser, so with several matches the last
                            // row that has a UserName decides the result.
                            foreach (var item in userEntity)
                            {
                                var localization = localizationManager.GetLocalization(item.Culture.Trim(), login.TenantCode);
                                var mstRole = repo1.GetRoleOnlyById(item.RoleId, login.TenantCode);
                                // Fetches the user's stored defaults (company and service center)
                                // by user id.
                                var mstDefault = repo1.GetbyParameters(item.UserId, login.TenantCode);
                                var lMobMstUser = repo1.GetEmpImg(login.TenantCode, item.EmployeeCode);

                                if (lMobMstUser != null && lMobMstUser.Count > 0)
                                {
                                    string UserImgPath = lMobMstUser.FirstOrDefault()?.UserImgPath;
                                    byte[] UserImgData = lMobMstUser.FirstOrDefault()?.UserImgData;
                                }
                                // Rows without a UserName create no AppUser. ShortTimeZone needs
                                // TimeZone to be a valid system time-zone id; otherwise
                                // FindSystemTimeZoneById throws, and the error is logged and
                                // rethrown.
                                if (item.UserName != null)
                                {
                                    //Set values to AppUser Model for JWT
                                    appUser = new AppUser
                                    {
                                        UserId = item.UserId,
                                        UserName = item.UserName,
                                        PrincipalName = item.PrincipalName,
                                        EmployeeCode = item.EmployeeCode,
                                        EmployeeName = item.EmployeeName,
                                        RoleId = item.RoleId,
                                        Culture = item.Culture,
                                        TimeZone = item.TimeZone,
                                        ShortTimeZone = TimeZoneNames.TZNames.GetAbbreviationsForTimeZone(System.TimeZoneInfo.FindSystemTimeZoneById(item.TimeZone).Id, item.Culture).Standard,
                                        TenantCode = login.TenantCode,
                                        Email = item.Email,
                                        IsActive = item.IsActive,
                                        LastActivityDate = item.LastActivityDate
                                    };

                                    // Without stored defaults all three values become empty
                                    // strings, and the configuration reload below then uses "" as
                                    // the company.
                                    if (mstDefault == null)
                                    {
                                        appUser.DefaultCompany = "";
                                        appUser.DefaultServCenter = "";
                                        appUser.DefaultServCenterDesc = "";
                                    }
                                    else
                                    {
                                        // These keys are overwritten on each iteration; the
                                        // service center is wrapped in single quotes before being
                                        // passed as the list.
                                        parameters["Company"] = mstDefault.DefaultCompany;
                                        parameters["TenantCode"] = login.TenantCode;
                                        parameters["ServiceCenterList"] = "'" + mstDefault.DefaultServiceCenter + "'"; //ssm

                                        List<WareHouseModel> wareHouse = commonManager.GetServiceCenterList(parameters);

                                        appUser.DefaultCompany = mstDefault.DefaultCompany;
                                        appUser.DefaultServCenter = mstDefault.DefaultServiceCenter;
                                        // The description comes from the first warehouse returned,
                                        // or "" when none comes back.
                                        appUser.DefaultServCenterDesc = wareHouse.FirstOrDefault()?.WareHouseDesc ?? "";
                                    }

                                    // The token is generated only after the defaults are set, so
                                    // it is built from the completed appUser; the first argument
                                    // is passed as null.
                                    appUser.JwtToken = GenerateJwtToken(null, defaultSetting, appUser);

                                    // The image is resolved from the WebAPIBase and RootPath
                                    // settings together with the employee code and user id.
                                    appUser.ProfileImage = GetProfileImage(lMstApplicationConfiguration.FirstOrDefault(x => x.Key.Trim() == "WebAPIBase").Value, lMstApplicationConfiguration.FirstOrDefault(x => x.Key.Trim() == "RootPath").Value, appUser.EmployeeCode, appUser.UserId.ToString(), login.TenantCode);
                                    // appUser already holds the previous LastActivityDate, copied
                                    // above; only the stored row is stamped with the current UTC
                                    // time and saved.
                                    item.LastActivityDate = DateTime.UtcNow;
                                    _repoUser.Update(item, item.UserId, login.TenantCode);
                                }


                                #region Config-Screen

                                // Replaces the "all" list with the list for the default company;
                                // the menu flags and the config sync read this new list.
                                lMstApplicationConfiguration = repo1.GetAllAppConfigDetails(login.TenantCode, appUser.DefaultCompany);
                                // These four feature flags are passed to the menu query as raw
                                // strings.
                                var enableofflinefeature = lMstApplicationConfiguration.FirstOrDefault(x => x.Key.Trim() == "IsOfflineFeatureEnabled").Value;
                                var enablerfid = lMstApplicationConfiguration.FirstOrDefault(x => x.Key.Trim() == "IsRFIDAvailable").Value;
                                var enablecyclecount = lMstApplicationConfiguration.FirstOrDefault(x => x.Key.Trim() == "EnableCycleCount").Value;
                                var enableaddequipment = lMstApplicationConfiguration.FirstOrDefault(x => x.Key.Trim() == "EnableAddEquipment").Value;
                                appUser.AppMenus = new List<Model.Application.MobileAppMenu>();
                                var appMenus = repo1.getMenusForMobile(appUser.RoleId, login.TenantCode, enableofflinefeature, enablerfid, enablecyclecount, enableaddequipment);

                                // Replaces the empty list above with the menus returned for the
                                // user's role.
                                appUser.AppMenus = appMenus.Select(x => new Model.Application.MobileAppMenu
                                {
                                    Title = x.MenuDescription,
                                    Type = x.MenuType,
                                    ActiveImage = x.ActiveImage,
                                    InactiveImage = x.InactiveImage,
                                    MenuCode = x.MenuCode,
                                    ShowTrnHistory = x.ShowTrnHistory,
                                    SortOrder = x.SortOrder
                                }).ToList();

                                string erpParam = string.Empty;
                                List<Model.Master.ApplicationConfiguration> eWMobApplicationConfiguration = new List<Model.Master.ApplicationConfiguration>();
                                // Every menu's ERP flag is worked out here; the ERP parameter list
                                // is fetched once per menu with the same tenant and company.
                                foreach (var items in appUser.AppMenus)
                                {
                                    eWMobApplicationConfiguration = GetApplicationConfigurationERPParams(login.TenantCode, appUser.DefaultCompany);
                                    // If no ERP parameter list comes back, IsERPParamEnabled keeps
                                    // its default for that menu.
                                    if (eWMobApplicationConfiguration != null)
                                    {
                                        // A menu is disabled only when its parameter equals one
                                        // value: "1" for PurchaseReceiving, CycleCount and
                                        // BranchTransferReceipt, "10" for Shipment and
                                        // BranchTransferIssue, "2" for LocationTransfer.
                                        switch (items.MenuCode)
                                        {
                                            case "PurchaseReceiving":
                                                erpParam = eWMobApplicationConfiguration.Where(x => x.Key == "eWarehousePutAwayParam").FirstOrDefault().Value;
                                                if (erpParam == "1")
                                                {
                                                    items.IsERPParamEnabled = false;
                                                }
                                                else
                                                {
                                                    items.IsERPParamEnabled = true;
                                                }
                                                break;

                                            case "CycleCount":
                                                erpParam = eWMobApplicationConfiguration.Where(x => x.Key == "eWarehouseCycleCountParam").FirstOrDefault().Value;
                                                if (erpParam == "1")
                                                {
                                                    items.IsERPParamEnabled = false;
                                                }
                                                else
                                                {
                                                    items.IsERPParamEnabled = true;
                                                }
                                                break;

                                            // Example: if eWarehouseShippingPutAwayParam is "1",
                                            // Shipment stays enabled, because only "10" disables
                                            // it here.
                                            case "Shipment":
                                                erpParam = eWMobApplicationConfiguration.Where(x => x.Key == "eWarehouseShippingPutAwayParam").FirstOrDefault().Value;
                                                if (erpParam == "10")
                                                {
                                                    items.IsERPParamEnabled = false;
                                                }
                                                else
                                                {
                                                    items.IsERPParamEnabled = true;
                                                }
                                                break;

                                            case "BranchTransferIssue":
                                                erpParam = eWMobApplicationConfiguration.Where(x => x.Key == "eWarehouseBranchTransferIssueParam").FirstOrDefault().Value;
                                                if (erpParam == "10")
                                                {
                                                    items.IsERPParamEnabled = false;
                                                }
                                                else
                                                {
                                                    items.IsERPParamEnabled = true;
                                                }
                                                break;

                                            case "BranchTransferReceipt":
                                                erpParam = eWMobApplicationConfiguration.Where(x => x.Key == "eWarehouseBranchTransferReceiptParam").FirstOrDefault().Value;
                                                if (erpParam == "1")
                                                {
                                                    items.IsERPParamEnabled = false;
                                                }
                                                else
                                                {
                                                    items.IsERPParamEnabled = true;
                                                }
                                                break;

                                            case "LocationTransfer":
                                                erpParam = eWMobApplicationConfiguration.Where(x => x.Key == "eWarehouseLocationTransferParam").FirstOrDefault().Value;
                                                if (erpParam == "2")
                                                {
                                                    items.IsERPParamEnabled = false;
                                                }
                                                else
                                                {
                                                    items.IsERPParamEnabled = true;
                                                }
                                                break;

                                            // Menus without an ERP parameter are always enabled.
                                            default:
                                                items.IsERPParamEnabled = true;
                                                break;
                                        }
                                    }
                                }

                                appUser.TransactionTypes = repo1.GetTransactionTypes(login.TenantCode);
                                // Loads the active rows for both history-filter keys, sorted by
                                // DisplayOrder, and maps them into TrnHistoryFilter.
                                List<MstEnumData> enumDatas = _repoEnumData.GetWithFilter(login.TenantCode, a => a.IsActive && (a.Key == "TrnHistoryFilter" || a.Key == "TrnHistoryFilterShipment")).OrderBy(a => a.DisplayOrder).ToList();
                                appUser.TrnHistoryFilter = enumDatas.Select(x => new EnumData
                                {
                                    EnumDataId = x.EnumDataId,
                                    Key = x.Key,
                                    Value = x.Value,
                                    DisplayValue = x.DisplayValue,
                                    DisplayOrder = x.DisplayOrder
                                }).ToList();


                                // Role authorizations are sent only when the client supplies a
                                // last role sync date; otherwise RoleAuthorizations is left unset.
                                if (login.LastRoleSyncDate != null)
                                {
                                    bool RoleAuthSync = false;
                                    // If the user row changed after the client's last sync, a
                                    // resync happens without checking the role rows.
                                    if (UserModifiedOn > login.LastRoleSyncDate)
                                    {
                                        RoleAuthSync = true;
                                    }
                                    else
                                    {
                                        // Otherwise a resync happens if any of the user's role
                                        // authorization rows has a ModifiedOn, or a CreatedOn when
                                        // that is null, later than the sync date.
                                        RoleAuthSync = repo1.GetRoleAuthorizationByUser(appUser.UserName, login.TenantCode).Where(x => ((x.ModifiedOn == null ? Convert.ToDateTime(x.CreatedOn) : Convert.ToDateTime(x.ModifiedOn)) > login.LastRoleSyncDate)).Count() > 0 ? true : false;
                                    }
                                    if (RoleAuthSync)
                                    {
                                        // Built from the manager's own role repositories; tenant
                                        // and role id are passed as strings in the parameter
                                        // dictionary.
                                        RoleAuthorizationManager roleAuthorizationManager = new RoleAuthorizationManager(_repoRoleAuth, _repoRoleMenu, _role);
                                        Dictionary<string, string> param = new Dictionary<string, string>();
                                        param.Add("TenantCode", login.TenantCode);
                                        param.Add("RoleId", appUser.RoleId.ToString());

                                        appUser.RoleAuthorizations = roleAuthorizationManager.GetRoleAuthorizations(param);
                                    }
                                }

                                // Configuration is sent only when the client supplies a last
                                // config sync date.
                                if (login.LastConfigSyncDate != null)
                                {
                                    // Compares the company-specific list loaded above, using
                                    // ModifiedOn or else CreatedOn against the client's date.
                                    bool ConfigSync = lMstApplicationConfiguration.Where(x => ((x.ModifiedOn == null ? Convert.ToDateTime(x.CreatedOn) : Convert.ToDateTime(x.ModifiedOn)) > login.LastConfigSyncDate)).Count() > 0 ? true : false;
                                    // Stays empty; it is assigned to SOAuthorization whenever a
                                    // config sync date is supplied.
                                    List<ServiceOrder> lServiceOrder = new List<ServiceOrder>();
                                    if (ConfigSync)
                                    {

                                        // If the default company has its own visible rows, keep
                                        // its non-default rows plus the default "all" rows;
                                        // otherwise keep only the visible "all" rows. For company
                                        // "C1": Company "C1" with IsDefault false, or Company
                                        // "all" with IsDefault true.
                                        if (lMstApplicationConfiguration.Where(x => x.IsVisible && x.Company == appUser.DefaultCompany).Count() > 0)
                                        {
                                            lMstApplicationConfiguration = (from x in lMstApplicationConfiguration
                                                                            where x.IsVisible && ((x.Company == parameters["Company"] && x.IsDefault == false)
                                                                            || (x.Company == "all" && x.IsDefault == true))
                                                                            select x).ToList();

                                        }
                                        else
                                        {
                                            lMstApplicationConfiguration = (from x in lMstApplicationConfiguration
                                                                            where x.IsVisible && x.Company == "all"
                                                                            select x).ToList();

                                        }

                                        var com = repo1.GetCompanyByUser(Convert.ToInt32(appUser.UserId), Convert.ToString(login.TenantCode));

                                        List<MstNotifFunctionalPoint> notifAction = repo1.GetActions((Int16)AppEnums.Module.UserApprovalMail);

                                        foreach (var entity in lMstApplicationConfiguration)
                                        {

                                            // Copies each remaining row field by field into the
                                            // model returned to the client.
                                            var config = new eWarehouse.Model.Master.ApplicationConfiguration();
                                            config.ConfigurationId = entity.ConfigurationId;
                                            config.Key = entity.Key;
                                            config.Value = entity.Value;
                                            config.Description = entity.Description;
                                            config.GroupName = entity.GroupName;
                                            config.IsEETSettings = entity.IsEETSettings;
                                            config.OrderSequence = entity.OrderSequence;
                                            config.CreatedBy = entity.CreatedBy;
                                            config.CreatedOn = entity.CreatedOn;
                                            config.ModifiedBy = entity.ModifiedBy;
                                            config.ModifiedOn = entity.ModifiedOn;

                                            // These four search and sort keys also carry their
                                            // active enum options, sorted by DisplayOrder and
                                            // serialized to JSON.
                                            if (entity.Key == "ShippingDefaultSearch" || entity.Key == "ShippingDefaultSort" || entity.Key == "TransferIssueDefaultSearch" || entity.Key == "TransferIssueDefaultSort")
                                            {
                                                List<MstEnumData> enumData = _repoEnumData.GetWithFilter(login.TenantCode, a => a.IsActive && a.Key == entity.Key).OrderBy(a => a.DisplayOrder).ToList();

                                                config.EnumData = Newtonsoft.Json.JsonConvert.SerializeObject(enumData);
                                            }

                                            applicationConfigurations.Add(config);
                                        }
                                    }
                                    // Assigned even when nothing changed, so an up-to-date client
                                    // receives an empty list, not null.
                                    appUser.ApplicationConfigurations = applicationConfigurations;
                                    appUser.SOAuthorization = lServiceOrder;
                                }
                                #endregion
                            }
                        }
                        #endregion
                    }

                    // Null unless a row passed every check and the loop built an AppUser.
                    return appUser;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    // A bare throw keeps the original exception and stack trace after logging.
                    throw;
                }
            }
        }
    }
}
