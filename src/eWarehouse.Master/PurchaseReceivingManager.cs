/*
 * Serves purchase-receiving screens by reading part codes, bin locations and vendor-mapping parts
 * from a tenant's application database, recording receiving transactions in the tenant's local
 * database, and exchanging receipt requests with an integrator endpoint. Every data method
 * resolves the tenant by code, builds a DBHelper for the application or local database, passes a
 * parameter list to a named procedure and maps the rows into model objects. ConfirmReceiptLines
 * first saves the request through InsertUpdateTransaction to obtain an order number, writes that
 * number into the request and sends a trimmed copy without waiting for the reply. GetReceiptLines
 * sends a request and waits, turning the reply into data or message keys.
 * RestClientAPI.IntegratorUrl is set on the type itself, so each send must be preceded by setting
 * it to the URL looked up for that company.
 */
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.ERP;
using eWarehouse.Data.Local;
using eWarehouse.ERPIntegrator;
using eWarehouse.Model.Application;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.Transaction;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace eWarehouse.Master
{
    /// <summary>
    /// Holds no per-request state apart from the connection-setting helper, so each call builds its
    /// own tenant lookup, DBHelper and parameter list.
    /// </summary>
    public class PurchaseReceivingManager
    {
        /// <summary>
        /// Shared by ConfirmReceiptLines and GetReceiptLines to build the tenant-specific context
        /// for the LocalRepository that looks up integrator URLs.
        /// </summary>
        ConnectionSetting cs = new ConnectionSetting();
        /// <summary>
        /// Returns part codes for receipting, choosing one of two lookup procedures from the
        /// linkVendorPart text; both branches send the same four parameters and map the same four
        /// columns, so the result shape does not depend on the branch.
        /// </summary>
        public List<PartCode> getPartCodes(string part, string warehouse, string company, string orderSelection, string tenantCode, string linkVendorPart = "false")
        {
            // A null or empty linkVendorPart is logged as "false", which matches the branch the
            // method then takes for it.
            using (NLogger log = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), part, warehouse, company, orderSelection, tenantCode, (String.IsNullOrEmpty(linkVendorPart)) ? "false" : linkVendorPart))
            {
                try
                {
                    TenantData tenant = new TenantHelper().GetTenantData(tenantCode);
                    List<PartCode> lstPartCodes = new List<PartCode>();
                    DBHelper dbHelper = new DBHelper(tenant, DBHelper.DatabaseType.Application);
                    List<DbParameter> parameters = new List<DbParameter>
                    {
                        dbHelper.GetParameter(DBParameter.Part, part),
                        dbHelper.GetParameter(DBParameter.Warehouse, warehouse),
                        dbHelper.GetParameter(DBParameter.Company, company),
                        dbHelper.GetParameter(DBParameter.OrderSelection, orderSelection)
                    };
                    // The comparison is case-insensitive and null-safe: "TRUE" or "True" selects
                    // the vendor-mapping procedure, while null, empty, "yes" or "1" all fall
                    // through to the plain parts procedure.
                    if (linkVendorPart?.ToLower() == "true")
                    {
                        using (DataSet ds = dbHelper.GetDataSet(DBProperty.CheckGetVendorMappingPartsForReceipting, parameters))
                        {
                            // A null data set, a data set without tables or a first table with
                            // zero rows leaves the list empty, so callers get an empty list rather
                            // than null; only the first table is read.
                            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (System.Data.DataRow row in ds.Tables[0].Rows)
                                {
                                    PartCode partCode = new PartCode();
                                    // Field<string> yields null for a database null, but each of
                                    // these column names must be present in the result set or the
                                    // mapping throws.
                                    partCode.Part = row.Field<string>("part");
                                    partCode.Suffix = row.Field<string>("suffix");
                                    partCode.Description = row.Field<string>("Description");
                                    partCode.Item = row.Field<string>("Item");
                                    lstPartCodes.Add(partCode);
                                }
                            }
                        }
                    }
                    else
                    {                        
                        // Non-vendor branch, used for every linkVendorPart value other than a
                        // case-insensitive "true".
                        using (DataSet ds = dbHelper.GetDataSet(DBProperty.GetPartsForReceipting, parameters))
                        {
                            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row in ds.Tables[0].Rows)
                                {
                                    PartCode partCode = new PartCode();
                                    partCode.Part = row.Field<string>("part");
                                    partCode.Suffix = row.Field<string>("suffix");
                                    partCode.Description = row.Field<string>("Description");
                                    partCode.Item = row.Field<string>("Item");
                                    lstPartCodes.Add(partCode);
                                }
                            }
                        }
                    }
                    // The list is in the row order the procedure returned and may be empty.
                    return lstPartCodes;
                }
                catch (Exception e)
                {
                    // The error is logged with the method's arguments before being rethrown, so
                    // the caller still receives the original exception and stack trace.
                    log.logError(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Get Bin Location to pick up a bin location
        /// </summary>
        /// <param name="company"></param>
        /// <param name="searchCriteria"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <param name="tenantCode"></param>
        /// <returns></returns>
        public List<BinLocation> GetBinLocations(string company, string searchCriteria, int pageNumber, int pageSize, string tenantCode, string exactMatch = "")
        {
            // A null exactMatch is logged as an empty string.
            using (NLogger log = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), company, searchCriteria, pageNumber, pageSize, tenantCode, (String.IsNullOrEmpty(exactMatch)) ? "" : exactMatch))
            {
                try
                {
                    TenantData tenant = new TenantHelper().GetTenantData(tenantCode);
                    List<BinLocation> lstBinLocations = new List<BinLocation>();
                    DBHelper dbHelper = new DBHelper(tenant, DBHelper.DatabaseType.Application);
                    // Paging is left to the procedure: pageNumber and pageSize are passed through
                    // unchanged, and an empty or null exactMatch is sent as a database null so the
                    // procedure sees no value rather than an empty string.
                    List<DbParameter> parameters = new List<DbParameter>
                    {
                        dbHelper.GetParameter(DBParameter.Company, company),
                        dbHelper.GetParameter(DBParameter.SearchCriteria, searchCriteria),
                        dbHelper.GetParameter(DBParameter.PageIndex, pageNumber),
                        dbHelper.GetParameter(DBParameter.PageSize, pageSize),
                        dbHelper.GetParameter(DBParameter.ExactMatch, !String.IsNullOrEmpty(exactMatch) ? exactMatch: DBNull.Value)
                    };
                    // Bin locations come from the application database, not from the local
                    // transaction database.
                    using (DataSet ds = dbHelper.GetDataSet(DBProperty.GetBinLocations, parameters))
                    {
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                BinLocation binLocation = new BinLocation();
                                // Field<long> on a non-nullable type throws if RowNum comes back
                                // as a database null, so the procedure must always fill this
                                // column with a 64-bit value.
                                binLocation.RowNum = row.Field<long>("RowNum");
                                binLocation.Location = row.Field<string>("Location");
                                lstBinLocations.Add(binLocation);
                            }
                        }
                    }
                    // Empty when the procedure returns no table or no rows.
                    return lstBinLocations;
                }
                catch (Exception e)
                {
                    log.logError(e);
                    throw;
                }
            }
        }

        #region DirectTransaction
        /// <summary>
        /// Insert Direct Transaction in DB
        /// </summary>
        /// <param name="tenantCode"></param>
        /// <param name="transaction"></param>
        /// <returns>Returns TransactionOrderNo</returns>
        public string DirectTransaction(String userName, string tenantCode, Transaction transaction)
        {
            // The creator is taken from the userName argument; transaction.CreatedBy is not
            // consulted here.
            String createdBy = userName;
            string strTransactionOrderNo = string.Empty;

            // Unlike most methods in this class, there is no logger or catch here, so any lookup
            // or database failure reaches the caller without being logged.
            TenantData tenant = new TenantHelper().GetTenantData(tenantCode);
            // Transactions live in the tenant's local database, not in the application database
            // used for parts and bins.
            DBHelper dbHelper = new DBHelper(tenant, DBHelper.DatabaseType.Local);
            // Every tracking field of the transaction, including ERP notification, verification
            // and retry state, is sent on insert alongside the payload in TransactionData.
            List<DbParameter> parameters = new List<DbParameter>
            {
                dbHelper.GetParameter(DBParameterLocal.ParentTransactionId, transaction.ParentTransactionId),
                dbHelper.GetParameter(DBParameterLocal.UserId, transaction.UserId),
                dbHelper.GetParameter(DBParameterLocal.TransactionTypeId, transaction.TransactionTypeId),
                dbHelper.GetParameter(DBParameterLocal.Company, transaction.Company),
                dbHelper.GetParameter(DBParameterLocal.Warehouse, transaction.Warehouse),
                dbHelper.GetParameter(DBParameterLocal.TransactionData, transaction.TransactionData),
                dbHelper.GetParameter(DBParameterLocal.PartsCount, transaction.PartsCount),
                dbHelper.GetParameter(DBParameterLocal.CreatedBy, createdBy),
                dbHelper.GetParameter(DBParameterLocal.ERPNotificationReceived, transaction.ERPNotificationReceived),
                dbHelper.GetParameter(DBParameterLocal.ERPNotificationReceivedOn, transaction.ERPNotificationReceivedOn),
                dbHelper.GetParameter(DBParameterLocal.TransactionVerifiedStatus, transaction.TransactionVerifiedStatus),
                dbHelper.GetParameter(DBParameterLocal.SuccessCount, transaction.SuccessCount),
                dbHelper.GetParameter(DBParameterLocal.FailureCount, transaction.FailureCount),
                dbHelper.GetParameter(DBParameterLocal.TransactionVerifiedStatusOn, transaction.TransactionVerifiedStatusOn),
                dbHelper.GetParameter(DBParameterLocal.RetryAttempted, transaction.RetryAttempted),
                dbHelper.GetParameter(DBParameterLocal.RetryAttemptedOn, transaction.RetryAttemptedOn),
                dbHelper.GetParameter(DBParameterLocal.RetrySuccessStatus, transaction.RetrySuccessStatus)
            };
            using (DbDataReader rdr = dbHelper.GetDataReader(DBPropertyLocal.trnTransaction, parameters))
            {
                if (rdr != null)
                {
                    // If several rows come back, the order number of the last one wins; with no
                    // rows the result stays an empty string, which callers treat as failure.
                    while (rdr.Read())
                    {
                        // A database null here converts to an empty string through ToString.
                        strTransactionOrderNo = rdr["TransactionOrderNo"].ToString();
                    }
                }
            }
            return strTransactionOrderNo;
        }

        /// <summary>
        /// In DB Update transactionData where transactionId = transactionId
        /// </summary>
        /// <param name="tenantCode"></param>
        /// <param name="transaction"></param>
        /// <returns>Returns the result of the update</returns>
        public int UpdateTransaction(int transactionId, String userName, string tenantCode, Transaction transaction)
        {
            // The modifier comes from the userName argument, mirroring how DirectTransaction sets
            // the creator.
            String modifiedBy = userName;

            TenantData tenant = new TenantHelper().GetTenantData(tenantCode);
            DBHelper dbHelper = new DBHelper(tenant, DBHelper.DatabaseType.Local);
            List<DbParameter> parameters = new List<DbParameter>
            {
                dbHelper.GetParameter(DBParameterLocal.TransactionId, transactionId),
                dbHelper.GetParameter(DBParameterLocal.UserId, transaction.UserId),
                dbHelper.GetParameter(DBParameterLocal.TransactionTypeId, transaction.TransactionTypeId),
                dbHelper.GetParameter(DBParameterLocal.Company, transaction.Company),
                dbHelper.GetParameter(DBParameterLocal.Warehouse, transaction.Warehouse),
                dbHelper.GetParameter(DBParameterLocal.TransactionData, transaction.TransactionData),
                dbHelper.GetParameter(DBParameterLocal.PartsCount, transaction.PartsCount),
                dbHelper.GetParameter(DBParameterLocal.ModifiedBy, modifiedBy),
                dbHelper.GetParameter(DBParameterLocal.ERPNotificationReceived, transaction.ERPNotificationReceived),
                dbHelper.GetParameter(DBParameterLocal.ERPNotificationReceivedOn, transaction.ERPNotificationReceivedOn),
                dbHelper.GetParameter(DBParameterLocal.TransactionVerifiedStatus, transaction.TransactionVerifiedStatus),
                dbHelper.GetParameter(DBParameterLocal.SuccessCount, transaction.SuccessCount),
                dbHelper.GetParameter(DBParameterLocal.FailureCount, transaction.FailureCount),
                dbHelper.GetParameter(DBParameterLocal.TransactionVerifiedStatusOn, transaction.TransactionVerifiedStatusOn),
                dbHelper.GetParameter(DBParameterLocal.RetryAttempted, transaction.RetryAttempted),
                dbHelper.GetParameter(DBParameterLocal.RetryAttemptedOn, transaction.RetryAttemptedOn),
                dbHelper.GetParameter(DBParameterLocal.RetrySuccessStatus, transaction.RetrySuccessStatus)
            };
            // Passes through whatever integer ExecuteNonQuery reports, without logging or
            // exception handling.
            return dbHelper.ExecuteNonQuery(DBPropertyLocal.SettrnTransaction, parameters);
        }

        /// <summary>
        /// To get TransactionTypeId
        /// </summary>
        /// <param name="tenantCode"></param>
        /// <returns>Returns integer TransactionType</returns>
        public int GetTransactionType(string tenantCode, string trnsactionType)
        {
            // The catch only rethrows, so errors behave as if there were no try block and are not
            // logged.
            try
            {
                TenantData tenant = new TenantHelper().GetTenantData(tenantCode);
                DBHelper dbHelper = new DBHelper(tenant, DBHelper.DatabaseType.Local);
                List<DbParameter> parameters = new List<DbParameter>
                {
                    dbHelper.GetParameter(DBParameterLocal.TransactionType, trnsactionType)
                };
                // Convert.ToInt32 turns a null scalar into 0, so an unknown type name can come
                // back as 0 instead of an error, while a database null throws
                // InvalidCastException.
                return Convert.ToInt32(dbHelper.ExecuteScalar(DBPropertyLocal.TransactionType, parameters));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get Transaction Detail by TransactionOrderNo
        /// </summary>
        /// <param name="tenantCode"></param>
        /// <param name="TransactionOrderNo"></param>
        /// <returns>Retunrs Transaction object</returns>
        public Transaction GetTransactionDetail(string tenantCode, string TransactionOrderNo)
        {
            try
            {
                // Created before the query, so an order number with no matching row returns a
                // Transaction with a TransactionId of 0 and default data rather than null.
                Transaction transaction = new Transaction();
                TenantData tenant = new TenantHelper().GetTenantData(tenantCode);
                DBHelper dbHelper = new DBHelper(tenant, DBHelper.DatabaseType.Local);
                List<DbParameter> parameters = new List<DbParameter>
                {
                    dbHelper.GetParameter(DBParameterLocal.TransactionOrderNo, TransactionOrderNo)
                };
                // Only TransactionId and TransactionData are filled in; the other fields keep
                // their defaults.
                using (DbDataReader rdr = dbHelper.GetDataReader(DBPropertyLocal.GetTransactionByOrderNo, parameters))
                {
                    if (rdr != null)
                    {
                        while (rdr.Read())
                        {
                            // The Id is parsed from its text form, so an empty or non-numeric
                            // value throws FormatException; when several rows match, the last one
                            // wins.
                            transaction.TransactionId = Convert.ToInt32(rdr["TransactionId"].ToString());
                            transaction.TransactionData = rdr["TransactionData"].ToString();
                        }
                    }
                }
                return transaction;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// To Confirm Receipt Lines
        /// </summary>
        /// <param name="confirmReceiptLinesRequest"></param>
        /// <returns>Returns response</returns>
        public ConfirmReceiptLinesRespons ConfirmReceiptLines(ConfirmReceiptLinesRequest confirmReceiptLinesRequest)
        {
            // Created outside the logger scope, so it is still returned after the logger is
            // disposed.
            ConfirmReceiptLinesRespons confirmReceiptLinesRespons = new ConfirmReceiptLinesRespons();
            using (NLogger log = new NLogger(string.Empty, confirmReceiptLinesRequest.ApplicationData.TenantCode, MethodBase.GetCurrentMethod(), confirmReceiptLinesRequest))
            {
                try
                {
                    // This repository is used only for the per-company integrator URL lookup
                    // further down.
                    LocalRepository localRepository = new LocalRepository(cs.SetContext(confirmReceiptLinesRequest.ApplicationData.TenantCode));
                    Transaction transaction = new Transaction();
                    ERPIntegratorManager erpintegratorManager = new ERPIntegratorManager();

                    // The incoming TransactionId chooses the path in InsertUpdateTransaction: 0
                    // inserts a new record, any other value sends the full parameter set for that
                    // record.
                    transaction.TransactionId = confirmReceiptLinesRequest.TransactionData.TransactionId;
                    transaction.TransactionTypeId = Convert.ToInt32(confirmReceiptLinesRequest.ApplicationData.TransactionTypeId);
                    transaction.UserId = Convert.ToInt32(confirmReceiptLinesRequest.ApplicationData.UserId);
                    transaction.Company = confirmReceiptLinesRequest.CompanyNo;
                    transaction.Warehouse = confirmReceiptLinesRequest.TransactionData.Warehouse;
                    // The whole request is serialized, ApplicationData included, before the order
                    // number is written into BCIReceipt, so the stored copy holds whatever
                    // TransactionOrderNo the request arrived with.
                    transaction.TransactionData = JsonConvert.SerializeObject(confirmReceiptLinesRequest);
                    transaction.PartsCount = confirmReceiptLinesRequest.TransactionData.PartsCount;
                    // This value reaches the database as the Username parameter in
                    // InsertUpdateTransaction.
                    transaction.CreatedBy = confirmReceiptLinesRequest.ApplicationUser;

                    // InsertUpdateTransaction returns an empty string when no row comes back,
                    // which selects the "SomethingWentWrong" branch below.
                    String transactionOrderNo = InsertUpdateTransaction(confirmReceiptLinesRequest.ApplicationData.TenantCode, transaction);
                    if (transactionOrderNo != String.Empty)
                    {
                        // BCIReceipt must be non-null here; the order number is set on it so the
                        // outgoing payload carries it.
                        confirmReceiptLinesRequest.BCIReceipt.TransactionOrderNo = transactionOrderNo;
                        // SelectToken returns the value token, its Parent is the property, and
                        // Remove drops that property, so the outgoing JSON keeps the remaining
                        // members such as CompanyNo and BCIReceipt. Both properties must exist in
                        // the serialized object, or SelectToken yields null and the call throws.
                        JObject jsonObj = JObject.FromObject(confirmReceiptLinesRequest);
                        jsonObj.SelectToken("ApplicationData").Parent.Remove();
                        jsonObj.SelectToken("TransactionData").Parent.Remove();

                        string json = JsonConvert.SerializeObject(jsonObj);

                        // The endpoint is looked up per company number under the "Common" key for
                        // this tenant.
                        string bdeURL = localRepository.getBDEUrl(confirmReceiptLinesRequest.CompanyNo.ToString(), "Common", confirmReceiptLinesRequest.ApplicationData.TenantCode).URL;
                        try
                        {
                            // The URL must be set on RestClientAPI before the send, because the
                            // send itself takes no address.
                            RestClientAPI.IntegratorUrl = bdeURL;
                            // The reply is not read here; only an exception raised by the send is
                            // caught, logged and rethrown, and the outer handler then logs it a
                            // second time.
                            RestClientAPI.FireAndForget(json);
                        }
                        catch (Exception e)
                        {
                            log.logError(e);
                            throw;
                        }
                        // On success only the order number is set; Message is left at its default.
                        confirmReceiptLinesRespons.TransactionOrderNo = transactionOrderNo;
                    }
                    else
                    {
                        // "SomethingWentWrong" is a message key, the same one GetReceiptLines uses
                        // when the integrator reports an error.
                        confirmReceiptLinesRespons.TransactionOrderNo = string.Empty;
                        confirmReceiptLinesRespons.Message = "SomethingWentWrong";
                    }
                }
                catch (Exception e)
                {
                    log.logError(e);
                    throw;
                }
            }
            // Reached only when no exception was thrown; every error path rethrows instead of
            // returning a response.
            return confirmReceiptLinesRespons;
        }

        /// <summary>
        /// To insert or update transaction in Local DB
        /// </summary>
        /// <param name="tenantCode"></param>
        /// <param name="transaction"></param>
        /// <returns>Returns TransactionOrderNo</returns>
        public String InsertUpdateTransaction(string tenantCode, Transaction transaction)
        {
            // Stays empty if the reader returns no rows, which is the failure signal
            // ConfirmReceiptLines checks for.
            string strTransactionOrderNo = string.Empty;
            using (NLogger log = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, transaction))
            {
                try
                {
                    TenantData tenant = new TenantHelper().GetTenantData(tenantCode);
                    DBHelper dbHelper = new DBHelper(tenant, DBHelper.DatabaseType.Local);
                    List<DbParameter> parameters = null;
                    // A non-zero TransactionId sends the full set, including ParentTransactionId,
                    // the Id itself and all ERP, verification and retry fields; a zero Id sends
                    // only the seven basic fields, so those tracking fields are not set on first
                    // save.
                    if (transaction.TransactionId != 0)
                    {
                        parameters = new List<DbParameter>
                        {
                            dbHelper.GetParameter(DBParameterLocal.ParentTransactionId, transaction.ParentTransactionId),
                            dbHelper.GetParameter(DBParameterLocal.UserId, transaction.UserId),
                            dbHelper.GetParameter(DBParameterLocal.Company, transaction.Company),
                            dbHelper.GetParameter(DBParameterLocal.Warehouse, transaction.Warehouse),
                            dbHelper.GetParameter(DBParameterLocal.TransactionTypeId, transaction.TransactionTypeId),
                            dbHelper.GetParameter(DBParameterLocal.TransactionId, transaction.TransactionId),
                            dbHelper.GetParameter(DBParameterLocal.TransactionData, transaction.TransactionData),
                            dbHelper.GetParameter(DBParameterLocal.PartsCount, transaction.PartsCount),
                            dbHelper.GetParameter(DBParameterLocal.Username, transaction.CreatedBy),
                            dbHelper.GetParameter(DBParameterLocal.ERPNotificationReceived, transaction.ERPNotificationReceived),
                            dbHelper.GetParameter(DBParameterLocal.ERPNotificationReceivedOn, transaction.ERPNotificationReceivedOn),
                            dbHelper.GetParameter(DBParameterLocal.TransactionVerifiedStatus, transaction.TransactionVerifiedStatus),
                            dbHelper.GetParameter(DBParameterLocal.SuccessCount, transaction.SuccessCount),
                            dbHelper.GetParameter(DBParameterLocal.FailureCount, transaction.FailureCount),
                            dbHelper.GetParameter(DBParameterLocal.TransactionVerifiedStatusOn, transaction.TransactionVerifiedStatusOn),
                            dbHelper.GetParameter(DBParameterLocal.RetryAttempted, transaction.RetryAttempted),
                            dbHelper.GetParameter(DBParameterLocal.RetryAttemptedOn, transaction.RetryAttemptedOn),
                            dbHelper.GetParameter(DBParameterLocal.RetrySuccessStatus, transaction.RetrySuccessStatus)
                        };
                    }
                    else
                    {
                        parameters = new List<DbParameter>
                        {
                            dbHelper.GetParameter(DBParameterLocal.UserId, transaction.UserId),
                            dbHelper.GetParameter(DBParameterLocal.Company, transaction.Company),
                            dbHelper.GetParameter(DBParameterLocal.Warehouse, transaction.Warehouse),
                            dbHelper.GetParameter(DBParameterLocal.TransactionTypeId, transaction.TransactionTypeId),
                            dbHelper.GetParameter(DBParameterLocal.TransactionData, transaction.TransactionData),
                            dbHelper.GetParameter(DBParameterLocal.PartsCount, transaction.PartsCount),
                            dbHelper.GetParameter(DBParameterLocal.Username, transaction.CreatedBy)
                        };
                    }
                    // The same procedure name is called with either parameter shape.
                    using (DbDataReader rdr = dbHelper.GetDataReader(DBPropertyLocal.InsertUpdateTransaction, parameters))
                    {
                        if (rdr != null)
                        {
                            while (rdr.Read())
                            {
                                // If several rows come back, the last order number read is
                                // returned.
                                strTransactionOrderNo = rdr["TransactionOrderNo"].ToString();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    log.logError(e);
                    throw;
                }
            }
            return strTransactionOrderNo;
        }

        /// <summary>
        /// To get Receipt Lines from ERP 
        /// </summary>
        /// <param name="retrieveReceiptLinesRequest"></param>
        /// <returns>Returns RetrieveReceiptLinesResponse</returns>
        public RetrieveReceiptLinesResponse GetReceiptLines(RetrieveReceiptLinesRequest retrieveReceiptLinesRequest)
        {
            // Message is set to an empty list before anything else, so every non-throwing path
            // returns a non-null list, and an empty list means no error was found.
            using (NLogger log = new NLogger(string.Empty, retrieveReceiptLinesRequest.ApplicationData.TenantCode, MethodBase.GetCurrentMethod(), retrieveReceiptLinesRequest))
            {
                RetrieveReceiptLinesResponse retrieveReceiptLinesResponse = new RetrieveReceiptLinesResponse();
                retrieveReceiptLinesResponse.Message = new List<String>();
                try
                {
                    string tenantCode = retrieveReceiptLinesRequest.ApplicationData.TenantCode;
                    string culture = retrieveReceiptLinesRequest.ApplicationData.Culture;
                    // Used only to look up the integrator URL for the request's company.
                    LocalRepository localRepository = new LocalRepository(cs.SetContext(tenantCode));
                    ERPIntegratorManager erpintegratorManager = new ERPIntegratorManager();

                    LocalizationMgr localizationMgr = new LocalizationMgr();
                    // Support to call BDE API's END Point dynamically by Company Number
                    JObject jsonObj = JObject.FromObject(retrieveReceiptLinesRequest);
                    // Only ApplicationData is stripped before sending; the rest of the request
                    // goes to the integrator as is.
                    jsonObj.SelectToken("ApplicationData").Parent.Remove();

                    string json = JsonConvert.SerializeObject(jsonObj);

                    // Set immediately before MakeRequest, because the request uses whatever URL is
                    // currently set on RestClientAPI.
                    RestClientAPI.IntegratorUrl = localRepository.getBDEUrl(retrieveReceiptLinesRequest.CompanyNo.ToString(), "Common", retrieveReceiptLinesRequest.ApplicationData.TenantCode).URL;
                    // Unlike ConfirmReceiptLines, this call waits for the reply text, which is
                    // then sorted into an empty reply, an exception or error wrapper, or JSON
                    // data.
                    string strRetrievePurchaseLines = RestClientAPI.MakeRequest(json);
                    if (string.IsNullOrEmpty(strRetrievePurchaseLines))
                    {
                        // An empty or null reply becomes a localized text looked up by key for the
                        // request's culture and tenant, rather than a raw key.
                        string appStrKey = localizationMgr.GetLocalizationForKey("lbl_BDE_response_is_null", culture, tenantCode);
                        retrieveReceiptLinesResponse.Message.Add(appStrKey);
                    }
                    else if (strRetrievePurchaseLines.ToLower().Contains("<exception>") && strRetrievePurchaseLines.ToLower().Contains("</exception>"))
                    {
                        // Example: "<Exception>Internal Server Error</Exception>" loses its tags,
                        // the trimmed lower-case text contains "internal server error", and the
                        // message becomes the key "GenericBDEerror"; any other text is passed on
                        // as the message without trimming.
                        string exceptionResponse = strRetrievePurchaseLines.Replace("<exception>", "").Replace("</exception>", "").Replace("<Exception>", "").Replace("</Exception>", "");
                        exceptionResponse = exceptionResponse.Trim().ToLower().Contains("internal server error") ? "GenericBDEerror" : exceptionResponse;
                        retrieveReceiptLinesResponse.Message.Add(exceptionResponse);
                    }
                    else if (strRetrievePurchaseLines.ToLower().Contains("<error>") && strRetrievePurchaseLines.ToLower().Contains("</error>"))
                    {
                        string exceptionResponse = strRetrievePurchaseLines.Replace("<error>", "").Replace("</error>", "").Replace("<Error>", "").Replace("</Error>", "");
                        exceptionResponse = exceptionResponse.Trim().ToLower().Contains("internal server error") ? "GenericBDEerror" : exceptionResponse;
                        retrieveReceiptLinesResponse.Message.Add(exceptionResponse);
                    }
                    else
                    {
                        // Any reply without those wrappers is treated as JSON, so a reply that is
                        // not valid JSON throws and is logged and rethrown below.
                        retrieveReceiptLinesResponse = JsonConvert.DeserializeObject<RetrieveReceiptLinesResponse>(strRetrievePurchaseLines);
                        // Replaced with a fresh list so messages carried in the reply are
                        // discarded and only the checks below add entries.
                        retrieveReceiptLinesResponse.Message = new List<string>();
                        // Checks run in order and add at most one message: a top-level Error gives
                        // "SomethingWentWrong", otherwise a receipt ErrorMessage is passed on as
                        // is, otherwise both totals being zero gives "NoData". When Error is
                        // empty, SubmitRetrieveReceiptLinesResponse and its BCIReceipt must be
                        // present or the next test throws.
                        if (!String.IsNullOrEmpty(retrieveReceiptLinesResponse.Error))
                        {
                            retrieveReceiptLinesResponse.Message.Add("SomethingWentWrong");
                        }
                        else if (!String.IsNullOrEmpty(retrieveReceiptLinesResponse.SubmitRetrieveReceiptLinesResponse.BCIReceipt.ErrorMessage))
                        {
                            retrieveReceiptLinesResponse.Message.Add(retrieveReceiptLinesResponse.SubmitRetrieveReceiptLinesResponse.BCIReceipt.ErrorMessage);
                        }
                        else if (retrieveReceiptLinesResponse.SubmitRetrieveReceiptLinesResponse.BCIReceipt.TotalPurchaseLines == 0 && retrieveReceiptLinesResponse.SubmitRetrieveReceiptLinesResponse.BCIReceipt.TotalReceiptLines == 0)
                        {
                            retrieveReceiptLinesResponse.Message.Add("NoData");
                        }
                    }
                    // An empty Message list means the data is usable; otherwise it holds one
                    // message key or text.
                    return retrieveReceiptLinesResponse;
                }
                catch (Exception e)
                {
                    log.logError(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Get Parts for Vendor Mapping 
        /// </summary>
        /// <param name="company"></param>
        /// <param name="part"></param>
        /// <param name="warehouse"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <param name="tenantCode"></param>
        /// <returns></returns>
        public List<PartCode> GetMasterPartsForVendorMapping(string company, string part, string warehouse, int pageNumber, int pageSize, string tenantCode, string exactMatch = "")
        {
            // A null exactMatch is logged as an empty string.
            using (NLogger log = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), company, part, warehouse, pageNumber, pageSize, tenantCode, (String.IsNullOrEmpty(exactMatch)) ? "" : exactMatch))
            {
                try
                {
                    TenantData tenant = new TenantHelper().GetTenantData(tenantCode);
                    List<PartCode> lstPartCodes = new List<PartCode>();
                    DBHelper dbHelper = new DBHelper(tenant, DBHelper.DatabaseType.Application);
                    // As in GetBinLocations, an empty or null exactMatch is sent as a database
                    // null rather than an empty string.
                    List<DbParameter> parameters = new List<DbParameter>
                    {
                        dbHelper.GetParameter(DBParameter.Company, company),
                        dbHelper.GetParameter(DBParameter.Part, part),
                        dbHelper.GetParameter(DBParameter.Warehouse, warehouse),
                        dbHelper.GetParameter(DBParameter.PageIndex, pageNumber),
                        dbHelper.GetParameter(DBParameter.PageSize, pageSize),
                        dbHelper.GetParameter(DBParameter.ExactMatch, !String.IsNullOrEmpty(exactMatch) ? exactMatch : DBNull.Value)
                    };
                    // Reads from the application database; rows are mapped with the same four
                    // columns that getPartCodes uses.
                    using (DataSet ds = dbHelper.GetDataSet(DBProperty.GetMasterPartsForVendorMapping, parameters))
                    {
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                PartCode partCode = new PartCode();
                                partCode.Part = row.Field<string>("part");
                                partCode.Suffix = row.Field<string>("suffix");
                                partCode.Description = row.Field<string>("Description");
                                partCode.Item = row.Field<string>("Item");
                                lstPartCodes.Add(partCode);
                            }
                        }
                    }
                    // Empty when the procedure returns no table or no rows, never null.
                    return lstPartCodes;
                }
                catch (Exception e)
                {
                    log.logError(e);
                    throw;
                }
            }
        }
    }
}
