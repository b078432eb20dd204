/*
 * Checks quality configs, tasks and monitor points through the Quality API as admin on the shared
 * server. No save sends a StudyId, yet the saved task is expected to read back with StudyA, so the
 * study comes from the signed-in caller. The tests cover a config that is replaced on save, a full
 * task lifecycle, paging of monitor points and deleting a point.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    [Collection("server")]
    public class QualityTests
    {
        /// <summary>
        /// This is the study that data saved by the admin caller is expected to belong to.
        /// </summary>
        private const string StudyA = "5a1c0000-0000-4000-8000-000000000001";
        private readonly ServerFixture server;

        public QualityTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void ConfigIsSavedPerStudy()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                Assert.Equal("Success", client.Post("/api/Quality/SaveQualityConfig", new { IsEnabled = true, CheckCycle = 14, Remark = "first" }).SubCode());
                // The read below shows the second save's values, so a save replaces the study's
                // config rather than adding a second one.
                Assert.Equal("Success", client.Post("/api/Quality/SaveQualityConfig", new { IsEnabled = true, CheckCycle = 30, Remark = "second" }).SubCode());
                var entity = client.Post("/api/Quality/GetQualityConfig?studyId=" + StudyA, new { })["Body"]["Entity"];
                Assert.Equal(30, (int)entity["CheckCycle"]);
                Assert.Equal("second", (string)entity["Remark"]);
                // For an unknown study id, the reply is a null entity rather than a Failure.
                Assert.Equal(JTokenType.Null, client.Post("/api/Quality/GetQualityConfig?studyId=none", new { })["Body"]["Entity"].Type);
            }
        }

        [Fact]
        public void TaskIsSavedReadListedAndDeleted()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                Assert.Equal("Success", client.Post("/api/Quality/SaveQualityTask", new { Name = "Task one", Status = 1 }).SubCode());
                var list = client.Post("/api/Quality/GetQualityTaskList", new { Keyword = "Task one", PageIndex = 1, PageSize = 10 })["Body"];
                var task = list["List"].Single();
                // StudyA is set on the task although the save did not send it.
                Assert.Equal(StudyA, (string)task["StudyId"]);
                string id = (string)task["Id"];
                Assert.Equal("Task one", (string)client.Get("/api/Quality/GetQualityTask?id=" + id)["Body"]["Entity"]["Name"]);
                // Sending the Id updates the existing task instead of adding a new one.
                Assert.Equal("Success", client.Post("/api/Quality/SaveQualityTask", new { Id = id, Name = "Task one renamed", Status = 2 }).SubCode());
                Assert.Equal(2, (int)client.Get("/api/Quality/GetQualityTask?id=" + id)["Body"]["Entity"]["Status"]);
                Assert.Equal("Success", client.Get("/api/Quality/DeleteQualityTask?id=" + id).SubCode());
                Assert.Equal(JTokenType.Null, client.Get("/api/Quality/GetQualityTask?id=" + id)["Body"]["Entity"].Type);
                // After the delete, the read gives a null entity and a second delete fails.
                Assert.Equal("Failure", client.Get("/api/Quality/DeleteQualityTask?id=" + id).SubCode());
            }
        }

        [Fact]
        public void PagedListCountsAllRowsWhileThePageIsCut()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                for (int i = 1; i <= 5; i++)
                    client.Post("/api/Quality/SaveQualityMonitor", new { Name = "Paging point " + i, QualityTaskId = "t1" });
                // PageIndex counts from 1: page 2 of size 2 skips the first two points, giving
                // points 3 and 4, while TotalCount counts all 5 matches.
                var page = client.Post("/api/Quality/GetQualityMonitorList", new { Keyword = "Paging point", PageIndex = 2, PageSize = 2 })["Body"];
                Assert.Equal(5, (int)page["TotalCount"]);
                Assert.Equal(new[] { "Paging point 3", "Paging point 4" }, page["List"].Select(p => (string)p["Name"]));
                // Page 3 holds only the fifth point.
                var last = client.Post("/api/Quality/GetQualityMonitorList", new { Keyword = "Paging point", PageIndex = 3, PageSize = 2 })["Body"];
                Assert.Single(last["List"]);
            }
        }

        [Fact]
        public void MonitorIsSavedReadAndDeleted()
        {
            using (var admin = server.Client("admin", "Admin@123"))
            {
                admin.Post("/api/Quality/SaveQualityMonitor", new { Name = "Check consent forms", Content = "all signed" });
                // The keyword matches part of the name, so "consent" finds "Check consent forms".
                var point = admin.Post("/api/Quality/GetQualityMonitorList", new { Keyword = "consent" })["Body"]["List"].Single();
                string id = (string)point["Id"];
                Assert.Equal("all signed", (string)admin.Get("/api/Quality/GetQualityMonitor?id=" + id)["Body"]["Entity"]["Content"]);
                Assert.Equal("Success", admin.Get("/api/Quality/DeleteQualityMonitor?id=" + id).SubCode());
                Assert.Empty(admin.Post("/api/Quality/GetQualityMonitorList", new { Keyword = "consent" })["Body"]["List"]);
            }
        }
    }
}
