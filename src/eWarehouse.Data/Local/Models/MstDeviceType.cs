/*
 * A device type name keyed by DeviceId.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstDeviceType
    {
        public int DeviceId { get; set; }
        public string DeviceType { get; set; }
    }
}
