/*
 * Plain data holder for a role: name, description, and active, deleted and system-role flags. Its
 * audit fields leave only the modified date nullable.
 */
using System;

namespace eWarehouse.Data.Local.Models
{
    public partial class MstRole
    {
        public int RoleId { get; set; }
        public string RoleName { get; set; }
        public string RoleDescription { get; set; }
        public bool IsActive { get; set; }
        public bool IsDelete { get; set; }
        public bool IsSysRole { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
