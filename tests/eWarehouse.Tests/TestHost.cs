using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Master;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.StandIns;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using MySqlConnector;

namespace eWarehouse.Tests
{
    // Does the host's part: creates the managers with their repositories, a distributed cache and the default settings.
    public static class TestHost
    {
        public const string Tenant = "DEMO";

        public static readonly IDistributedCache Cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));

        public static readonly IOptions<DefaultSetting> Settings = Options.Create(new DefaultSetting { JwtKey = "test-jwt-key-of-the-ewarehouse-tests", JwtIssuer = "eWarehouse", JwtExpireHours = "8" });

        public static UserManager UserManager(IDistributedCache cache = null)
        {
            return new UserManager(new GenericRepository<MstUser>(), new GenericRepository<MstRoleAuthorization>(), new GenericRepository<MstRoleMenu>(),
                new GenericRepository<MstEmployeeImage>(), new GenericRepository<MstApplicationConfiguration>(), new GenericRepository<MstRole>(),
                new GenericRepository<MstIntroduction>(), new GenericRepository<MstEnumData>(), cache ?? Cache);
        }

        public static EmployeeImageManager EmployeeImageManager()
        {
            return new EmployeeImageManager(new GenericRepository<MstEmployeeImage>(), new GenericRepository<MstUser>());
        }

        private static SmtpSink smtp;

        // The SMTP stand-in, started once per run; the mail settings (SMTPHost, SMTPPort, ...) point at it.
        public static SmtpSink Smtp()
        {
            if (smtp == null)
            {
                smtp = new SmtpSink();
                smtp.Start();
                using (MySqlConnection connection = new MySqlConnection(new TenantHelper().GetTenantData(Tenant).AppDbConnection))
                {
                    connection.Open();
                    MySqlCommand command = new MySqlCommand("UPDATE MstApplicationConfiguration SET Value = CASE `Key` WHEN 'SMTPHost' THEN '127.0.0.1' WHEN 'SMTPPort' THEN @p"
                        + " WHEN 'IsSSL' THEN 'false' ELSE '' END WHERE `Key` IN ('SMTPHost', 'SMTPPort', 'IsSSL', 'SMTPUserName', 'SMTPPassword')", connection);
                    command.Parameters.AddWithValue("@p", smtp.Port.ToString());
                    command.ExecuteNonQuery();
                }
            }
            return smtp;
        }

        public static AppConfigManager AppConfigManager()
        {
            return new AppConfigManager(new GenericRepository<MstApplicationConfiguration>(), new GenericRepository<MstIntroduction>(),
                new GenericRepository<MstEnumData>(), new GenericRepository<MstAppVersions>());
        }

        public static RoleManager RoleManager()
        {
            return new RoleManager(new GenericRepository<MstRole>());
        }

        public static RoleAuthorizationManager RoleAuthorizationManager()
        {
            return new RoleAuthorizationManager(new GenericRepository<MstRoleAuthorization>(), new GenericRepository<MstRoleMenu>(), new GenericRepository<MstRole>());
        }

        public static ComServCentrManager ComServCentrManager()
        {
            return new ComServCentrManager(new GenericRepository<MstCompanyAndServiceCenterDetail>(), new GenericRepository<MstEnumData>());
        }

        public static PurchaseReceivingManager PurchaseReceivingManager()
        {
            return new PurchaseReceivingManager();
        }

        public static BranchTransferReceiptManager BranchTransferReceiptManager()
        {
            return new BranchTransferReceiptManager();
        }

        public static ShipmentManager ShipmentManager()
        {
            return new ShipmentManager();
        }

        public static LocationTransferManager LocationTransferManager()
        {
            return new LocationTransferManager();
        }

        public static BranchTransferIssueManager BranchTransferIssueManager()
        {
            return new BranchTransferIssueManager();
        }

        public static CycleCountManager CycleCountManager()
        {
            return new CycleCountManager();
        }

        public static TransactionsManager TransactionsManager()
        {
            return new TransactionsManager();
        }

        private static IntegratorStandIn integrator;

        // The ERP integrator stand-in, started once per run; the BDE and CYRANIA URL rows of companies 100 and 200 point at it.
        public static IntegratorStandIn Integrator()
        {
            if (integrator == null)
            {
                TenantData tenant = new TenantHelper().GetTenantData(Tenant);
                integrator = new IntegratorStandIn(tenant.ErpDbConnection);
                integrator.Start();
                using (MySqlConnection connection = new MySqlConnection(tenant.AppDbConnection))
                {
                    connection.Open();
                    MySqlCommand command = new MySqlCommand("DELETE FROM MstIntegratorUrl WHERE Company IN ('100', '200') AND ServiceName = 'Common';"
                        + " INSERT INTO MstIntegratorUrl (Company, ServiceName, IntegratorType, URL) VALUES ('100', 'Common', 'BDE', @u), ('100', 'Common', 'CYRANIA', @u),"
                        + " ('200', 'Common', 'BDE', @u), ('200', 'Common', 'CYRANIA', @u)", connection);
                    command.Parameters.AddWithValue("@u", integrator.Url);
                    command.ExecuteNonQuery();
                }
            }
            return integrator;
        }

        public static DeactivateServiceCenterManager DeactivateServiceCenterManager()
        {
            return new DeactivateServiceCenterManager(new GenericRepository<MstUser>(), new GenericRepository<MstCompanyAndServiceCenterDetail>(), new GenericRepository<MstEmployeeImage>(),
                new GenericRepository<TrnNotifSetup>(), new GenericRepository<TrnNotifSetupAdvanced>(), new GenericRepository<TrnNotifTemplateSetup>());
        }

        public static NotificationSetUpManager NotificationSetUpManager()
        {
            return new NotificationSetUpManager(new GenericRepository<TrnNotifSetup>(), new GenericRepository<TrnNotifSetupAdvanced>(), new GenericRepository<MstFunctionalPointSendToMapping>());
        }

        public static TemplateSetUpManager TemplateSetUpManager()
        {
            return new TemplateSetUpManager(new GenericRepository<TrnNotifTemplateSetup>(), new GenericRepository<MstFunctionalPointSendToMapping>(), new GenericRepository<MstEnumData>());
        }
    }
}
