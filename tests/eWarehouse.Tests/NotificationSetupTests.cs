/*
 * Runs the notification-setup and template-setup managers against the test database and checks
 * what they store and return. Each test creates its own user with User and wipes its own company
 * rows with Clear. It then writes rows through the manager's Save, or through raw SQL with
 * AppDbScalar, and reads them back through the list, Edit or dropdown calls or through direct SQL.
 * List requests pass paging and sorting as a serialized MasterRequest string inside a dictionary,
 * next to separate filter entries. The only shared state is the database, so each test uses its
 * own company names and user names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using eWarehouse.Data.Local.Models;
using eWarehouse.Master;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using Xunit;
using static eWarehouse.Tests.TestHost;

namespace eWarehouse.Tests
{
    // Notification setups and templates. Each test works on its own company names (NT-*, TT-*) and service-centre codes.
    public class NotificationSetupTests
    {
        // A user of companies 100 (W01, W02) and 200 (W10); default company 100, default service centre W01.
        private static int User(string name)
        {
            // NewUser gives the id that the company and service-centre rows below are keyed on, so
            // it has to run before the insert.
            int userId = NewUser(name);
            // These three rows drive every user-dependent dropdown asserted later. Company 100
            // yields W01 and W02, company 200 yields W10, and the company list becomes "All",
            // "100", "200". The default columns are the same on every row, which is why company
            // 100 and centre W01 come back as the selected entries.
            AppDbScalar($"INSERT INTO MstCompanyAndServiceCenterDetail (UserId, Company, ServiceCenter, DefaultCompany, DefaultServiceCenter) VALUES ({userId}, '100', 'W01', '100', 'W01'), ({userId}, '100', 'W02', '100', 'W01'), ({userId}, '200', 'W10', '100', 'W01')");
            return userId;
        }

        /// <summary>
        /// Deletes all setups, their advanced rows and all templates of the given companies, so
        /// each test starts from an empty slate for its own names.
        /// </summary>
        private static void Clear(params string[] companies)
        {
            // Builds a quoted SQL IN list, for example Clear("A", "B") gives 'A','B'.
            string list = "'" + string.Join("','", companies) + "'";
            // The advanced rows go first because they are found through a join on their header;
            // once TrnNotifSetup rows are gone, that join matches nothing and the advanced rows
            // would be left behind. Default setups are stored under company "All", so this company
            // filter does not reach them and the tests that save defaults clean those up
            // separately.
            AppDbScalar($"DELETE a FROM TrnNotifSetupAdvanced a JOIN TrnNotifSetup s ON s.NotifSetupId = a.NotifSetupId WHERE s.Company IN ({list}); DELETE FROM TrnNotifSetup WHERE Company IN ({list}); DELETE FROM TrnNotifTemplateSetup WHERE Company IN ({list})");
        }

        #region Notification setup

        // Email to the supervisor (send-to 2) and SMS to the general list (send-to 3).
        private static NotificationSetUp Setup(string company, string serviceCenter, short moduleId, int actionId, bool isDefault = false)
        {
            // CreatedOn is shifted by actionId % 7 hours so that setups for different actions get
            // different creation times, for example actions 11, 12 and 13 get hours 4, 5 and 6.
            // The sort by "createdby" therefore has an order to check. The two advanced rows are
            // asserted later as "2:1:0,3:0:1": send-to 2 has email only, send-to 3 has SMS only.
            return new NotificationSetUp
            {
                TenantCode = TestHost.Tenant, ModuleId = moduleId, ActionId = actionId, Company = company, ServiceCenter = serviceCenter, IsDefault = isDefault,
                CountryCode = "1", EmailGenTo = "ops@example.com", SMSGenTo = "+46700000000", CreatedBy = "nstest", CreatedOn = new DateTime(2024, 1, 1).AddHours(actionId % 7),
                ListNotifAdv = new List<NotifAdvSetUp>
                {
                    new NotifAdvSetUp { SendToId = 2, Email = true, EmailTime = "08:00" },
                    new NotifAdvSetUp { SendToId = 3, SMS = true, SMSTime = "09:00", SMSIsSum = true }
                }
            };
        }

        /// <summary>
        /// Takes the highest setup id of the company, which in these tests is the row just saved,
        /// because Save does not hand the new id back.
        /// </summary>
        private static int SetupId(string company)
        {
            return Convert.ToInt32(AppDbScalar($"SELECT MAX(NotifSetupId) FROM TrnNotifSetup WHERE Company = '{company}'"));
        }

        /// <summary>
        /// ModuleId 0 lists the user-mail setups, and ActionId 0 means every action of the module.
        /// ServiceCenter "0" means no centre filter. Any other value is a quoted, comma-separated
        /// list like an SQL IN list, for example "'W01','W03'".
        /// </summary>
        private static List<NotificationSetUp> NotifList(int userId, short moduleId, int actionId, string company, string serviceCenter, string sorting = null, string sortOrder = null, int pageIndex = 1, int pageSize = 100)
        {
            MasterRequest request = new MasterRequest { TenantCode = TestHost.Tenant, Sorting = sorting, SortOrder = sortOrder, PageIndex = pageIndex, PageSize = pageSize };
            return TestHost.NotificationSetUpManager().GetNotifList(new Dictionary<string, object>
            {
                ["MasterRequest"] = JsonConvert.SerializeObject(request), ["ModuleId"] = moduleId, ["ActionId"] = actionId,
                ["Company"] = company, ["ServiceCenter"] = serviceCenter, ["UserId"] = userId
            });
        }

        /// <summary>
        /// Unlike the list call, Edit takes every parameter as a string. UserId is passed so that
        /// the returned dropdowns can be built for that user.
        /// </summary>
        private static NotificationSetUp EditSetup(int userId, int notifSetUpId)
        {
            return TestHost.NotificationSetUpManager().Edit(new Dictionary<string, string> { ["UserId"] = userId.ToString(), ["TenantCode"] = TestHost.Tenant, ["NotifSetUpId"] = notifSetUpId.ToString() });
        }

        [Fact]
        public void GetNotifList_FiltersByModuleActionCompanyAndServiceCenter_AndPages()
        {
            // Four setups are saved: three in module 1 with different centres and actions, and one
            // in module 4, which must not appear in module 1 lists.
            int userId = User("nstest_list");
            Clear("NT-LIST");
            NotificationSetUpManager manager = TestHost.NotificationSetUpManager();
            manager.Save(Setup("NT-LIST", "W01", 1, 11));
            manager.Save(Setup("NT-LIST", "W02", 1, 12));
            manager.Save(Setup("NT-LIST", "W03", 1, 13));
            manager.Save(Setup("NT-LIST", "W01", 4, 6));

            // The default order puts the last saved row first. That matches both descending ids
            // and the later CreatedOn hours (4, 5, 6) that Setup gives actions 11, 12 and 13.
            List<NotificationSetUp> rows = NotifList(userId, 1, 0, "NT-LIST", "0");
            Assert.Equal(new[] { "W03", "W02", "W01" }, rows.Select(r => r.ServiceCenter));
            // TotalCount on each row is the number of matches across all pages, not the number of
            // rows returned.
            Assert.All(rows, r => Assert.Equal(3, r.TotalCount));
            Assert.All(rows, r => Assert.Equal("Service Order", r.ModuleName));
            // The company dropdown is built from the user's rights, with "All" put first, and
            // comes attached to each listed row.
            Assert.Equal(new[] { "All", "100", "200" }, rows[0].Companies.Select(c => c.Value));

            // Filtering on action 12 keeps only the W02 setup and fills in the action's name.
            Assert.Equal("Order Assigned", NotifList(userId, 1, 12, "NT-LIST", "0").Single().ActionName);

            // Sorting by action name ascending with page 2 of size 2 leaves only the third of the
            // three rows, while TotalCount still reports 3.
            List<NotificationSetUp> page = NotifList(userId, 1, 0, "NT-LIST", "0", "action", "asc", 2, 2);
            Assert.Equal("Work Started", page.Single().ActionName);
            Assert.Equal(3, page.Single().TotalCount);

            // Module 0 lists the user mails (module 4), with the names of all actions.
            NotificationSetUp userMail = NotifList(userId, 0, 0, "NT-LIST", "0").Single();
            Assert.Equal(("User Mails", "Forgot Password"), (userMail.ModuleName, userMail.ActionName));

            // A setup without a service centre does not match a service-centre filter (as in SQL) and does not break it.
            AppDbScalar("INSERT INTO TrnNotifSetup (ModuleId, FunctionalPointId, Company, ServiceCenter, CreatedBy) VALUES (1, 14, 'NT-LIST', NULL, 'nstest')");
            // With the filter 'W01','W03', the W02 row is dropped and so is the inserted row whose
            // centre is NULL. The remaining rows keep the newest-first order.
            Assert.Equal(new[] { "W03", "W01" }, NotifList(userId, 1, 0, "NT-LIST", "'W01','W03'").Select(r => r.ServiceCenter));
        }

        [Fact]
        public void GetNotifList_SortsByEveryKeyBothWays()
        {
            // The three companies and centres are crossed on purpose: company A has centre B, B
            // has A, and C has C. Sorting by company and sorting by centre must therefore give
            // different orders for the test to mean anything.
            int userId = User("nstest_sort");
            Clear("NT-SORT-A", "NT-SORT-B", "NT-SORT-C");
            NotificationSetUpManager manager = TestHost.NotificationSetUpManager();
            manager.Save(Setup("NT-SORT-B", "NSSORTA", 1, 13));
            manager.Save(Setup("NT-SORT-C", "NSSORTC", 1, 11));
            manager.Save(Setup("NT-SORT-A", "NSSORTB", 1, 12));
            // Only B and A get a fixed ModifiedOn. C keeps whatever Save gave it, so the
            // "modifiedby" sort also has to place that row consistently.
            AppDbScalar("UPDATE TrnNotifSetup SET ModifiedOn = '2024-03-01' WHERE Company = 'NT-SORT-B'; UPDATE TrnNotifSetup SET ModifiedOn = '2024-02-01' WHERE Company = 'NT-SORT-A'");

            // Maps each sort key the list accepts to the property it should order by. Here
            // "createdby" and "modifiedby" are checked against the dates, not the user names.
            Dictionary<string, Func<NotificationSetUp, object>> keys = new Dictionary<string, Func<NotificationSetUp, object>>
            {
                ["module"] = r => r.ModuleName, ["action"] = r => r.ActionName, ["company"] = r => r.Company,
                ["servcenter"] = r => r.ServiceCenter, ["createdby"] = r => r.CreatedOn, ["modifiedby"] = r => r.ModifiedOn
            };
            foreach (KeyValuePair<string, Func<NotificationSetUp, object>> key in keys)
            {
                foreach (string order in new[] { "asc", "desc" })
                {
                    // The company "none" still returns the three rows, so it acts as no company
                    // filter here. The lowercase centre list also matches the uppercase stored
                    // codes.
                    List<object> values = NotifList(userId, 1, 0, "none", "'nssorta','nssortb','nssortc'", key.Key, order).Select(key.Value).ToList();
                    Assert.Equal(3, values.Count);
                    // Compares the returned order with a LINQ sort of the same values in the same
                    // direction, so equal values cannot make the check fail.
                    Assert.Equal(order == "asc" ? values.OrderBy(v => v) : values.OrderByDescending(v => v), values);
                }
            }
        }

        [Fact]
        public void Lists_FilteredToNothing_GiveOnePlaceholderWithTheDropdowns()
        {
            // Uses a company that has no setups at all, so both lists are filtered down to
            // nothing.
            int userId = User("nstest_none");
            Clear("NT-NONE");

            // An empty result still returns one row, with id 0 and TotalCount 0, so that the page
            // gets its dropdowns.
            NotificationSetUp setup = NotifList(userId, 1, 0, "NT-NONE", "0").Single();
            Assert.Equal((0, 0), (setup.NotifSetUpId, setup.TotalCount));
            // The module dropdown on this placeholder has no "0" entry, even though ModuleId 0 is
            // accepted as a filter.
            Assert.DoesNotContain(setup.Modules, m => m.Value == "0");
            Assert.Equal(new[] { "11", "12", "13", "14" }, setup.Actions.Select(a => a.Value));
            Assert.Equal(new[] { "All", "100", "200" }, setup.Companies.Select(c => c.Value));

            // The template list behaves the same way. For module 4 with type "push", it returns a
            // placeholder carrying that module's actions and all three types.
            TemplateSetUp template = TemplateList(userId, 4, 0, "push", "NT-NONE", "0").Single();
            Assert.Equal((0, 0), (template.TemplateSetUpId, template.TotalCount));
            Assert.Equal(new[] { "1", "2", "6" }, template.Actions.Select(a => a.Value));
            Assert.Equal(new[] { "email", "sms", "push" }, template.Types.Select(t => t.Value));
        }

        [Fact]
        public void Add_GivesTheDropdownsOfANewSetup()
        {
            int userId = User("nstest_add");

            // Add needs only the user, the tenant and a module; the actions come from the module
            // given, here the three user-mail actions.
            NotificationSetUp add = TestHost.NotificationSetUpManager().Add(new Dictionary<string, string> { ["UserId"] = userId.ToString(), ["TenantCode"] = TestHost.Tenant, ["ModuleId"] = "4" });

            // Company 100 is pre-selected because it is the user's default company; unlike the
            // list, there is no "All" entry.
            Assert.Equal(new[] { ("100", true), ("200", false) }, add.Companies.Select(c => (c.Value, c.Selected)));
            Assert.Contains(add.Modules, m => m.Value == "1" && m.Text == "Service Order");
            Assert.Equal(new[] { "Account Created", "AD Account Created", "Forgot Password" }, add.Actions.Select(a => a.Text));
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, add.SendToList.Select(s => s.Value));
            Assert.Contains(add.CountryCodes, c => c.Value == "1" && c.Text == "Sweden - (+46)");
            // The send-to mapping comes back as a JSON string, not as a list, so it has to be
            // deserialized before it can be checked.
            List<MstFunctionalPointSendToMapping> mappings = JsonConvert.DeserializeObject<List<MstFunctionalPointSendToMapping>>(add.FunctionalPointSendToMapping);
            Assert.Contains(mappings, m => m.FunctionalPointNo == 6 && m.SendToId == 1 && m.IsEnable);
        }

        [Fact]
        public void Save_StoresTheSetupWithItsAdvancedRows_DefaultOnesAsAllAll()
        {
            // This test needs no user, because Save does not rebuild dropdowns unless it finds a
            // duplicate.
            Clear("NT-SAVE");
            // Default setups are stored under All/All, so Clear cannot reach them. This removes
            // earlier default setups for action 14 made by these tests, so the query below finds a
            // single row.
            AppDbScalar("DELETE a FROM TrnNotifSetupAdvanced a JOIN TrnNotifSetup s ON s.NotifSetupId = a.NotifSetupId WHERE s.FunctionalPointId = 14 AND s.IsDefault = 1 AND s.CreatedBy = 'nstest'; DELETE FROM TrnNotifSetup WHERE FunctionalPointId = 14 AND IsDefault = 1 AND CreatedBy = 'nstest'");
            NotificationSetUpManager manager = TestHost.NotificationSetUpManager();

            NotificationSetUp saved = manager.Save(Setup("NT-SAVE", "W02", 1, 12));
            // A first save of a new combination is not a duplicate, yet the mapping JSON is still
            // filled in on the returned model.
            Assert.False(saved.ChkDuplicateRecord);
            Assert.NotNull(saved.FunctionalPointSendToMapping);
            int id = SetupId("NT-SAVE");
            // One concatenated string checks the header's service centre, action, general email
            // and delete flag in a single query.
            Assert.Equal("W02|12|ops@example.com|0", AppDbScalar($"SELECT CONCAT(ServiceCenter, '|', FunctionalPointId, '|', EmailGenTo, '|', IsDelete) FROM TrnNotifSetup WHERE NotifSetupId = {id}"));
            // The advanced rows are listed in SendToId order as send-to:email:sms, so send-to 2 is
            // email only and send-to 3 is SMS only.
            Assert.Equal("2:1:0,3:0:1", AppDbScalar($"SELECT GROUP_CONCAT(SendToId, ':', Email, ':', Sms ORDER BY SendToId) FROM TrnNotifSetupAdvanced WHERE NotifSetupId = {id}"));

            // Although the setup is saved for NT-SAVE and W01, IsDefault makes it apply
            // everywhere, so it is stored with company and centre both set to All.
            manager.Save(Setup("NT-SAVE", "W01", 1, 14, isDefault: true));
            Assert.Equal("All|All", AppDbScalar("SELECT CONCAT(Company, '|', ServiceCenter) FROM TrnNotifSetup WHERE FunctionalPointId = 14 AND IsDefault = 1 AND CreatedBy = 'nstest' AND IsDelete = 0"));
        }

        [Fact]
        public void Save_RefusesADuplicateSetup_AndADefaultOneForAnyCompany()
        {
            int userId = User("nstest_dup");
            Clear("NT-DUP");
            // Same cleanup of earlier default setups, here for action 13.
            AppDbScalar("DELETE a FROM TrnNotifSetupAdvanced a JOIN TrnNotifSetup s ON s.NotifSetupId = a.NotifSetupId WHERE s.FunctionalPointId = 13 AND s.IsDefault = 1 AND s.CreatedBy = 'nstest'; DELETE FROM TrnNotifSetup WHERE FunctionalPointId = 13 AND IsDefault = 1 AND CreatedBy = 'nstest'");
            NotificationSetUpManager manager = TestHost.NotificationSetUpManager();
            manager.Save(Setup("NT-DUP", "W01", 1, 12));

            NotificationSetUp duplicate = Setup("NT-DUP", "W01", 1, 12);
            // UserId is set only on the duplicate, so that the model Save returns can rebuild the
            // user's company dropdown (100 and 200).
            duplicate.UserId = userId;
            duplicate = manager.Save(duplicate);
            // A duplicate is reported through ChkDuplicateRecord, not by an exception. The model
            // comes back with its dropdowns refilled and the chosen action re-selected.
            Assert.True(duplicate.ChkDuplicateRecord);
            Assert.Equal("12", duplicate.Actions.Single(a => a.Selected).Value);
            Assert.Equal(new[] { "100", "200" }, duplicate.Companies.Select(c => c.Value));
            // Send-to 5 is disabled for action 12, in line with the functional-point mapping.
            Assert.True(duplicate.SendToList.Single(s => s.Value == "5").Disabled);
            // The refused save adds no row, so only the first setup is live.
            Assert.Equal(1L, AppDbScalar("SELECT COUNT(*) FROM TrnNotifSetup WHERE Company = 'NT-DUP' AND IsDelete = 0"));

            // Precondition: no live default exists for action 13 from any creator, or the next
            // save would already count as a duplicate.
            Assert.Null(AppDbScalar("SELECT NotifSetupId FROM TrnNotifSetup WHERE FunctionalPointId = 13 AND IsDefault = 1 AND IsDelete = 0"));
            Assert.False(manager.Save(Setup("NT-DUP", "W01", 1, 13, isDefault: true)).ChkDuplicateRecord);
            // A default for another company and centre is still a duplicate, because every default
            // is stored as All/All.
            Assert.True(manager.Save(Setup("NT-DUP-OTHER", "W10", 1, 13, isDefault: true)).ChkDuplicateRecord);
        }

        [Fact]
        public void Edit_GivesTheStoredSetupWithItsAdvancedRows()
        {
            int userId = User("nstest_edit");
            Clear("NT-EDIT");
            // Saved without a user, since only Edit needs one to build its dropdowns.
            TestHost.NotificationSetUpManager().Save(Setup("NT-EDIT", "W02", 1, 12));

            NotificationSetUp edit = EditSetup(userId, SetupId("NT-EDIT"));

            Assert.Equal(("NT-EDIT", "W02", "ops@example.com", "+46700000000"), (edit.Company, edit.ServiceCenter, edit.EmailGenTo, edit.SMSGenTo));
            Assert.Equal("12", edit.Actions.Single(a => a.Selected).Value);
            Assert.Equal("1", edit.Modules.Single(m => m.Selected).Value);
            Assert.Equal("1", edit.CountryCodes.Single(c => c.Selected).Value);
            // Of the send-to list, only entry 5 is disabled for action 12, the same rule Save
            // applies to a duplicate.
            Assert.Equal(new[] { "5" }, edit.SendToList.Where(s => s.Disabled).Select(s => s.Value));
            // Each advanced row comes back with its send-to name. The SMS row has no email time
            // because Setup never gave it one.
            Assert.Equal(new[] { ("Supervisor", true, "08:00", false), ("General To", false, (string)null, true) }, edit.ListNotifAdv.Select(a => (a.SendToName, a.Email, a.EmailTime, a.SMS)));
            Assert.All(edit.ListNotifAdv, a => Assert.True(a.IsEnable));
        }

        [Fact]
        public void Update_SavesTheHeaderAndEachAdvancedRow()
        {
            int userId = User("nstest_update");
            Clear("NT-UPD");
            NotificationSetUpManager manager = TestHost.NotificationSetUpManager();
            manager.Save(Setup("NT-UPD", "W01", 1, 11));
            // Starting from Edit gives a model that carries the setup id and its advanced rows,
            // which Update matches on.
            NotificationSetUp model = EditSetup(userId, SetupId("NT-UPD"));
            // TenantCode is set explicitly before Update instead of relying on what Edit returned.
            model.TenantCode = TestHost.Tenant;
            model.EmailGenTo = "lead@example.com";
            model.CountryCode = "4";
            model.ModifiedBy = "nstest2";
            model.ModifiedOn = new DateTime(2024, 5, 1);
            model.ListNotifAdv[0].Email = false;
            model.ListNotifAdv[0].Push = true;
            model.ListNotifAdv[1].SMSTime = "10:30";

            Assert.NotNull(manager.Update(model));

            NotificationSetUp stored = EditSetup(userId, model.NotifSetUpId);
            Assert.Equal(("lead@example.com", "4", "NT-UPD"), (stored.EmailGenTo, stored.CountryCodes.Single(c => c.Selected).Value, stored.Company));
            // After the update, the first row has push on and email off, and the second row has
            // the new SMS time. Each advanced row is saved on its own.
            Assert.Equal(new[] { (2, false, true, false, (string)null), (3, false, false, true, "10:30") }, stored.ListNotifAdv.Select(a => (a.SendToId, a.Email, a.Push, a.SMS, a.SMSTime)));
            // The header's ModifiedBy is also written to the advanced rows.
            Assert.Equal("nstest2", AppDbScalar($"SELECT MAX(ModifiedBy) FROM TrnNotifSetupAdvanced WHERE NotifSetupId = {model.NotifSetUpId}"));

            // An id that matches no setup makes Update return null instead of throwing.
            model.NotifSetUpId = -1;
            Assert.Null(manager.Update(model));
        }

        [Fact]
        public void GetAction_GivesTheModuleActionsByDescription()
        {
            // GetAction needs no user. The action text is the action's description, not its short
            // name.
            NotificationSetUp actions = TestHost.NotificationSetUpManager().GetAction(new Dictionary<string, string> { ["TenantCode"] = TestHost.Tenant, ["ModuleId"] = "1" });

            Assert.Equal(new[] { "11", "12", "13", "14" }, actions.Actions.Select(a => a.Value));
            Assert.Equal("A service order was created", actions.Actions[0].Text);
        }

        [Fact]
        public void GetServiceCenter_GivesTheUsersServiceCentresOfTheCompanyFromTheErp()
        {
            // Service centres come from the user's rights for the chosen company, shown as
            // "Description - (Code)" with the default centre W01 selected.
            int userId = User("nstest_sc");
            NotificationSetUpManager manager = TestHost.NotificationSetUpManager();

            NotificationSetUp company100 = manager.GetServiceCenter(new Dictionary<string, string> { ["UserId"] = userId.ToString(), ["TenantCode"] = TestHost.Tenant, ["Company"] = "100" });
            Assert.Equal(new[] { ("Central Warehouse - (W01)", "W01", true), ("North Depot - (W02)", "W02", false) }, company100.ServiceCenters.Select(s => (s.Text, s.Value, s.Selected)));

            NotificationSetUp company200 = manager.GetServiceCenter(new Dictionary<string, string> { ["UserId"] = userId.ToString(), ["TenantCode"] = TestHost.Tenant, ["Company"] = "200" });
            // Company 200 has only W10. Nothing is selected there, because the default centre
            // belongs to company 100.
            Assert.Equal(new[] { "W10" }, company200.ServiceCenters.Select(s => s.Value));
        }

        [Fact]
        public void Delete_SoftDeletesTheSetupAndItsAdvancedRows()
        {
            // The user is only needed to read back the placeholder list after the delete.
            int userId = User("nstest_delete");
            Clear("NT-DEL");
            NotificationSetUpManager manager = TestHost.NotificationSetUpManager();
            manager.Save(Setup("NT-DEL", "W01", 1, 11));
            int id = SetupId("NT-DEL");

            // DeleteDate is passed as a string and becomes the ModifiedOn of the deleted setup.
            manager.Delete(new Dictionary<string, string> { ["TenantCode"] = TestHost.Tenant, ["NotifSetUpId"] = id.ToString(), ["DeleteDate"] = "2024-06-01 12:00:00" });

            // The deleted setup is no longer listed, so the list falls back to the placeholder
            // with TotalCount 0.
            Assert.Equal(0, NotifList(userId, 1, 0, "NT-DEL", "0").Single().TotalCount);
            Assert.Equal("1|2024-06-01 12:00:00", AppDbScalar($"SELECT CONCAT(IsDelete, '|', ModifiedOn) FROM TrnNotifSetup WHERE NotifSetupId = {id}"));
            // Both advanced rows are flagged as deleted along with the header. They are not
            // removed.
            Assert.Equal("1,1", AppDbScalar($"SELECT GROUP_CONCAT(IsDelete) FROM TrnNotifSetupAdvanced WHERE NotifSetupId = {id}"));
            // Soft-deleted setups are ignored by the duplicate check, so the same combination can
            // be saved again.
            Assert.False(manager.Save(Setup("NT-DEL", "W01", 1, 11)).ChkDuplicateRecord);
        }

        #endregion

        #region Template setup

        /// <summary>
        /// By default this gives send-to 1, no device and en-US. CreatedOn is shifted by actionId %
        /// 5 hours, for example action 11 gets hour 1 and action 12 gets hour 2. Two templates with
        /// the same action therefore share a creation time.
        /// </summary>
        private static TemplateSetUp Template(string company, string serviceCenter, short moduleId, int actionId, string type, string culture = "en-US", int sendToId = 1, int deviceId = 0)
        {
            return new TemplateSetUp
            {
                TenantCode = TestHost.Tenant, ModuleId = moduleId, ActionId = actionId, Company = company, ServiceCenter = serviceCenter, Type = type, LanguageCode = culture,
                SendToId = sendToId, DeviceId = deviceId, Subject = "Order {OrderNo}", TemplateBody = "<p>{OrderNo}</p>", IsActive = true, CreatedBy = "tstest", CreatedOn = new DateTime(2024, 1, 1).AddHours(actionId % 5)
            };
        }

        /// <summary>
        /// Like SetupId, this takes the highest id of the company because Save does not return it.
        /// </summary>
        private static int TemplateId(string company)
        {
            return Convert.ToInt32(AppDbScalar($"SELECT MAX(TemplateSetupId) FROM TrnNotifTemplateSetup WHERE Company = '{company}'"));
        }

        /// <summary>
        /// Type "" means all types. The other filters follow the same rules as NotifList, with "0"
        /// meaning every service centre.
        /// </summary>
        private static List<TemplateSetUp> TemplateList(int userId, short moduleId, int actionId, string type, string company, string serviceCenter, string sorting = null, string sortOrder = null, int pageIndex = 1, int pageSize = 100)
        {
            MasterRequest request = new MasterRequest { TenantCode = TestHost.Tenant, Sorting = sorting, SortOrder = sortOrder, PageIndex = pageIndex, PageSize = pageSize };
            return TestHost.TemplateSetUpManager().GetTemplatesList(new Dictionary<string, object>
            {
                ["MasterRequest"] = JsonConvert.SerializeObject(request), ["ModuleId"] = moduleId, ["ActionId"] = actionId, ["Type"] = type,
                ["Company"] = company, ["ServiceCenter"] = serviceCenter, ["UserId"] = userId
            });
        }

        private static TemplateSetUp EditTemplate(int userId, int templateSetUpId)
        {
            return TestHost.TemplateSetUpManager().Edit(new Dictionary<string, string> { ["UserId"] = userId.ToString(), ["TenantCode"] = TestHost.Tenant, ["TemplateSetUpId"] = templateSetUpId.ToString() });
        }

        [Fact]
        public void GetTemplatesList_FiltersSortsAndPages()
        {
            int userId = User("tstest_list");
            Clear("TT-LIST");
            TemplateSetUpManager manager = TestHost.TemplateSetUpManager();
            // The four templates differ in centre, type, language and send-to. Only the last one
            // is in module 4.
            manager.Save(Template("TT-LIST", "W01", 1, 11, "Email"));
            manager.Save(Template("TT-LIST", "W02", 1, 12, "sms", "sv-SE", 2));
            manager.Save(Template("TT-LIST", "W03", 1, 12, "push", sendToId: 5, deviceId: 1));
            manager.Save(Template("TT-LIST", "W01", 4, 6, "email"));

            List<TemplateSetUp> rows = TemplateList(userId, 1, 0, "", "TT-LIST", "0");
            // The listed type is lower case even for the template saved as "Email". Send-to 1, 2
            // and 5 come back as User, Supervisor and Customer.
            Assert.Equal(new[] { ("W03", "push", "Customer"), ("W02", "sms", "Supervisor"), ("W01", "email", "User") }, rows.Select(r => (r.ServiceCenter, r.Type, r.SendToName)));
            Assert.Equal(new[] { "email", "sms", "push" }, rows[0].Types.Select(t => t.Value));
            // Filtering on action 12 keeps the sms and push templates, newest first.
            Assert.Equal(new[] { "W03", "W02" }, TemplateList(userId, 1, 12, "", "TT-LIST", "0").Select(r => r.ServiceCenter));
            // The type filter "email" matches the template saved as "Email", so type matching
            // ignores case.
            Assert.Equal("W01", TemplateList(userId, 1, 0, "email", "TT-LIST", "0").Single().ServiceCenter);
            Assert.Equal("W03", TemplateList(userId, 1, 0, "", "TT-LIST", "'W03'").Single().ServiceCenter);
            // As with setups, ModuleId 0 returns the module-4 user-mail template.
            Assert.Equal(("User Mails", "Forgot Password"), TemplateList(userId, 0, 0, "", "TT-LIST", "0").Select(r => (r.ModuleName, r.ActionName)).Single());

            // Sorting by language descending puts sv-SE ahead of en-US. Page 1 of size 2 holds two
            // of the three rows.
            List<TemplateSetUp> page = TemplateList(userId, 1, 0, "", "TT-LIST", "0", "lang", "desc", 1, 2);
            Assert.Equal(new[] { "sv-SE", "en-US" }, page.Select(r => r.LanguageCode));
            Assert.All(page, r => Assert.Equal(3, r.TotalCount));

            // Only ascending order is checked here. Keys such as "summr" and "default" sort on
            // flags that Template never sets, so those rows may tie.
            Dictionary<string, Func<TemplateSetUp, object>> keys = new Dictionary<string, Func<TemplateSetUp, object>>
            {
                ["action"] = r => r.ActionName, ["servcenter"] = r => r.ServiceCenter, ["type"] = r => r.Type, ["sendto"] = r => r.SendToName,
                ["summr"] = r => r.IsSummarized, ["createdby"] = r => r.CreatedOn, ["modifiedby"] = r => r.ModifiedOn, ["default"] = r => r.IsDefault
            };
            foreach (KeyValuePair<string, Func<TemplateSetUp, object>> key in keys)
            {
                List<object> values = TemplateList(userId, 1, 0, "", "TT-LIST", "0", key.Key, "asc").Select(key.Value).ToList();
                Assert.Equal(values.OrderBy(v => v), values);
            }
        }

        [Fact]
        public void AddTemplate_GivesTheDropdownsWithoutTheGeneralSendTos()
        {
            int userId = User("tstest_add");

            // Add for templates needs the same three parameters as Add for setups.
            TemplateSetUp add = TestHost.TemplateSetUpManager().Add(new Dictionary<string, string> { ["UserId"] = userId.ToString(), ["TenantCode"] = TestHost.Tenant, ["ModuleId"] = "1" });

            Assert.Equal("100", add.Companies.Single(c => c.Selected).Value);
            Assert.Equal(new[] { "11", "12", "13", "14" }, add.Actions.Select(a => a.Value));
            Assert.Equal(new[] { ("Email", "email"), ("SMS", "sms"), ("Push", "push") }, add.Types.Select(t => (t.Text, t.Value)));
            Assert.Equal(new[] { "Android", "iOS" }, add.DeviceTypes.Select(d => d.Text));
            Assert.Contains(add.Languages, l => l.Value == "sv-SE");
            // The template send-to list holds only entries 1, 2 and 5, unlike the five entries a
            // setup offers.
            Assert.Equal(new[] { "1", "2", "5" }, add.SendToList.Select(s => s.Value));
            Assert.NotEmpty(JsonConvert.DeserializeObject<List<MstFunctionalPointSendToMapping>>(add.FunctionalPointSendToMapping));
        }

        [Fact]
        public void SaveTemplate_KeepsTheDeviceOnlyForPush()
        {
            // Needs no user, because neither save is a duplicate and no dropdowns are rebuilt.
            Clear("TT-SAVE");
            TemplateSetUpManager manager = TestHost.TemplateSetUpManager();

            // An email template saved with device 2 is stored with device 0.
            Assert.False(manager.Save(Template("TT-SAVE", "W01", 1, 12, "email", deviceId: 2)).ChkDuplicateRecord);
            // The same combination with type Push is not a duplicate of the email template, so the
            // two types are told apart.
            Assert.False(manager.Save(Template("TT-SAVE", "W01", 1, 12, "Push", deviceId: 2)).ChkDuplicateRecord);

            // Rows are concatenated in id order. They show device 0 for email and device 2 for
            // Push, with each type kept in the case it was saved with.
            Assert.Equal("email:0,Push:2", AppDbScalar("SELECT GROUP_CONCAT(Type, ':', DeviceId ORDER BY TemplateSetupId) FROM TrnNotifTemplateSetup WHERE Company = 'TT-SAVE'"));
        }

        [Fact]
        public void SaveTemplate_RefusesADuplicateTemplate_WhateverTheCaseOfTheType()
        {
            int userId = User("tstest_dup");
            Clear("TT-DUP");
            TemplateSetUpManager manager = TestHost.TemplateSetUpManager();
            manager.Save(Template("TT-DUP", "W01", 1, 11, "Email"));

            // Differs from the stored template only in the case of its type, so it counts as the
            // same template.
            TemplateSetUp duplicate = Template("TT-DUP", "W01", 1, 11, "email");
            duplicate.UserId = userId;
            duplicate = manager.Save(duplicate);
            Assert.True(duplicate.ChkDuplicateRecord);
            // The refused model comes back with its type, language and action re-selected, and the
            // type selected in lower case.
            Assert.Equal(("email", "en-US", "11"), (duplicate.Types.Single(t => t.Selected).Value, duplicate.Languages.Single(l => l.Selected).Value, duplicate.Actions.Single(a => a.Selected).Value));
            Assert.Equal(new[] { "1", "2", "5" }, duplicate.SendToList.Select(s => s.Value));
            Assert.NotNull(duplicate.FunctionalPointSendToMapping);

            // Changing only the language makes a new template, so the company ends up with two
            // rows.
            Assert.False(manager.Save(Template("TT-DUP", "W01", 1, 11, "email", "sv-SE")).ChkDuplicateRecord);
            Assert.Equal(2L, AppDbScalar("SELECT COUNT(*) FROM TrnNotifTemplateSetup WHERE Company = 'TT-DUP'"));
        }

        [Fact]
        public void EditTemplate_GivesTheStoredTemplateWithItsAttributes()
        {
            int userId = User("tstest_edit");
            Clear("TT-EDIT");
            // Saved with type "Email", language sv-SE and send-to 2, all of which Edit must
            // re-select.
            TestHost.TemplateSetUpManager().Save(Template("TT-EDIT", "W02", 1, 11, "Email", "sv-SE", 2));

            TemplateSetUp edit = EditTemplate(userId, TemplateId("TT-EDIT"));

            Assert.Equal(("Order {OrderNo}", "<p>{OrderNo}</p>", "TT-EDIT", "W02", true), (edit.Subject, edit.TemplateBody, edit.Company, edit.ServiceCenter, edit.IsActive));
            Assert.Equal(("email", "sv-SE", "2", "11"), (edit.Types.Single(t => t.Selected).Value, edit.Languages.Single(l => l.Selected).Value, edit.SendToList.Single(s => s.Selected).Value, edit.Actions.Single(a => a.Selected).Value));
            // TempAttrib holds the placeholders that may be used for action 11's email template.
            Assert.Equal(new[] { "{OrderNo}", "{Customer}" }, edit.TempAttrib.Select(a => a.AttributeValue));
        }

        [Fact]
        public void UpdateTemplate_SavesSubjectBodyAndActiveFlag()
        {
            int userId = User("tstest_update");
            Clear("TT-UPD");
            TemplateSetUpManager manager = TestHost.TemplateSetUpManager();
            manager.Save(Template("TT-UPD", "W01", 1, 14, "email"));
            // As with setups, the Edit result is used as the model because it carries
            // TemplateSetUpId.
            TemplateSetUp model = EditTemplate(userId, TemplateId("TT-UPD"));
            model.TenantCode = TestHost.Tenant;
            model.Subject = "Done: {OrderNo}";
            model.TemplateBody = "<p>{Technician}</p>";
            model.IsActive = false;
            model.ModifiedBy = "tstest2";

            Assert.NotNull(manager.Update(model));

            TemplateSetUp stored = EditTemplate(userId, model.TemplateSetUpId);
            // The service centre was not changed, which shows that Update leaves fields it does
            // not save as they were.
            Assert.Equal(("Done: {OrderNo}", "<p>{Technician}</p>", false, "W01"), (stored.Subject, stored.TemplateBody, stored.IsActive, stored.ServiceCenter));
            model.TemplateSetUpId = -1;
            // As with setups, an id that matches nothing gives null.
            Assert.Null(manager.Update(model));
        }

        [Fact]
        public void GetActionOfTemplates_GivesTheModuleActionsByCode()
        {
            TemplateSetUp actions = TestHost.TemplateSetUpManager().GetAction(new Dictionary<string, string> { ["TenantCode"] = TestHost.Tenant, ["ModuleId"] = "4" });

            // GetAction for templates returns the same user-mail actions that setup Add lists for
            // module 4.
            Assert.Equal(new[] { "Account Created", "AD Account Created", "Forgot Password" }, actions.Actions.Select(a => a.Text));
        }

        [Fact]
        public void GetServiceCenterOfTemplates_GivesTheServiceCentresByDescription()
        {
            int userId = User("tstest_sc");

            // Gives the same service-centre list and default selection as the setup manager's
            // GetServiceCenter.
            TemplateSetUp result = TestHost.TemplateSetUpManager().GetServiceCenter(new Dictionary<string, string> { ["UserId"] = userId.ToString(), ["TenantCode"] = TestHost.Tenant, ["Company"] = "100" });

            Assert.Equal(new[] { ("Central Warehouse - (W01)", true), ("North Depot - (W02)", false) }, result.ServiceCenters.Select(s => (s.Text, s.Selected)));
        }

        [Fact]
        public void GetTemplateAttributes_GivesThePlaceholdersOfTheActionTypeAndSummary()
        {
            TemplateSetUpManager manager = TestHost.TemplateSetUpManager();

            // The type is given in upper case and still matches. Each placeholder carries a
            // positive attribute id.
            TemplateSetUp forgot = manager.GetTemplateAttributes(new Dictionary<string, string> { ["TenantCode"] = TestHost.Tenant, ["FunctId"] = "6", ["Type"] = "EMAIL", ["IsSummarized"] = "false" });
            Assert.Equal(new[] { "{UserName}", "{EmployeeName}", "{URL}", "{ExpiryHours}" }, forgot.TempAttrib.Select(a => a.AttributeValue));
            Assert.All(forgot.TempAttrib, a => Assert.True(a.TemplateAttributeId > 0));

            // With IsSummarized true, an action gets its summary placeholders instead of the
            // per-item ones.
            TemplateSetUp summary = manager.GetTemplateAttributes(new Dictionary<string, string> { ["TenantCode"] = TestHost.Tenant, ["FunctId"] = "11", ["Type"] = "email", ["IsSummarized"] = "true" });
            Assert.Equal(new[] { "{OrderCount}", "{OrderList}" }, summary.TempAttrib.Select(a => a.AttributeValue));
        }

        [Fact]
        public void DeleteTemplate_SoftDeletesIt()
        {
            // The user is only needed for the placeholder list read after the delete.
            int userId = User("tstest_delete");
            Clear("TT-DEL");
            TemplateSetUpManager manager = TestHost.TemplateSetUpManager();
            manager.Save(Template("TT-DEL", "W01", 1, 11, "sms"));
            int id = TemplateId("TT-DEL");

            manager.Delete(new Dictionary<string, string> { ["TenantCode"] = TestHost.Tenant, ["TemplateSetUpId"] = id.ToString(), ["DeleteDate"] = "2024-06-01 12:00:00" });

            // Once deleted, the template is not listed, so only the placeholder row with
            // TotalCount 0 remains.
            Assert.Equal(0, TemplateList(userId, 1, 0, "", "TT-DEL", "0").Single().TotalCount);
            // Unlike a setup, a template has no advanced rows. Only its own delete flag and
            // ModifiedOn change.
            Assert.Equal("1|2024-06-01 12:00:00", AppDbScalar($"SELECT CONCAT(IsDelete, '|', ModifiedOn) FROM TrnNotifTemplateSetup WHERE TemplateSetupId = {id}"));
        }

        #endregion
    }
}
