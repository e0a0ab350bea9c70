using System;
using eWarehouse.Data.Local.Models;

namespace eWarehouse.Data.Local
{
    public partial class LocalRepository
    {
        public MstIntegratorUrl getBDEUrl(string company, string serviceName, string tenantCode)
        {
            throw new NotImplementedException();
        }

        public MstIntegratorUrl getCYRANIAUrl(string company, string serviceName, string tenantCode)
        {
            throw new NotImplementedException();
        }
    }
}
