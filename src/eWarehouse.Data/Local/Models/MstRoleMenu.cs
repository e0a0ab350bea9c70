/*
 * Entity for table MstRoleMenu, whose RoleMenuId is caller-assigned. ParentId and IsWareHouse may
 * both be null.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstRoleMenu
    {
        public int RoleMenuId { get; set; }
        public string RoleMenuCode { get; set; }
        public string RoleMenuDescription { get; set; }
        public int? ParentId { get; set; }
        public bool? IsWareHouse { get; set; }
    }
}
