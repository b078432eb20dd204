/*
 * Tests of the user and session endpoints: session info, switching study or hospital and its
 * refusals, user lists from the IAM stub and IGCP, single-use PINs, password change, public
 * account URLs, CRA registration, chat history and file upload. Where the stub issues a value the
 * client never sees, such as a PIN, the test reads it from the stub's files under
 * server.StubState. Some tests change state that lasts, such as the pi password or the new
 * account. Later checks in the same test depend on those changes.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    [Collection("server")]
    public class UserTests
    {
        private const string StudyB = "5a1c0000-0000-4000-8000-000000000002";
        private const string HospitalA2 = "40500000-0000-4000-8000-000000000002";
        /// <summary>
        /// User id of the "cra" account, as the tenant-list check below confirms.
        /// </summary>
        private const string Cra = "0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e02";
        private readonly ServerFixture server;

        public UserTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void SessionInfoAndStudiesComeFromTheSession()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                // GBaseUserInfo reports the current session, where admin starts with the PM role.
                var info = client.Get("/api/User/GBaseUserInfo")["Body"];
                Assert.Equal("admin", (string)info["UserName"]);
                Assert.Equal("PM", (string)info["RoleName"]);
                Assert.NotEmpty((string)info["SessionKey"]);
                // Admin is expected to have exactly two studies.
                Assert.Equal(2, client.Get("/api/User/GetStudyList")["Body"]["List"].Count());
                Assert.Equal("Success", client.Get("/api/User/CheckLogin").SubCode());
                Assert.Equal("Success", client.Post("/api/User/GCPLoginSwitch", new { StudyId = StudyB }).SubCode());
            }
        }

        [Fact]
        public void LoginSwitchChangesStudyRoleAndCentreOfTheSession()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                // Switching by study moves the session to study B and its site-b1 hospital, and
                // admin's role becomes CRA there, so the role follows the study.
                var switched = client.Post("/api/User/LoginSwitch", new { StudyId = StudyB })["Body"];
                Assert.Equal("Demo Study B", (string)switched["Study"]["Name"]);
                Assert.Equal("site-b1", (string)switched["Hospital"]["SiteId"]);
                Assert.Equal("CRA", (string)client.Get("/api/User/GBaseUserInfo")["Body"]["RoleName"]);
                // Switching by HospitalId alone selects that hospital's study, A, and the role
                // goes back to PM.
                var byHospital = client.Post("/api/User/LoginSwitch", new { HospitalId = HospitalA2 })["Body"];
                Assert.Equal("Demo Study A", (string)byHospital["Study"]["Name"]);
                Assert.Equal("PM", (string)client.Get("/api/User/GBaseUserInfo")["Body"]["RoleName"]);
            }
        }

        [Fact]
        public void LoginSwitchRefusesWhatTheUserDoesNotHave()
        {
            // The cra user gets the same refusal code for a study it lacks, a hospital it lacks
            // and an empty request.
            using (var client = server.Client("cra", "Cra@123"))
            {
                Assert.Equal("AppiSWITCHLoginFit", client.Post("/api/User/LoginSwitch", new { StudyId = StudyB }).SubCode());
                Assert.Equal("AppiSWITCHLoginFit", client.Post("/api/User/LoginSwitch", new { HospitalId = "40500000-0000-4000-8000-000000000003" }).SubCode());
                Assert.Equal("AppiSWITCHLoginFit", client.Post("/api/User/LoginSwitch", new { }).SubCode());
            }
        }

        [Fact]
        public void UserListsComeFromTheIamAndIgcp()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                // Only a lower bound is checked, because registration in another test adds users.
                Assert.True(client.Get("/api/User/GetUserListByUrl")["Body"]["List"].Count() >= 3);
                Assert.Equal(new[] { "admin" }, client.Get("/api/User/GetUserListByStudy?studyId=" + StudyB)["Body"]["List"].Select(u => (string)u["UserName"]));
                var site = client.Get("/api/User/GetUserListBySite?studyId=5a1c0000-0000-4000-8000-000000000001&siteId=site-a2")["Body"]["List"].Select(u => (string)u["UserName"]);
                // Sorting first makes the check independent of the order the server returns.
                Assert.Equal(new[] { "admin", "pi" }, site.OrderBy(n => n));
                Assert.Equal("Administrator", (string)client.Get("/api/User/GetUser")["Body"]["User"]["Name"]);
                var tenant = client.Get("/api/User/GetUserListByTenant")["Body"]["List"];
                Assert.Contains(tenant, u => (string)u["UserName"] == "cra" && (string)u["UserId"] == Cra);
            }
        }

        [Fact]
        public void PinIsIssuedAndVerifiedOnce()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                // The stub records the issued PIN in pins.json under admin's user id, and the test
                // reads it from there.
                Assert.Equal("Success", client.Get("/api/User/PINGenerate").SubCode());
                string pin = (string)JObject.Parse(File.ReadAllText(Path.Combine(server.StubState, "pins.json")))["0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e01"];
                // A malformed PIN fails, the issued PIN succeeds once, and a second use of it
                // fails.
                Assert.Equal("Failure", client.Get("/api/User/PINVerify?pin=000000x").SubCode());
                Assert.Equal("Success", client.Get("/api/User/PINVerify?pin=" + pin).SubCode());
                Assert.Equal("Failure", client.Get("/api/User/PINVerify?pin=" + pin).SubCode());
            }
        }

        [Fact]
        public void PasswordIsChangedAndVerifiedAtTheIam()
        {
            using (var client = server.Client("pi", "Pi@123"))
            {
                // A wrong old password is refused. After the change, only the new password
                // verifies.
                Assert.Equal("Failure", client.Post("/api/User/UpdatePassword", new { OldPassword = "wrong", NewPassword = "Pi@456" }).SubCode());
                Assert.Equal("Success", client.Post("/api/User/UpdatePassword", new { OldPassword = "Pi@123", NewPassword = "Pi@456" }).SubCode());
                Assert.Equal("Success", client.Post("/api/User/VerifyPassword", new { Password = "Pi@456" }).SubCode());
                Assert.Equal("Failure", client.Post("/api/User/VerifyPassword", new { Password = "Pi@123" }).SubCode());
            }
            // A token can be obtained with the new password after the client is disposed.
            Assert.NotNull(server.Token("pi", "Pi@456"));
        }

        [Fact]
        public void AccountUrlsNeedNoLogin()
        {
            using (var client = server.Client())
            {
                // No login is needed; both URLs must start with the stub's base URL.
                Assert.StartsWith(server.StubUrl + "/iam/password/forget", (string)client.Get("/api/User/ForgetPassword")["Body"]["Url"]);
                Assert.StartsWith(server.StubUrl + "/iam/account", (string)client.Get("/api/User/GetAccountUrl")["Body"]["Url"]);
            }
        }

        [Fact]
        public void RegisteredCraCanSignInToTheStudy()
        {
            // Registration is anonymous; repeating the same registration must fail.
            var cra = new { UserName = "newcra", Name = "New CRA", Email = "newcra@demo.local", Password = "New@123", TenantId = "7d0c7e1e-1111-4a5b-8c9d-000000000001", StudyId = StudyB, SiteId = "site-b1" };
            using (var client = server.Client())
            {
                Assert.Equal("Success", client.Post("/api/User/RegisterCRA", cra).SubCode());
                Assert.Equal("Failure", client.Post("/api/User/RegisterCRA", cra).SubCode());
            }
            using (var client = server.Client("newcra", "New@123"))
            {
                // The new account logs in and sees only study B, with role CRA.
                Assert.Equal("Demo Study B", (string)client.Get("/api/User/GetStudyList")["Body"]["List"].Single()["Name"]);
                Assert.Equal("CRA", (string)client.Get("/api/User/GBaseUserInfo")["Body"]["RoleName"]);
            }
        }

        [Fact]
        public void ChatContactAndHistory()
        {
            using (var admin = server.Client("admin", "Admin@123"))
            using (var cra = server.Client("cra", "Cra@123"))
            {
                // Contact details are looked up by user id.
                var contact = admin.Post("/api/User/GetContactDetail", new { Id = Cra })["Body"];
                Assert.Equal("Clinical Research Associate", (string)contact["Name"]);
                admin.Post("/api/User/SaveImHistory", new { ToUserId = Cra, Content = "hello" });
                cra.Post("/api/User/SaveImHistory", new { ToUserId = "0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e01", Content = "hi", MessageType = 0 });
                // A message to another user must not appear in the admin–cra history, which holds
                // both directions in sending order.
                admin.Post("/api/User/SaveImHistory", new { ToUserId = "someone-else", Content = "other chat" });
                var history = cra.Post("/api/User/GetImHistory", new { ContactId = "0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e01" })["Body"]["List"];
                Assert.Equal(new[] { "hello", "hi" }, history.Select(m => (string)m["Content"]));
            }
        }

        [Fact]
        public void CloudFilesAreListedAfterUploadWithTheToken()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                // The upload URL already has a query string, so the file name is added with "&";
                // the upload reply is JSON that carries the new file's Id.
                var token = client.Get("/api/File/GetToken?controlId=consent")["Body"];
                var upload = client.PostAsync((string)token["UploadUrl"] + "&name=consent.pdf", new ByteArrayContent(new byte[] { 1, 2, 3, 4, 5 })).Result;
                string id = (string)JObject.Parse(upload.Content.ReadAsStringAsync().Result)["Id"];
                // An unknown id in the list is left out, so Single sees only the uploaded file.
                var file = client.Get("/api/File/GetList?ids=" + id + ",unknown")["Body"]["List"].Single();
                Assert.Equal("consent.pdf", (string)file["Name"]);
                Assert.Equal(5, (int)file["Size"]);
                // The preview URL must return the same 5 bytes that were uploaded.
                Assert.Equal(5, client.GetByteArrayAsync((string)file["PreviewUrl"]).Result.Length);
            }
        }
    }
}
