/*
 * Serves the notification template setup screens. It lists templates with filters, sorting and
 * paging, builds blank, edit and re-shown forms, and saves, updates and deletes template rows.
 * Each public method opens a tenant-specific LocalRepository from the shared ConnectionSetting and
 * reads request values from a string-keyed dictionary or a TemplateSetUp model. It then fills
 * SelectListItem lists for modules, visible actions, NotifyBy types, companies, devices, cultures
 * and send-to targets, and their Selected flags carry the current choice. Every public method runs
 * inside an NLogger scope that records its arguments and logs any exception before rethrowing it.
 */
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Common;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace eWarehouse.Master
{
    /// <summary>
    /// The tenant comes from each call's arguments rather than from the instance, and the fields
    /// are assigned only at construction.
    /// </summary>
    public class TemplateSetUpManager
    {
        /// <summary>
        /// Used only to turn a tenant code into a context through SetContext; each method builds a
        /// fresh LocalRepository from it instead of keeping one.
        /// </summary>
        private ConnectionSetting cs = new ConnectionSetting();
        /// <summary>
        /// Template rows: Edit reads by id and Save inserts through it, passing the tenant code on
        /// each call.
        /// </summary>
        private GenericRepository<TrnNotifTemplateSetup> _repoTemplate;
        /// <summary>
        /// Functional point to send-to mappings; Add and Save serialize the whole tenant set to a
        /// JSON string.
        /// </summary>
        private GenericRepository<MstFunctionalPointSendToMapping> _repoMapping;
        /// <summary>
        /// Enum data, filtered to active NotifyBy entries and ordered by DisplayOrder, supplies the
        /// type dropdown in every form.
        /// </summary>
        private readonly GenericRepository<MstEnumData> _repoEnumData;

        /// <summary>
        /// Stores the three repositories as given, with no null check, so a null repository
        /// surfaces only when a method first uses it.
        /// </summary>
        public TemplateSetUpManager(GenericRepository<TrnNotifTemplateSetup> repoTemplate, GenericRepository<MstFunctionalPointSendToMapping> repoMapping, GenericRepository<MstEnumData> repoEnumData)
        {
            try
            {
                this._repoTemplate = repoTemplate;
                this._repoMapping = repoMapping;
                this._repoEnumData = repoEnumData;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns one page of non-deleted templates, each row carrying display names and full
        /// dropdown lists. Expects the keys MasterRequest (JSON with tenant, sorting and paging),
        /// ModuleId, ActionId, Type, Company, ServiceCenter and UserId, and a missing key throws
        /// KeyNotFoundException. When the page is empty, the list still holds one placeholder row
        /// with only the dropdowns and TotalCount, so callers always receive at least one element.
        /// </summary>
        public List<TemplateSetUp> GetTemplatesList(Dictionary<string, object> dictionary)
        {
            // The request travels as JSON text inside the dictionary. The null-forgiving operator
            // assumes it deserializes to an object; if it doesn't, reading TenantCode on the next
            // line throws.
            Model.Master.MasterRequest masterRequest = JsonConvert.DeserializeObject<Model.Master.MasterRequest>(dictionary["MasterRequest"].ToString())!;
            // The logger scope records the method and the raw dictionary with an empty user id,
            // and the catch below logs through it before rethrowing.
            using (NLogger logger = new NLogger(string.Empty, masterRequest.TenantCode, MethodInfo.GetCurrentMethod()!, new object[] { dictionary }))
            {

                try
                {
                    string tenantCode = masterRequest.TenantCode;
                    string sortColumn = masterRequest.Sorting;
                    string sortOrder = masterRequest.SortOrder;
                    LocalRepository _repo = new LocalRepository(cs.SetContext(masterRequest.TenantCode));
                    List<TemplateSetUp> templateSetUpList = new List<TemplateSetUp>();
                    IEnumerable<TemplateSetUp> TemplateSetUpCollection = new List<TemplateSetUp>();
                    // Filters are composed onto an always-true start, so each optional condition
                    // below narrows the query with And. Deleted rows are excluded first.
                    System.Linq.Expressions.Expression<Func<TemplateSetUp, bool>> predicate = PredicateBuilder.True<TemplateSetUp>();
                    predicate = PredicateBuilder.And<TemplateSetUp>(predicate, d => d.IsDelete == false);
                    // A ModuleId of 0 doesn't mean all modules: it falls back to the
                    // UserApprovalMail module, so the list is always narrowed to one module.
                    if (Convert.ToInt16(dictionary["ModuleId"].ToString()) != 0)
                    {
                        // The lambda re-reads and converts the dictionary value each time it is
                        // evaluated, rather than capturing an already converted number.
                        predicate = PredicateBuilder.And<TemplateSetUp>(predicate, d => d.ModuleId == Convert.ToInt16(dictionary["ModuleId"].ToString()));
                    }
                    else
                    {
                        predicate = PredicateBuilder.And<TemplateSetUp>(predicate, d => d.ModuleId == (int)AppEnums.Module.UserApprovalMail);
                    }
                    // ActionId 0 leaves actions unfiltered. The test converts with ToInt16 while
                    // the filter uses ToInt32, so a value above 32767 throws OverflowException at
                    // this test.
                    if (Convert.ToInt16(dictionary["ActionId"].ToString()) != 0)
                    {
                        predicate = PredicateBuilder.And<TemplateSetUp>(predicate, d => d.ActionId == Convert.ToInt32(dictionary["ActionId"].ToString()));
                    }
                    // An empty Type adds no filter. Otherwise rows must have a Type equal to the
                    // request value.
                    if (Convert.ToString(dictionary["Type"]) != string.Empty && Convert.ToString(dictionary["Type"]) != null)
                    {
                        predicate = PredicateBuilder.And<TemplateSetUp>(predicate, d => d.Type == Convert.ToString(dictionary["Type"]));
                    }
                    // There are three outcomes. A company code such as C01 keeps only rows whose
                    // Company is C01. An empty value keeps only rows stored as All. The literal
                    // none adds no company filter, so every company shows.
                    if (Convert.ToString(dictionary["Company"]) != string.Empty && Convert.ToString(dictionary["Company"]) != null && Convert.ToString(dictionary["Company"]) != "none")
                    {
                        predicate = PredicateBuilder.And<TemplateSetUp>(predicate, d => d.Company == Convert.ToString(dictionary["Company"]));
                    }
                    else
                    {
                        if (Convert.ToString(dictionary["Company"]) == string.Empty || Convert.ToString(dictionary["Company"]) == null)
                        {
                            if (Convert.ToString(dictionary["Company"]) != "none") 
                            { 
                                predicate = PredicateBuilder.And<TemplateSetUp>(predicate, d => d.Company == "All"); 
                            }
                        }
                    }
                    // ServiceCenter may hold several codes in one string: a row matches when its
                    // trimmed, lowercased ServiceCenter appears anywhere inside the lowercased
                    // request value. For a request of sc01,sc02, a row with SC02 matches, and so
                    // does a row whose code is only a substring, such as SC0. Empty or 0 adds no
                    // filter.
                    if (Convert.ToString(dictionary["ServiceCenter"]) != string.Empty && Convert.ToString(dictionary["ServiceCenter"]) != "0" && Convert.ToString(dictionary["ServiceCenter"]) != null)
                    {
                        predicate = PredicateBuilder.And<TemplateSetUp>(predicate, d => Convert.ToString(dictionary["ServiceCenter"]).ToLower().Contains(d.ServiceCenter.Trim().ToLower()));
                    }
                    // Visible actions of the requested module are fetched once and feed both each
                    // row's Actions dropdown and its ActionName lookup.
                    List<MstNotifFunctionalPoint> listActions = _repo.GetActions(Convert.ToInt16(dictionary["ModuleId"].ToString())).Where(x => x.IsVisible).ToList();
                    // The default order is newest id first. It stays in place for a null or
                    // unrecognized sort column, and any order other than asc sorts descending.
                    var sortExpression = new SortExpression<TemplateSetUp>(p => p.TemplateSetUpId, ListSortDirection.Descending);
                    //Sorting
                    if (sortColumn == null)
                    {
                        sortExpression = new SortExpression<TemplateSetUp>(p => p.TemplateSetUpId, ListSortDirection.Descending);
                    }
                    else if (sortColumn.Trim().ToLower() == "module")
                    {
                        // Column keys and the order are matched after trimming and lowercasing, so
                        // " Module " and "MODULE" both pick this branch and "ASC" counts as
                        // ascending.
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.ModuleName, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.ModuleName, ListSortDirection.Descending);
                        }

                    }
                    else if (sortColumn.Trim().ToLower() == "action")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.ActionName, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.ActionName, ListSortDirection.Descending);

                        }
                    }
                    else if (sortColumn.Trim().ToLower() == "company")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.Company, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.Company, ListSortDirection.Descending);
                        }

                    }

                    else if (sortColumn.Trim().ToLower() == "servcenter")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.ServiceCenter, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.ServiceCenter, ListSortDirection.Descending);
                        }

                    }
                    else if (sortColumn.Trim().ToLower() == "type")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.Type, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.Type, ListSortDirection.Descending);
                        }

                    }
                    else if (sortColumn.Trim().ToLower() == "lang")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.LanguageCode, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.LanguageCode, ListSortDirection.Descending);
                        }

                    }
                    else if (sortColumn.Trim().ToLower() == "sendto")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.SendToName, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.SendToName, ListSortDirection.Descending);
                        }

                    }
                    else if (sortColumn.Trim().ToLower() == "summr")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.IsSummarized, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.IsSummarized, ListSortDirection.Descending);
                        }

                    }
                    else if (sortColumn.Trim().ToLower() == "createdby")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            // The createdby key sorts by the creation timestamp, not the creator
                            // name; modifiedby below likewise sorts by ModifiedOn.
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.CreatedOn, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.CreatedOn, ListSortDirection.Descending);
                        }

                    }
                    else if (sortColumn.Trim().ToLower() == "modifiedby")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.ModifiedOn, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.ModifiedOn, ListSortDirection.Descending);
                        }

                    }
                    else if (sortColumn.Trim().ToLower() == "default")
                    {
                        if (sortOrder.Trim().ToLower() == "asc")
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.IsDefault, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new SortExpression<TemplateSetUp>(p => p.IsDefault, ListSortDirection.Descending);
                        }

                    }
                    int totalCount;
                    // Sorting, filtering and paging are handed to the repository together.
                    // totalCount is filled by the repository and copied onto every returned row,
                    // including the placeholder.
                    TemplateSetUpCollection = _repo.GetTemplateList(tenantCode, sortExpression, out totalCount, predicate, masterRequest.PageIndex, masterRequest.PageSize);
                    // Only modules with ModuleId above 0 are kept; both the dropdown and the
                    // ModuleName lookup use this list.
                    List<MstModule> mstModules = _repo.GetModules().Where(d => d.ModuleId > 0).ToList();
                    if (TemplateSetUpCollection != null && TemplateSetUpCollection.Count() > 0)
                    {
                        foreach (TemplateSetUp tsu in TemplateSetUpCollection)
                        {
                            // Each row is a fresh TemplateSetUp rather than the repository item,
                            // so only the fields copied below reach the caller.
                            TemplateSetUp templateSetUp = new TemplateSetUp();
                            templateSetUp.TemplateSetUpId = tsu.TemplateSetUpId;
                            templateSetUp.Modules = mstModules.Select(x => new SelectListItem()
                            {
                                Value = x.ModuleId.ToString(),
                                Text = x.ModuleName,
                            }).ToList();
                            templateSetUp.Actions = listActions.Select(x => new SelectListItem()
                            {
                                Value = x.FunctionalPointNo.ToString(),
                                Text = x.FunctionalPointCode,
                            }).ToList();
                            // The NotifyBy query runs once per row inside the loop, as does
                            // GetSendToList below; a page of 20 rows makes 20 calls of each.
                            templateSetUp.Types = _repoEnumData.GetWithFilter(tenantCode, a => a.IsActive && a.Key == "NotifyBy").OrderBy(a => a.DisplayOrder).Select(x => new SelectListItem()
                            {
                                Value = x.Value,
                                Text = x.DisplayValue,
                            }).ToList();
                            // These lookups expect every row's module, visible action and send-to
                            // entry to be present in their lists. If one is absent, FirstOrDefault
                            // yields null and the dereference throws, which the catch logs and
                            // rethrows.
                            templateSetUp.ModuleName = mstModules.Where(x => x.ModuleId == tsu.ModuleId).FirstOrDefault()!.ModuleName;
                            templateSetUp.ActionName = listActions.Where(x => x.FunctionalPointNo == tsu.ActionId && x.IsVisible).FirstOrDefault()!.FunctionalPointCode;
                            templateSetUp.Company = tsu.Company;
                            templateSetUp.ServiceCenter = tsu.ServiceCenter;
                            // Type is lowercased for display; Edit and Save likewise compare
                            // lowercased types with the enum Value.
                            templateSetUp.Type = tsu.Type.ToLower();
                            templateSetUp.LanguageCode = tsu.LanguageCode;
                            templateSetUp.SendToName = _repo.GetSendToList().Where(x => x.SendToId == tsu.SendToId).FirstOrDefault()!.SendToName;
                            templateSetUp.IsSummarized = tsu.IsSummarized;
                            templateSetUp.CreatedBy = tsu.CreatedBy;
                            templateSetUp.CreatedOn = tsu.CreatedOn;
                            templateSetUp.ModifiedBy = tsu.ModifiedBy;
                            templateSetUp.ModifiedOn = tsu.ModifiedOn;
                            templateSetUp.IsDefault = tsu.IsDefault;
                            templateSetUp.BuiltIn = tsu.BuiltIn;
                            // The company dropdown starts with an All entry, selected when the
                            // request's Company is empty or exactly All; user companies follow,
                            // selected on an exact code match. A request of none therefore selects
                            // nothing.
                            templateSetUp.Companies = new List<SelectListItem>();
                            templateSetUp.Companies.Add(new SelectListItem()
                            {
                                Value = "All",
                                Text = "All",
                                Selected = (string.IsNullOrEmpty(Convert.ToString(dictionary["Company"])))|| Convert.ToString(dictionary["Company"]) == "All"? true : false
                            });
                            templateSetUp.Companies.AddRange(_repo.GetCompanyByUser(Convert.ToInt32(dictionary["UserId"].ToString()), tenantCode).Select(x => new SelectListItem()
                            {
                                Value = x.CompanyId.ToString(),
                                Text = x.CompanyId,
                                Selected = (Convert.ToString(dictionary["Company"]) == x.CompanyId.ToString() ? true : false)
                            }).ToList());
                            templateSetUp.TotalCount = totalCount;
                            templateSetUpList.Add(templateSetUp);
                        }
                    }
                    else
                    {
                        // Placeholder row for an empty page. TemplateSetUpId and the other scalars
                        // keep their defaults, and TotalCount carries the repository's count.
                        TemplateSetUp templateSetUp = new TemplateSetUp();
                        templateSetUp.Modules = mstModules.Select(x => new SelectListItem()
                        {
                            Value = x.ModuleId.ToString(),
                            Text = x.ModuleName,
                        }).ToList();
                        templateSetUp.Actions = listActions.Select(x => new SelectListItem()
                        {
                            Value = x.FunctionalPointNo.ToString(),
                            Text = x.FunctionalPointCode,
                        }).ToList();
                        templateSetUp.Types = _repoEnumData.GetWithFilter(tenantCode, a => a.IsActive && a.Key == "NotifyBy").OrderBy(a => a.DisplayOrder).Select(x => new SelectListItem()
                        {
                            Value = x.Value,
                            Text = x.DisplayValue,
                        }).ToList();
                        templateSetUp.Companies = new List<SelectListItem>();
                        templateSetUp.Companies.Add(new SelectListItem()
                        {
                            Value = "All",
                            Text = "All",
                            Selected = (string.IsNullOrEmpty(Convert.ToString(dictionary["Company"]))) || Convert.ToString(dictionary["Company"]) == "All" ? true : false
                        });
                        templateSetUp.Companies.AddRange(_repo.GetCompanyByUser(Convert.ToInt32(dictionary["UserId"].ToString()), tenantCode).Select(x => new SelectListItem()
                        {
                            Value = x.CompanyId.ToString(),
                            Text = x.CompanyId,
                            Selected = (Convert.ToString(dictionary["Company"]) == x.CompanyId.ToString() ? true : false)
                        }).ToList());
                        templateSetUp.TotalCount = totalCount;
                        templateSetUpList.Add(templateSetUp);
                    }
                    return templateSetUpList;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Builds an empty form for a new template: dropdowns for companies, modules, the given
        /// module's visible actions, device types, NotifyBy types, cultures and send-to targets,
        /// plus the mapping JSON. Needs the keys UserId, TenantCode and ModuleId; nothing is
        /// written to storage.
        /// </summary>
        public TemplateSetUp Add(Dictionary<string, string> dictionary)
        {
            using (NLogger logger = new NLogger(dictionary["UserId"].ToString(), dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod()!, new object[] { dictionary }))
            {

                try
                {
                    TemplateSetUp templateSetUp = new TemplateSetUp();
                    LocalRepository _repo = new LocalRepository(cs.SetContext(dictionary["TenantCode"]));
                    // ModuleId is parsed to short; a non-numeric value throws FormatException
                    // before any list is built.
                    short moduleId = Convert.ToInt16(dictionary["ModuleId"]);
                    List<Model.Common.Company> listComp = _repo.GetCompanyByUser(Convert.ToInt32(dictionary["UserId"]), Convert.ToString(dictionary["TenantCode"]));
                    if (listComp != null && listComp.Count() > 0)
                    {
                        foreach (Model.Common.Company mstComp in listComp)
                        {
                            // Preselects the user's default company: an entry is selected when its
                            // CompanyId equals that row's DefaultCompany.
                            templateSetUp.Companies.Add(new SelectListItem()
                            {
                                Text = mstComp.CompanyId,
                                Value = mstComp.CompanyId.ToString(),
                                Selected = (mstComp.CompanyId == mstComp.DefaultCompany) ? true : false
                            });
                        }
                    }
                    List<MstModule> mstModules = _repo.GetModules().Where(d => d.ModuleId > 0).ToList();
                    if (mstModules != null && mstModules.Count() > 0)
                    {
                        foreach (MstModule mstModule in mstModules)
                        {
                            templateSetUp.Modules.Add(new SelectListItem()
                            {
                                Text = mstModule.ModuleName,
                                Value = mstModule.ModuleId.ToString()
                            });
                        }
                    }
                    List<MstNotifFunctionalPoint> functionalPoints = _repo.GetActions(moduleId).Where(x => x.IsVisible).ToList();
                    if (functionalPoints != null && functionalPoints.Count() > 0)
                    {
                        foreach (MstNotifFunctionalPoint mstNotifFunctional in functionalPoints)
                        {
                            templateSetUp.Actions.Add(new SelectListItem()
                            {
                                Text = mstNotifFunctional.FunctionalPointCode,
                                Value = mstNotifFunctional.FunctionalPointNo.ToString()
                            });
                        }
                    }
                    List<MstDeviceType> deviceTypes = _repo.GetDeviceType();
                    if (deviceTypes != null && deviceTypes.Count() > 0)
                    {
                        foreach (MstDeviceType device in deviceTypes)
                        {
                            templateSetUp.DeviceTypes.Add(new SelectListItem()
                            {
                                Text = device.DeviceType,
                                Value = device.DeviceId.ToString()
                            });
                        }
                    }


                    List<MstEnumData> mstEnumDatas = _repoEnumData.GetWithFilter(dictionary["TenantCode"], a => a.IsActive && a.Key == "NotifyBy").OrderBy(a => a.DisplayOrder).ToList();
                    if (mstEnumDatas != null && mstEnumDatas.Count() > 0)
                    {
                        foreach (MstEnumData mstEnum in mstEnumDatas)
                        {
                            templateSetUp.Types.Add(new SelectListItem()
                            {
                                Text = mstEnum.DisplayValue,
                                Value = mstEnum.Value
                            });
                        }
                    }
                    IEnumerable<MstCulture> languageList = _repo.GetCulture();
                    if (languageList != null && languageList.Count() > 0)
                    {
                        foreach (MstCulture language in languageList)
                        {
                            // Culture entries show only the description here, while Edit and Save
                            // show description and code joined by " - ".
                            templateSetUp.Languages.Add(new SelectListItem()
                            {
                                Text = language.CultureDesc,
                                Value = language.CultureCode.ToString(),
                            });
                        }
                    }
                    // Send-to ids 3 and 4 are left out of the choices. Edit and Save apply the
                    // same exclusion, so a template stored with one of them shows no selected
                    // send-to.
                    List<MstNotifSendTo> mstNotifSendTos = _repo.GetSendToList().Where(x => x.SendToId != 3 && x.SendToId != 4).ToList();
                    if (mstNotifSendTos != null && mstNotifSendTos.Count() > 0)
                    {
                        foreach (MstNotifSendTo addSendTo in mstNotifSendTos)
                        {
                            templateSetUp.SendToList.Add(new SelectListItem()
                            {
                                Text = addSendTo.SendToName,
                                Value = addSendTo.SendToId.ToString()
                            });
                        }
                    }
                    // All mappings for the tenant are serialized into FunctionalPointSendToMapping
                    // as one JSON string, with no filtering by module or action.
                    List<MstFunctionalPointSendToMapping> mappings = _repoMapping.Get(Convert.ToString(dictionary["TenantCode"])).ToList();
                    string data = JsonConvert.SerializeObject(mappings);
                    templateSetUp.FunctionalPointSendToMapping = data;
                    return templateSetUp;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Loads one stored template by TemplateSetUpId and builds the edit form, with each
        /// dropdown marking the stored value as Selected. ModuleId, ActionId, Type, LanguageCode
        /// and SendToId aren't set as scalars, so their current values are known only from the
        /// Selected flags. An unknown id returns an empty TemplateSetUp with none of the lists
        /// populated here.
        /// </summary>
        public TemplateSetUp Edit(Dictionary<string, string> dictionary)
        {
            using (NLogger logger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod()!, new object[] { dictionary }))
            {

                try
                {
                    LocalRepository _repo = new LocalRepository(cs.SetContext(dictionary["TenantCode"]));
                    List<Model.Common.Company> listComp = new List<Model.Common.Company>();
                    TemplateSetUp templateSetUp = new TemplateSetUp();
                    // Reads through the generic template repository rather than the tenant
                    // LocalRepository, passing the tenant code explicitly.
                    var templateModel = _repoTemplate.GetbyId(Convert.ToInt32(dictionary["TemplateSetUpId"]), Convert.ToString(dictionary["TenantCode"]));
                    if (templateModel != null)
                    {
                        templateSetUp.TemplateSetUpId = Convert.ToInt32(dictionary["TemplateSetUpId"]);
                        List<MstModule> mstModules = _repo.GetModules().Where(d => d.ModuleId > 0).ToList();
                        if (mstModules != null && mstModules.Count() > 0)
                        {
                            foreach (MstModule mstModule in mstModules)
                            {
                                templateSetUp.Modules.Add(new SelectListItem()
                                {
                                    Text = mstModule.ModuleName,
                                    Value = mstModule.ModuleId.ToString(),
                                    Selected = (templateModel.ModuleId == mstModule.ModuleId) ? true : false
                                });
                            }
                        }
                        // Actions are fetched for the stored module and the stored
                        // FunctionalPointNo marks the selection; an action that is no longer
                        // visible shows no selection.
                        List<MstNotifFunctionalPoint> functionalPoints = _repo.GetActions(templateModel.ModuleId).Where(x => x.IsVisible).ToList();
                        if (functionalPoints != null && functionalPoints.Count() > 0)
                        {
                            foreach (MstNotifFunctionalPoint mstNotifFunctional in functionalPoints)
                            {
                                templateSetUp.Actions.Add(new SelectListItem()
                                {
                                    Text = mstNotifFunctional.FunctionalPointCode,
                                    Value = mstNotifFunctional.FunctionalPointNo.ToString(),
                                    Selected = (templateModel.FunctionalPointNo == mstNotifFunctional.FunctionalPointNo) ? true : false
                                });
                            }
                        }
                        templateSetUp.IsDefault = templateModel.IsDefault;
                        List<MstDeviceType> deviceTypes = _repo.GetDeviceType();
                        if (deviceTypes != null && deviceTypes.Count() > 0)
                        {
                            foreach (MstDeviceType device in deviceTypes)
                            {
                                templateSetUp.DeviceTypes.Add(new SelectListItem()
                                {
                                    Text = device.DeviceType,
                                    Value = device.DeviceId.ToString(),
                                    Selected = (device.DeviceId == templateModel.DeviceId) ? true : false
                                });
                            }
                        }
                        // Company selection is an exact match against the stored Company. No All
                        // entry is added here, so a template stored as All has no company
                        // selected.
                        listComp = _repo.GetCompanyByUser(Convert.ToInt32(dictionary["UserId"]), Convert.ToString(dictionary["TenantCode"]));
                        if (listComp != null && listComp.Count() > 0)
                        {
                            foreach (Model.Common.Company mstComp in listComp)
                            {
                                templateSetUp.Companies.Add(new SelectListItem()
                                {
                                    Text = mstComp.CompanyId,
                                    Value = mstComp.CompanyId.ToString(),
                                    Selected = (templateModel.Company == mstComp.CompanyId) ? true : false
                                });
                            }
                        }
                        List<MstEnumData> mstEnumDatas = _repoEnumData.GetWithFilter(dictionary["TenantCode"], a => a.IsActive && a.Key == "NotifyBy").OrderBy(a => a.DisplayOrder).ToList();
                        if (mstEnumDatas != null && mstEnumDatas.Count() > 0)
                        {
                            foreach (MstEnumData mstEnum in mstEnumDatas)
                            {
                                // Selection lowercases the stored Type but not the enum Value, so
                                // only an enum Value written in lowercase can be selected.
                                templateSetUp.Types.Add(new SelectListItem()
                                {
                                    Text = mstEnum.DisplayValue,
                                    Value = mstEnum.Value,
                                    Selected = (templateModel.Type.ToLower() == mstEnum.Value) ? true : false
                                });
                            }
                        }
                        IEnumerable<MstCulture> languageList = _repo.GetCulture();
                        if (languageList != null && languageList.Count() > 0)
                        {
                            foreach (MstCulture language in languageList)
                            {
                                // Culture text joins description and code; a description English
                                // with code en shows as "English - en".
                                templateSetUp.Languages.Add(new SelectListItem()
                                {
                                    Text = language.CultureDesc + " - " + language.CultureCode.ToString(),
                                    Value = language.CultureCode.ToString(),
                                    Selected = (templateModel.Culture == language.CultureCode) ? true : false
                                });
                            }
                        }
                        List<MstNotifSendTo> mstNotifSendTos = _repo.GetSendToList().Where(x => x.SendToId != 3 && x.SendToId != 4).ToList();
                        if (mstNotifSendTos != null && mstNotifSendTos.Count() > 0)
                        {
                            foreach (MstNotifSendTo addSendTo in mstNotifSendTos)
                            {
                                templateSetUp.SendToList.Add(new SelectListItem()
                                {
                                    Text = addSendTo.SendToName,
                                    Value = addSendTo.SendToId.ToString(),
                                    Selected = (templateModel.SendToId == addSendTo.SendToId) ? true : false
                                });
                            }
                        }
                        // Body placeholders are looked up by action number, the stored Type as is
                        // and IsSummarized; only value and text are copied, not the attribute id.
                        List<TemplateAttribute> templateAttributes = _repo.GetTemplateAttributes(Convert.ToInt16(templateModel.FunctionalPointNo), templateModel.Type, templateModel.IsSummarized);
                        if (templateAttributes.Count > 0 && templateAttributes != null)
                        {
                            foreach (TemplateAttribute templateAttribute in templateAttributes)
                            {
                                templateSetUp.TempAttrib.Add(new TemplateAttribute()
                                {
                                    AttributeValue = templateAttribute.AttributeValue,
                                    AttributeText = templateAttribute.AttributeText
                                });
                            }
                        }
                        templateSetUp.IsSummarized = templateModel.IsSummarized;
                        templateSetUp.Subject = templateModel.Subject;
                        templateSetUp.TemplateBody = templateModel.Body;
                        templateSetUp.Company = templateModel.Company;
                        templateSetUp.ServiceCenter = templateModel.ServiceCenter;
                        templateSetUp.IsActive = templateModel.IsActive;
                        templateSetUp.DeviceId = templateModel.DeviceId;
                        templateSetUp.BuiltIn = templateModel.BuiltIn;

                    }
                    return templateSetUp;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns a model with only Actions populated: the visible functional points of the given
        /// ModuleId, with the code as text and the number as value.
        /// </summary>
        public TemplateSetUp GetAction(Dictionary<string, string> dictionary)
        {
            using (NLogger logger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod()!, new object[] { dictionary }))
            {
                try
                {
                    TemplateSetUp templateSetUp = new TemplateSetUp();
                    LocalRepository _repo = new LocalRepository(cs.SetContext(dictionary["TenantCode"]));
                    List<MstNotifFunctionalPoint> functionalPoints = _repo.GetActions(Convert.ToInt16(dictionary["ModuleId"])).Where(x => x.IsVisible).ToList();
                    if (functionalPoints != null && functionalPoints.Count() > 0)
                    {
                        foreach (MstNotifFunctionalPoint mstNotifFunctional in functionalPoints)
                        {
                            templateSetUp.Actions.Add(new SelectListItem()
                            {
                                Text = mstNotifFunctional.FunctionalPointCode,
                                Value = mstNotifFunctional.FunctionalPointNo.ToString()
                            });
                        }
                    }
                    return templateSetUp;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Delegates the write to the tenant repository. It returns the same model when the
        /// repository result is non-null and null otherwise, while exceptions are logged and
        /// rethrown.
        /// </summary>
        public TemplateSetUp Update(TemplateSetUp tempSetUp)
        {
            using (NLogger logger = new NLogger(string.Empty, tempSetUp.TenantCode, MethodInfo.GetCurrentMethod()!, new object[] { tempSetUp }))
            {
                try
                {
                    LocalRepository _repo = new LocalRepository(cs.SetContext(tempSetUp.TenantCode));
                    if (_repo.UpdateTemplateSetUp(tempSetUp) != null)
                    {
                        return tempSetUp;
                    }
                    else
                    {
                        return null!;
                    }
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Builds the service-center dropdown for a user within one company. Each assigned service
        /// center is looked up separately through CommonManager, and the results are merged,
        /// ordered by description and shown as "Desc - (Code)". With an empty Company nothing is
        /// queried and the list stays empty.
        /// </summary>
        public TemplateSetUp GetServiceCenter(Dictionary<string, string> dictionary)
        {
            using (NLogger logger = new NLogger(dictionary["UserId"].ToString(), dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod()!, new object[] { dictionary }))
            {
                try
                {
                    TemplateSetUp templateSetUp = new TemplateSetUp();
                    List<WareHouseModel> wareHouseModelsList = new List<WareHouseModel>();
                    List<MstCompanyAndServiceCenterDetail> listCompSC = new List<MstCompanyAndServiceCenterDetail>();
                    LocalRepository _repo = new LocalRepository(cs.SetContext(dictionary["TenantCode"]));
                    // Kept aside because the dictionary's Company key is removed and re-added on
                    // every loop pass.
                    string company = Convert.ToString(dictionary["Company"])!;
                    if (Convert.ToString(dictionary["Company"]) != string.Empty && Convert.ToString(dictionary["Company"]) != null)
                    {
                        listCompSC = _repo.GetServiceCentersByUser(Convert.ToInt32(dictionary["UserId"]), company);

                    }
                    string serviceCenter = string.Empty;
                    if (listCompSC != null && listCompSC.Count() > 0)
                    {
                        for (int j = 0; j < listCompSC.Count; j++)
                        {

                            // Wrapped in single quotes with embedded quotes doubled, the usual SQL
                            // literal form: a'b becomes 'a''b'.
                            serviceCenter = "'" + listCompSC[j].ServiceCenter.Replace("'", "''") + "'";
                            // Remove then Add replaces the keys, since Dictionary.Add throws on an
                            // existing key. The caller's dictionary is changed in place and ends
                            // up holding the last service center.
                            dictionary.Remove("ServiceCenterList");
                            dictionary.Remove("Company");
                            dictionary.Add("ServiceCenterList", serviceCenter);
                            dictionary.Add("Company", company);
                            // One CommonManager call is made per assigned service center, so five
                            // assignments make five calls.
                            List<WareHouseModel> wareHouses = new CommonManager().GetServiceCenterList(dictionary);
                            if (wareHouses != null && wareHouses.Count > 0)
                            {
                                // When a result matches the service center and company after
                                // trimming, its trimmed code and description overwrite the first
                                // result; other results stay as returned.
                                List<WareHouseModel> wareHouseName = wareHouses.Where(m => ((m.WareHouse.Trim() == listCompSC[j].ServiceCenter.Trim()) && (m.Company == listCompSC[j].Company))).ToList();
                                if (wareHouseName.Count() > 0)
                                {
                                    wareHouses[0].WareHouse = wareHouseName[0].WareHouse.Trim();
                                    wareHouses[0].WareHouseDesc = wareHouseName[0].WareHouseDesc.Trim();
                                }
                            }
                            // Results are appended with no duplicate removal, so a warehouse
                            // returned for two service centers appears twice.
                            wareHouseModelsList.AddRange(wareHouses);
                        }
                        if (wareHouseModelsList.Count() > 0)
                        {
                            // Selection uses the DefaultServiceCenter of the first assignment
                            // only, compared exactly with the untrimmed WareHouse.
                            foreach (WareHouseModel whm in wareHouseModelsList.OrderBy(a => a.WareHouseDesc))
                            {
                                templateSetUp.ServiceCenters.Add(new SelectListItem()
                                {
                                    Text = whm.WareHouseDesc + " - (" + whm.WareHouse.ToString() + ")",
                                    Value = whm.WareHouse.ToString(),
                                    Selected = (listCompSC[0].DefaultServiceCenter == whm.WareHouse) ? true : false
                                });
                            }
                        }
                    }
                    return templateSetUp;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns a model with only TempAttrib filled, for the given FunctId parsed to short, the
        /// lowercased Type and IsSummarized. IsSummarized must read true or false in any case, or
        /// Convert.ToBoolean throws FormatException. Unlike Edit, the copied attributes keep their
        /// TemplateAttributeId.
        /// </summary>
        public TemplateSetUp GetTemplateAttributes(Dictionary<string, string> dictionary)
        {
            using (NLogger logger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod()!, new object[] { dictionary }))
            {
                try
                {
                    TemplateSetUp templateSetUp = new TemplateSetUp();
                    LocalRepository _repo = new LocalRepository(cs.SetContext(dictionary["TenantCode"]));
                    List<TemplateAttribute> templateAttributes = _repo.GetTemplateAttributes(Convert.ToInt16(dictionary["FunctId"]), dictionary["Type"].ToLower(), Convert.ToBoolean(dictionary["IsSummarized"]));
                    if (templateAttributes.Count > 0 && templateAttributes != null)
                    {
                        foreach (TemplateAttribute templateAttribute in templateAttributes)
                        {
                            templateSetUp.TempAttrib.Add(new TemplateAttribute()
                            {
                                TemplateAttributeId = templateAttribute.TemplateAttributeId,
                                AttributeValue = templateAttribute.AttributeValue,
                                AttributeText = templateAttribute.AttributeText
                            });
                        }
                    }
                    return templateSetUp;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Inserts a new template unless an equivalent one exists. The duplicate test covers
        /// module, action, company, service center, default and summarized flags, language,
        /// send-to, lowercased type and device. On a duplicate nothing is written, and the
        /// submitted model comes back with its dropdowns refilled, ChkDuplicateRecord set and the
        /// mapping JSON attached. Otherwise the row is inserted and the model returned, or null if
        /// the insert yields null.
        /// </summary>
        public TemplateSetUp Save(TemplateSetUp tempSetUp)
        {
            using (NLogger logger = new NLogger(string.Empty, tempSetUp.TenantCode, MethodInfo.GetCurrentMethod()!, new object[] { tempSetUp }))
            {
                try
                {
                    LocalRepository _repo = new LocalRepository(cs.SetContext(tempSetUp.TenantCode));
                    // Only push templates keep a device. Every other type is checked and stored
                    // with DeviceId 0, so two non-push templates can't differ by device alone.
                    // Type must not be null, since ToLower is called on it.
                    if (tempSetUp.Type.ToLower() != "push")
                    {
                        tempSetUp.DeviceId = 0;
                    }
                    if (_repo.CheckNotifTempExists(tempSetUp.ModuleId, tempSetUp.ActionId, tempSetUp.Company, tempSetUp.ServiceCenter, tempSetUp.IsDefault,tempSetUp.IsSummarized, tempSetUp.LanguageCode, tempSetUp.SendToId, tempSetUp.Type.ToLower(), tempSetUp.DeviceId) != null)
                    {
                        List<MstModule> mstModules = _repo.GetModules().Where(d => d.ModuleId > 0).ToList();
                        if (mstModules != null && mstModules.Count() > 0)
                        {
                            foreach (MstModule mstModule in mstModules)
                            {
                                // Entries are appended to the submitted model's own collections,
                                // so any entries already in them stay.
                                tempSetUp.Modules.Add(new SelectListItem()
                                {
                                    Text = mstModule.ModuleName,
                                    Value = mstModule.ModuleId.ToString(),
                                    Selected = (tempSetUp.ModuleId == mstModule.ModuleId) ? true : false
                                });
                            }
                        }
                        List<MstNotifFunctionalPoint> functionalPoints = _repo.GetActions(tempSetUp.ModuleId).Where(x => x.IsVisible).ToList();
                        if (functionalPoints != null && functionalPoints.Count() > 0)
                        {
                            foreach (MstNotifFunctionalPoint mstNotifFunctional in functionalPoints)
                            {
                                tempSetUp.Actions.Add(new SelectListItem()
                                {
                                    Text = mstNotifFunctional.FunctionalPointCode,
                                    Value = mstNotifFunctional.FunctionalPointNo.ToString(),
                                    Selected = (tempSetUp.ActionId == mstNotifFunctional.FunctionalPointNo) ? true : false
                                });
                            }
                        }
                        string company = Convert.ToString(tempSetUp.Company);
                        List<Model.Common.Company> listComp = _repo.GetCompanyByUser(tempSetUp.UserId, tempSetUp.TenantCode);
                        if (listComp != null && listComp.Count() > 0)
                        {
                            foreach (Model.Common.Company mstComp in listComp)
                            {
                                // A company of All, in any case, preselects the user's default
                                // company; otherwise the submitted company is matched exactly. No
                                // All entry is added to this list.
                                if (company.ToLower() == "all")
                                {
                                    tempSetUp.Companies.Add(new SelectListItem()
                                    {
                                        Text = mstComp.CompanyId,
                                        Value = mstComp.CompanyId.ToString(),
                                        Selected = (mstComp.DefaultCompany == mstComp.CompanyId) ? true : false
                                    });
                                }
                                else
                                {
                                    tempSetUp.Companies.Add(new SelectListItem()
                                    {
                                        Text = mstComp.CompanyId,
                                        Value = mstComp.CompanyId.ToString(),
                                        Selected = (tempSetUp.Company == mstComp.CompanyId) ? true : false
                                    });
                                }
                            }
                        }

                        List<MstEnumData> mstEnumDatas = _repoEnumData.GetWithFilter(tempSetUp.TenantCode, a => a.IsActive && a.Key == "NotifyBy").OrderBy(a => a.DisplayOrder).ToList();
                        if (mstEnumDatas != null && mstEnumDatas.Count() > 0)
                        {
                            foreach (MstEnumData mstEnum in mstEnumDatas)
                            {
                                tempSetUp.Types.Add(new SelectListItem()
                                {
                                    Text = mstEnum.DisplayValue,
                                    Value = mstEnum.Value.ToString(),
                                    Selected = (tempSetUp.Type.ToLower() == mstEnum.Value) ? true : false
                                });
                            }
                        }
                        List<MstDeviceType> deviceTypes = _repo.GetDeviceType();
                        if (deviceTypes != null && deviceTypes.Count() > 0)
                        {
                            foreach (MstDeviceType device in deviceTypes)
                            {
                                tempSetUp.DeviceTypes.Add(new SelectListItem()
                                {
                                    Text = device.DeviceType,
                                    Value = device.DeviceId.ToString(),
                                    Selected = (device.DeviceId == tempSetUp.DeviceId)
                                });
                            }
                        }
                        IEnumerable<MstCulture> languageList = _repo.GetCulture();
                        if (languageList != null && languageList.Count() > 0)
                        {
                            foreach (MstCulture language in languageList)
                            {
                                tempSetUp.Languages.Add(new SelectListItem()
                                {
                                    Text = language.CultureDesc + " - " + language.CultureCode.ToString(),
                                    Value = language.CultureCode.ToString(),
                                    Selected = (tempSetUp.LanguageCode == language.CultureCode) ? true : false
                                });
                            }
                        }
                        List<MstNotifSendTo> mstNotifSendTos = _repo.GetSendToList().Where(x => x.SendToId != 3 && x.SendToId != 4).ToList();
                        if (mstNotifSendTos != null && mstNotifSendTos.Count() > 0)
                        {
                            foreach (MstNotifSendTo addSendTo in mstNotifSendTos)
                            {
                                tempSetUp.SendToList.Add(new SelectListItem()
                                {
                                    Text = addSendTo.SendToName,
                                    Value = addSendTo.SendToId.ToString(),
                                    Selected = (tempSetUp.SendToId == addSendTo.SendToId) ? true : false
                                });
                            }
                        }
                        // Marks the returned model as a rejected duplicate; nothing was inserted
                        // on this path.
                        tempSetUp.ChkDuplicateRecord = true;
                        List<MstFunctionalPointSendToMapping> mappings = _repoMapping.Get(tempSetUp.TenantCode).ToList();
                        string data = JsonConvert.SerializeObject(mappings);
                        tempSetUp.FunctionalPointSendToMapping = data;
                        return tempSetUp;
                    }
                    else
                    {

                        // Maps form fields to the entity: ActionId becomes FunctionalPointNo and
                        // LanguageCode becomes Culture, while the other fields keep their names.
                        TrnNotifTemplateSetup notifTemplateSetup = new TrnNotifTemplateSetup();
                        notifTemplateSetup.ModuleId = tempSetUp.ModuleId;
                        notifTemplateSetup.FunctionalPointNo = tempSetUp.ActionId;
                        notifTemplateSetup.IsDefault = tempSetUp.IsDefault;
                        notifTemplateSetup.Culture = tempSetUp.LanguageCode;
                        notifTemplateSetup.Company = tempSetUp.Company;
                        notifTemplateSetup.ServiceCenter = tempSetUp.ServiceCenter;
                        notifTemplateSetup.Type = tempSetUp.Type;
                        notifTemplateSetup.SendToId = tempSetUp.SendToId;
                        notifTemplateSetup.IsSummarized = tempSetUp.IsSummarized;
                        notifTemplateSetup.Subject = tempSetUp.Subject;
                        // A null body is stored as an empty string; Subject is copied as is.
                        notifTemplateSetup.Body = tempSetUp.TemplateBody == null ? string.Empty : tempSetUp.TemplateBody;
                        notifTemplateSetup.CreatedOn = tempSetUp.CreatedOn;
                        notifTemplateSetup.CreatedBy = tempSetUp.CreatedBy;
                        notifTemplateSetup.IsActive = tempSetUp.IsActive;
                        notifTemplateSetup.DeviceId = tempSetUp.DeviceId;
                        // On success the input model is returned unchanged, so nothing from the
                        // inserted entity is copied back to the caller.
                        var result = _repoTemplate.Insert(notifTemplateSetup, tempSetUp.TenantCode);
                        if (result != null)
                        {
                            return tempSetUp;
                        }
                        else
                        {
                            return null!;
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }



        /// <summary>
        /// Passes the TemplateSetUpId, parsed with Convert.ToInt32, along with the tenant code and
        /// the DeleteDate text, to DeleteTemplateSetUp. It returns nothing, so a failure reaches
        /// the caller only as an exception that has been logged and rethrown.
        /// </summary>
        public void Delete(Dictionary<string, string> dictionary)
        {
            using (NLogger logger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod()!, new object[] { dictionary }))
            {
                try
                {
                    LocalRepository _repo = new LocalRepository(cs.SetContext(dictionary["TenantCode"]));
                    _repo.DeleteTemplateSetUp(Convert.ToInt32(dictionary["TemplateSetUpId"]),
                                                                                dictionary["TenantCode"].ToString(),
                                                                                 dictionary["DeleteDate"].ToString());
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }
    }
}
