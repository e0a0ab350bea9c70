// The host's part, and no more: creates the managers with their repositories, a distributed cache and the
// default settings, starts the SMTP and ERP-integrator stand-ins on loopback and points the app-DB rows at them,
// then runs a few jobs in a row. Needs the databases of scripts/start-db.sh.
using eWarehouse.Data.Common;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using eWarehouse.Master;
using eWarehouse.Model.Application;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.Transaction;
using eWarehouse.StandIns;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using MySqlConnector;
using Newtonsoft.Json;

const string tenant = "DEMO";
TenantData tenantData = new TenantHelper().GetTenantData(tenant);
// The in-memory distributed cache lives only as long as the process and is handed to `UserManager`
// alone.
IDistributedCache cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));
IOptions<DefaultSetting> settings = Options.Create(new DefaultSetting { JwtKey = "example-jwt-key-of-the-ewarehouse-host", JwtIssuer = "eWarehouse", JwtExpireHours = "8" });

using SmtpSink smtp = new SmtpSink();
smtp.Start();
using IntegratorStandIn integrator = new IntegratorStandIn(tenantData.ErpDbConnection);
integrator.Start();
// Only the five keys named in WHERE are touched, in every company's rows. SMTPHost becomes
// loopback, SMTPPort becomes the sink's port (bound to @p0 as a string) and IsSSL becomes 'false'.
// The ELSE branch blanks SMTPUserName and SMTPPassword.
AppDb("UPDATE MstApplicationConfiguration SET Value = CASE `Key` WHEN 'SMTPHost' THEN '127.0.0.1' WHEN 'SMTPPort' THEN @p0 WHEN 'IsSSL' THEN 'false' ELSE '' END"
    + " WHERE `Key` IN ('SMTPHost', 'SMTPPort', 'IsSSL', 'SMTPUserName', 'SMTPPassword')", smtp.Port.ToString());
AppDb("DELETE FROM MstIntegratorUrl WHERE Company = '100'; INSERT INTO MstIntegratorUrl (Company, ServiceName, IntegratorType, URL) VALUES ('100', 'Common', 'BDE', @p0), ('100', 'Common', 'CYRANIA', @p0)", integrator.Url);

UserManager userManager = new UserManager(new GenericRepository<MstUser>(), new GenericRepository<MstRoleAuthorization>(), new GenericRepository<MstRoleMenu>(),
    new GenericRepository<MstEmployeeImage>(), new GenericRepository<MstApplicationConfiguration>(), new GenericRepository<MstRole>(),
    new GenericRepository<MstIntroduction>(), new GenericRepository<MstEnumData>(), cache);
ComServCentrManager comServCentrManager = new ComServCentrManager(new GenericRepository<MstCompanyAndServiceCenterDetail>(), new GenericRepository<MstEnumData>());
PurchaseReceivingManager receivingManager = new PurchaseReceivingManager();

Console.WriteLine($"ValidateTenant({tenant}): {new TenantManager().ValidateTenant(tenant)}");

// Add a user mapped to two service centres of company 100; the account-created mail goes to the SMTP stand-in.
AppDb("DELETE c FROM MstCompanyAndServiceCenterDetail c JOIN MstUser u ON u.UserId = c.UserId WHERE u.UserName = 'example.user'; DELETE FROM MstUser WHERE UserName = 'example.user'");
// If no role has this name, `ExecuteScalar` returns null and `Convert.ToInt32(null)` gives 0, so
// the user is added with RoleId 0.
int roleId = Convert.ToInt32(AppDb("SELECT RoleId FROM MstRole WHERE RoleName = 'Warehouse Operator'"));
// `UserData` and `LstObject` travel as JSON strings inside the dictionary, and the flags are the
// strings "false" rather than booleans.
UserDetails added = userManager.Add(new Dictionary<string, dynamic>
{
    ["UserData"] = JsonConvert.SerializeObject(new UserDetails
    {
        TenantCode = tenant, UserName = "example.user", EmployeeCode = "EX001", EmployeeName = "Example User", Email = "example.user@example.test", RoleId = roleId,
        Culture = "en-US", TimeZone = "UTC", EditionId = 1, IsActive = true, MobileView = true, EmpCompany = "100", DefaultCompany = "100", DefaultServCenter = "W01", CreatedBy = "example"
    }),
    ["CallBackUrl"] = "http://web.example/SetPassword",
    ["IsAD"] = "false",
    ["IsAzureAD"] = "false",
    ["Shift"] = "A",
    ["LstObject"] = JsonConvert.SerializeObject(new[] { new CompanyServiceCentre { Company = "100", ServiceCenter = "W01" }, new CompanyServiceCentre { Company = "100", ServiceCenter = "W02" } }),
    ["SAMAccountName"] = "",
    ["UPNUserName"] = ""
});
// If no mail was captured, the subject prints empty and the recipient list falls back to an empty
// list.
Console.WriteLine($"Added user {added.UserName} (id {added.UserId}); mail '{smtp.Messages.LastOrDefault()?.Subject}' sent to {string.Join(",", smtp.Messages.LastOrDefault()?.To ?? new List<string>())}");

// Set the password, as the reset link's page does, then sign in on the web.
userManager.UpdateNewPassword(new Dictionary<string, string> { ["TenantCode"] = tenant, ["UserId"] = added.UserId.ToString(), ["NewPassword"] = "Example#1" });
// The settings carry the JWT key, issuer and expiry, so the token length printed below depends on
// them.
User user = userManager.ValidateUser(new Login { UserName = "example.user", Password = "Example#1", TenantCode = tenant }, settings);
Console.WriteLine($"Signed in: {user.UserName}, role {user.RoleName}, default {user.DefaultCompany}/{user.DefaultServCenter} ({user.DefaultServCenterDesc}), JWT of {user.JwtToken.Length} characters");

// The user's companies and service centres.
Dictionary<string, string> userRequest = new Dictionary<string, string> { ["UserId"] = user.UserId.ToString(), ["TenantCode"] = tenant };
Console.WriteLine("Companies: " + string.Join(", ", comServCentrManager.GetCompanyByUser(userRequest).Select(c => c.CompanyId)));
// The same request dictionary is reused; `Company` is added only after the companies call, for the
// service-centre lookup.
userRequest["Company"] = "100";
Console.WriteLine("Service centres: " + string.Join(", ", comServCentrManager.GetServiceCentersByUser(userRequest).Select(w => $"{w.WareHouse} {w.WareHouseDesc}")));

// Search parts for receiving on purchase order PO-1001, and confirm a receipt of one of them.
List<PartCode> parts = receivingManager.getPartCodes("", "W01", "100", "PO-1001", tenant);
Console.WriteLine("Parts to receive on PO-1001: " + string.Join(", ", parts.Select(p => $"{p.Part} ({p.Description})")));
// `parts[0]` throws if the search found no part on PO-1001. Two units of that part are received
// into bin A-01-01, with FinalReceipt left "false".
ConfirmReceiptLinesRespons receipt = receivingManager.ConfirmReceiptLines(new ConfirmReceiptLinesRequest
{
    ApplicationData = new ApplicationData { TenantCode = tenant, Culture = "en-US", UserId = user.UserId.ToString(), TransactionTypeId = "1" },
    TransactionData = new TransactionData { Warehouse = "W01", PartsCount = 1 },
    CompanyNo = 100,
    ApplicationUser = user.UserName,
    BCIReceipt = new ReceiptLinesRoot { ReceiptLines = new List<ReceiptLinesReq> { new ReceiptLinesReq { OrderNo = "PO-1001", Part = parts[0].Part, BinLocation = "A-01-01", ReceiptQty = 2, FinalReceipt = "false" } } }
});
Console.WriteLine($"Receipt confirmed as transaction {receipt.TransactionOrderNo}");

// The user's receipt history of today.
List<TransactionHistory> history = new TransactionsManager().GetTransactionsHistory(new Dictionary<string, string>
{
    ["UserId"] = user.UserId.ToString(), ["TenantCode"] = tenant, ["Company"] = "100", ["Warehouse"] = "W01", ["TransactionTypeId"] = "1",
    ["PageIndex"] = "1", ["PageSize"] = "10", ["FromDate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["ToDate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["FilterValue"] = ""
});
// From and To are both today's local date, so only today's receipts, at most 10 (page 1), are
// listed.
foreach (TransactionHistory item in history)
    Console.WriteLine($"History: {item.TransactionOrderNo} {item.TransactionStatus} {item.TransactionDate:yyyy-MM-dd HH:mm}");

// Runs one SQL text against the tenant's app database on a fresh connection. It returns the first
// column of the first row, or null when the statements produce no rows.
object AppDb(string sql, params string[] values)
{
    using MySqlConnection connection = new MySqlConnection(tenantData.AppDbConnection);
    connection.Open();
    using MySqlCommand command = new MySqlCommand(sql, connection);
    // Values bind by position: values[0] is @p0, values[1] is @p1, and so on.
    for (int i = 0; i < values.Length; i++)
        command.Parameters.AddWithValue("@p" + i, values[i]);
    return command.ExecuteScalar();
}
