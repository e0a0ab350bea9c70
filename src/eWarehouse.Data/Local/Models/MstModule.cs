/*
 * Entity for table MstModule; the caller must set ModuleId.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstModule
    {
        public short ModuleId { get; set; }
        public string ModuleName { get; set; }
        public string AppCode { get; set; }
    }
}
