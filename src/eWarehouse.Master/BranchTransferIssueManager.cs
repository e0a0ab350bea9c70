/*
 * Supports issuing stock on branch transfers. Three read methods query the ERP database through
 * stored procedures and turn the first result table into model lists. A confirm method saves the
 * request as a local transaction and forwards it to an integrator URL. Each read method resolves
 * tenant data from the tenant code, builds a DBHelper for the ERP database, binds its arguments as
 * parameters and maps each row by column name. Every method runs inside an NLogger scope that logs
 * any exception and then rethrows it to the caller.
 */
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Model.Application;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.Transaction;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using static eWarehouse.Data.Common.DBHelper;

namespace eWarehouse.Master
{
    public class BranchTransferIssueManager
    {
        /// <summary>
        /// Used only when confirming lines, to build the tenant's local repository context that
        /// supplies the integrator URL.
        /// </summary>
        ConnectionSetting cs = new ConnectionSetting();
        /// <summary>
        /// Shared by all calls on this instance; it stores the transaction record and returns the
        /// transaction order number that decides the confirm path.
        /// </summary>
        TransactionsManager transactionsManager = new TransactionsManager();
        /// <summary>
        /// Runs GetPartsForBranchTransferIssue with part, warehouse and company, and maps the part,
        /// suffix, Description and Item columns of each row into a PartCode.
        /// </summary>
        public List<PartCode> getPartCodes(string part, string warehouse, string company, string tenantCode)
        {
            // The method and its arguments go to the logger, and the using block disposes it
            // whether the method returns or throws.
            using (NLogger nlogger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), part, warehouse, company, tenantCode))
            {
                try
                {
                    TenantData tenantData = new Data.Common.TenantHelper().GetTenantData(tenantCode);
                    List<PartCode> partCodes = new List<PartCode>();
                    DBHelper dbHelper = new Data.Common.DBHelper(tenantData, DatabaseType.ERP);
                    List<System.Data.Common.DbParameter> dbParameters = new List<System.Data.Common.DbParameter>
                    {
                        dbHelper.GetParameter(Data.ERP.DBParameter.Part, part),
                        dbHelper.GetParameter(Data.ERP.DBParameter.Warehouse, warehouse),
                        dbHelper.GetParameter(Data.ERP.DBParameter.Company, company)
                    };
                    using (DataSet ds = dbHelper.GetDataSet(Data.ERP.DBProperty.GetPartsForBranchTransferIssue, dbParameters, CommandType.StoredProcedure))
                    {
                        // A null DataSet, a DataSet with no tables, or a first table with no rows
                        // all produce an empty list rather than null. Only the first table is
                        // read.
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                // Field<string> gives null for a DBNull column, so missing text
                                // values reach the model as null.
                                partCodes.Add(new PartCode
                                {
                                    Part = dr.Field<string>("part"),
                                    Suffix = dr.Field<string>("suffix"),
                                    Description = dr.Field<string>("Description"),
                                    Item = dr.Field<string>("Item")
                                });
                            }
                        }
                    }
                    return partCodes;
                }
                catch (Exception ex)
                {
                    nlogger.logError(ex);
                    // A bare throw keeps the original exception and stack trace for the caller
                    // after it has been logged.
                    throw;
                }
            }
        }
        /// <summary>
        /// Passes searchField and searchType unchanged to SearchBranchTransferIssueOrders, so how
        /// matching is done is left to the stored procedure.
        /// </summary>
        public List<BranchTransferIssueOrders> getBranchTransferIssueOrders(string company, string warehouse, string searchField, string searchType, string tenantCode)
        {
            using (NLogger nlogger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), company, warehouse, searchField, searchType, tenantCode))
            {
                try
                {
                    TenantData tenantData = new Data.Common.TenantHelper().GetTenantData(tenantCode);
                    List<BranchTransferIssueOrders> branchTransferIssueOrders = new List<BranchTransferIssueOrders>();
                    DBHelper dbHelper = new Data.Common.DBHelper(tenantData, DatabaseType.ERP);
                    List<System.Data.Common.DbParameter> dbParameters = new List<System.Data.Common.DbParameter>
                    {
                        dbHelper.GetParameter(Data.ERP.DBParameter.Company, company),
                        dbHelper.GetParameter(Data.ERP.DBParameter.Warehouse, warehouse),
                        dbHelper.GetParameter(Data.ERP.DBParameter.SearchField, searchField),
                        dbHelper.GetParameter(Data.ERP.DBParameter.SearchType, searchType)
                    };
                    using (DataSet ds = dbHelper.GetDataSet(Data.ERP.DBProperty.SearchBranchTransferIssueOrders, dbParameters, CommandType.StoredProcedure))
                    {
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                // Origin, TotalPartsPicked and Weight are converted to text with
                                // the current culture, so a weight of 12.5 may read "12.5" or
                                // "12,5". The non-nullable Field calls throw InvalidCastException
                                // on DBNull, and that exception is logged and rethrown.
                                branchTransferIssueOrders.Add(new BranchTransferIssueOrders
                                {
                                    OrderNo = dr.Field<string>("OrderNo"),
                                    Set = dr.Field<int>("Set"),
                                    Origin = dr.Field<int>("Origin").ToString(),
                                    Customer = dr.Field<string>("Customer"),
                                    OrderDate = dr.Field<DateTime>("OrderDate"),
                                    TotalPartsPicked = dr.Field<int>("TotalPartsPicked").ToString(),
                                    Weight = dr.Field<double>("Weight").ToString(),
                                    WeightUnit = dr.Field<string>("WeightUnit")
                                });
                            }
                        }
                    }
                    return branchTransferIssueOrders;
                }
                catch (Exception ex)
                {
                    nlogger.logError(ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// Loads the picked lines of one order set. The set number arrives as text and is converted
        /// before binding.
        /// </summary>
        public List<BranchTransferIssueOrderDetails> getBranchTransferIssueOrderDetails(string company, string warehouse, string orderNo, string set, string tenantCode)
        {
            using (NLogger nlogger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), company, warehouse, orderNo, set, tenantCode))
            {
                try
                {
                    TenantData tenantData = new Data.Common.TenantHelper().GetTenantData(tenantCode);
                    List<BranchTransferIssueOrderDetails> branchTransferIssueOrdersDetails = new List<BranchTransferIssueOrderDetails>();
                    DBHelper dbHelper = new Data.Common.DBHelper(tenantData, DatabaseType.ERP);
                    // Convert.ToInt32 turns a null set into 0 and throws FormatException on
                    // non-numeric text such as "A1". Because this happens inside the try, the
                    // exception is logged.
                    List<System.Data.Common.DbParameter> dbParameters = new List<System.Data.Common.DbParameter>
                    {
                        dbHelper.GetParameter(Data.ERP.DBParameter.Company, company),
        dbHelper.GetParameter(Data.ERP.DBParameter.Warehouse, warehouse),
        dbHelper.GetParameter(Data.ERP.DBParameter.OrderNo, orderNo),
        dbHelper.GetParameter(Data.ERP.DBParameter.Set, Convert.ToInt32(set))
                    };
                    using (DataSet ds = dbHelper.GetDataSet(Data.ERP.DBProperty.GetBranchTransferIssueOrderDetails, dbParameters, CommandType.StoredProcedure))
                    {
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                // Notes and ShipmentFlag are not read from the row. Every line
                                // starts with empty notes and a false flag.
                                branchTransferIssueOrdersDetails.Add(new BranchTransferIssueOrderDetails
                                {
                                    OrderNo = dr.Field<string>("OrderNo"),
                                    Set = dr.Field<int>("Set"),
                                    Item = dr.Field<string>("Item"),
                                    BinLocation = dr.Field<string>("BinLocation"),
                                    Lot = dr.Field<string>("Lot"),
                                    PickedQty = dr.Field<double>("PickedQty"),
                                    Position = dr.Field<int>("Position"),
                                    ItemDescription = dr.Field<string>("ItemDescription"),
                                    Unit = dr.Field<string>("Unit"),
                                    UnitDesc = dr.Field<string>("UnitDesc"),
                                    Notes = string.Empty,
                                    ShipmentFlag = false,
                                    SequenceNo = dr.Field<int>("SequenceNo"),
                                    Part = dr.Field<string>("Part"),
                                    Suffix = dr.Field<string>("Suffix"),
                                    OrderType = dr.Field<int>("OrderType"),
                                    RoundingFactor = dr.Field<double>("RoundingFactor"),
                                    ToWarehouse = dr.Field<string>("ToWarehouse")
                                });
                            }
                        }
                    }
                    return branchTransferIssueOrdersDetails;
                }
                catch (Exception ex)
                {
                    nlogger.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Records the confirmation as a transaction first. Only when that returns an order number
        /// does it strip the application and transaction sections from a JSON copy of the request
        /// and post the copy to the company's integrator URL.
        /// </summary>
        public ConfirmBranchTransferIssueLinesResponse ConfirmBranchTransferIssueLines(ConfirmBranchTransferIssueLinesRequest confirmBranchTransferIssueLinesRequest)
        {
            // Created outside the try so the same object is returned after either branch below.
            ConfirmBranchTransferIssueLinesResponse confirmBranchTransferIssueLinesResponse = new ConfirmBranchTransferIssueLinesResponse();
            // The request's ApplicationData is read here, before the try, so a request without it
            // fails without being logged by this method.
            using (NLogger nlogger = new NLogger(string.Empty, confirmBranchTransferIssueLinesRequest.ApplicationData.TenantCode, MethodBase.GetCurrentMethod(), confirmBranchTransferIssueLinesRequest))
            {
                try
                {
                    // Uses the tenant-specific context from the shared ConnectionSetting. Here it
                    // serves only the URL lookup further down.
                    LocalRepository localRepository = new LocalRepository(cs.SetContext(confirmBranchTransferIssueLinesRequest.ApplicationData.TenantCode));
                    Transaction transaction = new Transaction();
                    transaction.TransactionId = confirmBranchTransferIssueLinesRequest.TransactionData.TransactionId;
                    // TransactionTypeId and UserId are converted with Convert.ToInt32, so
                    // non-numeric text throws and goes to the catch below.
                    transaction.TransactionTypeId = Convert.ToInt32(confirmBranchTransferIssueLinesRequest.ApplicationData.TransactionTypeId);
                    transaction.UserId = Convert.ToInt32(confirmBranchTransferIssueLinesRequest.ApplicationData.UserId);
                    transaction.Company = confirmBranchTransferIssueLinesRequest.CompanyNo;
                    transaction.Warehouse = confirmBranchTransferIssueLinesRequest.TransactionData.Warehouse;
                    // The stored copy is serialized before TransactionOrderNo is set on
                    // BCIShipment, so it still holds the ApplicationData and TransactionData
                    // sections and no order number.
                    transaction.TransactionData = JsonConvert.SerializeObject(confirmBranchTransferIssueLinesRequest);
                    transaction.PartsCount = confirmBranchTransferIssueLinesRequest.TransactionData.PartsCount;
                    transaction.CreatedBy = confirmBranchTransferIssueLinesRequest.ApplicationUser;
                    // An empty result selects the failure branch below. Any other value becomes
                    // the order number for this confirmation.
                    var transactionOrderNo = transactionsManager.InsertUpdateTransaction(confirmBranchTransferIssueLinesRequest.ApplicationData.TenantCode, transaction);
                    if (transactionOrderNo != string.Empty)
                    {
                        // Set before the JObject copy is made, so the forwarded payload carries
                        // the transaction order number.
                        confirmBranchTransferIssueLinesRequest.BCIShipment.TransactionOrderNo = transactionOrderNo;
                        JObject jo = JObject.FromObject(confirmBranchTransferIssueLinesRequest);
                        // The parent of each selected token is its JProperty, so removing it drops
                        // both key and value from the JSON copy while the request object keeps
                        // them.
                        jo.SelectToken("ApplicationData").Parent.Remove();
                        jo.SelectToken("TransactionData").Parent.Remove();
                        string json = JsonConvert.SerializeObject(jo);
                        // The URL is looked up by company number with the "Common" key for this
                        // tenant.
                        string url = localRepository.getBDEUrl(confirmBranchTransferIssueLinesRequest.CompanyNo.ToString(), "Common", confirmBranchTransferIssueLinesRequest.ApplicationData.TenantCode).URL;
                        try
                        {
                            // IntegratorUrl is a static setting on RestClientAPI, assigned here
                            // right before FireAndForget uses it.
                            RestClientAPI.IntegratorUrl = url;
                            RestClientAPI.FireAndForget(json, string.Empty, true);
                        }
                        catch (Exception)
                        {
                            // Rethrowing unchanged sends the failure to the outer catch, where it
                            // is logged. In that case the response never gets the order number,
                            // even though the transaction is already saved.
                            throw;
                        }
                        // The order number reaches the response only after the forward call has
                        // returned without throwing.
                        confirmBranchTransferIssueLinesResponse.TransactionOrderNo = transactionOrderNo;
                    }
                    else
                    {
                        // No JSON is forwarded on this path. The caller sees an empty order number
                        // and the message key "SomethingWentWrong".
                        confirmBranchTransferIssueLinesResponse.TransactionOrderNo = string.Empty;
                        confirmBranchTransferIssueLinesResponse.Message = "SomethingWentWrong";
                    }                    
                }
                catch (Exception ex)
                {
                    nlogger.logError(ex);
                    throw;
                }
                // Reached only when nothing threw, since both catch blocks rethrow.
                return confirmBranchTransferIssueLinesResponse;
            }
        }
    }
}
