/*
 * Reads and writes a tenant's localization resources through stored procedures. Each call first
 * resolves the tenant's connection details from its tenant code. Reads return one of three things:
 * key/value pairs for one culture, rows changed since a sync date, or the full grid of resource
 * keys with their per-language values plus the list of language columns. Writes take JSON lists
 * out of a dictionary and split them into batches of twenty. Each batch is encoded as pipe- and
 * comma-delimited strings, and the inserted, updated and deleted counts the procedure reports are
 * added up and returned as an "inserted|updated|deleted" string. Most public methods run inside an
 * NLogger scope that logs an exception before rethrowing it.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.ERP;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace eWarehouse.Master
{
    /// <summary>
    /// Every method builds its own TenantHelper and DBHelper on each call, so no tenant-specific
    /// connection is kept on the instance between calls and one instance can serve different
    /// tenants.
    /// </summary>
    public class LocalizationManager
    {
        #region Variable(s)

        ConnectionSetting cs = new();
        #endregion Variable(s)

        #region Public Method
        /// <summary>
        /// Get Localization
        /// </summary>
        /// <param name="userCulture"></param>
        /// <param name="tenantCode"></param>
        /// <returns></returns>
        public List<Localization> GetLocalization(string userCulture, string tenantCode)
        {
            // No user name is available here, so the logger gets an empty one. The scope is opened
            // outside the try block, so it is still alive when the catch logs the error and is
            // disposed only after the rethrow.
            using (NLogger nlog = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), new object[] { userCulture, tenantCode }))
            {
                try
                {
                    List<Localization> localizationList = new();

                    TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);
                    // Localization resources live in the tenant's application database, not the
                    // ERP database used by GetLocalMasterData.
                    var dbHelper = new DBHelper(tenantData, DBHelper.DatabaseType.AppDb);
                    List<DbParameter> dbParameters = new List<DbParameter>
                    {
                       dbHelper.GetParameter(DBParameterLocal.Culture,userCulture),
                    };

                    // If GetDataSet returns null, the empty list created above is returned
                    // unchanged, so callers get an empty list rather than null.
                    using (DataSet dataSet = dbHelper.GetDataSet(DBPropertyLocal.GetLocalizationList, dbParameters, CommandType.StoredProcedure))
                    {
                        if (dataSet != null)
                        {
                            // Only the first result table is read. Field<string> yields null for a
                            // database null instead of throwing, so rows with missing keys or
                            // values still appear in the list.
                            localizationList = dataSet.Tables[0].AsEnumerable().Select(dataRow => new Localization
                            {
                                ResourceKey = dataRow.Field<string>("ResourceKey"),
                                ResourceValue = dataRow.Field<string>("ResourceValue")
                            }).ToList();
                        }
                    }
                    return localizationList;
                }
                catch (Exception ex)
                {
                    nlog.logError(ex);

                    throw ex;
                }
            }
        }

        /// <summary>
        /// Get Localization
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        public List<Localization> GetLocalizationData(Dictionary<string, string> dictionary)
        {
            // The dictionary must hold TenantCode, LanguageCode and LastSyncDate. A missing
            // TenantCode throws KeyNotFoundException while the logger is being built, before the
            // try block, so that failure is not logged.
            using (NLogger nlog = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), new object[] { dictionary }))
            {
                try
                {
                    List<Localization> localizationList = new List<Localization>();

                    TenantData tenantData = new TenantHelper().GetTenantData(dictionary["TenantCode"]);
                    var dbHelper = new DBHelper(tenantData, DBHelper.DatabaseType.AppDb);
                    // LastSyncDate goes to the procedure as the raw string from the dictionary;
                    // any date conversion happens in the parameter or the procedure, not here.
                    List<DbParameter> dbParameters = new List<DbParameter>
                    {
                       dbHelper.GetParameter(DBParameterLocal.LanguageCode,dictionary["LanguageCode"]),
                       dbHelper.GetParameter(DBParameterLocal.LastSyncDate,dictionary["LastSyncDate"])
                    };

                    using (DbDataReader dbDataReader = dbHelper.GetDataReader(DBPropertyLocal.GetLocalizationData, dbParameters, CommandType.StoredProcedure))
                    {
                        // A null reader or one with no rows leaves the list empty, and the method
                        // returns it instead of null.
                        if (dbDataReader != null && dbDataReader.HasRows)
                        {
                            while (dbDataReader.Read())
                            {
                                Localization local = new Localization();
                                local.ResourceKey = Convert.ToString(dbDataReader["ResourceKey"]);
                                local.ResourceValue = Convert.ToString(dbDataReader["LanguageCode"]);
                                // CreatedOn must not be null. Convert.ToDateTime throws on a
                                // database null, which aborts the whole read through the catch
                                // below.
                                local.CreatedOn = Convert.ToDateTime(dbDataReader["CreatedOn"]);
                                // A database null converts to an empty string here, so a row with
                                // no ModifiedOn keeps the property at its default instead of
                                // failing.
                                if (!string.IsNullOrEmpty(dbDataReader["ModifiedOn"].ToString()))
                                {
                                    local.ModifiedOn = Convert.ToDateTime(dbDataReader["ModifiedOn"]);
                                }
                                localizationList.Add(local);
                            }
                        }
                    }
                    return localizationList;
                }
                catch (Exception ex)
                {
                    nlog.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Get Localization Columns
        /// </summary>
        /// <param name="tenantCode"></param>
        /// <returns></returns>
        public List<SelectListItem> GetLocalizationColumns(string tenantCode)
        {
            List<SelectListItem> columns = new List<SelectListItem>();
            List<string> cultureDescriptions = new List<string>();

            using (NLogger nlog = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), new object[] { tenantCode }))
            {
                try
                {
                    TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);
                    // The list returned to the caller is the one GetColumns builds from the
                    // application database's localization column names.
                    columns = GetColumns(tenantData);
                    IEnumerable<MstCulture> mstcultureList = new LocalRepository(new ConnectionSetting().SetContext(tenantCode)).GetCulture();

                    if (mstcultureList != null && mstcultureList.Count() > 0)
                    {
                        foreach (MstCulture mstculture in mstcultureList)
                        {
                            if (!string.IsNullOrEmpty(columns.Where(x => x.Text.ToLower().Trim() == mstculture.CultureCode.ToLower().Trim()).FirstOrDefault()?.Value))
                            {
                                cultureDescriptions.Add(mstculture.CultureDesc);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    nlog.logError(ex);
                    throw;
                }
            }
            return columns;
        }

        /// <summary>
        /// Update/Add/Delete Localization
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        public string UpdateLangaugeKeys(Dictionary<string, object> dictionary)
        {
            // UserName and TenantCode are read while the logger is built, before the try block, so
            // a missing key there throws without being logged.
            using (NLogger nlog = new NLogger(dictionary["UserName"].ToString(), dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), new object[] { dictionary }))
            {
                try
                {
                    // Each of the three keys must hold a JSON array. If the text is the JSON
                    // literal null, deserialization gives a null list and the Where or Count calls
                    // below throw.
                    List<Localization> newLanguageList = JsonConvert.DeserializeObject<List<Localization>>(dictionary["NewLangList"].ToString());
                    List<Localization> updatedLanguageList = JsonConvert.DeserializeObject<List<Localization>>(dictionary["UpdateLangList"].ToString());
                    List<string> deletedLanguageList = JsonConvert.DeserializeObject<List<string>>(dictionary["DeleteLangList"].ToString());
                    string userName = dictionary["UserName"].ToString();
                    // Keys to delete are joined with pipes. For example, ["Btn.Save","Btn.Cancel"]
                    // becomes "Btn.Save|Btn.Cancel".
                    string deleteList = string.Join('|', deletedLanguageList);
                    string tenantCode = dictionary["TenantCode"].ToString();

                    TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);

                    DBHelper dbHelper = new DBHelper(tenantData, DBHelper.DatabaseType.AppDb);
                    // These three counters run across all procedure calls in the new, updated and
                    // delete phases, so the result is a grand total, not the result of the last
                    // call.
                    int inserted = 0;
                    int updated = 0;
                    int deleted = 0;
                    // The guard counts only entries that have a ResourceKey. The loop still walks
                    // the whole list, and entries without a key are dropped batch by batch in the
                    // string building.
                    if (newLanguageList.Where(x => x.ResourceKey != null).ToList().Count > 0)
                    {
                        // Items go to the procedure twenty at a time. With 45 new items, i takes
                        // 0, 20 and 40, GetRange takes 20, 20 and 5 items, and the procedure runs
                        // three times. Math.Min keeps the last range inside the list.
                        for (int i = 0; i < newLanguageList.Count; i += 20)
                        {
                            List<Localization> batchLocalization = newLanguageList.GetRange(i, Math.Min(20, newLanguageList.Count - i));
                            // Commas and pipes are stripped from keys because they are the
                            // separators used here, and single quotes are doubled. For example,
                            // "it's,a|key" becomes "it''sakey".
                            string resourceKeyList = string.Join('|', batchLocalization.Where(x => x.ResourceKey != null).Select(x => x.ResourceKey.Replace(",", "").Replace("|", "").Replace("'", "''")));
                            // Each item's values are joined by commas, and items are separated by
                            // pipes. Null or empty values become empty slots so that positions
                            // still line up. For example, ["Save", null, "Enre,gistrer"] becomes
                            // "Save,,Enregistrer".
                            string resourceValueList = string.Join('|', batchLocalization.Where(x => x.ResourceKey != null).Select(x => string.Join(',', x.ResourceValueList.Select(y => string.IsNullOrEmpty(y) ? "" : y.Replace(",", "").Replace("|", "")))));
                            // One 0 is written per kept item, so a batch of three keyed items
                            // sends "0|0|0", which lines up with the key list.
                            string isForMobileWebList = string.Join('|', batchLocalization.Where(x => x.ResourceKey != null).Select(x => 0));

                            // DeleteKeyList is empty here, so this call only carries keys and
                            // values to insert or update.
                            List<DbParameter> dbParameters = new List<DbParameter>
                                {
                                    dbHelper.GetParameter(DBParameterLocal.ResourceKeyList,resourceKeyList),
                                    dbHelper.GetParameter(DBParameterLocal.ResourceValueList,resourceValueList),
                                    dbHelper.GetParameter(DBParameterLocal.InsertedBy,userName),
                                    dbHelper.GetParameter(DBParameterLocal.IsForMobileWebList,isForMobileWebList),
                                    dbHelper.GetParameter(DBParameterLocal.DeleteKeyList,"")
                                };

                            // The procedure may return several rows, and the counts from every row
                            // are added to the running totals.
                            using (DbDataReader dbDataReader = dbHelper.GetDataReader(DBPropertyLocal.SetLocalizationList, dbParameters, CommandType.StoredProcedure))
                            {

                                if (dbDataReader != null)
                                {
                                    while (dbDataReader.Read())
                                    {
                                        inserted += Convert.ToInt32(dbDataReader["inserted"].ToString());
                                        updated += Convert.ToInt32(dbDataReader["updated"].ToString());
                                        deleted += Convert.ToInt32(dbDataReader["deleted"].ToString());
                                    }
                                }
                            }
                        }

                    }


                    // Updated entries are encoded and sent the same way as new ones, through the
                    // same procedure and in batches of twenty. This guard counts every entry,
                    // including those without a ResourceKey.
                    if (updatedLanguageList.Count > 0)
                    {
                        for (int i = 0; i < updatedLanguageList.Count; i += 20)
                        {
                            List<Localization> batchLocalization = updatedLanguageList.GetRange(i, Math.Min(20, updatedLanguageList.Count - i));
                            string resourceKeyList = string.Join('|', batchLocalization.Where(x => x.ResourceKey != null).Select(x => x.ResourceKey.Replace(",", "").Replace("|", "").Replace("'", "''")));
                            string resourceValueList = string.Join('|', batchLocalization.Where(x => x.ResourceKey != null).Select(x => string.Join(',', x.ResourceValueList.Select(y => string.IsNullOrEmpty(y) ? "" : y.Replace(",", "").Replace("|", "")))));
                            string isForMobileWebList = string.Join('|', batchLocalization.Where(x => x.ResourceKey != null).Select(x => 0));

                            List<DbParameter> dbParameters = new List<DbParameter>
                                {
                                    dbHelper.GetParameter(DBParameterLocal.ResourceKeyList,resourceKeyList),
                                    dbHelper.GetParameter(DBParameterLocal.ResourceValueList,resourceValueList),
                                    dbHelper.GetParameter(DBParameterLocal.InsertedBy,userName),
                                    dbHelper.GetParameter(DBParameterLocal.IsForMobileWebList,isForMobileWebList),
                                    dbHelper.GetParameter(DBParameterLocal.DeleteKeyList,"")

                                };

                            using (DbDataReader dbDataReader = dbHelper.GetDataReader(DBPropertyLocal.SetLocalizationList, dbParameters, CommandType.StoredProcedure))
                            {

                                if (dbDataReader != null)
                                {
                                    while (dbDataReader.Read())
                                    {
                                        inserted += Convert.ToInt32(dbDataReader["inserted"].ToString());
                                        updated += Convert.ToInt32(dbDataReader["updated"].ToString());
                                        deleted += Convert.ToInt32(dbDataReader["deleted"].ToString());
                                    }
                                }
                            }
                        }
                    }

                    // All deletions are sent in one call, with no batching. The key, value and
                    // mobile-web lists are empty, so the procedure receives only the pipe-joined
                    // delete keys.
                    if (deletedLanguageList.Count > 0)
                    {
                        List<DbParameter> dbParameters = new List<DbParameter>
                            {
                                dbHelper.GetParameter(DBParameterLocal.ResourceKeyList,""),
                                dbHelper.GetParameter(DBParameterLocal.ResourceValueList,""),
                                dbHelper.GetParameter(DBParameterLocal.InsertedBy,userName),
                                dbHelper.GetParameter(DBParameterLocal.IsForMobileWebList,""),
                                dbHelper.GetParameter(DBParameterLocal.DeleteKeyList,deleteList)
                            };

                        using (DbDataReader dbDataReader = dbHelper.GetDataReader(DBPropertyLocal.SetLocalizationList, dbParameters, CommandType.StoredProcedure))
                        {

                            if (dbDataReader != null)
                            {
                                while (dbDataReader.Read())
                                {
                                    inserted += Convert.ToInt32(dbDataReader["inserted"].ToString());
                                    updated += Convert.ToInt32(dbDataReader["updated"].ToString());
                                    deleted += Convert.ToInt32(dbDataReader["deleted"].ToString());
                                }
                            }
                        }
                    }

                    // The totals are concatenated with pipe characters. For example, 3 inserted, 2
                    // updated and 1 deleted gives "3|2|1", and with nothing to do the result is
                    // "0|0|0".
                    return inserted.ToString() + '|' + updated.ToString() + '|' + deleted.ToString();
                }
                catch (Exception ex)
                {
                    nlog.logError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Save Localization
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        public string Save(Dictionary<string, object> dictionary)
        {
            // The dictionary must hold InsertedBy, TenantCode and LanguageData. InsertedBy and
            // TenantCode are read before the try block, so a missing key there is not logged.
            using (NLogger nlog = new NLogger(dictionary["InsertedBy"].ToString(), dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), new object[] { dictionary }))
            {
                try
                {
                    string tenantCode = dictionary["TenantCode"].ToString();
                    string userName = dictionary["InsertedBy"].ToString();
                    #region [Insert Localization]
                    int inserted = 0;
                    int updated = 0;
                    int deleted = 0;
                    List<Localization> LanguageData = JsonConvert.DeserializeObject<List<Localization>>(dictionary["LanguageData"].ToString());

                    // An empty LanguageData list never enters the loop, so no procedure call is
                    // made and the method returns "0|0|0".
                    for (int i = 0; i < LanguageData.Count; i += 20)
                    {
                        List<Localization> batchLocalization = LanguageData.GetRange(i, Math.Min(20, LanguageData.Count - i));
                        // Here keys are sent as they are, with no separator stripping or quote
                        // doubling.
                        string resourceKeyList = string.Join('|', batchLocalization.Where(x => x.ResourceKey != null).Select(x => x.ResourceKey));
                        string resourceValueList = string.Join('|', batchLocalization.Where(x => x.ResourceKey != null).Select(x => string.Join(',', x.ResourceValueList.Select(y => string.IsNullOrEmpty(y) ? "" : y.Replace(",", "").Replace("|", "")))));
                        // Each item's own IsForMobileWeb value is sent. For example, a batch with
                        // flags 1 and 0 gives "1|0".
                        string isForMobileWebList = string.Join('|', batchLocalization.Where(x => x.ResourceKey != null).Select(x => x.IsForMobileWeb));

                        // Tenant data and the DB helper are rebuilt for each batch, so a batch of
                        // twenty costs one tenant lookup as well as one procedure call.
                        TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);

                        DBHelper dbHelper = new DBHelper(tenantData, DBHelper.DatabaseType.AppDb);

                        List<DbParameter> dbParameters = new List<DbParameter>
                        {
                           dbHelper.GetParameter(DBParameterLocal.ResourceKeyList,resourceKeyList),
                           dbHelper.GetParameter(DBParameterLocal.ResourceValueList,resourceValueList),
                           dbHelper.GetParameter(DBParameterLocal.InsertedBy,userName),
                           dbHelper.GetParameter(DBParameterLocal.IsForMobileWebList,isForMobileWebList),
                        };

                        using (DbDataReader dbDataReader = dbHelper.GetDataReader(DBPropertyLocal.SetLocalizationList, dbParameters, CommandType.StoredProcedure))
                        {

                            if (dbDataReader != null)
                            {
                                while (dbDataReader.Read())
                                {
                                    inserted += Convert.ToInt32(dbDataReader["inserted"].ToString());
                                    updated += Convert.ToInt32(dbDataReader["updated"].ToString());
                                    deleted += Convert.ToInt32(dbDataReader["deleted"].ToString());
                                }
                            }
                        }
                    }
                    #endregion
                    return inserted.ToString() + '|' + updated.ToString() + '|' + deleted.ToString();
                }
                catch (Exception ex)
                {
                    nlog.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Get All Locals
        /// </summary>
        /// <param name="company"></param>
        /// <param name="tenantCode"></param>
        /// <returns></returns>
        public MultiLanguage GetLocalMasterData(string company, string tenantCode)
        {
            // Company selects which ERP languages are listed, and tenantCode selects the databases
            // to use.
            using (NLogger nlog = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), new object[] { company, tenantCode }))
            {
                try
                {
                    MultiLanguage multiLanguage = new MultiLanguage();

                    TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);

                    #region [ERP Code]

                    // The list of available languages comes from the tenant's ERP database,
                    // filtered by company. Columns and resource values are read from the
                    // application database below.
                    DBHelper dbHelpererp = new DBHelper(tenantData, DBHelper.DatabaseType.ERPDb);

                    List<DbParameter> dbParameters = new List<DbParameter>
                    {
                       dbHelpererp.GetParameter(DBParameter.Company,company)
                    };

                    using (DbDataReader dbDataReader = dbHelpererp.GetDataReader(DBPropertyLocal.GetERPCultureCodes, dbParameters, CommandType.StoredProcedure))
                    {
                        if (dbDataReader != null)
                        {
                            SelectListItem code = null;
                            while (dbDataReader.Read())
                            {
                                // The display text shows the name with its code, and the value is
                                // the code alone. For example, LanguageName "French" and
                                // LanguageCode "FR" give Text "French (FR)" and Value "FR".
                                code = new SelectListItem { Text = dbDataReader["LanguageName"].ToString() + " (" + dbDataReader["LanguageCode"].ToString() + ")", Value = dbDataReader["LanguageCode"].ToString() };
                                multiLanguage.ERPLanguageList.Add(code);
                            }
                        }
                    }
                    #endregion

                    // The ERP list, the columns and the resource grid are filled in that order.
                    // Any failure among them aborts the whole result through the catch below.
                    multiLanguage.LangColumns = GetColumns(tenantData);
                    multiLanguage.Locals = GetLocals(tenantData);

                    return multiLanguage;
                }
                catch (Exception ex)
                {
                    nlog.logError(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Get Columns
        /// </summary>
        /// <param name="tenantData"></param>
        /// <returns></returns>
        public List<SelectListItem> GetColumns(TenantData tenantData)
        {
            try
            {
                List<SelectListItem> LangColumns = new List<SelectListItem>();
                DBHelper dbHelper = new DBHelper(tenantData, DBHelper.DatabaseType.AppDb);
                // The procedure is called with a null parameter list because it takes no
                // arguments. The columns it returns are the same for the whole tenant.
                using (DbDataReader dbDataReader = dbHelper.GetDataReader(DBPropertyLocal.GetLocalizationColumns, null, CommandType.StoredProcedure))
                {
                    if (dbDataReader != null && dbDataReader.HasRows)
                    {
                        while (dbDataReader.Read())
                        {
                            // Each language column name serves as both display text and value. If
                            // the reader is null or has no rows, the method returns an empty list.
                            string lang = Convert.ToString(dbDataReader["COLUMN_NAME"]);
                            LangColumns.Add(new SelectListItem { Text = lang, Value = lang });
                        }
                    }
                }
                return LangColumns;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }


        /// <summary>
        /// Add New Language
        /// </summary>
        /// <param name="erpLanguageCode"></param>
        /// <param name="gmapLanguageCode"></param>
        /// <param name="languageCode"></param>
        /// <param name="description"></param>
        /// <param name="userName"></param>
        /// <param name="tenantCode"></param>
        /// <returns></returns>
        public int AddNewLangauge(string erpLanguageCode, string gmapLanguageCode, string languageCode, string description, string userName, string tenantCode)
        {
            using (NLogger nlog = new NLogger(userName, tenantCode, MethodBase.GetCurrentMethod(), new object[] { erpLanguageCode, gmapLanguageCode, languageCode, description, userName, tenantCode }))
            {
                try
                {
                    // If the reader is null or returns no rows, 3 is returned. When there are
                    // rows, the Response from the last one read is returned.
                    int returnValue = 3;

                    TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);
                    DBHelper dbHelper = new DBHelper(tenantData, DBHelper.DatabaseType.AppDb);

                    List<DbParameter> dbParameters = new List<DbParameter>
                        {
                           dbHelper.GetParameter(DBParameterLocal.ERPLanguageCode,erpLanguageCode),
                           dbHelper.GetParameter(DBParameterLocal.GMAPLanguageCode,gmapLanguageCode),
                           dbHelper.GetParameter(DBParameterLocal.LanguageCode,languageCode),
                           dbHelper.GetParameter(DBParameterLocal.Description,description),
                           dbHelper.GetParameter(DBParameterLocal.InsertedBy,userName),

                        };

                    // All five values go to one procedure call, and the reply arrives as rows with
                    // a Response column instead of an output parameter.
                    using (DbDataReader dbDataReader = dbHelper.GetDataReader(DBPropertyLocal.SetNewLangauge, dbParameters, CommandType.StoredProcedure))
                    {
                        if (dbDataReader != null)
                        {
                            while (dbDataReader.Read())
                            {
                                returnValue = Convert.ToInt32(dbDataReader["Response"]);
                            }
                        }
                    }
                    return returnValue;
                }
                catch (Exception ex)
                {
                    nlog.logError(ex);
                    throw ex;
                }
            }
        }

        #endregion Public Method

        #region Local Data
        /// <summary>
        /// Get All Localisation
        /// </summary>
        /// <param name="tenantData"></param>
        /// <returns></returns>
        public List<Localization> GetLocals(TenantData tenantData)
        {
            try
            {
                List<Localization> Locals = new List<Localization>();
                DBHelper dbHelper = new DBHelper(tenantData, DBHelper.DatabaseType.AppDb);
                // This procedure takes no parameters and returns every resource key with all of
                // its language values in one pipe-delimited column.
                using (DbDataReader dbDataReader = dbHelper.GetDataReader(DBPropertyLocal.GetLocalizationAllData, null, CommandType.StoredProcedure))
                {
                    if (dbDataReader != null && dbDataReader.HasRows)
                    {
                        while (dbDataReader.Read())
                        {
                            Localization local = new Localization();
                            local.ResourceKey = dbDataReader["ResourceKey"].ToString();
                            // A row with ResourceValues "Save|Enregistrer" gives the list
                            // ["Save","Enregistrer"]. Split always returns at least one element,
                            // so an empty value gives a list holding one empty string.
                            string[] langArray = dbDataReader["ResourceValues"].ToString().Split('|');
                            if (langArray.Length > 0)
                            {
                                local.ResourceValueList = langArray.ToList();
                            }
                            // IsForMobileWeb must not be null. Convert.ToInt32 throws on a
                            // database null, and the catch rethrows, so no partial list is
                            // returned.
                            local.IsForMobileWeb = Convert.ToInt32(dbDataReader["IsForMobileWeb"]);

                            Locals.Add(local);
                        }
                    }
                }
                // Sorting by ResourceKey happens after all rows are read, and the result is a new
                // list.
                return Locals.OrderBy(x => x.ResourceKey).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Get Locals
        /// </summary>
        /// <param name="tenantCode"></param>
        /// <returns></returns>
        public MultiLanguage GetAllLocalData(string tenantCode)
        {
            // Builds the same columns and resource grid as GetLocalMasterData, but without the ERP
            // language list, so no company is needed and only the application database is read.
            using (NLogger nlog = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), new object[] { tenantCode }))
            {
                try
                {
                    MultiLanguage multiLanguage = new MultiLanguage();

                    TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);

                    multiLanguage.LangColumns = GetColumns(tenantData);

                    multiLanguage.Locals = GetLocals(tenantData);

                    return multiLanguage;
                }
                catch (Exception ex)
                {
                    nlog.logError(ex);
                    throw ex;
                }
            }
        }
        #endregion
    }
}
