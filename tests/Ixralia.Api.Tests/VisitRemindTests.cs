/*
 * Two test classes: VisitRemindTests covers subject visits and remind configs, while RefusalTests
 * checks how requests are gated by app key, session and access token. Each test class gets the
 * shared ServerFixture and logs in through it, or stays anonymous where the test needs that.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    [Collection("server")]
    public class VisitRemindTests
    {
        private readonly ServerFixture server;

        public VisitRemindTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void SubjectVisitIsSavedAndReplaced()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                // A second save for the same subject replaces the first, so the read returns V2
                // with its date.
                Assert.Equal("Success", client.Post("/api/VisitConfig/SaveGCPSubjectVisit", new { SubjectId = "subject-7", VisitName = "V1", Status = 1 }).SubCode());
                Assert.Equal("Success", client.Post("/api/VisitConfig/SaveGCPSubjectVisit", new { SubjectId = "subject-7", VisitName = "V2", VisitDate = "2026-12-01", Status = 0 }).SubCode());
                var visit = client.Get("/api/VisitConfig/GetGCPSubjectVisit?id=subject-7")["Body"]["Entity"];
                Assert.Equal("V2", (string)visit["VisitName"]);
                // Only the date part is compared, so the time of day and the serialized format do
                // not matter.
                Assert.Equal("2026-12-01", ((System.DateTime)visit["VisitDate"]).ToString("yyyy-MM-dd"));
                // An unknown subject gives a null Entity rather than an error.
                Assert.Equal(JTokenType.Null, client.Get("/api/VisitConfig/GetGCPSubjectVisit?id=subject-8")["Body"]["Entity"].Type);
            }
        }

        [Fact]
        public void RemindConfigsOfTheCodeAreListedAndRead()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                var list = client.Get("/api/Remind/GetList")["Body"]["List"];
                // Exactly one remind must carry this flag; when fetched by its id, its Title must
                // match the listing.
                var researcher = list.Single(p => (string)p["Flag"] == "SendEthicsResearcherEmail");
                Assert.Contains(list, p => (string)p["Flag"] == "SendEthicsClerkEmail");
                var fetched = client.Get("/api/Remind/GetRemind?id=" + (string)researcher["Id"])["Body"]["Entity"];
                Assert.Equal((string)researcher["Title"], (string)fetched["Title"]);
            }
        }
    }

    [Collection("server")]
    public class RefusalTests
    {
        private readonly ServerFixture server;

        public RefusalTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void CallWithoutAppKeyIsRefused()
        {
            // appKey: false leaves out the app key, and the request is refused with AppKeyError
            // even though the client is logged in.
            using (var client = server.Client("admin", "Admin@123", appKey: false))
                Assert.Equal("AppKeyError", client.Get("/api/Remind/GetList").SubCode());
        }

        [Fact]
        public void CallWithoutSessionOrTokenIsRefused()
        {
            // With no session and no token the code is NotLogin; an AccessToken the server never
            // issued gives AccessTokenError instead.
            using (var client = server.Client())
                Assert.Equal("NotLogin", client.Get("/api/Remind/GetList").SubCode());
            using (var client = server.Client())
            {
                client.DefaultRequestHeaders.Add("AccessToken", "not-issued");
                Assert.Equal("AccessTokenError", client.Get("/api/Remind/GetList").SubCode());
            }
        }

        [Fact]
        public void SessionMadeFromTokenIsKeptByItsCookie()
        {
            // The first call is made with the client's AccessToken header; after the header is
            // removed, the session cookie from that call still has to let requests through.
            using (var client = server.Client("cra", "Cra@123"))
            {
                Assert.Equal("Success", client.Get("/api/Remind/GetList").SubCode());
                client.DefaultRequestHeaders.Remove("AccessToken");
                Assert.Equal("Success", client.Get("/api/Remind/GetList").SubCode());
            }
        }
    }
}
