using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Web;
using eWarehouse.Common;
using eWarehouse.Model.Common;
using eWarehouse.Model.Master;
using eWarehouse.Model.Request;
using eWarehouse.StandIns;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static eWarehouse.Tests.TestHost;

namespace eWarehouse.Tests
{
    // User administration, passwords and mail. Users are named "ua-..."; companies UACOMP / UACOMP2 are used by these tests only.
    public class UserAdminTests
    {
        private static readonly Lazy<TinyUrlStandIn> Tiny = new Lazy<TinyUrlStandIn>(() => Started(new TinyUrlStandIn()));
        private static readonly Lazy<LmsStandIn> Lms = new Lazy<LmsStandIn>(() => Started(new LmsStandIn()));

        private static T Started<T>(T standIn) where T : HttpStandIn
        {
            standIn.Start();
            return standIn;
        }

        // Sets the key on the global row and on every company's copy of it.
        private static void Config(string key, string value)
        {
            AppDbScalar("UPDATE MstApplicationConfiguration SET Value = @p1 WHERE `Key` = @p0", key, value);
        }

        /// <summary>
        /// With no service centres given, DefaultServCenter is null and an empty list is sent;
        /// otherwise the first one listed becomes the user's default.
        /// </summary>
        private static UserDetails Add(string name, string company = null, bool active = true, bool mobile = false, params string[] serviceCenters)
        {
            return Add(false, name, company, active, mobile, serviceCenters);
        }

        private static UserDetails Add(bool isAd, string name, string company, bool active, bool mobile, string[] serviceCenters, string isAzureAd = "false")
        {
            // Called before the user is added, because the assertions after Add read the mail it
            // sends from the Smtp messages.
            TestHost.Smtp();
            // Deletes the service-centre rows before the user row, since the join needs the user
            // row to find them; this leaves the name free for a new user.
            AppDbScalar("DELETE c FROM MstCompanyAndServiceCenterDetail c JOIN MstUser u ON u.UserId = c.UserId WHERE u.UserName = @p0; DELETE FROM MstUser WHERE UserName = @p0", name);
            // Creates the role on first use and reads its id in the same call, so every added user
            // shares one role row.
            int roleId = Convert.ToInt32(AppDbScalar("INSERT INTO MstRole (RoleName) SELECT 'ua-role' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM MstRole WHERE RoleName = 'ua-role');"
                + " SELECT RoleId FROM MstRole WHERE RoleName = 'ua-role'"));
            UserDetails user = new UserDetails
            {
                TenantCode = TestHost.Tenant, UserName = name, EmployeeCode = name.ToUpperInvariant(), EmployeeName = "Employee " + name, Email = name + "@example.test",
                RoleId = roleId, Culture = "en-US", TimeZone = "UTC", EditionId = 1, IsActive = active, MobileView = mobile, EmpCompany = company,
                DefaultCompany = company, DefaultServCenter = serviceCenters.FirstOrDefault(), CreatedBy = "uatest"
            };
            // The parameters are passed as JSON strings and "true"/"false" text, which is the
            // shape the manager's Add reads; SAMAccountName and UPNUserName are only asserted for
            // directory users.
            return TestHost.UserManager().Add(new Dictionary<string, dynamic>
            {
                ["UserData"] = JsonConvert.SerializeObject(user),
                ["CallBackUrl"] = "http://web.test/SetPassword",
                ["IsAD"] = isAd ? "true" : "false",
                ["IsAzureAD"] = isAzureAd,
                ["Shift"] = "A",
                ["LstObject"] = JsonConvert.SerializeObject(serviceCenters.Select(sc => new CompanyServiceCentre { Company = company, ServiceCenter = sc })),
                ["SAMAccountName"] = name,
                ["UPNUserName"] = name + "@corp.test"
            });
        }

        /// <summary>
        /// Last throws when no message went to that address, so a mail that was never sent fails
        /// the test here. The list is locked while it is scanned.
        /// </summary>
        private static SmtpMessage LastMailTo(string email)
        {
            lock (TestHost.Smtp().Messages)
                return TestHost.Smtp().Messages.Last(m => m.To.Contains(email));
        }

        /// <summary>
        /// Builds a link parameter the same way the expected mail link is built: encrypted first,
        /// then URL-encoded. The tests compare links as plain text.
        /// </summary>
        private static string Encoded(string text)
        {
            return HttpUtility.UrlEncode(new GeneratePassword().Encrypt(text));
        }

        private static User SignIn(string name, string password)
        {
            // Returns null when the password does not match, which is how the password test checks
            // that an old password stops working.
            return TestHost.UserManager().ValidateUser(new Login { UserName = name, Password = password, TenantCode = TestHost.Tenant }, TestHost.Settings);
        }

        [Fact]
        public void Add_InsertsTheUserWithItsServiceCentresCopiesTheConfigurationAndMailsTheLink()
        {
            // Removes UACOMP's copied configuration first, so the count compared below only
            // measures the rows this Add copies.
            AppDbScalar("DELETE FROM MstApplicationConfiguration WHERE Company = 'UACOMP'");
            Config("UseTinyURL", "false");
            int id = Add("ua-add", "UACOMP", true, false, "UA-SC1", "UA-SC2").UserId;

            UserDetails read = TestHost.UserManager().GetUserById(id, TestHost.Tenant);
            Assert.Equal(("ua-add", "Employee ua-add", 1), (read.UserName, read.EmployeeName, read.EditionId));
            // Each row's third part is the default service centre. UA-SC1 is listed first, so it
            // is the default on both rows.
            Assert.Equal(new[] { "UACOMP/UA-SC1/UA-SC1", "UACOMP/UA-SC2/UA-SC1" }, read.listComServCentr.Select(c => c.Company + "/" + c.ServiceCenter + "/" + c.DefaultServiceCenter));
            Assert.Contains(read.ListCulture, c => c.CultureCode == "en-US");
            // Each non-default row of the global configuration should be copied to the new user's
            // company, one for one.
            Assert.Equal(AppDbScalar("SELECT COUNT(*) FROM MstApplicationConfiguration WHERE Company = 'all' AND IsDefault = 0"),
                AppDbScalar("SELECT COUNT(*) FROM MstApplicationConfiguration WHERE Company = 'UACOMP'"));

            SmtpMessage mail = LastMailTo("ua-add@example.test");
            Assert.Equal("Your eWarehouse account ua-add", mail.Subject);
            Assert.Contains("Dear Employee ua-add", mail.Body);
            // The link is the callback URL with the encrypted, URL-encoded user id and tenant code
            // added as query parameters.
            Assert.Contains("http://web.test/SetPassword?userId=" + Encoded(id.ToString()) + "&customerCode=" + Encoded(TestHost.Tenant), mail.Body);

            // A network (AD) user gets no link, so there is nothing for TinyURL to shorten.
            Config("TinyURLApi", Tiny.Value.Url + "create");
            // TinyURL is switched on for this one Add and back off in finally, so a failing Add
            // cannot leave shortening on for other tests.
            Config("UseTinyURL", "true");
            int adId;
            try
            {
                adId = Add(true, "ua-add-ad", "UACOMP", true, false, new[] { "UA-SC1" }).UserId;
            }
            finally
            {
                Config("UseTinyURL", "false");
            }
            Assert.Contains("Sign in with your network password", LastMailTo("ua-add-ad@example.test").Body);

            // Directory users are stored under their directory principal names; the Azure AD flag may come capitalised.
            UserDetails ad = TestHost.UserManager().GetUserById(adId, TestHost.Tenant);
            // Passes "True" with a capital letter as the IsAzureAD flag. The user then reads back
            // as an Azure AD user stored under its UPN.
            UserDetails azure = TestHost.UserManager().GetUserById(Add(false, "ua-add-azure", "UACOMP", true, false, new[] { "UA-SC1" }, "True").UserId, TestHost.Tenant);
            Assert.Equal(("ua-add-ad", "ua-add-ad@corp.test"), (ad.UserName, ad.PrincipalName));
            Assert.Equal((true, "ua-add-azure@corp.test"), (azure.IsAzureADUser == true, azure.PrincipalName));
        }

        [Fact]
        public void Edit_UpdatesTheUserAndReplacesItsServiceCentresButKeepsThePassword()
        {
            UserDetails user = Add("ua-edit", "UACOMP", true, false, "UA-SC1");
            // Plants a known password value straight in the row, so the test can show that Edit
            // leaves the password as it was.
            AppDbScalar("UPDATE MstUser SET Password = 'kept', IsADUser = 0 WHERE UserId = @p0", user.UserId);
            user.EmployeeName = "Edited Name";
            user.Email = "ua-edit2@example.test";
            user.IsActive = false;
            user.EditionId = 2;
            user.DefaultCompany = "UACOMP2";
            user.DefaultServCenter = "UA-SC9";
            user.ModifiedBy = "uatest";
            // The new list holds only UACOMP2/UA-SC9, so after the edit the old UA-SC1 row must be
            // gone.
            TestHost.UserManager().Edit(new Dictionary<string, object>
            {
                ["UserData"] = JsonConvert.SerializeObject(user),
                ["Shift"] = "B",
                ["LstObject"] = JsonConvert.SerializeObject(new[] { new CompanyServiceCentre { Company = "UACOMP2", ServiceCenter = "UA-SC9" } })
            });

            UserDetails read = TestHost.UserManager().GetUserById(user.UserId, TestHost.Tenant);
            // Shift comes from the separate "Shift" entry, not from UserData, so it reads back as
            // B.
            Assert.Equal(("Edited Name", "ua-edit2@example.test", false, 2, "B"), (read.EmployeeName, read.Email, read.IsActive, read.EditionId, read.Shift));
            Assert.Equal(new[] { "UACOMP2/UA-SC9/UA-SC9" }, read.listComServCentr.Select(c => c.Company + "/" + c.ServiceCenter + "/" + c.DefaultServiceCenter));
            Assert.Equal("kept", AppDbScalar("SELECT Password FROM MstUser WHERE UserId = @p0", user.UserId));
            Assert.False(read.IsADUser);
            // The user was set inactive, and the edit should stamp an inactive date.
            Assert.NotNull(AppDbScalar("SELECT InActiveDate FROM MstUser WHERE UserId = @p0", user.UserId));
        }

        [Fact]
        public void DeleteUser_MarksTheUserDeletedSoItsNameIsFreeAgain()
        {
            int id = Add("ua-delete").UserId;
            // The name counts as taken while the user is live.
            Assert.True(TestHost.UserManager().CheckDuplicateUser(Request(("UserName", "ua-delete"))));

            // The third argument is stored as ModifiedOn, as the next assertions show.
            TestHost.UserManager().DeleteUser(id, TestHost.Tenant, "2026-01-02 03:04:05");

            // The row is kept with IsDelete set rather than removed, yet the duplicate check below
            // no longer counts it.
            Assert.Equal(true, AppDbScalar("SELECT IsDelete FROM MstUser WHERE UserId = @p0", id));
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), AppDbScalar("SELECT ModifiedOn FROM MstUser WHERE UserId = @p0", id));
            Assert.False(TestHost.UserManager().CheckDuplicateUser(Request(("UserName", "ua-delete"))));
        }

        [Fact]
        public void CheckDuplicateUser_FindsATakenUserName()
        {
            Add("ua-dup");
            Assert.True(TestHost.UserManager().CheckDuplicateUser(Request(("UserName", "ua-dup"))));
            Assert.False(TestHost.UserManager().CheckDuplicateUser(Request(("UserName", "ua-dup-free"))));
        }

        [Fact]
        public void CheckDuplicateEmp_FindsTheEmployeeCodeTakenInTheCompanyByAnotherUser()
        {
            // Add sets the employee code to the upper-cased user name, so this user's code is
            // UA-EMP.
            int id = Add("ua-emp", "UACOMP", true, false, "UA-SC1").UserId;
            // Sends the code under both EmployeeCode and EmpCode keys. An empty UserId means a new
            // user, and a given id excludes that user from the check.
            Func<string, string, string, bool> check = (code, company, userId) => TestHost.UserManager().CheckDuplicateEmp(
                Request(("EmployeeCode", code), ("EmpCode", code), ("Company", company), ("UserId", userId)));
            Assert.True(check("UA-EMP", "UACOMP", ""));
            // The only holder of UA-EMP in UACOMP is the user itself, so it is not a duplicate.
            Assert.False(check("UA-EMP", "UACOMP", id.ToString()));
            // Employee codes are checked per company, so the same code is free in UACOMP2.
            Assert.False(check("UA-EMP", "UACOMP2", ""));
        }

        [Fact]
        public void GetAllUsers_FiltersSortsAndPages()
        {
            // Three users cover the filter cases: a is active and web, b is inactive and mobile, c
            // is active and mobile.
            Add("ua-list-a", null, true, false);
            Add("ua-list-b", null, false, true);
            Add("ua-list-c", null, true, true);
            Func<int, int, string, string, string, List<UserDetails>> page = (p, size, filter, sortBy, order) => TestHost.UserManager().GetAllUsers(TestHost.Tenant, p, size, filter, sortBy, order, "", true);

            // Page 1 of size 2 sorted by name gives a and b; c is on page 2. Each row carries
            // TotalCount 3, the match count before paging.
            List<UserDetails> first = page(1, 2, "ua-list-", "username", "asc");
            Assert.Equal(new[] { "ua-list-a", "ua-list-b" }, first.Select(u => u.UserName));
            Assert.All(first, u => Assert.Equal(3, u.TotalCount));
            Assert.Equal(new[] { "ua-list-c" }, page(2, 2, "ua-list-", "username", "asc").Select(u => u.UserName));
            Assert.Equal(new[] { "ua-list-c", "ua-list-b", "ua-list-a" }, page(1, 10, "ua-list-", "username", "desc").Select(u => u.UserName));
            // Sorting by status ascending puts the only inactive user, b, first.
            Assert.Equal("ua-list-b", page(1, 10, "ua-list-", "status", "asc")[0].UserName);
            // Each of these sort keys must be accepted and still return all three matches.
            foreach (string key in new[] { "email", "tzone", "trmode", "empname", "role", "edition" })
                Assert.Equal(3, page(1, 10, "ua-list-", key, "desc").Count);

            // A page size of 100000 fetches every match in one page. The words active, inactive,
            // mobile and web act as status filters rather than name text.
            Func<string, List<string>> names = filter => page(1, 100000, filter, null, null).Select(u => u.UserName).ToList();
            Assert.Contains("ua-list-a", names("active"));
            Assert.DoesNotContain("ua-list-b", names("active"));
            Assert.Contains("ua-list-b", names("inactive"));
            Assert.DoesNotContain("ua-list-a", names("inactive"));
            Assert.DoesNotContain("ua-list-a", names("mobile"));
            Assert.Contains("ua-list-c", names("mobile"));
            Assert.Contains("ua-list-a", names("web"));
            Assert.DoesNotContain("ua-list-c", names("web"));
        }

        [Fact]
        public void GetAllUsers_WithAFilterThatMatchesNothing_GivesAnEmptyPage()
        {
            // A filter that matches nothing gives an empty list, not one row with a zero total.
            Assert.Empty(TestHost.UserManager().GetAllUsers(TestHost.Tenant, 1, 10, "ua-no-such-user", "email", "asc", "", true));
        }

        [Fact]
        public void GetUserNames_ListsTheLiveUsersWithThePrefix()
        {
            Add("ua-names-1");
            int deleted = Add("ua-names-2").UserId;
            // Passes an empty modification time. The deleted user must still drop out of the name
            // list.
            TestHost.UserManager().DeleteUser(deleted, TestHost.Tenant, "");
            Assert.Equal(new[] { "ua-names-1" }, TestHost.UserManager().GetUserNames(Request(("Prefix", "ua-names-"))).Select(u => u.UserName));
        }

        [Fact]
        public void GetCultureAndGetEditions_ListTheBaseRows()
        {
            // These base rows must already be in the database, since no test here inserts them.
            Assert.Contains(TestHost.UserManager().GetCulture(TestHost.Tenant), c => c.CultureCode == "en-US" && c.CultureDesc == "English (United States)");
            Assert.Contains(TestHost.UserManager().GetEditions(TestHost.Tenant), e => e.EditionID == 1 && e.EditionCode == "STD");
        }

        [Fact]
        public void GenerateLinkForgotPassword_MailsTheShortenedResetLinkInTheUsersLanguageAndStampsItsDate()
        {
            int id = Add("ua-forgot", "UACOMP", true, false, "UA-SC1").UserId;
            Config("ForgetPasswordUrl", "http://web.test/ResetPassword");
            Config("ForgotLinkExpHrs", "24");
            // The TinyURL settings are changed before the call, and shortening is switched off
            // again in finally.
            Config("TinyURLApi", Tiny.Value.Url + "create");
            Config("UseTinyURL", "true");
            try
            {
                UserDetails sent = TestHost.UserManager().GenerateLinkForgotPassword(Request(("UserName", "ua-forgot")));
                // On success the reply carries the user's id, an empty ErrorMsg and UserExists
                // set.
                Assert.Equal((id, "", true), (sent.UserId, sent.ErrorMsg, sent.UserExists));
            }
            finally
            {
                Config("UseTinyURL", "false");
            }

            SmtpMessage mail = LastMailTo("ua-forgot@example.test");
            Assert.Equal("Reset your eWarehouse password", mail.Subject);
            Assert.Contains("valid for 24 hours", mail.Body);
            // Takes the first href in the mail body, which should be the shortened link.
            string tinyUrl = Regex.Match(mail.Body, "href=\"([^\"]+)\"").Groups[1].Value;
            Assert.StartsWith(Tiny.Value.Url, tinyUrl);
            Assert.Equal("http://web.test/ResetPassword?userId=" + Encoded(id.ToString()) + "&customerCode=" + Encoded(TestHost.Tenant), Tiny.Value.LongUrlOf(tinyUrl));
            // Sending the mail stamps the link date, so the link validates at once.
            Assert.True(TestHost.UserManager().GetCultureForUser(id, TestHost.Tenant).ValidateLnk);

            UserDetails unknown = TestHost.UserManager().GenerateLinkForgotPassword(Request(("UserName", "ua-no-such-user")));
            // An unknown name sends no mail and reports the UserNotExist code.
            Assert.Equal((false, "UserNotExist"), (unknown.UserExists, unknown.ErrorMsg));

            // The template of the user's own language, at the user's default company and service centre.
            AppDbScalar("DELETE FROM TrnNotifTemplateSetup WHERE Company = 'UACOMP'; UPDATE MstUser SET Culture = 'lv-LV' WHERE UserId = @p0", id);
            TestHost.TemplateSetUpManager().Save(new TemplateSetUp { TenantCode = TestHost.Tenant, ModuleId = 4, ActionId = 6, Company = "UACOMP", ServiceCenter = "UA-SC1", Type = "email",
                LanguageCode = "lv-LV", SendToId = 1, Subject = "Paroles atjaunosana {UserName}", TemplateBody = "<p>{URL}</p><p>{Comments}</p>", IsActive = true, CreatedBy = "uatest" });
            TestHost.UserManager().GenerateLinkForgotPassword(Request(("UserName", "ua-forgot")));
            // The subject comes from the user's language template, with {UserName} filled in.
            Assert.Equal("Paroles atjaunosana ua-forgot", LastMailTo("ua-forgot@example.test").Subject);
            // No literal {Comments} placeholder may remain in the body, even though this request
            // gives no comments.
            Assert.DoesNotContain("{Comments}", LastMailTo("ua-forgot@example.test").Body);
        }

        [Fact]
        public void GetCultureForUser_ValidatesTheResetLinkWithinForgotLinkExpHrs()
        {
            int id = Add("ua-culture").UserId;
            Config("ForgotLinkExpHrs", "24");
            // With no link date stamped yet, the link is not valid.
            Assert.False(TestHost.UserManager().GetCultureForUser(id, TestHost.Tenant).ValidateLnk);

            // Puts the link date 23 hours back, which is inside the 24-hour window set above.
            AppDbScalar("UPDATE MstUser SET ForgotPwdLinkDate = UTC_TIMESTAMP() - INTERVAL 23 HOUR WHERE UserId = @p0", id);
            UserDetails user = TestHost.UserManager().GetCultureForUser(id, TestHost.Tenant);
            // EmployeeCode reads UA-CULTURE because Add upper-cases the user name.
            Assert.Equal((id, "ua-culture", "en-US", "UA-CULTURE", true), (user.UserId, user.UserName, user.Culture, user.EmployeeCode, user.ValidateLnk));
        }

        [Fact]
        public void GetCultureForUser_RefusesAnExpiredResetLink()
        {
            int id = Add("ua-expired").UserId;
            Config("ForgotLinkExpHrs", "24");
            // 25 hours is past the 24-hour window, so the link is refused.
            AppDbScalar("UPDATE MstUser SET ForgotPwdLinkDate = UTC_TIMESTAMP() - INTERVAL 25 HOUR WHERE UserId = @p0", id);
            Assert.False(TestHost.UserManager().GetCultureForUser(id, TestHost.Tenant).ValidateLnk);
        }

        [Fact]
        public void UpdateNewPasswordAndChangePassword_LetTheUserSignInWithTheNewPasswordOnly()
        {
            string id = Add("ua-password").UserId.ToString();
            // Sets a first password, then changes it; after the change only the second one signs
            // in.
            TestHost.UserManager().UpdateNewPassword(Request(("UserId", id), ("NewPassword", "First#1")));
            Assert.NotNull(SignIn("ua-password", "First#1"));

            TestHost.UserManager().ChangePassword(Request(("UserId", id), ("NewPassword", "Second#2")));
            Assert.NotNull(SignIn("ua-password", "Second#2"));
            Assert.Null(SignIn("ua-password", "First#1"));
        }

        [Fact]
        public void ValidateLic_ReturnsTheRefusalOfTheLicenceService()
        {
            Config("LMSApi", Lms.Value.Url + "api/License/Validate");
            // Edition ids 1 and 2 reach the service as the codes STD and PRO, as the request
            // assertions below show.
            LMSResponse response = TestHost.UserManager().ValidateLic("ua-admin", "AddUser", "ua-licence", "1", "2", TestHost.Tenant, "UACOMP");

            Assert.False(response.IsValid);
            Assert.Contains("edition PRO for ua-licence", response.Message);
            JObject request;
            // Locks the recorded list while the newest request is read.
            lock (Lms.Value.Requests)
                request = Lms.Value.Requests.Last();
            Assert.Equal(("EWH", "STD", "PRO", "ua-admin", "AddUser"),
                ((string)request["ApplicationCode"], (string)request["EditionCode"], (string)request["NewEditionCode"], (string)request["RequestBy"], (string)request["RequestName"]));
        }

        /// <summary>
        /// CallerFilePath supplies this source file's path, so the stub script can be found
        /// relative to the test project whatever the working directory is.
        /// </summary>
        private static string ThisFile([CallerFilePath] string path = "")
        {
            return path;
        }

        [Fact]
        public void SyncEmpName_RunsTheEToolsUtilityWithTheEmpNameArgument()
        {
            // The stub script writes the arguments it was run with to the file named in
            // ETOOLS_SYNC_LOG, so a fresh temp file records this run.
            string log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("ETOOLS_SYNC_LOG", log);
            // The path leads up two folders from this file's folder to the stubs/etools folder.
            Config("eToolsUtilPath", Path.GetFullPath(Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "stubs", "etools", "etools-sync.sh")));
            Config("eToolsUtilEmpNameArg", "SyncEmployeeName ua-run");

            Assert.True(TestHost.UserManager().SyncEmpName(Request()));
            // The configured argument text must reach the utility unchanged.
            Assert.Equal("SyncEmployeeName ua-run", File.ReadAllText(log).Trim());
        }

        [Fact]
        public void GetAzureAdGroupsAndUsers_SearchTheDirectoryByNameAndByGroup()
        {
            // Adds an active AzureAD setup row only when none exists, so reruns do not duplicate
            // it.
            AppDbScalar("INSERT INTO MstAzureServiceSetup (ServiceName, TenantID, ClientID, ClientSecretValue, IsActive) SELECT 'AzureAD', '0f0e0d0c-1111-2222-3333-444455556666', 'ua-client', 'ua-secret', 1"
                + " FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM MstAzureServiceSetup WHERE ServiceName = 'AzureAD' AND IsActive = 1)");
            // Clears the directory entries left by an earlier run before seeding users and groups
            // with the same ids.
            Microsoft.Graph.GraphDirectory.Users.RemoveAll(u => u.Id.StartsWith("ua-"));
            Microsoft.Graph.GraphDirectory.Groups.RemoveAll(g => g.Id.StartsWith("ua-"));
            Microsoft.Graph.GraphDirectory.Users.AddRange(new[]
            {
                new Microsoft.Graph.User { Id = "ua-u1", DisplayName = "Uatest Anna", GivenName = "Anna", UserPrincipalName = "anna@contoso.test", Mail = "anna@contoso.test" },
                new Microsoft.Graph.User { Id = "ua-u2", DisplayName = "Bo Berg", GivenName = "Uatest", UserPrincipalName = "bo@contoso.test" },
                new Microsoft.Graph.User { Id = "ua-u3", DisplayName = "Carl Ek", GivenName = "Carl", UserPrincipalName = "carl@contoso.test" }
            });
            // Group ua-g1 holds user ua-u1 and the nested group ua-g2, which holds ua-u3.
            Microsoft.Graph.GraphDirectory.Groups.Add(new Microsoft.Graph.Group { Id = "ua-g1", DisplayName = "Uatest Warehouse", MemberIds = { "ua-u1", "ua-g2" } });
            Microsoft.Graph.GraphDirectory.Groups.Add(new Microsoft.Graph.Group { Id = "ua-g2", DisplayName = "Uatest Nested", MemberIds = { "ua-u3" } });

            // The search matches "Uatest Warehouse" and not "Uatest Nested", so case does not
            // matter and the whole search text must match.
            List<AzureADGroups> groups = TestHost.UserManager().GetAzureAdGroups(Request(("CurrentUser", "ua-admin"), ("SearchGroup", "uatest w")));
            Assert.Equal(new[] { "Uatest Warehouse/ua-g1" }, groups.Select(g => g.groupName + "/" + g.groupId));

            List<AzureADUsers> byName = TestHost.UserManager().GetAzureADUserList(Request(("CurrentUser", "ua-admin"), ("FilterByType", "user"), ("SearchUser", "uatest")));
            // ua-u1 matches by display name and ua-u2 by given name. ua-u2 has no mail, so its
            // email part is empty.
            Assert.Equal(new[] { "ua-u1/anna@contoso.test/Uatest Anna/anna@contoso.test", "ua-u2/bo@contoso.test/Bo Berg/" },
                byName.Select(u => u.ObjectId + "/" + u.userName + "/" + u.fullName + "/" + u.emailId));

            List<AzureADUsers> byGroup = TestHost.UserManager().GetAzureADUserList(Request(("CurrentUser", "ua-admin"), ("FilterByType", "group"), ("FilterByGroup", "ua-g1")));
            // Listing by group returns ua-u1 and also ua-u3 from the nested group, while the
            // nested group itself is not listed.
            Assert.Equal(new[] { "ua-u1", "ua-u3" }, byGroup.Select(u => u.ObjectId));
        }
    }
}
