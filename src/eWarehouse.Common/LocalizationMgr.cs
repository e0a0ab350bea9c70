/*
 * Looks up one localized text. On every call it loads the tenant's whole resource list for a
 * culture from the app database through a stored procedure, then finds the key's row in memory.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using eWarehouse.Data.Common;

namespace eWarehouse.Common
{
    public class LocalizationMgr
    {
        // The text of one resource key in the given culture (the key itself when the key is unknown).
        public string GetLocalizationForKey(string key, string culture, string tenantCode)
        {
            DBHelper dbHelper = new DBHelper(new TenantHelper().GetTenantData(tenantCode), DBHelper.DatabaseType.AppDb);
            List<DbParameter> parameters = new List<DbParameter> { dbHelper.GetParameter(DBParameterLocal.Culture, culture) };
            using (DataSet dataSet = dbHelper.GetDataSet(DBPropertyLocal.GetLocalizationList, parameters, CommandType.StoredProcedure))
            {
                // Keys match case-sensitively and the first matching row wins. The first table
                // must have ResourceKey and ResourceValue columns.
                DataRow row = dataSet.Tables[0].AsEnumerable().FirstOrDefault(r => r.Field<string>("ResourceKey") == key);
                return row == null ? key : row.Field<string>("ResourceValue");
            }
        }
    }
}
