/*
 * Maintains roles and their per-menu permissions, and reads the users' company and service-centre
 * mappings. A role is an MstRole row. Its permissions are MstRoleAuthorization rows, one per role
 * menu, each carrying the five action flags named in RoleActions. InsertRole and UpdateRole
 * deserialize JSON from a dictionary and then call SaveRoleAuthorizations, which inserts or
 * updates a row per listed menu and commits. GetDependantValues walks the ParentId tree of the
 * role menus to work out which other grid boxes change after a tick or untick. Role deletion only
 * sets IsDelete, and the role and user reads skip deleted rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.User;
using Newtonsoft.Json;

namespace eWarehouse.Data.Local
{
    public partial class LocalRepository
    {
        /// <summary>
        /// These are the action names the grid sends. GetDependantValues matches the incoming
        /// action against them case-insensitively and emits actions in this order.
        /// </summary>
        private static readonly string[] RoleActions = { "View", "New", "Edit", "Delete", "Authorize" };

        // Every role menu with no permission ticked: the grid of a new role.
        public IList Add(string tenantCode)
        {
            // AsEnumerable makes the projection run in memory. Every permission flag keeps its
            // default of false.
            return context.MstRoleMenu.AsEnumerable().OrderBy(m => m.RoleMenuId).Select(m => new RoleAuthorization
            {
                RoleMenuId = m.RoleMenuId,
                RoleMenuCode = m.RoleMenuCode,
                RoleMenuDescription = m.RoleMenuDescription,
                ParentId = m.ParentId,
                IsWareHouse = m.IsWareHouse
            }).ToList();
        }

        // The role with every role menu and the permissions it holds on each (menus without a row are unticked).
        public IList GetRoleById(int roleId, string tenantCode)
        {
            // A missing or deleted role yields an empty list, not null.
            MstRole role = context.MstRole.FirstOrDefault(r => r.RoleId == roleId && r.IsDelete == false);
            if (role == null)
            {
                return new List<RoleAuthorization>();
            }
            // When a role has more than one row for a menu, the first one read is used.
            Dictionary<int, MstRoleAuthorization> authorizations = context.MstRoleAuthorization.Where(a => a.RoleId == roleId).ToList()
                .GroupBy(a => a.RoleMenuId).ToDictionary(g => g.Key, g => g.First());
            List<RoleAuthorization> result = new List<RoleAuthorization>();
            foreach (MstRoleMenu menu in context.MstRoleMenu.OrderBy(m => m.RoleMenuId).ToList())
            {
                // A menu with no stored row gets RoleAuthorizationId 0, all flags false and
                // CreatedOn default(DateTime).
                authorizations.TryGetValue(menu.RoleMenuId, out MstRoleAuthorization authorization);
                result.Add(new RoleAuthorization
                {
                    RoleAuthorizationId = authorization?.RoleAuthorizationId ?? 0,
                    RoleId = role.RoleId,
                    RoleName = role.RoleName,
                    RoleDescription = role.RoleDescription,
                    RoleMenuId = menu.RoleMenuId,
                    RoleMenuCode = menu.RoleMenuCode,
                    RoleMenuDescription = menu.RoleMenuDescription,
                    ParentId = menu.ParentId,
                    IsWareHouse = menu.IsWareHouse,
                    View = authorization?.View ?? false,
                    New = authorization?.New ?? false,
                    Edit = authorization?.Edit ?? false,
                    Delete = authorization?.Delete ?? false,
                    Authorize = authorization?.Authorize ?? false,
                    CreatedBy = authorization?.CreatedBy,
                    CreatedOn = authorization?.CreatedOn ?? default(DateTime),
                    ModifiedBy = authorization?.ModifiedBy,
                    ModifiedOn = authorization?.ModifiedOn
                });
            }
            return result;
        }

        // RoleData: the role (JSON of Role); LstObject: its permissions (JSON of List<RoleAuthorization>). Returns the new RoleId.
        public int InsertRole(Dictionary<string, object> dictionary)
        {
            // The RoleData key must be present, or the indexer throws.
            Role role = JsonConvert.DeserializeObject<Role>(dictionary["RoleData"].ToString());
            // One timestamp is shared by the role and all its new permission rows.
            DateTime now = DateTime.UtcNow;
            MstRole entity = new MstRole
            {
                RoleName = role.RoleName,
                RoleDescription = role.RoleDescription,
                IsActive = true,
                IsDelete = false,
                IsSysRole = false,
                CreatedBy = role.CreatedBy,
                CreatedOn = now
            };
            context.MstRole.Add(entity);
            // Saving first lets the generated key fill entity.RoleId before the permission rows
            // use it.
            context.SaveChanges();
            SaveRoleAuthorizations(entity.RoleId, dictionary, role.CreatedBy, now);
            return entity.RoleId;
        }

        // As InsertRole, for the role RoleData.RoleId; permissions of menus not listed stay as they are. Returns the RoleId (0 if no such role).
        public int UpdateRole(Dictionary<string, object> dictionary)
        {
            Role role = JsonConvert.DeserializeObject<Role>(dictionary["RoleData"].ToString());
            // Deleted roles cannot be updated.
            MstRole entity = context.MstRole.FirstOrDefault(r => r.RoleId == role.RoleId && r.IsDelete == false);
            if (entity == null)
            {
                return 0;
            }
            DateTime now = DateTime.UtcNow;
            entity.RoleName = role.RoleName;
            entity.RoleDescription = role.RoleDescription;
            entity.ModifiedBy = role.ModifiedBy;
            entity.ModifiedOn = now;
            // The role's own field changes are committed by the SaveChanges inside
            // SaveRoleAuthorizations, even when no permissions are sent.
            SaveRoleAuthorizations(entity.RoleId, dictionary, role.ModifiedBy, now);
            return entity.RoleId;
        }

        /// <summary>
        /// Inserts or updates one permission row per listed menu and leaves unlisted menus alone. A
        /// row it adds is also put into the stored list, so a menu listed twice updates that same
        /// row and the later entry's flags win.
        /// </summary>
        private void SaveRoleAuthorizations(int roleId, Dictionary<string, object> dictionary, string user, DateTime now)
        {
            // When LstObject is missing or null, the permissions are left alone but SaveChanges
            // still runs.
            if (dictionary.TryGetValue("LstObject", out object value) && value != null)
            {
                List<MstRoleAuthorization> stored = context.MstRoleAuthorization.Where(a => a.RoleId == roleId).ToList();
                foreach (RoleAuthorization item in JsonConvert.DeserializeObject<List<RoleAuthorization>>(value.ToString()))
                {
                    MstRoleAuthorization row = stored.FirstOrDefault(a => a.RoleMenuId == item.RoleMenuId);
                    if (row == null)
                    {
                        // A new row gets its Created fields. Only existing rows get Modified
                        // fields.
                        row = new MstRoleAuthorization { RoleId = roleId, RoleMenuId = item.RoleMenuId, CreatedBy = user, CreatedOn = now };
                        context.MstRoleAuthorization.Add(row);
                        stored.Add(row);
                    }
                    else
                    {
                        row.ModifiedBy = user;
                        row.ModifiedOn = now;
                    }
                    // The five flags are overwritten in both cases, so a false in the list unticks
                    // a stored action.
                    row.View = item.View;
                    row.New = item.New;
                    row.Edit = item.Edit;
                    row.Delete = item.Delete;
                    row.Authorize = item.Authorize;
                }
            }
            context.SaveChanges();
        }

        public IEnumerable<MstUser> RoleMapped(int roleId)
        {
            // Returns the live users who hold this role.
            return context.MstUser.Where(u => u.RoleId == roleId && u.IsDelete == false).ToList();
        }

        public void DeleteRole(int roleId, DateTime modifiedOn, string tenantCode)
        {
            // Only sets IsDelete and ModifiedOn. The lookup ignores IsDelete, so deleting an
            // already-deleted role updates ModifiedOn again. An unknown id does nothing.
            // Permission rows and users are untouched.
            MstRole role = context.MstRole.FirstOrDefault(r => r.RoleId == roleId);
            if (role != null)
            {
                role.IsDelete = true;
                role.ModifiedOn = modifiedOn;
                context.SaveChanges();
            }
        }

        // The permissions that follow a tick or untick in the role grid. Ticking an action on a menu ticks View on that
        // menu and on its parents; unticking View on a menu unticks every action on it and on its children; unticking
        // another action unticks that action on the children.
        public List<RoleDependentValues> GetDependantValues(string action, string roleMenuId, string tenantCode, string chk)
        {
            // All menus are loaded once, and the parent and child walks below run in memory.
            List<MstRoleMenu> menus = context.MstRoleMenu.ToList();
            // Convert.ToInt32 throws on a non-numeric id, and Convert.ToBoolean throws unless chk
            // is "true" or "false" in any case.
            int menuId = Convert.ToInt32(roleMenuId);
            string actionName = RoleActions.FirstOrDefault(a => a.Equals(action?.Trim(), StringComparison.OrdinalIgnoreCase));
            bool isChecked = Convert.ToBoolean(chk);
            List<RoleDependentValues> result = new List<RoleDependentValues>();
            MstRoleMenu menu = menus.FirstOrDefault(m => m.RoleMenuId == menuId);
            // An unknown menu or an action outside RoleActions yields an empty list.
            if (menu == null || actionName == null)
            {
                return result;
            }
            if (isChecked)
            {
                // Ticking View on the menu is not echoed back. Ticking any other action also ticks
                // View on the same menu.
                if (actionName != "View")
                {
                    result.Add(new RoleDependentValues { RoleMenuId = menu.RoleMenuId, Action = "View", Checked = true });
                }
                // The seen set stops the walk if ParentId values form a loop. The walk also ends
                // when a parent id matches no menu. For menu 7 with parent 3, whose parent is 1,
                // which has none, ticking Edit on 7 returns View ticks for 7, 3 and 1.
                HashSet<int> seen = new HashSet<int> { menu.RoleMenuId };
                MstRoleMenu parent = menus.FirstOrDefault(m => m.RoleMenuId == menu.ParentId);
                while (parent != null && seen.Add(parent.RoleMenuId))
                {
                    result.Add(new RoleDependentValues { RoleMenuId = parent.RoleMenuId, Action = "View", Checked = true });
                    parent = menus.FirstOrDefault(m => m.RoleMenuId == parent.ParentId);
                }
            }
            else
            {
                // Collects every descendant breadth-first. The starting menu and ids already
                // collected are excluded, so each descendant appears once even if parents loop.
                List<int> children = new List<int>();
                Queue<int> queue = new Queue<int>(new[] { menu.RoleMenuId });
                while (queue.Count > 0)
                {
                    int id = queue.Dequeue();
                    foreach (MstRoleMenu child in menus.Where(m => m.ParentId == id && m.RoleMenuId != menu.RoleMenuId && !children.Contains(m.RoleMenuId)))
                    {
                        children.Add(child.RoleMenuId);
                        queue.Enqueue(child.RoleMenuId);
                    }
                }
                if (actionName == "View")
                {
                    // Unticking View returns the other four actions on the menu itself and all
                    // five on every descendant. With two descendants that makes 4 + 10 = 14
                    // entries.
                    result.AddRange(RoleActions.Where(a => a != "View").Select(a => new RoleDependentValues { RoleMenuId = menu.RoleMenuId, Action = a, Checked = false }));
                    result.AddRange(children.SelectMany(id => RoleActions.Select(a => new RoleDependentValues { RoleMenuId = id, Action = a, Checked = false })));
                }
                else
                {
                    // Unticking any other action returns only that action on the descendants. The
                    // menu itself and its parents are not included.
                    result.AddRange(children.Select(id => new RoleDependentValues { RoleMenuId = id, Action = actionName, Checked = false }));
                }
            }
            return result;
        }

        public IEnumerable<MstRole> CheckDuplicateRole(string roleName)
        {
            // Returns the live roles whose name equals roleName.
            return context.MstRole.Where(r => r.RoleName == roleName && r.IsDelete == false).ToList();
        }

        public string GetRoleName(int roleId, string tenantCode)
        {
            // Deleted roles are included, and null comes back when the id is unknown.
            return context.MstRole.Where(r => r.RoleId == roleId).Select(r => r.RoleName).FirstOrDefault();
        }

        // The user's live company/service-centre mappings; userId 0: every mapped service centre once, with no default.
        public List<MstCompanyAndServiceCenterDetail> GetServiceCenterList(int userId)
        {
            // Only mappings of live users count. Sorting happens in memory after Distinct, and the
            // defaults are blanked because the pairs belong to no single user.
            if (userId == 0)
            {
                return context.MstCompanyAndServiceCenterDetail.Where(c => c.IsDelete == false && context.MstUser.Any(u => u.UserId == c.UserId && u.IsDelete == false))
                    .Select(c => new { c.Company, c.ServiceCenter }).Distinct().ToList()
                    .OrderBy(c => c.Company).ThenBy(c => c.ServiceCenter)
                    .Select(c => new MstCompanyAndServiceCenterDetail { Company = c.Company, ServiceCenter = c.ServiceCenter, DefaultCompany = string.Empty, DefaultServiceCenter = string.Empty })
                    .ToList();
            }
            // For a real user, the live mappings come back in CompanyAndServiceCenterDetailId
            // order with their stored defaults.
            return context.MstCompanyAndServiceCenterDetail.Where(c => c.UserId == userId && c.IsDelete == false)
                .OrderBy(c => c.CompanyAndServiceCenterDetailId).ToList();
        }

        public List<WareHouseModel> GetServiceCentersByUser(int userId, string company, string tenantCode)
        {
            // Goes through GetServiceCenterList, so userId 0 gives every mapped service centre of
            // the company, with empty defaults.
            return GetServiceCenterList(userId).Where(c => c.Company == company).Select(c => new WareHouseModel
            {
                Company = c.Company,
                WareHouse = c.ServiceCenter,
                DefaultCompany = c.DefaultCompany,
                DefaultWareHouse = c.DefaultServiceCenter
            }).ToList();
        }

        public List<ComServCentr> GetDefaultCompSerCenterUser(int userId, string tenantCode)
        {
            // Matches GetServiceCenterList for a non-zero user, projected to ComServCentr.
            return context.MstCompanyAndServiceCenterDetail.Where(c => c.UserId == userId && c.IsDelete == false)
                .OrderBy(c => c.CompanyAndServiceCenterDetailId)
                .Select(c => new ComServCentr { Company = c.Company, ServiceCenter = c.ServiceCenter, DefaultCompany = c.DefaultCompany, DefaultServiceCenter = c.DefaultServiceCenter })
                .ToList();
        }

        public List<MstVendorMapping> GetAllVendors()
        {
            return context.MstVendorMapping.OrderBy(v => v.VendorMappingID).ToList();
        }

        // Stores the value on the configuration row and on the item the caller holds.
        public void updateAppConfigKey(MstApplicationConfiguration item, string value, string tenantCode)
        {
            // The item's Value is set whether or not a row is found. Nothing is saved when no row
            // is found.
            MstApplicationConfiguration row = context.MstApplicationConfiguration.FirstOrDefault(c => c.ConfigurationId == item.ConfigurationId);
            if (row != null)
            {
                row.Value = value;
                row.ModifiedOn = DateTime.UtcNow;
                context.SaveChanges();
            }
            item.Value = value;
        }

        // Live users mapped to the company (and to the service centre when one is given), who they are and all their live mappings.
        public List<EmployeeSCDetails> GetAllUsersForCompSC(string company, string serviceCenter, string tenantCode)
        {
            // Loads every live mapping of every live user, and the company and service-centre
            // filtering happens in memory.
            var rows = (from c in context.MstCompanyAndServiceCenterDetail
                        join u in context.MstUser on c.UserId equals u.UserId
                        where c.IsDelete == false && u.IsDelete == false
                        select new { Mapping = c, User = u }).ToList();
            List<MstCompanyAndServiceCenterDetail> mappings = rows.Select(r => r.Mapping).ToList();
            // One MstUser per id, so users[id] below finds each user once.
            Dictionary<int, MstUser> users = rows.Select(r => r.User).DistinctBy(u => u.UserId).ToDictionary(u => u.UserId);
            // A null serviceCenter matches any centre of the company, and then ServiceCenter in
            // the result is also null. Each user appears once, by ascending id. MappedDetails
            // lists all of that user's live mappings across companies.
            return mappings.Where(c => c.Company == company && (serviceCenter == null || c.ServiceCenter == serviceCenter))
                .Select(c => c.UserId).Distinct().OrderBy(id => id)
                .Select(id => new EmployeeSCDetails
                {
                    UserId = id,
                    UserName = users[id].UserName,
                    EmployeeName = users[id].EmployeeName,
                    ServiceCenter = serviceCenter,
                    MappedDetails = mappings.Where(c => c.UserId == id).OrderBy(c => c.CompanyAndServiceCenterDetailId).Select(c => new WareHouseModel
                    {
                        Company = c.Company,
                        WareHouse = c.ServiceCenter,
                        DefaultCompany = c.DefaultCompany,
                        DefaultWareHouse = c.DefaultServiceCenter
                    }).ToList()
                }).ToList();
        }
    }
}
