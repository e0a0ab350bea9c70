/*
 * Reads and writes the key-vault settings through a fresh EF Core context on each call. Reads go
 * through a static cache, and each save or update that changes data clears the tenant's entry so
 * the next read reloads it. Only the row with the lowest KeyVaultConfigurationId is read or
 * changed, and SaveKeyVaultConfig adds a row only while the table is empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Master;

namespace eWarehouse.Data.Common
{
    // The tenant's key-vault settings (one MstKeyVaultConfiguration row in its app database), cached per tenant.
    public class KeyVaultSetup
    {
        /// <summary>
        /// Compares tenant codes without regard to case, so DEMO and demo share one entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, KeyVaultInfo> keyVaults = new ConcurrentDictionary<string, KeyVaultInfo>(StringComparer.OrdinalIgnoreCase);

        public bool EnableKeyVault(string tenantCode, string currentUser)
        {
            KeyVaultInfo keyVault = GetKeyVaultConfig(tenantCode, currentUser);
            // A tenant without a settings row counts as disabled.
            return keyVault != null && keyVault.IsEnabled;
        }

        public KeyVaultInfo GetKeyVaultConfig(string tenantCode, string currentUser)
        {
            // A cached null also counts as a hit, so a tenant without a row is not queried again
            // until ClearDictionary runs.
            if (keyVaults.TryGetValue(tenantCode, out KeyVaultInfo cached))
                return cached;
            using (eWarehouseContext context = new ConnectionSetting().SetContext(tenantCode))
            {
                // The projection copies the row into a KeyVaultInfo, so the cached value is not
                // tied to the disposed context.
                KeyVaultInfo keyVault = context.MstKeyVaultConfiguration.OrderBy(k => k.KeyVaultConfigurationId)
                    .Select(k => new KeyVaultInfo { IsEnabled = k.IsEnabled, KeyVaultUrl = k.KeyVaultUrl, TenantID = k.TenantID, ClientID = k.ClientID, ClientSecret = k.ClientSecret })
                    .FirstOrDefault();
                // When two callers load at once, the first value stored wins and both return it.
                return keyVaults.GetOrAdd(tenantCode, keyVault);
            }
        }

        // Changes the given settings of the tenant's row; returns the number of rows changed (0 when there is none).
        public int UpdateKeyVaultConfig(Dictionary<string, string> keyVaultConfig, string tenantCode, string currentUser)
        {
            using (eWarehouseContext context = new ConnectionSetting().SetContext(tenantCode))
            {
                // The same row that GetKeyVaultConfig reads, so an update always changes the
                // settings that reads return.
                MstKeyVaultConfiguration row = context.MstKeyVaultConfiguration.OrderBy(k => k.KeyVaultConfigurationId).FirstOrDefault();
                if (row == null)
                    return 0;
                Fill(row, keyVaultConfig);
                // ModifiedBy and ModifiedOn are set even when the dictionary changes no field.
                row.ModifiedBy = currentUser;
                row.ModifiedOn = DateTime.UtcNow;
                context.SaveChanges();
            }
            // Cleared after the save succeeds, so a failed save leaves the old cached value in
            // place.
            ClearDictionary(tenantCode);
            return 1;
        }

        // Saves the tenant's first settings row; returns its id, or 0 when the tenant has settings already.
        public int SaveKeyVaultConfig(Dictionary<string, string> keyVaultConfig, string tenantCode, string currentUser)
        {
            MstKeyVaultConfiguration row = new MstKeyVaultConfiguration { CreatedBy = currentUser, CreatedOn = DateTime.UtcNow };
            using (eWarehouseContext context = new ConnectionSetting().SetContext(tenantCode))
            {
                // Any existing row stops the insert, and 0 tells the caller nothing was saved.
                if (context.MstKeyVaultConfiguration.Any())
                    return 0;
                Fill(row, keyVaultConfig);
                context.MstKeyVaultConfiguration.Add(row);
                context.SaveChanges();
            }
            ClearDictionary(tenantCode);
            // SaveChanges has written the database-generated id back into the row.
            return row.KeyVaultConfigurationId;
        }

        public void ClearDictionary(string tenantCode)
        {
            keyVaults.TryRemove(tenantCode, out _);
        }

        /// <summary>
        /// Only the keys that are present are copied. For example, a dictionary with just IsEnabled
        /// = "True" enables the vault and keeps the stored URL, tenant, client and secret.
        /// </summary>
        private static void Fill(MstKeyVaultConfiguration row, Dictionary<string, string> keyVaultConfig)
        {
            // Convert.ToBoolean accepts only true or false in any case and throws on any other
            // text.
            if (keyVaultConfig.TryGetValue("IsEnabled", out string isEnabled))
                row.IsEnabled = Convert.ToBoolean(isEnabled);
            if (keyVaultConfig.TryGetValue("KeyVaultUrl", out string url))
                row.KeyVaultUrl = url;
            if (keyVaultConfig.TryGetValue("TenantID", out string tenantId))
                row.TenantID = tenantId;
            if (keyVaultConfig.TryGetValue("ClientID", out string clientId))
                row.ClientID = clientId;
            if (keyVaultConfig.TryGetValue("ClientSecret", out string clientSecret))
                row.ClientSecret = clientSecret;
        }
    }
}
