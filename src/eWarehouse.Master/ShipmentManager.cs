/*
 * Looks up shipping data in a tenant's ERP database and hands confirmed shipment lines on to an
 * integrator. Each of the three lookup methods resolves the tenant, calls one stored procedure
 * with company, warehouse and filter parameters, and maps the rows of the first result table into
 * a model list; it returns an empty list when nothing comes back. ConfirmShipmentLines first
 * records the request as a transaction through TransactionsManager. When that call returns an
 * order number rather than an empty string, it sends the request on to a URL that the local
 * repository looks up. Every method logs exceptions through NLogger and rethrows them.
 */
using System.Data.Common;
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.ERP;
using eWarehouse.Data.Local;
using eWarehouse.Model.Application;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.MobileApp;
using eWarehouse.Model.Shipping;
using eWarehouse.Model.Transaction;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace eWarehouse.Master
{
    public class ShipmentManager
    {

        /// <summary>
        /// Used only by ConfirmShipmentLines, to store the transaction and get its order number
        /// before anything is posted.
        /// </summary>
        TransactionsManager transactionsManager = new TransactionsManager();
        /// <summary>
        /// Builds the tenant-specific local database context that the LocalRepository in
        /// ConfirmShipmentLines needs.
        /// </summary>
        ConnectionSetting cs = new ConnectionSetting();

        public List<PartCode> getPartCodes(string part, string warehouse, string company, string tenantCode)
        {
            // The logger records the method and its arguments, and the using block disposes it
            // after the method returns or rethrows.
            using (NLogger nLogger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), part, warehouse, company, tenantCode))
            {
                try
                {
                    TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);
                    List<PartCode> partCodes = new List<PartCode>();

                    // These lookups use the ERP database, not the local one that
                    // ConfirmShipmentLines uses.
                    DBHelper dBHelper = new DBHelper(tenantData, DBHelper.DatabaseType.ERP);
                    List<DbParameter> parameterList = new List<DbParameter>
                    {
                        dBHelper.GetParameter(DBParameter.Part, part),
                        dBHelper.GetParameter(DBParameter.Warehouse, warehouse),
                        dBHelper.GetParameter(DBParameter.Company, company)
                    };

                    using (DataSet partSet = dBHelper.GetDataSet(DBProperty.GetPartsForShipping, parameterList, CommandType.StoredProcedure))
                    {
                        // A null DataSet, a DataSet with no tables and a table with zero rows all
                        // fall through, so callers get an empty list and never null.
                        if (partSet != null && partSet.Tables.Count > 0 && partSet.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow row in partSet.Tables[0].Rows)
                            {
                                // Field<string> gives null for DBNull values. A column name that
                                // is missing from the procedure's output throws, and the error is
                                // logged and rethrown below.
                                partCodes.Add(new PartCode()
                                {
                                    Part = row.Field<string>("part"),
                                    Suffix = row.Field<string>("suffix"),
                                    Description = row.Field<string>("Description"),
                                    Item = row.Field<string>("Item")
                                });
                            }
                        }
                    }

                    return partCodes;
                }
                catch (Exception ex)
                {
                    nLogger.logError(ex);
                    // A bare throw keeps the original stack trace for the caller.
                    throw;
                }
            }
        }

        /// <summary>
        /// searchField and searchType go to SearchShipmentOrders unchanged, so their meaning is
        /// defined by that procedure.
        /// </summary>
        public List<ShipmentOrders> getShipmentOrders(string company, string warehouse, string searchField, string searchType, string tenantCode)
        {
            using (NLogger nLogger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), company, warehouse, searchField, searchType, tenantCode))
            {
                try
                {
                    TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);
                    List<ShipmentOrders> shipmentOrdersList = new List<ShipmentOrders>();

                    DBHelper dBHelper = new DBHelper(tenantData, DBHelper.DatabaseType.ERP);
                    List<DbParameter> parameterList = new List<DbParameter>
                    {
                        dBHelper.GetParameter(DBParameter.Company, company),
                        dBHelper.GetParameter(DBParameter.Warehouse, warehouse),
                        dBHelper.GetParameter(DBParameter.SearchField, searchField),
                        dBHelper.GetParameter(DBParameter.SearchType, searchType)
                    };

                    using (DataSet orderSet = dBHelper.GetDataSet(DBProperty.SearchShipmentOrders, parameterList, CommandType.StoredProcedure))
                    {
                        if (orderSet != null && orderSet.Tables.Count > 0 && orderSet.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow row in orderSet.Tables[0].Rows)
                            {
                                // Field<int>, Field<DateTime> and Field<double> throw
                                // InvalidCastException on DBNull or on a different column type.
                                // Set, OrderDate, TotalPartsPicked and Weight must therefore come
                                // back non-null and with exactly these types. The two numbers are
                                // turned into strings with the current culture, so a weight of
                                // 12.5 becomes "12,5" under a comma-decimal culture.
                                shipmentOrdersList.Add(new ShipmentOrders()
                                {
                                    OrderNo = row.Field<string>("OrderNo"),
                                    Set = row.Field<int>("Set"),
                                    Origin = row.Field<string>("Origin"),
                                    Customer = row.Field<string>("Customer"),
                                    OrderDate = row.Field<DateTime>("OrderDate"),
                                    TotalPartsPicked = row.Field<int>("TotalPartsPicked").ToString(),
                                    Weight = row.Field<double>("Weight").ToString(),
                                    WeightUnit = row.Field<string>("WeightUnit"),
                                });
                            }
                        }
                    }

                    return shipmentOrdersList;
                }
                catch (Exception ex)
                {
                    nLogger.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// set arrives as a string and is converted before the parameters are built. "3" becomes 3,
        /// null becomes 0, and "abc" throws FormatException, which is logged and rethrown.
        /// </summary>
        public List<ShipmentOrderDetails> getShipmentOrderDetails(string company, string warehouse, string orderNo, string set, string tenantCode)
        {
            using (NLogger nLogger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), company, warehouse, orderNo, set, tenantCode))
            {
                try
                {
                    TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);
                    List<ShipmentOrderDetails> shipmentOrderLineItems = new List<ShipmentOrderDetails>();

                    DBHelper dBHelper = new DBHelper(tenantData, DBHelper.DatabaseType.ERP);
                    List<DbParameter> parameterList = new List<DbParameter>
                    {
                        dBHelper.GetParameter(DBParameter.Company, company),
                        dBHelper.GetParameter(DBParameter.Warehouse, warehouse),
                        dBHelper.GetParameter(DBParameter.OrderNo, orderNo),
                        dBHelper.GetParameter(DBParameter.Set, Convert.ToInt32(set))
                    };

                    using (DataSet itemSet = dBHelper.GetDataSet(DBProperty.GetShipmentOrderDetails, parameterList, CommandType.StoredProcedure))
                    {
                        if (itemSet != null && itemSet.Tables.Count > 0 && itemSet.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow row in itemSet.Tables[0].Rows)
                            {
                                // Notes and ShipmentFlag are not read from the result, so every
                                // line starts with empty notes and a false flag whatever the
                                // procedure returns.
                                shipmentOrderLineItems.Add(new ShipmentOrderDetails()
                                {
                                    OrderNo = row.Field<string>("OrderNo"),
                                    Set = row.Field<int>("Set"),
                                    Item = row.Field<string>("Item"),
                                    BinLocation = row.Field<string>("BinLocation"),
                                    Lot = row.Field<string>("Lot"),
                                    PickedQty = row.Field<double>("PickedQty"),
                                    Position = row.Field<int>("Position"),
                                    ItemDescription = row.Field<string>("ItemDescription"),
                                    Unit = row.Field<string>("Unit"),
                                    UnitDesc = row.Field<string>("UnitDesc"),
                                    Notes = string.Empty,
                                    ShipmentFlag = false,
                                    SequenceNo = row.Field<int>("SequenceNo"),
                                    Part = row.Field<string>("Part"),
                                    Suffix = row.Field<string>("Suffix"),
                                    OrderType = row.Field<int>("OrderType"),
                                    RoundingFactor = row.Field<double>("RoundingFactor")
                                });                                
                            }
                        }
                    }

                    return shipmentOrderLineItems;
                }
                catch (Exception ex)
                {
                    nLogger.logError(ex);
                    throw;
                }
            }
        }

        public ConfirmShipmentLinesResponse ConfirmShipmentLines(ConfirmShipmentLinesRequest confirmShipmentLinesRequest)
        {
            ConfirmShipmentLinesResponse confirmShipmentLinesResponse = new ConfirmShipmentLinesResponse();
            // ApplicationData is dereferenced here, before the try block, so an exception at this
            // point is not logged by this method's catch.
            using (NLogger nLogger = new NLogger(string.Empty, confirmShipmentLinesRequest.ApplicationData.TenantCode, MethodBase.GetCurrentMethod(), confirmShipmentLinesRequest))
            {
                try
                {
                    LocalRepository _localRepository = new LocalRepository(cs.SetContext(confirmShipmentLinesRequest.ApplicationData.TenantCode));
                    Transaction transaction = new Transaction();
                    transaction.TransactionId = confirmShipmentLinesRequest.TransactionData.TransactionId;
                    transaction.TransactionTypeId = Convert.ToInt32(confirmShipmentLinesRequest.ApplicationData.TransactionTypeId);
                    transaction.UserId = Convert.ToInt32(confirmShipmentLinesRequest.ApplicationData.UserId);
                    transaction.Company = confirmShipmentLinesRequest.CompanyNo;
                    transaction.Warehouse = confirmShipmentLinesRequest.TransactionData.Warehouse;
                    // The stored JSON is the whole request, ApplicationData and TransactionData
                    // included. It is serialized before the order number is written into
                    // SELRODEXShipment, so the stored copy lacks that number.
                    transaction.TransactionData = JsonConvert.SerializeObject(confirmShipmentLinesRequest);
                    transaction.PartsCount = confirmShipmentLinesRequest.TransactionData.PartsCount;
                    transaction.CreatedBy = confirmShipmentLinesRequest.ApplicationUser;

                    // The returned order number decides the path: an empty string means no post is
                    // made and a failure message is returned.
                    string transactionOrderNo = transactionsManager.InsertUpdateTransaction(confirmShipmentLinesRequest.ApplicationData.TenantCode, transaction);
                    if (transactionOrderNo != string.Empty)
                    {
                        // The order number is set on the request before the JObject conversion, so
                        // the outgoing payload carries it.
                        confirmShipmentLinesRequest.SELRODEXShipment.TransactionOrderNo = transactionOrderNo;

                        JObject joRequest = JObject.FromObject(confirmShipmentLinesRequest);
                        // SelectToken returns the property's value, and Parent is the enclosing
                        // JProperty, so removing it drops the whole property. For example, a
                        // request with ApplicationData, TransactionData, CompanyNo and
                        // SELRODEXShipment is sent with only the last two.
                        joRequest.SelectToken("ApplicationData").Parent.Remove();
                        joRequest.SelectToken("TransactionData").Parent.Remove();
                        string requestPayload = JsonConvert.SerializeObject(joRequest);

                        // The target URL is looked up per tenant by the company number and the
                        // "Common" key.
                        string url = _localRepository.getCYRANIAUrl(confirmShipmentLinesRequest.CompanyNo.ToString(), "Common", confirmShipmentLinesRequest.ApplicationData.TenantCode).URL;

                        try
                        {
                            // IntegratorUrl is a static member, so it is assigned right before
                            // each post.
                            RestClientAPI.IntegratorUrl = url;
                            RestClientAPI.FireAndForget(requestPayload, string.Empty, true);
                        }
                        catch (Exception ex)
                        {
                            // An exception here is logged once by this catch and again by the
                            // outer catch, because the rethrow passes through both.
                            nLogger.logError(ex);
                            throw;
                        }

                        // The order number reaches the response only after the post call returns
                        // without throwing.
                        confirmShipmentLinesResponse.TransactionOrderNo = transactionOrderNo;
                    }
                    else
                    {
                        confirmShipmentLinesResponse.TransactionOrderNo = string.Empty;
                        // This path returns normally with a message key instead of throwing, so
                        // callers must check for an empty TransactionOrderNo.
                        confirmShipmentLinesResponse.Message = "SomethingWentWrong";
                    }
                }
                catch (Exception ex)
                {
                    nLogger.logError(ex);
                    throw;
                }
            }

            // The response is returned after the using block, so the logger has already been
            // disposed.
            return confirmShipmentLinesResponse;
        }

    }
}
