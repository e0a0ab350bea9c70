/*
 * Builds the list of permission rows for one role in one tenant: authorization records for that
 * role are joined to the tenant's menu entries and then to its active roles, and each match
 * becomes a flat RoleAuthorization. The dictionary supplies "TenantCode" and "RoleId". Any failure
 * inside the query is logged through the scoped NLogger and then rethrown.
 */
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Model.Master;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace eWarehouse.Master
{
    public class RoleAuthorizationManager
    {
        #region Members
        /// <summary>
        /// Holds the per-role permission rows (View, New, Edit, Delete, Authorize flags) that form
        /// the left side of the first join.
        /// </summary>
        GenericRepository<eWarehouse.Data.Local.Models.MstRoleAuthorization> _repoRoleAuth;
        /// <summary>
        /// Supplies the menu code, description and ParentId for each authorization row.
        /// </summary>
        GenericRepository<eWarehouse.Data.Local.Models.MstRoleMenu> _roleMenu;
        /// <summary>
        /// Supplies the role name and description, and through the IsActive filter decides whether
        /// any rows come back at all.
        /// </summary>
        GenericRepository<eWarehouse.Data.Local.Models.MstRole> _role;

        #endregion
        #region Constructor
        /// <summary>
        /// Constructor to inject 
        /// </summary>
        /// <param name="repoRoleAuth"></param>
        /// <param name="roleMenu"></param>
        /// <param name="role"></param>
        public RoleAuthorizationManager(GenericRepository<eWarehouse.Data.Local.Models.MstRoleAuthorization> repoRoleAuth,
            GenericRepository<eWarehouse.Data.Local.Models.MstRoleMenu> roleMenu,
            GenericRepository<eWarehouse.Data.Local.Models.MstRole> role)
        {
            try
            {
                _repoRoleAuth = repoRoleAuth;
                _roleMenu = roleMenu;
                _role = role;
            }
            catch (Exception x)
            {
                throw x;
            }

        }
        #endregion
        #region Methods
        /// <summary>
        /// GetRoleAuthorizations
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        public List<RoleAuthorization> GetRoleAuthorizations(Dictionary<string, string> dictionary)
        {

            using (var logger = new NLogger(String.Empty, dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod(), new object[] { dictionary })) // NLayer Logger
            {
                try
                {
                    List<RoleAuthorization> lstRA = new List<RoleAuthorization>();


                    // RoleId arrives as a string and is converted with Convert.ToInt32, so it must
                    // hold an integer string such as "3".
                    var roleAuth = _repoRoleAuth.GetWithFilter(dictionary["TenantCode"], result => result.RoleId == Convert.ToInt32(dictionary["RoleId"]));
                    // Every menu entry for the tenant is read with no filter; the join below keeps
                    // only those that an authorization row points to.
                    var roleMenu = _roleMenu.GetWithFilter(dictionary["TenantCode"]);

                    // Inner join on RoleMenuId: an authorization whose menu is absent is dropped,
                    // and a RoleMenuId that matches two menu rows yields two results.
                    var roleAuthMenus = roleAuth.Join(roleMenu, rauth => rauth.RoleMenuId, rmenu => rmenu.RoleMenuId,
                            (rAuth, rMenu) => new
                            {
                                roleAuth = rAuth,
                                roleMenu = rMenu
                            }).ToList();


                    // Only active roles can match, so if role 3 is inactive the second join finds
                    // no partner and the method returns an empty list.
                    var role = _role.GetWithFilter(dictionary["TenantCode"], x => x.IsActive == true);

                    var roleAuthMenuRoles = roleAuthMenus.Join(role, rauth => rauth.roleAuth.RoleId, r => r.RoleId,
                            (rauth, r) => new
                            {
                                roleAuth = rauth.roleAuth,
                                roleMenu = rauth.roleMenu,
                                role = r
                            });


                    // Flattens each (authorization, menu, role) triple into one model, taking the
                    // permission flags and audit fields from the authorization record.
                    var lst = roleAuthMenuRoles.Select(x => new RoleAuthorization()
                    {
                        RoleAuthorizationId = x.roleAuth.RoleAuthorizationId,
                        RoleId = x.roleAuth.RoleId,
                        RoleMenuId = x.roleAuth.RoleMenuId,
                        RoleName = x.role.RoleName,
                        RoleDescription = x.role.RoleDescription,
                        View = x.roleAuth.View,
                        New = x.roleAuth.New,
                        Edit = x.roleAuth.Edit,
                        Delete = x.roleAuth.Delete,
                        Authorize = x.roleAuth.Authorize,
                        CreatedOn = x.roleAuth.CreatedOn,
                        CreatedBy = x.roleAuth.CreatedBy,
                        ModifiedOn = x.roleAuth.ModifiedOn,
                        ModifiedBy = x.roleAuth.ModifiedBy,
                        RoleMenuCode = x.roleMenu.RoleMenuCode,
                        RoleMenuDescription = x.roleMenu.RoleMenuDescription,
                        ParentId = x.roleMenu.ParentId
                    }).ToList();
                    return lst;
                }
                catch (Exception ex) // Catch
                {
                    // Logs before rethrowing so the failure is recorded and the caller still
                    // receives it.
                    logger.logError(ex);
                    throw ex;
                } // End of Try-Catch
            }// End of USING            
        }
        #endregion
    }
}
