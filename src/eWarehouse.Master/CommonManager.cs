/*
 * Reads a company's service centres from the tenant's ERP database through a stored procedure and
 * maps each returned row to a WareHouseModel. Input values come from a string dictionary. The call
 * is logged through NLogger, and any exception is logged and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.ERP;
using eWarehouse.Model.Common;

namespace eWarehouse.Master
{
    public class CommonManager
    {
        // The ERP's service centres (warehouses) of a company among a quoted, comma-separated list ('A','B').
        public List<WareHouseModel> GetServiceCenterList(Dictionary<string, string> dictionary)
        {
            // UserId is optional and is null when absent. TenantCode, Company and
            // ServiceCenterList are read with the indexer, so a missing one throws
            // KeyNotFoundException.
            dictionary.TryGetValue("UserId", out string userId);
            using (NLogger logger = new NLogger(userId, dictionary["TenantCode"], MethodBase.GetCurrentMethod(), dictionary))
            {
                try
                {
                    DBHelper dbHelper = new DBHelper(new TenantHelper().GetTenantData(dictionary["TenantCode"]), DBHelper.DatabaseType.ERP);
                    List<DbParameter> parameters = new List<DbParameter>
                    {
                        dbHelper.GetParameter(DBParameter.Company, dictionary["Company"]),
                        dbHelper.GetParameter(DBParameter.ServCntrList, dictionary["ServiceCenterList"])
                    };
                    using (DataSet dataSet = dbHelper.GetDataSet(DBProperty.GetServiceCenterList, parameters, CommandType.StoredProcedure))
                    {
                        // Only the first result table is read. Trim is called on all three
                        // columns, so a DBNull value in any of them makes Field return null and
                        // Trim throw NullReferenceException.
                        return dataSet.Tables[0].AsEnumerable().Select(row => new WareHouseModel
                        {
                            Company = row.Field<string>("Company").Trim(),
                            WareHouse = row.Field<string>("WareHouse").Trim(),
                            WareHouseDesc = row.Field<string>("WareHouseDesc").Trim()
                        }).ToList();
                    }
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
