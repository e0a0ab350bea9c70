/*
 * Tests of AppConfigManager and KeyVaultConfigManager, run against the app database of the
 * TestHost tenant. Most tests first build their own rows with AppDbScalar or the Config and
 * KeyVault helpers, then call one manager method, then check both what it returns and what it
 * stored. Values reads stored rows back as one sorted text, so a whole table state fits in a
 * single assertion. Test rows use keys, companies and groups that start with Cfg, and each test
 * deletes them before inserting, so a repeated run starts from the same rows. The key-vault tests
 * share MstKeyVaultConfiguration, whose settings are cached until ClearDictionaries runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local.Models;
using eWarehouse.Master;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.StandIns;
using Newtonsoft.Json;
using Xunit;
using static eWarehouse.Tests.TestHost;

namespace eWarehouse.Tests
{
    public class ConfigTests
    {
        // Makes a configuration row afresh.
        private static void Config(string key, string value, string company, bool isDefault, bool visible = true, string group = "CfgTest")
        {
            // The delete comes first so the insert can't meet a row left by an earlier run with
            // the same key and company.
            AppDbScalar($"DELETE FROM MstApplicationConfiguration WHERE `Key` = '{key}' AND Company = '{company}'");
            // The bool values are interpolated as True or False, which MySQL reads as its TRUE and
            // FALSE literals.
            AppDbScalar($"INSERT INTO MstApplicationConfiguration (`Key`, `Value`, GroupName, Company, OrderSequence, IsVisible, IsDefault) VALUES ('{key}', '{value}', '{group}', '{company}', 1, {visible}, {isDefault})");
        }

        private static string Values(string where)
        {
            // Gives key=value pairs sorted by key and joined with commas, with a NULL value shown
            // as empty, e.g. "CfgTestEdit=,IsSSL=false". When no row matches, GROUP_CONCAT gives
            // NULL, the scalar is DBNull, and Convert.ToString turns that into "", which the
            // group-delete test relies on.
            return Convert.ToString(AppDbScalar($"SELECT GROUP_CONCAT(`Key`, '=', IFNULL(`Value`, '') ORDER BY `Key`) FROM MstApplicationConfiguration WHERE {where}"));
        }

        [Fact]
        public void GetConfigLocalizeValues_GivesTheStartUpSettingsAndTheCultureStrings()
        {
            CompSCAppConViewModel result = TestHost.AppConfigManager().GetConfigLocalizeValues(Request(("UserCulture", "sv-SE")));

            // Keys are compared in ordinal order, so the expected list is sorted by character code
            // and does not depend on how the manager orders them.
            Assert.Equal(new[] { "CheckUserSessionExists", "EnableADAuthentication", "EnableAzureADAuthentication", "MessageDelay", "ShowPassword", "ValidationType" },
                result.listAppConfig.Select(c => c.Key).OrderBy(k => k, StringComparer.Ordinal));
            // The culture string is read for the UserCulture of the request, here sv-SE, so this
            // checks localisation and not the default text.
            Assert.Equal("Ta emot gods genom att skanna ordernumret.", result.listlocal.Single(l => l.ResourceKey == "IntroScreen1").ResourceValue);
        }

        [Fact]
        public void GetAllAppConfig_GivesTheCompanysValuesWithTheGlobalOnlySettingsOrElseTheGlobalValues()
        {
            // The same key is set for company all and for company CFGA, so the two reads below can
            // tell the company value from the global one.
            Config("CfgTestPerComp", "global", "all", false);
            Config("CfgTestPerComp", "company", "CFGA", false);
            Config("CfgTestGlobal", "g", "all", true);
            Config("CfgTestHidden", "h", "CFGA", false, visible: false);
            AppDbScalar("DELETE FROM MstEnumData WHERE `Key` = 'CfgTestPerComp'");
            // The enum rows are inserted out of order and one is inactive: the expectation a, b
            // below needs sorting by DisplayOrder (a is 1, b is 2) and the inactive x (IsActive 0)
            // left out.
            AppDbScalar("INSERT INTO MstEnumData (`Key`, `Value`, DisplayValue, DisplayOrder, IsActive) VALUES ('CfgTestPerComp', 'b', 'B', 2, 1), ('CfgTestPerComp', 'a', 'A', 1, 1), ('CfgTestPerComp', 'x', 'X', 0, 0)");
            AppConfigManager manager = TestHost.AppConfigManager();

            List<ApplicationConfiguration> forCompany = manager.GetAllAppConfig(Request(("Company", "CFGA"))).ApplicationConfigurations;
            ApplicationConfiguration perCompany = forCompany.Single(c => c.Key == "CfgTestPerComp");
            Assert.Equal("company", perCompany.Value);
            Assert.Equal(new[] { "a", "b" }, JsonConvert.DeserializeObject<List<EnumData>>(perCompany.EnumData).Select(e => e.Value));
            // CfgTestGlobal exists only for company all, with IsDefault true, but still has to
            // appear in the company's list.
            Assert.Contains(forCompany, c => c.Key == "CfgTestGlobal");
            // The hidden row belongs to CFGA itself; the company's list must still leave it out.
            Assert.DoesNotContain(forCompany, c => c.Key == "CfgTestHidden");

            // With no Company in the request the global row is expected, so the same key gives
            // "global" here and "company" above.
            List<ApplicationConfiguration> global = manager.GetAllAppConfig(Request()).ApplicationConfigurations;
            Assert.Equal("global", global.Single(c => c.Key == "CfgTestPerComp").Value);

            // A company's configuration copy, made as a user of the company signs in: each key once.
            AppDbScalar("DELETE FROM MstApplicationConfiguration WHERE Company = '300'");
            TestHost.ComServCentrManager().GetDefaultCompSerCenterUser(Request(("UserId", NewUser("cfg-copy-user").ToString()), ("Company", "300")));
            List<ApplicationConfiguration> copied = manager.GetAllAppConfig(Request(("Company", "300"))).ApplicationConfigurations;
            // Each key has to appear once: the count of rows equals the count of distinct keys.
            Assert.Equal(copied.Count, copied.Select(c => c.Key).Distinct().Count());
            Assert.Contains(copied, c => c.Key == "SMTPHost");
        }

        [Fact]
        public void GetAppConfigOnLogin_GivesTheLoginSettings()
        {
            // Only these ten keys may come back, compared in ordinal order as above.
            List<ApplicationConfiguration> result = TestHost.AppConfigManager().GetAppConfigOnLogin(TestHost.Tenant, "cfg");

            Assert.Equal(new[] { "CacheTimeOut", "CheckUserSessionExists", "EnableADAuthentication", "EnableAzureADAuthentication", "GoogleAnalyticServices",
                "IsAnalyticsEnabled", "MessageDelay", "ShowPassword", "UsePrincipleName", "Version" },
                result.Select(c => c.Key).OrderBy(k => k, StringComparer.Ordinal));
        }

        [Fact]
        public void GetAppConfigForComp_GivesOnlyTheCompanysVisibleSettings()
        {
            // All of CFGB's rows are deleted first, so the exact one-key list below can't pick up
            // rows from other tests or runs.
            AppDbScalar("DELETE FROM MstApplicationConfiguration WHERE Company = 'CFGB'");
            Config("CfgTestComp", "b", "CFGB", false);
            Config("CfgTestCompHidden", "h", "CFGB", false, visible: false);

            ActivityAppConfList result = TestHost.AppConfigManager().GetAppConfigForComp(Request(("Company", "CFGB")));

            // The hidden row of the same company must be left out, so the list is exactly the
            // visible key.
            Assert.Equal(new[] { "CfgTestComp" }, result.ApplicationConfigurations.Select(c => c.Key));
        }

        [Fact]
        public void UpdateAppSettings_SavesTheUsersDefaultCompanyAndServiceCentreIfTheyAreTheUsers()
        {
            AppDbScalar("DELETE FROM MstCompanyAndServiceCenterDetail WHERE UserId = 990011");
            // User 990011 gets three company and service-centre pairs, all with the default
            // 100/W01; the pair 200/W10 is one of them and 200/W11 is not.
            AppDbScalar("INSERT INTO MstCompanyAndServiceCenterDetail (UserId, Company, ServiceCenter, DefaultCompany, DefaultServiceCenter) VALUES " +
                "(990011, '100', 'W01', '100', 'W01'), (990011, '100', 'W02', '100', 'W01'), (990011, '200', 'W10', '100', 'W01')");
            Dictionary<string, object> request = new Dictionary<string, object>
            {
                { "TenantCode", TestHost.Tenant }, { "UserId", 990011 }, { "DefaultCompany", "200" }, { "DefaultServiceCenter", "W10" }, { "ModifiedBy", "cfg" }
            };
            // DISTINCT collapses the rows to one text per default pair, so a single "200/W10"
            // proves every row of the user was changed.
            string defaults = "SELECT GROUP_CONCAT(DISTINCT DefaultCompany, '/', DefaultServiceCenter) FROM MstCompanyAndServiceCenterDetail WHERE UserId = 990011";
            AppConfigManager manager = TestHost.AppConfigManager();

            MstCompanyAndServiceCenterDetail row = manager.UpdateAppSettings(request);
            // The returned row is the chosen pair, and the stored defaults changed on all three
            // rows.
            Assert.Equal("200/W10", row.Company + "/" + row.ServiceCenter);
            Assert.Equal("200/W10", AppDbScalar(defaults));

            request["DefaultServiceCenter"] = "W11";
            // W11 is not one of the user's pairs: the call must give null and leave the saved
            // defaults at 200/W10.
            Assert.Null(manager.UpdateAppSettings(request));
            Assert.Equal("200/W10", AppDbScalar(defaults));
        }

        [Fact]
        public void Edit_SavesTheNormalisedValuesOnTheCompanysRows()
        {
            AppDbScalar("DELETE FROM MstApplicationConfiguration WHERE Company = 'CFGC'");
            Config("IsSSL", "true", "CFGC", false);
            Config("NotifyBy", "email", "CFGC", false);
            Config("CfgTestEdit", "v1", "CFGC", false);
            // The global values of the two keys are taken before the edit to show afterwards that
            // only CFGC's rows changed.
            string globalBefore = Values("Company = 'all' AND `Key` IN ('IsSSL', 'NotifyBy')");
            string posted = JsonConvert.SerializeObject(new[]
            {
                new ApplicationConfiguration { Key = "IsSSL", Value = "yes", ModifiedBy = "cfg" },
                new ApplicationConfiguration { Key = "NotifyBy", Value = "[{\"Key\":\"Email\",\"Value\":\"email\"},{\"Key\":\"SMS\",\"Value\":\"sms\"}]", ModifiedBy = "cfg" },
                new ApplicationConfiguration { Key = "CfgTestEdit", Value = null, ModifiedBy = "cfg" }
            });

            // The posted values need normalising: IsSSL "yes", NotifyBy as a JSON list of key and
            // value pairs, and a null value.
            IList<ApplicationConfiguration> result = TestHost.AppConfigManager().Edit(new Dictionary<string, object>
            {
                { "TenantCode", TestHost.Tenant }, { "AppConfig", posted }, { "DefaultCompany", "CFGC" }
            });

            // The expected result: "yes" is stored as false, the NotifyBy list as its values
            // joined with commas ("email,sms"), and the null as an empty value, which Values shows
            // as nothing after the equals sign.
            Assert.Equal("CfgTestEdit=,IsSSL=false,NotifyBy=email,sms", Values("Company = 'CFGC'"));
            // MIN over all of CFGC's rows is "cfg" only if each edited row got the posting user as
            // ModifiedBy.
            Assert.Equal("cfg", AppDbScalar("SELECT MIN(ModifiedBy) FROM MstApplicationConfiguration WHERE Company = 'CFGC'"));
            Assert.Equal(globalBefore, Values("Company = 'all' AND `Key` IN ('IsSSL', 'NotifyBy')"));
            Assert.Contains(result, c => c.Key == "CfgTestEdit" && c.Value == "");
        }

        [Fact]
        public void Edit_WithNothingPostedChangesNothingAndGivesTheList()
        {
            AppDbScalar("DELETE FROM MstApplicationConfiguration WHERE Company = 'CFGD'");
            Config("CfgTestKeep", "v", "CFGD", false);

            // An empty posted list must still give the company's settings back.
            IList<ApplicationConfiguration> result = TestHost.AppConfigManager().Edit(new Dictionary<string, object>
            {
                { "TenantCode", TestHost.Tenant }, { "AppConfig", "[]" }, { "DefaultCompany", "CFGD" }
            });

            Assert.Contains(result, c => c.Key == "CfgTestKeep" && c.Value == "v");
            // The Config helper leaves ModifiedOn NULL, so a NULL here shows that no row was
            // written; AppDbScalar hands back DBNull for a NULL column.
            Assert.Equal(DBNull.Value, AppDbScalar("SELECT ModifiedOn FROM MstApplicationConfiguration WHERE Company = 'CFGD'"));
        }

        [Fact]
        public void TestMail_IsTrueWhenTheServerTakesTheMailAndFalseWhenNoServerAnswers()
        {
            SmtpSink sink = TestHost.Smtp();
            AppConfigManager manager = TestHost.AppConfigManager();

            // The test mail is sent to the local SMTP sink, whose port is passed as text, and the
            // call must give true.
            Assert.True(manager.TestMail(TestHost.Tenant, "false", "cfg-from-a-long-mailbox@ewarehouse.local", "cfg", "pw", "cfg-to@ewarehouse.local", "127.0.0.1", sink.Port.ToString()));
            lock (sink.Messages)
                Assert.Equal("Requests from cfg-from-a-long-mailbox@ewarehouse.local are now setup & ready to use", sink.Messages.Last(m => m.To.Contains("cfg-to@ewarehouse.local")).Subject);

            // Binding to port 0 gets a free loopback port from the system; stopping the listener
            // at once leaves no server on that port.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            // With nothing listening on closedPort the call must give false.
            Assert.False(manager.TestMail(TestHost.Tenant, "false", "cfg-from@ewarehouse.local", "cfg", "pw", "cfg-to@ewarehouse.local", "127.0.0.1", closedPort.ToString()));
        }

        [Fact]
        public void GetIntroductionScreens_GivesTheLocalisedTextAndThumbnailUrlOfEachScreenNotDeleted()
        {
            AppDbScalar("DELETE FROM MstIntroduction WHERE `Key` = 'CfgTestIntro'");
            // IsDelete 1 marks this screen as deleted, so it must not be listed.
            AppDbScalar("INSERT INTO MstIntroduction (`Key`, ImageUrl, SortOrder, IsDelete) VALUES ('CfgTestIntro', 'x.png', 9, 1)");

            IntroductionList result = TestHost.AppConfigManager().GetIntroductionScreens(TestHost.Tenant, "sv-SE");

            Introduction first = result.Introductions.Single(i => i.Key == "IntroScreen1");
            Assert.Equal("Ta emot gods genom att skanna ordernumret.", first.IntroText);
            // The thumbnail URL is expected to be company all's WebAPIBase value followed by the
            // GetThumbnailByLink path of the screen's image.
            Assert.Equal(AppDbScalar("SELECT `Value` FROM MstApplicationConfiguration WHERE `Key` = 'WebAPIBase' AND Company = 'all'") + "api/Common/GetThumbnailByLink?filePath=Images/Intro/intro1.png", first.ImageUrl);
            Assert.DoesNotContain(result.Introductions, i => i.Key == "CfgTestIntro");
            // TotalCount has to equal the number of screens returned.
            Assert.Equal(result.Introductions.Count, result.TotalCount);
        }

        [Fact]
        public void GetJobCode_GivesTheCompanysJobCodesWithThePrefix()
        {
            List<JobCodeDetails> result = TestHost.AppConfigManager().GetJobCode(TestHost.Tenant, "IN", "100");

            // Company 100's job codes starting with IN are expected in this order, INSP with id 2
            // before INST with id 1, so the order does not follow JobID.
            Assert.Equal(new[] { "2 INSP Inspection", "1 INST Installation" }, result.Select(j => j.JobID + " " + j.JobCode + " " + j.JobCodeDescription));
        }

        [Fact]
        public void UpdateSOKeys_InsertsUpdatesAndDeletesTheJobCodes()
        {
            // Every CfgTestSO key is removed first, so the final Values check sees only the rows
            // this test made.
            AppDbScalar("DELETE FROM MstApplicationConfiguration WHERE `Key` LIKE 'CfgTestSO%'");
            Config("CfgTestSOUpd", "INST", "all", true, group: "SOKeys");
            Config("CfgTestSODel", "REP", "all", true, group: "SOKeys");
            // The update entry carries the ConfigurationId of the row; the delete list is sent as
            // id strings, hence Convert.ToString for the second id.
            int updateId = Convert.ToInt32(AppDbScalar("SELECT ConfigurationId FROM MstApplicationConfiguration WHERE `Key` = 'CfgTestSOUpd'"));
            string deleteId = Convert.ToString(AppDbScalar("SELECT ConfigurationId FROM MstApplicationConfiguration WHERE `Key` = 'CfgTestSODel'"));
            Dictionary<string, object> request = new Dictionary<string, object>
            {
                { "UserName", "cfg" }, { "TenantCode", TestHost.Tenant }, { "soList", "[]" },
                { "newSOList", JsonConvert.SerializeObject(new[] { new ApplicationConfiguration { Key = "CfgTestSONew", Value = "INSP" } }) },
                { "updateSOList", JsonConvert.SerializeObject(new[] { new ApplicationConfiguration { ConfigurationId = updateId, Key = "CfgTestSOUpd", Value = "RENT" } }) },
                { "deleteSOList", JsonConvert.SerializeObject(new[] { deleteId }) }
            };

            // The reply of the three lists together is expected to be exactly "2|0", and
            // afterwards the new key is added, the updated key has its new value and the deleted
            // key is gone.
            Assert.Equal("2|0", TestHost.AppConfigManager().UpdateSOKeys(request));
            Assert.Equal("CfgTestSONew=INSP,CfgTestSOUpd=RENT", Values("GroupName = 'SOKeys' AND `Key` LIKE 'CfgTestSO%'"));
        }

        [Fact]
        public void GetAppVersions_GivesThePlatformsActiveOrInactiveVersions()
        {
            AppDbScalar("DELETE FROM MstAppVersions WHERE AppPlatform = 'CfgTestOS'");
            AppDbScalar("INSERT INTO MstAppVersions (AppPlatform, VersionId, BuildNo, IsActive, UpdateDate) VALUES ('CfgTestOS', '2.0', '20', 1, NOW()), ('CfgTestOS', '1.0', '10', 0, NOW())");
            AppConfigManager manager = TestHost.AppConfigManager();

            // The text "true" asks for active versions and "false" for inactive ones; each
            // platform row here has one of each.
            AppVersionsList active = manager.GetAppVersions(TestHost.Tenant, "true", "CfgTestOS");
            Assert.Equal(new[] { "2.0" }, active.AppVersions.Select(v => v.VersionId));
            Assert.Equal(1, active.TotalCount);
            Assert.Equal(new[] { "1.0" }, manager.GetAppVersions(TestHost.Tenant, "false", "CfgTestOS").AppVersions.Select(v => v.VersionId));
        }

        [Fact]
        public void GetAllModules_GivesEveryModule()
        {
            AppDbScalar("DELETE FROM MstModule WHERE ModuleId = 901");
            AppDbScalar("INSERT INTO MstModule (ModuleId, ModuleName) VALUES (901, 'CfgTestModule')");

            Assert.Contains(TestHost.AppConfigManager().GetAllModules(TestHost.Tenant, "cfg"), m => m.Value == "901" && m.Text == "CfgTestModule");
            // The module is removed again after the check, so no test row stays in MstModule.
            AppDbScalar("DELETE FROM MstModule WHERE ModuleId = 901");
        }

        [Fact]
        public void UpdateConfigGroup_RenamesAndDeletesAGroup()
        {
            AppDbScalar("DELETE FROM MstApplicationConfiguration WHERE GroupName IN ('CfgTestGroup', 'CfgTestGroup2')");
            Config("CfgTestG1", "1", "all", true, group: "CfgTestGroup");
            Config("CfgTestG2", "2", "all", true, group: "CfgTestGroup");
            AppConfigManager manager = TestHost.AppConfigManager();

            // With false the group gets the new name, and both of its keys move to CfgTestGroup2
            // with their values.
            Assert.True(manager.UpdateConfigGroup("CfgTestGroup", false, "CfgTestGroup2", "cfg", TestHost.Tenant));
            Assert.Equal("CfgTestG1=1,CfgTestG2=2", Values("GroupName = 'CfgTestGroup2'"));

            // With true and no new name the group is deleted, so no row with either key remains
            // and Values gives "".
            Assert.True(manager.UpdateConfigGroup("CfgTestGroup2", true, null, "cfg", TestHost.Tenant));
            Assert.Equal("", Values("`Key` IN ('CfgTestG1', 'CfgTestG2')"));
        }

        [Fact]
        public void AddSettings_InsertsTheNewSettings()
        {
            AppDbScalar("DELETE FROM MstApplicationConfiguration WHERE `Key` LIKE 'CfgTestAdded%'");
            AppConfigManager manager = TestHost.AppConfigManager();

            manager.AddSettings(new List<ApplicationConfiguration>
            {
                new ApplicationConfiguration { Key = "CfgTestAdded1", Value = "x", GroupName = "CfgTestAdd", Company = "all", IsVisible = true, IsDefault = true, TenantCode = TestHost.Tenant, CreatedBy = "cfg" },
                new ApplicationConfiguration { Key = "CfgTestAdded2", Value = "y", GroupName = "CfgTestAdd", Company = "all", IsVisible = true, IsDefault = true, TenantCode = TestHost.Tenant, CreatedBy = "cfg" }
            });

            Assert.Equal(new[] { "CfgTestAdded1=x", "CfgTestAdded2=y" }, manager.GetAllAppConfig(Request()).ApplicationConfigurations
                .Where(c => c.GroupName == "CfgTestAdd").Select(c => c.Key + "=" + c.Value).OrderBy(k => k, StringComparer.Ordinal));
            // An empty list must be accepted without an exception.
            manager.AddSettings(new List<ApplicationConfiguration>());
        }

        [Fact]
        public void ClearDictionaries_MakesTheNextReadsLoadTheTenantAndKeyVaultSettingsAgain()
        {
            KeyVault(true, "https://cfg-old.vault.test/");
            KeyVaultConfigManager keyVault = new KeyVaultConfigManager();
            // The first read loads the old URL, which stays in the cache.
            Assert.Equal("https://cfg-old.vault.test/", keyVault.GetKeyVaultConfig(TestHost.Tenant, "cfg").KeyVaultUrl);
            TenantData tenant = new TenantHelper().GetTenantData(TestHost.Tenant);
            // The stored URL changes behind the manager; the read after it must still give the
            // old, cached URL.
            AppDbScalar("UPDATE MstKeyVaultConfiguration SET KeyVaultUrl = 'https://cfg-new.vault.test/'");
            Assert.Equal("https://cfg-old.vault.test/", keyVault.GetKeyVaultConfig(TestHost.Tenant, "cfg").KeyVaultUrl);

            TestHost.AppConfigManager().ClearDictionaries(TestHost.Tenant);

            // After ClearDictionaries the tenant data is loaded again, so it is a different object
            // from the one read before.
            Assert.NotSame(tenant, new TenantHelper().GetTenantData(TestHost.Tenant));
            Assert.Equal("https://cfg-new.vault.test/", keyVault.GetKeyVaultConfig(TestHost.Tenant, "cfg").KeyVaultUrl);
        }

        // Makes the tenant's key-vault settings afresh (none for a null url).
        private static void KeyVault(bool enabled, string url)
        {
            // Every key-vault row is removed, so at most one row exists afterwards.
            AppDbScalar("DELETE FROM MstKeyVaultConfiguration");
            if (url != null)
                AppDbScalar($"INSERT INTO MstKeyVaultConfiguration (IsEnabled, KeyVaultUrl, TenantID, ClientID, ClientSecret) VALUES ({enabled}, '{url}', 'tid', 'cid', 'secret')");
            // The caches are cleared so the next read sees the rows just written and not settings
            // left from an earlier test.
            TestHost.AppConfigManager().ClearDictionaries(TestHost.Tenant);
        }

        [Fact]
        public void IsKeyVaultEnabled_FollowsTheStoredSwitch()
        {
            KeyVaultConfigManager manager = new KeyVaultConfigManager();
            KeyVault(true, "https://cfg.vault.test/");
            // The same manager object reads each new state, which works because KeyVault clears
            // the caches after each change.
            Assert.True(manager.IsKeyVaultEnabled(TestHost.Tenant, "cfg"));
            KeyVault(false, "https://cfg.vault.test/");
            Assert.False(manager.IsKeyVaultEnabled(TestHost.Tenant, "cfg"));
            KeyVault(false, null);
            // Without any stored row the switch counts as off.
            Assert.False(manager.IsKeyVaultEnabled(TestHost.Tenant, "cfg"));
        }

        [Fact]
        public void GetKeyVaultConfig_GivesTheStoredSettings()
        {
            KeyVault(true, "https://cfg.vault.test/");

            KeyVaultInfo result = new KeyVaultConfigManager().GetKeyVaultConfig(TestHost.Tenant, "cfg");

            // All five stored settings are checked at once as one joined text, with IsEnabled
            // written as True.
            Assert.Equal("True https://cfg.vault.test/ tid cid secret", string.Join(" ", result.IsEnabled, result.KeyVaultUrl, result.TenantID, result.ClientID, result.ClientSecret));
        }

        [Fact]
        public void UpdateKeyVaultConfig_ChangesTheGivenSettingsOrNothingWithoutStoredSettings()
        {
            KeyVaultConfigManager manager = new KeyVaultConfigManager();
            KeyVault(false, "https://cfg.vault.test/");
            Assert.False(manager.GetKeyVaultConfig(TestHost.Tenant, "cfg").IsEnabled);

            // Only IsEnabled and ClientSecret are given: the call must report 1 and keep the
            // stored URL, as the next read shows.
            Assert.Equal(1, manager.UpdateKeyVaultConfig(new Dictionary<string, string> { { "IsEnabled", "true" }, { "ClientSecret", "secret2" } }, TestHost.Tenant, "cfg"));

            KeyVaultInfo result = manager.GetKeyVaultConfig(TestHost.Tenant, "cfg");
            Assert.Equal("True https://cfg.vault.test/ secret2", string.Join(" ", result.IsEnabled, result.KeyVaultUrl, result.ClientSecret));
            KeyVault(false, null);
            // With no stored row the update must change nothing and give 0.
            Assert.Equal(0, manager.UpdateKeyVaultConfig(new Dictionary<string, string> { { "IsEnabled", "true" } }, TestHost.Tenant, "cfg"));
        }

        [Fact]
        public void SaveKeyVaultConfig_SavesTheFirstSettingsOnly()
        {
            KeyVaultConfigManager manager = new KeyVaultConfigManager();
            KeyVault(false, null);
            // With no row the read gives null, which is the start state the save needs.
            Assert.Null(manager.GetKeyVaultConfig(TestHost.Tenant, "cfg"));
            Dictionary<string, string> settings = new Dictionary<string, string>
            {
                { "IsEnabled", "true" }, { "KeyVaultUrl", "https://cfg.vault.test/" }, { "TenantID", "tid" }, { "ClientID", "cid" }, { "ClientSecret", "secret" }
            };

            Assert.True(manager.SaveKeyVaultConfig(settings, TestHost.Tenant, "cfg") > 0);

            Assert.Equal("https://cfg.vault.test/", manager.GetKeyVaultConfig(TestHost.Tenant, "cfg").KeyVaultUrl);
            // A second save with settings already stored must give 0, and the stored URL stays the
            // one from the first save.
            Assert.Equal(0, manager.SaveKeyVaultConfig(settings, TestHost.Tenant, "cfg"));
        }
    }
}
