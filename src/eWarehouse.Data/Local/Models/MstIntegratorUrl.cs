/*
 * An integrator URL per company, service name and IntegratorType. getBDEUrl and getCYRANIAUrl each
 * take the first row of their type.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstIntegratorUrl
    {
        public int IntegratorUrlId { get; set; }
        public string Company { get; set; }
        public string ServiceName { get; set; }
        public string IntegratorType { get; set; }
        public string URL { get; set; }
    }
}
