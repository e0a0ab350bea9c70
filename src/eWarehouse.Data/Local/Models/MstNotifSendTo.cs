/*
 * Entity for table MstNotifSendTo; SendToId is caller-assigned, never database-generated.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstNotifSendTo
    {
        public int SendToId { get; set; }
        public string SendToName { get; set; }
    }
}
