/*
 * Handles role administration for a tenant. A paged, filtered and sorted role listing goes through
 * the injected generic repository, while add, edit, save, update, delete, dependency lookup and
 * duplicate checks go to a LocalRepository built for each call from the tenant's context through
 * the shared ConnectionSetting. Each public method other than the constructor opens an NLogger
 * scope with its arguments, logs any exception raised in its body and rethrows it.
 * Dictionary-based methods read "TenantCode" in the using header, so a missing key throws before
 * the logger exists and is not logged.
 */
using eWarehouse.Common;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace eWarehouse.Master
{
    public class RoleManager
    {
        #region Members
        GenericRepository<eWarehouse.Data.Local.Models.MstRole> _repoRole;
        /// <summary>
        /// One ConnectionSetting per manager, used by every method except GetAllRole to build a
        /// context from the given tenant code.
        /// </summary>
        eWarehouse.Data.Common.ConnectionSetting cs = new ConnectionSetting();
        #endregion
        #region Constructor
        public RoleManager(GenericRepository<eWarehouse.Data.Local.Models.MstRole> repoRole)
        {
            try
            {
                _repoRole = repoRole;
            }
            catch (Exception x)
            {
                throw x;
            }

        }
        #endregion
        #region
        /// <summary>
        /// GetAllRole
        /// </summary>
        /// <param name="tenantCode"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <param name="filter"></param>
        /// <param name="sortBy"></param>
        /// <param name="sortOrder"></param>
        /// <param name="isSuperAdmin"></param>
        /// <returns></returns>
        public List<Role> GetAllRole(string tenantCode, int pageNumber, int pageSize, string filter, string sortBy, string sortOrder, bool isSuperAdmin)
        {
            using (var logger = new NLogger(String.Empty, tenantCode, MethodInfo.GetCurrentMethod(), new object[] { tenantCode, pageNumber, pageSize, filter, sortBy, sortOrder, isSuperAdmin })) // NLayer Logger
            {
                try
                {
                    List<Role> lst = new List<Role>();
                    List<eWarehouse.Data.Local.Models.MstRole> lstMstRoles = new List<eWarehouse.Data.Local.Models.MstRole>();
                    // Default ordering is newest first. It stays in force when sortBy names none
                    // of the four known columns, e.g. "status".
                    eWarehouse.Data.Local.SortExpression<eWarehouse.Data.Local.Models.MstRole> sortExpression = new eWarehouse.Data.Local.SortExpression<eWarehouse.Data.Local.Models.MstRole>(p => p.CreatedOn, ListSortDirection.Descending);
                    // Null or empty sortBy keeps CreatedOn descending. Other values are trimmed
                    // and lowercased, so " RoleName " matches "rolename".
                    if ((sortBy == null || sortBy == ""))
                    {
                        sortExpression = new eWarehouse.Data.Local.SortExpression<eWarehouse.Data.Local.Models.MstRole>(p => p.CreatedOn, ListSortDirection.Descending);
                    }
                    else if ((sortBy.Trim().ToLower() == "rolename"))
                    {
                        // Only "asc", in any case and with spaces trimmed, gives ascending. A null
                        // sortOrder or any other text falls to descending, so sortBy
                        // "roledescription" with sortOrder null sorts by RoleDescription
                        // descending.
                        if ((sortOrder?.Trim().ToLower() == "asc"))
                        {
                            sortExpression = new eWarehouse.Data.Local.SortExpression<eWarehouse.Data.Local.Models.MstRole>(p => p.RoleName, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new eWarehouse.Data.Local.SortExpression<eWarehouse.Data.Local.Models.MstRole>(p => p.RoleName, ListSortDirection.Descending);
                        }
                    }
                    else if ((sortBy.Trim().ToLower() == "roledescription"))
                    {
                        if ((sortOrder?.Trim().ToLower() == "asc"))
                        {
                            sortExpression = new eWarehouse.Data.Local.SortExpression<eWarehouse.Data.Local.Models.MstRole>(p => p.RoleDescription, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new eWarehouse.Data.Local.SortExpression<eWarehouse.Data.Local.Models.MstRole>(p => p.RoleDescription, ListSortDirection.Descending);
                        }
                    }
                    else if ((sortBy.Trim().ToLower() == "createdon"))
                    {
                        if ((sortOrder?.Trim().ToLower() == "asc"))
                        {
                            sortExpression = new eWarehouse.Data.Local.SortExpression<eWarehouse.Data.Local.Models.MstRole>(p => p.CreatedOn, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new eWarehouse.Data.Local.SortExpression<eWarehouse.Data.Local.Models.MstRole>(p => p.CreatedOn, ListSortDirection.Descending);
                        }
                    }
                    else if ((sortBy.Trim().ToLower() == "modifiedon"))
                    {
                        if ((sortOrder?.Trim().ToLower() == "asc"))
                        {
                            sortExpression = new eWarehouse.Data.Local.SortExpression<eWarehouse.Data.Local.Models.MstRole>(p => p.ModifiedOn, ListSortDirection.Ascending);
                        }
                        else
                        {
                            sortExpression = new eWarehouse.Data.Local.SortExpression<eWarehouse.Data.Local.Models.MstRole>(p => p.ModifiedOn, ListSortDirection.Descending);
                        }
                    }
                    System.Linq.Expressions.Expression<Func<eWarehouse.Data.Local.Models.MstRole, bool>> expression;
                    // A null filter skips the text search. An empty string is not null, so it
                    // takes the search branch.
                    if (filter == null)
                    {
                        // Soft-deleted roles are always excluded. Non-super-admins see only RoleId
                        // > 0, while super admins also see roles with id 0 or below.
                        expression = u => u.IsDelete == false && (isSuperAdmin == true ? true : (u.RoleId > 0));
                    }
                    else
                    {
                        // The filter text is matched against either RoleName or RoleDescription,
                        // with the same deletion and RoleId rules as the unfiltered case.
                        expression = u => (u.RoleName.Contains(filter) || u.RoleDescription.Contains(filter)) && u.IsDelete == false && (isSuperAdmin == true ? true : (u.RoleId > 0));
                    }
                    int TotalCount;
                    // The repository returns one page and reports, through TotalCount, the number
                    // of rows across all pages for this filter.
                    IEnumerable<MstRole> ilstMstRoles = _repoRole.Get(tenantCode, sortBy: sortExpression, totalCount: out TotalCount, filter: expression, pageNumber: pageNumber, pageSize: pageSize);
                    foreach (eWarehouse.Data.Local.Models.MstRole item in ilstMstRoles)
                    {
                        Role role = new Role();
                        {
                            role.RoleId = item.RoleId;
                            role.RoleName = item.RoleName;
                            role.RoleDescription = item.RoleDescription;
                            role.CreatedBy = item.CreatedBy;
                            role.CreatedOn = item.CreatedOn;
                            role.ModifiedBy = item.ModifiedBy;
                            role.ModifiedOn = item.ModifiedOn;
                            // The same total is copied onto every row so the caller can compute
                            // page counts. On an empty page the list is empty and the total is not
                            // returned.
                            role.TotalCount = TotalCount;
                            role.IsSysRole = item.IsSysRole;
                        };
                        lst.Add(role);
                    }
                    return lst;
                }
                catch (Exception ex) // Catch
                {
                    logger.logError(ex);
                    throw ex;
                } // End of Try-Catch
            }// End of USING
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="tenantCode"></param>
        /// <returns></returns>
        public IList Add(string tenantCode)
        {
            using (var logger = new NLogger(String.Empty, tenantCode, MethodInfo.GetCurrentMethod(), new object[] { tenantCode })) // NLayer Logger
            {
                try
                {
                    // The context comes from the tenant code, so each call works against that
                    // tenant's data.
                    LocalRepository rep = new LocalRepository(cs.SetContext(tenantCode));

                    // Returns whatever the repository's Add yields for the tenant, unchanged, as a
                    // non-generic IList.
                    return rep.Add(tenantCode);
                }
                catch (Exception ex) // Catch
                {
                    logger.logError(ex);
                    throw ex;
                } // End of Try-Catch
            }// End of USING
        }
        /// <summary>
        /// Edit
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="tenantCode"></param>
        /// <returns></returns>
        public IList Edit(int roleId, string tenantCode)
        {
            using (var logger = new NLogger(String.Empty, tenantCode, MethodInfo.GetCurrentMethod(), new object[] { roleId, tenantCode })) // NLayer Logger
            {
                try
                {
                    LocalRepository rep = new LocalRepository(cs.SetContext(tenantCode));

                    // Despite the method name, nothing is written here; the role is read by id and
                    // returned as an IList.
                    return rep.GetRoleById(roleId, tenantCode);
                }
                catch (Exception ex) // Catch
                {
                    logger.logError(ex);
                    throw ex;
                } // End of Try-Catch
            }// End of USING
        }
        /// <summary>
        /// Save
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        public int Save(Dictionary<string, object> dictionary)
        {
            using (var logger = new NLogger(String.Empty, dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod(), new object[] { dictionary })) // NLayer Logger
            {
                try
                {
                    string tenantCode = dictionary["TenantCode"].ToString();
                    // The whole dictionary goes to InsertRole, which reads the role fields from
                    // it; its integer result is passed back unchanged.
                    return new LocalRepository(cs.SetContext(tenantCode)).InsertRole(dictionary);

                }
                catch (Exception ex) // Catch
                {
                    logger.logError(ex);
                    throw ex;
                } // End of Try-Catch
            }// End of USING
        }
        /// <summary>
        /// Update
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        public int Update(Dictionary<string, object> dictionary)
        {
            using (var logger = new NLogger(String.Empty, dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod(), new object[] { dictionary })) // NLayer Logger
            {
                try
                {
                    string tenantCode = dictionary["TenantCode"].ToString();
                    // Like Save, the dictionary is passed through whole and UpdateRole's integer
                    // result is returned unchanged.
                    return new LocalRepository(cs.SetContext(tenantCode)).UpdateRole(dictionary);
                }
                catch (Exception ex) // Catch
                {
                    logger.logError(ex);
                    throw ex;
                } // End of Try-Catch
            }// End of USING
        }
        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="tenantCode"></param>
        /// <returns></returns>
        
        public bool Delete(int roleId, string tenantCode)
        {
            using (var logger = new NLogger(String.Empty, tenantCode, MethodInfo.GetCurrentMethod(), new object[] { roleId, tenantCode })) // NLayer Logger
            {
                try
                {
                    LocalRepository rep = new LocalRepository(cs.SetContext(tenantCode));
                    // Looks up users assigned to the role before allowing deletion.
                    IEnumerable<MstUser> users = rep.RoleMapped(roleId);
                    // If even one user still maps to the role, false is returned and nothing is
                    // deleted. A null result is treated as no users.
                    if ((users != null) && users.Count() > 0)
                    {
                        return false;
                    }
                    // The deletion is stamped with the current UTC time, passed to DeleteRole as
                    // the modification time.
                    DateTime modifiedOn = DateTime.UtcNow;
                    rep.DeleteRole(roleId, modifiedOn, tenantCode);
                    // True here only means DeleteRole returned without throwing.
                    return true;
                }
                catch (Exception ex) // Catch
                {
                    logger.logError(ex);
                    throw ex;
                } // End of Try-Catch
            }// End of USING
        }
        /// <summary>
        /// GetDependantValues
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        public List<RoleDependentValues> GetDependantValues(Dictionary<string, string> dictionary)
        {
            using (var logger = new NLogger(String.Empty, dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod(), new object[] { dictionary })) // NLayer Logger
            {
                try
                {
                    LocalRepository rep = new LocalRepository(cs.SetContext(dictionary["TenantCode"].ToString()));
                    // Needs the keys "Action", "RoleMenuId", "TenantCode" and "Chk". Each value is
                    // passed as a string, and a missing key throws inside the try, so that failure
                    // is logged.
                    return rep.GetDependantValues(dictionary["Action"].ToString(), dictionary["RoleMenuId"].ToString(), dictionary["TenantCode"].ToString(), dictionary["Chk"].ToString());
                }
                catch (Exception ex) // Catch
                {
                    logger.logError(ex);
                    throw ex;
                } // End of Try-Catch
            }// End of USING 
        }
        /// <summary>
        /// CheckDuplicateRole
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        public bool CheckDuplicateRole(Dictionary<string, string> dictionary)
        {
            using (var logger = new NLogger(String.Empty, dictionary["TenantCode"].ToString(), MethodInfo.GetCurrentMethod(), new object[] { dictionary })) // NLayer Logger
            {
                try
                {
                    // Searches the tenant's roles by the "Role" value; the result decides whether
                    // the name is already taken.
                    IEnumerable<MstRole> roles = new LocalRepository(cs.SetContext(dictionary["TenantCode"].ToString())).CheckDuplicateRole(dictionary["Role"].ToString());
                    // Returns true when at least one role matches; both a null result and an empty
                    // result return false.
                    if (roles != null)
                    {
                        if (roles.Count() > 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex) // Catch
                {
                    logger.logError(ex);
                    throw ex;
                } // End of Try-Catch
            }// End of USING 
        }
        #endregion
    }
}
