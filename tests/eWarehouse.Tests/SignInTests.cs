/*
 * Runs UserManager's sign-in paths against the test tenant's app and ERP databases: web and app
 * logins, API-client authentication, JWT issuing, session bookkeeping, intro and device flags,
 * login-page settings, configuration and module lookups, profile images, and EmployeeImageManager
 * uploads. The private helpers Role, User and CompanyConfig first delete any rows left under the
 * same name or company and then insert fresh ones, so each test can rerun over data from an
 * earlier run. Tests that change rows other tests also read, such as global configuration, ERP
 * warehouses, Azure setups and modules, put them back in finally blocks. Tests that take no cache
 * argument share TestHost's cache.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text;
using eWarehouse.Common;
using eWarehouse.Master;
using eWarehouse.Model.Master;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using Xunit;
using static eWarehouse.Tests.TestHost;

namespace eWarehouse.Tests
{
    // Sign-in, sessions and profile. Users, roles and clients are named "signin-..."; ERP company 9301 (service centre S93)
    // and app companies 9301 / 9302 are used by these tests only.
    public class SignInTests
    {
        /// <summary>
        /// Short alias for the tenant code that every Login, request and manager call below passes.
        /// </summary>
        private const string T = TestHost.Tenant;

        // A role that may view the given role menus (see 10_users.sql: 21 PurchaseReceiving, 22 CycleCount, 23 Shipment ...).
        private static int Role(string name, params int[] viewMenus)
        {
            // The authorization rows are found through a join on the role name, so they must be
            // deleted before the role row; otherwise they would be orphaned and never matched on a
            // later run.
            AppDbScalar("DELETE a FROM MstRoleAuthorization a JOIN MstRole r ON r.RoleId = a.RoleId WHERE r.RoleName = @p0; DELETE FROM MstRole WHERE RoleName = @p0", name);
            // The INSERT yields no result set, so ExecuteScalar returns the SELECT's
            // LAST_INSERT_ID from the same connection. Convert.ToInt32 narrows that 64-bit value.
            int roleId = Convert.ToInt32(AppDbScalar("INSERT INTO MstRole (RoleName, CreatedOn) VALUES (@p0, '2020-01-01'); SELECT LAST_INSERT_ID()", name));
            // Each given menu id gets one row with View = 1. Passing no menus leaves the role with
            // no authorizations at all, as the refused-login and JWT tests use it.
            foreach (int menu in viewMenus)
                AppDbScalar("INSERT INTO MstRoleAuthorization (RoleId, RoleMenuId, `View`, CreatedOn) VALUES (@p0, @p1, 1, '2020-01-01')", roleId, menu);
            return roleId;
        }

        // A user with a local (encrypted) password, mapped to the company and service centre when given.
        private static int User(string name, string password, int roleId, string company = null, string serviceCenter = null, bool deleted = false)
        {
            // The company and service-centre detail rows are matched through the user name, so
            // they go before the user row, in the same way as in Role.
            AppDbScalar("DELETE c FROM MstCompanyAndServiceCenterDetail c JOIN MstUser u ON u.UserId = c.UserId WHERE u.UserName = @p0; DELETE FROM MstUser WHERE UserName = @p0", name);
            // The password is stored in the form GeneratePassword().Encrypt gives. EmployeeCode is
            // the upper-cased name, and the deleted flag goes into IsDelete.
            int userId = Convert.ToInt32(AppDbScalar("INSERT INTO MstUser (UserName, Password, EmployeeCode, EmployeeName, RoleId, EditionID, Culture, TimeZone, Email, IsDelete, CreatedOn)"
                + " VALUES (@p0, @p1, UPPER(@p0), 'Employee', @p2, 1, 'en-US', 'W. Europe Standard Time', 'signin@example.test', @p3, '2020-01-01'); SELECT LAST_INSERT_ID()",
                name, new GeneratePassword().Encrypt(password), roleId, deleted));
            // Without a company no detail row is written, so the user has no default company or
            // service centre. When a detail row is written, the given company and centre are also
            // its defaults.
            if (company != null)
                AppDbScalar("INSERT INTO MstCompanyAndServiceCenterDetail (UserId, Company, ServiceCenter, DefaultCompany, DefaultServiceCenter) VALUES (@p0, @p1, @p2, @p1, @p2)", userId, company, serviceCenter);
            return userId;
        }

        // The company's own copy of every global configuration row, with the given values.
        private static void CompanyConfig(string company, params (string Key, string Value)[] values)
        {
            // First removes the company's earlier copy, then copies each row of Company 'all'
            // under the company with IsDefault 0, so every key exists for the company with the
            // global value. For example, CompanyConfig("9302", ("eWarehouseLocationTransferParam",
            // "false")) copies all the rows and then flips that one key to false.
            AppDbScalar("DELETE FROM MstApplicationConfiguration WHERE Company = @p0; INSERT INTO MstApplicationConfiguration (`Key`, `Value`, Description, GroupName, Company,"
                + " ValueType, DefaultValue, IsEETSettings, OrderSequence, IsVisible, IsDefault, CreatedBy) SELECT c.`Key`, c.`Value`, c.Description, c.GroupName, @p0,"
                + " c.ValueType, c.DefaultValue, c.IsEETSettings, c.OrderSequence, c.IsVisible, 0, 'signin' FROM MstApplicationConfiguration c WHERE c.Company = 'all'", company);
            // A key the copy lacks matches no row, so the UPDATE changes nothing and raises no
            // error.
            foreach ((string key, string value) in values)
                AppDbScalar("UPDATE MstApplicationConfiguration SET `Value` = @p2 WHERE Company = @p0 AND `Key` = @p1", company, key, value);
        }

        private static Login Login(string name, string password, DateTime? syncDate = null)
        {
            // Both sync dates get the same value. Leaving it null sends no last-sync date for
            // either.
            return new Login { UserName = name, Password = password, TenantCode = T, LastRoleSyncDate = syncDate, LastConfigSyncDate = syncDate };
        }

        [Fact]
        public void ValidateUser_SignsInWithTheLocalPassword_WithRoleServiceCentreTokenImageAndFlags()
        {
            // The role can view menu 21 only.
            int roleId = Role("signin-role-web", 21);
            int userId = User("signin-web", "Secret#1", roleId, "100", "W02");
            // Leaves an open session (no LoginEndTime) under another cookie, which CheckLoginExist
            // is expected to report as true.
            AppDbScalar("DELETE FROM TrnSessionLog WHERE UserName = 'signin-web'; INSERT INTO TrnSessionLog (UserName, CookieHash, LoginStartTime) VALUES ('signin-web', 'elsewhere', UTC_TIMESTAMP())");
            // A configuration row of the user's company changed after the app's last sync.
            AppDbScalar("UPDATE MstApplicationConfiguration SET ModifiedOn = UTC_TIMESTAMP() WHERE `Key` = 'WebAPIBase' AND Company IN ('100', 'all')");

            // A sync date long before any ModifiedOn makes both the role and the configuration
            // sync flags come back true.
            User user = TestHost.UserManager().ValidateUser(Login("signin-web", "Secret#1", new DateTime(2000, 1, 1)), TestHost.Settings);

            Assert.Equal(userId, user.UserId);
            Assert.Equal("signin-role-web", user.RoleName);
            Assert.False(string.IsNullOrEmpty(user.ShortTimeZone));
            Assert.Equal(("100", "W02", "North Depot"), (user.DefaultCompany, user.DefaultServCenter, user.DefaultServCenterDesc));
            Assert.True(user.CheckLoginExist);
            Assert.True(user.SyncRoleAuthorization);
            Assert.True(user.SyncConfigSettings);
            // Sign-in writes exactly one TrnUserToken row holding the returned token for this
            // user.
            Assert.Equal(1L, AppDbScalar("SELECT COUNT(*) FROM TrnUserToken WHERE UserId = @p0 AND JwtToken = @p1", userId, user.JwtToken));
            Assert.Contains("api/Common/GetThumbnailByLink?filePath=", user.ProfileImage);
            // The user has no image file here, so ProfileImage ends with the default image path,
            // joined with backslashes.
            Assert.EndsWith("\\employeeImages\\default.png", user.ProfileImage);
            // Sign-in stamps LastActivityDate on the user row.
            Assert.NotEqual(DBNull.Value, AppDbScalar("SELECT LastActivityDate FROM MstUser WHERE UserId = @p0", userId));
        }

        [Fact]
        public void Logins_RefuseAWrongPasswordAnUnknownUserAndADeletedUser()
        {
            int roleId = Role("signin-role-refused");
            User("signin-refused", "Right#1", roleId);
            User("signin-deleted", "Right#1", roleId, deleted: true);
            UserManager manager = TestHost.UserManager();

            // Each method is checked against the same three cases: a wrong password, a name with
            // no row, and a row flagged IsDelete.
            Assert.Null(manager.ValidateUser(Login("signin-refused", "Wrong#1"), TestHost.Settings));
            Assert.Null(manager.ValidateUser(Login("signin-nobody", "Right#1"), TestHost.Settings));
            Assert.Null(manager.ValidateUser(Login("signin-deleted", "Right#1"), TestHost.Settings));
            Assert.Null(manager.ValidateAppUser(Login("signin-refused", "Wrong#1"), TestHost.Settings));
            Assert.Null(manager.ValidateAppUser(Login("signin-nobody", "Right#1"), TestHost.Settings));
            Assert.Null(manager.ValidateAppUser(Login("signin-deleted", "Right#1"), TestHost.Settings));
            // The same user with the right password does sign in, so the nulls above come from the
            // password check and not from a broken setup.
            Assert.NotNull(manager.ValidateAppUser(Login("signin-refused", "Right#1"), TestHost.Settings));
        }

        [Fact]
        public void ValidateAppUser_GivesTheRoleMenusTheCompanyFlagsAllowWithErpParamsTypesFiltersAuthorizationsAndConfig()
        {
            // Gives company 9301's service centre S93 the description that DefaultServCenterDesc
            // is expected to carry.
            Query(Db.ErpDbConnection, "DELETE FROM ErpWarehouse WHERE Company = 9301; INSERT INTO ErpWarehouse (Company, WareHouse, WareHouseDesc) VALUES (9301, 'S93', 'Sign-in Depot')");
            try
            {
                // Both put-away params are set to 1 in the company copy. CycleCount and
                // AddEquipment are switched off there while RFID and offline are on.
                CompanyConfig("9301", ("IsRFIDAvailable", "true"), ("EnableCycleCount", "false"), ("EnableAddEquipment", "false"), ("IsOfflineFeatureEnabled", "true"),
                    ("eWarehousePutAwayParam", "1"), ("eWarehouseShippingPutAwayParam", "1"));
                // The role can view menus 21, 22 and 23.
                int roleId = Role("signin-role-mobile", 21, 22, 23);
                User("signin-mobile", "Mobile#1", roleId, "9301", "S93");

                AppUser user = TestHost.UserManager().ValidateAppUser(Login("signin-mobile", "Mobile#1", new DateTime(2000, 1, 1)), TestHost.Settings);

                Assert.Equal("Sign-in Depot", user.DefaultServCenterDesc);
                Assert.False(string.IsNullOrEmpty(user.JwtToken));
                // CycleCount: hidden by the company's EnableCycleCount; AddEquipment by its flag; the transfer screens by the role.
                Assert.Equal(new[] { "PurchaseReceiving", "Shipment", "Offline", "RFID" }, user.AppMenus.Select(m => m.MenuCode));
                Assert.False(user.AppMenus.Single(m => m.MenuCode == "PurchaseReceiving").IsERPParamEnabled);
                Assert.True(user.AppMenus.Single(m => m.MenuCode == "Shipment").IsERPParamEnabled);
                // The count matches the transaction types seeded for the tenant.
                Assert.Equal(6, user.TransactionTypes.Count);
                Assert.Contains(user.TrnHistoryFilter, f => f.Key == "TrnHistoryFilterShipment" && f.Value == "Completed");
                // RoleAuthorizations still list CycleCount although AppMenus hide it, so this list
                // follows the role alone and not the company flags.
                Assert.Equal(new[] { "PurchaseReceiving", "CycleCount", "Shipment" }, user.RoleAuthorizations.OrderBy(a => a.RoleMenuId).Select(a => a.RoleMenuCode));
                Assert.Equal("true", user.ApplicationConfigurations.Single(c => c.Key == "IsRFIDAvailable").Value);
            }
            finally
            {
                // Removes the ERP warehouse and the company configuration copy, so later runs and
                // other tests see the global values again.
                Query(Db.ErpDbConnection, "DELETE FROM ErpWarehouse WHERE Company = 9301");
                AppDbScalar("DELETE FROM MstApplicationConfiguration WHERE Company = '9301'");
            }
        }

        [Fact]
        public void Authenticate_SignsTheApiClientInAsItsUser_OnlyWithItsExactSecret()
        {
            int roleId = Role("signin-role-api");
            User("signin-api", "Api#Pass1", roleId, "200", "W10");
            // The API client maps to the sign-in user by name and carries that user's encrypted
            // password, which Authenticate relies on to sign in as that user.
            AppDbScalar("DELETE FROM MstApiClient WHERE ClientId = 'signin-client'; INSERT INTO MstApiClient (ClientId, ClientSecretKey, UserName, Password, IsActive)"
                + " VALUES ('signin-client', 'signin-Secret', 'signin-api', @p0, 1)", new GeneratePassword().Encrypt("Api#Pass1"));

            User user = TestHost.UserManager().Authenticate(new Dictionary<string, string> { ["ClientId"] = "signin-client", ["ClientSecretKey"] = "signin-Secret", ["TenantCode"] = T }, TestHost.Settings);

            // The result carries the mapped user's role and default company and service centre, as
            // a normal login would.
            Assert.Equal(("signin-api", "signin-role-api", "200", "W10"), (user.UserName, user.RoleName, user.DefaultCompany, user.DefaultServCenter));
            Assert.False(string.IsNullOrEmpty(user.JwtToken));
            // The same secret in upper case is refused, so the secret comparison is
            // case-sensitive.
            Assert.Null(TestHost.UserManager().Authenticate(new Dictionary<string, string> { ["ClientId"] = "signin-client", ["ClientSecretKey"] = "SIGNIN-SECRET", ["TenantCode"] = T }, TestHost.Settings));
        }

        [Fact]
        public void GenerateJwtToken_SignsHs256WithTheTenantKeyAndStoresTheToken()
        {
            int userId = User("signin-jwt", "Jwt#1", Role("signin-role-jwt"));

            // The User object is built by hand, so the token depends only on the id, name and
            // tenant and not on a prior login.
            string token = TestHost.UserManager().GenerateJwtToken(new User { UserId = userId, UserName = "signin-jwt", TenantCode = T }, TestHost.Settings);

            // Validation only succeeds if the key is the UTF-8 bytes of the tenant code followed
            // by JwtKey, and the issuer and audience are both "eWarehouse". It also checks the
            // lifetime, which JwtExpireHours sets to 8 hours.
            ClaimsPrincipal principal = new JwtSecurityTokenHandler().ValidateToken(token, new TokenValidationParameters
            {
                ValidIssuer = "eWarehouse",
                ValidAudience = "eWarehouse",
                IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(T + TestHost.Settings.Value.JwtKey))
            }, out SecurityToken validated);
            Assert.Equal("signin-jwt", principal.FindFirst(ClaimTypes.NameIdentifier).Value);
            Assert.Equal(SecurityAlgorithms.HmacSha256, ((JwtSecurityToken)validated).Header.Alg);
            // The header's key id carries the tenant code, which identifies the tenant the signing
            // key belongs to.
            Assert.Equal(T, ((JwtSecurityToken)validated).Header.Kid);
            Assert.Equal(1L, AppDbScalar("SELECT COUNT(*) FROM TrnUserToken WHERE UserId = @p0 AND JwtToken = @p1", userId, token));
        }

        [Fact]
        public void Sessions_ReportASessionOpenUnderAnotherCookie_UntilItIsKilledOrLoggedOut()
        {
            AppDbScalar("DELETE FROM TrnSessionLog WHERE UserName = 'signin-session'");
            UserManager manager = TestHost.UserManager();
            // Returns 1 when the user has an open session under a cookie other than the one given,
            // and 0 when not.
            Func<string, int> openElsewhere = cookie => manager.CheckLoginExist(new Dictionary<string, string> { ["UserName"] = "signin-session", ["TenantCode"] = T, ["CookieHash"] = cookie });
            Func<string, string, int> record = (reason, cookie) => manager.InsertSessionData(new UserSessionDetails
            {
                UserName = "signin-session", TenantCode = T, Reason = reason, CookieHash = cookie, LoginIPAddr = "10.0.0.1", LogoutIPAddr = "10.0.0.2", BrowserDetails = "test"
            });

            // An empty reason records a new open session for cookie-a.
            Assert.Equal(1, record("", "cookie-a"));
            // From cookie-b, cookie-a's session is seen (1). From cookie-a itself, nothing is seen
            // (0).
            Assert.Equal((1, 0), (openElsewhere("cookie-b"), openElsewhere("cookie-a")));

            // A "sessionkilled" record from cookie-b closes cookie-a's session and leaves
            // cookie-b's open, which is why the results swap to (0, 1).
            record("sessionkilled", "cookie-b");
            Assert.Equal((0, 1), (openElsewhere("cookie-b"), openElsewhere("cookie-a")));

            // A "logout" record from cookie-b closes its session, so no session is open anywhere.
            record("logout", "cookie-b");
            Assert.Equal(0, openElsewhere("cookie-a"));
            // The closed rows, read in SessionLogId order, carry the reasons sessionkilled and
            // then logout.
            Assert.Equal("sessionkilled|logout", AppDbScalar("SELECT GROUP_CONCAT(Reason ORDER BY SessionLogId SEPARATOR '|') FROM TrnSessionLog WHERE UserName = 'signin-session' AND LoginEndTime IS NOT NULL"));
        }

        [Fact]
        public void SkipIntro_StoresWhetherTheIntroductionIsShown()
        {
            int userId = User("signin-intro", "Intro#1", Role("signin-role-intro"));
            UserManager manager = TestHost.UserManager();

            // A flag of 1 stores ShowIntro as true, and 0 stores it as false.
            Assert.True(manager.SkipIntro(1, "signin-intro", T));
            Assert.Equal(true, AppDbScalar("SELECT ShowIntro FROM MstUser WHERE UserId = @p0", userId));
            manager.SkipIntro(0, "signin-intro", T);
            Assert.Equal(false, AppDbScalar("SELECT ShowIntro FROM MstUser WHERE UserId = @p0", userId));
        }

        [Fact]
        public void SetDeviceToken_StoresTheTokenOfALiveUser_FalseForNoSuchUser()
        {
            int userId = User("signin-device", "Device#1", Role("signin-role-device"));
            UserManager manager = TestHost.UserManager();

            Assert.True(manager.SetDeviceToken(userId, "device-token-1", "Android", T));
            // Token and device type are read back joined in one value so that a single query
            // checks both columns.
            Assert.Equal("device-token-1|Android", AppDbScalar("SELECT CONCAT(MobileDeviceToken, '|', MobileDeviceType) FROM MstUser WHERE UserId = @p0", userId));
            // The id -1 matches no user, so nothing is stored and the call returns false.
            Assert.False(manager.SetDeviceToken(-1, "device-token-1", "Android", T));
        }

        [Fact]
        public void GetADEnvironment_GivesTheLoginPageSettings_WithoutAzureWhileItIsOff()
        {
            // Uses the shared cache, with Azure authentication off in the seeded configuration.
            Login login = TestHost.UserManager().GetADEnvironment(T);

            Assert.False(login.ADEnabled);
            Assert.False(login.IsAzureAD);
            Assert.Null(login.azureConfiguration);
            // AppImage is the thumbnail link over the configured file root, with the logo's
            // relative path joined by backslashes.
            Assert.EndsWith("api/Common/GetThumbnailByLink?filePath=/var/lib/ewarehouse\\ApplicationImages\\eWarehouseLogo.png", login.AppImage);
            Assert.Equal(new DateTime(2026, 1, 15), login.AppImageModifiedDate);
            // Version, customer and environment codes as seeded for the tenant.
            Assert.Equal(("100", "DEMO", "DEV"), (login.VersionCode, login.CustomerCode, login.Environment));

            // A logo setting that was never modified: the date it was created.
            AppDbScalar("UPDATE MstApplicationConfiguration SET ModifiedOn = NULL WHERE `Key` = 'eInspectionLogoPath' AND Company = 'all'");
            try
            {
                // With ModifiedOn null, AppImageModifiedDate falls back to the row's CreatedOn.
                Assert.Equal(AppDbScalar("SELECT CreatedOn FROM MstApplicationConfiguration WHERE `Key` = 'eInspectionLogoPath' AND Company = 'all'"), TestHost.UserManager().GetADEnvironment(T).AppImageModifiedDate);
            }
            finally
            {
                // Puts back the ModifiedOn value that the assertion above expects, so the test
                // passes again on the next run.
                AppDbScalar("UPDATE MstApplicationConfiguration SET ModifiedOn = '2026-01-15' WHERE `Key` = 'eInspectionLogoPath' AND Company = 'all'");
            }
        }

        [Fact]
        public void GetADEnvironment_WithAzureOn_ReadsTheAzureSetupOnceAndKeepsItInTheCache()
        {
            // Keeps the current global setting so the finally block can restore it exactly.
            object azureSetting = AppDbScalar("SELECT `Value` FROM MstApplicationConfiguration WHERE `Key` = 'EnableAzureADAuthentication' AND Company = 'all'");
            // Other tests' setups are switched off for the duration.
            object others = AppDbScalar("SELECT GROUP_CONCAT(AzureServiceSetupId) FROM MstAzureServiceSetup WHERE IsActive = 1 AND TenantID <> 'signin-tenant'");
            // GROUP_CONCAT yields NULL when there are no other active setups, and FIND_IN_SET with
            // NULL matches nothing, so the UPDATE then changes no rows.
            AppDbScalar("UPDATE MstAzureServiceSetup SET IsActive = 0 WHERE FIND_IN_SET(AzureServiceSetupId, @p0)", others);
            // The setup is filed under AppEnums.DefaultADService, the service name
            // GetADEnvironment is expected to read.
            AppDbScalar("DELETE FROM MstAzureServiceSetup WHERE TenantID = 'signin-tenant'; INSERT INTO MstAzureServiceSetup (ServiceName, TenantID, ClientID, ClientSecretValue, IsActive)"
                + " VALUES (@p0, 'signin-tenant', 'signin-app', 'signin-secret', 1)", AppEnums.DefaultADService);
            try
            {
                AppDbScalar("UPDATE MstApplicationConfiguration SET `Value` = 'true' WHERE `Key` = 'EnableAzureADAuthentication' AND Company = 'all'");
                // A fresh cache guarantees the first call reads the database and not an entry
                // another test left in the shared cache.
                UserManager manager = TestHost.UserManager(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())));

                Login login = manager.GetADEnvironment(T);
                Assert.True(login.IsAzureAD);
                Assert.Equal(("signin-tenant", "signin-app", "signin-secret"), (login.azureConfiguration.TenantID, login.azureConfiguration.ClientID, login.azureConfiguration.ClientSecretValue));

                AppDbScalar("DELETE FROM MstAzureServiceSetup WHERE TenantID = 'signin-tenant'");
                // The setup row is gone, yet the second call still returns it, which shows it came
                // from the cache this manager filled on the first call.
                Assert.Equal("signin-tenant", manager.GetADEnvironment(T).azureConfiguration.TenantID);
            }
            finally
            {
                AppDbScalar("UPDATE MstApplicationConfiguration SET `Value` = @p0 WHERE `Key` = 'EnableAzureADAuthentication' AND Company = 'all'", azureSetting);
                // Removes this test's setup and reactivates the setups switched off above; a NULL
                // list reactivates none.
                AppDbScalar("DELETE FROM MstAzureServiceSetup WHERE TenantID = 'signin-tenant'; UPDATE MstAzureServiceSetup SET IsActive = 1 WHERE FIND_IN_SET(AzureServiceSetupId, @p0)", others);
            }
        }

        [Fact]
        public void GetApplicationConfigurationERPParams_GivesTheCompanyCopyOfTheSixParams_TheGlobalOnesForACompanyWithoutOne()
        {
            try
            {
                CompanyConfig("9302", ("eWarehouseLocationTransferParam", "false"));
                UserManager manager = TestHost.UserManager();

                // Company 9302 has its own copy, while 9303 has none and so gets the global rows.
                List<ApplicationConfiguration> company = manager.GetApplicationConfigurationERPParams(T, "9302");
                List<ApplicationConfiguration> global = manager.GetApplicationConfigurationERPParams(T, "9303");

                // The company list holds exactly the six ERP params. The global list is counted by
                // distinct keys.
                Assert.Equal(6, company.Count);
                Assert.Equal(6, global.Select(c => c.Key).Distinct().Count());
                Assert.Equal("false", company.Single(c => c.Key == "eWarehouseLocationTransferParam").Value);
                // The override applies to company 9302 only; the global value stays true.
                Assert.Equal("true", global.Single(c => c.Key == "eWarehouseLocationTransferParam").Value);
            }
            finally
            {
                AppDbScalar("DELETE FROM MstApplicationConfiguration WHERE Company = '9302'");
            }
        }

        [Fact]
        public void GetAppCode_GivesTheModuleApplicationCodes_EveryModuleForZero()
        {
            // Module 931 is added only for this test and removed again in the finally block.
            AppDbScalar("DELETE FROM MstModule WHERE ModuleId = 931; INSERT INTO MstModule (ModuleId, ModuleName, AppCode) VALUES (931, 'signin-module', 'SIN')");
            try
            {
                UserManager manager = TestHost.UserManager();

                // A specific module id gives a dictionary holding only that module's name and
                // AppCode.
                Assert.Equal(new Dictionary<string, string> { ["signin-module"] = "SIN" }, manager.GetAppCode(T, "signin", "931"));
                // The module id "0" returns every module, so the test module is found among them.
                Assert.Equal("SIN", manager.GetAppCode(T, "signin", "0")["signin-module"]);
            }
            finally
            {
                AppDbScalar("DELETE FROM MstModule WHERE ModuleId = 931");
            }
        }

        [Fact]
        public void GetProfileImage_GivesTheEmployeeImage_DefaultPngWhenItsFileIsMissing()
        {
            // A unique temporary root keeps parallel or repeated runs from seeing each other's
            // files.
            string root = Path.Combine(Path.GetTempPath(), "signin-root-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "employeeImages"));
            // Only SIGNIN-E1 gets a file; SIGNIN-E2 has a database row but no file.
            File.WriteAllBytes(Path.Combine(root, "employeeImages", "SIGNIN-E1.png"), new byte[] { 1 });
            AppDbScalar("DELETE FROM MstEmployeeImage WHERE EmployeeCode IN ('SIGNIN-E1', 'SIGNIN-E2'); INSERT INTO MstEmployeeImage (EmployeeCode, ImagePath, IsActive) VALUES"
                + " ('SIGNIN-E1', '/employeeImages/SIGNIN-E1.png', 1), ('SIGNIN-E2', '/employeeImages/SIGNIN-E2.png', 1)");
            UserManager manager = TestHost.UserManager();

            // When the file exists, the link is the API base, the thumbnail route, the root and
            // the stored ImagePath as written, with forward slashes.
            Assert.Equal("http://api/api/Common/GetThumbnailByLink?filePath=" + root + "/employeeImages/SIGNIN-E1.png", manager.GetProfileImage("http://api/", root, "SIGNIN-E1", "1", T));
            // The missing file falls back to default.png under the root, joined with backslashes.
            Assert.Equal("http://api/api/Common/GetThumbnailByLink?filePath=" + root + "\\employeeImages\\default.png", manager.GetProfileImage("http://api/", root, "SIGNIN-E2", "1", T));
            Directory.Delete(root, true);
        }

        [Fact]
        public void EmployeeImage_UploadInsertsThenUpdates_AndGetGivesTheImage()
        {
            AppDbScalar("DELETE FROM MstEmployeeImage WHERE EmployeeCode = 'SIGNIN-E3'");
            EmployeeImageManager manager = TestHost.EmployeeImageManager();
            Func<string, byte[], int> upload = (path, image) => manager.UploadImage(new List<EmployeeImageView>
            {
                new EmployeeImageView { EmployeeCode = "SIGNIN-E3", Company = "100", ServiceCenter = "W01", ImagePath = path, Image = image }
            }, "signin", T);

            // The first upload for the employee inserts a row, and the call reports 1.
            Assert.Equal(1, upload("/employeeImages/a.png", new byte[] { 1, 2 }));
            // A second upload for the same employee updates that row rather than adding one, which
            // the count of 1 below confirms.
            Assert.Equal(1, upload("/employeeImages/b.png", new byte[] { 3 }));

            EmployeeImageView view = manager.GetEmployeeImage("1", T, "SIGNIN-E3");
            Assert.Equal(("/employeeImages/b.png", "100"), (view.ImagePath, view.Company));
            // Both the path and the bytes are those of the last upload.
            Assert.Equal(new byte[] { 3 }, view.Image);
            Assert.Equal(1L, AppDbScalar("SELECT COUNT(*) FROM MstEmployeeImage WHERE EmployeeCode = 'SIGNIN-E3'"));
            // An unknown employee gives a view whose ImagePath is null, not a null view.
            Assert.Null(manager.GetEmployeeImage("1", T, "SIGNIN-NONE").ImagePath);
        }
    }
}
