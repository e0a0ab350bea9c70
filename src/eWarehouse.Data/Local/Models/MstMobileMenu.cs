/*
 * Entity for one row of table MstMobileMenu. Its MobileMenuId key is left to the database on
 * insert, and RoleMenuId may be null.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstMobileMenu
    {
        public int MobileMenuId { get; set; }
        public string MenuCode { get; set; }
        public string MenuDescription { get; set; }
        public string MenuType { get; set; }
        public string ActiveImage { get; set; }
        public string InactiveImage { get; set; }
        public bool ShowTrnHistory { get; set; }
        public int SortOrder { get; set; }
        public int? RoleMenuId { get; set; }
    }
}
