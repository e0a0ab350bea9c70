/*
 * Entity for table MstNotifAction; ActionId is caller-assigned, never generated.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstNotifAction
    {
        public int ActionId { get; set; }
        public string ActionName { get; set; }
    }
}
