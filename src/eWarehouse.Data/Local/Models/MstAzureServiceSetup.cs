/*
 * An Azure AD app registration per service. GetAzureServiceSetup returns the tenant, client id and
 * secret of the lowest-id active row.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstAzureServiceSetup
    {
        public int AzureServiceSetupId { get; set; }
        public string ServiceName { get; set; }
        public string TenantID { get; set; }
        public string ClientID { get; set; }
        public string ClientSecretValue { get; set; }
        public bool IsActive { get; set; }
    }
}
