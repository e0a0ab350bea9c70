/*
 * Serves two operations against one tenant's data, both driven by a string-keyed dictionary that
 * must carry TenantCode, Company and ServiceCenter entries. GetMappedEmployeeList loads the users
 * mapped to a company, and optionally to a service center, through a LocalRepository bound to the
 * tenant's context. It trims their mapping details, fills in warehouse descriptions from
 * CommonManager's service center list, and puts employees whose default mapping is present ahead
 * of the rest. DeactivateServiceCenter soft-deletes or deactivates the company's service center
 * details, employee images, notification setups with their advanced rows, and notification
 * templates, in that order, each through its injected repository. Both methods log a failure
 * through NLogger and then rethrow it.
 */
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.User;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace eWarehouse.Master
{
    public class DeactivateServiceCenterManager
    {

        GenericRepository<MstUser> _repoUser;
        GenericRepository<MstCompanyAndServiceCenterDetail> _repoCompanyAndServiceCenterDetail;
        GenericRepository<MstEmployeeImage> _repoEmployeeImage;
        GenericRepository<TrnNotifSetup> _repoNotificationSetup;
        GenericRepository<TrnNotifSetupAdvanced> _repoNotificationSetupAdv;
        GenericRepository<TrnNotifTemplateSetup> _repoTemplateSetup;
        /// <summary>
        /// Used only to build the tenant-specific context handed to LocalRepository in
        /// GetMappedEmployeeList.
        /// </summary>
        ConnectionSetting cs = new ConnectionSetting();

        /// <summary>
        /// Keeps the six repositories as given; the try block only rethrows, so any exception
        /// reaches the caller.
        /// </summary>
        public DeactivateServiceCenterManager
            (GenericRepository<MstUser> repoUser, GenericRepository<MstCompanyAndServiceCenterDetail> repoCompanyAndServiceCenterDetail, GenericRepository<MstEmployeeImage> repoEmployeeImage, GenericRepository<TrnNotifSetup> repoNotificationSetup, GenericRepository<TrnNotifSetupAdvanced> repoNotificationSetupAdv, GenericRepository<TrnNotifTemplateSetup> repoTemplateSetup)
        {
            try
            {
                _repoUser = repoUser;
                _repoCompanyAndServiceCenterDetail = repoCompanyAndServiceCenterDetail;
                _repoEmployeeImage = repoEmployeeImage;
                _repoNotificationSetup = repoNotificationSetup;
                _repoNotificationSetupAdv = repoNotificationSetupAdv;
                _repoTemplateSetup = repoTemplateSetup;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the company's mapped employees, with their mapping details cut down to that
        /// company and the allowed warehouses and each detail's WareHouseDesc filled in. Employees
        /// whose default company and warehouse appear among their kept details come first.
        /// </summary>
        public List<EmployeeSCDetails> GetMappedEmployeeList(Dictionary<string, object> dictionary)
        {
            using (NLogger nLogger = new NLogger(string.Empty, Convert.ToString(dictionary["TenantCode"]), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    // A ServiceCenter value containing "selectallsc" in any letter case means
                    // every service center, so null is passed down in place of the value.
                    string? serviceCenter = Convert.ToString(dictionary["ServiceCenter"]).ToLower().Contains("selectallsc") ? null : Convert.ToString(dictionary["ServiceCenter"]);
                    List<string> scMainList = new List<string>();

                    List<EmployeeSCDetails> data = new LocalRepository(cs.SetContext(dictionary["TenantCode"].ToString())).GetAllUsersForCompSC(Convert.ToString(dictionary["Company"]), serviceCenter, Convert.ToString(dictionary["TenantCode"]));
                    // When the first returned user carries a ServiceCenter, the raw ServiceCenter
                    // value becomes the only allowed warehouse. It is added as one entry, so a
                    // value like "A,B" matches only a warehouse named exactly "A,B". Otherwise the
                    // allowed set is every warehouse the returned users are mapped to under this
                    // company.
                    if (data != null && data.Count() > 0 && data[0].ServiceCenter != null)
                    {
                        scMainList.Add(Convert.ToString(dictionary["ServiceCenter"]));
                    }
                    else
                    {
                        foreach (EmployeeSCDetails empDetail in data)
                        {

                            scMainList.AddRange(empDetail.MappedDetails.Where(a => a.Company == Convert.ToString(dictionary["Company"])).Select(a => a.WareHouse).ToList());
                        }
                    }
                    // Each user's MappedDetails list is replaced rather than edited, keeping only
                    // details for this company whose warehouse is in the allowed set.
                    data.ForEach(a => a.MappedDetails = a.MappedDetails.Where(b => b.Company == Convert.ToString(dictionary["Company"]) && scMainList.Contains(b.WareHouse)).ToList());
                    // The service centers come from every detail row stored for the company in the
                    // repository, not from the filtered users.
                    string serviceCenterList = string.Join(",", _repoCompanyAndServiceCenterDetail.GetAll(Convert.ToString(dictionary["TenantCode"])).Where(a => a.Company == Convert.ToString(dictionary["Company"])).Select(a => a.ServiceCenter).ToList());
                    Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
                    keyValuePairs.Add("TenantCode", Convert.ToString(dictionary["TenantCode"]));
                    keyValuePairs.Add("Company", Convert.ToString(dictionary["Company"]));
                    // The joined list is wrapped as quoted items; for example, A,B becomes
                    // 'A','B'.
                    keyValuePairs.Add("ServiceCenterList", "'" + serviceCenterList.Replace(",", "','") + "'");
                    CommonManager commonManager = new CommonManager();
                    var erpSC = commonManager.GetServiceCenterList(keyValuePairs);
                    // A warehouse with no match in the returned list gets a null description,
                    // because FirstOrDefault yields null when nothing matches.
                    data.ForEach(a => a.MappedDetails.ForEach(m => m.WareHouseDesc = erpSC.Where(x => x.WareHouse == m.WareHouse).Select(x => x.WareHouseDesc).FirstOrDefault()));

                    // Two passes with complementary conditions place each user exactly once. The
                    // first pass takes users with a detail whose DefaultCompany and
                    // DefaultWareHouse equal its own Company and WareHouse. The second takes the
                    // rest, and each group keeps the repository's order.
                    List<EmployeeSCDetails> sortedData = new List<EmployeeSCDetails>();
                    sortedData.AddRange(data.Where(a => a.MappedDetails.Where(x => x.DefaultCompany == x.Company && x.DefaultWareHouse == x.WareHouse).FirstOrDefault() != null && a.MappedDetails.Where(x => x.DefaultCompany == x.Company && x.DefaultWareHouse == x.WareHouse).Count() > 0));
                    sortedData.AddRange(data.Where(a => a.MappedDetails.Where(x => x.DefaultCompany == x.Company && x.DefaultWareHouse == x.WareHouse).FirstOrDefault() == null || a.MappedDetails.Where(x => x.DefaultCompany == x.Company && x.DefaultWareHouse == x.WareHouse).Count() == 0));

                    return sortedData;
                }
                catch (Exception ex)
                {
                    // Logs through the scoped NLogger before rethrowing, so the caller still sees
                    // the failure.
                    nLogger.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns how many of the four cleanup steps ran. It returns 0 when Company is empty, and
        /// nothing is changed. Otherwise it returns 4 once every step finishes, because ToList
        /// never returns null and each step counts even when it matched no rows.
        /// </summary>
        public int DeactivateServiceCenter(Dictionary<string, object> dictionary)
        {
            using (NLogger nLogger = new NLogger(string.Empty, Convert.ToString(dictionary["TenantCode"]), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    string company = Convert.ToString(dictionary["Company"]);
                    // With the select-all marker, an empty FailedServiceCenters yields null, which
                    // means every service center of the company. A non-empty FailedServiceCenters
                    // limits the work to the comma-separated SuccessServiceCenters. Any other
                    // value is used as given.
                    string serviceCenter = Convert.ToString(dictionary["ServiceCenter"]).ToLower().Contains("selectallsc") ? (string.IsNullOrEmpty(Convert.ToString(dictionary["FailedServiceCenters"])) ? null : Convert.ToString(dictionary["SuccessServiceCenters"])) : Convert.ToString(dictionary["ServiceCenter"]); 
                    List<string> scList = new List<string>();
                    if (!string.IsNullOrEmpty(serviceCenter))
                    {
                        // For example, "SC1,SC2" gives SC1 and SC2; no spaces are trimmed.
                        scList = serviceCenter.Split(",").ToList();
                    }
                    int success = 0;
                    if (!string.IsNullOrEmpty(company))
                    {
                        // Only rows not already deleted are read. When serviceCenter is null, the
                        // service center test is skipped and every row for the company matches.
                        List<MstCompanyAndServiceCenterDetail> data = _repoCompanyAndServiceCenterDetail.GetWithFilter(Convert.ToString(dictionary["TenantCode"]), a => a.IsDelete == false && a.Company == company && (serviceCenter != null ? scList.Contains(a.ServiceCenter): true)).ToList();
                        var userIdList = data.Select(a => a.UserId).ToList().Distinct();
                        if (data != null)
                        {
                            // Setting IsDelete and saving with UpdateRange keeps the rows in the
                            // table instead of removing them.
                            data.ForEach(a => a.IsDelete = true);
                            _repoCompanyAndServiceCenterDetail.UpdateRange(data, Convert.ToString(dictionary["TenantCode"]));
                            success++;
                        }

                        // Images are switched off through IsActive rather than IsDelete. The
                        // filter starts from active images and is narrowed by company and, when a
                        // list was given, by service center.
                        System.Linq.Expressions.Expression<Func<MstEmployeeImage, bool>> MstEmployeeImageFilter = c => true && c.IsActive == true;
                        MstEmployeeImageFilter = MstEmployeeImageFilter.And(d => d.Company == company);
                        if (!string.IsNullOrEmpty(serviceCenter))
                        {
                            MstEmployeeImageFilter = MstEmployeeImageFilter.And(d => scList.Contains(d.ServiceCenter));
                        }
                        var dataEmpImage = _repoEmployeeImage.GetWithFilter(Convert.ToString(dictionary["TenantCode"]), MstEmployeeImageFilter).ToList();
                        if (dataEmpImage != null)
                        {
                            dataEmpImage.ForEach(a => a.IsActive = false);
                            _repoEmployeeImage.UpdateRange(dataEmpImage, Convert.ToString(dictionary["TenantCode"]));
                            success++;
                        }                        

                        System.Linq.Expressions.Expression<Func<TrnNotifSetup, bool>> TrnNotifSetupFilter = c => true && c.IsDelete == false;
                        TrnNotifSetupFilter = TrnNotifSetupFilter.And(d => d.Company == company);
                        if (!string.IsNullOrEmpty(serviceCenter))
                        {
                            TrnNotifSetupFilter = TrnNotifSetupFilter.And(d => scList.Contains(d.ServiceCenter));
                        }
                        var dataNotificationSetup = _repoNotificationSetup.GetWithFilter(Convert.ToString(dictionary["TenantCode"]), TrnNotifSetupFilter).ToList();
                        if (dataNotificationSetup != null)
                        {
                            dataNotificationSetup.ForEach(a => a.IsDelete = true);
                            // The advanced rows are found from the ids in what UpdateRange
                            // returns, so this update must finish before they are looked up.
                            var result = _repoNotificationSetup.UpdateRange(dataNotificationSetup, Convert.ToString(dictionary["TenantCode"]));
                            var idList = result.Select(b => b.NotifSetupId).ToList().Distinct();

                            // Loads all advanced rows of the tenant, then filters them in memory
                            // to the undeleted ones that belong to the setups just deleted.
                            var notificationSetupAdvList = _repoNotificationSetupAdv.GetAll(Convert.ToString(dictionary["TenantCode"])).ToList().Where(d => idList.Contains(d.NotifSetupId) && d.IsDelete == false);
                            var dataNotificationSetupAdv = notificationSetupAdvList.ToList();
                            if (dataNotificationSetupAdv != null && dataNotificationSetupAdv.Count() > 0)
                            {
                                dataNotificationSetupAdv.ForEach(a => a.IsDelete = true);
                                _repoNotificationSetupAdv.UpdateRange(dataNotificationSetupAdv, Convert.ToString(dictionary["TenantCode"]));
                            }
                            // This step counts once whether or not any advanced rows were found.
                            success++;
                        }
                        

                        // Template setups use the same company and service center narrowing as the
                        // earlier steps.
                        System.Linq.Expressions.Expression<Func<TrnNotifTemplateSetup, bool>> TrnNotifTemplateSetupFilter = c => true && c.IsDelete == false;
                        TrnNotifTemplateSetupFilter = TrnNotifTemplateSetupFilter.And(d => d.Company == company);
                        if (!string.IsNullOrEmpty(serviceCenter))
                        {
                            TrnNotifTemplateSetupFilter = TrnNotifTemplateSetupFilter.And(d => scList.Contains(d.ServiceCenter));
                        }

                        var dataTemplateSetup = _repoTemplateSetup.GetWithFilter(Convert.ToString(dictionary["TenantCode"]), TrnNotifTemplateSetupFilter).ToList();
                        if (dataTemplateSetup != null)
                        {
                            dataTemplateSetup.ForEach(a => a.IsDelete = true);
                            _repoTemplateSetup.UpdateRange(dataTemplateSetup, Convert.ToString(dictionary["TenantCode"]));
                            success++;
                        }
                    }
                    return success;
                }
                catch (Exception ex)
                {
                    nLogger.logError(ex);
                    throw ex;
                }
            }
        }

    }
}
