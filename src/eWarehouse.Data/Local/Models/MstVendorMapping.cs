/*
 * Entity for table MstVendorMapping; each row pairs a DeviceType string with a Vendor string.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstVendorMapping
    {
        public int VendorMappingID { get; set; }
        public string DeviceType { get; set; }
        public string Vendor { get; set; }
    }
}
