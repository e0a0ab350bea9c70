/*
 * Checks whether a tenant code resolves to tenant data through the shared TenantHelper instance,
 * returning true when data comes back and false when it is null. Any exception is logged through a
 * per-call NLogger and rethrown to the caller.
 */
using System;
using System.Reflection;
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Model.Common;

namespace eWarehouse.Master
{
    public class TenantManager
    {
        public bool ValidateTenant(string tenantCode)
        {
            using (var logger = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), new object[] { tenantCode }))
            {
                try
                {
                    bool result = false;
                    // A null lookup result is the only path to false.
                    TenantData tenant = TenantHelper.Instance.GetTenantData(tenantCode);

                    if (tenant != null)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    logger.logError(ex);
                    throw ex;
                }
            }
        }
    }
}
