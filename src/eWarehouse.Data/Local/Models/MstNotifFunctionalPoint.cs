/*
 * Entity for table MstNotifFunctionalPoint, keyed by FunctionalPointNo, which the caller assigns.
 * ModuleId has the same short type as the MstModule key.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstNotifFunctionalPoint
    {
        public int FunctionalPointNo { get; set; }
        public short ModuleId { get; set; }
        public string FunctionalPointCode { get; set; }
        public string FunctionalPointDescription { get; set; }
        public bool IsAllowForAbsentEqp { get; set; }
        public bool IsVisible { get; set; }
        public int ErpActivityId { get; set; }
    }
}
