/*
 * Reads, filters and saves per-tenant application configuration rows, and serves related lookups:
 * localized strings, introduction screens, ERP job codes, app versions and modules. Read methods
 * pull rows through the injected generic repositories or a LocalRepository built from the tenant
 * code. They narrow the rows by key list, company and visibility, copy them into model objects,
 * and often attach the active enum options as a JSON string. Edit is the main write path: it tries
 * the AD settings when AD authentication is being switched on, normalizes some values, saves each
 * row, then re-reads and returns the company view. Every method except the constructor and
 * ClearDictionaries runs inside an NLogger that logs an exception before rethrowing it or
 * returning false.
 */
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.ERPIntegrator;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using Notif = eWarehouse.Notification;

namespace eWarehouse.Master
{
    /// <summary>
    /// Instances hold only the repository references. Each method builds its own LocalRepository,
    /// DBHelper or manager objects per call, so the methods have no required call order.
    /// </summary>
    public class AppConfigManager
    {
        GenericRepository<MstApplicationImages> _repoAppImage;

        /// <summary>
        /// Set by the constructor. Every query made on these repositories in this class passes a
        /// tenant code as its first argument, so the caller's tenant code decides where the data
        /// comes from.
        /// </summary>
        GenericRepository<MstApplicationConfiguration> _repoAppConfig;
        GenericRepository<MstIntroduction> _repoIntroduction;
        GenericRepository<MstEnumData> _repoEnumData;
        GenericRepository<MstAppVersions> _repoAppVersion;

        /// <summary>
        /// Stores the four repositories exactly as given and checks none of them for null. A null
        /// repository only fails later, when a method that uses it runs.
        /// </summary>
        public AppConfigManager(GenericRepository<MstApplicationConfiguration> repoAppConfig, GenericRepository<MstIntroduction> repoIntroduction, GenericRepository<MstEnumData> repoEnumData, GenericRepository<MstAppVersions> repoAppVersion)
        {
            try
            {

                _repoAppConfig = repoAppConfig;
                _repoIntroduction = repoIntroduction;
                _repoEnumData = repoEnumData;
                _repoAppVersion = repoAppVersion;


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the startup settings together with all localized strings for one culture.
        /// dictionary must hold TenantCode and UserCulture.
        /// </summary>
        public CompSCAppConViewModel GetConfigLocalizeValues(Dictionary<string, string> dictionary)
        {
            using (NLogger logger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    CompSCAppConViewModel CompSCAppConViewModel = new CompSCAppConViewModel();
                    List<Model.Common.Localization> localizations = new List<Model.Common.Localization>();
                    List<Model.Master.ApplicationConfiguration> appConfig = new List<Model.Master.ApplicationConfiguration>();
                    // The null check below means a null result from GetAll leaves appConfig empty,
                    // while the localization strings are still loaded.
                    IEnumerable<MstApplicationConfiguration> configurationList = _repoAppConfig.GetAll(dictionary["TenantCode"].ToString());

                    //Added here to fetch all the Referesh Configs Whenever Application Starts - Start
                    if (configurationList != null)
                    {
                        // Keeps six fixed keys, and only rows whose Company is exactly "all".
                        // Company-specific rows for these keys are therefore never returned here.
                        configurationList = configurationList.Where(x => x.Key == "EnableADAuthentication" || x.Key == "MessageDelay" || x.Key == "CheckUserSessionExists" || x.Key == "ShowPassword" || x.Key == "ValidationType" || x.Key == "EnableAzureADAuthentication").Where(m => m.Company == "all");

                        foreach (MstApplicationConfiguration item in configurationList)
                        {
                            Model.Master.ApplicationConfiguration local = new Model.Master.ApplicationConfiguration
                            {
                                ConfigurationId = item.ConfigurationId,
                                Key = item.Key,
                                Value = item.Value,
                                Description = item.Description,
                                GroupName = item.GroupName,
                                IsEETSettings = item.IsEETSettings,
                                OrderSequence = item.OrderSequence,
                                CreatedBy = item.CreatedBy,
                                CreatedOn = item.CreatedOn,
                                ModifiedBy = item.ModifiedBy,
                                ModifiedOn = item.ModifiedOn,
                            };
                            appConfig.Add(local);
                        }
                    }

                    //Added here to fetch all the Referesh Configs Whenever Application Starts - End

                    DBHelper dbCommon = new DBHelper(new TenantHelper().GetTenantData(dictionary["TenantCode"].ToString()), DBHelper.DatabaseType.Web);
                    // Culture, taken from UserCulture, is the only stored procedure parameter, so
                    // the localization list depends on culture alone and not on company.
                    List<DbParameter> paramList = new List<DbParameter>
                        {
                            dbCommon.GetParameter(DBParameterLocal.Culture, dictionary["UserCulture"].ToString()),
                        };
                    using (var dataReader = dbCommon.GetDataReader(DBPropertyLocal.GetLocalizationList, paramList, System.Data.CommandType.StoredProcedure))
                    {
                        // A null reader or a reader without rows leaves localizations empty
                        // instead of failing.
                        if (dataReader != null && dataReader.HasRows)
                        {
                            while (dataReader.Read())
                            {
                                Model.Common.Localization local = new Model.Common.Localization();
                                // ToString turns each column into text, so a database null becomes
                                // an empty string. Rows are added in the order the procedure
                                // returns them.
                                local.ResourceKey = dataReader["ResourceKey"].ToString();
                                local.ResourceValue = dataReader["ResourceValue"].ToString();


                                localizations.Add(local);
                            }
                        }
                    }

                    CompSCAppConViewModel.listAppConfig = appConfig;
                    CompSCAppConViewModel.listlocal = localizations;

                    return CompSCAppConViewModel;
                }
                catch (Exception ex)
                {
                    // Logs with the tenant context, then rethrows so the caller still sees the
                    // failure.
                    logger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Builds the settings screen data for a company: the visible configuration rows with their
        /// enum options, plus the service order functional points. TenantCode is always read;
        /// UserID and Company are read only when present.
        /// </summary>
        public ActivityAppConfList GetAllAppConfig(Dictionary<string, string> dictionary)
        {
            using (NLogger logger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    // UserID is optional. When it is absent, 0 is the user id passed to
                    // GetCompanyByUser. Convert.ToInt32 throws on a value that is present but not
                    // numeric.
                    int AdminUserId = 0;
                    List<ServiceOrder> serviceOrders = new List<ServiceOrder>();
                    List<Model.Master.ApplicationConfiguration> appConfig = new List<Model.Master.ApplicationConfiguration>();
                    IEnumerable<MstApplicationConfiguration> configurationList = new List<MstApplicationConfiguration>();
                    LocalRepository localRepository = new LocalRepository(new ConnectionSetting().SetContext(dictionary["TenantCode"]));
                    // The second argument is an empty string. The rows returned here are the only
                    // input to the company filter below.
                    configurationList = localRepository.FillAppconfigsDictionary(dictionary["TenantCode"].ToString(), "");
                    if (dictionary.ContainsKey("UserID"))
                    {
                        AdminUserId = Convert.ToInt32(dictionary["UserID"]);
                    }
                    else
                    {
                        AdminUserId = 0;
                    }
                    localRepository.GetCompanyByUser(AdminUserId, dictionary["TenantCode"]);
                    List<Model.Master.FunctionalPoint> functionalPointList = new List<Model.Master.FunctionalPoint>();
                    // The actions of the service order module; further down, each one becomes one
                    // FunctionalPoint.
                    List<MstNotifFunctionalPoint> actions = localRepository.GetActions(Convert.ToInt16(AppEnums.Module.ServiceOrder));

                    // The company-specific view is used only when Company is supplied and at least
                    // one visible row exists for it. Otherwise the view falls back to the shared
                    // "all" rows.
                    if (dictionary.ContainsKey("Company") && configurationList.Where(x => x.IsVisible == true && x.Company == dictionary["Company"]).Count() > 0)
                    {
                        // && binds tighter than ||. A visible row passes if it belongs to the
                        // company with IsDefault false, or belongs to "all" with IsDefault true.
                        // Example for Company C1: (C1, IsDefault false) and (all, IsDefault true)
                        // are kept; (C1, IsDefault true) and (all, IsDefault false) are dropped.
                        configurationList = configurationList.Where(x => x.IsVisible == true && (x.Company == dictionary["Company"] && x.IsDefault == false || x.Company == "all" && x.IsDefault == true));
                    }
                    else
                    {
                        // Fallback: every visible "all" row, whatever its IsDefault flag.
                        configurationList = configurationList.Where(x => x.IsVisible == true && x.Company == "all");
                    }
                    foreach (MstApplicationConfiguration item in configurationList)
                    {
                        Model.Master.ApplicationConfiguration local = new Model.Master.ApplicationConfiguration
                        {
                            ConfigurationId = item.ConfigurationId,
                            Key = item.Key,
                            Value = item.Value,
                            Description = item.Description,
                            GroupName = item.GroupName,
                            IsEETSettings = item.IsEETSettings,
                            OrderSequence = item.OrderSequence,
                            CreatedBy = item.CreatedBy,
                            CreatedOn = item.CreatedOn,
                            ModifiedBy = item.ModifiedBy,
                            ModifiedOn = item.ModifiedOn,
                            IsVisible = item.IsVisible,
                            ValueType = item.ValueType,
                            DefaultValue = item.DefaultValue,
                            IsKeyVault = item.IsKeyVault
                        };
                        // Both branches select the active enum rows whose Key equals the
                        // configuration key and order them by DisplayOrder. The list is stored as
                        // a JSON string, so an empty match gives "[]".
                        if (item.Key == "ValidationType")
                        {
                            local.EnumData = JsonConvert.SerializeObject(_repoEnumData.GetWithFilter(dictionary["TenantCode"], d => d.Key == item.Key && d.IsActive == true).OrderBy(a => a.DisplayOrder).ToList());
                        }
                        else
                        {
                            local.EnumData = JsonConvert.SerializeObject(_repoEnumData.GetWithFilter(dictionary["TenantCode"], a => a.IsActive == true && a.Key == item.Key).OrderBy(a => a.DisplayOrder).ToList());
                        }

                        appConfig.Add(local);
                    }

                    // Copies four fields of each action into a FunctionalPoint, keeping the
                    // repository's order.
                    foreach (MstNotifFunctionalPoint ac in actions)
                    {
                        FunctionalPoint fp = new FunctionalPoint();
                        fp.FunctionalPointNo = ac.FunctionalPointNo;
                        fp.FunctionalPointDesc = ac.FunctionalPointDescription;
                        fp.IsAllowForAbsentEqp = ac.IsAllowForAbsentEqp;
                        fp.IsVisible = ac.IsVisible;
                        functionalPointList.Add(fp);
                    }

                    ActivityAppConfList aac = new ActivityAppConfList();
                    aac.ApplicationConfigurations = new List<Model.Master.ApplicationConfiguration>();
                    aac.FunctionalPoints = new List<FunctionalPoint>();
                    aac.SOAuthorization = new List<ServiceOrder>();
                    aac.ApplicationConfigurations = appConfig;
                    aac.FunctionalPoints = functionalPointList;
                    // No entries are added to serviceOrders in this method, so SOAuthorization is
                    // returned as an empty list.
                    aac.SOAuthorization = serviceOrders;
                    return aac;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Returns the ten settings a client needs around login. Unlike the other readers, it
        /// applies no Company or IsVisible filter, so when several companies store a row for the
        /// same key, each of those rows appears in the result.
        /// </summary>
        public List<Model.Master.ApplicationConfiguration> GetAppConfigOnLogin(string tenantCode, string currentUser)
        {
            using (NLogger logger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, currentUser))
            {
                try
                {
                    List<Model.Master.ApplicationConfiguration> appConfig = new List<Model.Master.ApplicationConfiguration>();

                    IEnumerable<MstApplicationConfiguration> configurationList = _repoAppConfig.GetAll(tenantCode);
                    if (configurationList != null)
                    {
                        configurationList = configurationList.Where(x => x.Key == "EnableADAuthentication" || x.Key == "MessageDelay" || x.Key == "CheckUserSessionExists" || x.Key == "UsePrincipleName" || x.Key == "ShowPassword" || x.Key == "IsAnalyticsEnabled" || x.Key == "GoogleAnalyticServices" || x.Key == "Version" || x.Key == "EnableAzureADAuthentication" || x.Key == "CacheTimeOut");


                        foreach (MstApplicationConfiguration item in configurationList)
                        {
                            // Only the identity, value, description, group and audit fields are
                            // copied. IsVisible, ValueType, OrderSequence and EnumData stay at
                            // their defaults.
                            Model.Master.ApplicationConfiguration local = new Model.Master.ApplicationConfiguration
                            {
                                ConfigurationId = item.ConfigurationId,
                                Key = item.Key,
                                Value = item.Value,
                                Description = item.Description,
                                GroupName = item.GroupName,
                                CreatedBy = item.CreatedBy,
                                CreatedOn = item.CreatedOn,
                                ModifiedBy = item.ModifiedBy,
                                ModifiedOn = item.ModifiedOn
                            };
                            appConfig.Add(local);
                        }
                    }
                    return appConfig;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the visible rows stored for exactly dictionary["Company"], with no fallback to
        /// the "all" rows. A company with no rows of its own therefore yields an empty
        /// ApplicationConfigurations list.
        /// </summary>
        public ActivityAppConfList GetAppConfigForComp(Dictionary<string, string> dictionary)
        {
            using (NLogger logger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    List<Model.Master.ApplicationConfiguration> appConfig = new List<Model.Master.ApplicationConfiguration>();
                    LocalRepository localRepository = new LocalRepository(new ConnectionSetting().SetContext(dictionary["TenantCode"]));
                    // ToList runs the filtered query once, before the loop issues one enum lookup
                    // per row.
                    List<MstApplicationConfiguration> configurationList = _repoAppConfig.GetWithFilter(dictionary["TenantCode"], d => d.Company == dictionary["Company"] && d.IsVisible == true).ToList();
                    foreach (MstApplicationConfiguration item in configurationList)
                    {
                        Model.Master.ApplicationConfiguration local = new Model.Master.ApplicationConfiguration
                        {
                            ConfigurationId = item.ConfigurationId,
                            Key = item.Key,
                            Value = item.Value,
                            Description = item.Description,
                            GroupName = item.GroupName,
                            IsEETSettings = item.IsEETSettings,
                            OrderSequence = item.OrderSequence,
                            CreatedBy = item.CreatedBy,
                            CreatedOn = item.CreatedOn,
                            ModifiedBy = item.ModifiedBy,
                            ModifiedOn = item.ModifiedOn,
                        };
                        // Both branches select the active enum rows for the key, ordered by
                        // DisplayOrder, and serialize them as JSON.
                        if (item.Key == "ValidationType")
                        {
                            local.EnumData = JsonConvert.SerializeObject(_repoEnumData.GetWithFilter(dictionary["TenantCode"], d => d.Key == item.Key && d.IsActive == true).OrderBy(a => a.DisplayOrder).ToList());
                        }

                        else
                        {
                            local.EnumData = JsonConvert.SerializeObject(_repoEnumData.GetWithFilter(dictionary["TenantCode"], a => a.IsActive == true && a.Key == item.Key).OrderBy(a => a.DisplayOrder).ToList());
                        }
                        appConfig.Add(local);
                    }
                    ActivityAppConfList aac = new ActivityAppConfList();
                    aac.ApplicationConfigurations = new List<Model.Master.ApplicationConfiguration>();
                    aac.ApplicationConfigurations = appConfig;
                    return aac;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Passes the whole dictionary to LocalRepository.UpdateAppSettings and returns its result
        /// unchanged. Only TenantCode is read here, to choose the context and the log.
        /// </summary>
        public MstCompanyAndServiceCenterDetail UpdateAppSettings(Dictionary<string, object> dictionary)
        {
            using (NLogger logger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    LocalRepository localRepository = new LocalRepository(new ConnectionSetting().SetContext(dictionary["TenantCode"].ToString()));
                    return localRepository.UpdateAppSettings(dictionary);
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Saves a batch of settings sent as JSON in dict["AppConfig"] and returns the refreshed
        /// visible configuration for dict["DefaultCompany"]. If EnableADAuthentication is set to
        /// "true" in the batch, the AD values in the same batch are tried first, and nothing is
        /// saved when that attempt throws.
        /// </summary>
        public IList<Model.Master.ApplicationConfiguration> Edit(Dictionary<string, object> dict)
        {
            using (NLogger logger = new NLogger(string.Empty, dict["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dict))
            {
                try
                {
                    // AppConfig must hold a JSON array of ApplicationConfiguration. Keys are
                    // compared in lower case below, so "EnableADAuthentication" and
                    // "enableadauthentication" are treated alike.
                    var appCon = JsonConvert.DeserializeObject<IList<Model.Master.ApplicationConfiguration>>(dict["AppConfig"].ToString());
                    string tenantCode = dict["TenantCode"].ToString();
                    Model.Master.ApplicationConfiguration applicationConfig = new Model.Master.ApplicationConfiguration();
                    IEnumerable<MstApplicationConfiguration> configurationList = new List<MstApplicationConfiguration>();
                    List<Model.Master.ApplicationConfiguration> applicationConfigList = new List<Model.Master.ApplicationConfiguration>();
                    LocalRepository localRepository = new LocalRepository(new ConnectionSetting().SetContext(tenantCode));
                    string result = string.Empty;
                    // If the batch contains the key more than once, the first occurrence decides
                    // whether the AD check runs.
                    var adAuth = appCon.Where(a => a.Key.ToLower() == "enableadauthentication").FirstOrDefault();
                    //Check AD settings whether saved values are correct.If not,it means user is trying to save incorrect credentials.
                    bool adSettingsValid = true;
                    // Only the exact string "true" triggers the AD check. "True" or "1" skips it,
                    // and the switch below then stores such a value as "false".
                    if (adAuth != null && adAuth.Value == "true")
                    {
                        GeneratePassword generatePassword = new GeneratePassword();
                        Dictionary<string, string> adSettings = new Dictionary<string, string>();
                        adSettings.Add("TenantCode", tenantCode);
                        // Every AD value comes from the same batch, not from the database. A key
                        // missing from the batch adds a null value. The ADPassword value is passed
                        // through GeneratePassword.Decrypt before use.
                        adSettings.Add("VerifyADSetUp", appCon.Where(a => a.Key.ToLower() == "enableadauthentication").Select(a => a.Value).FirstOrDefault());
                        adSettings.Add("ADLDAPPath", appCon.Where(a => a.Key.ToLower() == "adldappath").Select(a => a.Value).FirstOrDefault());
                        adSettings.Add("ADUserName", appCon.Where(a => a.Key.ToLower() == "adusername").Select(a => a.Value).FirstOrDefault());
                        adSettings.Add("ADPassword", generatePassword.Decrypt(appCon.Where(a => a.Key.ToLower() == "adpassword").Select(a => a.Value).FirstOrDefault()));
                        adSettings.Add("ADRoot", appCon.Where(a => a.Key.ToLower() == "adroot").Select(a => a.Value).FirstOrDefault());
                        adSettings.Add("ADFilter", appCon.Where(a => a.Key.ToLower() == "adfilter").Select(a => a.Value).FirstOrDefault());
                        adSettings.Add("ValidationType", appCon.Where(a => a.Key.ToLower() == "validationtype").Select(a => a.Value).FirstOrDefault());
                        UserManager mgr = new UserManager();
                        // An exception from GetADUserList, of any kind, only marks the settings
                        // invalid. The exception itself is neither logged nor rethrown.
                        try
                        {
                            mgr.GetADUserList(adSettings);

                        }
                        catch
                        {
                            adSettingsValid = false;
                        }
                    }
                    // Trace: with no EnableADAuthentication entry, or with a value of "false",
                    // adSettingsValid stays true and the batch is saved. With "true" and a failing
                    // AD lookup, the save and the re-read are both skipped.
                    if (adAuth == null || adSettingsValid)
                    {
                        foreach (Model.Master.ApplicationConfiguration item in appCon)
                        {
                            switch (item.Key.ToLower())
                            {
                                case "notifyby":
                                    // The value is a JSON array of key/value pairs, and only the
                                    // values are kept, joined by commas. For example, pairs with
                                    // values "Email" and "SMS" are saved as "Email,SMS".
                                    IList<KeyValuePair<string, string>> pair = JsonConvert.DeserializeObject<IList<KeyValuePair<string, string>>>(item.Value.ToString());
                                    foreach (KeyValuePair<string, string> keyValuePair in pair)
                                    {
                                        result = result + keyValuePair.Value + ",";
                                    }
                                    item.Value = result.TrimEnd(',');
                                    break;
                                // For these five flags, any value other than exactly "true" is
                                // stored as "false", including null, "True" or "1". Only these two
                                // strings are therefore saved for them.
                                case "enableadauthentication":
                                    if (item.Value != "true")
                                    {
                                        item.Value = "false";
                                    }
                                    break;
                                case "showplannedreceiptdate":
                                    if (item.Value != "true")
                                    {
                                        item.Value = "false";
                                    }
                                    break;
                                case "allocationbyshift":
                                    if (item.Value != "true")
                                    {
                                        item.Value = "false";
                                    }
                                    break;
                                case "isssl":
                                    if (item.Value != "true")
                                    {
                                        item.Value = "false";
                                    }
                                    break;
                                case "allowbopartallocation":
                                    if (item.Value != "true")
                                    {
                                        item.Value = "false";
                                    }
                                    break;
                            }
                            // One applicationConfig object is reused for every row. Only Key,
                            // Value, ModifiedBy and ModifiedOn are set on it, so ConfigurationId
                            // and the other fields stay at their defaults. A null Value is saved
                            // as an empty string.
                            applicationConfig.Key = item.Key;
                            applicationConfig.Value = item.Value ?? string.Empty;
                            applicationConfig.ModifiedBy = item.ModifiedBy;
                            applicationConfig.ModifiedOn = item.ModifiedOn;
                            // DefaultCompany is read here without a ContainsKey check, so dict
                            // must contain it whenever appCon has at least one entry.
                            localRepository.UpdateAppConfig(applicationConfig, tenantCode, dict["DefaultCompany"].ToString());
                        }

                        // The rows are re-read after every save, so the returned list shows the
                        // stored state and not the submitted values.
                        configurationList = _repoAppConfig.GetAll(tenantCode);

                        // Applies the same company rule as GetAllAppConfig, keyed on
                        // DefaultCompany. The ?. lets a null DefaultCompany value compare as null
                        // instead of throwing.
                        if (dict.ContainsKey("DefaultCompany") && configurationList.Where(x => x.IsVisible == true && x.Company == dict["DefaultCompany"]?.ToString()).Count() > 0)
                        {
                            configurationList = configurationList.Where(x => x.IsVisible == true && (x.Company == dict["DefaultCompany"]?.ToString() && x.IsDefault == false || x.Company == "all" && x.IsDefault == true));
                        }
                        else
                        {
                            configurationList = configurationList.Where(x => x.IsVisible == true && x.Company == "all");
                        }
                        foreach (MstApplicationConfiguration item in configurationList)
                        {
                            Model.Master.ApplicationConfiguration local = new Model.Master.ApplicationConfiguration
                            {
                                ConfigurationId = item.ConfigurationId,
                                Key = item.Key,
                                Value = item.Value,
                                IsKeyVault = item.IsKeyVault,
                                Description = item.Description,
                                IsEETSettings = item.IsEETSettings,
                                OrderSequence = item.OrderSequence,
                                CreatedBy = item.CreatedBy,
                                CreatedOn = item.CreatedOn,
                                ModifiedBy = item.ModifiedBy,
                                ModifiedOn = item.ModifiedOn
                            };
                            // For these two keys, the options are the service order actions that
                            // have a non-zero ErpActivityId, not rows from the enum table.
                            if (item.Key == "EnableRentReadyOnActivity" || item.Key == "DisableRentReadyOnActivity")
                            {
                                local.EnumData = JsonConvert.SerializeObject(localRepository.GetActions(Convert.ToInt16(AppEnums.Module.ServiceOrder)).Where(a => a.ErpActivityId != 0).ToList());
                            }
                            else
                            {
                                local.EnumData = JsonConvert.SerializeObject(_repoEnumData.GetWithFilter(tenantCode, a => a.IsActive == true && a.Key == item.Key).OrderBy(a => a.DisplayOrder).ToList());
                            }
                            applicationConfigList.Add(local);
                        }

                        return applicationConfigList;
                    }
                    // Reached only when the AD attempt failed. Nothing was saved, and the caller
                    // gets an empty list.
                    return applicationConfigList;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }


        /// <summary>
        /// Sends one fixed test message with the given mail settings and reports the outcome as a
        /// bool. Any exception is logged and turned into false, so the caller gets no error detail.
        /// </summary>
        public bool TestMail(string tenantCode, string isSsl, string fromEmail, string userName, string password, string emailId, string host, string portNo)
        {
            // The password is replaced by a mask in the logged arguments. The other arguments are
            // logged as given.
            using (NLogger logger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, isSsl, fromEmail, userName, "*****", emailId, host, portNo))
            {
                try
                {
                    string msg = "Requests from " + fromEmail + " are now setup & ready to use";
                    // The HTML body names emailId as the address the test was sent to.
                    string body = "Congratulations ! The email channel  for your Service desk has now been setup successfully.  <br/>This request comes from the test email that is automatically sent to your email address " + emailId + ". <br/> <br/>Regards, <br/> Web Store";
                    Notif.EmailManager notifMgr = new Notif.EmailManager();
                    LocalRepository localRepository = new LocalRepository(new ConnectionSetting().SetContext(tenantCode));
                    List<string> attachments = new List<string>();
                    List<string> attachmentNames = new List<string>();
                    // emailId is the only entry placed in the list passed as attachments; the
                    // attachmentNames list is passed empty.
                    attachments.Add(emailId);
                    notifMgr.SendEmail(host, isSsl, portNo, fromEmail, password, attachments, attachmentNames, msg, body, fromEmail, null);
                    return true;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the introduction screens that are not deleted. Each screen gets its text in the
        /// requested culture and a thumbnail URL built from the WebAPIBase setting.
        /// </summary>
        public IntroductionList GetIntroductionScreens(string tenantCode, string culture)
        {
            using (NLogger logger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, culture))
            {
                try
                {
                    ConnectionSetting conn = new ConnectionSetting();
                    System.Linq.Expressions.Expression<Func<MstIntroduction, bool>> filter = d => d.IsDelete == false;
                    IEnumerable<MstIntroduction> dbIntroduction = _repoIntroduction.GetWithFilter(tenantCode, filter);
                    LocalizationManager localizationManager = new LocalizationManager();
                    // The localization list is loaded once and then searched for every screen.
                    List<Model.Common.Localization> localizations = localizationManager.GetLocalization(culture, tenantCode);
                    List<Introduction> introductionList = new List<Introduction>();
                    IntroductionList introductionScreens = new IntroductionList();
                    if (dbIntroduction != null)
                    {
                        LocalRepository localRepository = new LocalRepository(conn.SetContext(tenantCode));
                        Introduction introduction = null;
                        foreach (MstIntroduction item in dbIntroduction)
                        {
                            introduction = new Introduction()
                            {
                                id = item.IntroductionId,
                                Key = item.Key,
                                IntroText = localizations.Where(x => x.ResourceKey.Trim() == item.Key).Select(s => s.ResourceValue).FirstOrDefault(),
                                ImageUrl = localRepository.GetAppConfigDetails("WebAPIBase", tenantCode).Value + "api/Common/GetThumbnailByLink?filePath=" + item.ImageUrl,
                                SortOrder = item.SortOrder
                            };
                            introductionList.Add(introduction);
                        }
                        introductionScreens.Introductions = introductionList;
                        // When the repository returns null, Introductions and TotalCount keep
                        // whatever defaults IntroductionList gives them.
                        introductionScreens.TotalCount = introductionList.Count();
                    }
                    return introductionScreens;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Queries the ERP database for the job codes of one company. prefix is passed as the
        /// JobCode parameter of the stored procedure. The result is an empty list when nothing is
        /// found.
        /// </summary>
        public List<JobCodeDetails> GetJobCode(string tenantCode, string prefix, string compName)
        {
            using (NLogger logger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, prefix, compName))
            {
                try
                {
                    List<JobCodeDetails> jobCodelst = new List<JobCodeDetails>();
                    DBHelper dbCommon = new DBHelper(new TenantHelper().GetTenantData(tenantCode), DBHelper.DatabaseType.ERP);
                    List<DbParameter> paramList = new List<DbParameter>
                        {
                            dbCommon.GetParameter(Data.ERP.DBParameter.Company, compName),
                            dbCommon.GetParameter(Data.ERP.DBParameter.JobCode, prefix)
                        };
                    using (var result = dbCommon.GetDataSet(Data.ERP.DBProperty.GetJobCode, paramList, System.Data.CommandType.StoredProcedure))
                    {
                        // A null data set, no tables, or an empty first table all return the empty
                        // list created above.
                        if (result != null && result.Tables.Count > 0 && result.Tables[0].Rows.Count > 0)
                        {
                            for (int i = 0; i < result.Tables[0].Rows.Count; i++)
                            {
                                // Each row of the first table becomes one JobCodeDetails. JobID is
                                // read as an int and turned into text; Field<int> cannot read a
                                // database null, so a null JobID throws.
                                jobCodelst = result.Tables[0].AsEnumerable().Select(dataRow => new JobCodeDetails
                                {
                                    JobID = Convert.ToString(dataRow.Field<int>("JobID")),
                                    JobCode = dataRow.Field<string>("JobCode"),
                                    JobCodeDescription = dataRow.Field<string>("JobCodeDescription"),
                                }).ToList();
                            }
                        }
                    }
                    return jobCodelst;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Applies changes to job code entries passed as JSON lists and returns the value from
        /// InsertJobCode followed by "|0". dictionary must hold UserName, TenantCode, soList,
        /// newSOList, updateSOList and deleteSOList.
        /// </summary>
        public string UpdateSOKeys(Dictionary<string, object> dictionary)
        {
            using (NLogger logger = new NLogger(dictionary["UserName"].ToString(), dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))

            {
                try
                {
                    var soList = JsonConvert.DeserializeObject<List<Model.Master.ApplicationConfiguration>>(dictionary["soList"].ToString());
                    var newSoList = JsonConvert.DeserializeObject<List<Model.Master.ApplicationConfiguration>>(dictionary["newSOList"].ToString());
                    var updateSoList = JsonConvert.DeserializeObject<List<Model.Master.ApplicationConfiguration>>(dictionary["updateSOList"].ToString());
                    // deleteSOList is a JSON array of strings, while the other three lists hold
                    // ApplicationConfiguration objects.
                    var deleteSoList = JsonConvert.DeserializeObject<List<string>>(dictionary["deleteSOList"].ToString());
                    string userName = dictionary["UserName"].ToString();

                    var deleteJobCodeIds = string.Join('|', deleteSoList);
                    string tenantCode = dictionary["TenantCode"].ToString();
                    DBHelper dbCommon = new DBHelper(new TenantHelper().GetTenantData(tenantCode), DBHelper.DatabaseType.Web);
                    var result = 0;
                    LocalRepository localRepository = new LocalRepository(new ConnectionSetting().SetContext(tenantCode));
                    // Inserts and updates run before any deletion, all under the same user name
                    // and tenant.
                    var transNos = localRepository.InsertJobCode(soList, newSoList, updateSoList, userName, tenantCode);

                    // DeleteJobCode is called only when at least one entry is listed for deletion.
                    if (deleteSoList.Count > 0)
                    {
                        localRepository.DeleteJobCode(deleteSoList, userName, tenantCode);
                    }
                    // result is never changed after it is set to 0. For example, a transNos value
                    // of "T1" returns "T1|0".
                    return transNos + "|" + result.ToString();
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the app versions for one platform whose active flag matches isActive.
        /// </summary>
        public AppVersionsList GetAppVersions(string tenantCode, string isActive, string appPlatform)
        {

            using (NLogger logger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, isActive, appPlatform))
            {
                try
                {

                    // isActive is parsed with Convert.ToBoolean, which accepts "true" or "false"
                    // in any letter case and throws FormatException on other text. appPlatform
                    // must match exactly.
                    IEnumerable<MstAppVersions> dbAppsVersions = _repoAppVersion.GetWithFilter(tenantCode, d => d.IsActive == Convert.ToBoolean(isActive) && d.AppPlatform == appPlatform);
                    List<Model.Common.AppVersions> versionsList = new List<Model.Common.AppVersions>();
                    AppVersionsList appVersionsList = new AppVersionsList();
                    if (dbAppsVersions != null)
                    {
                        AppVersions appVersions = null;
                        foreach (MstAppVersions item in dbAppsVersions)
                        {
                            appVersions = new AppVersions()
                            {
                                AppVersionId = item.AppVersionId,
                                AppPlatform = item.AppPlatform,
                                VersionId = item.VersionId,
                                BuildNo = item.BuildNo,
                                IsActive = item.IsActive,
                                UpdateWarning = item.UpdateWarning,
                                UpdateMandatory = item.UpdateMandatory,
                                UpdateDate = item.UpdateDate,
                                AppDownloadURL = item.AppDownloadURL,
                            };
                            versionsList.Add(appVersions);
                        }
                        appVersionsList.AppVersions = versionsList;
                        // TotalCount is the number of versions returned. When the repository
                        // returns null, the AppVersionsList defaults are kept.
                        appVersionsList.TotalCount = versionsList.Count();
                    }
                    return appVersionsList;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the modules that GetModules gives for this user as dropdown items. The module
        /// name is the display text, and the id, as a string, is the value.
        /// </summary>
        public List<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem> GetAllModules(string tenantCode, string currentUser)
        {
            using (NLogger logger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, currentUser))
            {
                try
                {
                    LocalRepository localRepository = new LocalRepository(new ConnectionSetting().SetContext(tenantCode));
                    List<MstModule> modules = localRepository.GetModules(tenantCode, currentUser).ToList();

                    return modules.Select(x => new Microsoft.AspNetCore.Mvc.Rendering.SelectListItem { Text = x.ModuleName, Value = x.ModuleId.ToString() }).ToList();
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// Deletes a configuration group when isDelete is true and renames it to newName otherwise;
        /// newName is ignored on delete. It returns true on success and false after logging any
        /// exception.
        /// </summary>
        public bool UpdateConfigGroup(string groupName, bool isDelete, string newName, string modBy, string tenantCode)
        {
            using (NLogger logger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), groupName, isDelete, newName, modBy, tenantCode))
            {
                try
                {
                    LocalRepository localRepository = new LocalRepository(new ConnectionSetting().SetContext(tenantCode));
                    if (isDelete)
                    {
                        // modBy is passed twice, in the second and fourth positions.
                        localRepository.DeleteGroup(groupName, modBy, tenantCode, modBy);
                        return true;
                    }
                    else
                    {
                        localRepository.UpdateGroupName(groupName, newName, modBy, tenantCode, modBy);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Adds new settings in one repository call. The tenant and the creator are taken from the
        /// first element, so every entry in the list is stored under that tenant. An empty list
        /// does nothing.
        /// </summary>
        public void AddSettings(List<Model.Master.ApplicationConfiguration> appConfigs)
        {
            using (NLogger logger = new NLogger(string.Empty, appConfigs.FirstOrDefault()?.TenantCode, MethodBase.GetCurrentMethod(), appConfigs))
            {
                try
                {
                    if (appConfigs.Count() > 0)
                    {
                        LocalRepository localRepository = new LocalRepository(new ConnectionSetting().SetContext(appConfigs[0].TenantCode));
                        localRepository.AddNewSettings(appConfigs, appConfigs[0].TenantCode, appConfigs[0].CreatedBy);
                    }
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Clears the tenant's key vault dictionary first and then its tenant data. There is no
        /// logging or try block here, so any exception goes straight to the caller.
        /// </summary>
        public void ClearDictionaries(string tenantCode)
        {
            //To Delete Dictionary
            KeyVaultSetup keyVaultSetup = new KeyVaultSetup();
            keyVaultSetup.ClearDictionary(tenantCode);
            TenantHelper tenantHelper = new TenantHelper();
            tenantHelper.ClearUpdateTenant(tenantCode);
        }
    }
}
