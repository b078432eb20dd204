/*
 * Tests that call the server's timed-job endpoints directly and check their effects on task lists,
 * reminders and the mail files written under App_Data/Mail. They also cover configuration, the
 * Alfresco download, how log downloads are guarded, the login check and gtrial sync, and read the
 * stub's state files to see results. StudyA and Ok come from IGCPTests through the using static
 * import. Each step depends on data saved by the steps before it, so their order matters.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;
using static Ixralia.Api.Tests.IGCPTests;

namespace Ixralia.Api.Tests
{
    [Collection("server")]
    public class SystemTests
    {
        /// <summary>
        /// Role id used both for progress roles and for appointment configs.
        /// </summary>
        private const string PM = "20100000-0000-4000-8000-000000000001";
        private readonly ServerFixture server;

        public SystemTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void SchedulerCallbacksAndTaskListsWorkOnStoredData()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                // Creates a stage-40 node named "Late node" on StudyA, looks up its id and starts
                // it running, so the overdue callback has exactly one node to turn into a task.
                c.Post("/api/Progress/Save", new { StudyId = StudyA, Stage = 40, Name = "Late node" });
                string node = (string)c.Post("/api/Progress/GetPavedList", new { StudyId = StudyA, Stage = 40 })["Body"]["List"][0]["Id"];
                // progressTemplateId is sent empty.
                c.Get($"/api/Progress/InitRunning?studyId={StudyA}&progressTemplateId=&stage=40");
                Ok(c, "/api/System/OverdueProgressCallback", new { });
                var query = new { Keyword = "Late node" };
                Assert.Single(Ok(c, "/api/IGCP/GetTaskList", query)["Body"]["List"]);
                // The unknown-task list must name the study that owns the node.
                Assert.Equal("Demo Study A", (string)Ok(c, "/api/IGCP/GetUnKonwTaskList", query)["Body"]["List"].Single()["StudyName"]);
                // The stage counts are nested by study name, then stage, then one more key level,
                // and one New task is expected under stage 40.
                Assert.Equal(1, (int)Ok(c, "/api/IGCP/GetTaskStageNum", new { StudyId = StudyA })["Body"]["Entity"]["Demo Study A"]["40"][""]["New"]);
                // Assigning the node to the PM role and giving it a one-day remind lets the remind
                // callback create one remind row for the keyword.
                c.Post("/api/Progress/SaveProgressRole", new { RoleId = PM, StudyId = StudyA, ProgressIds = node });
                c.Post("/api/Progress/SaveProgressRemind", new { ProgressId = node, Name = "Late node", Days = 1 });
                Ok(c, "/api/System/OverdueRemindCallback", new { });
                Assert.Single(c.Post("/api/Task/GetTaskRemindRow", query)["Body"]["List"]);
                // After the node moves on, RemindTask is expected to set its task Status to 1.
                c.Post("/api/Progress/NextProgress", new { Id = node });
                Ok(c, "/api/System/RemindTask", new { });
                Assert.Equal(1, (int)c.Post("/api/Task/GetTaskRow", query)["Body"]["List"].Single()["Status"]);

                // A meeting three hours ahead with one attendee; RemindMeetingTask must write a
                // mail that contains the meeting name.
                c.Post("/api/Meeting/SaveMeeting", new { Name = "Soon7", MeetingTime = DateTime.Now.AddHours(3), UserList = new[] { new { UserId = "0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e01" } } });
                Ok(c, "/api/System/RemindMeetingTask", new { });
                // A config open on all seven weekdays, with one booking per slot and slots two
                // days ahead.
                c.Post("/api/Appointment/SaveConfig", new { RoleId = PM, Name = "Dr Wu", LimitNum = 1, Weekdays = "0,1,2,3,4,5,6", DaysAhead = 2 });
                string config = (string)c.Get("/api/Appointment/ListConfig")["Body"]["List"].Single(x => (string)x["Name"] == "Dr Wu")["Id"];
                // This first run comes before any booking, and slots for tomorrow must exist once
                // it has run; First throws if there are none.
                c.Post("/api/System/AppointmentRemindEmailAuto", new { });
                var slot = c.Post("/api/Appointment/ListMainConfig", new { AppointmentConfigId = config })["Body"]["List"].First(s => (DateTime)s["AppointDate"] == DateTime.Today.AddDays(1));
                c.Post("/api/Appointment/SaveItem", new { AppointmentMainId = (string)slot["Id"], NodeId = "visit-sys" });
                Ok(c, "/api/System/AppointmentRemindEmailAuto", new { });
                // Contains checks are used, so mails left by earlier runs in the same folder do no
                // harm.
                var mails = Directory.GetFiles(Path.Combine(server.Root, "src", "App_Data", "Mail"), "*.eml").Select(File.ReadAllText).ToList();
                Assert.Contains(mails, m => m.Contains("Soon7"));
                // The reminder subject must end with tomorrow's date followed by "?=", which
                // closes an RFC 2047 encoded word.
                Assert.Contains(mails, m => m.Contains(DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") + "?="));
            }
        }

        [Fact]
        public void ConfigsAlfrescoLogsAndGtrial()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                var list = Ok(c, "/api/System/GetConfigList")["Body"]["List"];
                // Exactly one listed config is enabled, and GetCurrentConfig must return that one;
                // Single throws otherwise.
                Assert.Equal((string)list.Single(x => (bool)x["IsEnabled"])["SystemName"], (string)Ok(c, "/api/System/GetCurrentConfig")["Body"]["Entity"]["SystemName"]);
                Assert.Equal("Error", c.Get("/api/System/EnableConfig?id=1").SubCode());

                // After a download with this ticket, a folder with the expected id must exist
                // under data/Alfresco next to the stub's state file.
                Ok(c, "/api/System/DownloadAlfresco", new { Ticket = "t" });
                Assert.True(Directory.Exists(Path.Combine(Path.GetDirectoryName(server.StubState), "data", "Alfresco", "ff35f2c2-e083-48e9-89ac-d7e55fabe01b")));

                // The path of today's RemindTask log; calling RemindTask first makes sure the file
                // exists and holds the expected message.
                string log = "/api/System/DownloadLogFile?relativePath=RemindTask/" + DateTime.Now.ToString("yyyyMMdd") + ".log";
                c.Post("/api/System/RemindTask", new { });
                Assert.Contains("定时任务触发任务状态修改", c.GetStringAsync(log + "&password=ixralia-log").Result);
                // Without the password, or with a relativePath that climbs out through "../", the
                // download is refused with 403.
                Assert.Equal(HttpStatusCode.Forbidden, c.GetAsync(log).Result.StatusCode);
                Assert.Equal(HttpStatusCode.Forbidden, c.GetAsync("/api/System/DownloadLogFile?password=ixralia-log&relativePath=../Web.config").Result.StatusCode);

                // An anonymous client gets NotLogin; the logged-in call that follows must write
                // synced data into the stub's gtrial.json.
                using (var anonymous = server.Client())
                    Assert.Equal("NotLogin", anonymous.Get("/api/System/test").SubCode());
                c.GetStringAsync("/api/System/test").Wait();
                Assert.Equal("示例患者2", (string)JObject.Parse(File.ReadAllText(Path.Combine(server.StubState, "gtrial.json")))["00000001"]["name"]);
            }
        }
    }
}
