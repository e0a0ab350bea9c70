using eWarehouse.Master;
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
        }

        [Fact]
        public void TestConnection_IsTrueForAKnownTenantAndFalseForAnUnknownOne()
        {
            Assert.True(TestHost.UserManager().TestConnection(TestHost.Tenant));
            Assert.False(TestHost.UserManager().TestConnection("NO-SUCH-TENANT"));
        }
    }
}
