/*
 * Reads and writes users, their company and service-centre rows, per-company application
 * configuration, editions and cultures through the shared EF Core context. Users are soft-deleted:
 * a live user has IsDelete false, and DeleteUser only sets the flag. The password-reset pair runs
 * in order: UpdateForgotPwdLinkDate stamps the link time in UTC, and ValidateResetPasswordLink
 * later measures its age against that stamp. Reassigning a user's companies takes
 * DeleteCompServiceCenterDetailsOfUser followed by one UpdateCompServiceCenterDetails call per
 * row. Each writing method commits its own changes with SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Master;
using Microsoft.EntityFrameworkCore;

namespace eWarehouse.Data.Local
{
    public partial class LocalRepository
    {
        public IEnumerable<MstUser> GetUserByUserName(string userName, string tenantCode)
        {
            // Nothing here enforces unique user names, so the result is a list, which is empty
            // when no live user has the name.
            return context.MstUser.Where(u => u.UserName == userName && u.IsDelete == false).ToList();
        }

        public IEnumerable<MstCompanyAndServiceCenterDetail> GetComServByUser(int userId, string tenantCode)
        {
            // Ordering by id keeps the first row stable, and GetbyParameters uses the same order
            // to pick the default row.
            return context.MstCompanyAndServiceCenterDetail.Where(d => d.UserId == userId && d.IsDelete == false)
                .OrderBy(d => d.CompanyAndServiceCenterDetailId).ToList();
        }

        public void UpdateForgotPwdLinkDate(string userName, string tenantCode)
        {
            // Every live row with the name is stamped; with no match, SaveChanges has nothing to
            // write.
            foreach (MstUser user in context.MstUser.Where(u => u.UserName == userName && u.IsDelete == false).ToList())
            {
                // The stamp is in UTC because ValidateResetPasswordLink compares it with
                // DateTime.UtcNow.
                user.ForgotPwdLinkDate = DateTime.UtcNow;
            }
            context.SaveChanges();
        }

        // True while the last reset link of the user is younger than expiryHours.
        public bool ValidateResetPasswordLink(string userName, string expiryHours, string tenantCode)
        {
            // The nullable DateTime is null both when no live user matches and when no link was
            // ever stamped, and either case gives false.
            DateTime? linkDate = context.MstUser.Where(u => u.UserName == userName && u.IsDelete == false).Select(u => u.ForgotPwdLinkDate).FirstOrDefault();
            // Parsing uses InvariantCulture, so "1.5" means 90 minutes on any server, and a
            // non-numeric string throws FormatException. With "24", a link stamped at 10:00 UTC
            // stays valid up to and including 10:00 the next day.
            return linkDate.HasValue && linkDate.Value.AddHours(Convert.ToDouble(expiryHours, CultureInfo.InvariantCulture)) >= DateTime.UtcNow;
        }

        // UserId: the user; NewPassword: the encrypted password.
        public void UpdateNewPassword(Dictionary<string, string> dictionary)
        {
            // The dictionary must hold "UserId" as a numeric string, or KeyNotFoundException or
            // FormatException is thrown. Find returns null for an unknown id, and the next line
            // then throws.
            MstUser user = context.MstUser.Find(Convert.ToInt32(dictionary["UserId"]));
            // The value is stored exactly as given; this method does no encryption.
            user.Password = dictionary["NewPassword"];
            user.ModifiedOn = DateTime.UtcNow;
            context.SaveChanges();
        }

        // The live users with their role and edition; super admins only for a super admin.
        public IEnumerable<UserDetails> GetAllUsers(string tenantCode, SortExpression<UserDetails> sortBy, out int totalCount, Expression<Func<UserDetails, bool>> filter, int pageNumber, int pageSize, bool isSuperAdmin)
        {
            // The left joins keep users without a role or edition, whose RoleName and Edition are
            // then null. Super-admin users are dropped unless the caller is a super admin.
            IQueryable<UserDetails> query = from u in context.MstUser
                                            join r in context.MstRole on u.RoleId equals r.RoleId into roles
                                            from r in roles.DefaultIfEmpty()
                                            join e in context.MstEdition on u.EditionID equals e.EditionID into editions
                                            from e in editions.DefaultIfEmpty()
                                            where u.IsDelete == false && (isSuperAdmin || u.IsSuperAdmin == false)
                                            select new UserDetails
                                            {
                                                UserId = u.UserId,
                                                UserName = u.UserName,
                                                PrincipalName = u.PrincipalName,
                                                EmployeeCode = u.EmployeeCode,
                                                EmployeeName = u.EmployeeName,
                                                Email = u.Email,
                                                TimeZone = u.TimeZone,
                                                Culture = u.Culture,
                                                RoleId = u.RoleId,
                                                RoleName = r.RoleName,
                                                EditionId = u.EditionID,
                                                Edition = e.EditionDesc,
                                                EmpCompany = u.EmpCompany,
                                                IsActive = u.IsActive,
                                                MobileView = u.MobileView,
                                                IsSuperAdmin = u.IsSuperAdmin,
                                                IsADUser = u.IsADUser,
                                                IsAzureADUser = u.IsAzureADuser,
                                                LastActivityDate = u.LastActivityDate,
                                                CreatedBy = u.CreatedBy,
                                                CreatedOn = u.CreatedOn,
                                                ModifiedBy = u.ModifiedBy,
                                                ModifiedOn = u.ModifiedOn
                                            };
            // The filter works on the projected UserDetails, so it can test RoleName or Edition,
            // and it runs before paging.
            if (filter != null)
            {
                query = query.Where(filter);
            }
            // Sorting, paging and the totalCount output are all left to SortExpression.Page.
            return SortExpression<UserDetails>.Page(query, sortBy, out totalCount, pageNumber, pageSize);
        }

        public IEnumerable<MstEdition> GetEdition()
        {
            // Returns the whole table, ordered by EditionID.
            return context.MstEdition.OrderBy(e => e.EditionID).ToList();
        }

        public IEnumerable<MstCulture> GetCulture()
        {
            return context.MstCulture.OrderBy(c => c.CultureCode).ToList();
        }

        // Writes the fields that UserManager.Edit sets; the password, the directory flags and the dates of creation stay.
        public MstUser UpdateUserDetails(MstUser user, string tenantCode)
        {
            // Find returns the tracked entity, so the assignments below become an UPDATE. An
            // unknown id gives null, and the next line throws.
            MstUser stored = context.MstUser.Find(user.UserId);
            stored.UserName = user.UserName;
            stored.EmployeeCode = user.EmployeeCode;
            stored.EmployeeName = user.EmployeeName;
            stored.EmpCompany = user.EmpCompany;
            stored.RoleId = user.RoleId;
            stored.EditionID = user.EditionID;
            stored.Culture = user.Culture;
            stored.TimeZone = user.TimeZone;
            stored.TechnicianType = user.TechnicianType;
            stored.Email = user.Email;
            stored.IsActive = user.IsActive;
            stored.IsSuperAdmin = user.IsSuperAdmin;
            stored.IxberiaDistributerId = user.IxberiaDistributerId;
            stored.IxberiaUserId = user.IxberiaUserId;
            stored.LastActivityDate = user.LastActivityDate;
            stored.Shift = user.Shift;
            stored.DefaultMenu = user.DefaultMenu;
            stored.ModifiedBy = user.ModifiedBy;
            stored.ModifiedOn = user.ModifiedOn;
            // A null InActiveDate leaves the stored date as it is, so this method cannot clear it.
            if (user.InActiveDate.HasValue)
            {
                stored.InActiveDate = user.InActiveDate;
            }
            context.SaveChanges();
            // Returns the saved, tracked entity rather than the caller's instance.
            return stored;
        }

        public void DeleteCompServiceCenterDetailsOfUser(int userId, string tenantCode)
        {
            // This is a hard delete of every row of the user, including rows already flagged
            // IsDelete.
            context.MstCompanyAndServiceCenterDetail.RemoveRange(context.MstCompanyAndServiceCenterDetail.Where(d => d.UserId == userId));
            context.SaveChanges();
        }

        // Inserts a copy: the callers reuse one instance for every row.
        public void UpdateCompServiceCenterDetails(MstCompanyAndServiceCenterDetail detail, string tenantCode)
        {
            // IsDelete is always false on the new row, and a null CreatedOn becomes the current
            // UTC time.
            context.MstCompanyAndServiceCenterDetail.Add(new MstCompanyAndServiceCenterDetail
            {
                UserId = detail.UserId,
                Company = detail.Company,
                ServiceCenter = detail.ServiceCenter,
                DefaultCompany = detail.DefaultCompany,
                DefaultServiceCenter = detail.DefaultServiceCenter,
                IsDelete = false,
                CreatedBy = detail.CreatedBy,
                CreatedOn = detail.CreatedOn ?? DateTime.UtcNow,
                ModifiedBy = detail.ModifiedBy,
                ModifiedOn = detail.ModifiedOn
            });
            context.SaveChanges();
        }

        public bool checkAppConfExistForComp(string company, string tenantCode)
        {
            // True as soon as the company has at least one configuration row of its own.
            return context.MstApplicationConfiguration.Any(c => c.Company == company);
        }

        // Gives the company its own copy of every per-company (IsDefault = 0) "all" row; IsDefault = 1 rows stay one global value.
        public void insertAppConfigForComp(string company, string tenantCode, string userId)
        {
            // AsNoTracking detaches the loaded "all" rows. Resetting ConfigurationId to 0 then
            // makes Add insert copies instead of changing the originals. For example, three
            // per-company "all" rows give three new rows for the company. A second call for the
            // same company adds a second set, since nothing here checks first.
            foreach (MstApplicationConfiguration row in context.MstApplicationConfiguration.AsNoTracking().Where(c => c.Company == "all" && c.IsDefault == false).ToList())
            {
                row.ConfigurationId = 0;
                row.Company = company;
                row.CreatedBy = userId;
                row.CreatedOn = DateTime.UtcNow;
                row.ModifiedBy = null;
                row.ModifiedOn = null;
                context.MstApplicationConfiguration.Add(row);
            }
            context.SaveChanges();
        }

        public void DeleteUser(int userId, string tenantCode, string deleteDate)
        {
            MstUser user = context.MstUser.Find(userId);
            user.IsDelete = true;
            // A null or empty deleteDate means now in UTC. Otherwise the text is parsed with
            // InvariantCulture, and an unparsable string throws FormatException.
            user.ModifiedOn = string.IsNullOrEmpty(deleteDate) ? DateTime.UtcNow : Convert.ToDateTime(deleteDate, CultureInfo.InvariantCulture);
            context.SaveChanges();
        }

        // Live users whose name starts with the prefix; directory (AD) users only while AD sign-in is on.
        public IEnumerable<MstUser> GetUserNameByPrefix(string prefix, bool adEnabled)
        {
            // An empty prefix matches every live user. When adEnabled is false, only rows with
            // IsADUser exactly true are hidden, so a null flag counts as non-AD.
            return context.MstUser.Where(u => u.IsDelete == false && u.UserName.StartsWith(prefix) && (adEnabled || u.IsADUser != true))
                .OrderBy(u => u.UserName).ToList();
        }
    }
}
