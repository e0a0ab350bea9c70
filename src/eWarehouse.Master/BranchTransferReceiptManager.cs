/*
 * Reads part codes, bin locations and vendor-mapping parts from a tenant's read database, and
 * confirms or retrieves branch transfer receipt lines through an integrator service. Each lookup
 * resolves the tenant from its code, builds a parameter list, runs a named query, maps the rows of
 * the first result table to model objects, and logs then rethrows any exception. Confirming first
 * saves the request as a transaction in the tenant's local database through
 * InsertUpdateTransaction. Only when that returns a transaction order number does it stamp the
 * number on the receipt, strip ApplicationData and TransactionData from the JSON, and send the
 * JSON to the integrator URL looked up for the company. Retrieving sends the request JSON without
 * ApplicationData to the same kind of URL and turns an empty, exception-tagged, error-tagged or
 * JSON reply into the response's Message list, with the static RestClientAPI.IntegratorUrl set
 * just before each call.
 */
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.ERP;
using eWarehouse.Data.Local;
using eWarehouse.Model.Application;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.Transaction;
using eWarehouse.Notification;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using static eWarehouse.Data.Common.DBHelper;

namespace eWarehouse.Master
{
    public class BranchTransferReceiptManager
    {
        /// <summary>
        /// Connection settings used by both receipt methods to build a per-tenant LocalRepository
        /// context, which is only used here to look up the integrator URL.
        /// </summary>
        ConnectionSetting cs = new ConnectionSetting();
        #region Get Parts Codes
        /// <summary>
        /// Returns the parts offered for branch transfer receipting, filtered by part, warehouse,
        /// company and order selection; the result is never null and is an empty list when the
        /// query yields nothing.
        /// </summary>
        public List<PartCode> getPartCodes(string part, string warehouse, string company, string orderSelection, string tenantCode)
        {
            // The logger is given the method and its arguments and is disposed when the using
            // block ends, on both the normal path and the exception path.
            using (NLogger _logger = new NLogger(string.Empty, tenantCode, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { part, warehouse, company, orderSelection, tenantCode }))
            {
                try
                {
                    var tenant = new TenantHelper().GetTenantData(tenantCode);
                    List<PartCode> items = new List<PartCode>();
                    // Lookups go to the tenant's read database, while transactions are written to
                    // the local database in InsertUpdateTransaction.
                    DBHelper db = new DBHelper(tenant, DatabaseType.Read);
                    List<DbParameter> parameters = new List<DbParameter>()
                    {
                        db.GetParameter(DBParameter.Part,part),
                        db.GetParameter(DBParameter.Warehouse, warehouse),                        
                        db.GetParameter(DBParameter.Company,company),
                        db.GetParameter(DBParameter.OrderSelection,orderSelection)
                    };

                    // Only the first table of the returned DataSet is read; any further tables are
                    // ignored.
                    using (DataSet ds = db.GetDataSet(DBProperty.GetPartsForBranchTransferReceipting, parameters))
                    {
                        // A null DataSet, a DataSet with no tables, or a first table with no rows
                        // all fall through to an empty list rather than an error.
                        if (null != ds && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                // Field<string> yields null for DBNull columns; a column name
                                // missing from the result set throws, and that exception is logged
                                // and rethrown by the catch below.
                                items.Add(new PartCode()
                                {
                                    Part = row.Field<string>("part"),
                                    Suffix = row.Field<string>("suffix"),
                                    Description = row.Field<string>("Description"),
                                    Item = row.Field<string>("Item"),
                                });
                            }
                        }
                    }
                    return items;
                }
                catch (Exception ex)
                {
                    _logger.logError(ex);
                    // A bare throw keeps the original stack trace after the error has been logged.
                    throw;
                }
            }
        }
        /// <summary>
        /// Paged search for bin locations in a company; exactMatch is optional, and an empty value
        /// means no exact-match filter is passed.
        /// </summary>
        public List<BinLocation> GetBinLocations(string company, string searchCriteria, int pageNumber, int pageSize, string tenantCode, string exactMatch = "")
        {
            // A null exactMatch is logged as an empty string so the logged argument list always
            // has six entries.
            using (NLogger _logger = new NLogger(string.Empty, tenantCode, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { company, searchCriteria, pageNumber, pageSize, tenantCode, string.IsNullOrEmpty(exactMatch) ? "" : exactMatch }))
            {
                try
                {
                    var tenant = new TenantHelper().GetTenantData(tenantCode);
                    List<BinLocation> binLocations = new List<BinLocation>();
                    DBHelper db = new DBHelper(tenant, DatabaseType.Read);
                    // A null or empty exactMatch is sent as DBNull.Value, so the query sees SQL
                    // NULL rather than an empty string; for example, exactMatch "A01" is passed
                    // through as-is, while "" becomes NULL.
                    List<DbParameter> parameters = new List<DbParameter>()
                    {
                        db.GetParameter(DBParameter.Company,company),
                        db.GetParameter(DBParameter.SearchCriteria, searchCriteria),
                        db.GetParameter(DBParameter.PageIndex,pageNumber),
                        db.GetParameter(DBParameter.PageSize,pageSize),
                        db.GetParameter(DBParameter.ExactMatch, (!string.IsNullOrEmpty(exactMatch)) ? exactMatch : DBNull.Value)
                    };

                    using (DataSet ds = db.GetDataSet(DBProperty.GetBinLocations, parameters))
                    {
                        if (null != ds && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                // RowNum is read as a non-nullable long, so a NULL or non-Int64
                                // RowNum column throws instead of producing a default value.
                                binLocations.Add(new BinLocation()
                                {
                                    RowNum = row.Field<long>("RowNum"),
                                    Location = row.Field<string>("Location"),
                                });
                            }
                        }
                    }
                    return binLocations;
                }
                catch (Exception ex)
                {
                    _logger.logError(ex);
                    throw;
                }
            }
        }

        #endregion

        #region Branch Transfer Receipt
        /// <summary>
        /// Records the confirmed receipt as a local transaction, then forwards the receipt to the
        /// integrator; the response carries the new transaction order number, or an empty number
        /// and a message when none was produced.
        /// </summary>
        public ConfirmBranchTransferReceiptLinesRespons ConfirmBranchTransferReceiptLines(ConfirmBranchTransferReceiptLinesRequest confirmBranchTransferReceiptLinesRequest)
        {
            ConfirmBranchTransferReceiptLinesRespons confirmBranchTransferReceiptLinesRespons = new ConfirmBranchTransferReceiptLinesRespons();
            using (NLogger _logger = new NLogger(string.Empty, confirmBranchTransferReceiptLinesRequest.ApplicationData.TenantCode, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { confirmBranchTransferReceiptLinesRequest }))
            {
                try
                {
                    // The repository is created from the tenant code carried in ApplicationData,
                    // so ApplicationData must be present before anything else runs.
                    LocalRepository localRepository = new LocalRepository(cs.SetContext(confirmBranchTransferReceiptLinesRequest.ApplicationData.TenantCode));

                    Transaction transaction = new Transaction();
                    eWarehouse.ERPIntegrator.ERPIntegratorManager erpIntegratorManager = new eWarehouse.ERPIntegrator.ERPIntegratorManager();

                    // TransactionId selects the path in InsertUpdateTransaction: a non-zero id
                    // sends the full update parameter set, while zero sends only the insert set.
                    transaction.TransactionId = confirmBranchTransferReceiptLinesRequest.TransactionData.TransactionId;
                    // Convert.ToInt32 turns a null value into 0 rather than failing.
                    transaction.TransactionTypeId = Convert.ToInt32(confirmBranchTransferReceiptLinesRequest.ApplicationData.TransactionTypeId);
                    transaction.UserId = Convert.ToInt32(confirmBranchTransferReceiptLinesRequest.ApplicationData.UserId);
                    transaction.Company = confirmBranchTransferReceiptLinesRequest.CompanyNo;
                    transaction.Warehouse = confirmBranchTransferReceiptLinesRequest.TransactionData.Warehouse;
                    // The whole request, including ApplicationData and TransactionData, is stored;
                    // it is serialized before TransactionOrderNo is assigned below, so the stored
                    // JSON does not contain the order number.
                    transaction.TransactionData = JsonConvert.SerializeObject(confirmBranchTransferReceiptLinesRequest);
                    transaction.PartsCount = confirmBranchTransferReceiptLinesRequest.TransactionData.PartsCount;
                    transaction.CreatedBy = confirmBranchTransferReceiptLinesRequest.ApplicationUser;
                    // An empty string here means the database returned no order number, either
                    // because no row came back or because the column held NULL.
                    string strTransactionOrderno = InsertUpdateTransaction(confirmBranchTransferReceiptLinesRequest.ApplicationData.TenantCode, transaction);

                    // On the empty path nothing is sent to the integrator and no exception is
                    // raised; the caller only sees the message.
                    if (strTransactionOrderno != string.Empty)
                    {
                        // The order number is set on BCIReceipt before the request is turned into
                        // a JObject, so the outgoing payload carries it; a null BCIReceipt would
                        // throw here.
                        confirmBranchTransferReceiptLinesRequest.BCIReceipt.TransactionOrderNo = strTransactionOrderno;

                        JObject jsonObj = JObject.FromObject(confirmBranchTransferReceiptLinesRequest);

                        // SelectToken returns the property's value, and its Parent is the
                        // JProperty, so removing the Parent drops both the name and the value from
                        // the payload.
                        jsonObj.SelectToken("ApplicationData").Parent.Remove();
                        jsonObj.SelectToken("TransactionData").Parent.Remove();

                        var json = JsonConvert.SerializeObject(jsonObj);
                        // The integrator URL is looked up by company number, the fixed key
                        // "Common" and the tenant code.
                        var URL = localRepository.getBDEUrl(confirmBranchTransferReceiptLinesRequest.CompanyNo.ToString(), "Common", confirmBranchTransferReceiptLinesRequest.ApplicationData.TenantCode).URL;

                        try
                        {
                            // IntegratorUrl is static, so it is assigned immediately before each
                            // call rather than once.
                            RestClientAPI.IntegratorUrl = URL;
                            RestClientAPI.FireAndForget(json, string.Empty, true);
                        }
                        catch (Exception ex)
                        {
                            _logger.logError(ex);
                            // The rethrown exception is caught again by the outer handler, so a
                            // send failure is logged twice.
                            throw;
                        }

                        // The order number is returned only after the send call has returned
                        // without an exception.
                        confirmBranchTransferReceiptLinesRespons.TransactionOrderNo = strTransactionOrderno;
                    }
                    else
                    {
                        confirmBranchTransferReceiptLinesRespons.TransactionOrderNo = string.Empty;
                        // The literal "SomethingWentWrong" is returned in Message for the caller
                        // to interpret.
                        confirmBranchTransferReceiptLinesRespons.Message = "SomethingWentWrong";
                    }
                }
                catch (Exception ex)
                {
                    _logger.logError(ex);
                    throw;
                }
            }
            return confirmBranchTransferReceiptLinesRespons;
        }
        /// <summary>
        /// Runs the local InsertUpdateTransaction procedure and returns the TransactionOrderNo it
        /// reports, or an empty string when the reader is null or returns no rows.
        /// </summary>
        public string InsertUpdateTransaction(string tenantCode, Transaction transaction)
        {
            string strTransactionOrderno = string.Empty;
            using (NLogger _logger = new NLogger(string.Empty, tenantCode, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { tenantCode, transaction }))
            {
                try
                {
                    // Transactions are written to the tenant's local database, not the read
                    // database used by the lookups.
                    DBHelper dBHelper = new DBHelper(new TenantHelper().GetTenantData(tenantCode), DatabaseType.Local);

                    List<DbParameter> parameters = null;

                    // The update set has 18 parameters, including TransactionId,
                    // ParentTransactionId and the ERP notification, verification, count and retry
                    // fields; the insert set has 7 and omits TransactionId. For example, a confirm
                    // call with TransactionId 0 sends only user, company, warehouse, type, data,
                    // parts count and username.
                    if (transaction.TransactionId != 0)
                    {
                        parameters = new List<DbParameter>()
                    {
                    dBHelper.GetParameter(DBParameterLocal.ParentTransactionId, transaction.ParentTransactionId),
                    dBHelper.GetParameter(DBParameterLocal.UserId, transaction.UserId),
                    dBHelper.GetParameter(DBParameterLocal.Company, transaction.Company),
                    dBHelper.GetParameter(DBParameterLocal.Warehouse, transaction.Warehouse),
                    dBHelper.GetParameter(DBParameterLocal.TransactionTypeId, transaction.TransactionTypeId),
                    dBHelper.GetParameter(DBParameterLocal.TransactionId, transaction.TransactionId),
                    dBHelper.GetParameter(DBParameterLocal.TransactionData, transaction.TransactionData),
                    dBHelper.GetParameter(DBParameterLocal.PartsCount, transaction.PartsCount),
                    dBHelper.GetParameter(DBParameterLocal.Username, transaction.CreatedBy),
                    dBHelper.GetParameter(DBParameterLocal.ERPNotificationReceived, transaction.ERPNotificationReceived),
                    dBHelper.GetParameter(DBParameterLocal.ERPNotificationReceivedOn, transaction.ERPNotificationReceivedOn),
                    dBHelper.GetParameter(DBParameterLocal.TransactionVerifiedStatus, transaction.TransactionVerifiedStatus),
                    dBHelper.GetParameter(DBParameterLocal.SuccessCount, transaction.SuccessCount),
                    dBHelper.GetParameter(DBParameterLocal.FailureCount, transaction.FailureCount),
                    dBHelper.GetParameter(DBParameterLocal.TransactionVerifiedStatusOn, transaction.TransactionVerifiedStatusOn),
                    dBHelper.GetParameter(DBParameterLocal.RetryAttempted, transaction.RetryAttempted),
                    dBHelper.GetParameter(DBParameterLocal.RetryAttemptedOn, transaction.RetryAttemptedOn),
                    dBHelper.GetParameter(DBParameterLocal.RetrySuccessStatus, transaction.RetrySuccessStatus),
                    };
                    }
                    else
                    {
                        parameters = new List<DbParameter>()
                    {
                    dBHelper.GetParameter(DBParameterLocal.UserId, transaction.UserId),
                    dBHelper.GetParameter(DBParameterLocal.Company, transaction.Company),
                    dBHelper.GetParameter(DBParameterLocal.Warehouse, transaction.Warehouse),
                    dBHelper.GetParameter(DBParameterLocal.TransactionTypeId, transaction.TransactionTypeId),
                    dBHelper.GetParameter(DBParameterLocal.TransactionData, transaction.TransactionData),
                    dBHelper.GetParameter(DBParameterLocal.PartsCount, transaction.PartsCount),
                    dBHelper.GetParameter(DBParameterLocal.Username, transaction.CreatedBy),
                    };
                    }

                    using (var reader = dBHelper.GetDataReader(DBPropertyLocal.InsertUpdateTransaction, parameters))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // If several rows come back, the last row's value wins; a DBNull
                                // value converts to an empty string, which callers treat the same
                                // as no result.
                                strTransactionOrderno = reader["TransactionOrderNo"].ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.logError(ex);
                    throw;
                }
            }
            return strTransactionOrderno;
        }

        /// <summary>
        /// Asks the integrator for a receipt's lines and reports problems through Message: an empty
        /// reply, an exception or error text, an error in the returned JSON, or an empty receipt.
        /// </summary>
        public RetrieveBranchTransferReceiptLinesResponse GetBranchTransferReceiptLines(RetrieveBranchTransferReceiptLinesRequest retrieveBranchTransferReceiptLinesRequest)
        {
            RetrieveBranchTransferReceiptLinesResponse retrieveBranchTransferReceiptLinesResponse = new RetrieveBranchTransferReceiptLinesResponse();
            // Message starts as an empty list so the non-JSON branches can add to it; an empty
            // list at the end means lines were returned.
            retrieveBranchTransferReceiptLinesResponse.Message = new List<string>();
            using (NLogger _logger = new NLogger(string.Empty, retrieveBranchTransferReceiptLinesRequest.ApplicationData.TenantCode, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { retrieveBranchTransferReceiptLinesRequest }))
            {
                try
                {
                    string tenantCode = retrieveBranchTransferReceiptLinesRequest.ApplicationData.TenantCode;
                    string culture = retrieveBranchTransferReceiptLinesRequest.ApplicationData.Culture;
                    LocalRepository localRepository = new LocalRepository(cs.SetContext(tenantCode));
                    ERPIntegrator.ERPIntegratorManager erpIntegratorManager = new eWarehouse.ERPIntegrator.ERPIntegratorManager();
                    LocalizationMgr localizationMgr = new LocalizationMgr();
                    // Only ApplicationData is removed here; TransactionData, if present, stays in
                    // the payload, unlike the confirm call.
                    JObject jsonObj = JObject.FromObject(retrieveBranchTransferReceiptLinesRequest);
                    jsonObj.SelectToken("ApplicationData").Parent.Remove();
                    var json = JsonConvert.SerializeObject(jsonObj);

                    RestClientAPI.IntegratorUrl = localRepository.getBDEUrl(retrieveBranchTransferReceiptLinesRequest.CompanyNo.ToString(), "Common", retrieveBranchTransferReceiptLinesRequest.ApplicationData.TenantCode).URL;
                    // MakeRequest returns the reply body as a string, which is classified by the
                    // branches below.
                    var result = RestClientAPI.MakeRequest(json, string.Empty, true);

                    // A null or empty reply gets a localized label resolved for the request's
                    // culture and tenant, not a fixed key.
                    if (string.IsNullOrEmpty(result))
                    {
                        string response_is_null = localizationMgr.GetLocalizationForKey("lbl_BDE_response_is_null", culture, tenantCode);
                        retrieveBranchTransferReceiptLinesResponse.Message.Add(response_is_null);
                    }
                    else if (result.ToLower().Contains("<exception>") && result.ToLower().Contains("</exception>"))
                    {
                        string ex = result.Replace("<exception>", "").Replace("</exception>", "").Replace("<Exception>", "").Replace("</Exception>", "");
                        // For example, "<Exception>Internal Server Error</Exception>" becomes
                        // "Internal Server Error", which contains the phrase and is replaced by
                        // "GenericBDEerror"; other texts are passed on untrimmed.
                        ex = ex.Trim().ToLower().Contains("internal server error") ? "GenericBDEerror" : ex;
                        retrieveBranchTransferReceiptLinesResponse.Message.Add(ex);
                    }
                    else if (result.ToLower().Contains("<error>") && result.ToLower().Contains("</error>"))
                    {
                        string er = result.Replace("<error>", "").Replace("</error>", "").Replace("<Error>", "").Replace("</Error>", "");
                        er = er.Trim().ToLower().Contains("internal server error") ? "GenericBDEerror" : er;
                        retrieveBranchTransferReceiptLinesResponse.Message.Add(er);
                    }
                    else
                    {
                        // Deserializing replaces the whole response object, so Message is reset to
                        // a new list straight after.
                        retrieveBranchTransferReceiptLinesResponse = JsonConvert.DeserializeObject<RetrieveBranchTransferReceiptLinesResponse>(result);
                        retrieveBranchTransferReceiptLinesResponse.Message = new List<string>();
                        // Checks run in order: a top-level Error first, then the receipt's
                        // ErrorMessage, then empty totals. When Error is empty,
                        // SubmitRetrieveReceiptLinesResponse and its BCIReceipt must be present or
                        // a NullReferenceException is logged and rethrown.
                        if (!string.IsNullOrEmpty(retrieveBranchTransferReceiptLinesResponse.Error))
                        {
                            retrieveBranchTransferReceiptLinesResponse.Message.Add("SomethingWentWrong");
                        }
                        else if (!string.IsNullOrEmpty(retrieveBranchTransferReceiptLinesResponse.SubmitRetrieveReceiptLinesResponse.BCIReceipt.ErrorMessage))
                        {
                            retrieveBranchTransferReceiptLinesResponse.Message.Add(retrieveBranchTransferReceiptLinesResponse.SubmitRetrieveReceiptLinesResponse.BCIReceipt.ErrorMessage);
                        }
                        else if (retrieveBranchTransferReceiptLinesResponse.SubmitRetrieveReceiptLinesResponse.BCIReceipt.TotalOrderLines == 0 && retrieveBranchTransferReceiptLinesResponse.SubmitRetrieveReceiptLinesResponse.BCIReceipt.TotalReceiptLines == 0)
                        {
                            retrieveBranchTransferReceiptLinesResponse.Message.Add("NoData");
                        }                        
                    }
                }
                catch (Exception ex)
                {
                    _logger.logError(ex);
                    throw;
                }
            }
            // The response is returned even when Message holds an error, so callers must inspect
            // Message rather than rely on an exception.
            return retrieveBranchTransferReceiptLinesResponse;
        }
        #endregion

         /// <summary>
         /// Paged search for master parts used in vendor mapping; it maps the same four part
         /// columns as getPartCodes but adds paging and an optional exact-match filter.
         /// </summary>
         public List<PartCode> GetMasterPartsForVendorMapping(string company, string part, string warehouse, int pageNumber, int pageSize, string tenantCode, string exactMatch = "")
        {
            using (NLogger _logger = new NLogger(string.Empty, tenantCode, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { company, part, warehouse, pageNumber, pageSize, tenantCode, string.IsNullOrEmpty(exactMatch) ? "" : exactMatch }))
            {
                try
                {
                    var tenant = new TenantHelper().GetTenantData(tenantCode);
                    List<PartCode> items = new List<PartCode>();
                    DBHelper db = new DBHelper(tenant, DatabaseType.Read);
                    List<DbParameter> parameters = new List<DbParameter>()
                    {
                        db.GetParameter(DBParameter.Company,company),
                        db.GetParameter(DBParameter.Part,part),
                        db.GetParameter(DBParameter.Warehouse,warehouse),
                        db.GetParameter(DBParameter.PageIndex,pageNumber),
                        db.GetParameter(DBParameter.PageSize,pageSize),
                        db.GetParameter(DBParameter.ExactMatch, (!string.IsNullOrEmpty(exactMatch)) ? exactMatch : DBNull.Value)
                    };

                    // Only the first result table is mapped; a missing DataSet or an empty table
                    // yields an empty list.
                    using (DataSet ds = db.GetDataSet(DBProperty.GetMasterPartsForVendorMapping, parameters))
                    {
                        if (null != ds && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                items.Add(new PartCode()
                                {
                                    Part = row.Field<string>("part"),
                                    Suffix = row.Field<string>("suffix"),
                                    Description = row.Field<string>("Description"),
                                    Item = row.Field<string>("Item"),
                                });
                            }
                        }
                    }
                    // The list is returned without de-duplication, in the order the query produced
                    // the rows.
                    return items;
                }
                catch (Exception ex)
                {
                    _logger.logError(ex);
                    throw;
                }
            }
        }
    }
}
