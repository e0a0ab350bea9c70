/*
 * Creates an EF Core context for a tenant's app database. The connection string comes from
 * TenantHelper, and the MySQL options for that string are built once and then shared by every
 * later context on it. Each call returns a new context, which the caller disposes.
 */
using System;
using System.Collections.Concurrent;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Common;
using Microsoft.EntityFrameworkCore;
using MySqlConnector;

namespace eWarehouse.Data.Common
{
    public class ConnectionSetting
    {
        /// <summary>
        /// Keyed by connection string, so tenants with the same app database share one entry. A
        /// factory that throws adds nothing, so the next call tries the connection again.
        /// </summary>
        private static readonly ConcurrentDictionary<string, DbContextOptions<eWarehouseContext>> options = new ConcurrentDictionary<string, DbContextOptions<eWarehouseContext>>();

        public eWarehouseContext SetContext(string tenantCode)
        {
            TenantData tenantData = new TenantHelper().GetTenantData(tenantCode);
            if (tenantData == null)
                throw new ArgumentException("Unknown tenant: " + tenantCode);
            // The options are built once per database, from the server version of a first connection (which fails when the
            // database cannot be reached).
            DbContextOptions<eWarehouseContext> contextOptions = options.GetOrAdd(tenantData.AppDbConnection, connection =>
            {
                using (MySqlConnection database = new MySqlConnection(connection))
                {
                    database.Open();
                    // The server version is read from the open connection so the provider matches
                    // the running MySQL server.
                    return new DbContextOptionsBuilder<eWarehouseContext>().UseMySql(connection, ServerVersion.Parse(database.ServerVersion)).Options;
                }
            });
            return new eWarehouseContext(contextOptions);
        }
    }
}
