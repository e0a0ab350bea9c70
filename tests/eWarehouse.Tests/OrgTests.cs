using System;
using System.Collections.Generic;
using System.Linq;
using eWarehouse.Data.Common;
using eWarehouse.Master;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.User;
using MySqlConnector;
using Newtonsoft.Json;
using Xunit;

namespace eWarehouse.Tests
{
    // Roles, companies, service centres and employees. ERP company 300 (W20 Helsinki, W21 Tampere, W22 Oulu) is used by these tests only.
    public class OrgTests
    {
        private static object Sql(string sql)
        {
            using (MySqlConnection connection = new MySqlConnection(new TenantHelper().GetTenantData(TestHost.Tenant).AppDbConnection))
            {
                connection.Open();
                return new MySqlCommand(sql, connection).ExecuteScalar();
            }
        }

        private static int User(string name, int roleId = 0)
        {
            Sql("DELETE c FROM MstCompanyAndServiceCenterDetail c JOIN MstUser u ON u.UserId = c.UserId WHERE u.UserName = '" + name + "'; DELETE FROM MstUser WHERE UserName = '" + name + "'");
            return Convert.ToInt32(Sql("INSERT INTO MstUser (UserName, RoleId, EditionID, Culture, TimeZone) VALUES ('" + name + "', " + roleId + ", 1, 'en-US', 'UTC'); SELECT LAST_INSERT_ID()"));
        }

        private static void Map(int userId, string company, string serviceCenter, string defaultServiceCenter)
        {
            Sql($"INSERT INTO MstCompanyAndServiceCenterDetail (UserId, Company, ServiceCenter, DefaultCompany, DefaultServiceCenter) VALUES ({userId}, '{company}', '{serviceCenter}', '{company}', '{defaultServiceCenter}')");
        }

        // Menus 9901 > 9902 > 9903 (parent > child).
        private static void Menus()
        {
            Sql("DELETE FROM MstRoleMenu WHERE RoleMenuId IN (9901, 9902, 9903); INSERT INTO MstRoleMenu (RoleMenuId, RoleMenuCode, RoleMenuDescription, ParentId) VALUES " +
                "(9901, 'orgtest-stock', 'Stock', NULL), (9902, 'orgtest-receiving', 'Receiving', 9901), (9903, 'orgtest-putaway', 'Put away', 9902)");
        }

        private static int SaveRole(string name, string description, params RoleAuthorization[] authorizations)
        {
            Sql("DELETE a FROM MstRoleAuthorization a JOIN MstRole r ON r.RoleId = a.RoleId WHERE r.RoleName LIKE '" + name + "%'; DELETE FROM MstRole WHERE RoleName LIKE '" + name + "%'");
            return TestHost.RoleManager().Save(new Dictionary<string, object>
            {
                ["TenantCode"] = TestHost.Tenant,
                ["RoleData"] = JsonConvert.SerializeObject(new Role { RoleName = name, RoleDescription = description, CreatedBy = "orgtest" }),
                ["LstObject"] = JsonConvert.SerializeObject(authorizations)
            });
        }

        private static List<RoleAuthorization> Edit(int roleId)
        {
            return TestHost.RoleManager().Edit(roleId, TestHost.Tenant).Cast<RoleAuthorization>().Where(a => a.RoleMenuId >= 9901 && a.RoleMenuId <= 9903).ToList();
        }

        [Fact]
        public void RoleManager_AddSaveEditUpdateDelete_KeepTheRoleWithItsPermissions()
        {
            Menus();
            RoleManager manager = TestHost.RoleManager();
            Assert.Contains(manager.Add(TestHost.Tenant).Cast<RoleAuthorization>(), a => a.RoleMenuId == 9902 && a.ParentId == 9901 && !a.View);

            int roleId = SaveRole("orgtest-life", "Receiving clerks", new RoleAuthorization { RoleMenuId = 9901, View = true }, new RoleAuthorization { RoleMenuId = 9902, View = true, Edit = true });
            List<RoleAuthorization> edit = Edit(roleId);
            Assert.Equal(new[] { 9901, 9902, 9903 }, edit.Select(a => a.RoleMenuId));
            Assert.All(edit, a => Assert.Equal("orgtest-life", a.RoleName));
            Assert.Equal(new[] { true, true, false }, edit.Select(a => a.View));
            Assert.True(edit[1].Edit);

            int updated = manager.Update(new Dictionary<string, object>
            {
                ["TenantCode"] = TestHost.Tenant,
                ["RoleData"] = JsonConvert.SerializeObject(new Role { RoleId = roleId, RoleName = "orgtest-life2", RoleDescription = "Put-away clerks", ModifiedBy = "orgtest" }),
                ["LstObject"] = JsonConvert.SerializeObject(new[] { new RoleAuthorization { RoleMenuId = 9902, View = true }, new RoleAuthorization { RoleMenuId = 9903, View = true, New = true } })
            });
            Assert.Equal(roleId, updated);
            edit = Edit(roleId);
            Assert.Equal("orgtest-life2", edit[0].RoleName);
            Assert.Equal(new[] { true, true, true }, edit.Select(a => a.View));
            Assert.False(edit[1].Edit);
            Assert.True(edit[2].New);
            Role listed = manager.GetAllRole(TestHost.Tenant, 1, 10, "orgtest-life", null, null, false).Single();
            Assert.Equal("Put-away clerks", listed.RoleDescription);
            Assert.NotNull(listed.ModifiedOn);

            Assert.True(manager.Delete(roleId, TestHost.Tenant));
            Assert.Empty(manager.GetAllRole(TestHost.Tenant, 1, 10, "orgtest-life", null, null, false));
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT IsDelete FROM MstRole WHERE RoleId = " + roleId)));
        }

        [Fact]
        public void GetAllRole_SearchesNameAndDescription_SortsByEveryKey_Pages_AndShowsSystemRolesToSuperAdminsOnly()
        {
            Sql("DELETE FROM MstRole WHERE RoleName LIKE 'orgtest-list%'; INSERT INTO MstRole (RoleId, RoleName, RoleDescription, IsSysRole, CreatedOn, ModifiedOn) VALUES (-901, 'orgtest-list-sys', 'System', 1, '2020-01-04', NULL)");
            Sql("INSERT INTO MstRole (RoleName, RoleDescription, CreatedOn, ModifiedOn) VALUES ('orgtest-list-b', 'Alpha orgtest-marker', '2020-01-02', '2021-01-01'), " +
                "('orgtest-list-a', 'Charlie', '2020-01-03', '2021-01-03'), ('orgtest-list-c', 'Bravo', '2020-01-01', '2021-01-02')");
            RoleManager manager = TestHost.RoleManager();
            Func<string, string, string> names = (sortBy, order) => string.Join(",", manager.GetAllRole(TestHost.Tenant, 0, 0, "orgtest-list", sortBy, order, false).Select(r => r.RoleName.Substring(13)));

            Assert.Equal("a,b,c", names("RoleName", "asc"));
            Assert.Equal("c,b,a", names("rolename", "desc"));
            Assert.Equal("b,c,a", names("RoleDescription", "asc"));
            Assert.Equal("c,b,a", names("CreatedOn", "asc"));
            Assert.Equal("a,b,c", names(null, null));
            Assert.Equal("a,c,b", names("ModifiedOn", "desc"));

            List<Role> page = manager.GetAllRole(TestHost.Tenant, 2, 2, "orgtest-list", "RoleName", "asc", false);
            Assert.Equal("orgtest-list-c", page.Single().RoleName);
            Assert.Equal(3, page.Single().TotalCount);
            Assert.Equal("orgtest-list-b", manager.GetAllRole(TestHost.Tenant, 1, 10, "orgtest-marker", null, null, false).Single().RoleName);

            List<Role> all = manager.GetAllRole(TestHost.Tenant, 1, 10, "orgtest-list", "RoleName", "asc", true);
            Assert.Equal(4, all[0].TotalCount);
            Assert.True(all.Single(r => r.RoleId == -901).IsSysRole);
        }

        [Fact]
        public void Delete_RefusesARoleThatALiveUserHolds()
        {
            int roleId = SaveRole("orgtest-inuse", "Held by a user");
            int userId = User("orgtest-inuse-user", roleId);

            Assert.False(TestHost.RoleManager().Delete(roleId, TestHost.Tenant));
            Assert.Single(TestHost.RoleManager().GetAllRole(TestHost.Tenant, 1, 10, "orgtest-inuse", null, null, false));

            Sql("UPDATE MstUser SET IsDelete = 1 WHERE UserId = " + userId);
            Assert.True(TestHost.RoleManager().Delete(roleId, TestHost.Tenant));
        }

        [Fact]
        public void CheckDuplicateRole_IsTrueForTheNameOfALiveRoleOnly()
        {
            int roleId = SaveRole("orgtest-dup", "Duplicate check");
            Func<string, bool> taken = name => TestHost.RoleManager().CheckDuplicateRole(new Dictionary<string, string> { ["TenantCode"] = TestHost.Tenant, ["Role"] = name });

            Assert.True(taken("orgtest-dup"));
            Assert.False(taken("orgtest-dup-other"));
            TestHost.RoleManager().Delete(roleId, TestHost.Tenant);
            Assert.False(taken("orgtest-dup"));
        }

        [Fact]
        public void GetDependantValues_TickingRaisesViewOnTheMenuAndItsParents_UntickingViewClearsTheMenuAndItsChildren()
        {
            Menus();
            Func<string, string, string, List<string>> dependants = (action, menu, chk) => TestHost.RoleManager().GetDependantValues(new Dictionary<string, string>
            {
                ["TenantCode"] = TestHost.Tenant, ["Action"] = action, ["RoleMenuId"] = menu, ["Chk"] = chk
            }).Select(d => d.RoleMenuId + d.Action + (d.Checked ? "+" : "-")).ToList();

            Assert.Equal(new[] { "9903View+", "9902View+", "9901View+" }, dependants("Edit", "9903", "true"));
            Assert.Equal(new[] { "9903New-", "9903Edit-", "9903Delete-", "9903Authorize-" }, dependants("View", "9903", "false"));
            List<string> cleared = dependants("View", "9901", "false");
            Assert.Equal(4 + 5 + 5, cleared.Count);
            Assert.Contains("9903View-", cleared);
            Assert.Equal(new[] { "9902Delete-", "9903Delete-" }, dependants("Delete", "9901", "false"));
        }

        [Fact]
        public void GetRoleAuthorizations_GivesTheRolePermissionsWithTheirMenus_NoneForAnInactiveRole()
        {
            Menus();
            int roleId = SaveRole("orgtest-auth", "Stock viewers", new RoleAuthorization { RoleMenuId = 9901, View = true }, new RoleAuthorization { RoleMenuId = 9903, View = true, Authorize = true });
            Dictionary<string, string> request = new Dictionary<string, string> { ["TenantCode"] = TestHost.Tenant, ["RoleId"] = roleId.ToString() };

            List<RoleAuthorization> authorizations = TestHost.RoleAuthorizationManager().GetRoleAuthorizations(request).OrderBy(a => a.RoleMenuId).ToList();
            Assert.Equal(new[] { "orgtest-stock", "orgtest-putaway" }, authorizations.Select(a => a.RoleMenuCode));
            Assert.All(authorizations, a => Assert.Equal("orgtest-auth", a.RoleName));
            Assert.Equal(9902, authorizations[1].ParentId);
            Assert.True(authorizations[1].Authorize);

            Sql("UPDATE MstRole SET IsActive = 0 WHERE RoleId = " + roleId);
            Assert.Empty(TestHost.RoleAuthorizationManager().GetRoleAuthorizations(request));
        }

        [Fact]
        public void GetCompanyByUser_GivesTheUserCompanies_PlusTheLoggedInUsersOrAllForAnAdminEditingAUser()
        {
            int userId = User("orgtest-comp-user");
            int loggedIn = User("orgtest-comp-editor");
            Map(userId, "300", "W20", "W20");
            Map(userId, "300", "W21", "W20");
            Map(loggedIn, "200", "W10", "W10");
            Func<Dictionary<string, string>, List<string>> companies = d => TestHost.ComServCentrManager().GetCompanyByUser(d).Select(c => c.CompanyId).ToList();
            Dictionary<string, string> request = new Dictionary<string, string> { ["UserId"] = userId.ToString(), ["TenantCode"] = TestHost.Tenant };

            Assert.Equal(new[] { "300" }, companies(request));
            request["CallFrom"] = "editUser";
            request["IsSuperAdmin"] = "false";
            request["LoggedInUserId"] = loggedIn.ToString();
            Assert.Equal(new[] { "300", "200" }, companies(request));
            request["IsSuperAdmin"] = "true";
            List<string> all = companies(request);
            Assert.Equal("300", all[0]);
            Assert.Contains("200", all);
            Assert.Equal(all.Count, all.Distinct().Count());
        }

        [Fact]
        public void GetServiceCenterList_GivesTheUserServiceCentresWithTheirErpNamesAndDefault_AllForAnAdminInAppSettings()
        {
            int userId = User("orgtest-sc-user");
            int other = User("orgtest-sc-other");
            Map(userId, "300", "W21", "W21");
            Map(userId, "300", "W20", "W21");
            Map(other, "300", "W22", "W22");
            Dictionary<string, string> request = new Dictionary<string, string> { ["UserId"] = userId.ToString(), ["TenantCode"] = TestHost.Tenant };

            List<WareHouseModel> mine = TestHost.ComServCentrManager().GetServiceCenterList(request);
            Assert.Equal(new[] { "Helsinki Warehouse", "Tampere Depot" }, mine.Select(w => w.WareHouseDesc));
            Assert.Equal(new[] { false, true }, mine.Select(w => w.Selected));
            Assert.All(mine, w => Assert.Equal("W21", w.DefaultWareHouse));

            request["CallFrom"] = "appSettings";
            request["IsSuperAdmin"] = "true";
            List<WareHouseModel> all = TestHost.ComServCentrManager().GetServiceCenterList(request);
            Assert.Equal(new[] { "W20", "W22", "W21" }, all.Where(w => w.Company == "300").Select(w => w.WareHouse));
        }

        [Fact]
        public void GetServiceCentersByUser_GivesTheUserServiceCentresOfACompany_PlusTheLoggedInUsersWhenEditingAUser()
        {
            int userId = User("orgtest-scu-user");
            int loggedIn = User("orgtest-scu-editor");
            Map(userId, "300", "W20", "W20");
            Map(userId, "100", "W01", "W20");
            Map(loggedIn, "300", "W22", "W22");
            Dictionary<string, string> request = new Dictionary<string, string> { ["UserId"] = userId.ToString(), ["TenantCode"] = TestHost.Tenant, ["Company"] = "300" };

            WareHouseModel own = TestHost.ComServCentrManager().GetServiceCentersByUser(request).Single();
            Assert.Equal("Helsinki Warehouse", own.WareHouseDesc);
            Assert.True(own.Selected);

            request.Remove("ServiceCenterList");
            request["CallFrom"] = "editUser";
            request["IsSuperAdmin"] = "false";
            request["LoggedInUserId"] = loggedIn.ToString();
            List<WareHouseModel> merged = TestHost.ComServCentrManager().GetServiceCentersByUser(request);
            Assert.Equal(new[] { "W20", "W22" }, merged.Select(w => w.WareHouse));
            Assert.Equal("Oulu Depot", merged[1].WareHouseDesc);
        }

        [Fact]
        public void GetDefaultCompSerCenterUser_GivesMappingsErpCompaniesVendorsAndTheCompanyConfiguration()
        {
            Sql("DELETE FROM MstApplicationConfiguration WHERE Company = '300'");
            int userId = User("orgtest-def-user");
            Map(userId, "300", "W20", "W20");
            Dictionary<string, string> request = new Dictionary<string, string> { ["UserId"] = userId.ToString(), ["TenantCode"] = TestHost.Tenant, ["Company"] = "300" };

            CompSCAppConViewModel model = TestHost.ComServCentrManager().GetDefaultCompSerCenterUser(request);
            Assert.Equal(new[] { "300", "100", "200" }, model.listCompServiceCenters.Select(c => c.Company));
            Assert.Equal("W20", model.listDefaultCmpanies.Single().DefaultServiceCenter);
            Assert.Contains("Honeywell", model.listVendors.Single(v => v.DeviceType == "BarcodeScanner").EnumData);
            Assert.Equal(2, model.PutAwayParameterID);
            Assert.Equal("Put away by suggested bin", model.EwarehousePutAwayParameter);
            Assert.Equal(3, model.CycleCountParameterID);
            Assert.Equal("true", model.locationTransferEnabled);
            Assert.Equal("2", model.listAppConfig.Single(c => c.Key == "eWarehousePutAwayParam").Value);
            Assert.Equal("2", model.listAppConfig.Single(c => c.Key == "eWarehouseBranchTransferReceiptParam").Value);
        }

        [Fact]
        public void GetDefaultCompSerCenterUser_BringsACompanyValueThatDiffersFromTheErpInLine()
        {
            Sql("DELETE FROM MstApplicationConfiguration WHERE Company = '300'");
            int userId = User("orgtest-sync-user");
            Dictionary<string, string> request = new Dictionary<string, string> { ["UserId"] = userId.ToString(), ["TenantCode"] = TestHost.Tenant, ["Company"] = "300" };
            TestHost.ComServCentrManager().GetDefaultCompSerCenterUser(request);
            Sql("UPDATE MstApplicationConfiguration SET Value = CASE `Key` WHEN 'eWarehousePutAwayParam' THEN '4' WHEN 'AllowOrderReceivingProcess' THEN 'false' " +
                "WHEN 'eWarehouseCycleCountParam' THEN '1' ELSE 'false' END WHERE Company = '300' AND `Key` IN ('eWarehousePutAwayParam', 'AllowOrderReceivingProcess', 'eWarehouseCycleCountParam', 'eWarehouseLocationTransferParam')");

            CompSCAppConViewModel model = TestHost.ComServCentrManager().GetDefaultCompSerCenterUser(request);
            Assert.True(model.IsPutAwayUpdated && model.IsCycleCountUpdated && model.IsLocationTransferUpdated);
            Assert.False(model.IsPutAwayShippingUpdated || model.IsBranchTransferIssueUpdated || model.IsBranchTransferReceiptUpdated);
            Assert.Equal("2", model.listAppConfig.Single(c => c.Key == "eWarehousePutAwayParam").Value);
            Assert.Equal("true", model.listAppConfig.Single(c => c.Key == "AllowOrderReceivingProcess").Value);
            Assert.Equal("3", model.listAppConfig.Single(c => c.Key == "eWarehouseCycleCountParam").Value);
            Assert.Equal("2|true|3|true", Sql("SELECT GROUP_CONCAT(Value ORDER BY FIELD(`Key`, 'eWarehousePutAwayParam', 'AllowOrderReceivingProcess', 'eWarehouseCycleCountParam', 'eWarehouseLocationTransferParam') SEPARATOR '|') " +
                "FROM MstApplicationConfiguration WHERE Company = '300' AND `Key` IN ('eWarehousePutAwayParam', 'AllowOrderReceivingProcess', 'eWarehouseCycleCountParam', 'eWarehouseLocationTransferParam')"));

            model = TestHost.ComServCentrManager().GetDefaultCompSerCenterUser(request);
            Assert.False(model.IsPutAwayUpdated || model.IsCycleCountUpdated || model.IsLocationTransferUpdated);
        }

        [Fact]
        public void GetSCByUser_FiltersByPrefixAndPagesByScRecordCount()
        {
            int userId = User("orgtest-page-user");
            Map(userId, "300", "W20", "W21");
            Map(userId, "300", "W21", "W21");
            Map(userId, "300", "W22", "W21");
            Func<string, string, ServiceCenterList> page = (prefix, pageNo) => TestHost.ComServCentrManager().GetSCByUser(new Dictionary<string, string>
            {
                ["UserId"] = userId.ToString(), ["TenantCode"] = TestHost.Tenant, ["Company"] = "300", ["Prefix"] = prefix, ["PageNo"] = pageNo
            });
            Sql("UPDATE MstApplicationConfiguration SET Value = '2' WHERE Company = 'all' AND `Key` = 'ScRecordCount'");
            try
            {
                ServiceCenterList second = page("", "2");
                Assert.Equal("W22", second.ServiceCenters.Single().WareHouse);
                Assert.Equal("Oulu Depot", second.ServiceCenters[0].WareHouseDesc);
                Assert.Equal(3, second.TotalCount);
                Assert.Equal(2, second.PageSize);
                Assert.Equal(new[] { false, true, false }, page("", "0").ServiceCenters.Select(w => w.Selected));
                ServiceCenterList filtered = page("21", "1");
                Assert.Equal("W21", filtered.ServiceCenters.Single().WareHouse);
                Assert.Equal(1, filtered.TotalCount);
            }
            finally
            {
                Sql("UPDATE MstApplicationConfiguration SET Value = '10' WHERE Company = 'all' AND `Key` = 'ScRecordCount'");
            }
        }

        // Company 300: users a (default W21) and b (default W20) at W21, b also at W20, c at W22 only.
        private static (int A, int B, int C) MappedUsers()
        {
            Sql("DELETE FROM MstCompanyAndServiceCenterDetail WHERE Company = '300'");
            int b = User("orgtest-map-b"), a = User("orgtest-map-a"), c = User("orgtest-map-c");
            Map(b, "300", "W21", "W20");
            Map(b, "300", "W20", "W20");
            Map(a, "300", "W21", "W21");
            Map(c, "300", "W22", "W22");
            return (a, b, c);
        }

        [Fact]
        public void GetMappedEmployeeList_GivesTheUsersOfAServiceCentre_ThoseWithTheirDefaultThereFirst()
        {
            MappedUsers();
            Func<string, List<EmployeeSCDetails>> mapped = sc => TestHost.DeactivateServiceCenterManager().GetMappedEmployeeList(new Dictionary<string, object>
            {
                ["TenantCode"] = TestHost.Tenant, ["Company"] = "300", ["ServiceCenter"] = sc
            });

            List<EmployeeSCDetails> atW21 = mapped("W21");
            Assert.Equal(new[] { "W21", "W20" }, atW21.Select(e => e.MappedDetails.Single().DefaultWareHouse));
            Assert.All(atW21, e => Assert.Equal("Tampere Depot", e.MappedDetails.Single().WareHouseDesc));

            List<EmployeeSCDetails> all = mapped("selectallsc");
            Assert.Equal(3, all.Count);
            Assert.Equal(new[] { "W21", "W20" }, all.Single(e => e.MappedDetails.Count == 2).MappedDetails.Select(m => m.WareHouse));
            Assert.Contains("Oulu Depot", all.SelectMany(e => e.MappedDetails).Select(m => m.WareHouseDesc));
        }

        [Fact]
        public void DeactivateServiceCenter_RemovesMappingsImagesAndNotificationAndTemplateSetupsOfThatServiceCentreOnly()
        {
            MappedUsers();
            Sql("DELETE FROM MstEmployeeImage WHERE Company = '300'; INSERT INTO MstEmployeeImage (EmployeeCode, Company, ServiceCenter) VALUES ('orgtest1', '300', 'W21'), ('orgtest2', '300', 'W20')");
            Sql("DELETE FROM TrnNotifSetup WHERE Company = '300'; DELETE FROM TrnNotifTemplateSetup WHERE Company = '300'; " +
                "INSERT INTO TrnNotifSetup (ModuleId, FunctionalPointId, Company, ServiceCenter) VALUES (1, 1, '300', 'W21'), (1, 1, '300', 'W20')");
            int setupAtW21 = Convert.ToInt32(Sql("SELECT NotifSetupId FROM TrnNotifSetup WHERE Company = '300' AND ServiceCenter = 'W21'"));
            Sql($"INSERT INTO TrnNotifSetupAdvanced (NotifSetupId, SendToId) VALUES ({setupAtW21}, 1); " +
                "INSERT INTO TrnNotifTemplateSetup (ModuleId, FunctionalPointNo, Company, ServiceCenter, SendToId, DeviceId) VALUES (1, 1, '300', 'W21', 1, 1), (1, 1, '300', 'W20', 1, 1)");

            int result = TestHost.DeactivateServiceCenterManager().DeactivateServiceCenter(new Dictionary<string, object>
            {
                ["TenantCode"] = TestHost.Tenant, ["Company"] = "300", ["ServiceCenter"] = "W21", ["FailedServiceCenters"] = "", ["SuccessServiceCenters"] = ""
            });

            Assert.Equal(4, result);
            Assert.Equal("W20:0,W21:1,W21:1,W22:0", Sql("SELECT GROUP_CONCAT(ServiceCenter, ':', IsDelete ORDER BY ServiceCenter) FROM MstCompanyAndServiceCenterDetail WHERE Company = '300'"));
            Assert.Equal("W20:1,W21:0", Sql("SELECT GROUP_CONCAT(ServiceCenter, ':', IsActive ORDER BY ServiceCenter) FROM MstEmployeeImage WHERE Company = '300'"));
            Assert.Equal("W20:0,W21:1", Sql("SELECT GROUP_CONCAT(ServiceCenter, ':', IsDelete ORDER BY ServiceCenter) FROM TrnNotifSetup WHERE Company = '300'"));
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT IsDelete FROM TrnNotifSetupAdvanced WHERE NotifSetupId = " + setupAtW21)));
            Assert.Equal("W20:0,W21:1", Sql("SELECT GROUP_CONCAT(ServiceCenter, ':', IsDelete ORDER BY ServiceCenter) FROM TrnNotifTemplateSetup WHERE Company = '300'"));
        }

        [Fact]
        public void GetAllEmployees_SearchesTheErpWithoutAndWithAFilter_SortedAndPaged()
        {
            EmployeeManager manager = new EmployeeManager();

            List<EmployeeMain> all = manager.GetAllEmployees(TestHost.Tenant, 0, 0, "", "", "100", "W01','W02");
            Assert.Equal(new[] { "E1001", "E1002", "E1003", "E1004" }, all.Select(e => e.EmployeeCode));
            Assert.All(all, e => Assert.Equal(4, e.TotalCount));

            EmployeeMain holm = manager.GetAllEmployees(TestHost.Tenant, 0, 0, "Holm", "", "100", "W01','W02").Single();
            Assert.Equal("Karin Holm", holm.EmployeeName);
            Assert.Equal("W02", holm.ServiceCenter);
            Assert.Equal(1, holm.TotalCount);

            List<EmployeeMain> page = manager.GetAllEmployees(TestHost.Tenant, 2, 2, "", "EmployeeName desc", "100", "W01','W02");
            Assert.Equal(new[] { "Erik Lund", "Anna Berg" }, page.Select(e => e.EmployeeName));
            Assert.Equal(4, page[0].TotalCount);
        }

        [Fact]
        public void GetShiftsAndGetEmpCode_ReadTheErpShiftsOfAServiceCentreOrEmployee_AndEmployeesByCodePrefix()
        {
            EmployeeManager manager = new EmployeeManager();
            Func<string, List<int>> shifts = empCode => manager.GetShifts(new Dictionary<string, string>
            {
                ["TenantCode"] = TestHost.Tenant, ["DefCompany"] = "100", ["DefServiceCen"] = "W01", ["EmpCode"] = empCode
            }).Select(s => s.ShiftID).ToList();
            Assert.Equal(new[] { 1, 2 }, shifts(null));
            Assert.Equal(new[] { 1 }, shifts("E1001"));

            List<EmployeeDetails> employees = manager.GetEmpCode(TestHost.Tenant, "E100", "100");
            Assert.Equal(5, employees.Count);
            EmployeeDetails lars = employees.Single(e => e.EmployeeCode == "E1004");
            Assert.Equal("lars.nyberg@nordicparts.example", lars.EmployeeEmail);
            Assert.Equal(1, lars.NonServiceEmployee);
            Assert.Empty(manager.GetEmpCode(TestHost.Tenant, "E100", "200"));
        }
    }
}
