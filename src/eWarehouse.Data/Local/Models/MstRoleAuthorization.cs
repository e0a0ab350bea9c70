/*
 * Plain data holder pairing a role id with a menu id and five permission flags (view, new, edit,
 * delete, authorize), plus audit fields. It does no checks itself.
 */
using System;

namespace eWarehouse.Data.Local.Models
{
    public partial class MstRoleAuthorization
    {
        public int RoleAuthorizationId { get; set; }
        public int RoleId { get; set; }
        public int RoleMenuId { get; set; }
        public bool View { get; set; }
        public bool New { get; set; }
        public bool Edit { get; set; }
        public bool Delete { get; set; }
        public bool Authorize { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
