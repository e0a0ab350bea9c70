/*
 * Builds and stores notification setups for a tenant. Each setup ties a module, an action
 * (functional point), a company and a service center to e-mail and SMS recipients, and each
 * recipient type has an advanced row holding e-mail, SMS and push settings. Every public method
 * other than the constructor builds a LocalRepository bound to the request's tenant through the
 * shared ConnectionSetting, runs inside an NLogger scope, and logs and rethrows any exception.
 * GetNotifList, Add, Edit, GetAction and GetServiceCenter fill SelectListItem dropdowns for the
 * screens. Save, Update and Delete write the TrnNotifSetup row and then its TrnNotifSetupAdvanced
 * rows; Save must go in that order because the advanced rows take the new row's id. The
 * functional-point/send-to mapping decides which recipient options are enabled for an action, and
 * it is also returned as a JSON string.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;

namespace eWarehouse.Master
{
    public class NotificationSetUpManager
    {
        /// <summary>
        /// Generic repository for the main setup rows. Edit reads a row by id through it, and Save
        /// inserts new rows through it; other reads and writes go through the per-call
        /// LocalRepository.
        /// </summary>
        GenericRepository<TrnNotifSetup> _repoNotifSetUp;
        /// <summary>
        /// Generic repository used only by Save, which inserts one advanced row for each recipient
        /// entry through it.
        /// </summary>
        GenericRepository<TrnNotifSetupAdvanced> _repoNotifAdvSetUp;
        /// <summary>
        /// Mapping rows that link a functional point (action) and a send-to id to an IsEnable flag.
        /// Add, Edit and Save read them to disable recipient options and to serialize the table
        /// into FunctionalPointSendToMapping.
        /// </summary>
        GenericRepository<MstFunctionalPointSendToMapping> _repoMapping;
        /// <summary>
        /// Shared across calls. Its SetContext(tenantCode) is called afresh in every method, so
        /// each call's LocalRepository works against the tenant named in that request.
        /// </summary>
        ConnectionSetting cs = new ConnectionSetting();

        /// <summary>
        /// Only stores the three injected repositories. The per-tenant LocalRepository is not
        /// created here but in each method, because the tenant is only known from the request.
        /// </summary>
        public NotificationSetUpManager(GenericRepository<TrnNotifSetup> repoNotifSetUp, GenericRepository<TrnNotifSetupAdvanced> repoNotifAdvSetUp, GenericRepository<MstFunctionalPointSendToMapping> repoMapping)
        {
            try
            {
                _repoNotifSetUp = repoNotifSetUp;
                _repoNotifAdvSetUp = repoNotifAdvSetUp;
                _repoMapping = repoMapping;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// To get notification set up list from database
        /// </summary>
        public List<NotificationSetUp> GetNotifList(Dictionary<string, object> dictionary)
        {
            // The "MasterRequest" entry holds a JSON-serialized MasterRequest, which supplies the
            // tenant, the sort key, the sort order and the paging. The filters come from separate
            // dictionary keys: ModuleId, ActionId, Company, ServiceCenter and UserId. All of these
            // keys must be present, or the indexer throws before any query runs.
            MasterRequest request = (MasterRequest)JsonConvert.DeserializeObject(dictionary["MasterRequest"].ToString(), typeof(MasterRequest));

            using (NLogger _logger = new NLogger(string.Empty, request.TenantCode, MethodInfo.GetCurrentMethod(), dictionary))
            {
                try
                {
                    string tenantCode = request.TenantCode;
                    string sorting = request.Sorting;
                    string sortOrder = request.SortOrder;
                    LocalRepository repository = new LocalRepository(cs.SetContext(request.TenantCode));
                    List<NotificationSetUp> notifList = new List<NotificationSetUp>();
                    IEnumerable<NotificationSetUp> notifySetUpList = new List<NotificationSetUp>();
                    var predicate = PredicateBuilder.True<NotificationSetUp>();
                    // The predicate starts as "true" and is narrowed with AND clauses. This first
                    // clause drops soft-deleted rows, so deleted setups never appear in the list
                    // whatever filters follow.
                    predicate = PredicateBuilder.And(predicate, d => d.IsDelete == false);

                    // Filter request - ModuleId
                    if (Convert.ToInt16(dictionary["ModuleId"].ToString()) != 0)
                    {
                        // A non-zero ModuleId restricts the list to that module. The lambda
                        // captures the dictionary, so the value is read and converted each time
                        // the predicate is evaluated, not once here. The value must parse as a
                        // 16-bit number, because the check above uses Convert.ToInt16.
                        predicate = PredicateBuilder.And(predicate, d => d.ModuleId == Convert.ToInt16(dictionary["ModuleId"].ToString()));
                    }
                    else
                    {
                        // ModuleId 0 does not mean "all modules". It falls back to the
                        // UserApprovalMail module, so the list is never unfiltered by module.
                        predicate = PredicateBuilder.And(predicate, d => d.ModuleId == (int)AppEnums.Module.UserApprovalMail);
                    }

                    // Filter request - ActionId
                    if (Convert.ToInt16(dictionary["ActionId"].ToString()) != 0)
                    {
                        // ActionId 0 adds no action filter. Any other value keeps only setups with
                        // that action id. The check parses the value as Int16 and the comparison
                        // as Int32, so the value must fit in a short.
                        predicate = PredicateBuilder.And(predicate, d => d.ActionId == Convert.ToInt32(dictionary["ActionId"].ToString()));
                    }

                    // Filter request - Company
                    if ((Convert.ToString(dictionary["Company"]) != string.Empty && Convert.ToString(dictionary["Company"]) != null) && Convert.ToString(dictionary["Company"]) != "none")
                    {
                        // A company value that is non-empty and not "none" filters to exactly that
                        // company, for example "C01" keeps only rows whose Company is "C01".
                        predicate = PredicateBuilder.And(predicate, d => d.Company == Convert.ToString(dictionary["Company"]));
                    }
                    else if ((Convert.ToString(dictionary["Company"]) == string.Empty || Convert.ToString(dictionary["Company"]) == null))
                    {
                        // An empty or null company selects only the rows stored with Company
                        // "All", which Save writes for default setups. The value "none" matches
                        // neither branch, so it adds no company filter and returns rows for every
                        // company.
                        if ((Convert.ToString(dictionary["Company"]) != "none"))
                            predicate = PredicateBuilder.And(predicate, d => d.Company == "All");
                    }

                    // Filter request - ServiceCenter
                    if ((Convert.ToString(dictionary["ServiceCenter"]) != string.Empty && Convert.ToString(dictionary["ServiceCenter"]) != "0" && Convert.ToString(dictionary["ServiceCenter"]) != null))
                    {
                        // The test runs in reverse: the request string must contain the row's
                        // trimmed, lower-cased ServiceCenter. A request of "WH01,WH02" matches
                        // rows stored as "wh01" or "WH02 ". A row whose trimmed ServiceCenter is
                        // empty is contained in any string, so it passes every service-center
                        // filter. An empty value, "0" or null adds no filter.
                        predicate = PredicateBuilder.And(predicate, d => Convert.ToString(dictionary["ServiceCenter"]).ToLower().Contains(d.ServiceCenter.Trim().ToLower()));
                    }

                    // Only actions flagged IsVisible are used. They are loaded for the ModuleId
                    // exactly as requested, including 0, even though the row filter above maps 0
                    // to UserApprovalMail. These actions feed both the Actions dropdown and the
                    // ActionName lookup below.
                    var actionList = repository.GetActions(Convert.ToInt16(dictionary["ModuleId"].ToString())).Where(x => x.IsVisible == true).ToList();

                    // The default order is newest setup id first. It is kept when Sorting is null
                    // and when Sorting names a key not handled below.
                    var sortExpression = new SortExpression<NotificationSetUp>(p => p.NotifSetUpId, ListSortDirection.Descending);
                    // Each branch below trims and lower-cases the key. When Sorting matches a key,
                    // SortOrder must be non-null because it is trimmed too. Any order other than
                    // "asc" (case-insensitive) gives descending.
                    if (sorting == null)
                    {
                        sortExpression = new SortExpression<NotificationSetUp>(p => p.NotifSetUpId, ListSortDirection.Descending);
                    }
                    // Sorting - Module
                    else if (sorting.Trim().ToLower() == "module")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            sortExpression = new SortExpression<NotificationSetUp>(p => p.ModuleName, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new SortExpression<NotificationSetUp>(p => p.ModuleName, ListSortDirection.Descending);
                        }
                    }
                    // Sorting - Action
                    else if (sorting.Trim().ToLower() == "action")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            sortExpression = new SortExpression<NotificationSetUp>(p => p.ActionName, ListSortDirection.Ascending);
                        }
                        else
                        {

                            sortExpression = new SortExpression<NotificationSetUp>(p => p.ActionName, ListSortDirection.Descending);
                        }
                    }
                    // Sorting - Company
                    else if (sorting.Trim().ToLower() == "company")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            sortExpression = new SortExpression<NotificationSetUp>(p => p.Company, ListSortDirection.Ascending);
                        }
                        else
                        {

                            sortExpression = new SortExpression<NotificationSetUp>(p => p.Company, ListSortDirection.Descending);
                        }
                    }
                    // Sorting - ServiceCenter
                    else if (sorting.Trim().ToLower() == "servcenter")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            sortExpression = new SortExpression<NotificationSetUp>(p => p.ServiceCenter, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new SortExpression<NotificationSetUp>(p => p.ServiceCenter, ListSortDirection.Descending);
                        }
                    }
                    else if (sorting.Trim().ToLower() == "createdby")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            // The "createdby" key sorts by the CreatedOn timestamp, not by the
                            // creator's name. "modifiedby" below likewise sorts by ModifiedOn.
                            sortExpression = new SortExpression<NotificationSetUp>(p => p.CreatedOn, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new SortExpression<NotificationSetUp>(p => p.CreatedOn, ListSortDirection.Descending);
                        }
                    }
                    else if (sorting.Trim().ToLower() == "modifiedby")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            sortExpression = new SortExpression<NotificationSetUp>(p => p.ModifiedOn, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new SortExpression<NotificationSetUp>(p => p.ModifiedOn, ListSortDirection.Descending);
                        }
                    }

                    int totalCount;
                    // The repository applies the predicate, the sort and the paging, and it
                    // reports the unpaged match count through totalCount. Every returned item
                    // carries that count, so the grid can page without a second query.
                    notifySetUpList = repository.GetNotifList(tenantCode, sortExpression, out totalCount, predicate, request.PageIndex, request.PageSize);
                    // Module ids of 0 or less are excluded, both from the Modules dropdown and
                    // from the ModuleName lookup.
                    var moduleList = repository.GetModules().Where(d => d.ModuleId > 0).ToList();

                    if (notifySetUpList != null && notifySetUpList.Count() > 0)
                    {
                        foreach (var item in notifySetUpList)
                        {
                            var notif = new NotificationSetUp();
                            notif.NotifSetUpId = item.NotifSetUpId;
                            // Every row gets its own copy of the module and action dropdowns,
                            // built from the lists loaded once above.
                            notif.Modules = moduleList.Select(x => new SelectListItem { Value = x.ModuleId.ToString(), Text = x.ModuleName }).ToList();
                            notif.Actions = actionList.Select(x => new SelectListItem { Value = x.FunctionalPointNo.ToString(), Text = x.FunctionalPointCode }).ToList();
                            // The names are found by matching the row's ModuleId and ActionId
                            // against the loaded lists. If a row's module or action is missing
                            // from them (for instance an action not IsVisible), FirstOrDefault
                            // returns null and the property access throws. That exception is then
                            // logged and rethrown.
                            notif.ModuleName = moduleList.Where(x => x.ModuleId == item.ModuleId).FirstOrDefault().ModuleName;
                            notif.ActionName = actionList.Where(x => x.FunctionalPointNo == item.ActionId).FirstOrDefault().FunctionalPointCode;
                            notif.Company = item.Company;
                            notif.ServiceCenter = item.ServiceCenter;
                            notif.IsDefault = item.IsDefault;
                            notif.CreatedBy = item.CreatedBy;
                            notif.CreatedOn = item.CreatedOn;
                            notif.ModifiedBy = item.ModifiedBy;
                            notif.ModifiedOn = item.ModifiedOn;
                            notif.BuiltIn = item.BuiltIn;
                            notif.Companies = new List<SelectListItem>();
                            // "All" is always the first company choice. It is selected when the
                            // request's Company is empty, null or exactly "All".
                            notif.Companies.Add(new SelectListItem { Value = "All", Text = "All", Selected = (string.IsNullOrEmpty(Convert.ToString(dictionary["Company"])) || (Convert.ToString(dictionary["Company"]) == "All")) });
                            // The user's companies are queried once per row. The one whose id
                            // equals the requested Company is marked selected. UserId must parse
                            // as an Int32.
                            notif.Companies.AddRange(repository.GetCompanyByUser(Convert.ToInt32(dictionary["UserId"].ToString()), tenantCode).Select(x => new SelectListItem { Value = x.CompanyId.ToString(), Text = x.CompanyId, Selected = (Convert.ToString(dictionary["Company"]) == x.CompanyId.ToString()) }).ToList());
                            notif.TotalCount = totalCount;
                            notifList.Add(notif);
                        }
                    }
                    else
                    {
                        // With no matching rows, one placeholder item is returned instead. It has
                        // no setup data but carries the dropdowns and a TotalCount of 0, so the
                        // caller always receives at least one element.
                        var notif = new NotificationSetUp();
                        notif.Modules = moduleList.Select(x => new SelectListItem { Value = x.ModuleId.ToString(), Text = x.ModuleName }).ToList();
                        notif.Actions = actionList.Select(x => new SelectListItem { Value = x.FunctionalPointNo.ToString(), Text = x.FunctionalPointCode }).ToList();
                        notif.Companies = new List<SelectListItem>();
                        notif.Companies.Add(new SelectListItem { Value = "All", Text = "All", Selected = (string.IsNullOrEmpty(Convert.ToString(dictionary["Company"])) || (Convert.ToString(dictionary["Company"]) == "All")) });
                        notif.Companies.AddRange(repository.GetCompanyByUser(Convert.ToInt32(dictionary["UserId"].ToString()), tenantCode).Select(x => new SelectListItem { Value = x.CompanyId.ToString(), Text = x.CompanyId, Selected = (Convert.ToString(dictionary["Company"]) == x.CompanyId.ToString()) }).ToList());
                        notif.TotalCount = totalCount;
                        notifList.Add(notif);
                    }

                    return notifList;
                }
                catch (Exception ex)
                {
                    _logger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// To Load Add screen with required data (Company, Module, Action and Send To dropdown)
        /// </summary>
        public NotificationSetUp Add(Dictionary<string, string> dictionary)
        {
            // UserId, TenantCode and ModuleId must all be in the dictionary. ModuleId picks which
            // actions fill the Actions dropdown, for the module chosen on the screen.
            using (NLogger _logger = new NLogger(dictionary["UserId"].ToString(), dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod(), dictionary))
            {
                try
                {
                    var notifyModel = new NotificationSetUp();
                    LocalRepository repository = new LocalRepository(cs.SetContext(dictionary["TenantCode"]));
                    string defaultCompanyId = string.Empty;
                    short moduleId = Convert.ToInt16(dictionary["ModuleId"]);

                    // Listing - Companies
                    List<Company> companyList = repository.GetCompanyByUser(Convert.ToInt32(dictionary["UserId"]), Convert.ToString(dictionary["TenantCode"]));
                    // Each company the user may use becomes a dropdown entry. The entry is
                    // pre-selected when its CompanyId equals its DefaultCompany value.
                    if (companyList != null && companyList.Count() > 0)
                    {
                        foreach (var items in companyList)
                        {
                            notifyModel.Companies.Add(new SelectListItem
                            {
                                Selected = items.CompanyId.Equals(items.DefaultCompany) ? true : false,
                                Text = items.CompanyId,
                                Value = items.CompanyId.ToString()
                            });
                        }
                        // SingleOrDefault yields null when no company is its own default. It
                        // throws if two or more companies satisfy DefaultCompany == CompanyId, and
                        // that exception is logged and rethrown.
                        defaultCompanyId = companyList.Where(a => a.DefaultCompany == a.CompanyId).Select(a => a.CompanyId).SingleOrDefault();
                    }

                    // Listing - Modules
                    var moduleList = repository.GetModules().Where(d => d.ModuleId > 0).ToList();
                    // Module ids of 0 or less are left out, the same as in GetNotifList.
                    if (moduleList != null && moduleList.Count() > 0)
                    {
                        foreach (var items in moduleList)
                        {
                            notifyModel.Modules.Add(new SelectListItem
                            {
                                Text = items.ModuleName,
                                Value = items.ModuleId.ToString()
                            });
                        }
                    }

                    // Listing - Actions
                    var actionList = repository.GetActions(moduleId).Where(x => x.IsVisible == true).ToList();
                    // Only visible actions are offered. The text is the FunctionalPointCode and
                    // the value is the FunctionalPointNo that Save later stores as
                    // FunctionalPointId.
                    if (actionList != null && actionList.Count() > 0)
                    {
                        foreach (var items in actionList)
                        {
                            notifyModel.Actions.Add(new SelectListItem
                            {
                                Text = items.FunctionalPointCode,
                                Value = items.FunctionalPointNo.ToString()
                            });
                        }
                    }

                    // Listing - Send To 
                    var sendToList = repository.GetSendToList();
                    // Every send-to option is listed here with nothing disabled. Unlike Edit and
                    // Save, Add does not yet know the action, so the mapping is not applied to the
                    // items.
                    if (sendToList != null && sendToList.Count() > 0)
                    {
                        foreach (var items in sendToList)
                        {
                            notifyModel.SendToList.Add(new SelectListItem
                            {
                                Text = items.SendToName,
                                Value = items.SendToId.ToString()
                            });
                        }
                    }

                    // Listing Country Codes
                    var countryList = repository.GetCountryList();
                    if (countryList != null && countryList.Count() > 0)
                    {
                        foreach (var items in countryList)
                        {
                            // The display text joins the country name and its dialing code, for
                            // example "India - (+91)" when DialingCode holds "+91". The value is
                            // the numeric CountryId as a string.
                            notifyModel.CountryCodes.Add(new SelectListItem
                            {
                                Text = items.CountryName + " - (" + items.DialingCode + ")",
                                Value = Convert.ToString(items.CountryId)
                            });
                        }
                    }

                    // The tenant's whole mapping table is serialized into a string on the model.
                    // It holds, for every action and send-to pair, the IsEnable flag, which the
                    // other methods otherwise apply to disable send-to options.
                    var mstFuncPointSendToMapping = _repoMapping.Get(Convert.ToString(dictionary["TenantCode"])).ToList();
                    notifyModel.FunctionalPointSendToMapping = JsonConvert.SerializeObject(mstFuncPointSendToMapping);


                    return notifyModel;
                }
                catch (Exception ex)
                {
                    _logger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// To load Edit screen with required data (Notification details, Advanced details)
        /// </summary>
        public NotificationSetUp Edit(Dictionary<string, string> dictionary)
        {
            using (NLogger _logger = new NLogger(dictionary["UserId"].ToString(), dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod(), dictionary))
            {
                try
                {
                    LocalRepository repository = new LocalRepository(cs.SetContext(dictionary["TenantCode"]));
                    var lstCompany = new List<Company>();
                    var tempSetUp = new NotificationSetUp();
                    // The setup is fetched by the NotifSetUpId from the request. When no row
                    // exists, the whole block is skipped and an empty NotificationSetUp is
                    // returned, with no dropdowns filled.
                    var trnNotifTempSetup = _repoNotifSetUp.GetbyId(Convert.ToInt32(dictionary["NotifSetUpId"]), Convert.ToString(dictionary["TenantCode"]));
                    if (trnNotifTempSetup != null)
                    {
                        tempSetUp.NotifSetUpId = Convert.ToInt32(dictionary["NotifSetUpId"]);
                        tempSetUp.EmailGenTo = trnNotifTempSetup.EmailGenTo;
                        tempSetUp.EmailGenCc = trnNotifTempSetup.EmailGenCc;
                        tempSetUp.SMSGenTo = trnNotifTempSetup.SmsgenTo;
                        tempSetUp.SMSGenCc = trnNotifTempSetup.SmsgenCc;

                        // listing Country Codes
                        var countryList = repository.GetCountryList();
                        if (countryList != null && countryList.Count() > 0)
                        {
                            foreach (var items in countryList)
                            {
                                // The stored CountryCode is a string and is converted to Int32 for
                                // the comparison. A null value becomes 0, and a non-numeric value
                                // throws.
                                tempSetUp.CountryCodes.Add(new SelectListItem
                                {
                                    Text = items.CountryName + " - (" + items.DialingCode + ")",
                                    Value = items.CountryId.ToString(),
                                    Selected = (Convert.ToInt32(trnNotifTempSetup.CountryCode) == items.CountryId)
                                });
                            }
                        }



                        // listing Module
                        var moduleList = repository.GetModules().Where(d => d.ModuleId > 0).ToList();
                        if (moduleList != null && moduleList.Count() > 0)
                        {
                            foreach (var items in moduleList)
                            {
                                tempSetUp.Modules.Add(new SelectListItem
                                {
                                    Text = items.ModuleName,
                                    Value = items.ModuleId.ToString(),
                                    Selected = (trnNotifTempSetup.ModuleId == items.ModuleId)
                                });
                            }
                        }

                        // An always-true filter, so GetWithFilter returns every mapping row for
                        // the tenant. The rows are then matched in memory by action and send-to
                        // id.
                        System.Linq.Expressions.Expression<Func<MstFunctionalPointSendToMapping, bool>> predicate = c => true;
                        var mstFuncPointSendToMapping = _repoMapping.GetWithFilter(Convert.ToString(dictionary["TenantCode"]), predicate).ToList();
                        var sendToList = repository.GetSendToList();

                        // listing SendTo
                        if (sendToList != null && sendToList.Count() > 0)
                        {
                            foreach (var sendTo in sendToList)
                            {
                                // A send-to option stays enabled only when a mapping row exists
                                // for the stored action and this send-to id with IsEnable true.
                                // With no mapping row, FirstOrDefault on bool gives false, so the
                                // option is disabled.
                                tempSetUp.SendToList.Add(new SelectListItem
                                {
                                    Text = sendTo.SendToName,
                                    Value = sendTo.SendToId.ToString(),
                                    Disabled = !(mstFuncPointSendToMapping.Where(a => a.FunctionalPointNo == trnNotifTempSetup.FunctionalPointId && a.SendToId == sendTo.SendToId).Select(a => a.IsEnable)).FirstOrDefault()
                                });
                            }
                        }

                        // listing Action
                        var actionList = repository.GetActions(trnNotifTempSetup.ModuleId).Where(x => x.IsVisible == true).ToList();
                        if (actionList != null && actionList.Count() > 0)
                        {
                            foreach (var items in actionList)
                            {
                                tempSetUp.Actions.Add(new SelectListItem
                                {
                                    Text = items.FunctionalPointCode,
                                    Value = items.FunctionalPointNo.ToString(),
                                    Selected = (trnNotifTempSetup.FunctionalPointId == items.FunctionalPointNo)
                                });
                            }
                        }

                        tempSetUp.IsDefault = trnNotifTempSetup.IsDefault;

                        // listing Companies
                        lstCompany = repository.GetCompanyByUser(Convert.ToInt32(dictionary["UserId"]), Convert.ToString(dictionary["TenantCode"]));
                        if (lstCompany != null && lstCompany.Count() > 0)
                        {
                            foreach (var items in lstCompany)
                            {
                                tempSetUp.Companies.Add(new SelectListItem
                                {
                                    Text = items.CompanyId,
                                    Value = items.CompanyId.ToString(),
                                    Selected = (trnNotifTempSetup.Company == items.CompanyId)
                                });
                            }
                        }

                        tempSetUp.Companies.Add(new SelectListItem { Value = "All", Text = "All", Selected = (trnNotifTempSetup.Company == "All") });
                        tempSetUp.Company = trnNotifTempSetup.Company;

                        tempSetUp.ServiceCenter = trnNotifTempSetup.ServiceCenter;

                        // The advanced rows are fetched by setup id. If there are none,
                        // ListNotifAdv is left as the model's default.
                        var trnNotifSetupAdvanced = repository.GetNotifSetupAdv(Convert.ToInt32(dictionary["NotifSetUpId"])); // List by NotifSetupId
                        if (trnNotifSetupAdvanced != null && trnNotifSetupAdvanced.Count() > 0)
                        {
                            List<NotifAdvSetUp> notifAdvList = new List<NotifAdvSetUp>();
                            foreach (var items in trnNotifSetupAdvanced)
                            {
                                var notifAdvSetup = new NotifAdvSetUp();
                                notifAdvSetup.NotifSetupAdvId = items.NotifSetupAdvId;
                                notifAdvSetup.SendToId = items.SendToId;
                                // Each advanced row queries the send-to list again to find its
                                // name. A SendToId with no send-to entry makes FirstOrDefault
                                // return null, and reading SendToName then throws.
                                notifAdvSetup.SendToName = repository.GetSendToList().Where(x => x.SendToId == items.SendToId).FirstOrDefault().SendToName;
                                notifAdvSetup.Email = items.Email;
                                notifAdvSetup.EmailIsSum = items.EmailIsSum;
                                notifAdvSetup.EmailTime = items.EmailTime;
                                notifAdvSetup.SMS = items.Sms;
                                notifAdvSetup.SMSTime = items.Smstime;
                                notifAdvSetup.SMSIsSum = items.SmsisSum;
                                notifAdvSetup.Push = items.Push;
                                notifAdvSetup.PushTime = items.PushTime;
                                notifAdvSetup.PushIsSum = items.PushIsSum;
                                // IsEnable follows the same rule as Disabled above: it is true
                                // only when a mapping row for this action and send-to id has
                                // IsEnable set, and otherwise false.
                                notifAdvSetup.IsEnable = (mstFuncPointSendToMapping.Where(a => a.FunctionalPointNo == trnNotifTempSetup.FunctionalPointId && a.SendToId == items.SendToId).Select(a => a.IsEnable)).FirstOrDefault(); 
                                notifAdvList.Add(notifAdvSetup);
                            }
                            tempSetUp.ListNotifAdv = notifAdvList;
                        }

                        tempSetUp.IsDefault = trnNotifTempSetup.IsDefault;
                        tempSetUp.BuiltIn = trnNotifTempSetup.BuiltIn;
                    }
                    return tempSetUp;
                }
                catch (Exception ex)
                {
                    _logger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// To Load Action dropdown based on Module selection 
        /// </summary>
        public NotificationSetUp GetAction(Dictionary<string, string> dictionary)
        {
            // Only TenantCode and ModuleId are needed. The logger gets an empty user id.
            using (NLogger _logger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod(), dictionary))
            {
                try
                {
                    NotificationSetUp notificationSetUp = new NotificationSetUp();
                    LocalRepository repository = new LocalRepository(cs.SetContext(dictionary["TenantCode"]));

                    // listing Actions
                    var actionList = repository.GetActions(Convert.ToInt16(dictionary["ModuleId"])).Where(x => x.IsVisible == true).ToList();
                    if (actionList != null && actionList.Count() > 0)
                    {
                        foreach (var items in actionList)
                        {
                            notificationSetUp.Actions.Add(new SelectListItem
                            {
                                Text = items.FunctionalPointDescription,
                                Value = items.FunctionalPointNo.ToString()
                            });
                        }
                    }
                    return notificationSetUp;
                }
                catch (Exception ex)
                {
                    _logger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// To Update Notification Setup and Notification Advanced Setup
        /// </summary>
        public NotificationSetUp Update(NotificationSetUp tempSetUp)
        {
            using (NLogger _logger = new NLogger(string.Empty, tempSetUp.TenantCode, MethodInfo.GetCurrentMethod(), tempSetUp))
            {
                try
                {
                    LocalRepository repository = new LocalRepository(cs.SetContext(tempSetUp.TenantCode));
                    // The main row is updated first. A null result means the update did not
                    // happen: the method then returns null and leaves the advanced rows untouched.
                    var updateNotifSetUp = repository.UpdateNotifSetUp(tempSetUp);
                    if (updateNotifSetUp != null)
                    {
                        // A single TrnNotifSetupAdvanced instance is reused for every entry. Each
                        // pass reassigns every field set here and passes the object to
                        // UpdateNotifAdvSetUp, so values set here do not carry over from the
                        // previous entry. Create fields, which are never set here, keep their
                        // default values.
                        TrnNotifSetupAdvanced trnNotifSetupAdvanced = new TrnNotifSetupAdvanced();
                        // ListNotifAdv must not be null, or the loop throws after the main row has
                        // already been updated. Each entry identifies its existing row by
                        // NotifSetupAdvId and is tied to the parent through
                        // tempSetUp.NotifSetUpId.
                        foreach (var items in tempSetUp.ListNotifAdv)
                        {
                            trnNotifSetupAdvanced.NotifSetupAdvId = items.NotifSetupAdvId;
                            trnNotifSetupAdvanced.NotifSetupId = tempSetUp.NotifSetUpId;
                            trnNotifSetupAdvanced.SendToId = items.SendToId;
                            trnNotifSetupAdvanced.Email = items.Email;
                            trnNotifSetupAdvanced.EmailTime = items.EmailTime;
                            trnNotifSetupAdvanced.EmailIsSum = items.EmailIsSum;
                            trnNotifSetupAdvanced.Sms = items.SMS;
                            trnNotifSetupAdvanced.Smstime = items.SMSTime;
                            trnNotifSetupAdvanced.SmsisSum = items.SMSIsSum;
                            trnNotifSetupAdvanced.Push = items.Push;
                            trnNotifSetupAdvanced.PushTime = items.PushTime;
                            trnNotifSetupAdvanced.PushIsSum = items.PushIsSum;
                            // The advanced rows take their modified user and time from the parent
                            // model, so a single update stamps every row with the same values.
                            trnNotifSetupAdvanced.ModifiedBy = tempSetUp.ModifiedBy;
                            trnNotifSetupAdvanced.ModifiedOn = tempSetUp.ModifiedOn;
                            repository.UpdateNotifAdvSetUp(trnNotifSetupAdvanced, tempSetUp.TenantCode);
                        }

                        return tempSetUp;
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    _logger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// To Load Service Center dropdown based on Company selection
        /// </summary>
        public NotificationSetUp GetServiceCenter(Dictionary<string, string> dictionary)
        {
            using (NLogger _logger = new NLogger(dictionary["UserId"].ToString(), dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod(), dictionary))
            {
                try
                {
                    NotificationSetUp notifSetup = new NotificationSetUp();
                    List<WareHouseModel> whList = new List<WareHouseModel>();
                    List<MstCompanyAndServiceCenterDetail> listCompSC = new List<MstCompanyAndServiceCenterDetail>();
                    LocalRepository repository = new LocalRepository(cs.SetContext(dictionary["TenantCode"]));
                    string selCompany = Convert.ToString(dictionary["Company"]);
                    // No company selected means no service centers are fetched, and an empty model
                    // is returned.
                    if ((Convert.ToString(dictionary["Company"]) != string.Empty) && Convert.ToString(dictionary["Company"]) != null)
                    {
                        // These are the user's service centers within the chosen company. Each row
                        // carries ServiceCenter, Company and DefaultServiceCenter, which are used
                        // below.
                        listCompSC = repository.GetServiceCentersByUser(Convert.ToInt32(dictionary["UserId"]), selCompany);
                    }
                    string serviceCenter = string.Empty;
                    if (listCompSC != null && listCompSC.Count() > 0)
                    {
                        for (int i = 0; i < listCompSC.Count; i++)
                        {
                            // The service center is wrapped in single quotes with embedded quotes
                            // doubled, for example O'Hara becomes 'O''Hara'. This builds a
                            // one-item quoted list for GetServiceCenterList to read from the
                            // dictionary.
                            serviceCenter = "'" + listCompSC[i].ServiceCenter.Replace("'", "''") + "'";
                            // Dictionary.Add throws when a key already exists, so both keys are
                            // removed before being added again. The caller's dictionary is
                            // changed: after the call it holds the last service center's
                            // "ServiceCenterList" entry.
                            dictionary.Remove("ServiceCenterList");
                            dictionary.Remove("Company");
                            dictionary.Add("ServiceCenterList", serviceCenter);
                            dictionary.Add("Company", selCompany);
                            // The lookup runs once per service center of the user, each time with
                            // a one-item list, and each call's results are appended to whList.
                            var serviceCenterList = new CommonManager().GetServiceCenterList(dictionary);
                            if (serviceCenterList != null && serviceCenterList.Count() > 0)
                            {
                                var serCenterComp = serviceCenterList.Where(m => m.WareHouse.Trim() == listCompSC[i].ServiceCenter.Trim() && m.Company == listCompSC[i].Company).ToList();
                                if (serCenterComp.Count() > 0)
                                {
                                    // When the result has an entry whose trimmed WareHouse and
                                    // Company match the user's service-center row, its trimmed
                                    // WareHouse and description are copied onto the first result.
                                    // Only element 0 is rewritten.
                                    serviceCenterList[0].WareHouse = serCenterComp[0].WareHouse.Trim();
                                    serviceCenterList[0].WareHouseDesc = serCenterComp[0].WareHouseDesc.Trim();
                                }
                            }
                            whList.AddRange(serviceCenterList);
                        }
                        // Service Center List
                        if (whList.Count() > 0)
                        {
                            foreach (var items in whList)
                            {
                                // Each entry reads as "description - (code)" with the code as its
                                // value. Selection uses only the first service-center row's
                                // DefaultServiceCenter, compared with the exact (untrimmed)
                                // WareHouse.
                                notifSetup.ServiceCenters.Add(new SelectListItem
                                {
                                    Text = items.WareHouseDesc + " - (" + items.WareHouse.ToString() + ")",
                                    Value = items.WareHouse.ToString(),
                                    Selected = (listCompSC[0].DefaultServiceCenter == items.WareHouse)
                                });
                            }
                        }
                    }
                    return notifSetup;
                }
                catch (Exception ex)
                {
                    _logger.logError(ex);
                    throw ex;
                }
            }
        }

        // Insert data into both the tables - TrnNotifSetup and TrnNotifSetupAdvanced
        public NotificationSetUp Save(NotificationSetUp tempSetUp)
        {
            using (NLogger _logger = new NLogger(string.Empty, tempSetUp.TenantCode, MethodInfo.GetCurrentMethod(), tempSetUp))
            {
                try
                {
                    TrnNotifSetup trnNotifTempSetup = new TrnNotifSetup();
                    LocalRepository repository = new LocalRepository(cs.SetContext(tempSetUp.TenantCode));
                    // The duplicate check looks for an existing setup with this module, action,
                    // company, service center and IsDefault flag. An empty or null company or
                    // service center is checked as "All".
                    var notifSetUp = repository.CheckNotifTempExists(tempSetUp.ModuleId, tempSetUp.ActionId, String.IsNullOrEmpty(tempSetUp.Company) ? "All" : tempSetUp.Company, String.IsNullOrEmpty(tempSetUp.ServiceCenter) ? "All" : tempSetUp.ServiceCenter, tempSetUp.IsDefault);
                    if (notifSetUp == null)
                    {
                        trnNotifTempSetup.ModuleId = tempSetUp.ModuleId;
                        trnNotifTempSetup.FunctionalPointId = tempSetUp.ActionId;
                        trnNotifTempSetup.IsDefault = tempSetUp.IsDefault;
                        // Default - Combination bydefault set as "All"
                        if (tempSetUp.IsDefault == true)
                        {
                            trnNotifTempSetup.Company = "All";
                            trnNotifTempSetup.ServiceCenter = "All";
                        }
                        else
                        {
                            trnNotifTempSetup.Company = tempSetUp.Company;
                            trnNotifTempSetup.ServiceCenter = tempSetUp.ServiceCenter;
                        }

                        trnNotifTempSetup.CountryCode = tempSetUp.CountryCode;
                        trnNotifTempSetup.EmailGenTo = tempSetUp.EmailGenTo;
                        trnNotifTempSetup.EmailGenCc = tempSetUp.EmailGenCc;
                        trnNotifTempSetup.SmsgenTo = tempSetUp.SMSGenTo;
                        trnNotifTempSetup.SmsgenCc = tempSetUp.SMSGenCc;
                        trnNotifTempSetup.CreatedOn = tempSetUp.CreatedOn;
                        trnNotifTempSetup.CreatedBy = tempSetUp.CreatedBy;
                        // A new row has never been modified, so both modified fields start as
                        // null.
                        trnNotifTempSetup.ModifiedBy = null;
                        trnNotifTempSetup.ModifiedOn = null;
                        // Insert returns the stored entity with its generated NotifSetupId. The
                        // advanced rows below need that id, which is why the main row must be
                        // inserted first. A null result makes Save return null without writing any
                        // advanced rows.
                        trnNotifTempSetup = _repoNotifSetUp.Insert(trnNotifTempSetup, tempSetUp.TenantCode);
                        if (trnNotifTempSetup != null)
                        {
                            // One new TrnNotifSetupAdvanced is inserted per recipient entry. Each
                            // copies the channel flags, times and summary flags, and takes the
                            // parent's created user and time. ListNotifAdv must not be null here.
                            foreach (var items in tempSetUp.ListNotifAdv)
                            {
                                TrnNotifSetupAdvanced notifAdvancedValue = new TrnNotifSetupAdvanced();
                                notifAdvancedValue.NotifSetupId = trnNotifTempSetup.NotifSetupId;
                                notifAdvancedValue.SendToId = items.SendToId;
                                notifAdvancedValue.Email = items.Email;
                                notifAdvancedValue.EmailTime = items.EmailTime;
                                notifAdvancedValue.EmailIsSum = items.EmailIsSum;
                                notifAdvancedValue.Sms = items.SMS;
                                notifAdvancedValue.Smstime = items.SMSTime;
                                notifAdvancedValue.SmsisSum = items.SMSIsSum;
                                notifAdvancedValue.Push = items.Push;
                                notifAdvancedValue.PushTime = items.PushTime;
                                notifAdvancedValue.PushIsSum = items.PushIsSum;
                                notifAdvancedValue.CreatedBy = tempSetUp.CreatedBy;
                                notifAdvancedValue.CreatedOn = tempSetUp.CreatedOn;
                                _repoNotifAdvSetUp.Insert(notifAdvancedValue, tempSetUp.TenantCode);
                            }

                            // After a successful save the mapping table is attached as JSON again,
                            // the same as in Add, so the returned model carries it.
                            var mstFuncPointSendToMapping = _repoMapping.Get(tempSetUp.TenantCode).ToList();
                            tempSetUp.FunctionalPointSendToMapping = JsonConvert.SerializeObject(mstFuncPointSendToMapping);

                            return tempSetUp;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        // listing Module
                        var moduleList = repository.GetModules().Where(d => d.ModuleId > 0).ToList();
                        if (moduleList != null && moduleList.Count() > 0)
                        {
                            foreach (var items in moduleList)
                            {
                                tempSetUp.Modules.Add(new SelectListItem
                                {
                                    Text = items.ModuleName,
                                    Value = items.ModuleId.ToString(),
                                    Selected = (tempSetUp.ModuleId == items.ModuleId)
                                });
                            }
                        }

                        // listing Country Codes
                        var countryList = repository.GetCountryList();
                        if (countryList != null && countryList.Count() > 0)
                        {
                            foreach (var items in countryList)
                            {
                                tempSetUp.CountryCodes.Add(new SelectListItem
                                {
                                    Text = items.CountryName + " - (" + items.DialingCode + ")",
                                    Value = Convert.ToString(items.CountryId),
                                    Selected = (tempSetUp.CountryCode == items.CountryId.ToString())
                                });
                            }
                        }

                        // listing Actions
                        var actionList = repository.GetActions(tempSetUp.ModuleId).Where(x => x.IsVisible == true).ToList();
                        if (actionList != null && actionList.Count() > 0)
                        {
                            foreach (var items in actionList)
                            {
                                tempSetUp.Actions.Add(new SelectListItem
                                {
                                    Text = items.FunctionalPointCode,
                                    Value = items.FunctionalPointNo.ToString(),
                                    Selected = (tempSetUp.ActionId == items.FunctionalPointNo)
                                });
                            }
                        }

                        // listing Companies
                        string defaultCompanyId = Convert.ToString(tempSetUp.Company);
                        // When the submitted Company is empty or "all" (any case), the user's
                        // default company is selected. Otherwise the company with the same id is
                        // selected. Example: with Company "All" and companies C1 (default C1) and
                        // C2, C1 is selected. No "All" entry is added in this branch.
                        List<Company> companyList = repository.GetCompanyByUser(tempSetUp.UserId, tempSetUp.TenantCode);
                        if (companyList != null && companyList.Count() > 0)
                        {
                            foreach (var items in companyList)
                            {
                                tempSetUp.Companies.Add(new SelectListItem
                                {
                                    Text = items.CompanyId,
                                    Value = items.CompanyId.ToString(),
                                    Selected = ((string.IsNullOrEmpty(tempSetUp.Company) || tempSetUp.Company.ToLower() == "all") ? items.CompanyId == items.DefaultCompany : tempSetUp.Company == items.CompanyId)
                                });
                            }
                        }

                        // listing SendTo
                        var mstFuncPointSendToMapping = _repoMapping.Get(tempSetUp.TenantCode).ToList();
                        var sendToList = repository.GetSendToList();
                        if (sendToList != null && sendToList.Count() > 0)
                        {
                            foreach (var sendTo in sendToList)
                            {
                                tempSetUp.SendToList.Add(new SelectListItem
                                {
                                    Text = sendTo.SendToName,
                                    Value = sendTo.SendToId.ToString(),
                                    Selected = (tempSetUp.SendToId == sendTo.SendToId),
                                    Disabled = !(mstFuncPointSendToMapping.Where(a => a.FunctionalPointNo == tempSetUp.ActionId && a.SendToId == sendTo.SendToId).Select(a => a.IsEnable)).FirstOrDefault()
                                });
                            }
                        }

                        // Insert Validation
                        tempSetUp.ChkDuplicateRecord = true;
                        // The duplicate response carries the mapping JSON as well, the same as a
                        // successful save.
                        tempSetUp.FunctionalPointSendToMapping = JsonConvert.SerializeObject(mstFuncPointSendToMapping);
                        return tempSetUp;
                    }
                }
                catch (Exception ex)
                {
                    _logger.logError(ex);
                    throw ex;
                }
            }
        }

        // Delete notification setup and its advanced setup
        public void Delete(Dictionary<string, string> dictionary)
        {
            using (NLogger _logger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod(), dictionary))
            {
                try
                {
                    LocalRepository repository = new LocalRepository(cs.SetContext(dictionary["TenantCode"]));
                    // The main row and its advanced rows are removed through two separate
                    // repository calls, keyed by the same setup id. The DeleteDate string from the
                    // request is passed to both calls unchanged.
                    repository.DeleteNotifSetUp(Convert.ToInt32(dictionary["NotifSetUpId"]), dictionary["TenantCode"], dictionary["DeleteDate"].ToString());
                    repository.DeleteNotifAdvSetUp(Convert.ToInt32(dictionary["NotifSetUpId"]), dictionary["TenantCode"], dictionary["DeleteDate"].ToString());
                }
                catch (Exception ex)
                {
                    _logger.logError(ex);
                    throw ex;
                }
            }
        }

    }
}
