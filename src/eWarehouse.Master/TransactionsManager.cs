/*
 * Reads and records warehouse transactions for one tenant through stored procedures, and builds
 * the failure details and dashboard counts shown for them. Every public method looks up the
 * tenant's data by its code and opens a DBHelper for SQL Server (transaction history, failures and
 * inserts) or Oracle (the in-progress check and dashboard counts). It fills parameters mostly from
 * a string dictionary and maps the returned tables or reader rows onto model objects.
 * RefreshInProgressTransactions chains the two databases: it lists in-progress order numbers, asks
 * the Oracle procedure which succeeded or failed, then writes that outcome back and returns the
 * refreshed page. Each method opens an NLogger for its call, logs any exception and rethrows it
 * unchanged.
 */
using Newtonsoft.Json;
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.ERP;
using eWarehouse.Data.Local;
using eWarehouse.Model.Application;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.Transaction;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace eWarehouse.Master
{
    /// <summary>
    /// Keeps no per-call state on the instance: each method builds its own DBHelper and parameter
    /// list from its arguments. The cs field is the only member shared between calls.
    /// </summary>
    public class TransactionsManager
    {
        /// <summary>
        /// Used only by GetDashboardData, which passes the tenant code to SetContext to build the
        /// LocalRepository that supplies transaction type names.
        /// </summary>
        ConnectionSetting cs = new ConnectionSetting();
        /// <summary>
        /// Returns one page of a user's transaction history. The dictionary must hold UserId,
        /// TenantCode, Company, Warehouse, TransactionTypeId, PageIndex, PageSize, FromDate, ToDate
        /// and FilterValue. A missing key read inside the try, or numeric or date text that Convert
        /// cannot parse, throws and is logged and rethrown by the catch below. UserId and
        /// TenantCode are read earlier, while the logger is built, so their absence throws before
        /// any logging. An empty result gives an empty list, not null.
        /// </summary>
        public List<TransactionHistory> GetTransactionsHistory(Dictionary<string, string> dictionary)
        {
            // The logger is created before the try, so it is in scope for the catch and is
            // disposed when the using block ends, whether the method returns or rethrows.
            using (NLogger logger = new NLogger(dictionary["UserId"].ToString(), dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    // Starts empty so the method returns an empty list rather than null when the
                    // procedure gives no table or no rows.
                    List<TransactionHistory> lstTransactionHistory = new List<TransactionHistory>();

                    // Built from the tenant data found by TenantCode with the SQL Server type;
                    // RefreshInProgressTransactions runs this same history procedure through the
                    // same kind of helper.
                    DBHelper dbHelper = new DBHelper(new TenantHelper().GetTenantData(dictionary["TenantCode"]), DBHelper.DatabaseType.SqlServer);

                    // Integer and date values are converted here: TransactionTypeId "2" becomes 2,
                    // and FromDate and ToDate are parsed by Convert.ToDateTime under the current
                    // culture. PageIndex and PageSize are passed through as parsed, with no range
                    // check in this method.
                    List<DbParameter> lstDbParameters = new List<DbParameter> {
                    dbHelper.GetParameter(DBParameterLocal.Company, dictionary["Company"]),
                    dbHelper.GetParameter(DBParameterLocal.Warehouse, dictionary["Warehouse"]),
                    dbHelper.GetParameter(DBParameterLocal.UserId, dictionary["UserId"]),
                    dbHelper.GetParameter(DBParameterLocal.TransactionTypeId, Convert.ToInt32(dictionary["TransactionTypeId"])),
                    dbHelper.GetParameter(DBParameterLocal.PageIndex, Convert.ToInt32(dictionary["PageIndex"])),
                    dbHelper.GetParameter(DBParameterLocal.PageSize, Convert.ToInt32(dictionary["PageSize"])),
                    dbHelper.GetParameter(DBParameterLocal.FromDate, Convert.ToDateTime(dictionary["FromDate"])),
                    dbHelper.GetParameter(DBParameterLocal.ToDate, Convert.ToDateTime(dictionary["ToDate"]))};

                    // An empty FilterValue is sent as DBNull.Value instead of an empty string. For
                    // example, "" sends NULL while "ABC" sends "ABC".
                    lstDbParameters.Add(dbHelper.GetParameter(DBParameterLocal.FilterValue,
                        (dictionary["FilterValue"] != "" ? dictionary["FilterValue"] : DBNull.Value)));

                    // The dataset is disposed when this block ends, after ToList has already
                    // copied every row into TransactionHistory objects.
                    using (DataSet ds = dbHelper.GetDataSet(DBPropertyLocal.GetTransactionHistory, lstDbParameters, CommandType.StoredProcedure))
                    {
                        // Both checks guard the indexing below: a null dataset, a dataset with no
                        // tables or an empty first table all leave the list empty.
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                // Each row becomes one TransactionHistory, in result order.
                                // Integer columns go through Convert.ToInt32, so a DBNull there
                                // throws InvalidCastException. Field<string> turns DBNull into
                                // null, while Field<DateTime> and Field<bool> throw on DBNull.
                                // TotalRecords is filled from the PartsCount column.
                                lstTransactionHistory = ds.Tables[0].AsEnumerable().Select(row => new TransactionHistory
                                {
                                    RowNum = Convert.ToInt32(row["RowNum"]),
                                    TransactionId = Convert.ToInt32(row["TransactionId"]),
                                    ParentTransactionId = Convert.ToInt32(row["ParentTransactionId"]),
                                    TransactionTypeId = Convert.ToInt32(row["TransactionTypeId"]),
                                    Company = Convert.ToInt32(row["Company"]),
                                    Warehouse = row.Field<string>("Warehouse"),
                                    UserId = Convert.ToInt32(row["UserId"]),
                                    TotalRecords = Convert.ToInt32(row["PartsCount"]),
                                    SuccessCount = Convert.ToInt32(row["SuccessCount"]),
                                    FailureCount = Convert.ToInt32(row["FailureCount"]),
                                    TransactionOrderNo = row.Field<string>("TransactionOrderNo"),
                                    TransactionDate = row.Field<DateTime>("TransactionDate"),
                                    ParentTrnOrderNo = row.Field<string>("ParentTrnOrderNo"),
                                    ChildTrnOrderNo = row.Field<string>("ChildTrnOrderNo"),
                                    AllowRetryFlag = row.Field<bool>("AllowRetryFlag"),
                                    TransactionStatus = row.Field<string>("TransactionStatus"),
                                    AllowRefreshTransactions = row.Field<bool>("AllowRefreshTransactions")
                                }).ToList();

                            }
                        }
                    }
                    return lstTransactionHistory;

                }
                catch (Exception ex)
                {
                    // Logs through the logger built for this call, then the bare throw rethrows
                    // the same exception with its original stack trace.
                    logger.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Brings in-progress transactions up to date from the Oracle side and returns the
        /// refreshed history page. It needs the same dictionary keys as GetTransactionsHistory: the
        /// first query ignores the caller's paging, dates and filter, but the later update uses
        /// them. It returns an empty list when no in-progress row has an order number or when no
        /// successful rows come back.
        /// </summary>
        public List<TransactionHistory> RefreshInProgressTransactions(Dictionary<string, string> dictionary)
        {
            using (NLogger logger = new NLogger(dictionary["UserId"].ToString(), dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    List<TransactionHistory> lstTransactionHistory = new List<TransactionHistory>();
                    // Stays empty unless the first query returns rows with order numbers, and the
                    // Oracle call is skipped while it is empty.
                    string strTransactionNos = string.Empty;
                    TenantData tenantData = new TenantHelper().GetTenantData(dictionary["TenantCode"]);

                    // Both helpers share one tenant data object: the SQL Server one runs the two
                    // history procedures and the Oracle one runs the in-progress check.
                    DBHelper dbHelperMaster = new DBHelper(tenantData, DBHelper.DatabaseType.SqlServer);
                    DBHelper dbHelperERP = new DBHelper(tenantData, DBHelper.DatabaseType.Oracle);

                    // Fixed values replace the caller's choices: page 1 with size 999, NULL dates
                    // and the filter "InProgress". The list is therefore not limited by the page
                    // or date range the caller is viewing, and at most one page of 999 rows is
                    // requested.
                    List<DbParameter> lstDbParameters = new List<DbParameter> {
                    dbHelperMaster.GetParameter(DBParameterLocal.Company, dictionary["Company"]),
                    dbHelperMaster.GetParameter(DBParameterLocal.Warehouse, dictionary["Warehouse"]),
                    dbHelperMaster.GetParameter(DBParameterLocal.UserId, dictionary["UserId"]),
                    dbHelperMaster.GetParameter(DBParameterLocal.TransactionTypeId, Convert.ToInt32(dictionary["TransactionTypeId"])),
                    dbHelperMaster.GetParameter(DBParameterLocal.PageIndex, 1),
                    dbHelperMaster.GetParameter(DBParameterLocal.PageSize, 999),
                    dbHelperMaster.GetParameter(DBParameterLocal.FromDate, DBNull.Value),
                    dbHelperMaster.GetParameter(DBParameterLocal.ToDate, DBNull.Value),
                    dbHelperMaster.GetParameter(DBParameterLocal.FilterValue, "InProgress")};

                    // Same procedure as GetTransactionsHistory, read here only for its
                    // TransactionOrderNo column.
                    using (DataSet dsTransaction = dbHelperMaster.GetDataSet(DBPropertyLocal.GetTransactionHistory, lstDbParameters, CommandType.StoredProcedure))
                    {
                        if (dsTransaction != null && dsTransaction.Tables.Count > 0)
                        {
                            if (dsTransaction.Tables[0].Rows.Count > 0)
                            {
                                // Rows whose TransactionOrderNo is null are dropped and the rest
                                // are joined with commas and no spaces. For example, order numbers
                                // "T1", null and "T3" give "T1,T3". If every one is null, the
                                // joined string is empty and the Oracle step is skipped.
                                strTransactionNos = string.Join(",", dsTransaction.Tables[0].AsEnumerable().Where(x => x.Field<string>("TransactionOrderNo") != null).Select(a => a.Field<string>("TransactionOrderNo")));
                            }
                        }
                    }

                    // Without order numbers there is nothing to check, so the method falls through
                    // and returns the empty list built above.
                    if (strTransactionNos != string.Empty)
                    {
                        // The Oracle procedure receives the company, all collected order numbers
                        // as one comma-separated string, and the transaction type.
                        List<DbParameter> lstDbParametersERP = new List<DbParameter> {
                        dbHelperERP.GetParameter(DBParameter.Company, dictionary["Company"]),
                        dbHelperERP.GetParameter(DBParameter.TransactionNos, strTransactionNos),
                        dbHelperERP.GetParameter(DBParameter.TransactionTypeId, Convert.ToInt32(dictionary["TransactionTypeId"]))};

                        // These stay null unless the matching result table has rows. A null value
                        // keeps that outcome out of the update call below.
                        DataTable dtSuccessTransactions = null;
                        DataTable dtFailedTransactions = null;

                        // The first returned table is taken as succeeded transactions and the
                        // second as failed ones. Tables[1] is read whenever any table exists, so
                        // the procedure must return both tables together.
                        using (DataSet dsTransactions = dbHelperERP.GetDataTables(DBProperty.CheckGetInProgressTransactions, lstDbParametersERP, CommandType.StoredProcedure))
                        {
                            if (dsTransactions != null && dsTransactions.Tables.Count > 0)
                            {
                                if (dsTransactions.Tables[0].Rows.Count > 0)
                                {
                                    dtSuccessTransactions = dsTransactions.Tables[0];
                                }
                                if (dsTransactions.Tables[1].Rows.Count > 0)
                                {
                                    dtFailedTransactions = dsTransactions.Tables[1];
                                }
                            }
                        }

                        // The write-back runs only when at least one transaction succeeded. When
                        // only failures come back, the failed table is not sent and the method
                        // returns an empty list.
                        if (dtSuccessTransactions != null)
                        {
                            // The succeeded rows are passed whole as a DataTable parameter value.
                            // Unlike the first query, this call uses the caller's PageIndex,
                            // PageSize, FromDate, ToDate and FilterValue, so those keys must be
                            // present and parseable.
                            List<DbParameter> lstDbParametersRefresh = new List<DbParameter> {
                            dbHelperMaster.GetParameter(DBParameterLocal.usrTrnTransaction, dtSuccessTransactions),
                            dbHelperMaster.GetParameter(DBParameterLocal.Company, dictionary["Company"]),
                            dbHelperMaster.GetParameter(DBParameterLocal.Warehouse, dictionary["Warehouse"]),
                            dbHelperMaster.GetParameter(DBParameterLocal.UserId, dictionary["UserId"]),
                            dbHelperMaster.GetParameter(DBParameterLocal.TransactionTypeId, Convert.ToInt32(dictionary["TransactionTypeId"])),
                            dbHelperMaster.GetParameter(DBParameterLocal.PageIndex, Convert.ToInt32(dictionary["PageIndex"])),
                            dbHelperMaster.GetParameter(DBParameterLocal.PageSize, Convert.ToInt32(dictionary["PageSize"])),
                            dbHelperMaster.GetParameter(DBParameterLocal.FromDate, Convert.ToDateTime(dictionary["FromDate"])),
                            dbHelperMaster.GetParameter(DBParameterLocal.ToDate, Convert.ToDateTime(dictionary["ToDate"]))};

                            lstDbParametersRefresh.Add(dbHelperMaster.GetParameter(DBParameterLocal.FilterValue,
                                (dictionary["FilterValue"] != "" ? dictionary["FilterValue"] : DBNull.Value)));

                            // The failed table is appended only when it has rows. For an
                            // all-success refresh the parameter is left out entirely rather than
                            // sent empty.
                            if(dtFailedTransactions != null)
                            {
                                lstDbParametersRefresh.Add(dbHelperMaster.GetParameter(DBParameterLocal.usrTrnFailedTransactions,
                                    dtFailedTransactions));
                            }

                            // Rows come back in the same shape as GetTransactionsHistory reads
                            // them. The mapping below matches that method column for column, and
                            // both must change together if the columns change.
                            using (DataSet ds = dbHelperMaster.GetDataSet(DBPropertyLocal.UpdateRefreshedTransactions, lstDbParametersRefresh, CommandType.StoredProcedure))
                            {
                                if (ds != null && ds.Tables.Count > 0)
                                {
                                    if (ds.Tables[0].Rows.Count > 0)
                                    {
                                        // Replaces the empty list only when the update returns
                                        // rows; a null dataset or an empty first table leaves the
                                        // result empty.
                                        lstTransactionHistory = ds.Tables[0].AsEnumerable().Select(row => new TransactionHistory
                                        {
                                            RowNum = Convert.ToInt32(row["RowNum"]),
                                            TransactionId = Convert.ToInt32(row["TransactionId"]),
                                            ParentTransactionId = Convert.ToInt32(row["ParentTransactionId"]),
                                            TransactionTypeId = Convert.ToInt32(row["TransactionTypeId"]),
                                            Company = Convert.ToInt32(row["Company"]),
                                            Warehouse = row.Field<string>("Warehouse"),
                                            UserId = Convert.ToInt32(row["UserId"]),
                                            TotalRecords = Convert.ToInt32(row["PartsCount"]),
                                            SuccessCount = Convert.ToInt32(row["SuccessCount"]),
                                            FailureCount = Convert.ToInt32(row["FailureCount"]),
                                            TransactionOrderNo = row.Field<string>("TransactionOrderNo"),
                                            TransactionDate = row.Field<DateTime>("TransactionDate"),
                                            ParentTrnOrderNo = row.Field<string>("ParentTrnOrderNo"),
                                            ChildTrnOrderNo = row.Field<string>("ChildTrnOrderNo"),
                                            AllowRetryFlag = row.Field<bool>("AllowRetryFlag"),
                                            TransactionStatus = row.Field<string>("TransactionStatus"),
                                            AllowRefreshTransactions = row.Field<bool>("AllowRefreshTransactions")
                                        }).ToList();
                                    }
                                }
                            }
                        }
                    }
                    // Every path through the try reaches here with either the mapped rows or the
                    // empty list created at the start.
                    return lstTransactionHistory;

                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Rebuilds the failed lines of one stored transaction for display. The first result table
        /// gives the transaction type, the order number and the original request saved as JSON. The
        /// second table lists each failed part with its error text. The JSON is deserialized into
        /// the request class for that type, and each failed part is joined back to its request
        /// lines with the error message added.
        /// </summary>
        public FailedTransactionDetails GetFailedTransactionDetails(Dictionary<string, string> dictionary)
        {
            // The logger gets an empty user id, so only TenantCode and TransactionId are needed
            // from the dictionary.
            using (NLogger logger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    // TransactionId is set before any query, so the caller gets an object carrying
                    // it even when nothing is found. Every line list stays null except the one for
                    // the matched type.
                    FailedTransactionDetails failedTransactionDetails = new FailedTransactionDetails();
                    failedTransactionDetails.TransactionId = Convert.ToInt32(dictionary["TransactionId"]);

                    TenantData tenantData = new TenantHelper().GetTenantData(dictionary["TenantCode"]);

                    DBHelper dbHelper = new DBHelper(tenantData, DBHelper.DatabaseType.SqlServer);

                    List<DbParameter> lstDbParameters = new List<DbParameter> {
                    dbHelper.GetParameter(DBParameterLocal.TransactionId, Convert.ToInt32(dictionary["TransactionId"]))};

                    // Whenever the first table has a row, a second table is required, because
                    // every branch below reads Tables[1] without checking the table count.
                    using (DataSet ds = dbHelper.GetDataTables(DBPropertyLocal.GetFailedTransactionDetails,
                        lstDbParameters, CommandType.StoredProcedure))
                    {
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            // Stays 0 when there is no header row, which matches none of the
                            // branches, so the result keeps only TransactionId.
                            int intTransactionTypeId = 0;
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                // The value goes through its string form, so a DBNull here becomes
                                // an empty string, which Convert.ToInt32 rejects with
                                // FormatException.
                                intTransactionTypeId = Convert.ToInt32(ds.Tables[0].Rows[0]["TransactionTypeId"].ToString());
                                failedTransactionDetails.TransactionOrderNo = ds.Tables[0].Rows[0]["TransactionOrderNo"].ToString();

                                // Each type id picks both the request class used to read
                                // TransactionData and the list on FailedTransactionDetails that
                                // gets filled. Ids other than 1 to 6 leave every list null and
                                // FailedCount at its default.
                                if (intTransactionTypeId == 1)
                                {
                                    failedTransactionDetails.ReceiptLines = new List<ReceiptLines>();

                                    // TransactionData must hold JSON in the
                                    // ConfirmReceiptLinesRequest shape. Json.NET throws on text it
                                    // cannot parse, and that exception is logged and rethrown by
                                    // the catch.
                                    ConfirmReceiptLinesRequest confirmReceiptLinesRequest = JsonConvert.DeserializeObject<ConfirmReceiptLinesRequest>(
                                        ds.Tables[0].Rows[0]["TransactionData"].ToString());

                                    if(ds.Tables[1].Rows.Count > 0)
                                    {
                                        // Failed rows form the outer loop and request lines the
                                        // inner one. Output therefore follows the order of the
                                        // failed rows, and a part that appears on several request
                                        // lines yields one entry per matching line.
                                        foreach (DataRow row in ds.Tables[1].Rows)
                                        {
                                            foreach (ReceiptLinesReq receiptLine in confirmReceiptLinesRequest.BCIReceipt.ReceiptLines)
                                            {
                                                // Part numbers match after both sides are trimmed
                                                // and lower-cased. For example, a failed row " ab-1"
                                                // matches request lines "AB-1" and "ab-1 " and adds
                                                // two entries, while a failed row "X9" with no
                                                // request line adds none.
                                                if (receiptLine.Part.Trim().ToLower() == row["Part"].ToString().Trim().ToLower())
                                                {
                                                    // Every field except ErrorMessage is copied from the
                                                    // request line; the error text comes from the failed
                                                    // row, and FinalReceipt is converted with
                                                    // Convert.ToBoolean.
                                                    failedTransactionDetails.ReceiptLines.Add(new ReceiptLines
                                                    {
                                                        ReceiptNo = receiptLine.ReceiptNo,
                                                        OrderNo = receiptLine.OrderNo,
                                                        Part = receiptLine.Part,
                                                        Description = receiptLine.Description,
                                                        ReceiptQty = receiptLine.ReceiptQty,
                                                        PlannedQty = receiptLine.PlannedQty,
                                                        BalanceQty = receiptLine.BalanceQty,
                                                        ReceiptUnit = receiptLine.ReceiptUnit,
                                                        ReceiptUnitDesc = receiptLine.ReceiptUnitDesc,
                                                        BinLocation = receiptLine.BinLocation,
                                                        FinalReceipt = Convert.ToBoolean(receiptLine.FinalReceipt),
                                                        ErrorMessage = row["ErrrorMessage"].ToString(),
                                                        RoundingFactor = receiptLine.RoundingFactor,
                                                        SupplierOrderNo = receiptLine.SupplierOrderNo
                                                    });
                                                }
                                            }
                                        }
                                    }
                                    // FailedCount is the number of failed rows, not the number of
                                    // lines added. In the example above, if only " ab-1" failed,
                                    // two lines are listed but FailedCount is 1.
                                    failedTransactionDetails.FailedCount = ds.Tables[1].Rows.Count;
                                }
                                else if (intTransactionTypeId == 2)
                                {
                                    // Type 2 follows the same pattern: the saved JSON is read as a
                                    // ProcessCycleCountOrderLinesRequest and its
                                    // CycleCountOrderLines are matched to the failed parts.
                                    failedTransactionDetails.CycleCountLines = new List<CycleCountLines>();

                                    ProcessCycleCountOrderLinesRequest processCycleCountOrderLinesRequest = JsonConvert.DeserializeObject<ProcessCycleCountOrderLinesRequest>(
                                        ds.Tables[0].Rows[0]["TransactionData"].ToString());

                                    if (ds.Tables[1].Rows.Count > 0)
                                    {
                                        foreach (DataRow row in ds.Tables[1].Rows)
                                        {
                                            // Matching uses the part alone, so count lines for the
                                            // same part with different BinLocation or LotNo values
                                            // all receive the error of each failed row for that
                                            // part.
                                            foreach (CycleCountOrderLinesRequest cylCntLine in processCycleCountOrderLinesRequest.BCICycleCount.CycleCountOrderLines)
                                            {
                                                if (cylCntLine.Part.Trim().ToLower() == row["Part"].ToString().Trim().ToLower())
                                                {
                                                    failedTransactionDetails.CycleCountLines.Add(new CycleCountLines
                                                    {
                                                        BinLocation = cylCntLine.BinLocation,
                                                        Description = cylCntLine.Description,
                                                        InventoryUnit = cylCntLine.InventoryUnit,
                                                        InventoryUnitDesc = cylCntLine.InventoryUnitDesc,
                                                        Notes = cylCntLine.Notes,
                                                        Part = cylCntLine.Part,
                                                        QuantityConfirmed = cylCntLine.QuantityConfirmed,
                                                        StorageQuantity = cylCntLine.StorageQuantity,
                                                        Variance = cylCntLine.Variance,
                                                        ErrorMessage = row["ErrrorMessage"].ToString(),
                                                        LineNo = cylCntLine.LineNo, LotNo = cylCntLine.LotNo, OrderNo = cylCntLine.OrderNo, OrderType = cylCntLine.OrderType
                                                    });
                                                }
                                            }
                                        }
                                    }
                                    // As in the other branches, this counts failed rows rather
                                    // than matched lines.
                                    failedTransactionDetails.FailedCount = ds.Tables[1].Rows.Count;
                                }
                                else if (intTransactionTypeId == 3)
                                {
                                    // Type 3 reads a ConfirmShipmentLinesRequest and matches its
                                    // SELRODEXShipment.ShipmentLines. The qualified names keep
                                    // apart the Model.Application class read from the JSON and the
                                    // Model.Transaction class returned.
                                    failedTransactionDetails.ShipmentLines = new List<Model.Transaction.ShipmentLines>();

                                    ConfirmShipmentLinesRequest confirmShipmentLinesRequest = JsonConvert.DeserializeObject<ConfirmShipmentLinesRequest>(
                                        ds.Tables[0].Rows[0]["TransactionData"].ToString());

                                    if (ds.Tables[1].Rows.Count > 0)
                                    {
                                        foreach (DataRow row in ds.Tables[1].Rows)
                                        {
                                            foreach (Model.Application.ShipmentLines shipmentLine in confirmShipmentLinesRequest.SELRODEXShipment.ShipmentLines)
                                            {
                                                if (shipmentLine.Part.Trim().ToLower() == row["Part"].ToString().Trim().ToLower())
                                                {
                                                    failedTransactionDetails.ShipmentLines.Add(new Model.Transaction.ShipmentLines
                                                    {
                                                        AdviceQty = shipmentLine.AdviceQty,
                                                        AdviceUnit = shipmentLine.AdviceUnit,
                                                        LineNo = shipmentLine.LineNo,
                                                        ModifiedItem = shipmentLine.ModifiedItem,
                                                        ModifiedLocation = shipmentLine.ModifiedLocation,
                                                        ModifiedQty = shipmentLine.ModifiedQty,
                                                        Notes = shipmentLine.Notes,
                                                        OrderNo = shipmentLine.OrderNo,
                                                        OrderSet = shipmentLine.OrderSet,
                                                        OrderType = shipmentLine.OrderType,
                                                        Part = shipmentLine.Part,
                                                        SequenceNo = shipmentLine.SequenceNo,
                                                        Shipment = shipmentLine.Shipment,
                                                        Warehouse = shipmentLine.Warehouse,
                                                        BinLocation = shipmentLine.BinLocation,
                                                        Description = shipmentLine.Description,
                                                        InventoryUnitDesc = shipmentLine.InventoryUnitDesc,
                                                        Lot = shipmentLine.Lot,
                                                        Position = shipmentLine.Position,
                                                        ErrorMessage = row["ErrrorMessage"].ToString(),
                                                        RoundingFactor = shipmentLine.RoundingFactor                                                        
                                                    });
                                                }
                                            }
                                        }
                                    }
                                    failedTransactionDetails.FailedCount = ds.Tables[1].Rows.Count;
                                }
                                else if (intTransactionTypeId == 4)
                                {
                                    // Type 4 reads the same Model.Application ShipmentLines class,
                                    // here under BCIShipment, and also copies ToWarehouse into
                                    // each BranchTransferIssueLines entry.
                                    failedTransactionDetails.BranchTransferIssueLines = new List<BranchTransferIssueLines>();

                                    ConfirmBranchTransferIssueLinesRequest branchTransferIssueLinesRequest = JsonConvert.DeserializeObject<ConfirmBranchTransferIssueLinesRequest>(
                                        ds.Tables[0].Rows[0]["TransactionData"].ToString());

                                    if (ds.Tables[1].Rows.Count > 0)
                                    {
                                        foreach (DataRow row in ds.Tables[1].Rows)
                                        {
                                            foreach (Model.Application.ShipmentLines shipmentLine in branchTransferIssueLinesRequest.BCIShipment.ShipmentLines)
                                            {
                                                if (shipmentLine.Part.Trim().ToLower() == row["Part"].ToString().Trim().ToLower())
                                                {
                                                    failedTransactionDetails.BranchTransferIssueLines.Add(new BranchTransferIssueLines
                                                    {
                                                        AdviceQty = shipmentLine.AdviceQty,
                                                        AdviceUnit = shipmentLine.AdviceUnit,
                                                        LineNo = shipmentLine.LineNo,
                                                        ModifiedItem = shipmentLine.ModifiedItem,
                                                        ModifiedLocation = shipmentLine.ModifiedLocation,
                                                        ModifiedQty = shipmentLine.ModifiedQty,
                                                        Notes = shipmentLine.Notes,
                                                        OrderNo = shipmentLine.OrderNo,
                                                        OrderSet = shipmentLine.OrderSet,
                                                        OrderType = shipmentLine.OrderType,
                                                        Part = shipmentLine.Part,
                                                        SequenceNo = shipmentLine.SequenceNo,
                                                        Shipment = shipmentLine.Shipment,
                                                        Warehouse = shipmentLine.Warehouse,
                                                        BinLocation = shipmentLine.BinLocation,
                                                        Description = shipmentLine.Description,
                                                        InventoryUnitDesc = shipmentLine.InventoryUnitDesc,
                                                        Lot = shipmentLine.Lot,
                                                        Position = shipmentLine.Position,
                                                        ErrorMessage = row["ErrrorMessage"].ToString(),
                                                        RoundingFactor = shipmentLine.RoundingFactor,
                                                        ToWarehouse = shipmentLine.ToWarehouse
                                                    });
                                                }
                                            }
                                        }
                                    }
                                    failedTransactionDetails.FailedCount = ds.Tables[1].Rows.Count;
                                }
                                else if (intTransactionTypeId == 5)
                                {
                                    // Type 5 matches the BCIReceipt.ReceiptLines of a
                                    // ConfirmBranchTransferReceiptLinesRequest the way type 1
                                    // does, and adds FromWarehouse to each entry.
                                    failedTransactionDetails.BranchTransferReceiptLines = new List<BranchTransferReceiptLines>();

                                    ConfirmBranchTransferReceiptLinesRequest branchTransferReceiptLinesRequest = JsonConvert.DeserializeObject<ConfirmBranchTransferReceiptLinesRequest>(
                                        ds.Tables[0].Rows[0]["TransactionData"].ToString());

                                    if (ds.Tables[1].Rows.Count > 0)
                                    {
                                        foreach (DataRow row in ds.Tables[1].Rows)
                                        {
                                            foreach (ReceiptLinesReq receiptLine in branchTransferReceiptLinesRequest.BCIReceipt.ReceiptLines)
                                            {
                                                if (receiptLine.Part.Trim().ToLower() == row["Part"].ToString().Trim().ToLower())
                                                {
                                                    failedTransactionDetails.BranchTransferReceiptLines.Add(new BranchTransferReceiptLines
                                                    {
                                                        ReceiptNo = receiptLine.ReceiptNo,
                                                        OrderNo = receiptLine.OrderNo,
                                                        Part = receiptLine.Part,
                                                        Description = receiptLine.Description,
                                                        ReceiptQty = receiptLine.ReceiptQty,
                                                        PlannedQty = receiptLine.PlannedQty,
                                                        BalanceQty = receiptLine.BalanceQty,
                                                        ReceiptUnit = receiptLine.ReceiptUnit,
                                                        ReceiptUnitDesc = receiptLine.ReceiptUnitDesc,
                                                        BinLocation = receiptLine.BinLocation,
                                                        FinalReceipt = Convert.ToBoolean(receiptLine.FinalReceipt),
                                                        ErrorMessage = row["ErrrorMessage"].ToString(),
                                                        RoundingFactor = receiptLine.RoundingFactor,
                                                        FromWarehouse = receiptLine.FromWarehouse
                                                    });
                                                }
                                            }
                                        }
                                    }
                                    failedTransactionDetails.FailedCount = ds.Tables[1].Rows.Count;
                                }
                                else if(intTransactionTypeId == 6)
                                {
                                    // Type 6 reads a ConfirmLocationTransferLinesRequest and
                                    // matches its SELRODEXLocationTransfer.LocationTransferLines
                                    // by part.
                                    failedTransactionDetails.LocationTransferLines = new List<LocationTransferLines>();

                                    ConfirmLocationTransferLinesRequest locationTransferLinesRequest = JsonConvert.DeserializeObject<ConfirmLocationTransferLinesRequest>(
                                        ds.Tables[0].Rows[0]["TransactionData"].ToString());

                                    if (ds.Tables[1].Rows.Count > 0)
                                    {
                                        // This outer foreach has no braces, but its body is the
                                        // whole inner loop, so nesting and output order are the
                                        // same as in the other branches.
                                        foreach (DataRow row in ds.Tables[1].Rows)
                                        foreach (LocationTransferLinesReq locationTransferLine in locationTransferLinesRequest.SELRODEXLocationTransfer.LocationTransferLines)
                                        {
                                            if (locationTransferLine.Part.Trim().ToLower() == row["Part"].ToString().Trim().ToLower())
                                            {
                                                failedTransactionDetails.LocationTransferLines.Add(new LocationTransferLines
                                                {
                                                    Warehouse = locationTransferLine.Warehouse,
                                                    Part = locationTransferLine.Part,
                                                    ItemDesciption = locationTransferLine.ItemDesciption,
                                                    ShipFromLocation = locationTransferLine.ShipFromLocation,
                                                    ShipToLocation = locationTransferLine.ShipToLocation,
                                                    OrderOrigin = locationTransferLine.OrderOrigin,
                                                    RoundingFactor = locationTransferLine.RoundingFactor,
                                                    AvailableTrfQty = locationTransferLine.AvailableTrfQty,
                                                    LotID = locationTransferLine.LotID,
                                                    InventoryUnit = locationTransferLine.InventoryUnit,
                                                    InventoryUnitDesc = locationTransferLine.InventoryUnitDesc,
                                                    TransferQty = locationTransferLine.TransferQty,
                                                    ErrorMessage = row["ErrrorMessage"].ToString()
                                            });
                                            }
                                        }
                                    }
                                    failedTransactionDetails.FailedCount = ds.Tables[1].Rows.Count;
                                }
                            }
                        }
                    }
                    // Returned even when no header row was found, in which case it carries only
                    // the TransactionId.
                    return failedTransactionDetails;

                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Inserts a transaction when its TransactionId is 0 and otherwise updates the existing
        /// one. Both cases go through the InsertUpdateTransaction procedure, and the method returns
        /// the TransactionOrderNo that the procedure reports.
        /// </summary>
        public string InsertUpdateTransaction(string tenantCode, Model.Transaction.Transaction transaction)
        {
            // Declared outside the logger block so it can be returned after the block ends. It
            // stays empty when the reader is null or yields no rows.
            string strOrderNo = string.Empty;
            // The logger receives the tenant code and the whole transaction object as context for
            // any error it records.
            using (NLogger logger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, transaction))
            {
                try
                {
                    DBHelper dbHelper = new DBHelper(new TenantHelper().GetTenantData(tenantCode), DBHelper.DatabaseType.SqlServer);
                    List<DbParameter> lstDbParameters = null;
                    // A non-zero TransactionId selects the update parameters, and 0 selects the
                    // shorter insert set. New rows therefore get no ParentTransactionId, result
                    // counts or ERP, verification or retry values from this call.
                    if (transaction.TransactionId != 0)
                    {
                        // The update set sends every tracked field, including the ERP
                        // notification, verification and retry values with their timestamps, plus
                        // TransactionOrderNo as NULL. CreatedBy is sent as the Username parameter.
                        lstDbParameters = new List<DbParameter> {
                        dbHelper.GetParameter(DBParameterLocal.ParentTransactionId,transaction.ParentTransactionId),
                        dbHelper.GetParameter(DBParameterLocal.UserId,transaction.UserId),
                        dbHelper.GetParameter(DBParameterLocal.Company,transaction.Company),
                        dbHelper.GetParameter(DBParameterLocal.Warehouse,transaction.Warehouse),
                        dbHelper.GetParameter(DBParameterLocal.TransactionTypeId,transaction.TransactionTypeId),
                        dbHelper.GetParameter(DBParameterLocal.TransactionId,transaction.TransactionId),
                            dbHelper.GetParameter(DBParameterLocal.TransactionData, transaction.TransactionData),
                            dbHelper.GetParameter(DBParameterLocal.PartsCount,transaction.PartsCount),
                            dbHelper.GetParameter(DBParameterLocal.Username,transaction.CreatedBy),
                            dbHelper.GetParameter(DBParameterLocal.ERPNotificationReceived,transaction.ERPNotificationReceived),
                            dbHelper.GetParameter(DBParameterLocal.ERPNotificationReceivedOn,transaction.ERPNotificationReceivedOn),
                            dbHelper.GetParameter(DBParameterLocal.TransactionVerifiedStatus,transaction.TransactionVerifiedStatus),
                            dbHelper.GetParameter(DBParameterLocal.SuccessCount,transaction.SuccessCount),
                            dbHelper.GetParameter(DBParameterLocal.FailureCount,transaction.FailureCount),
                            dbHelper.GetParameter(DBParameterLocal.TransactionVerifiedStatusOn,transaction.TransactionVerifiedStatusOn),
                            dbHelper.GetParameter(DBParameterLocal.RetryAttempted,transaction.RetryAttempted),
                            dbHelper.GetParameter(DBParameterLocal.RetryAttemptedOn,transaction.RetryAttemptedOn),
                            dbHelper.GetParameter(DBParameterLocal.RetrySuccessStatus,transaction.RetrySuccessStatus),dbHelper.GetParameter(DBParameterLocal.TransactionOrderNo, DBNull.Value)};
                    }
                    else
                    {
                        // The insert set sends only the user, company, warehouse, type, the
                        // TransactionData payload, PartsCount, and CreatedBy as Username.
                        lstDbParameters = new List<DbParameter> {
                        dbHelper.GetParameter(DBParameterLocal.UserId,transaction.UserId),
                        dbHelper.GetParameter(DBParameterLocal.Company,transaction.Company),
                        dbHelper.GetParameter(DBParameterLocal.Warehouse,transaction.Warehouse),
                        dbHelper.GetParameter(DBParameterLocal.TransactionTypeId,transaction.TransactionTypeId),
                            dbHelper.GetParameter(DBParameterLocal.TransactionData, transaction.TransactionData),
                            dbHelper.GetParameter(DBParameterLocal.PartsCount,transaction.PartsCount),
                            dbHelper.GetParameter(DBParameterLocal.Username,transaction.CreatedBy)};
                    }

                    // The reader is disposed when this block ends, before the value is returned
                    // below.
                    using (DbDataReader reader = dbHelper.GetDataReader(DBPropertyLocal.InsertUpdateTransaction, lstDbParameters, CommandType.StoredProcedure))
                    {
                        if (reader != null)
                        {
                            // Reads every row and keeps the TransactionOrderNo of the last one; a
                            // DBNull value becomes an empty string through ToString.
                            while (reader.Read())
                            {
                                strOrderNo = reader["TransactionOrderNo"].ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
            return strOrderNo;
        }

        /// <summary>
        /// Builds one count per transaction type for the dashboard from an Oracle procedure, and
        /// names each count from the tenant's transaction types in the local repository. It returns
        /// null, not an empty list, when the procedure gives no dataset or no tables.
        /// </summary>
        public List<DashboardData> GetDashboardData(Dictionary<string, string> dictionary)
        {
            using (NLogger logger = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), dictionary))
            {
                // Declared before the try and left null unless the result has tables.
                List<DashboardData> lstDashboardData = null;
                try
                {
                    TenantData tenantData = new TenantHelper().GetTenantData(dictionary["TenantCode"]);

                    // Only the Oracle helper is used here: the counts come from its procedure,
                    // while the type names come from LocalRepository.
                    DBHelper dbHelper = new DBHelper(tenantData, DBHelper.DatabaseType.Oracle);

                    List<DbParameter> lstDbParameters = new List<DbParameter> {
                    dbHelper.GetParameter(DBParameter.Company, dictionary["Company"]),
                    dbHelper.GetParameter(DBParameter.Warehouse, dictionary["Warehouse"])};

                    using (DataSet ds = dbHelper.GetDataTables(DBProperty.GetDashbaordCounts,
                        lstDbParameters, CommandType.StoredProcedure))
                    {
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            // The repository is created only once the counts are available, using
                            // a context that the cs field builds from the tenant code.
                            LocalRepository localRepo = new LocalRepository(cs.SetContext(dictionary["TenantCode"]));

                            List<TransactionType> lstTransactionTypes = localRepo.GetTransactionTypes(dictionary["TenantCode"]);

                            lstDashboardData = new List<DashboardData>();
                            foreach (TransactionType transactionType in lstTransactionTypes)
                            {
                                // Type 6 gets no dashboard entry. Every other type from the
                                // repository gets one, in the repository's order.
                                if (transactionType.TransactionTypeId != 6)
                                {
                                    // Count reads the first cell of table TransactionTypeId − 1,
                                    // so type 1 uses table 0 and type 5 uses table 4. The
                                    // procedure's result therefore needs one table per type, in
                                    // type-id order, each with at least one row.
                                    lstDashboardData.Add(new DashboardData
                                    {
                                        TransactionType = transactionType.TransactionTypeName,
                                        Count = Convert.ToInt32(ds.Tables[(transactionType.TransactionTypeId - 1)].Rows[0][0])
                                    });
                                }
                            }
                        }
                    }
                    // Returns the filled list, or null when the procedure returned no tables.
                    return lstDashboardData;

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
