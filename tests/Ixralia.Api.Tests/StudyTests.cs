/*
 * Integration tests that call the running API over HTTP as the admin user. They check that
 * milepost events, study status changes and study-history imports appear in the listing,
 * statistics and export endpoints. Each test gets a logged-in client from the shared
 * ServerFixture, sends JSON and reads the reply's Body node, while SubCode() gives the outcome
 * code. All tests in the "server" collection share one server and its data, so a count that
 * another test may change is read just before the step that should change it.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    /// <summary>
    /// Joining the "server" collection makes xUnit share one ServerFixture with the other classes
    /// in that collection and run them one after another, not in parallel.
    /// </summary>
    [Collection("server")]
    public class StudyTests
    {
        /// <summary>
        /// Ids of two studies the server is expected to know already; the requests below refer to
        /// them by value.
        /// </summary>
        private const string StudyA = "5a1c0000-0000-4000-8000-000000000001", StudyB = "5a1c0000-0000-4000-8000-000000000002";
        private readonly ServerFixture server;

        public StudyTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void MilepostEventsArePagedAndDated()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                // The dates are posted out of order, so the page check below shows that events are
                // sorted by date and not by when they were saved.
                foreach (var date in new[] { "2026-03-01", "2026-01-01", "2026-02-01" })
                    c.Post("/api/Milepost/SaveEvent", new { Name = "Mile " + date, EventDate = date });
                // The keyword "Mile " matches all three events, so TotalCount is 3, while page 1
                // of size 2 holds only the two earliest dates.
                var page = c.Post("/api/Milepost/GetEventInfoList", new { Keyword = "Mile ", PageIndex = 1, PageSize = 2 })["Body"];
                Assert.Equal(3, (int)page["TotalCount"]);
                Assert.Equal(new[] { "Mile 2026-01-01", "Mile 2026-02-01" }, page["List"].Select(e => (string)e["Name"]));
                // SaveEvent got no StudyId, yet the event must be listed under StudyA, so the
                // server has to tag it with the session's study.
                var dates = c.Post("/api/Milepost/GetEventDateList", new { StudyIdList = new[] { StudyA } })["Body"]["List"];
                Assert.Contains(dates, e => (string)e["Name"] == "Mile 2026-03-01" && (string)e["StudyId"] == StudyA);
                // This is the earliest event on the page; once it is deleted, GetEvent must return
                // a null Entity rather than an error.
                string id = (string)page["List"][0]["Id"];
                Assert.Equal("Success", c.Get("/api/Milepost/DeleteEvent?id=" + id).SubCode());
                Assert.Equal(JTokenType.Null, c.Get("/api/Milepost/GetEvent?id=" + id)["Body"]["Entity"].Type);
            }
        }

        [Fact]
        public void FlipStudyStatusIsCountedInStatistics()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                // Reads the status summary again on every call and picks the row by name; Single
                // throws if the name is missing or repeated.
                Func<string, int> count = s => (int)c.Post("/api/Statistics/GetStudyProgressStatusSumary", new { })["Body"]["List"].Single(x => (string)x["Name"] == s)["Count"];
                // Saving status 1 first puts StudyB in a known state, and the flip from that state
                // must add one study to "Paused".
                Assert.Equal("Success", c.Post("/api/Progress/SaveStudyStatus", new { StudyId = StudyB, Status = 1 }).SubCode());
                // The baseline is read after the save, so only the flip's effect is measured.
                int paused = count("Paused");
                Assert.Equal("Success", c.Post("/api/Study/FlipStudyStatus", new { StudyId = StudyB }).SubCode());
                Assert.Equal(paused + 1, count("Paused"));
                Assert.NotNull((string)c.Get("/api/Study/GetFTimeStamp?studyId=" + StudyB)["Body"]["Entity"]["StatusTime"]);
                var summary = c.Post("/api/Statistics/GetStudySumary", new { })["Body"]["Entity"];
                // Sum(count) calls the summary four times; StudyCount must equal the total of
                // these four status rows.
                Assert.Equal(new[] { "Preparing", "Running", "Paused", "Finished" }.Sum(count), (int)summary["StudyCount"]);
                Assert.Equal(count("Paused"), (int)summary["PausedCount"]);
            }
        }

        [Fact]
        public void HistoryRowsBecomeStudiesInTheOverviewAndExport()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                // Merge must add exactly one history row.
                Assert.Equal(1, (int)c.Get("/api/StudyHistory/MergeStudyHistoryData")["Body"]["Count"]);
                // Each CreateStudies call turns one page of history rows into studies. Pages 1 and
                // 2 of size 1 give one study each, and asking for page 1 again is expected to
                // fail.
                Assert.Equal(1, (int)c.Post("/api/StudyHistory/CreateStudies", new { PageIndex = 1, PageSize = 1 })["Body"]["Count"]);
                Assert.Equal(1, (int)c.Post("/api/StudyHistory/CreateStudies", new { PageIndex = 2, PageSize = 1 })["Body"]["Count"]);
                Assert.Equal("Failure", c.Post("/api/StudyHistory/CreateStudies", new { PageIndex = 1, PageSize = 1 }).SubCode());
                // With TotalCount 2 and a page size of 1, page 2 of the overview must hold exactly
                // the study fetched here by its fixed id.
                var history = c.Get("/api/StudyHistory/GetStudy?StudyId=57d00000-0000-4000-8000-000000000002")["Body"]["Entity"];
                var view = c.Post("/api/StudyHistory/StudyOverView", new { Keyword = "HIS-", PageIndex = 2, PageSize = 1 })["Body"];
                Assert.Equal(2, (int)view["TotalCount"]);
                Assert.Equal((string)history["StudyId"], (string)view["List"].Single()["StudyId"]);
                var file = c.Post("/api/StudyHistory/ExportStudyOverView", new { Keyword = "HIS-" })["Body"];
                Assert.EndsWith(".xlsx", (string)file["Name"]);
                // The export comes back as base64; its first two bytes must be "PK", the zip
                // signature that every .xlsx file starts with.
                Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String((string)file["Data"]), 0, 2));
                // The delete reply is not checked; the overview count dropping from 2 to 1 shows
                // that the delete worked.
                c.Get("/api/IGCP/DeleteStudy?id=" + history["StudyId"]);
                Assert.Equal(1, (int)c.Post("/api/StudyHistory/StudyOverView", new { Keyword = "HIS-" })["Body"]["TotalCount"]);
            }
        }
    }
}
