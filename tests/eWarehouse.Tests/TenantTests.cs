/*
 * Checks tenant resolution from the tenant settings file: TenantManager.ValidateTenant and
 * UserManager.TestConnection for the configured tenant, for an unknown code, and for a tenant
 * whose app database name does not exist.
 */
using System.IO;
using eWarehouse.Data.Common;
using eWarehouse.Master;
using Newtonsoft.Json.Linq;
using Xunit;

namespace eWarehouse.Tests
{
    public class TenantTests
    {
        [Fact]
        public void ValidateTenant_KnowsTheTenantsOfTheSettingsFile()
        {
            TenantManager manager = new TenantManager();
            Assert.True(manager.ValidateTenant(TestHost.Tenant));
            Assert.False(manager.ValidateTenant("NO-SUCH-TENANT"));
            // Clears the tenant from TenantHelper.Instance, so the lower-case lookup resolves
            // again and shows that tenant codes match regardless of case.
            TenantHelper.Instance.ClearUpdateTenant(TestHost.Tenant);
            Assert.True(manager.ValidateTenant(TestHost.Tenant.ToLowerInvariant()));
        }

        [Fact]
        public void TestConnection_IsTrueForAKnownTenantAndFalseForAnUnknownOneOrOneWhoseDatabaseIsMissing()
        {
            Assert.True(TestHost.UserManager().TestConnection(TestHost.Tenant));
            Assert.False(TestHost.UserManager().TestConnection("NO-SUCH-TENANT"));

            string settingsPath = TenantHelper.SettingsPath;
            JObject settings = TenantHelper.ReadSettings();
            // NODB reuses the test tenant's connection strings but points the app connection at a
            // database name that does not exist.
            settings["Tenants"]["NODB"] = new JObject { ["AppDbConnection"] = TestHost.Db.AppDbConnection.Replace("Database=ewarehouse", "Database=no_such_db"), ["ErpDbConnection"] = TestHost.Db.ErpDbConnection };
            // Points TenantHelper at a temporary copy, so the real settings file is never written.
            // The finally block restores the path and drops NODB from TenantHelper.Instance.
            TenantHelper.SettingsPath = Path.GetTempFileName();
            try
            {
                File.WriteAllText(TenantHelper.SettingsPath, settings.ToString());
                Assert.False(TestHost.UserManager().TestConnection("NODB"));
            }
            finally
            {
                File.Delete(TenantHelper.SettingsPath);
                TenantHelper.SettingsPath = settingsPath;
                TenantHelper.Instance.ClearUpdateTenant("NODB");
            }
        }
    }
}
