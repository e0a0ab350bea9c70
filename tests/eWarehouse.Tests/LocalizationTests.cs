/*
 * Tests of LocalizationManager and LocalizationMgr over MstLocalization, where each resource key
 * holds one value per culture column. SaveKeys rewrites a test's keys from scratch through Save,
 * so each test starts from known en-US and sv-SE values. UpdateKeys drives UpdateLangaugeKeys with
 * JSON lists of new, changed and deleted keys, and Local reads a key back through GetLocals.
 * Values are positional: ResourceValueList follows the column order of GetColumns, with en-US
 * first and sv-SE second. Save and UpdateLangaugeKeys report their counts as
 * "inserted|updated|deleted".
 */
using System.Collections.Generic;
using System.Linq;
using eWarehouse.Common;
using eWarehouse.Master;
using eWarehouse.Model.Common;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using Xunit;
using static eWarehouse.Tests.TestHost;

namespace eWarehouse.Tests
{
    public class LocalizationTests
    {
        /// <summary>
        /// Culture used only by the add-language test, which drops its column and culture row
        /// before and after it runs.
        /// </summary>
        private const string TestCulture = "xx-TS";

        // Makes the keys (en-US, sv-SE values) afresh; returns "inserted|updated|deleted".
        private static string SaveKeys(params (string Key, string En, string Sv, int Mobile)[] keys)
        {
            // Deleting the keys first makes Save insert all of them, so the result is "n|0|0".
            // Quotes are doubled so that keys containing an apostrophe still form valid SQL.
            AppDbScalar("DELETE FROM MstLocalization WHERE ResourceKey IN ('" + string.Join("','", keys.Select(k => k.Key.Replace("'", "''"))) + "')");
            // En comes before Sv to match the first two language columns.
            List<Localization> data = keys.Select(k => new Localization { ResourceKey = k.Key, ResourceValueList = new List<string> { k.En, k.Sv }, IsForMobileWeb = k.Mobile }).ToList();
            return new LocalizationManager().Save(new Dictionary<string, object> { ["InsertedBy"] = "loctest", ["TenantCode"] = TestHost.Tenant, ["LanguageData"] = JsonConvert.SerializeObject(data) });
        }

        private static string UpdateKeys(List<Localization> newList, List<Localization> updateList, List<string> deleteList)
        {
            return new LocalizationManager().UpdateLangaugeKeys(new Dictionary<string, object>
            {
                ["UserName"] = "loctest", ["TenantCode"] = TestHost.Tenant, ["NewLangList"] = JsonConvert.SerializeObject(newList),
                ["UpdateLangList"] = JsonConvert.SerializeObject(updateList), ["DeleteLangList"] = JsonConvert.SerializeObject(deleteList)
            });
        }

        private static Localization Local(string key)
        {
            // Returns null when the key is absent, which the delete test relies on.
            return new LocalizationManager().GetLocals(Db).SingleOrDefault(l => l.ResourceKey == key);
        }

        [Fact]
        public void GetLocalization_GivesTheCultureValues_EnUsForAnUnknownCultureOrAnEmptyValue()
        {
            // loctest_get_b has an empty Swedish value, so its sv-SE lookup below falls back to
            // the en-US "Pear".
            SaveKeys(("loctest_get_a", "Apple", "Äpple", 0), ("loctest_get_b", "Pear", "", 0));
            LocalizationManager manager = new LocalizationManager();

            List<Localization> swedish = manager.GetLocalization("sv-SE", TestHost.Tenant);
            Assert.Equal("Äpple", swedish.Single(l => l.ResourceKey == "loctest_get_a").ResourceValue);
            Assert.Equal("Pear", swedish.Single(l => l.ResourceKey == "loctest_get_b").ResourceValue);
            // An unknown culture falls back to the en-US values.
            Assert.Equal("Apple", manager.GetLocalization("zz-ZZ", TestHost.Tenant).Single(l => l.ResourceKey == "loctest_get_a").ResourceValue);

            LocalizationMgr localizationMgr = new LocalizationMgr();
            Assert.Equal("Äpple", localizationMgr.GetLocalizationForKey("loctest_get_a", "sv-SE", TestHost.Tenant));
            // A key that does not exist comes back as the key itself.
            Assert.Equal("loctest_no_such_key", localizationMgr.GetLocalizationForKey("loctest_no_such_key", "sv-SE", TestHost.Tenant));
        }

        [Fact]
        public void GetLocalizationData_GivesTheKeysChangedSinceTheLastSync()
        {
            SaveKeys(("loctest_sync_old", "Old", "Gammal", 1), ("loctest_sync_new", "New", "Ny", 1));
            // Both keys are created before the sync date of 2020-03-01, but only loctest_sync_new
            // is modified after it, so only that key counts as changed. The backslashes make the
            // underscores in LIKE literal.
            AppDbScalar("UPDATE MstLocalization SET CreatedOn = '2020-01-01' WHERE ResourceKey LIKE 'loctest\\_sync\\_%'");
            AppDbScalar("UPDATE MstLocalization SET ModifiedOn = '2020-06-01' WHERE ResourceKey = 'loctest_sync_new'");

            List<Localization> data = new LocalizationManager().GetLocalizationData(new Dictionary<string, string>
            {
                ["TenantCode"] = TestHost.Tenant, ["LanguageCode"] = "sv-SE", ["LastSyncDate"] = "2020-03-01 00:00:00"
            });

            Assert.DoesNotContain(data, l => l.ResourceKey == "loctest_sync_old");
            Localization changed = data.Single(l => l.ResourceKey == "loctest_sync_new");
            Assert.Equal("Ny", changed.ResourceValue);
            Assert.Equal(new System.DateTime(2020, 6, 1), changed.ModifiedOn);
        }

        [Fact]
        public void GetLocalizationColumns_GivesTheLanguageColumnsInOrder()
        {
            List<SelectListItem> columns = new LocalizationManager().GetLocalizationColumns(TestHost.Tenant);
            // en-US and sv-SE come first, and the non-language columns of the table are not
            // listed.
            Assert.Equal(new[] { "en-US", "sv-SE" }, columns.Take(2).Select(c => c.Value));
            Assert.DoesNotContain(columns, c => c.Text == "ResourceKey" || c.Text == "IsForMobileWeb" || c.Text == "CreatedOn");
        }

        [Fact]
        public void GetColumns_GivesTheColumnsTheValuesOfGetLocalsFollow()
        {
            SaveKeys(("loctest_cols", "Box", "Låda", 0));
            List<SelectListItem> columns = new LocalizationManager().GetColumns(Db);
            List<string> values = Local("loctest_cols").ResourceValueList;
            // The value list has one entry per column, so a column's index also finds its value.
            Assert.Equal(columns.Count, values.Count);
            Assert.Equal("Låda", values[columns.FindIndex(c => c.Value == "sv-SE")]);
        }

        [Fact]
        public void UpdateLangaugeKeys_InsertsAndUpdatesKeys_KeepingTheMobileFlag()
        {
            SaveKeys(("loctest_upd_old", "Cart", "Vagn", 1));
            // The doubled quote matches the key "loctest_upd_it's", so the update below inserts it
            // as new.
            AppDbScalar("DELETE FROM MstLocalization WHERE ResourceKey = 'loctest_upd_it''s'");

            string counts = UpdateKeys(
                new List<Localization> { new Localization { ResourceKey = "loctest_upd_it's", ResourceValueList = new List<string> { "It's", "Det är" } } },
                new List<Localization> { new Localization { ResourceKey = "loctest_upd_old", ResourceValueList = new List<string> { "Trolley, big", "" } } },
                new List<string>());

            // One key inserted, one updated, none deleted.
            Assert.Equal("1|1|0", counts);
            Localization quoted = Local("loctest_upd_it's");
            Assert.Equal(new[] { "It's", "Det är" }, quoted.ResourceValueList.Take(2));
            Localization edited = Local("loctest_upd_old");
            // The comma in "Trolley, big" is removed on update, and the empty Swedish value stays
            // empty.
            Assert.Equal(new[] { "Trolley big", "" }, edited.ResourceValueList.Take(2));
            // The update item sets no IsForMobileWeb, yet the stored 1 is kept.
            Assert.Equal(1, edited.IsForMobileWeb);
        }

        [Fact]
        public void UpdateLangaugeKeys_DeletesTheListedKeys()
        {
            SaveKeys(("loctest_del_a", "A", "A", 0), ("loctest_del_b", "B", "B", 0));
            AppDbScalar("DELETE FROM MstLocalization WHERE ResourceKey = 'loctest_del_new'");

            string counts = UpdateKeys(
                new List<Localization> { new Localization { ResourceKey = "loctest_del_new", ResourceValueList = new List<string> { "N", "N" } } },
                new List<Localization>(), new List<string> { "loctest_del_a", "loctest_del_b" });

            // One insert, no updates, and both listed keys deleted.
            Assert.Equal("1|0|2", counts);
            Assert.Null(Local("loctest_del_a"));
            Assert.Null(Local("loctest_del_b"));
            Assert.NotNull(Local("loctest_del_new"));
        }

        [Fact]
        public void Save_InsertsNewKeysAndUpdatesKnownOnes()
        {
            // Both keys are new, so two are inserted.
            Assert.Equal("2|0|0", SaveKeys(("loctest_save_a", "Shelf", "Hylla", 1), ("loctest_save_b", "Bin", "Fack", 0)));

            List<Localization> again = new List<Localization>
            {
                new Localization { ResourceKey = "loctest_save_a", ResourceValueList = new List<string> { "Rack, tall", "Ställ" }, IsForMobileWeb = 1 }
            };
            string counts = new LocalizationManager().Save(new Dictionary<string, object> { ["InsertedBy"] = "loctest", ["TenantCode"] = TestHost.Tenant, ["LanguageData"] = JsonConvert.SerializeObject(again) });

            // Saving a key that already exists counts as an update, not an insert.
            Assert.Equal("0|1|0", counts);
            Localization saved = Local("loctest_save_a");
            // A comma in a value must not shift the values into the next language column.
            Assert.Equal(new[] { "Rack tall", "Ställ" }, saved.ResourceValueList.Take(2));
            Assert.Equal(1, saved.IsForMobileWeb);
        }

        [Fact]
        public void GetLocalMasterData_GivesTheCompanysErpLanguagesWithColumnsAndKeys()
        {
            SaveKeys(("loctest_master", "Dock", "Kaj", 0));
            MultiLanguage data = new LocalizationManager().GetLocalMasterData("100", TestHost.Tenant);

            // Company 100's ERP languages are listed as "Name (CODE)" texts, with the bare code as
            // the value.
            Assert.Equal(new[] { "English (EN)", "German (DE)", "Swedish (SV)" }, data.ERPLanguageList.Select(l => l.Text));
            Assert.Equal("SV", data.ERPLanguageList[2].Value);
            Assert.Contains(data.LangColumns, c => c.Value == "sv-SE");
            Assert.Contains(data.Locals, l => l.ResourceKey == "loctest_master");
        }

        [Fact]
        public void GetAllLocalData_GivesColumnsAndKeysSortedWithoutErpLanguages()
        {
            SaveKeys(("loctest_all_b", "Two", "Två", 0), ("loctest_all_a", "One", "Ett", 1));
            MultiLanguage data = new LocalizationManager().GetAllLocalData(TestHost.Tenant);

            // This variant returns no ERP languages, only columns and keys.
            Assert.Empty(data.ERPLanguageList);
            Assert.Equal("en-US", data.LangColumns[0].Value);
            List<Localization> mine = data.Locals.Where(l => l.ResourceKey.StartsWith("loctest_all_")).ToList();
            // Saved b before a, yet returned in ascending key order.
            Assert.Equal(new[] { "loctest_all_a", "loctest_all_b" }, mine.Select(l => l.ResourceKey));
            Assert.Equal(1, mine[0].IsForMobileWeb);
        }

        [Fact]
        public void AddNewLangauge_AddsTheCultureAndItsColumn_AndRefusesItTwice()
        {
            // Drops any leftover column and culture so reruns start clean. The backticks quote the
            // column name because it contains a hyphen.
            AppDbScalar("ALTER TABLE MstLocalization DROP COLUMN IF EXISTS `" + TestCulture + "`; DELETE FROM MstCulture WHERE CultureCode = '" + TestCulture + "'");
            try
            {
                SaveKeys(("loctest_lang", "Gate", "Grind", 0));
                LocalizationManager manager = new LocalizationManager();

                // The first call adds the culture and returns 1; a repeated call returns 2.
                Assert.Equal(1, manager.AddNewLangauge("TS", "ts", TestCulture, "Test language", "loctest", TestHost.Tenant));
                Assert.Equal(2, manager.AddNewLangauge("TS", "ts", TestCulture, "Test language", "loctest", TestHost.Tenant));

                List<SelectListItem> columns = manager.GetColumns(Db);
                // The new culture's column is placed right after sv-SE.
                Assert.Equal(columns.FindIndex(c => c.Value == "sv-SE") + 1, columns.FindIndex(c => c.Value == TestCulture));
                // For an existing key the new culture gives "Gate", the en-US value.
                Assert.Equal("Gate", manager.GetLocalization(TestCulture, TestHost.Tenant).Single(l => l.ResourceKey == "loctest_lang").ResourceValue);

                // The value list must cover every column in order, so it is built from the
                // columns, putting "Tor" only at the new culture's position.
                UpdateKeys(new List<Localization>(),
                    new List<Localization> { new Localization { ResourceKey = "loctest_lang", ResourceValueList = columns.Select(c => c.Value == TestCulture ? "Tor" : "Gate").ToList() } },
                    new List<string>());
                Assert.Equal("Tor", manager.GetLocalization(TestCulture, TestHost.Tenant).Single(l => l.ResourceKey == "loctest_lang").ResourceValue);
            }
            finally
            {
                // Cleanup in finally means a failed assertion does not leave the extra column
                // behind for later tests.
                AppDbScalar("ALTER TABLE MstLocalization DROP COLUMN IF EXISTS `" + TestCulture + "`; DELETE FROM MstCulture WHERE CultureCode = '" + TestCulture + "'");
            }
        }
    }
}
