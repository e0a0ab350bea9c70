using System;
using System.Collections.Generic;
using eWarehouse.Model.Master;

namespace eWarehouse.Data.Common
{
    public class KeyVaultSetup
    {
        public bool EnableKeyVault(string tenantCode, string currentUser)
        {
            throw new NotImplementedException();
        }

        public KeyVaultInfo GetKeyVaultConfig(string tenantCode, string currentUser)
        {
            throw new NotImplementedException();
        }

        public int UpdateKeyVaultConfig(Dictionary<string, string> keyVaultConfig, string tenantCode, string currentUser)
        {
            throw new NotImplementedException();
        }

        public int SaveKeyVaultConfig(Dictionary<string, string> keyVaultConfig, string tenantCode, string currentUser)
        {
            throw new NotImplementedException();
        }

        public void ClearDictionary(string tenantCode)
        {
            throw new NotImplementedException();
        }
    }
}
