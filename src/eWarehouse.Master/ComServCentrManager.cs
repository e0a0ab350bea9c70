/*
 * Serves company and service-center (warehouse) lookups for one user within a tenant. Each public
 * query method takes a string dictionary of request values, with UserId and TenantCode plus
 * method-specific keys such as Company, CallFrom, RoleId, PageNo and Prefix, and opens a
 * LocalRepository whose context is chosen by TenantCode. The warehouse methods first read the
 * codes assigned to the user, then join them into a quoted, comma-separated list. They store that
 * list in the caller's dictionary under ServiceCenterList and pass the dictionary to
 * CommonManager.GetServiceCenterList to obtain descriptions, copying descriptions and the Selected
 * flag back onto their own models. GetDefaultCompSerCenterUser merges local and ERP company lists,
 * loads vendors and reconciles stored application configuration with the ERP process parameters,
 * writing changed values back to the local store. Each query method runs inside an NLogger scope,
 * logs any exception it catches and rethrows it.
 */
#region using
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Application;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
#endregion using
namespace eWarehouse.Master
{
    /// <summary>
    /// Holds two injected generic repositories; the other data access goes through a
    /// LocalRepository, or a DBHelper for the ERP, created inside each method for the tenant in the
    /// dictionary.
    /// </summary>
    public class ComServCentrManager
    {

        /// <summary>
        /// Used only by GetSCByUser, for the paged, distinct, filtered query over the user's
        /// service-center rows.
        /// </summary>
        private GenericRepository<MstCompanyAndServiceCenterDetail> _repoCompServCentr;
        /// <summary>
        /// Supplies the active enum rows that are serialized to JSON for each vendor's DeviceType
        /// and each configuration key in GetDefaultCompSerCenterUser.
        /// </summary>
        private GenericRepository<MstEnumData> _repoEnumData;
        /// <summary>
        /// Stores both repositories as given; neither is checked for null here, so a null
        /// repository only surfaces when a method that uses it runs.
        /// </summary>
        public ComServCentrManager(GenericRepository<MstCompanyAndServiceCenterDetail> repoCompServCentr, GenericRepository<MstEnumData> repoEnumData)
        {
            try
            {
                _repoCompServCentr = repoCompServCentr;
                _repoEnumData = repoEnumData;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the companies assigned to UserId; when CallFrom is present, it appends extra
        /// companies taken from a second repository call, skipping any the user already has.
        /// </summary>
        public List<Company> GetCompanyByUser(Dictionary<string, string> dictionary)
        {
            // UserId and TenantCode are read with the indexer while the logger is being built, so
            // a missing key throws KeyNotFoundException before the try block and is not logged by
            // this method.
            using (NLogger logger = new NLogger(dictionary["UserId"].ToString(), dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {

                    // Every repository call in this method runs against the context selected by
                    // TenantCode.
                    LocalRepository localRepository = new LocalRepository(new ConnectionSetting().SetContext(dictionary["TenantCode"]));
                    List<Company> lstCompany = localRepository.GetCompanyByUser(Convert.ToInt32(dictionary["UserId"]), dictionary["TenantCode"].ToString());
                    // Without CallFrom, only the user's own companies are returned and RoleId and
                    // IsSuperAdmin are never read.
                    if (dictionary.ContainsKey("CallFrom"))
                    {
                        string roleName = string.Empty;
                        if (dictionary.ContainsKey("RoleId"))
                        {
                            // RoleId is optional; a null role name is turned into an empty string
                            // so the ToLower calls below cannot fail on it.
                            roleName = localRepository.GetRoleName(Convert.ToInt32(dictionary["RoleId"]), dictionary["TenantCode"].ToString()) ?? string.Empty;
                        }
                        List<Company> otherCompanies = new List<Company>();
                        // The administrator test applies only when CallFrom is editUser. It needs
                        // IsSuperAdmin equal to the exact string "true", or a role name of admin
                        // or administrator in any letter case. IsSuperAdmin is read with the
                        // indexer only once CallFrom is editUser, so that key must exist in that
                        // case.
                        if (Convert.ToString(dictionary["CallFrom"]) == "editUser" && (Convert.ToString(dictionary["IsSuperAdmin"]) == "true" || roleName.ToLower() == "administrator" || roleName.ToLower() == "admin"))
                        {
                            // Asks the repository with user id 0 instead of a real user, and
                            // treats the result as the candidate companies to add.
                            otherCompanies = localRepository.GetCompanyByUser(0, dictionary["TenantCode"].ToString());
                        }
                        else if (Convert.ToString(dictionary["CallFrom"]) == "editUser" || Convert.ToString(dictionary["CallFrom"]) == "editdpuser")
                        {
                            // In this non-administrator branch, LoggedInUserId is read with the
                            // indexer and must be present, and its value must convert to an
                            // integer on the next line.
                            if (Convert.ToString(dictionary["LoggedInUserId"]) != null)
                            {
                                // The candidates are the companies of the logged-in user who is
                                // performing the edit.
                                otherCompanies = localRepository.GetCompanyByUser(Convert.ToInt32(dictionary["LoggedInUserId"]), dictionary["TenantCode"].ToString());
                            }
                        }
                        // The projection is lazy, so each RemoveAll test below re-scans lstCompany
                        // by CompanyId. The user's own companies come first in the result,
                        // followed only by candidates they lack. Example: the user has 10 and 20
                        // and the candidates are 10, 20 and 30, so the result is 10, 20, 30.
                        var keys = lstCompany.Select(x => new { x.CompanyId });
                        if (keys != null)
                        {
                            otherCompanies.RemoveAll(x => keys.Any(k => k.CompanyId == x.CompanyId));
                            lstCompany.AddRange(otherCompanies);
                        }
                    }
                    // When CallFrom is present but neither branch applies, otherCompanies stays
                    // empty and the user's list is returned unchanged.
                    return lstCompany;
                }
                catch (Exception ex)
                {
                    // Logs through the scoped logger; the bare throw rethrows the exception with
                    // its stack trace kept.
                    logger.logError(ex);

                    throw;
                }
            }
        }
        /// <summary>
        /// Loads service-center rows for the user, or for user id 0 when an administrator calls
        /// from appSettings. Each company's codes are resolved to described warehouse models
        /// through CommonManager, and the default company and warehouse are marked on them.
        /// </summary>
        public List<WareHouseModel> GetServiceCenterList(Dictionary<string, string> dictionary)
        {
            using (NLogger logger = new NLogger(dictionary["UserId"].ToString(), dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    ConnectionSetting connectionSetting = new ConnectionSetting();
                    List<MstCompanyAndServiceCenterDetail> compServCenters = new List<MstCompanyAndServiceCenterDetail>();
                    List<WareHouseModel> WareHousesObjects = new List<WareHouseModel>();
                    LocalRepository localRepository = new LocalRepository(connectionSetting.SetContext(dictionary["TenantCode"]));
                    string roleName = string.Empty;
                    if (dictionary.ContainsKey("RoleId"))
                    {
                        roleName = localRepository.GetRoleName(Convert.ToInt32(dictionary["RoleId"]), dictionary["TenantCode"].ToString()) ?? string.Empty;
                    }
                    // ContainsKey guards CallFrom, but IsSuperAdmin is read with the indexer as
                    // soon as CallFrom equals appSettings, so it must then be present. Any other
                    // caller, or a non-administrator, gets only the rows for UserId.
                    if (dictionary.ContainsKey("CallFrom") && Convert.ToString(dictionary["CallFrom"]) == "appSettings" && (Convert.ToString(dictionary["IsSuperAdmin"]) == "true" || roleName.ToLower() == "administrator" || roleName.ToLower() == "admin"))
                    {
                        compServCenters = localRepository.GetServiceCenterList(0);
                    }
                    else
                    {
                        compServCenters = localRepository.GetServiceCenterList(Convert.ToInt32(dictionary["UserId"]));
                    }
                    // Distinct company values in order of first appearance; each one drives one
                    // CommonManager call below.
                    var comp = compServCenters.Select(m => m.Company).Distinct().ToList();

                    CommonManager commonManager = new CommonManager();
                    string value = string.Empty;
                    // With no rows the loop is skipped and an empty list is returned.
                    if (compServCenters != null && compServCenters.Count() > 0)
                    {
                        for (int i = 0; i < comp.Count; i++)
                        {
                            // Keeps only the rows of the current company, so each code list and
                            // default belongs to one company.
                            var filteredCompServCenters = compServCenters.Where(m => m.Company == comp[i]).ToList();
                            for (int j = 0; j < filteredCompServCenters.Count; j++)
                            {
                                // Doubles embedded single quotes, as in SQL string literals, and
                                // wraps each code in quotes. Example: codes A1 and O'K build
                                // "'A1','O''K',", and TrimEnd on the next lines drops the final
                                // comma.
                                value += "'" + filteredCompServCenters[j].ServiceCenter.Replace("'", "''") + "',";
                            }
                            // Both keys are removed before Add because the same caller dictionary
                            // is reused on every pass, and Add would throw on a duplicate key.
                            // After the method returns, the caller's dictionary still holds the
                            // last company's ServiceCenterList and Company values.
                            dictionary.Remove("ServiceCenterList");
                            dictionary.Remove("Company");
                            dictionary.Add("ServiceCenterList", value.TrimEnd(','));
                            dictionary.Add("Company", comp[i]);
                            // CommonManager reads the Company and ServiceCenterList entries just
                            // set, and the other request values, from the shared dictionary.
                            var ServiceCenters = commonManager.GetServiceCenterList(dictionary);
                            if (ServiceCenters != null && ServiceCenters.Count() > 0)
                            {
                                foreach (WareHouseModel model in ServiceCenters)
                                {
                                    // The default company and default warehouse are taken from the
                                    // first row of this company's rows and applied to every
                                    // returned model of that company.
                                    model.DefaultCompany = filteredCompServCenters.Select(x => x.DefaultCompany).FirstOrDefault();
                                    model.DefaultWareHouse = filteredCompServCenters.Select(x => x.DefaultServiceCenter).FirstOrDefault();
                                    // Only the returned code is trimmed before it is compared with
                                    // the default; a model that does not match keeps whatever
                                    // Selected value CommonManager gave it.
                                    if (model.WareHouse.Trim() == model.DefaultWareHouse)
                                    {
                                        model.Selected = true;
                                    }
                                }
                            }

                            WareHousesObjects.AddRange(ServiceCenters);
                            // Clears the accumulated list so the next company starts from an empty
                            // string instead of appending to this company's codes.
                            value = string.Empty;
                        }
                    }
                    // The combined list is ordered by description across all companies, so models
                    // are not grouped by company in the result.
                    return WareHousesObjects.OrderBy(x => x.WareHouseDesc).ToList();
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the user's warehouses for one Company with descriptions and the Selected flag.
        /// When CallFrom is editUser it also appends warehouses from a second repository call that
        /// the user does not already have.
        /// </summary>
        public List<WareHouseModel> GetServiceCentersByUser(Dictionary<string, string> dictionary)
        {
            using (NLogger logger = new NLogger(dictionary["UserId"].ToString(), dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    ConnectionSetting connectionSetting = new ConnectionSetting();
                    LocalRepository localRepository = new LocalRepository(connectionSetting.SetContext(dictionary["TenantCode"]));
                    // Company is read with the indexer and must be present in the dictionary.
                    List<WareHouseModel> objServiceCenters = localRepository.GetServiceCentersByUser(Convert.ToInt32(dictionary["UserId"]), dictionary["Company"], dictionary["TenantCode"].ToString());
                    if (dictionary.ContainsKey("CallFrom"))
                    {
                        string roleName = string.Empty;
                        if (dictionary.ContainsKey("RoleId"))
                        {
                            roleName = localRepository.GetRoleName(Convert.ToInt32(dictionary["RoleId"]), dictionary["TenantCode"].ToString()) ?? string.Empty;
                        }
                        // Unlike GetCompanyByUser, only editUser triggers merging here; editdpuser
                        // or any other CallFrom value returns just the user's own warehouses.
                        // IsSuperAdmin must be present once CallFrom is editUser.
                        if (Convert.ToString(dictionary["CallFrom"]) == "editUser" && (Convert.ToString(dictionary["IsSuperAdmin"]) == "true" || roleName.ToLower() == "administrator" || roleName.ToLower() == "admin"))
                        {
                            List<WareHouseModel> otherServiceCenters = localRepository.GetServiceCentersByUser(0, dictionary["Company"], dictionary["TenantCode"].ToString());
                            var keys = objServiceCenters.Select(x => new { x.WareHouse });
                            // Removes candidates whose WareHouse code exactly equals one already
                            // held, so the user's own warehouses stay first with no duplicates.
                            otherServiceCenters.RemoveAll(x => keys.Any(k => k.WareHouse == x.WareHouse));
                            objServiceCenters.AddRange(otherServiceCenters);
                        }
                        else if (Convert.ToString(dictionary["CallFrom"]) == "editUser")
                        {
                            // Needs LoggedInUserId in the dictionary, with a value that converts
                            // to an integer, whenever a non-administrator edits a user.
                            if (Convert.ToString(dictionary["LoggedInUserId"]) != null)
                            {
                                List<WareHouseModel> otherServiceCenters = localRepository.GetServiceCentersByUser(Convert.ToInt32(dictionary["LoggedInUserId"]), dictionary["Company"], dictionary["TenantCode"].ToString());
                                var keys = objServiceCenters.Select(x => new { x.WareHouse });
                                otherServiceCenters.RemoveAll(x => keys.Any(k => k.WareHouse == x.WareHouse));
                                // Blanks the default on the borrowed warehouses so the Selected
                                // test below compares an empty default with the code and leaves
                                // them unselected, unless the code itself is blank.
                                otherServiceCenters.ForEach(x => x.DefaultWareHouse = string.Empty);
                                objServiceCenters.AddRange(otherServiceCenters);
                            }
                        }
                    }

                    string value = string.Empty;
                    if (objServiceCenters != null && objServiceCenters.Count() > 0)
                    {
                        // Example: codes A and O'K give "'A','O''K'". The joined list is already
                        // quote-wrapped, so no trailing comma needs trimming.
                        value = "'" + string.Join("','", objServiceCenters.Select(m => m.WareHouse.Replace("'", "''")).ToList()) + "'";
                        // Uses Add, not an overwrite, so the incoming dictionary must not already
                        // contain ServiceCenterList or this throws ArgumentException.
                        dictionary.Add("ServiceCenterList", value);
                        var ServiceCenters = new CommonManager().GetServiceCenterList(dictionary);
                        if (ServiceCenters != null && ServiceCenters.Count() > 0)
                        {
                            foreach (WareHouseModel item in objServiceCenters)
                            {
                                // Matches on trimmed codes; a warehouse CommonManager did not
                                // return gets an empty description instead of failing.
                                var whList = ServiceCenters.Where(m => m.WareHouse.Trim() == item.WareHouse.Trim()).ToList();
                                item.WareHouseDesc = (whList.Count() > 0) ? whList[0].WareHouseDesc : string.Empty;
                                // Selected is true only where the trimmed default equals the
                                // trimmed code.
                                item.Selected = item.DefaultWareHouse.Trim().Equals(item.WareHouse.Trim());
                            }
                        }
                    }
                    // If CommonManager returns nothing, the list is returned with the repository's
                    // descriptions and flags untouched.
                    return objServiceCenters;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds the view model for a user's company settings. It includes the user's default
        /// companies, those merged with the ERP company list, the vendors with their enum options,
        /// and the application configuration, which it first reconciles with the ERP process
        /// parameters.
        /// </summary>
        public CompSCAppConViewModel GetDefaultCompSerCenterUser(Dictionary<string, string> dictionary)
        {
            using (NLogger logger = new NLogger(dictionary["UserId"].ToString(), dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    ConnectionSetting connectionSetting = new ConnectionSetting();
                    CompSCAppConViewModel compSCAppConViewModel = new CompSCAppConViewModel();
                    LocalRepository localRepository = new LocalRepository(connectionSetting.SetContext(dictionary["TenantCode"]));

                    // The user's company rows from the local store; they are copied into
                    // DefaultCompList before compList is extended, so that list keeps only the
                    // local rows.
                    List<ComServCentr> compList = localRepository.GetDefaultCompSerCenterUser(Convert.ToInt32(dictionary["UserId"]), dictionary["TenantCode"].ToString());
                    List<ComServCentr> DefaultCompList = new List<ComServCentr>();
                    DefaultCompList.AddRange(compList);
                    List<ComServCentr> erpCompList = new List<ComServCentr>();
                    // The ERP queries below run through this helper against the tenant's
                    // WebServiceDB connection, which is separate from the LocalRepository context.
                    DBHelper dBHelper = new DBHelper(new TenantHelper().GetTenantData(dictionary["TenantCode"].ToString()), DBHelper.DatabaseType.WebServiceDB);

                    using (var ds = dBHelper.GetDataSet(Data.ERP.DBProperty.GetCompanyList))
                    {
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            // The ERP Company column is read as an int and turned into a string so
                            // it can be compared with the local string company codes; a null or
                            // non-integer column value would throw here.
                            erpCompList = ds.Tables[0].AsEnumerable().Select(
                                dataRow => new ComServCentr
                                {
                                    Company = Convert.ToString(dataRow.Field<int>("Company"))
                                }).ToList();
                        }
                    }
                    // ERP companies already in the local list are dropped, and the rest are
                    // appended after the local ones. Example: local 5 with ERP 5 and 7 gives 5, 7.
                    var keys = compList.Select(x => new { x.Company });
                    erpCompList.RemoveAll(x => keys.Any(k => k.Company == x.Company));
                    compList.AddRange(erpCompList);
                    List<MstVendorMapping> dBVendors = localRepository.GetAllVendors();
                    List<Vendors> vendors = new List<Vendors>();
                    foreach (var vendor in dBVendors)
                    {
                        // Each vendor carries a JSON array of the active enum rows whose Key
                        // equals its DeviceType, ordered by DisplayOrder, so one enum query runs
                        // per vendor.
                        vendors.Add(new Vendors
                        {
                            DeviceType = vendor.DeviceType,
                            Vendor = vendor.Vendor,
                            VendorMappingID = vendor.VendorMappingID,
                            EnumData = JsonConvert.SerializeObject(_repoEnumData.GetWithFilter(dictionary["TenantCode"], d => d.Key == vendor.DeviceType && d.IsActive == true).OrderBy(a => a.DisplayOrder).ToList()),

                        });
                    }
                    // These defaults of empty strings and zero ids stand when Company is empty or
                    // the ERP query returns no rows, and they then drive the comparisons in the
                    // configuration loop.
                    string eWarehousePutAwayParameter = "";
                    int eWarehousePutAwayParameterID = 0;
                    string eWarehousePutAwayShippingParameter = "";
                    string eWarehouseCycleCountParameter = String.Empty;
                    int eWarehouseCycleCountParameterID = 0;
                    string DefualtPCSCode = String.Empty;
                    int eWarehousePutAwayShippingID = 0;
                    string eWarehouseBranchTransferIssueParam = String.Empty;
                    int eWarehouseBranchTransferIssueParamID = 0;
                    string eWarehouseBranchTransferReceiptParam = String.Empty;
                    int eWarehouseBranchTransferReceiptParamID = 0;
                    string eWarehouseLocationTransferEnabled = String.Empty;
                    // Company is read with the indexer, so the key must exist even when its value
                    // is empty.
                    if (!string.IsNullOrEmpty(dictionary["Company"]))
                    {
                        var Param = new List<System.Data.Common.DbParameter>
                        {
                            dBHelper.GetParameter(Data.ERP.DBParameter.Company, dictionary["Company"]),
                        };
                        // Only the first returned row is read. Each id column goes through
                        // Convert.ToInt32 of its string form, so an empty or non-numeric value
                        // there throws FormatException and the whole call fails.
                        using (var ds = dBHelper.GetDataSet(Data.ERP.DBProperty.GetWarehousePutAwayParam, Param))
                        {
                            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                eWarehousePutAwayParameter = ds.Tables[0].Rows[0]["PutAwayParameter"].ToString();
                                eWarehousePutAwayParameterID = Convert.ToInt32(ds.Tables[0].Rows[0]["PutAwayId"].ToString());
                                DefualtPCSCode = ds.Tables[0].Rows[0]["DefualtPCSCode"].ToString();
                                eWarehouseCycleCountParameter = ds.Tables[0].Rows[0]["CycleCountParameter"].ToString();
                                eWarehouseCycleCountParameterID = Convert.ToInt32(ds.Tables[0].Rows[0]["CycleCountParameterID"].ToString());
                                eWarehousePutAwayShippingID = Convert.ToInt32(ds.Tables[0].Rows[0]["PutAwayShippingParameterID"].ToString());
                                eWarehousePutAwayShippingParameter = ds.Tables[0].Rows[0]["PutAwayShippingParameter"].ToString();
                                eWarehouseBranchTransferIssueParam = ds.Tables[0].Rows[0]["branchTransferIssueParameter"].ToString();
                                eWarehouseBranchTransferIssueParamID = Convert.ToInt32(ds.Tables[0].Rows[0]["branchTransferIssueID"].ToString());
                                eWarehouseBranchTransferReceiptParam = ds.Tables[0].Rows[0]["branchTransferReceiptParameter"].ToString();
                                eWarehouseBranchTransferReceiptParamID = Convert.ToInt32(ds.Tables[0].Rows[0]["branchTransferReceiptID"].ToString());
                                eWarehouseLocationTransferEnabled = ds.Tables[0].Rows[0]["LocationTransferEnabled"].ToString();
                            }
                        }
                    }
                    // Makes sure configuration rows exist for the company before they are read,
                    // inserting them with UserId as the creator. This test only skips null, so an
                    // empty Company still reaches the existence check.
                    if (dictionary["Company"] != null)
                    {
                        if (!localRepository.checkAppConfExistForComp(dictionary["Company"], dictionary["TenantCode"].ToString()))
                        {
                            localRepository.insertAppConfigForComp(dictionary["Company"], dictionary["TenantCode"].ToString(), dictionary["UserId"]);
                        }
                    }
                    List<ApplicationConfiguration> lstAppConfigDetails = new List<ApplicationConfiguration>();
                    // Keeps a fixed set of keys plus every row in the BranchTransferIssue,
                    // BranchTransferReceipt and LocationTransfer groups. Keys handled below but
                    // not named in this list, such as eWarehouseBranchTransferIssueParam,
                    // eWarehouseLocationTransferParam and TransferAllowOrderReceivingProcess,
                    // reach the loop only through their GroupName.
                    var localdb_appConfigSettings = localRepository.GetAllAppConfigDetails(dictionary["TenantCode"].ToString(), dictionary["Company"]).Where(x => (x.Key == "ShortDateFormat" || x.Key == "LongDateFormat" || x.Key == "TimeFormat" || x.Key == "IsTradeIn" || x.Key == "BranchRestriction" || x.Key == "IsOpenMailBox" || x.Key == "PageSize" || x.Key == "ShowConfigurationLookup" || x.Key == "ShowExpiredUnit" || x.Key == "ShowRentReady" || x.Key == "IsPrintEnabled" || x.Key == "RentalContract" || x.Key == "RentalContractUpdate" || x.Key == "GoogleAnalyticServices" || x.Key == "MeterUpdate" || x.Key == "ShowProductLine" || x.Key == "eInspectionLogoPath" || x.Key == "BatchCycleCount" || x.Key == "BatchOrderProcess" || x.Key == "AllowOrderReceivingProcess" || x.Key == "DisplayPartMultiScan" || x.Key == "AllowCCOrderCreationForNewPart" || x.Key == "DisplayStorageInventory" || x.Key == "eWarehousePutAwayParam" || x.Key == "DateFilterDays" || x.Key == "WebAPIBase" || x.Key == "ThumbLocalUrl" || x.Key == "AllowPartScan" || x.Key == "AllowLocationScan" || x.Key == "AllowQTYModification" || x.Key == "eWarehouseCycleCountParam" || x.Key == "AllowOrderCycleCountProcess" || x.Key == "eWarehouseShippingPutAwayParam" || x.Key == "ShippingDefaultSearch" || x.Key == "ShippingDefaultSort" || x.Key == "LinkVendorPart" || x.GroupName == "BranchTransferIssue" || x.GroupName == "BranchTransferReceipt" || x.GroupName == "LocationTransfer")).ToList();
                    if (localdb_appConfigSettings != null && localdb_appConfigSettings.Count > 0)
                    {
                        foreach (var items in localdb_appConfigSettings)
                        {
                            // Each stored row becomes one output model, and the else-if chain lets
                            // at most one override branch apply to it.
                            var model = new ApplicationConfiguration();
                            model.ConfigurationId = items.ConfigurationId;
                            model.Key = items.Key;

                            // The stored value must parse as an integer. When it differs from the
                            // ERP put-away id, the new id is saved, and AllowOrderReceivingProcess
                            // is set to "false" when the id is 4 and "true" otherwise. Example:
                            // stored 2 and ERP 4 give eWarehousePutAwayParam "4" and
                            // AllowOrderReceivingProcess "false".
                            if (items.Key == "eWarehousePutAwayParam" && Convert.ToInt32(items.Value) != eWarehousePutAwayParameterID)
                            {
                                localRepository.updateAppConfigKey(items, eWarehousePutAwayParameterID.ToString(), dictionary["TenantCode"]);
                                var AllowOrderReceivingProcessNewValue = eWarehousePutAwayParameterID == 4 ? "false" : "true";
                                var AllowOrderReceivingProcess = localdb_appConfigSettings.Where(x => x.Key == "AllowOrderReceivingProcess").FirstOrDefault();
                                if (AllowOrderReceivingProcess != null)
                                {
                                    localRepository.updateAppConfigKey(AllowOrderReceivingProcess, AllowOrderReceivingProcessNewValue, dictionary["TenantCode"]);
                                }
                                // Both lists are updated so the dependent value is right in either
                                // order. A model already built gets the new value here, and a row
                                // still ahead in the loop carries the new value into its model.
                                lstAppConfigDetails.Where(x => x.Key == "AllowOrderReceivingProcess").ToList().ForEach(x => x.Value = AllowOrderReceivingProcessNewValue);
                                localdb_appConfigSettings.Where(x => x.Key == "AllowOrderReceivingProcess").ToList().ForEach(x => x.Value = AllowOrderReceivingProcessNewValue);
                                // These Is…Updated flags tell the caller which ERP-driven
                                // parameters changed on this call.
                                compSCAppConViewModel.IsPutAwayUpdated = true;
                                model.Value = eWarehousePutAwayParameterID.ToString();
                            }
                            else if (items.Key == "eWarehouseCycleCountParam" && Convert.ToInt32(items.Value) != eWarehouseCycleCountParameterID)
                            {
                                // Same pattern for the cycle-count id: the store is updated only
                                // when the parsed stored value differs from the ERP id.
                                localRepository.updateAppConfigKey(items, eWarehouseCycleCountParameterID.ToString(), dictionary["TenantCode"].ToString());
                                compSCAppConViewModel.IsCycleCountUpdated = true;
                                model.Value = eWarehouseCycleCountParameterID.ToString();
                            }
                            else if (items.Key == "eWarehouseShippingPutAwayParam" && Convert.ToInt32(items.Value) != eWarehousePutAwayShippingID)
                            {
                                // Same pattern for the shipping put-away id, which has no
                                // dependent key to adjust.
                                localRepository.updateAppConfigKey(items, eWarehousePutAwayShippingID.ToString(), dictionary["TenantCode"].ToString());

                                compSCAppConViewModel.IsPutAwayShippingUpdated = true;
                                model.Value = eWarehousePutAwayShippingID.ToString();

                            }
                            else if (items.Key == "LinkVendorPart" && eWarehousePutAwayParameterID != 4)
                            {
                                // Whenever the put-away id is not 4, LinkVendorPart is written as
                                // "false" on every call, whatever its stored value, and also with
                                // the default id 0.
                                localRepository.updateAppConfigKey(items, "false", dictionary["TenantCode"]);

                                lstAppConfigDetails.Where(x => x.Key == "LinkVendorPart").ToList().ForEach(x => x.Value = "false");
                                localdb_appConfigSettings.Where(x => x.Key == "LinkVendorPart").ToList().ForEach(x => x.Value = "false");
                                model.Value = "false";
                            }
                            else if (items.Key == "eWarehouseBranchTransferIssueParam" && Convert.ToInt32(items.Value) != eWarehouseBranchTransferIssueParamID)
                            {
                                // Same numeric comparison and update for the branch-transfer issue
                                // id.
                                localRepository.updateAppConfigKey(items, eWarehouseBranchTransferIssueParamID.ToString(), dictionary["TenantCode"].ToString());

                                compSCAppConViewModel.IsBranchTransferIssueUpdated = true;
                                model.Value = eWarehouseBranchTransferIssueParamID.ToString();
                            }
                            else if (items.Key == "eWarehouseBranchTransferReceiptParam" && Convert.ToInt32(items.Value) != eWarehouseBranchTransferReceiptParamID)
                            {
                                localRepository.updateAppConfigKey(items, eWarehouseBranchTransferReceiptParamID.ToString(), dictionary["TenantCode"].ToString());

                                // Uses the same rule as put-away: a receipt id of 4 turns
                                // TransferAllowOrderReceivingProcess to "false", and any other id
                                // turns it to "true", updated in the store and in both lists.
                                var AllowTrnOrderReceivingProcessNewValue = eWarehouseBranchTransferReceiptParamID == 4 ? "false" : "true";
                                var AllowTrnOrderReceivingProcess = localdb_appConfigSettings.Where(x => x.Key == "TransferAllowOrderReceivingProcess").FirstOrDefault();
                                if (AllowTrnOrderReceivingProcess != null)
                                {
                                    localRepository.updateAppConfigKey(AllowTrnOrderReceivingProcess, AllowTrnOrderReceivingProcessNewValue, dictionary["TenantCode"]);
                                }
                                lstAppConfigDetails.Where(x => x.Key == "TransferAllowOrderReceivingProcess").ToList().ForEach(x => x.Value = AllowTrnOrderReceivingProcessNewValue);
                                localdb_appConfigSettings.Where(x => x.Key == "TransferAllowOrderReceivingProcess").ToList().ForEach(x => x.Value = AllowTrnOrderReceivingProcessNewValue);

                                compSCAppConViewModel.IsBranchTransferReceiptUpdated = true;
                                model.Value = eWarehouseBranchTransferReceiptParamID.ToString();
                            }
                            else if (items.Key == "eWarehouseLocationTransferParam" && items.Value != eWarehouseLocationTransferEnabled)
                            {
                                localRepository.updateAppConfigKey(items, eWarehouseLocationTransferEnabled.ToString(), dictionary["TenantCode"].ToString());


                                compSCAppConViewModel.IsLocationTransferUpdated = true;
                                model.Value = eWarehouseLocationTransferEnabled;
                            }

                            else
                            {
                                // Rows that match no override branch keep their stored value.
                                model.Value = items.Value;
                            }
                            model.Description = items.Description;
                            model.GroupName = items.GroupName;
                            model.IsEETSettings = items.IsEETSettings;
                            model.OrderSequence = items.OrderSequence;
                            model.CreatedBy = items.CreatedBy;
                            model.CreatedOn = items.CreatedOn;
                            model.ModifiedBy = items.ModifiedBy;
                            model.ModifiedOn = items.ModifiedOn;
                            model.IsVisible = items.IsVisible;
                            // One enum query runs per configuration row; the model gets a JSON
                            // array of the active options for its key, ordered by DisplayOrder,
                            // and "[]" when there are none.
                            model.EnumData = JsonConvert.SerializeObject(_repoEnumData.GetWithFilter(dictionary["TenantCode"], d => d.Key == items.Key && d.IsActive == true).OrderBy(a => a.DisplayOrder).ToList());
                            lstAppConfigDetails.Add(model);
                        }
                    }
                    // listCompServiceCenters receives the merged local and ERP list, while
                    // listDefaultCmpanies keeps only the local rows.
                    compSCAppConViewModel.listCompServiceCenters = compList;
                    compSCAppConViewModel.listAppConfig = lstAppConfigDetails;
                    compSCAppConViewModel.listDefaultCmpanies = DefaultCompList;
                    compSCAppConViewModel.listVendors = vendors;
                    compSCAppConViewModel.EwarehousePutAwayParameter = eWarehousePutAwayParameter;
                    compSCAppConViewModel.PutAwayParameterID = eWarehousePutAwayParameterID;
                    compSCAppConViewModel.eWarehouseCycleCountParam = eWarehouseCycleCountParameter;
                    compSCAppConViewModel.CycleCountParameterID = eWarehouseCycleCountParameterID;
                    compSCAppConViewModel.EwarehousePutAwayShippingParameter = eWarehousePutAwayShippingParameter;
                    compSCAppConViewModel.putAwayShippingParameterID = eWarehousePutAwayShippingID;
                    compSCAppConViewModel.eWarehouseBranchTransferIssueParam = eWarehouseBranchTransferIssueParam;
                    compSCAppConViewModel.TransferIssueParameterID = eWarehouseBranchTransferIssueParamID;
                    compSCAppConViewModel.eWarehouseBranchTransferReceiptParam = eWarehouseBranchTransferReceiptParam;
                    compSCAppConViewModel.TransferReceiptParameterID = eWarehouseBranchTransferReceiptParamID;
                    compSCAppConViewModel.locationTransferEnabled = eWarehouseLocationTransferEnabled;
                    return compSCAppConViewModel;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// Returns one page of the user's service centers for Company, optionally narrowed to codes
        /// containing Prefix, with descriptions and the Selected flag filled in from CommonManager.
        /// </summary>
        public ServiceCenterList GetSCByUser(Dictionary<string, string> dictionary)
        {
            using (NLogger logger = new NLogger(dictionary["UserId"].ToString(), dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    ServiceCenterList serviceCenterList = new ServiceCenterList();
                    serviceCenterList.ServiceCenters = new List<WareHouseModel>();
                    LocalRepository localRepository = new LocalRepository(new ConnectionSetting().SetContext(dictionary["TenantCode"]));
                    List<MstCompanyAndServiceCenterDetail> objServiceCenters = new List<MstCompanyAndServiceCenterDetail>();
                    // Page size and sort direction come from the ScRecordCount and ScSortBy
                    // configuration entries; both are dereferenced later without a null check, so
                    // both entries are expected to exist.
                    var RecordCount = localRepository.GetAppConfigDetails("ScRecordCount", dictionary["TenantCode"].ToString());
                    var SortBy = localRepository.GetAppConfigDetails("ScSortBy", dictionary["TenantCode"].ToString());
                    // Prefix is read with the indexer and must be present; an empty value selects
                    // the unfiltered expression.
                    var Prefix = dictionary["Prefix"].ToString();
                    System.Linq.Expressions.Expression<Func<MstCompanyAndServiceCenterDetail, bool>> serCenterfilter;
                    if (string.IsNullOrEmpty(Prefix))
                    {
                        serCenterfilter = (u => u.IsDelete == false && u.UserId == (Convert.ToInt32(dictionary["UserId"])) && u.Company == dictionary["Company"]);
                    }
                    else
                    {
                        // Contains is a case-sensitive substring match in LINQ to Objects; its
                        // behaviour in the repository depends on how the expression is translated.
                        serCenterfilter = (u => u.IsDelete == false && u.UserId == (Convert.ToInt32(dictionary["UserId"])) && u.Company == dictionary["Company"] && u.ServiceCenter.Contains(Prefix));
                    }
                    // The repository sorts by ServiceCenter ascending before paging, which fixes
                    // the order of codes within a page.
                    SortExpression<MstCompanyAndServiceCenterDetail> exp = new SortExpression<MstCompanyAndServiceCenterDetail>(p => p.ServiceCenter, ListSortDirection.Ascending);
                    int total;
                    // PageNo is used as the page number. When it is exactly "0", a page size of 0
                    // is passed instead of ScRecordCount. The total count of matching rows comes
                    // back through the out parameter.
                    foreach (var wh in _repoCompServCentr.GetDistinct(dictionary["TenantCode"],exp, out total, serCenterfilter, Convert.ToInt32(dictionary["PageNo"]), dictionary["PageNo"] == "0" ? 0 : Convert.ToInt32(RecordCount.Value)))
                    {
                        WareHouseModel whModel = new WareHouseModel
                        {
                            Company = wh.Company,
                            WareHouse = wh.ServiceCenter,
                            DefaultWareHouse = wh.DefaultServiceCenter
                        };
                        serviceCenterList.ServiceCenters.Add(whModel);
                    }
                    // PageSize reports ScRecordCount even when PageNo "0" asked for a page size of
                    // 0.
                    serviceCenterList.TotalCount = total;
                    serviceCenterList.PageNo = Convert.ToInt32(dictionary["PageNo"]);
                    serviceCenterList.PageSize = Convert.ToInt32(RecordCount.Value);
                    string value = string.Empty;
                    if (serviceCenterList.ServiceCenters != null && serviceCenterList.ServiceCenters.Count() > 0)
                    {
                        // Quotes each code and doubles embedded single quotes, as in the other
                        // list builders.
                        value = "'" + string.Join("','", serviceCenterList.ServiceCenters.Select(m => m.WareHouse.Replace("'", "''")).ToList()) + "'";
                        // Add throws if the incoming dictionary already contains
                        // ServiceCenterList.
                        dictionary.Add("ServiceCenterList", value);
                        var ServiceCenters = new CommonManager().GetServiceCenterList(dictionary);
                        if (ServiceCenters != null && ServiceCenters.Count() > 0)
                        {
                            foreach (WareHouseModel item in serviceCenterList.ServiceCenters)
                            {
                                // Matches codes after trimming; codes unknown to CommonManager get
                                // an empty description.
                                var whList = ServiceCenters.Where(m => m.WareHouse.Trim() == item.WareHouse.Trim()).ToList();
                                item.WareHouseDesc = (whList.Count() > 0) ? whList[0].WareHouseDesc : string.Empty;
                                item.Selected = item.DefaultWareHouse.Trim().Equals(item.WareHouse.Trim());
                            }
                            // When ScSortBy, trimmed and lower-cased, equals "desc", the page is
                            // reordered with OrderBy on WareHouseDesc. Any other value keeps the
                            // ServiceCenter order from the query. The reorder applies only to this
                            // page, not across pages.
                            if (SortBy.Value.Trim().ToLower() == "desc")
                            {
                                serviceCenterList.ServiceCenters = serviceCenterList.ServiceCenters.OrderBy(x => x.WareHouseDesc).ToList();
                            }
                           
                        }
                    }

                    // When no rows match, the result has an empty list but still carries
                    // TotalCount, PageNo and PageSize.
                    return serviceCenterList;
                }
                catch (Exception ex)
                {

                    logger.logError(ex);
                    throw;
                }
            }
        }
    }
}
