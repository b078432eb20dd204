using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    [Collection("server")]
    public class SystemTests
    {
        private const string StudyA = "5a1c0000-0000-4000-8000-000000000001", PM = "20100000-0000-4000-8000-000000000001";
        private const string Admin = "0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e01";
        private readonly ServerFixture server;

        public SystemTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void SchedulerCallbacksWorkOnStoredData()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                c.Post("/api/Progress/Save", new { StudyId = StudyA, Stage = 40, Name = "Overdue node" });
                string node = (string)c.Post("/api/Progress/GetPavedList", new { StudyId = StudyA, Stage = 40 })["Body"]["List"].Single(n => (string)n["Name"] == "Overdue node")["Id"];
                c.Get($"/api/Progress/InitRunning?studyId={StudyA}&progressTemplateId=&stage=40");
                c.Post("/api/Progress/SaveProgressRole", new { RoleId = PM, StudyId = StudyA, ProgressIds = node });
                c.Post("/api/Progress/SaveProgressRemind", new { ProgressId = node, Stage = 40, Name = "Overdue node", Days = 1, Content = "late" });
                Assert.Equal("Success", c.Post("/api/System/OverdueProgressCallback", new { }).SubCode());
                Assert.Equal("Success", c.Post("/api/System/OverdueRemindCallback", new { }).SubCode());
                var task = c.Post("/api/Task/GetTaskRow", new { Keyword = "Overdue node", PageIndex = 1, PageSize = 10 })["Body"]["List"].Single();
                Assert.Equal(0, (int)task["Status"]);
                Assert.Single(c.Post("/api/Task/GetTaskRemindRow", new { Keyword = "Overdue node" })["Body"]["List"]);
                c.Post("/api/Progress/NextProgress", new { Id = node });
                Assert.Equal("Success", c.Post("/api/System/RemindTask", new { }).SubCode());
                Assert.Equal(1, (int)c.Post("/api/Task/GetTaskRow", new { Keyword = "Overdue node", PageIndex = 1, PageSize = 10 })["Body"]["List"].Single()["Status"]);

                c.Post("/api/Meeting/SaveMeeting", new { Name = "Soon board", MeetingTime = DateTime.Now.AddHours(3), Address = "Room 7", UserList = new[] { new { UserId = Admin } } });
                Assert.Equal("Success", c.Post("/api/System/RemindMeetingTask", new { }).SubCode());
                c.Post("/api/Appointment/SaveConfig", new { RoleId = PM, Name = "Dr Wu", LimitNum = 1, Weekdays = "0,1,2,3,4,5,6", DaysAhead = 2 });
                string config = (string)c.Get("/api/Appointment/ListConfig")["Body"]["List"].Single(x => (string)x["Name"] == "Dr Wu")["Id"];
                c.Post("/api/System/AppointmentRemindEmailAuto", new { }); // makes the slots of the next days
                var slot = c.Post("/api/Appointment/ListMainConfig", new { AppointmentConfigId = config })["Body"]["List"].First(s => (DateTime)s["AppointDate"] == DateTime.Today.AddDays(1));
                c.Post("/api/Appointment/SaveItem", new { AppointmentMainId = (string)slot["Id"], NodeId = "visit-sys" });
                Assert.Equal("Success", c.Post("/api/System/AppointmentRemindEmailAuto", new { }).SubCode());
                var mails = Directory.GetFiles(Path.Combine(server.Root, "src", "App_Data", "Mail"), "*.eml").Select(File.ReadAllText)
                    .Select(m => Encoding.UTF8.GetString(Convert.FromBase64String(m.Substring(m.IndexOf("\r\n\r\n") + 4).Replace("\r\n", "")))).ToList();
                Assert.Contains(mails, m => m.Contains("Room 7"));
                Assert.Contains(mails, m => m.Contains(DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") + " 上午"));
            }
        }

        [Fact]
        public void ConfigsAreReadAndEnablingIsRefused()
        {
            using (var c = server.Client())
            {
                var list = c.Get("/api/System/GetConfigList")["Body"]["List"];
                string current = (string)list.Single(x => (bool)x["IsEnabled"])["SystemName"];
                Assert.Equal(current, (string)c.Get("/api/System/GetCurrentConfig")["Body"]["Entity"]["SystemName"]);
                Assert.Equal("Error", c.Get("/api/System/EnableConfig?id=" + list[0]["Id"]).SubCode());
            }
        }

        [Fact]
        public void AlfrescoRootAndDownloadUseTheLibrary()
        {
            const string callbackNode = "ff35f2c2-e083-48e9-89ac-d7e55fabe01b";
            using (var c = server.Client("admin", "Admin@123"))
            {
                string root = (string)c.Get("/api/System/InitAlfresco")["Body"]["Entity"]["rootNodeId"];
                string file = Path.Combine(server.StubState, "alfresco.json");
                var nodes = JObject.Parse(File.ReadAllText(file));
                Assert.Equal("-root-", (string)nodes[root]["parentId"]);
                nodes["sys-a"] = new JObject { ["id"] = "sys-a", ["name"] = "Protocols", ["parentId"] = callbackNode };
                nodes["sys-b"] = new JObject { ["id"] = "sys-b", ["name"] = "v2", ["parentId"] = "sys-a" };
                File.WriteAllText(file, nodes.ToString());
                Assert.Equal("Success", c.Post("/api/System/DownloadAlfresco", new { Ticket = "t" }).SubCode());
                Assert.True(Directory.Exists(Path.Combine(Path.GetDirectoryName(server.StubState), "data", "Alfresco", callbackNode, "Protocols", "v2")));
            }
        }

        [Fact]
        public void LogFilesAreGivenOnlyFromTheLogFolderWithThePassword()
        {
            using (var c = server.Client())
            {
                c.Post("/api/System/RemindTask", new { });
                string log = "RemindTask/" + DateTime.Now.ToString("yyyyMMdd") + ".log";
                Assert.Contains("定时任务触发任务状态修改", c.GetStringAsync("/api/System/DownloadLogFile?password=ixralia-log&relativePath=" + log).Result);
                Assert.Equal(HttpStatusCode.Forbidden, c.GetAsync("/api/System/DownloadLogFile?relativePath=" + log).Result.StatusCode);
                Assert.Equal(HttpStatusCode.Forbidden, c.GetAsync("/api/System/DownloadLogFile?password=ixralia-log&relativePath=../Web.config").Result.StatusCode);
            }
        }

        [Fact]
        public void TestPostsTheSampleSubjectToGtrial()
        {
            using (var c = server.Client())
            {
                Assert.Contains("\"count\": 1", c.GetStringAsync("/api/System/test").Result.Replace("\\\"", "\""));
                Assert.Equal("示例患者2", (string)JObject.Parse(File.ReadAllText(Path.Combine(server.StubState, "gtrial.json")))["00000001"]["name"]);
            }
        }
    }
}
