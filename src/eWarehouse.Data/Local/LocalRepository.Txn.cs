using System.Linq;
using eWarehouse.Data.Local.Models;

namespace eWarehouse.Data.Local
{
    public partial class LocalRepository
    {
        // The URL of the company's ERP integrator service (serviceName "Common"): the BDE integrator ...
        public MstIntegratorUrl getBDEUrl(string company, string serviceName, string tenantCode)
        {
            return context.MstIntegratorUrl.FirstOrDefault(u => u.Company == company && u.ServiceName == serviceName && u.IntegratorType == "BDE");
        }

        // ... and the CYRANIA integrator (shipment confirmations).
        public MstIntegratorUrl getCYRANIAUrl(string company, string serviceName, string tenantCode)
        {
            return context.MstIntegratorUrl.FirstOrDefault(u => u.Company == company && u.ServiceName == serviceName && u.IntegratorType == "CYRANIA");
        }
    }
}
