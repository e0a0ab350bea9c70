using System;
using System.Collections.Concurrent;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Common;
using Microsoft.EntityFrameworkCore;

namespace eWarehouse.Data.Common
{
    public class ConnectionSetting
    {
        private static readonly ConcurrentDictionary<string, DbContextOptions<eWarehouseContext>> options = new ConcurrentDictionary<string, DbContextOptions<eWarehouseContext>>();

        public eWarehouseContext SetContext(string tenantCode)
        {
            TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);
            if (tenantData == null)
                throw new ArgumentException("Unknown tenant: " + tenantCode);
            DbContextOptions<eWarehouseContext> contextOptions = options.GetOrAdd(tenantData.AppDbConnection, connection =>
                new DbContextOptionsBuilder<eWarehouseContext>().UseMySql(connection, ServerVersion.Parse("10.11-mariadb")).Options);
            return new eWarehouseContext(contextOptions);
        }
    }
}
