/*
 * An API client: when active, its ClientId and ClientSecretKey map to the UserName and Password it
 * signs in as.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstApiClient
    {
        public int ApiClientId { get; set; }
        public string ClientId { get; set; }
        public string ClientSecretKey { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool IsActive { get; set; }
    }
}
