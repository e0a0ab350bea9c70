/*
 * Key vault connection settings: the vault URL plus the tenant, client id and client secret used
 * to reach it. Also holds an IsEnabled switch and creation and modification audit fields.
 */
using System;

namespace eWarehouse.Data.Local.Models
{
    public partial class MstKeyVaultConfiguration
    {
        public int KeyVaultConfigurationId { get; set; }
        public bool IsEnabled { get; set; }
        public string KeyVaultUrl { get; set; }
        public string TenantID { get; set; }
        public string ClientID { get; set; }
        public string ClientSecret { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
