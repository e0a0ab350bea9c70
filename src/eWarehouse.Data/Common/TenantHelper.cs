/*
 * Resolves tenant codes to connection strings. Each code is read from the settings file once,
 * matched without regard to case, and then served from a process-wide cache until
 * ClearUpdateTenant removes it.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using eWarehouse.Model.Common;
using Newtonsoft.Json.Linq;

namespace eWarehouse.Data.Common
{
    // Reads the tenants settings file (tenants.json beside the library): tenant code -> app-DB and ERP-DB connection strings.
    public class TenantHelper
    {
        public static readonly TenantHelper Instance = new TenantHelper();
        public static string SettingsPath = Path.Combine(AppContext.BaseDirectory, "tenants.json");
        private static readonly ConcurrentDictionary<string, TenantData> tenants = new ConcurrentDictionary<string, TenantData>(StringComparer.OrdinalIgnoreCase);

        public static JObject ReadSettings()
        {
            // The file is read and parsed again on every call; only GetTenantData caches what it
            // finds.
            return JObject.Parse(File.ReadAllText(SettingsPath));
        }

        public TenantData GetTenantData(string tenantCode)
        {
            // A null or empty code returns null without reading the file.
            if (string.IsNullOrEmpty(tenantCode))
                return null;
            if (tenants.TryGetValue(tenantCode, out TenantData cached))
                return cached;
            // A file without a Tenants object, or without the code, yields null. An entry that is
            // found must carry both AppDbConnection and ErpDbConnection.
            JToken tenant = ((JObject)ReadSettings()["Tenants"])?.GetValue(tenantCode, StringComparison.OrdinalIgnoreCase);
            if (tenant == null)
                return null;
            TenantData tenantData = new TenantData
            {
                TenantCode = tenantCode,
                AppDbConnection = tenant["AppDbConnection"].ToString(),
                ErpDbConnection = tenant["ErpDbConnection"].ToString()
            };
            // If two callers load the same code at once, the first value stored is the one both
            // return.
            return tenants.GetOrAdd(tenantCode, tenantData);
        }

        public void ClearUpdateTenant(string tenantCode)
        {
            // Only the tenant entry is dropped; the EF Core options cached by connection string in
            // ConnectionSetting stay.
            tenants.TryRemove(tenantCode, out _);
        }
    }
}
