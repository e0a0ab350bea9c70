/*
 * Looks up a tenant's Azure service setup by tenant code and service name. It checks the
 * distributed cache first, otherwise reads the tenant's local database and caches what it finds as
 * JSON. Every call is logged through NLogger, and any exception is logged and rethrown unchanged.
 */
using System;
using System.Reflection;
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Model.Master;
using Microsoft.Extensions.Caching.Distributed;
using Newtonsoft.Json;

namespace eWarehouse.Master
{
    // The tenant's Azure AD app registration, read from the app database and kept in the distributed cache.
    public class AzureConfigurationManager
    {
        private readonly IDistributedCache _distributedCache;

        public AzureConfigurationManager(IDistributedCache distributedCache)
        {
            _distributedCache = distributedCache;
        }

        public AzureConfiguration GetAzureADConfguration(string tenantCode, string currentUser, string adService)
        {
            using (NLogger logger = new NLogger(currentUser, tenantCode, MethodBase.GetCurrentMethod(), tenantCode, currentUser, adService))
            {
                try
                {
                    // The key combines tenant and service, so each pair is cached separately:
                    // tenant acme with service graph gives AzureConfiguration_acme_graph.
                    string cacheKey = "AzureConfiguration_" + tenantCode + "_" + adService;
                    string cached = _distributedCache.GetString(cacheKey);
                    if (cached != null)
                        return JsonConvert.DeserializeObject<AzureConfiguration>(cached);
                    AzureConfiguration azureConfiguration = new LocalRepository(new ConnectionSetting().SetContext(tenantCode)).GetAzureServiceSetup(tenantCode, currentUser, adService);
                    // A null result is not cached, so a missing setup is looked up in the database
                    // on every call. SetString is called without expiry options.
                    if (azureConfiguration != null)
                        _distributedCache.SetString(cacheKey, JsonConvert.SerializeObject(azureConfiguration));
                    return azureConfiguration;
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
