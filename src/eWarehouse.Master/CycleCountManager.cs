/*
 * Handles cycle counting for one tenant in three steps: reading candidate parts from the tenant's
 * ERP database through a stored procedure, fetching cycle count order details from the integrator
 * service and waiting for the reply, and submitting counted lines. Submitting first records a
 * transaction locally, then posts the lines to the integrator without reading its response. Each
 * method builds its own tenant-specific database helper or repository from the tenant code. Each
 * method logs any exception through an NLogger scope and rethrows it. The integrator address is
 * assigned on the RestClientAPI type itself rather than on an instance, so it must be set right
 * before each request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eWarehouse.Master
{
    public class CycleCountManager
    {
        #region Global Defined Variables
        /// <summary>
        /// Turns a tenant code into the context that LocalRepository needs, which is used to look
        /// up the integrator URL.
        /// </summary>
        private eWarehouse.Data.Common.ConnectionSetting cs = new eWarehouse.Data.Common.ConnectionSetting();

        /// <summary>
        /// Persists the transaction record that supplies the transaction number sent with submitted
        /// cycle count lines.
        /// </summary>
        private TransactionsManager transactionsManager = new TransactionsManager();
        #endregion

        #region Get Parts from ERP for cycle count 

        /// <summary>
        /// Get Parts from ERP for cycle count
        /// </summary>
        /// <param name="part">Part number</param>
        /// <param name="warehouse">Warehouse</param>
        /// <param name="company">Company</param>
        /// <param name="allowCCOrderCreation">allow CC Order Creation</param>
        /// <param name="location">Storage Location</param>
        /// <param name="tenantCode">Tenant code for multi tennancy database</param>
        /// <returns>Get Parts from ERP for cycle count</returns>
        public List<Model.Master.PartCode> GetPartsForCycleCount(string part, string warehouse, string company, string allowCCOrderCreation, string location, string tenantCode)
        {
            // The logger scope wraps the whole method and receives every argument, so the call is
            // logged even when it fails.
            using (Common.NLogger logger = new Common.NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), new object[] { part, warehouse, company, allowCCOrderCreation, location, tenantCode }))
            {
                try
                {
                    // get the tenant information based on tenant code from database
                    Model.Common.TenantData tenantData = new Data.Common.TenantHelper().GetTenantData(tenantCode);

                    List<Model.Master.PartCode> partCodes = new List<Model.Master.PartCode>();
                    // Points at the tenant's ERP database rather than the local one, which is
                    // where the stored procedure lives.
                    Data.Common.DBHelper dbHelper = new Data.Common.DBHelper(tenantData, Data.Common.DBHelper.DatabaseType.ERP);

                    List<DbParameter> Parameters = new List<DbParameter>
                    {
                        dbHelper.GetParameter(Data.ERP.DBParameter.Part, part),
                        dbHelper.GetParameter(Data.ERP.DBParameter.Warehouse, warehouse),
                        dbHelper.GetParameter(Data.ERP.DBParameter.Company, company),
                        dbHelper.GetParameter(Data.ERP.DBParameter.Location, location),
                        dbHelper.GetParameter(Data.ERP.DBParameter.AllowCCOrderCreation, allowCCOrderCreation)
                    };


                    using (System.Data.DataSet dataSet = dbHelper.GetDataSet(Data.ERP.DBProperty.GetPartsForCycleCounting, Parameters, CommandType.StoredProcedure))
                    {
                        // Without this guard a missing table would throw; with it an empty result
                        // gives an empty list, never null.
                        if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow row in dataSet.Tables[0].Rows)
                            {
                                // Field<string> maps DBNull to null, but a column missing from the
                                // result set throws ArgumentException.
                                partCodes.Add(new Model.Master.PartCode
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
                    logger.logError(ex);
                    // A bare throw keeps the original stack trace, so callers see the same
                    // exception after it is logged.
                    throw;
                }
            }
        }
        #endregion


        #region RetrieveCycleCountOrderDetails
        public Model.Application.RetrieveCycleCountOrderDetailsResponse RetrieveCycleCountOrderDetails(Model.Application.RetrieveCycleCountOrderDetailsRequest retrieveCycleCountOrderDetailsRequest)
        {
            // ApplicationData is read before the try, so a null request or ApplicationData throws
            // here and is not logged by this method's catch.
            using (Common.NLogger logger = new Common.NLogger(string.Empty, retrieveCycleCountOrderDetailsRequest.ApplicationData.TenantCode, MethodBase.GetCurrentMethod(), new object[] { retrieveCycleCountOrderDetailsRequest}))
            {
                Model.Application.RetrieveCycleCountOrderDetailsResponse retrieveCycleCountOrderDetailsResponse = new Model.Application.RetrieveCycleCountOrderDetailsResponse();
                // Message is created up front so that every error branch can add to it.
                retrieveCycleCountOrderDetailsResponse.Message = new List<string>();
                try
                {
                    string tenantCode = retrieveCycleCountOrderDetailsRequest.ApplicationData.TenantCode;
                    string languageCulture = retrieveCycleCountOrderDetailsRequest.ApplicationData.Culture;
                    var _localrepo = new Data.Local.LocalRepository(cs.SetContext(tenantCode));
                    var _localization = new Common.LocalizationMgr();
                    JObject jRetrieveCycleCountOrderDetails = JObject.FromObject(retrieveCycleCountOrderDetailsRequest);

                    // SelectToken returns the value and Parent is its JProperty, so the whole
                    // ApplicationData property is dropped and only the business fields are sent.
                    jRetrieveCycleCountOrderDetails.SelectToken("ApplicationData").Parent.Remove();

                    string jsonRetrieveCycleCountOrderDetails = JsonConvert.SerializeObject(jRetrieveCycleCountOrderDetails);
                    // The integrator URL is chosen per company number under the "Common" key, then
                    // assigned on RestClientAPI before the call.
                    Common.RestClientAPI.IntegratorUrl = _localrepo.getBDEUrl(retrieveCycleCountOrderDetailsRequest.CompanyNo.ToString(), "Common", retrieveCycleCountOrderDetailsRequest.ApplicationData.TenantCode).URL;
                    var responseData = Common.RestClientAPI.MakeRequest(jsonRetrieveCycleCountOrderDetails, string.Empty, true);

                    if (string.IsNullOrEmpty(responseData))
                    {
                        // if no data found (null response from BDE)
                        string nodata = _localization.GetLocalizationForKey("lbl_BDE_response_is_null", languageCulture, tenantCode);
                        // This is the only branch that returns localized text; the other branches
                        // return raw text or fixed keys.
                        retrieveCycleCountOrderDetailsResponse.Message.Add(nodata);
                    }
                    else if (responseData.ToLower().Contains("<exception>") && responseData.ToLower().Contains("</exception>"))
                    {
                        // The tag check ignores case, but only lower-case and title-case tags are
                        // stripped. For example "<exception>Internal Server Error</exception>"
                        // becomes "GenericBDEerror", while other text is returned untrimmed.
                        string exp = responseData.Replace("<exception>", "").Replace("</exception>", "").Replace("<Exception>", "").Replace("</Exception>", "");
                        exp = exp.Trim().ToLower().Contains("internal server error") ? "GenericBDEerror" : exp;
                        retrieveCycleCountOrderDetailsResponse.Message.Add(exp);
                    }
                    else if (responseData.ToLower().Contains("<error>") && responseData.ToLower().Contains("</error>"))
                    {
                        // This branch is checked after the exception branch, so a reply holding
                        // both tag pairs is reported as an exception.
                        string error = responseData.Replace("<error>", "").Replace("</error>", "").Replace("<Error>", "").Replace("</Error>", "");
                        error = error.Trim().ToLower().Contains("internal server error") ? "GenericBDEerror" : error;
                        retrieveCycleCountOrderDetailsResponse.Message.Add(error);
                    }
                    else
                    {
                        // Deserializing replaces the whole response object, which drops the
                        // earlier Message list; that is why the list is created again below.
                        retrieveCycleCountOrderDetailsResponse = JsonConvert.DeserializeObject<Model.Application.RetrieveCycleCountOrderDetailsResponse>(responseData);
                        retrieveCycleCountOrderDetailsResponse.Message = new List<string>();
                        if (!string.IsNullOrEmpty(retrieveCycleCountOrderDetailsResponse.Error))
                        {
                            // A non-empty Error field from the integrator is reported as a fixed
                            // key rather than as its text.
                            retrieveCycleCountOrderDetailsResponse.Message.Add("SomethingWentWrong");
                        }

                        else if (retrieveCycleCountOrderDetailsResponse.SubmitRetrieveCCOrderDetailsResponse.BCICycleCount.TotalCycleCountOrderLines == 0 && retrieveCycleCountOrderDetailsResponse.SubmitRetrieveCCOrderDetailsResponse.BCICycleCount.TotalCycleCountOrderLines == 0)
                        {
                            // This branch is reached when the total of order lines is zero. The
                            // nested response objects must be in the JSON, or a
                            // NullReferenceException is raised, logged and rethrown.
                            retrieveCycleCountOrderDetailsResponse.Message.Add("NoData");
                        }
                    }

                    // Callers must inspect Message, since data and messages share this one
                    // response.
                    return retrieveCycleCountOrderDetailsResponse;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }
        }
        #endregion


        #region ProcessCycleCountOrderLines
        public Model.Application.ProcessCycleCountOrderLinesResponse ProcessCycleCountOrderLines(Model.Application.ProcessCycleCountOrderLinesRequest processCycleCountOrderLinesRequest)
        {
            // The response is created outside the logger scope and returned after the logger is
            // disposed.
            Model.Application.ProcessCycleCountOrderLinesResponse processCycleCountOrderLinesResponse = new Model.Application.ProcessCycleCountOrderLinesResponse();
            // Unlike the other methods, the user id is passed to the logger here.
            using (Common.NLogger logger = new Common.NLogger(processCycleCountOrderLinesRequest.ApplicationData.UserId, processCycleCountOrderLinesRequest.ApplicationData.TenantCode, MethodBase.GetCurrentMethod(), new object[] { processCycleCountOrderLinesRequest }))
            {
                try
                {
                    var _localrepo = new Data.Local.LocalRepository(cs.SetContext(processCycleCountOrderLinesRequest.ApplicationData.TenantCode));

                    // Create transction in DB
                    Model.Transaction.Transaction transaction = new Model.Transaction.Transaction();
                    transaction.TransactionId = processCycleCountOrderLinesRequest.TransactionData.TransactionId;
                    // Convert.ToInt32 turns null into 0 and throws FormatException on non-numeric
                    // text, which aborts before anything is stored.
                    transaction.TransactionTypeId = Convert.ToInt32(processCycleCountOrderLinesRequest.ApplicationData.TransactionTypeId);
                    transaction.UserId = Convert.ToInt32(processCycleCountOrderLinesRequest.ApplicationData.UserId);
                    transaction.Company = processCycleCountOrderLinesRequest.CompanyNo;
                    transaction.Warehouse = processCycleCountOrderLinesRequest.TransactionData.Warehouse;
                    // The stored JSON is the full request, including ApplicationData and
                    // TransactionData, captured before TransactionOrderNo is filled in below.
                    transaction.TransactionData = JsonConvert.SerializeObject(processCycleCountOrderLinesRequest);
                    transaction.PartsCount = processCycleCountOrderLinesRequest.TransactionData.PartsCount;
                    transaction.CreatedBy = processCycleCountOrderLinesRequest.ApplicationUser;
                    // An empty string returned here is treated as a failed insert.
                    string transactionNo = transactionsManager.InsertUpdateTransaction(processCycleCountOrderLinesRequest.ApplicationData.TenantCode, transaction);

                    // Any other value is used as the order number, and the integrator is only
                    // called after this record exists.
                    if (transactionNo != string.Empty)
                    {
                        // call integrator with transaction data
                        processCycleCountOrderLinesRequest.BCICycleCount.TransactionOrderNo = transactionNo;

                        // The request object already carries the new TransactionOrderNo, so the
                        // serialized payload includes it.
                        JObject jProcessCycleCountOrder = JObject.FromObject(processCycleCountOrderLinesRequest);
                        jProcessCycleCountOrder.SelectToken("ApplicationData").Parent.Remove();
                        // Both local-only sections are removed, leaving the company number and
                        // cycle count data for the integrator.
                        jProcessCycleCountOrder.SelectToken("TransactionData").Parent.Remove();
                        string jsonProcessCycleCountOrder = JsonConvert.SerializeObject(jProcessCycleCountOrder);
                        string URL = _localrepo.getBDEUrl(processCycleCountOrderLinesRequest.CompanyNo.ToString(), "Common", processCycleCountOrderLinesRequest.ApplicationData.TenantCode).URL;
                        try
                        {
                            Common.RestClientAPI.IntegratorUrl = URL;
                            // The integrator's reply is not read here, so only exceptions thrown
                            // by the call itself reach the catch below.
                            Common.RestClientAPI.FireAndForget(jsonProcessCycleCountOrder, string.Empty, true);
                        }
                        catch (Exception ex)
                        {
                            logger.logError(ex);
                            // The exception is logged here and again by the outer catch before it
                            // reaches the caller.
                            throw;
                        }
                        // Returning the number means the transaction was recorded and the request
                        // dispatched, not that the integrator processed it.
                        processCycleCountOrderLinesResponse.TransactionOrderNo = transactionNo;
                    }
                    else
                    {
                        processCycleCountOrderLinesResponse.TransactionOrderNo = string.Empty;
                        // The fixed key tells the caller that no transaction number was produced,
                        // so nothing was sent.
                        processCycleCountOrderLinesResponse.Message = "SomethingWentWrong";
                    }
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw;
                }
            }

            // Exceptions never reach this line, because both catch blocks rethrow.
            return processCycleCountOrderLinesResponse;
        }
        #endregion


    }
}
