/*
 * Models roles, the per-menu permissions a role grants, and single checkbox changes to those
 * permissions. RoleAuthorization joins a role to a menu entry and holds five independent booleans:
 * View, New, Edit, Delete and Authorize. RoleDependentValues names one menu, an Action string and
 * its Checked state.
 */
using System;

namespace eWarehouse.Model.Master
{
    public class Role
    {
        public int RoleId { get; set; }
        public string RoleName { get; set; }
        public string RoleDescription { get; set; }
        public bool IsSysRole { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// CreatedOn is required and ModifiedOn is nullable, so a role that has never been modified
        /// reads ModifiedOn as null.
        /// </summary>
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public int TotalCount { get; set; }
    }

    public class RoleAuthorization
    {
        public int RoleAuthorizationId { get; set; }
        public int RoleId { get; set; }
        public string RoleName { get; set; }
        public string RoleDescription { get; set; }
        public int RoleMenuId { get; set; }
        public string RoleMenuCode { get; set; }
        public string RoleMenuDescription { get; set; }
        /// <summary>
        /// ParentId and IsWareHouse are nullable, so null is a distinct state from 0 or false and
        /// must be handled separately.
        /// </summary>
        public int? ParentId { get; set; }
        public bool? IsWareHouse { get; set; }
        /// <summary>
        /// All five permission flags default to false, so an unset row grants nothing.
        /// </summary>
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

    public class RoleDependentValues
    {
        public int RoleMenuId { get; set; }
        public string Action { get; set; }
        public bool Checked { get; set; }
    }
}
