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
            using (NLogger nlog = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), new object[] { userCulture, tenantCode }))
            {
                try
                {
                    List<Localization> localizationList = new();

                    TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);
                    var dbHelperMau = new DBHelper(tenantData, DBHelper.DatabaseType.AppDb);
                    List<DbParameter> dbParameters = new List<DbParameter>
                    {
                       dbHelperMau.GetParameter(DBParameterLocal.Culture,userCulture),
                    };

                    using (DataSet dataSetMau = dbHelperMau.GetDataSet(DBPropertyLocal.GetLocalizationList, dbParameters, CommandType.StoredProcedure))
                    {
                        if (dataSetMau != null)
                        {
                            localizationList = dataSetMau.Tables[0].AsEnumerable().Select(dataRow => new Localization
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
            using (NLogger nlog = new NLogger(string.Empty, dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), new object[] { dictionary }))
            {
                try
                {
                    List<Localization> localizationList = new List<Localization>();

                    TenantData tenantData = new TenantHelper().GetTenantData(dictionary["TenantCode"]);
                    var dbHelperMau = new DBHelper(tenantData, DBHelper.DatabaseType.AppDb);
                    List<DbParameter> dbParameters = new List<DbParameter>
                    {
                       dbHelperMau.GetParameter(DBParameterLocal.LanguageCode,dictionary["LanguageCode"]),
                       dbHelperMau.GetParameter(DBParameterLocal.LastSyncDate,dictionary["LastSyncDate"])
                    };

                    using (DbDataReader dbDataReader = dbHelperMau.GetDataReader(DBPropertyLocal.GetLocalizationData, dbParameters, CommandType.StoredProcedure))
                    {
                        if (dbDataReader != null && dbDataReader.HasRows)
                        {
                            while (dbDataReader.Read())
                            {
                                Localization local = new Localization();
                                local.ResourceKey = Convert.ToString(dbDataReader["ResourceKey"]);
                                local.ResourceValue = Convert.ToString(dbDataReader["LanguageCode"]);
                                local.CreatedOn = Convert.ToDateTime(dbDataReader["CreatedOn"]);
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
            List<SelectListItem> res1 = new List<SelectListItem>();
            List<string> days = new List<string>();

            using (NLogger nlog = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), new object[] { tenantCode }))
            {
                try
                {
                    TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);
                    res1 = GetColumns(tenantData);
                    IEnumerable<MstCulture> mstcultureList = new LocalRepository(new ConnectionSetting().SetContext(tenantCode)).GetCulture();

                    if (mstcultureList != null && mstcultureList.Count() > 0)
                    {
                        foreach (MstCulture mstculture in mstcultureList)
                        {
                            if (!string.IsNullOrEmpty(res1.Where(x => x.Text.ToLower().Trim() == mstculture.CultureCode.ToLower().Trim()).FirstOrDefault()?.Value))
                            {
                                days.Add(mstculture.CultureDesc);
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
            return res1;
        }

        /// <summary>
        /// Update/Add/Delete Localization
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        public string UpdateLangaugeKeys(Dictionary<string, object> dictionary)
        {
            using (NLogger nlog = new NLogger(dictionary["UserName"].ToString(), dictionary["TenantCode"].ToString(), MethodBase.GetCurrentMethod(), new object[] { dictionary }))
            {
                try
                {
                    List<Localization> newLanguageList = JsonConvert.DeserializeObject<List<Localization>>(dictionary["NewLangList"].ToString());
                    List<Localization> updatedLanguageList = JsonConvert.DeserializeObject<List<Localization>>(dictionary["UpdateLangList"].ToString());
                    List<string> deletedLanguageList = JsonConvert.DeserializeObject<List<string>>(dictionary["DeleteLangList"].ToString());
                    string userName = dictionary["UserName"].ToString();
                    string deleteList = string.Join('|', deletedLanguageList);
                    string tenantCode = dictionary["TenantCode"].ToString();

                    TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);

                    DBHelper dbHelperMau = new DBHelper(tenantData, DBHelper.DatabaseType.AppDb);
                    int inserted = 0;
                    int updated = 0;
                    int deleted = 0;
                    if (newLanguageList.Where(x => x.ResourceKey != null).ToList().Count > 0)
                    {
                        for (int i = 0; i < newLanguageList.Count; i += 20)
                        {
                            List<Localization> batchLocalization = newLanguageList.GetRange(i, Math.Min(20, newLanguageList.Count - i));
                            string resourceKeyList = string.Join('|', batchLocalization.Where(x => x.ResourceKey != null).Select(x => x.ResourceKey.Replace(",", "").Replace("|", "").Replace("'", "''")));
                            string resourceValueList = string.Join('|', batchLocalization.Where(x => x.ResourceKey != null).Select(x => string.Join(',', x.ResourceValueList.Select(y => string.IsNullOrEmpty(y) ? "" : y.Replace(",", "").Replace("|", "")))));
                            string isForMobileWebList = string.Join('|', batchLocalization.Where(x => x.ResourceKey != null).Select(x => 0));

                            List<DbParameter> dbParameters = new List<DbParameter>
                                {
                                    dbHelperMau.GetParameter(DBParameterLocal.ResourceKeyList,resourceKeyList),
                                    dbHelperMau.GetParameter(DBParameterLocal.ResourceValueList,resourceValueList),
                                    dbHelperMau.GetParameter(DBParameterLocal.InsertedBy,userName),
                                    dbHelperMau.GetParameter(DBParameterLocal.IsForMobileWebList,isForMobileWebList),
                                    dbHelperMau.GetParameter(DBParameterLocal.DeleteKeyList,"")
                                };

                            using (DbDataReader dbDataReader = dbHelperMau.GetDataReader(DBPropertyLocal.SetLocalizationList, dbParameters, CommandType.StoredProcedure))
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
                                    dbHelperMau.GetParameter(DBParameterLocal.ResourceKeyList,resourceKeyList),
                                    dbHelperMau.GetParameter(DBParameterLocal.ResourceValueList,resourceValueList),
                                    dbHelperMau.GetParameter(DBParameterLocal.InsertedBy,userName),
                                    dbHelperMau.GetParameter(DBParameterLocal.IsForMobileWebList,isForMobileWebList),
                                    dbHelperMau.GetParameter(DBParameterLocal.DeleteKeyList,"")

                                };

                            using (DbDataReader dbDataReader = dbHelperMau.GetDataReader(DBPropertyLocal.SetLocalizationList, dbParameters, CommandType.StoredProcedure))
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

                    if (deletedLanguageList.Count > 0)
                    {
                        List<DbParameter> dbParameters = new List<DbParameter>
                            {
                                dbHelperMau.GetParameter(DBParameterLocal.ResourceKeyList,""),
                                dbHelperMau.GetParameter(DBParameterLocal.ResourceValueList,""),
                                dbHelperMau.GetParameter(DBParameterLocal.InsertedBy,userName),
                                dbHelperMau.GetParameter(DBParameterLocal.IsForMobileWebList,""),
                                dbHelperMau.GetParameter(DBParameterLocal.DeleteKeyList,deleteList)
                            };

                        using (DbDataReader dbDataReader = dbHelperMau.GetDataReader(DBPropertyLocal.SetLocalizationList, dbParameters, CommandType.StoredProcedure))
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

                    for (int i = 0; i < LanguageData.Count; i += 20)
                    {
                        List<Localization> batchLocalization = LanguageData.GetRange(i, Math.Min(20, LanguageData.Count - i));
                        string resourceKeyList = string.Join('|', batchLocalization.Where(x => x.ResourceKey != null).Select(x => x.ResourceKey));
                        string resourceValueList = string.Join('|', batchLocalization.Where(x => x.ResourceKey != null).Select(x => string.Join(',', x.ResourceValueList.Select(y => string.IsNullOrEmpty(y) ? "" : y.Replace(",", "").Replace("|", "")))));
                        string isForMobileWebList = string.Join('|', batchLocalization.Where(x => x.ResourceKey != null).Select(x => x.IsForMobileWeb));

                        TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);

                        DBHelper dbHelperMau = new DBHelper(tenantData, DBHelper.DatabaseType.AppDb);

                        List<DbParameter> dbParameters = new List<DbParameter>
                        {
                           dbHelperMau.GetParameter(DBParameterLocal.ResourceKeyList,resourceKeyList),
                           dbHelperMau.GetParameter(DBParameterLocal.ResourceValueList,resourceValueList),
                           dbHelperMau.GetParameter(DBParameterLocal.InsertedBy,userName),
                           dbHelperMau.GetParameter(DBParameterLocal.IsForMobileWebList,isForMobileWebList),
                        };

                        using (DbDataReader dbDataReader = dbHelperMau.GetDataReader(DBPropertyLocal.SetLocalizationList, dbParameters, CommandType.StoredProcedure))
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
            using (NLogger nlog = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), new object[] { company, tenantCode }))
            {
                try
                {
                    MultiLanguage multiLanguage = new MultiLanguage();

                    TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);

                    #region [ERP Code]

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
                                code = new SelectListItem { Text = dbDataReader["LanguageName"].ToString() + " (" + dbDataReader["LanguageCode"].ToString() + ")", Value = dbDataReader["LanguageCode"].ToString() };
                                multiLanguage.ERPLanguageList.Add(code);
                            }
                        }
                    }
                    #endregion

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
                DBHelper dbHelpermas = new DBHelper(tenantData, DBHelper.DatabaseType.AppDb);
                using (DbDataReader dbDataReaderMas = dbHelpermas.GetDataReader(DBPropertyLocal.GetLocalizationColumns, null, CommandType.StoredProcedure))
                {
                    if (dbDataReaderMas != null && dbDataReaderMas.HasRows)
                    {
                        while (dbDataReaderMas.Read())
                        {
                            string lang = Convert.ToString(dbDataReaderMas["COLUMN_NAME"]);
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
                    int returnValue = 3;

                    TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);
                    DBHelper dbHelperMau = new DBHelper(tenantData, DBHelper.DatabaseType.AppDb);

                    List<DbParameter> dbParameters = new List<DbParameter>
                        {
                           dbHelperMau.GetParameter(DBParameterLocal.ERPLanguageCode,erpLanguageCode),
                           dbHelperMau.GetParameter(DBParameterLocal.GMAPLanguageCode,gmapLanguageCode),
                           dbHelperMau.GetParameter(DBParameterLocal.LanguageCode,languageCode),
                           dbHelperMau.GetParameter(DBParameterLocal.Description,description),
                           dbHelperMau.GetParameter(DBParameterLocal.InsertedBy,userName),

                        };

                    using (DbDataReader dbDataReader = dbHelperMau.GetDataReader(DBPropertyLocal.SetNewLangauge, dbParameters, CommandType.StoredProcedure))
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
                DBHelper dbHelpermas = new DBHelper(tenantData, DBHelper.DatabaseType.AppDb);
                using (DbDataReader dbDataReaderMas = dbHelpermas.GetDataReader(DBPropertyLocal.GetLocalizationAllData, null, CommandType.StoredProcedure))
                {
                    if (dbDataReaderMas != null && dbDataReaderMas.HasRows)
                    {
                        while (dbDataReaderMas.Read())
                        {
                            Localization local = new Localization();
                            local.ResourceKey = dbDataReaderMas["ResourceKey"].ToString();
                            string[] langArray = dbDataReaderMas["ResourceValues"].ToString().Split('|');
                            if (langArray.Length > 0)
                            {
                                local.ResourceValueList = langArray.ToList();
                            }
                            local.IsForMobileWeb = Convert.ToInt32(dbDataReaderMas["IsForMobileWeb"]);

                            Locals.Add(local);
                        }
                    }
                }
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
