/*
 * Passes requests to check, read, update and save a tenant's key vault configuration through to
 * KeyVaultSetup. Each method opens a scoped logger with its arguments, creates a fresh
 * KeyVaultSetup, returns that object's result unchanged, and on failure logs the exception and
 * rethrows it. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Model.Master;

namespace eWarehouse.Master
{
    public class KeyVaultConfigManager
    {
        /// <summary>
        /// Returns EnableKeyVault's answer for the given tenant and user as it is.
        /// </summary>
        public bool IsKeyVaultEnabled(string tenantCode, string currentUser)
        {
            using NLogger objlog = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, currentUser);
            try
            {
                KeyVaultSetup objConfig = new();
                return objConfig.EnableKeyVault(tenantCode, currentUser);
            }
            catch (Exception ex)
            {
                objlog.logError(ex);
                // The bare throw keeps the original exception and its stack trace after logging.
                throw;
            }
        }
        public KeyVaultInfo GetKeyVaultConfig(string tenantCode, string currentUser)
        {
            using NLogger objlog = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, currentUser);
            try
            {
                KeyVaultSetup objConfig = new();
                return objConfig.GetKeyVaultConfig(tenantCode, currentUser);
            }
            catch (Exception ex)
            {
                objlog.logError(ex);
                throw;
            }
        }
        /// <summary>
        /// The dictionary goes through unmodified, and the int result from KeyVaultSetup is
        /// returned without being interpreted here.
        /// </summary>
        public int UpdateKeyVaultConfig(Dictionary<string, string> keyVaultConfig, string tenantCode, string currentUser)
        {
            using NLogger objlog = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), keyVaultConfig, tenantCode, currentUser);
            try
            {
                KeyVaultSetup objConfig = new();
                return objConfig.UpdateKeyVaultConfig(keyVaultConfig, tenantCode, currentUser);
            }
            catch (Exception ex)
            {
                objlog.logError(ex);
                throw;
            }
        }
        /// <summary>
        /// Follows the same flow as UpdateKeyVaultConfig but calls SaveKeyVaultConfig. Choosing
        /// between the two is left to the caller.
        /// </summary>
        public int SaveKeyVaultConfig(Dictionary<string, string> keyVaultConfig, string tenantCode, string currentUser)
        {
            using NLogger objlog = new NLogger(string.Empty, tenantCode, MethodBase.GetCurrentMethod(), keyVaultConfig, tenantCode, currentUser);
            try
            {
                KeyVaultSetup objConfig = new();
                return objConfig.SaveKeyVaultConfig(keyVaultConfig, tenantCode, currentUser);
            }
            catch (Exception ex)
            {
                objlog.logError(ex);
                throw;
            }
        }
    }
}
