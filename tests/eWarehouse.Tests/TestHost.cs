/*
 * Builds the objects the tests need outside the application host: the managers with fresh
 * GenericRepository instances, a shared in-memory distributed cache, default JWT settings, and the
 * test tenant's connection strings. Query and AppDbScalar each open their own MySQL connection and
 * bind values by position as @p0, @p1 and so on, which lets tests seed and inspect rows directly.
 * WaitForOutcome polls the ERP database for the outcome of a posted transaction. Smtp and
 * Integrator start their listeners lazily and, on first use, rewrite configuration rows so the
 * code under test sends to them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Master;
using eWarehouse.Model.Application;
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

        /// <summary>
        /// Shared by every manager created without its own cache, so cached entries last across
        /// tests for the whole run.
        /// </summary>
        public static readonly IDistributedCache Cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));

        /// <summary>
        /// JwtKey is used together with the tenant code as the token signing key, as the JWT test
        /// validates.
        /// </summary>
        public static readonly IOptions<DefaultSetting> Settings = Options.Create(new DefaultSetting { JwtKey = "test-jwt-key-of-the-ewarehouse-tests", JwtIssuer = "eWarehouse", JwtExpireHours = "8" });

        /// <summary>
        /// Connection strings are resolved once, when the class is first used.
        /// </summary>
        public static readonly TenantData Db = new TenantHelper().GetTenantData(Tenant);

        // Runs the SQL (values bound as @p0, @p1, ...) and gives its first result set.
        public static DataTable Query(string connectionString, string sql, params object[] values)
        {
            // Each call opens and disposes its own connection. DataTable.Load reads the whole
            // result set before the reader and connection close.
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                using (MySqlDataReader reader = Command(connection, sql, values).ExecuteReader())
                {
                    DataTable table = new DataTable();
                    table.Load(reader);
                    return table;
                }
            }
        }

        // Runs the SQL on the app DB (values bound as @p0, @p1, ...) and gives the first value it reads.
        public static object AppDbScalar(string sql, params object[] values)
        {
            using (MySqlConnection connection = new MySqlConnection(Db.AppDbConnection))
            {
                connection.Open();
                // With several statements, ExecuteScalar gives the first column of the first row
                // of the first result set, so in "DELETE ...; SELECT ..." the SELECT's value comes
                // back. It returns null when there is no row and DBNull when the value is NULL.
                return Command(connection, sql, values).ExecuteScalar();
            }
        }

        private static MySqlCommand Command(MySqlConnection connection, string sql, object[] values)
        {
            MySqlCommand command = new MySqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i]);
            return command;
        }

        // A user made afresh (without service centres); gives its id.
        public static int NewUser(string name, int roleId = 0)
        {
            // Service-centre rows are deleted before the user, through the name join, for the same
            // reason as in the sign-in helpers.
            AppDbScalar("DELETE c FROM MstCompanyAndServiceCenterDetail c JOIN MstUser u ON u.UserId = c.UserId WHERE u.UserName = @p0; DELETE FROM MstUser WHERE UserName = @p0", name);
            return Convert.ToInt32(AppDbScalar("INSERT INTO MstUser (UserName, RoleId, EditionID, Culture, TimeZone) VALUES (@p0, @p1, 1, 'en-US', 'UTC'); SELECT LAST_INSERT_ID()", name, roleId));
        }

        // A request with the tenant and the given name/value pairs.
        public static Dictionary<string, string> Request(params (string Key, string Value)[] items)
        {
            // TenantCode is set first, so an item with the key TenantCode overrides it.
            Dictionary<string, string> request = new Dictionary<string, string> { ["TenantCode"] = Tenant };
            foreach ((string key, string value) in items)
                request[key] = value;
            return request;
        }

        public static ApplicationData AppData(int userId, int transactionTypeId)
        {
            // Ids travel as strings in ApplicationData.
            return new ApplicationData { TenantCode = Tenant, Culture = "en-US", UserId = userId.ToString(), TransactionTypeId = transactionTypeId.ToString() };
        }

        public static TransactionData TxData(int partsCount)
        {
            return new TransactionData { Warehouse = "W01", PartsCount = partsCount };
        }

        public static DataRow TransactionRow(string transactionOrderNo)
        {
            return Query(Db.AppDbConnection, "SELECT * FROM TrnTransaction WHERE TransactionOrderNo = @p0", transactionOrderNo).Rows[0];
        }

        // The integrator's record of a posted transaction, waited for (the post is fire-and-forget) with all its failed lines:
        // the transaction row and its failed lines.
        public static (DataRow Outcome, DataTable Failed) WaitForOutcome(string transactionOrderNo)
        {
            // Up to 50 polls, 100 ms apart, wait about five seconds in all. The row alone is not
            // enough: the failed lines can still be arriving, so the loop waits until their count
            // equals FailureCount. For example, FailureCount 2 with one line recorded keeps the
            // loop polling.
            for (int i = 0; i < 50; i++)
            {
                DataTable outcome = Query(Db.ErpDbConnection, "SELECT * FROM IntegratorTransaction WHERE TransactionOrderNo = @p0", transactionOrderNo);
                DataTable failed = Query(Db.ErpDbConnection, "SELECT Part, ErrrorMessage FROM IntegratorFailedLine WHERE TransactionOrderNo = @p0 ORDER BY FailedLineId", transactionOrderNo);
                if (outcome.Rows.Count > 0 && outcome.Rows[0].Field<int>("FailureCount") == failed.Rows.Count)
                    return (outcome.Rows[0], failed);
                Thread.Sleep(100);
            }
            // Reached only when no poll saw a matching row and failed-line count.
            throw new TimeoutException("The integrator recorded nothing for " + transactionOrderNo);
        }

        // Transaction type, warehouse, success and failure count of the integrator's record.
        public static (int, string, int, int) Summary(DataRow outcome)
        {
            // Field<int> throws on a NULL column, so each of these columns must be filled in the
            // integrator's row.
            return (outcome.Field<int>("TransactionTypeId"), outcome.Field<string>("Warehouse"), outcome.Field<int>("SuccessCount"), outcome.Field<int>("FailureCount"));
        }

        public static UserManager UserManager(IDistributedCache cache = null)
        {
            // Each call gets new repositories. Without a cache argument the manager shares Cache,
            // so entries cached through one manager are seen by the next.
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
            // Only the first call starts the SMTP sink and rewrites the mail settings; later calls
            // return the same instance.
            if (smtp == null)
            {
                smtp = new SmtpSink();
                smtp.Start();
                // The UPDATE has no Company filter, so the mail rows of every company point at the
                // sink. The ELSE branch blanks SMTPUserName and SMTPPassword.
                AppDbScalar("UPDATE MstApplicationConfiguration SET Value = CASE `Key` WHEN 'SMTPHost' THEN '127.0.0.1' WHEN 'SMTPPort' THEN @p0"
                    + " WHEN 'IsSSL' THEN 'false' ELSE '' END WHERE `Key` IN ('SMTPHost', 'SMTPPort', 'IsSSL', 'SMTPUserName', 'SMTPPassword')", smtp.Port.ToString());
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
            // Only the first call starts the integrator and rewrites its URL rows; later calls
            // return the same instance.
            if (integrator == null)
            {
                integrator = new IntegratorStandIn(Db.ErpDbConnection);
                integrator.Start();
                // Replaces the 'Common' URL rows of companies 100 and 200, so both integrator
                // types of both companies post to this one URL.
                AppDbScalar("DELETE FROM MstIntegratorUrl WHERE Company IN ('100', '200') AND ServiceName = 'Common';"
                    + " INSERT INTO MstIntegratorUrl (Company, ServiceName, IntegratorType, URL) VALUES ('100', 'Common', 'BDE', @p0), ('100', 'Common', 'CYRANIA', @p0),"
                    + " ('200', 'Common', 'BDE', @p0), ('200', 'Common', 'CYRANIA', @p0)", integrator.Url);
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
