/*
 * Serves the location transfer screens: two lookups read parts and paged bin locations from the
 * tenant's ERP database through stored procedures, and two methods work with the ERP integrator
 * over REST. Each public method resolves tenant data or a tenant context from the tenant code,
 * runs inside an NLogger scope, and logs then rethrows any exception. Retrieving transfer lines
 * forwards the request, minus ApplicationData, to the integrator and turns its text reply into a
 * response carrying message keys. Confirming first records the transaction locally through
 * InsertUpdateTransaction, then sends the request stamped with the returned order number without
 * waiting for a reply.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.ERP;
using eWarehouse.Model.Application;
using Newtonsoft.Json.Linq;
using eWarehouse.Model.Transaction;
using Newtonsoft.Json;
using eWarehouse.ERPIntegrator;
using eWarehouse.Data.Local;
using eWarehouse.Model.Master;
using eWarehouse.Model.Common;

namespace eWarehouse.Master
{

    public class LocationTransferManager
    {
        /// <summary>
        /// Used only to build the tenant-specific LocalRepository in the two integrator methods;
        /// the ERP lookups and InsertUpdateTransaction reach their databases through DBHelper and
        /// TenantHelper instead.
        /// </summary>
        private ConnectionSetting cs = new ConnectionSetting();
        /// <summary>
        /// Calls the parts stored procedure with part, warehouse and company and maps each row of
        /// the first result table to a PartCode.
        /// </summary>
        public List<PartCode> getPartCodes(string part, string warehouse, string company, string tenantCode)
        {
            // The logger is given the method and its arguments and is disposed when the call ends;
            // the catch below logs the error and rethrows it unchanged with throw;.
            using (var logger = new eWarehouse.Common.NLogger(string.Empty, tenantCode, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { part, warehouse, company, tenantCode }))
            {
                try
                {
                    
                    eWarehouse.Model.Common.TenantData tenantData = new eWarehouse.Data.Common.TenantHelper().GetTenantData(tenantCode);

                    List<PartCode> lstPartCode = new List<PartCode>();
                    // Queries the ERP database for this tenant, unlike InsertUpdateTransaction,
                    // which writes to the Local database.
                    DBHelper dbHelper = new DBHelper(tenantData, DBHelper.DatabaseType.ERP);
                    List<System.Data.Common.DbParameter> paramList = new List<System.Data.Common.DbParameter>();
                    
                    paramList.Add(dbHelper.GetParameter(DBParameter.Part, part));
                    paramList.Add(dbHelper.GetParameter(DBParameter.Warehouse, warehouse));
                    paramList.Add(dbHelper.GetParameter(DBParameter.Company, company));
                    using (DataSet dataSet = dbHelper.GetDataSet(DBProperty.GetPartsForLocationTransfer, paramList, CommandType.StoredProcedure))
                    {
                        // A null DataSet, no tables or zero rows all leave the list empty.
                        if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                            {
                                // Field<string> yields null for a DBNull column, so a row with
                                // missing suffix or description still maps, with that property
                                // null.
                                lstPartCode.Add(new PartCode
                                {
                                    Part = dataRow.Field<string>("part"),
                                    Suffix = dataRow.Field<string>("suffix"),
                                    Description = dataRow.Field<string>("Description"),
                                    Item = dataRow.Field<string>("Item")
                                });
                            }
                        }
                    }
                    // Never returns null; a search with no matches gives an empty list.
                    return lstPartCode;
                }
                catch (Exception e)
                {
                    logger.logError(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns one page of bin locations; pageNumber and pageSize are forwarded as PageIndex
        /// and PageSize, so the paging itself happens in the stored procedure.
        /// </summary>
        public List<BinLocation> GetBinLocations(string company, string warehouse, string searchCriteria, int pageNumber, int pageSize, string tenantCode, string exactMatch = "")
        {
            // exactMatch is logged as an empty string when it is null, keeping the argument array
            // free of nulls.
            using (var logger = new eWarehouse.Common.NLogger(string.Empty, tenantCode, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { company, warehouse, searchCriteria, pageNumber, pageSize, tenantCode, string.IsNullOrEmpty(exactMatch) ? "" : exactMatch }))
            {
                try
                {
                    eWarehouse.Model.Common.TenantData tenantData = new eWarehouse.Data.Common.TenantHelper().GetTenantData(tenantCode);

                    List<BinLocation> lstBinLocation = new List<BinLocation>();
                    DBHelper dbHelper = new DBHelper(tenantData, DBHelper.DatabaseType.ERP);
                    // An empty or null exactMatch is sent as DBNull, and any other text is passed
                    // through; for example "" becomes DBNull while "A-01" is sent as A-01.
                    List<System.Data.Common.DbParameter> paramList = new List<System.Data.Common.DbParameter>() {
                        dbHelper.GetParameter(DBParameter.Company, company),
                        dbHelper.GetParameter(DBParameter.Warehouse, warehouse),
                        dbHelper.GetParameter(DBParameter.SearchCriteria, searchCriteria),
                        dbHelper.GetParameter(DBParameter.PageIndex, pageNumber),
                        dbHelper.GetParameter(DBParameter.PageSize, pageSize),
                        dbHelper.GetParameter(DBParameter.ExactMatch, string.IsNullOrEmpty(exactMatch) ? System.DBNull.Value : exactMatch)
                    };
                    using (DataSet dataSet = dbHelper.GetDataSet(DBProperty.GetBinLocationsForLocationTransfer, paramList, CommandType.StoredProcedure))
                    {
                        if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                            {
                                // Field<long> needs RowNum to be a non-null value of type long; a
                                // DBNull or another numeric type in that column throws
                                // InvalidCastException, which is logged and rethrown.
                                lstBinLocation.Add(new BinLocation
                                {
                                    RowNum = dataRow.Field<long>("RowNum"),
                                    Location = dataRow.Field<string>("Location")
                                });
                            }
                        }
                    }
                    return lstBinLocation;
                }
                catch (Exception e)
                {
                    logger.logError(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Posts the request to the integrator synchronously and classifies the text reply: empty,
        /// an exception-tagged or error-tagged message, or JSON that is deserialized into the
        /// response.
        /// </summary>
        public RetrieveLocationTransferLinesResponse RetrieveLocationTransferDetails(RetrieveLocationTransferLinesRequest retrieveLocationTransferLinesRequest)
        {
            using (var logger = new eWarehouse.Common.NLogger(string.Empty, retrieveLocationTransferLinesRequest.ApplicationData.TenantCode, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { retrieveLocationTransferLinesRequest }))
            {
                // Created before the try so that the empty and tagged-reply branches can return it
                // with only Message filled.
                var retrieveLocationTransferLinesResponse = new RetrieveLocationTransferLinesResponse();
                retrieveLocationTransferLinesResponse.Message = new List<string>();
                try
                {
                    string tenantCode = retrieveLocationTransferLinesRequest.ApplicationData.TenantCode;
                    string culture = retrieveLocationTransferLinesRequest.ApplicationData.Culture;
                    LocalRepository localRepository = new LocalRepository(cs.SetContext(tenantCode));
                    LocalizationMgr localizationMgr = new LocalizationMgr();
                    // The request is turned into a JObject so that ApplicationData can be removed;
                    // SelectToken finds the value and Parent is its property, so removing the
                    // parent drops the whole key before serialization.
                    var data = JObject.FromObject(retrieveLocationTransferLinesRequest);
                    data.SelectToken("ApplicationData").Parent.Remove();
                    string jsondata = JsonConvert.SerializeObject(data);
                    // The integrator address is looked up per company and tenant.
                    var bdeAPIURL = localRepository.getBDEUrl(retrieveLocationTransferLinesRequest.CompanyNo.ToString(), "Common", retrieveLocationTransferLinesRequest.ApplicationData.TenantCode);
                    // IntegratorUrl is assigned right before the call because MakeRequest is given
                    // no address of its own.
                    RestClientAPI.IntegratorUrl = bdeAPIURL.URL;
                    string retrieveLocationTransferDetailsResponse = RestClientAPI.MakeRequest(jsondata, string.Empty, true);
                    // An empty or null reply becomes a localized message, the only branch here
                    // that goes through LocalizationMgr; the other branches add plain keys or the
                    // stripped reply text.
                    if (string.IsNullOrEmpty(retrieveLocationTransferDetailsResponse))
                    {
                        string BDEresponse = localizationMgr.GetLocalizationForKey("lbl_BDE_response_is_null", culture, tenantCode);
                        retrieveLocationTransferLinesResponse.Message.Add(BDEresponse);
                    }
                    else if (retrieveLocationTransferDetailsResponse.ToLower().Contains("<exception>") && retrieveLocationTransferDetailsResponse.ToLower().Contains("</exception>"))
                    {
                        // Detection is case-insensitive, while the replacements strip only the
                        // lowercase and capitalized tag forms; the remaining text is returned as
                        // the message.
                        string message = retrieveLocationTransferDetailsResponse.Replace("<exception>", "").Replace("</exception>", "").Replace("<Exception>", "").Replace("</Exception>", "");
                        // Any reply mentioning an internal server error is replaced by the key
                        // GenericBDEerror; for example "<exception>Internal Server
                        // Error</exception>" gives GenericBDEerror, while "<exception>Part not
                        // found</exception>" gives "Part not found".
                        message = message.Trim().ToLower().Contains("internal server error") ? "GenericBDEerror" : message;
                        retrieveLocationTransferLinesResponse.Message.Add(message);
                    }
                    else if (retrieveLocationTransferDetailsResponse.ToLower().Contains("<error>") && retrieveLocationTransferDetailsResponse.ToLower().Contains("</error>"))
                    {
                        // Same handling as the exception branch, for replies wrapped in error
                        // tags.
                        string message = retrieveLocationTransferDetailsResponse.Replace("<error>", "").Replace("</error>", "").Replace("<Error>", "").Replace("</Error>", "");
                        message = message.Trim().ToLower().Contains("internal server error") ? "GenericBDEerror" : message;
                        retrieveLocationTransferLinesResponse.Message.Add(message);
                    }
                    else
                    {
                        // The deserialized object replaces the one created above, so Message must
                        // be set again on the next line.
                        retrieveLocationTransferLinesResponse = JsonConvert.DeserializeObject<RetrieveLocationTransferLinesResponse>(retrieveLocationTransferDetailsResponse);
                        // Resetting Message drops whatever the JSON supplied, so the list holds
                        // only the keys added below.
                        retrieveLocationTransferLinesResponse.Message = new List<string>();
                        // A non-empty Error from the integrator is reported only as the key
                        // SomethingWentWrong; the error text itself stays in the Error property.
                        if (!string.IsNullOrEmpty(retrieveLocationTransferLinesResponse.Error))
                        {
                            // The ERP error text is not copied into Message; callers read it from
                            // Error if needed.
                            retrieveLocationTransferLinesResponse.Message.Add("SomethingWentWrong");
                        }
                        else if (retrieveLocationTransferLinesResponse.submitRetrieveLocationTransferLinesResponse.SELRODEXLocationTransfer.TotalOrderLines == 0 && retrieveLocationTransferLinesResponse.submitRetrieveLocationTransferLinesResponse.SELRODEXLocationTransfer.TotalOrderLines == 0)
                        {
                            // Zero total order lines is reported as NoData; the lines object is
                            // still returned as deserialized. If the nested submit or transfer
                            // objects are null, reading TotalOrderLines throws and the catch logs
                            // and rethrows.
                            retrieveLocationTransferLinesResponse.Message.Add("NoData");
                        }
                    }
                    return retrieveLocationTransferLinesResponse;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Saves the transfer as a local transaction first, and sends it to the integrator only
        /// when the save returns an order number.
        /// </summary>
        public ConfirmLocationTransferLinesResponse ConfirmProcessLocationTransfer(ConfirmLocationTransferLinesRequest confirmLocationTransferLinesRequest)
        {
            // Declared outside the logger scope so it can be returned after the logger is
            // disposed.
            ConfirmLocationTransferLinesResponse confirmLocationTransferLinesResponse = new ConfirmLocationTransferLinesResponse();
          
            using (var logger = new eWarehouse.Common.NLogger(string.Empty, confirmLocationTransferLinesRequest.ApplicationData.TenantCode, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { confirmLocationTransferLinesRequest }))
            {
                try
                {
                    LocalRepository localRepository = new LocalRepository(cs.SetContext(confirmLocationTransferLinesRequest.ApplicationData.TenantCode));
                    Transaction transaction = new Transaction();
                    ERPIntegratorManager eRPIntegratorManager = new ERPIntegratorManager();
                    transaction.TransactionId = confirmLocationTransferLinesRequest.TransactionData.TransactionId;
                    // Convert.ToInt32 turns a null into 0 and throws FormatException for
                    // non-numeric text, which ends the call through the outer catch.
                    transaction.TransactionTypeId = Convert.ToInt32(confirmLocationTransferLinesRequest.ApplicationData.TransactionTypeId);
                    transaction.UserId = Convert.ToInt32(confirmLocationTransferLinesRequest.ApplicationData.UserId);
                    transaction.Company = confirmLocationTransferLinesRequest.CompanyNo;
                    transaction.Warehouse = confirmLocationTransferLinesRequest.TransactionData.Warehouse;
                    // Serialized before the order number is stamped below, so the stored
                    // TransactionData holds the request with ApplicationData and without the new
                    // order number.
                    transaction.TransactionData = JsonConvert.SerializeObject(confirmLocationTransferLinesRequest);
                    transaction.PartsCount = confirmLocationTransferLinesRequest.TransactionData.PartsCount;
                    transaction.CreatedBy = confirmLocationTransferLinesRequest.ApplicationUser;
                    // A non-zero TransactionId takes the update path in InsertUpdateTransaction,
                    // and zero takes the insert path.
                    string transactionOrderNo = InsertUpdateTransaction(confirmLocationTransferLinesRequest.ApplicationData.TenantCode, transaction);

                    // An empty order number means the procedure returned no row or a null value;
                    // nothing is sent to the integrator in that case.
                    if (transactionOrderNo != string.Empty)
                    {
                        // Stamping the order number onto the request before serializing lets the
                        // integrator payload carry it.
                        confirmLocationTransferLinesRequest.SELRODEXLocationTransfer.TransactionOrderNo = transactionOrderNo;

                        // ApplicationData and TransactionData are removed so that only the
                        // ERP-facing part of the request is sent.
                        JObject jObject = JObject.FromObject(confirmLocationTransferLinesRequest);
                        jObject.SelectToken("ApplicationData").Parent.Remove();
                        jObject.SelectToken("TransactionData").Parent.Remove();
                        string data = JsonConvert.SerializeObject(jObject);

                        string ERPIntegratorURL = localRepository.getBDEUrl(confirmLocationTransferLinesRequest.CompanyNo.ToString(), "Common", confirmLocationTransferLinesRequest.ApplicationData.TenantCode).URL;
                        try
                        {
                            RestClientAPI.IntegratorUrl = ERPIntegratorURL;
                            // FireAndForget returns no reply here, so the order number is returned
                            // to the caller whatever the integrator later does with the payload.
                            RestClientAPI.FireAndForget(data, string.Empty, true);
                        }
                        catch (Exception e)
                        {
                            logger.logError(e);
                            throw;
                        }
                        confirmLocationTransferLinesResponse.TransactionOrderNo = transactionOrderNo;
                    }
                    else
                    {
                        // Callers get an empty order number together with the key
                        // SomethingWentWrong.
                        confirmLocationTransferLinesResponse.TransactionOrderNo = string.Empty;
                        confirmLocationTransferLinesResponse.Message = "SomethingWentWrong";
                    }

                }
                catch (Exception e)
                {
                    logger.logError(e);
                    throw;
                }
            }
            
            return confirmLocationTransferLinesResponse;
        }
        /// <summary>
        /// Calls the local InsertUpdateTransaction procedure and returns the TransactionOrderNo it
        /// reports, or an empty string when no row comes back.
        /// </summary>
        public string InsertUpdateTransaction(string tenantCode, Transaction transaction)
        {
            string result = string.Empty;
            using (var logger = new eWarehouse.Common.NLogger(string.Empty, tenantCode, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { tenantCode, transaction }))
            {
                try
                {
                    // Writes to the tenant's Local database, not to the ERP database used by the
                    // lookups.
                    DBHelper dbHelper = new DBHelper(new eWarehouse.Data.Common.TenantHelper().GetTenantData(tenantCode), DBHelper.DatabaseType.Local);
                    List<DbParameter> paramList = null;
                    // The update path also sends parent, notification, verification, count and
                    // retry fields; from ConfirmProcessLocationTransfer these are left at whatever
                    // values a new Transaction holds.
                    if (transaction.TransactionId != 0)
                    {
                        paramList = new List<DbParameter>() {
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
                    dbHelper.GetParameter(DBParameterLocal.RetrySuccessStatus, transaction.RetrySuccessStatus) };
                    }
                    else
                    {
                        // The insert path sends only the seven identifying fields.
                        paramList = new List<DbParameter>() {
                    dbHelper.GetParameter(DBParameterLocal.UserId, transaction.UserId),
                    dbHelper.GetParameter(DBParameterLocal.Company, transaction.Company),
                    dbHelper.GetParameter(DBParameterLocal.Warehouse, transaction.Warehouse),
                    dbHelper.GetParameter(DBParameterLocal.TransactionTypeId, transaction.TransactionTypeId),
                    dbHelper.GetParameter(DBParameterLocal.TransactionData, transaction.TransactionData),
                    dbHelper.GetParameter(DBParameterLocal.PartsCount, transaction.PartsCount),
                    dbHelper.GetParameter(DBParameterLocal.Username, transaction.CreatedBy)};
                    }

                    using (DbDataReader dbDataReader = dbHelper.GetDataReader(DBPropertyLocal.InsertUpdateTransaction, paramList, CommandType.StoredProcedure))
                    {
                        if (dbDataReader != null)
                        {
                            // When several rows come back, the last row's value wins; a DBNull
                            // order number becomes an empty string through ToString.
                            while (dbDataReader.Read())
                            {
                                result = dbDataReader["TransactionOrderNo"].ToString();
                            }
                        }
                    }
                    // An empty result is what ConfirmProcessLocationTransfer treats as a failed
                    // save.
                    return result;
                }
                catch (Exception e)
                {
                    logger.logError(e);
                    throw;
                }
            }
        }
    }
}
