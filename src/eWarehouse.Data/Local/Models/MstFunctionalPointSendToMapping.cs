/*
 * Links a functional point to a send-to target and holds an enable flag for that link.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstFunctionalPointSendToMapping
    {
        public int FunctionalPointNo { get; set; }
        public int SendToId { get; set; }
        public bool IsEnable { get; set; }
    }
}
