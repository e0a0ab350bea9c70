/*
 * Exercises the role, company and service-centre, and employee managers against the test databases
 * behind TestHost. Rows are seeded with raw SQL through AppDbScalar, each manager is called, and
 * both the returned models and the table state are checked. Req, Map, Menus and SaveRole rebuild
 * the fixed menus, roles and user-to-centre mappings each test needs. They delete their own
 * name-prefixed or company-300 rows first, because the database is shared and kept between runs.
 * One test changes a shared paging setting and writes a value back in a finally block, so later
 * tests see a fixed page size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using eWarehouse.Master;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.User;
using Newtonsoft.Json;
using Xunit;
using static eWarehouse.Tests.TestHost;

namespace eWarehouse.Tests
{
    // Roles, companies, service centres and employees. ERP company 300 (W20 Helsinki, W21 Tampere, W22 Oulu) is these tests' own.
    public class OrgTests
    {
        // A request with the tenant and the given name/value pairs.
        private static Dictionary<string, string> Req(params object[] pairs)
        {
            // TenantCode is set before the pairs are copied, so a pair named TenantCode would
            // replace it.
            Dictionary<string, string> request = new Dictionary<string, string> { ["TenantCode"] = TestHost.Tenant };
            // Pairs are read as alternating name and value. An odd count makes pairs[i + 1] run
            // past the array and throw.
            for (int i = 0; i < pairs.Length; i += 2)
                request[(string)pairs[i]] = pairs[i + 1]?.ToString();
            return request;
        }

        private static void Map(int userId, string company, string serviceCenter, string defaultServiceCenter)
        {
            // Adds one mapping row per user and centre, with the default company equal to the
            // company. The user's default centre is repeated on every row, so Map(u, "300", "W21",
            // "W20") records W21 for u while W20 stays u's default.
            AppDbScalar($"INSERT INTO MstCompanyAndServiceCenterDetail (UserId, Company, ServiceCenter, DefaultCompany, DefaultServiceCenter) VALUES ({userId}, '{company}', '{serviceCenter}', '{company}', '{defaultServiceCenter}')");
        }

        // Menus 9901 > 9902 > 9903 (parent > child).
        private static void Menus()
        {
            // The delete runs first so a rerun does not collide on the fixed RoleMenuId values.
            // The ParentId column builds the three-level chain that GetDependantValues walks up
            // and down.
            AppDbScalar("DELETE FROM MstRoleMenu WHERE RoleMenuId IN (9901, 9902, 9903); INSERT INTO MstRoleMenu (RoleMenuId, RoleMenuCode, RoleMenuDescription, ParentId) VALUES " +
                "(9901, 'orgtest-stock', 'Stock', NULL), (9902, 'orgtest-receiving', 'Receiving', 9901), (9903, 'orgtest-putaway', 'Put away', 9902)");
        }

        private static Dictionary<string, object> RoleData(Role role, params RoleAuthorization[] authorizations)
        {
            // The role and its grants travel as JSON strings under RoleData and LstObject, the
            // form Save and Update both read.
            return new Dictionary<string, object> { ["TenantCode"] = TestHost.Tenant, ["RoleData"] = JsonConvert.SerializeObject(role), ["LstObject"] = JsonConvert.SerializeObject(authorizations) };
        }

        private static int SaveRole(string name, params RoleAuthorization[] authorizations)
        {
            // Grants are deleted before roles because they are found through the join on RoleId.
            // The LIKE prefix also removes renamed leftovers, such as orgtest-life2 from an
            // earlier run of orgtest-life.
            AppDbScalar($"DELETE a FROM MstRoleAuthorization a JOIN MstRole r ON r.RoleId = a.RoleId WHERE r.RoleName LIKE '{name}%'; DELETE FROM MstRole WHERE RoleName LIKE '{name}%'");
            // Save returns the new RoleId, which the tests then pass to Edit, Update and Delete.
            return TestHost.RoleManager().Save(RoleData(new Role { RoleName = name, RoleDescription = "Receiving clerks", CreatedBy = "orgtest" }, authorizations));
        }

        private static RoleAuthorization Auth(int menuId, bool edit = false, bool authorize = false)
        {
            // View is always granted, and New follows Edit. Delete is left at its default.
            return new RoleAuthorization { RoleMenuId = menuId, View = true, Edit = edit, New = edit, Authorize = authorize };
        }

        [Fact]
        public void RoleManager_AddSaveEditUpdateDelete()
        {
            Menus();
            RoleManager manager = TestHost.RoleManager();
            // Add gives a blank template of the menus. Menu 9902 is expected there with its parent
            // 9901 and nothing granted.
            Assert.Contains(manager.Add(TestHost.Tenant).Cast<RoleAuthorization>(), a => a.RoleMenuId == 9902 && a.ParentId == 9901 && !a.View);
            // The index-based asserts below rely on Edit returning the three test menus in menu-id
            // order: 9901, 9902, 9903.
            Func<int, List<RoleAuthorization>> edit = id => manager.Edit(id, TestHost.Tenant).Cast<RoleAuthorization>().Where(a => a.RoleMenuId >= 9901 && a.RoleMenuId <= 9903).ToList();

            // Grants View on 9901 and 9902, and Edit on 9902. Menu 9903 gets no grant, so its View
            // reads false below.
            int roleId = SaveRole("orgtest-life", Auth(9901), Auth(9902, edit: true));
            List<RoleAuthorization> rows = edit(roleId);
            // The role name is repeated on every authorization row, so any index can be checked.
            Assert.Equal("orgtest-life", rows[2].RoleName);
            Assert.Equal(new[] { true, true, false }, rows.Select(a => a.View));
            Assert.True(rows[1].Edit);

            Role changed = new Role { RoleId = roleId, RoleName = "orgtest-life2", RoleDescription = "Put-away clerks", ModifiedBy = "orgtest" };
            // Update returns the same id. Menu 9901 is not in the new list, yet all three rows
            // read View true afterwards, and only 9903 keeps Edit.
            Assert.Equal(roleId, manager.Update(RoleData(changed, Auth(9902), Auth(9903, edit: true))));
            rows = edit(roleId);
            Assert.Equal("orgtest-life2", rows[0].RoleName);
            Assert.Equal(new[] { false, false, true }, rows.Select(a => a.Edit));
            Assert.Equal(new[] { true, true, true }, rows.Select(a => a.View));
            // The GetAllRole arguments are tenant, page, page size, search text, sort key, sort
            // order and the super-admin flag. The new description shows Update rewrote the role
            // record itself, not only its grants.
            Assert.Equal("Put-away clerks", manager.GetAllRole(TestHost.Tenant, 1, 10, "orgtest-life", null, null, false).Single().RoleDescription);

            Assert.True(manager.Delete(roleId, TestHost.Tenant));
            Assert.Empty(manager.GetAllRole(TestHost.Tenant, 1, 10, "orgtest-life", null, null, false));
            // Delete is soft: the row stays with IsDelete 1 but drops out of GetAllRole.
            Assert.Equal(1, Convert.ToInt32(AppDbScalar("SELECT IsDelete FROM MstRole WHERE RoleId = " + roleId)));
        }

        [Fact]
        public void GetAllRole_SearchesSortsByEveryKeyPages_AndShowsSystemRolesToSuperAdminsOnly()
        {
            // The system role gets the fixed id -901 so it can be picked out later. With the last
            // GetAllRole argument false it never appears in these lists.
            AppDbScalar("DELETE FROM MstRole WHERE RoleName LIKE 'orgtest-list%'; INSERT INTO MstRole (RoleId, RoleName, RoleDescription, IsSysRole, CreatedOn) VALUES (-901, 'orgtest-list-sys', 'System', 1, '2020-01-04')");
            // Each sort key is given a different order. By name: a, b, c. By description (Alpha,
            // Bravo, Charlie): b, c, a. By creation: c earliest, then b, then a. By modification,
            // newest first: a, c, b.
            AppDbScalar("INSERT INTO MstRole (RoleName, RoleDescription, CreatedOn, ModifiedOn) VALUES ('orgtest-list-b', 'Alpha orgtest-marker', '2020-01-02', '2021-01-01'), " +
                "('orgtest-list-a', 'Charlie', '2020-01-03', '2021-01-03'), ('orgtest-list-c', 'Bravo', '2020-01-01', '2021-01-02')");
            RoleManager manager = TestHost.RoleManager();
            // Page 0 with size 0 returns every match. Substring(13) strips the 13-character prefix
            // "orgtest-list-", leaving only a, b or c.
            Func<string, string, string> names = (sortBy, order) => string.Join(",", manager.GetAllRole(TestHost.Tenant, 0, 0, "orgtest-list", sortBy, order, false).Select(r => r.RoleName.Substring(13)));

            Assert.Equal("a,b,c", names("RoleName", "asc"));
            // The sort key is matched regardless of case, so "rolename" sorts like "RoleName".
            Assert.Equal("c,b,a", names("rolename", "desc"));
            Assert.Equal("b,c,a", names("RoleDescription", "asc"));
            Assert.Equal("c,b,a", names("CreatedOn", "asc"));
            // With no sort key or order, the list falls back to ascending name.
            Assert.Equal("a,b,c", names(null, null));
            Assert.Equal("a,c,b", names("ModifiedOn", "desc"));

            // Page 2 with size 2 holds only the third of the three roles.
            Role third = manager.GetAllRole(TestHost.Tenant, 2, 2, "orgtest-list", "RoleName", "asc", false).Single();
            Assert.Equal("orgtest-list-c", third.RoleName);
            // TotalCount is the number of all matches, not the number of rows on the returned
            // page.
            Assert.Equal(3, third.TotalCount);
            // The search text also matches the description, which is how role b is found by its
            // marker.
            Assert.Equal("orgtest-list-b", manager.GetAllRole(TestHost.Tenant, 1, 10, "orgtest-marker", null, null, false).Single().RoleName);
            List<Role> all = manager.GetAllRole(TestHost.Tenant, 1, 10, "orgtest-list", "RoleName", "asc", true);
            // With the super-admin flag on, the count includes the system role: 3 + 1 = 4.
            Assert.Equal(4, all[0].TotalCount);
            Assert.True(all.Single(r => r.RoleId == -901).IsSysRole);
        }

        [Fact]
        public void Delete_IsRefusedWhileALiveUserHoldsTheRole_AndCheckDuplicateRoleSeesLiveNamesOnly()
        {
            int roleId = SaveRole("orgtest-inuse");
            // NewUser gives this live user the role, which blocks deleting it.
            int userId = NewUser("orgtest-inuse-user", roleId);
            // CheckDuplicateRole returns true when a live role already carries that name.
            Func<string, bool> taken = name => TestHost.RoleManager().CheckDuplicateRole(Req("Role", name));
            Assert.True(taken("orgtest-inuse"));
            // A longer name that merely begins with an existing role name is not taken.
            Assert.False(taken("orgtest-inuse-other"));

            // Delete refuses and returns false while a live user holds the role, and the role
            // stays listed.
            Assert.False(TestHost.RoleManager().Delete(roleId, TestHost.Tenant));
            Assert.Single(TestHost.RoleManager().GetAllRole(TestHost.Tenant, 1, 10, "orgtest-inuse", null, null, false));
            // Soft-deleting the user is enough to free the role for deletion.
            AppDbScalar("UPDATE MstUser SET IsDelete = 1 WHERE UserId = " + userId);
            Assert.True(TestHost.RoleManager().Delete(roleId, TestHost.Tenant));
            // Once the role is deleted its name is free again, so the duplicate check looks only
            // at live roles.
            Assert.False(taken("orgtest-inuse"));
        }

        [Fact]
        public void GetDependantValues_TickingRaisesViewUpTheParents_UntickingClearsDownTheChildren()
        {
            Menus();
            // Each change is encoded as menu id, then action, then + or -. For example,
            // "9903View+" means View on 9903 is ticked.
            Func<string, string, string, List<string>> dependants = (action, menu, chk) => TestHost.RoleManager()
                .GetDependantValues(Req("Action", action, "RoleMenuId", menu, "Chk", chk)).Select(d => d.RoleMenuId + d.Action + (d.Checked ? "+" : "-")).ToList();

            // Ticking Edit on the grandchild 9903 raises View on 9903 itself first, then on 9902
            // and 9901, walking up the parents.
            Assert.Equal(new[] { "9903View+", "9902View+", "9901View+" }, dependants("Edit", "9903", "true"));
            // Unticking View on a leaf clears its other four actions only, because it has no
            // children.
            Assert.Equal(new[] { "9903New-", "9903Edit-", "9903Delete-", "9903Authorize-" }, dependants("View", "9903", "false"));
            List<string> cleared = dependants("View", "9901", "false");
            // 14 = the four other actions of 9901, plus all five actions (View, New, Edit, Delete,
            // Authorize) of each of 9902 and 9903.
            Assert.Equal(4 + 5 + 5, cleared.Count);
            Assert.Contains("9903View-", cleared);
            // Unticking Delete on 9901 is expected to list only the Delete of its descendants, not
            // an entry for 9901 itself.
            Assert.Equal(new[] { "9902Delete-", "9903Delete-" }, dependants("Delete", "9901", "false"));
        }

        [Fact]
        public void GetRoleAuthorizations_GivesThePermissionsWithTheirMenus_NoneForAnInactiveRole()
        {
            Menus();
            // Menu 9902 is left ungranted, so only 9901 and 9903 should come back.
            int roleId = SaveRole("orgtest-auth", Auth(9901), Auth(9903, authorize: true));

            // The rows are ordered here by menu id, so the asserts do not depend on the manager's
            // return order.
            List<RoleAuthorization> authorizations = TestHost.RoleAuthorizationManager().GetRoleAuthorizations(Req("RoleId", roleId)).OrderBy(a => a.RoleMenuId).ToList();
            Assert.Equal(new[] { "orgtest-stock", "orgtest-putaway" }, authorizations.Select(a => a.RoleMenuCode));
            Assert.Equal("orgtest-auth", authorizations[0].RoleName);
            // ParentId comes from the menu row, so 9903 reports its parent 9902.
            Assert.True(authorizations[1].Authorize && authorizations[1].ParentId == 9902);

            AppDbScalar("UPDATE MstRole SET IsActive = 0 WHERE RoleId = " + roleId);
            // Once the role is inactive, no authorizations are returned even though the grant rows
            // remain.
            Assert.Empty(TestHost.RoleAuthorizationManager().GetRoleAuthorizations(Req("RoleId", roleId)));
        }

        [Fact]
        public void GetCompanyByUser_AddsTheLoggedInUsersCompanies_OrAllForAnAdmin_WhenEditingAUser()
        {
            int userId = NewUser("orgtest-comp-user"), loggedIn = NewUser("orgtest-comp-editor");
            Map(userId, "300", "W20", "W20");
            Map(userId, "300", "W21", "W20");
            Map(loggedIn, "200", "W10", "W10");
            Func<Dictionary<string, string>, List<string>> companies = d => TestHost.ComServCentrManager().GetCompanyByUser(d).Select(c => c.CompanyId).ToList();

            // The user's two W20 and W21 rows collapse to a single company, 300.
            Assert.Equal(new[] { "300" }, companies(Req("UserId", userId)));
            // When editing a user as a non-admin, the editor's own companies are appended after
            // the edited user's companies.
            Assert.Equal(new[] { "300", "200" }, companies(Req("UserId", userId, "CallFrom", "editUser", "IsSuperAdmin", "false", "LoggedInUserId", loggedIn)));
            // A super admin gets every company, with the edited user's company first. The distinct
            // check below shows 300 is not repeated.
            List<string> all = companies(Req("UserId", userId, "CallFrom", "editUser", "IsSuperAdmin", "true"));
            Assert.Equal("300", all[0]);
            Assert.Contains("200", all);
            Assert.Equal(all.Count, all.Distinct().Count());
        }

        [Fact]
        public void GetServiceCenterList_GivesErpNamesAndTheDefault_AndEveryCentreMappedToALiveUserToAnAdminInAppSettings()
        {
            // Company 300 mappings are cleared so the admin list below holds only centres this
            // test maps.
            AppDbScalar("DELETE FROM MstCompanyAndServiceCenterDetail WHERE Company = '300'");
            int userId = NewUser("orgtest-sc-user"), other = NewUser("orgtest-sc-other");
            Map(userId, "300", "W21", "W21");
            Map(userId, "300", "W20", "W21");
            Map(other, "300", "W22", "W22");

            List<WareHouseModel> mine = TestHost.ComServCentrManager().GetServiceCenterList(Req("UserId", userId));
            Assert.Equal(new[] { "Helsinki Warehouse", "Tampere Depot" }, mine.Select(w => w.WareHouseDesc));
            // Selected marks only the user's default centre, W21. Both rows carry W21 as the
            // default.
            Assert.Equal(new[] { false, true }, mine.Select(w => w.Selected));
            List<WareHouseModel> all = TestHost.ComServCentrManager().GetServiceCenterList(Req("UserId", userId, "CallFrom", "appSettings", "IsSuperAdmin", "true"));
            // An admin in app settings sees every company-300 centre mapped to any live user,
            // including the other user's W22, in the order asserted.
            Assert.Equal(new[] { "W20", "W22", "W21" }, all.Where(w => w.Company == "300").Select(w => w.WareHouse));
            TestHost.UserManager().DeleteUser(other, TestHost.Tenant, "");
            all = TestHost.ComServCentrManager().GetServiceCenterList(Req("UserId", userId, "CallFrom", "appSettings", "IsSuperAdmin", "true"));
            // After the other user is deleted, W22 has no live user and drops out of the list.
            Assert.Equal(new[] { "W20", "W21" }, all.Where(w => w.Company == "300").Select(w => w.WareHouse));
        }

        [Fact]
        public void GetServiceCentersByUser_GivesTheCompanyCentres_PlusTheLoggedInUsersWhenEditingAUser()
        {
            int userId = NewUser("orgtest-scu-user"), loggedIn = NewUser("orgtest-scu-editor");
            Map(userId, "300", "W20", "W20");
            Map(userId, "100", "W01", "W20");
            Map(loggedIn, "300", "W22", "W22");

            // The Company filter drops the user's company-100 row. W20 is selected because it is
            // the user's default.
            WareHouseModel own = TestHost.ComServCentrManager().GetServiceCentersByUser(Req("UserId", userId, "Company", "300")).Single();
            Assert.Equal("Helsinki Warehouse", own.WareHouseDesc);
            Assert.True(own.Selected);
            // The editor's W22 is appended after the user's own centre and carries its ERP name.
            List<WareHouseModel> merged = TestHost.ComServCentrManager().GetServiceCentersByUser(Req("UserId", userId, "Company", "300", "CallFrom", "editUser", "IsSuperAdmin", "false", "LoggedInUserId", loggedIn));
            Assert.Equal(new[] { "W20", "W22" }, merged.Select(w => w.WareHouse));
            Assert.Equal("Oulu Depot", merged[1].WareHouseDesc);
            // Only the edited user's default is selected, not the editor's.
            Assert.Equal(new[] { true, false }, merged.Select(w => w.Selected));
        }

        [Fact]
        public void GetDefaultCompSerCenterUser_GivesMappingsErpCompaniesAndVendors_AndBringsAValueThatDiffersFromTheErpInLine()
        {
            // The DELETE starts company 300 with no configuration rows. The UPDATE further down
            // expects this call to have written them.
            AppDbScalar("DELETE FROM MstApplicationConfiguration WHERE Company = '300'");
            int userId = NewUser("orgtest-def-user");
            Map(userId, "300", "W20", "W20");
            ComServCentrManager manager = TestHost.ComServCentrManager();

            CompSCAppConViewModel model = manager.GetDefaultCompSerCenterUser(Req("UserId", userId, "Company", "300"));
            // The model lists the user's company first, then the other ERP companies.
            Assert.Equal(new[] { "300", "100", "200" }, model.listCompServiceCenters.Select(c => c.Company));
            Assert.Equal("W20", model.listDefaultCmpanies.Single().DefaultServiceCenter);
            Assert.Contains("Honeywell", model.listVendors.Single(v => v.DeviceType == "BarcodeScanner").EnumData);
            Assert.Equal("Put away by suggested bin", model.EwarehousePutAwayParameter);
            Assert.Equal("2", model.listAppConfig.Single(c => c.Key == "eWarehouseBranchTransferReceiptParam").Value);

            const string keys = "('eWarehousePutAwayParam', 'AllowOrderReceivingProcess', 'eWarehouseCycleCountParam', 'eWarehouseLocationTransferParam')";
            // Key is backquoted because it is a reserved word in MySQL. Put-away becomes 4, cycle
            // count becomes 1, and the two other keys become 'false'. Every value now differs from
            // what the model showed before.
            AppDbScalar("UPDATE MstApplicationConfiguration SET Value = CASE `Key` WHEN 'eWarehousePutAwayParam' THEN '4' WHEN 'eWarehouseCycleCountParam' THEN '1' ELSE 'false' END WHERE Company = '300' AND `Key` IN " + keys);
            model = manager.GetDefaultCompSerCenterUser(Req("UserId", userId, "Company", "300"));
            // Each changed put-away, cycle-count and location-transfer value raises its own
            // Is…Updated flag.
            Assert.True(model.IsPutAwayUpdated && model.IsCycleCountUpdated && model.IsLocationTransferUpdated);
            // The shipping and branch-transfer flags stay false because their values were not
            // touched.
            Assert.False(model.IsPutAwayShippingUpdated || model.IsBranchTransferIssueUpdated || model.IsBranchTransferReceiptUpdated);
            // The model again shows 2, true, 3, true, the values it showed before the edit, not
            // the edited ones.
            Assert.Equal("2,true,3,true", string.Join(",", new[] { "eWarehousePutAwayParam", "AllowOrderReceivingProcess", "eWarehouseCycleCountParam", "eWarehouseLocationTransferParam" }
                .Select(k => model.listAppConfig.Single(c => c.Key == k).Value)));
            // The same values are written back into the table. The GROUP_CONCAT sorts them, so the
            // expected order is 2, 3, true, true.
            Assert.Equal("2,3,true,true", AppDbScalar("SELECT GROUP_CONCAT(Value ORDER BY Value) FROM MstApplicationConfiguration WHERE Company = '300' AND `Key` IN " + keys));
            // A third call finds nothing different, so IsPutAwayUpdated is false again.
            Assert.False(manager.GetDefaultCompSerCenterUser(Req("UserId", userId, "Company", "300")).IsPutAwayUpdated);
        }

        [Fact]
        public void GetSCByUser_FiltersByPrefixAndPagesByScRecordCount()
        {
            int userId = NewUser("orgtest-page-user");
            foreach (string sc in new[] { "W20", "W21", "W22" })
                Map(userId, "300", sc, "W21");
            Func<string, string, ServiceCenterList> page = (prefix, pageNo) => TestHost.ComServCentrManager().GetSCByUser(Req("UserId", userId, "Company", "300", "Prefix", prefix, "PageNo", pageNo));
            // ScRecordCount under company 'all' sets the page size. With size 2, three centres
            // span two pages.
            AppDbScalar("UPDATE MstApplicationConfiguration SET Value = '2' WHERE Company = 'all' AND `Key` = 'ScRecordCount'");
            try
            {
                // Page 2 holds only the third centre, W22.
                ServiceCenterList second = page("", "2");
                Assert.Equal("Oulu Depot", second.ServiceCenters.Single().WareHouseDesc);
                // TotalCount counts all three matches, and PageSize echoes the configured 2.
                Assert.Equal((3, 2), (second.TotalCount, second.PageSize));
                // Page "0" returns all three centres, and only the default, W21, is selected.
                Assert.Equal(new[] { false, true, false }, page("", "0").ServiceCenters.Select(w => w.Selected));
                // The text "21" still finds W21, so the filter is not anchored to the start of the
                // centre code.
                Assert.Equal("W21", page("21", "1").ServiceCenters.Single().WareHouse);
            }
            finally
            {
                // The finally block writes 10 back even when an assert fails, so other tests do
                // not run with a page size of 2.
                AppDbScalar("UPDATE MstApplicationConfiguration SET Value = '10' WHERE Company = 'all' AND `Key` = 'ScRecordCount'");
            }
        }

        // Company 300: users b (default W20) at W21 and W20, a (default W21) at W21, c at W22.
        private static void MappedUsers()
        {
            // Company 300 mappings are cleared so every test using this helper sees exactly the
            // four mappings below.
            AppDbScalar("DELETE FROM MstCompanyAndServiceCenterDetail WHERE Company = '300'");
            int b = NewUser("orgtest-map-b"), a = NewUser("orgtest-map-a"), c = NewUser("orgtest-map-c");
            Map(b, "300", "W21", "W20");
            Map(b, "300", "W20", "W20");
            Map(a, "300", "W21", "W21");
            Map(c, "300", "W22", "W22");
        }

        [Fact]
        public void GetMappedEmployeeList_GivesTheUsersOfAServiceCentre_ThoseWithTheirDefaultThereFirst()
        {
            MappedUsers();
            // The two statements run as one batch, and the scalar returned is the user id from the
            // trailing SELECT.
            object idOfA = AppDbScalar("UPDATE MstUser SET EmployeeName = 'Anna A' WHERE UserName = 'orgtest-map-a'; SELECT UserId FROM MstUser WHERE UserName = 'orgtest-map-a'");
            Func<string, List<EmployeeSCDetails>> mapped = sc => TestHost.DeactivateServiceCenterManager()
                .GetMappedEmployeeList(new Dictionary<string, object> { ["TenantCode"] = TestHost.Tenant, ["Company"] = "300", ["ServiceCenter"] = sc });

            List<EmployeeSCDetails> atW21 = mapped("W21");
            // Each user has one detail row for the centre asked. User a, whose default is W21,
            // comes before user b, whose default is W20.
            Assert.Equal(new[] { "W21", "W20" }, atW21.Select(e => e.MappedDetails.Single().DefaultWareHouse));
            Assert.All(atW21, e => Assert.Equal("Tampere Depot", e.MappedDetails.Single().WareHouseDesc));
            Assert.Equal((Convert.ToInt32(idOfA), "orgtest-map-a", "Anna A"), (atW21[0].UserId, atW21[0].UserName, atW21[0].EmployeeName));
            Assert.Equal("orgtest-map-b", atW21[1].UserName);
            // "selectallsc" returns every mapped user with all of their centres, so user b carries
            // two details.
            List<EmployeeSCDetails> all = mapped("selectallsc");
            Assert.Equal(3, all.Count);
            Assert.Equal(new[] { "W21", "W20" }, all.Single(e => e.MappedDetails.Count == 2).MappedDetails.Select(m => m.WareHouse));
            Assert.Contains("Oulu Depot", all.SelectMany(e => e.MappedDetails).Select(m => m.WareHouseDesc));
        }

        [Fact]
        public void DeactivateServiceCenter_DeactivatesMappingsImagesNotificationAndTemplateSetupsOfThatCentreOnly()
        {
            MappedUsers();
            // MySQL's LAST_INSERT_ID gives the id of the first row of the last multi-row INSERT,
            // here the W20 setup. Adding 1 gives the W21 setup, assuming the two ids are
            // consecutive.
            object setupAtW21 = AppDbScalar("DELETE FROM MstEmployeeImage WHERE Company = '300'; DELETE FROM TrnNotifSetup WHERE Company = '300'; DELETE FROM TrnNotifTemplateSetup WHERE Company = '300'; " +
                "INSERT INTO MstEmployeeImage (EmployeeCode, Company, ServiceCenter) VALUES ('orgtest1', '300', 'W21'), ('orgtest2', '300', 'W20'); " +
                "INSERT INTO TrnNotifTemplateSetup (ModuleId, FunctionalPointNo, Company, ServiceCenter, SendToId, DeviceId) VALUES (1, 1, '300', 'W21', 1, 1), (1, 1, '300', 'W20', 1, 1); " +
                "INSERT INTO TrnNotifSetup (ModuleId, FunctionalPointId, Company, ServiceCenter) VALUES (1, 1, '300', 'W20'), (1, 1, '300', 'W21'); SELECT LAST_INSERT_ID() + 1");
            // This advanced row hangs under the W21 notification setup, so deactivating W21 should
            // reach it too.
            AppDbScalar("INSERT INTO TrnNotifSetupAdvanced (NotifSetupId, SendToId) VALUES (" + setupAtW21 + ", 1)");

            // The success and failure lists start empty, and the call is expected to return 4.
            Assert.Equal(4, TestHost.DeactivateServiceCenterManager().DeactivateServiceCenter(new Dictionary<string, object>
            {
                ["TenantCode"] = TestHost.Tenant, ["Company"] = "300", ["ServiceCenter"] = "W21", ["FailedServiceCenters"] = "", ["SuccessServiceCenters"] = ""
            }));
            // Builds an ordered "centre:flag" list of one company-300 table, such as
            // "W20:0,W21:1".
            Func<string, string, string> states = (table, flag) => Convert.ToString(AppDbScalar($"SELECT GROUP_CONCAT(ServiceCenter, ':', {flag} ORDER BY ServiceCenter) FROM {table} WHERE Company = '300'"));
            // Only the two W21 mappings, of users a and b, are marked deleted. W20 and W22 stay
            // live.
            Assert.Equal("W20:0,W21:1,W21:1,W22:0", states("MstCompanyAndServiceCenterDetail", "IsDelete"));
            // Images use IsActive rather than IsDelete, so the deactivated W21 image reads 0 while
            // W20 keeps 1.
            Assert.Equal("W20:1,W21:0", states("MstEmployeeImage", "IsActive"));
            Assert.Equal("W20:0,W21:1", states("TrnNotifSetup", "IsDelete"));
            Assert.Equal("W20:0,W21:1", states("TrnNotifTemplateSetup", "IsDelete"));
            // The child row of the W21 setup is deleted along with its parent.
            Assert.Equal(1, Convert.ToInt32(AppDbScalar("SELECT IsDelete FROM TrnNotifSetupAdvanced WHERE NotifSetupId = " + setupAtW21)));
        }

        [Fact]
        public void GetAllEmployees_SearchesTheErpWithoutAndWithAFilter_SortedAndPaged()
        {
            // EmployeeManager is built directly rather than through TestHost.
            EmployeeManager manager = new EmployeeManager();

            // Page 0 with size 0 returns every match. The centre argument holds two codes joined
            // by a quote-comma-quote.
            List<EmployeeMain> all = manager.GetAllEmployees(TestHost.Tenant, 0, 0, "", "", "100", "W01','W02");
            Assert.Equal(new[] { "E1001", "E1002", "E1003", "E1004" }, all.Select(e => e.EmployeeCode));
            // Every row carries the total count of matches, here 4.
            Assert.All(all, e => Assert.Equal(4, e.TotalCount));
            EmployeeMain holm = manager.GetAllEmployees(TestHost.Tenant, 0, 0, "Holm", "", "100", "W01','W02").Single();
            // With the search text, the total drops to 1, so TotalCount follows the filter.
            Assert.Equal(("Karin Holm", "W02", 1), (holm.EmployeeName, holm.ServiceCenter, holm.TotalCount));
            // The sort is one string holding column and direction. Page 2 with size 2 gives the
            // third and fourth names in descending order.
            List<EmployeeMain> page = manager.GetAllEmployees(TestHost.Tenant, 2, 2, "", "EmployeeName desc", "100", "W01','W02");
            Assert.Equal(new[] { "Erik Lund", "Anna Berg" }, page.Select(e => e.EmployeeName));
            Assert.Equal(4, page[0].TotalCount);
        }

        [Fact]
        public void GetShiftsAndGetEmpCode_ReadTheShiftsOfACentreOrEmployee_AndEmployeesByCodePrefix()
        {
            EmployeeManager manager = new EmployeeManager();
            Func<string, List<int>> shifts = empCode => manager.GetShifts(Req("DefCompany", "100", "DefServiceCen", "W01", "EmpCode", empCode)).Select(s => s.ShiftID).ToList();
            // A null employee code gives every shift of the centre.
            Assert.Equal(new[] { 1, 2 }, shifts(null));
            // An employee code narrows the list to that employee's shifts.
            Assert.Equal(new[] { 1 }, shifts("E1001"));

            List<EmployeeDetails> employees = manager.GetEmpCode(TestHost.Tenant, "E100", "100");
            // The code search is limited by company only. It finds five employees, one more than
            // the four listed for centres W01 and W02 above.
            Assert.Equal(5, employees.Count);
            EmployeeDetails lars = employees.Single(e => e.EmployeeCode == "E1004");
            // NonServiceEmployee comes back as 1 for this employee.
            Assert.Equal(("lars.nyberg@nordicparts.example", 1), (lars.EmployeeEmail, lars.NonServiceEmployee));
            // The same code prefix in company 200 finds nobody.
            Assert.Empty(manager.GetEmpCode(TestHost.Tenant, "E100", "200"));
        }
    }
}
