/*
 * Exercises the customized endpoints on the shared server with an admin client. It covers random
 * referee picks and referee invitation mail, mails filled from ethics and meeting records, seal
 * data, exports chosen by a flag, and business numbers. The mail checks read the .eml files that
 * the server writes under App_Data/Mail in the fixture root. The second test uses the EthicTests
 * helpers to create a template, attach it to study A and finish its progress before reading
 * anything built from that progress.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

namespace Ixralia.Api.Tests
{
    /// <summary>
    /// Putting the class in the "server" collection gives it the shared ServerFixture, and xUnit
    /// does not run it in parallel with other tests of that collection.
    /// </summary>
    [Collection("server")]
    public class CustomizedTests
    {
        /// <summary>
        /// These ids must already exist in the server's seeded data: Admin is the id excluded from
        /// the picks and Cra is the only invite recipient.
        /// </summary>
        private const string StudyA = "5a1c0000-0000-4000-8000-000000000001";
        private const string Admin = "0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e01";
        private const string Cra = "0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e02";
        private readonly ServerFixture server;

        public CustomizedTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void RandomRefereePickSkipsExcludedIdsAndSelectedOnesGetMail()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                // Picking five times gives the random selection several chances to return the
                // excluded id, and every call must still yield exactly two users.
                for (int i = 0; i < 5; i++)
                {
                    var picked = client.Post("/api/Customized/RandomRefereeUserList", new { StudyId = StudyA, NodeId = "n-ref", Ids = new[] { Admin } })["Body"]["List"].Select(u => (string)u["UserId"]).ToList();
                    Assert.Equal(2, picked.Count);
                    Assert.DoesNotContain(Admin, picked);
                }
                // A fresh GUID in the title lets Single find exactly this test's mail among those
                // already in the folder, and Single throws if none or several match.
                string title = "Referee invite " + Guid.NewGuid().ToString("N");
                Assert.Equal("Success", client.Post("/api/Customized/SaveStudyRefereeEmail", new { StudyId = StudyA, NodeId = "n-ref", UserIds = new[] { Cra }, Title = title }).SubCode());
                string mail = Directory.GetFiles(Path.Combine(server.Root, "src", "App_Data", "Mail"), "*.eml").Select(File.ReadAllText).Single(m => m.Contains(title));
                Assert.Contains("To: cra@demo-hospital.local", mail);
            }
        }

        [Fact]
        public void MailsAreFilledFromTemplatesAndSealDataIsExported()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                // Template returns a config id, SaveFlowInfo attaches it to study A, and the
                // resulting progress is finished as Approved, which the ethics mail and seal data
                // then read.
                var (config, _) = EthicTests.Template(client, "Seal data");
                client.Get($"/api/Ethic/SaveFlowInfo?studyId={StudyA}&id={config}");
                string progress = (string)EthicTests.Progress(client, config)["Id"];
                client.Post("/api/Ethic/EthicFinish", new { EthicProgressId = progress, Decision = "Approved" });
                var mail = client.Get($"/api/Customized/GetEthicsEmail?studyId={StudyA}&dataId={progress}")["Body"]["Entity"];
                Assert.Equal("Demo Study A：Seal data", (string)mail["Title"]);
                Assert.Contains("Approved", (string)mail["Content"]);
                // With an empty nodeid the seal data is read for the study, and DecisionDate must
                // be text to the minute, such as 2030-01-02 09:30.
                var seal = client.Get($"/api/Customized/GetStudySignFor?studyId={StudyA}&key=EthicApproval&nodeid=")["Body"]["Entity"]["Data"];
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d$", (string)seal["DecisionDate"]);
                // The saved meeting's id is the dataId of the starting mail, whose content must
                // show MeetingTime as yyyy-MM-dd HH:mm next to the address.
                string meeting = (string)client.Post("/api/Meeting/SaveMeeting", new { Name = "Kick-off", MeetingTime = "2030-01-02T09:30:00", Address = "Hall" })["Body"]["Value"];
                var start = client.Get($"/api/Customized/GetEthicsCRAEmail?studyId={StudyA}&dataId={meeting}&emailFlag=SendEthicsStartingEmail")["Body"]["Entity"];
                Assert.Contains("2030-01-02 09:30 在 Hall", (string)start["Content"]);
                // ExportByFlag takes its options as URL-escaped JSON; approval_pdf turns the .docx
                // name into .pdf, and the decoded data must begin with the %PDF signature.
                string param = JsonConvert.SerializeObject(new { flag = "approval_pdf", key = "EthicApproval", fileName = "approval.docx", iswatermark = "true" });
                var pdf = client.Get($"/api/Customized/ExportByFlag?studyId={StudyA}&param=" + Uri.EscapeDataString(param))["Body"];
                Assert.Equal("approval.pdf", (string)pdf["Name"]);
                Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String((string)pdf["Data"]), 0, 4));
                // With approval_word, a name without an extension gains .docx, and the navflag key
                // below is honoured like flag, giving nav.pdf.
                param = JsonConvert.SerializeObject(new { flag = "approval_word", key = "EthicApproval", fileName = "approval", iswatermark = "false" });
                var word = client.Get($"/api/Customized/ExportByFlag?studyId={StudyA}&param=" + Uri.EscapeDataString(param))["Body"];
                Assert.Equal("approval.docx", (string)word["Name"]);
                param = JsonConvert.SerializeObject(new { navflag = "approval_pdf", key = "EthicApproval", fileName = "nav" });
                Assert.Equal("nav.pdf", (string)client.Get($"/api/Customized/ExportByFlag?studyId={StudyA}&param=" + Uri.EscapeDataString(param))["Body"]["Name"]);
                // The number must start with the given prefix followed by the current year on the
                // test machine's clock.
                Assert.StartsWith("ETH-" + DateTime.Now.Year + "-", (string)client.Post("/api/Customized/GetStudyBizNumber", new { StudyId = StudyA, Prefix = "ETH" })["Body"]["BizNumber"]);
            }
        }
    }
}
