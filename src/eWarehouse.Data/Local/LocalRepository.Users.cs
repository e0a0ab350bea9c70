using System;
using System.Collections.Generic;
using System.Linq;
using eWarehouse.Data.Local.Models;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.Transaction;
using Microsoft.EntityFrameworkCore;

namespace eWarehouse.Data.Local
{
    public partial class LocalRepository
    {
        // Session reasons that end a session (InsertSessionData closes the open rows instead of adding one).
        private static readonly string[] SessionEndReasons = { "logout", "sessionclosed" };

        // The mobile feature menus and the configuration flag (passed to getMenusForMobile) that shows each.
        private const string OfflineMenu = "Offline", RfidMenu = "RFID", CycleCountMenu = "CycleCount", AddEquipmentMenu = "AddEquipment";

        // The company's rows plus the global ("all") rows, one row per key: the company's row wins over the global one.
        // "all" (or a company without rows) gives the global rows.
        public List<MstApplicationConfiguration> GetAllAppConfigDetails(string tenantCode, string company)
        {
            List<MstApplicationConfiguration> rows = context.MstApplicationConfiguration.AsNoTracking()
                .Where(c => c.Company == company || c.Company == "all").ToList();
            return rows.GroupBy(c => c.Key.Trim())
                .Select(g => g.OrderBy(c => c.Company == "all" ? 1 : 0).ThenBy(c => c.IsDefault ? 0 : 1).ThenBy(c => c.ConfigurationId).First())
                .OrderBy(c => c.OrderSequence).ThenBy(c => c.ConfigurationId).ToList();
        }

        // The global ("all") row of the key; null when there is none.
        public MstApplicationConfiguration GetAppConfigDetails(string key, string tenantCode)
        {
            return context.MstApplicationConfiguration.AsNoTracking().Where(c => c.Key == key && c.Company == "all")
                .OrderByDescending(c => c.IsDefault).ThenBy(c => c.ConfigurationId).FirstOrDefault();
        }

        public MstApplicationImages GetAppImageDetails(string imageName, string tenantCode)
        {
            return context.MstApplicationImages.AsNoTracking().Where(i => i.ImageName == imageName).OrderBy(i => i.ApplicationImageId).FirstOrDefault();
        }

        // Stores the mobile device (push) token of a live user; null when there is no such user.
        public MstUser UpdateDeviceToken(int userId, string token, string deviceType, string tenantCode)
        {
            MstUser user = context.MstUser.FirstOrDefault(u => u.UserId == userId && u.IsDelete == false);
            if (user == null)
                return null;
            user.MobileDeviceToken = token;
            user.MobileDeviceType = deviceType;
            context.SaveChanges();
            return user;
        }

        // The active Azure AD app registration of the service; null when there is none.
        public AzureConfiguration GetAzureServiceSetup(string tenantCode, string userName, string serviceName)
        {
            return context.MstAzureServiceSetup.AsNoTracking().Where(s => s.ServiceName == serviceName && s.IsActive)
                .OrderBy(s => s.AzureServiceSetupId)
                .Select(s => new AzureConfiguration { TenantID = s.TenantID, ClientID = s.ClientID, ClientSecretValue = s.ClientSecretValue })
                .FirstOrDefault();
        }

        // The active API clients with this id and secret (each names the user it signs in as, with the encrypted password).
        public IEnumerable<MstApiClient> GetAuthrizedUser(string clientId, string clientSecretKey, string tenantCode)
        {
            return context.MstApiClient.AsNoTracking().Where(a => a.ClientId == clientId && a.ClientSecretKey == clientSecretKey && a.IsActive)
                .OrderBy(a => a.ApiClientId).ToList();
        }

        public MstRole GetRoleOnlyById(int roleId, string tenantCode)
        {
            return context.MstRole.AsNoTracking().FirstOrDefault(r => r.RoleId == roleId);
        }

        // The user's first live company / service-centre row (it carries the user's default company and service centre).
        public MstCompanyAndServiceCenterDetail GetbyParameters(int userId, string tenantCode)
        {
            return context.MstCompanyAndServiceCenterDetail.AsNoTracking().Where(d => d.UserId == userId && d.IsDelete == false)
                .OrderBy(d => d.CompanyAndServiceCenterDetailId).FirstOrDefault();
        }

        // A login ("" or "sessionkilled") adds an open row; "sessionkilled" first closes the user's sessions under other cookies.
        // "logout" closes the user's open rows of that cookie, "sessionclosed" the user's open rows (of the cookie when one is given);
        // a closing event with no open row to close is recorded as a row of its own.
        public void InsertSessionData(TrnSessionLog sessionLog, string tenantCode)
        {
            string reason = sessionLog.Reason ?? string.Empty;
            DateTime endTime = sessionLog.LoginEndTime ?? DateTime.UtcNow;
            if (SessionEndReasons.Contains(reason))
            {
                List<TrnSessionLog> open = context.TrnSessionLog.Where(s => s.UserName == sessionLog.UserName && s.LoginEndTime == null
                    && (sessionLog.CookieHash == null || s.CookieHash == sessionLog.CookieHash)).ToList();
                foreach (TrnSessionLog session in open)
                    CloseSession(session, sessionLog, endTime);
                if (open.Count == 0)
                    context.TrnSessionLog.Add(sessionLog);
            }
            else
            {
                if (reason == "sessionkilled")
                {
                    foreach (TrnSessionLog session in context.TrnSessionLog.Where(s => s.UserName == sessionLog.UserName && s.LoginEndTime == null
                        && (s.CookieHash == null || s.CookieHash != sessionLog.CookieHash)).ToList())
                        CloseSession(session, sessionLog, endTime);
                }
                context.TrnSessionLog.Add(new TrnSessionLog
                {
                    UserName = sessionLog.UserName,
                    CookieHash = sessionLog.CookieHash,
                    Reason = sessionLog.Reason,
                    BrowserDetails = sessionLog.BrowserDetails,
                    LoginIpaddress = sessionLog.LoginIpaddress,
                    LoginHostName = sessionLog.LoginHostName,
                    LoginStartTime = sessionLog.LoginStartTime ?? DateTime.UtcNow
                });
            }
            context.SaveChanges();
        }

        private static void CloseSession(TrnSessionLog session, TrnSessionLog sessionLog, DateTime endTime)
        {
            session.Reason = sessionLog.Reason;
            session.LogoutIpaddress = sessionLog.LogoutIpaddress;
            session.LogoutHostName = sessionLog.LogoutHostName;
            session.LoginEndTime = endTime;
        }

        // 1 when the user has an open session under a cookie other than cookieHash ("0": any open session), else 0.
        public int CheckLoginExist(string userName, string tenantCode, string cookieHash)
        {
            bool exists = context.TrnSessionLog.Any(s => s.UserName == userName && s.LoginEndTime == null
                && (s.CookieHash == null || s.CookieHash != cookieHash));
            return exists ? 1 : 0;
        }

        // The employee's active image rows (path and picture).
        public List<User> GetEmpImg(string tenantCode, string employeeCode)
        {
            return context.MstEmployeeImage.AsNoTracking().Where(i => i.EmployeeCode == employeeCode && i.IsActive)
                .OrderBy(i => i.EmpImageId)
                .Select(i => new User { EmployeeCode = i.EmployeeCode, UserImgPath = i.ImagePath, UserImgData = i.ImageData }).ToList();
        }

        // The mobile menus the role may view (menus bound to no role menu are everyone's), by sort order.
        // A feature menu shows only while its flag is "true": Offline (offlineFeature), RFID (rfid), CycleCount (cycleCount),
        // AddEquipment (addEquipment).
        public IEnumerable<MstMobileMenu> getMenusForMobile(int roleId, string tenantCode, string offlineFeature, string rfid, string cycleCount, string addEquipment)
        {
            List<int> viewable = context.MstRoleAuthorization.Where(a => a.RoleId == roleId && a.View).Select(a => a.RoleMenuId).ToList();
            Dictionary<string, string> flags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                [OfflineMenu] = offlineFeature,
                [RfidMenu] = rfid,
                [CycleCountMenu] = cycleCount,
                [AddEquipmentMenu] = addEquipment
            };
            return context.MstMobileMenu.AsNoTracking().OrderBy(m => m.SortOrder).ThenBy(m => m.MobileMenuId).ToList()
                .Where(m => m.RoleMenuId == null || viewable.Contains(m.RoleMenuId.Value))
                .Where(m => !flags.TryGetValue(m.MenuCode.Trim(), out string flag) || string.Equals((flag ?? string.Empty).Trim(), "true", StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        public List<TransactionType> GetTransactionTypes(string tenantCode)
        {
            return context.MstTransactionType.AsNoTracking().OrderBy(t => t.TransactionTypeId)
                .Select(t => new TransactionType { TransactionTypeId = t.TransactionTypeId, TransactionTypeName = t.TransactionTypeName }).ToList();
        }

        // The permissions of the live user's role, one per role menu, with the menu and the role.
        public IEnumerable<RoleAuthorization> GetRoleAuthorizationByUser(string userName, string tenantCode)
        {
            return (from u in context.MstUser
                    join r in context.MstRole on u.RoleId equals r.RoleId
                    join a in context.MstRoleAuthorization on r.RoleId equals a.RoleId
                    join m in context.MstRoleMenu on a.RoleMenuId equals m.RoleMenuId
                    where u.UserName == userName && u.IsDelete == false
                    orderby a.RoleMenuId
                    select new RoleAuthorization
                    {
                        RoleAuthorizationId = a.RoleAuthorizationId,
                        RoleId = a.RoleId,
                        RoleName = r.RoleName,
                        RoleDescription = r.RoleDescription,
                        RoleMenuId = a.RoleMenuId,
                        RoleMenuCode = m.RoleMenuCode,
                        RoleMenuDescription = m.RoleMenuDescription,
                        ParentId = m.ParentId,
                        IsWareHouse = m.IsWareHouse,
                        View = a.View,
                        New = a.New,
                        Edit = a.Edit,
                        Delete = a.Delete,
                        Authorize = a.Authorize,
                        CreatedBy = a.CreatedBy,
                        CreatedOn = a.CreatedOn,
                        ModifiedBy = a.ModifiedBy,
                        ModifiedOn = a.ModifiedOn
                    }).ToList();
        }

        // The distinct companies of the live user's live company / service-centre rows, each with the user's default company;
        // userId 0: the companies of every live user (no default).
        public List<Company> GetCompanyByUser(int userId, string tenantCode)
        {
            List<MstCompanyAndServiceCenterDetail> rows = (from d in context.MstCompanyAndServiceCenterDetail
                                                           join u in context.MstUser on d.UserId equals u.UserId
                                                           where d.IsDelete == false && u.IsDelete == false && (userId == 0 || d.UserId == userId)
                                                           orderby d.CompanyAndServiceCenterDetailId
                                                           select d).AsNoTracking().ToList();
            return rows.GroupBy(d => d.Company.Trim())
                .Select(g => new Company { CompanyId = g.Key, DefaultCompany = userId == 0 ? null : g.First().DefaultCompany })
                .OrderBy(c => c.CompanyId).ToList();
        }

        // The functional points (actions) of the module; 0 = of every module.
        public List<MstNotifFunctionalPoint> GetActions(short moduleId)
        {
            return context.MstNotifFunctionalPoint.AsNoTracking().Where(f => moduleId == 0 || f.ModuleId == moduleId)
                .OrderBy(f => f.FunctionalPointNo).ToList();
        }

        public TrnUserToken InsertJwtToken(TrnUserToken userToken, string tenantCode)
        {
            context.TrnUserToken.Add(userToken);
            context.SaveChanges();
            return userToken;
        }

        // Module name -> application code of the module; 0 = of every module.
        public Dictionary<string, string> GetAppCode(string tenantCode, string currentUser, int moduleId)
        {
            return context.MstModule.AsNoTracking().Where(m => moduleId == 0 || m.ModuleId == moduleId).OrderBy(m => m.ModuleId).ToList()
                .ToDictionary(m => m.ModuleName, m => m.AppCode);
        }
    }
}
