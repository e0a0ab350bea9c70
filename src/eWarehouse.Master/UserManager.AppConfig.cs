/*
 * Reads tenant-scoped configuration for the user manager. The ERP-parameter method loads every
 * configuration row for a tenant, narrows the rows by company, visibility and default flags, keeps
 * six put-away, cycle-count, shipping, branch-transfer and location-transfer keys, and copies the
 * matches into model objects. The app-code method hands the lookup to a local repository built
 * from the tenant's context. Both methods log an exception through a per-call logger and then
 * rethrow it.
 */
using System;
using System.Collections.Generic;

namespace eWarehouse.Master
{
    using eWarehouse.Data.Local;
    using System.Linq;
    using eWarehouse.Common;
    using eWarehouse.Data.Common;
    using eWarehouse.Data.Local.Models;
    using eWarehouse.Model.Application;
    using eWarehouse.Model.Master;
    using System.Reflection;

    public partial class UserManager
    {
        public List<ApplicationConfiguration> GetApplicationConfigurationERPParams(string tenantCode, string defaultComp)
        {
            using (NLogger logger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, defaultComp))
            {
                try
                {
                    List<ApplicationConfiguration> lstAppConfig = new List<ApplicationConfiguration>();
                    var result = this._repoAppConfig.GetAll(tenantCode);
                    if (result != null)
                    {
                        // If any visible row belongs to defaultComp, that company's non-default
                        // rows are combined with the "all" rows flagged as default. Otherwise
                        // every visible "all" row is used. For example, with rows (A, not default)
                        // and (all, default), company A keeps both rows and company B keeps only
                        // the "all" row.
                        if (result.Where(x => x.IsVisible && x.Company == defaultComp).Count() > 0)
                        {
                            result = result.Where(x => x.IsVisible && (((x.Company == defaultComp && x.IsDefault == false) || (x.Company == "all" && x.IsDefault))) == true).ToList();
                        }
                        else
                        {
                            result = result.Where(x => x.IsVisible && x.Company == "all").ToList();
                        }
                        // The key filter runs after the company choice, so visible company rows
                        // under other keys still exclude the non-default "all" rows here.
                        result = result.Where(x => x.Key == "eWarehousePutAwayParam" || x.Key == "eWarehouseCycleCountParam"
                        || x.Key == "eWarehouseShippingPutAwayParam" || x.Key == "eWarehouseBranchTransferIssueParam" || x.Key == "eWarehouseBranchTransferReceiptParam"
                        || x.Key == "eWarehouseLocationTransferParam").ToList();

                        foreach (var data in result)
                        {
                            // Only the listed fields are copied. The company and flag values used
                            // for filtering are not set.
                            ApplicationConfiguration appconfig = new ApplicationConfiguration();
                            appconfig.ConfigurationId = data.ConfigurationId;
                            appconfig.Key = data.Key;
                            appconfig.Value = data.Value;
                            appconfig.Description = data.Description;
                            appconfig.GroupName = data.GroupName;
                            appconfig.CreatedBy = data.CreatedBy;
                            appconfig.CreatedOn = data.CreatedOn;
                            appconfig.ModifiedBy = data.ModifiedBy;
                            appconfig.ModifiedOn = data.ModifiedOn;
                            lstAppConfig.Add(appconfig);
                        }
                    }

                    // A null repository result gives an empty list.
                    return lstAppConfig.ToList();
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }
        public Dictionary<string, string> GetAppCode(string tenantCode, string currentUser, string moduleId)
        {
            Dictionary<string, string> results = new Dictionary<string, string>();

            using (NLogger logger = new NLogger(currentUser, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, currentUser, moduleId))
            {
                try
                {
                    LocalRepository repo = new LocalRepository(cs.SetContext(tenantCode));
                    // A null moduleId converts to 0, and non-numeric text throws a
                    // FormatException, which is logged and rethrown.
                    results = repo.GetAppCode(tenantCode, currentUser, Convert.ToInt32(moduleId));

                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }

            return results;
        }
    }
}
