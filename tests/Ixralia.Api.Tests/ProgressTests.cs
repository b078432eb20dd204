/*
 * Drives the progress API end to end on the shared server as admin. It covers template copies,
 * charts built from node links, moving a running node forward, back and revoking it with history,
 * due nodes turning into tasks and reminders, sub-progress and node copies, and per-node settings
 * with file folders. The helpers save nodes by name, read them back with GetPavedList, resolve
 * names to ids and save every link in one call, so each test builds its own nodes before it
 * asserts. Replies are read from Body.List or Body.Entity, and SubCode is checked for Success or
 * Failure.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    /// <summary>
    /// Joining the server collection makes every test class in it share one ServerFixture, and so
    /// one running program and one database, and xUnit runs the tests of one collection one at a
    /// time.
    /// </summary>
    [Collection("server")]
    public class ProgressTests
    {
        /// <summary>
        /// These study ids are used as node owners and in study-wide calls; QualityTests uses the
        /// same values, so data made here sits beside theirs in the shared database.
        /// </summary>
        private const string StudyA = "5a1c0000-0000-4000-8000-000000000001", StudyB = "5a1c0000-0000-4000-8000-000000000002";
        /// <summary>
        /// These role ids are given node permissions through SaveProgressRole; RoleB has the same
        /// value that RolePowerTests names CRA.
        /// </summary>
        private const string PM = "20100000-0000-4000-8000-000000000001", RoleB = "20100000-0000-4000-8000-000000000002";
        private readonly ServerFixture server;

        public ProgressTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// The owner object is sent as the query, so StudyId with Stage, or IsTemplate with
        /// ProgressTemplateId, picks which nodes come back; the cast throws if List is not an
        /// array.
        /// </summary>
        private static JArray Nodes(HttpClient c, object query) => (JArray)c.Post("/api/Progress/GetPavedList", query)["Body"]["List"];

        /// <summary>
        /// Single throws when no node or more than one node has the name, so node names must be
        /// unique within the list they are looked up in.
        /// </summary>
        private static string Id(JArray list, string name) => (string)list.Single(n => (string)n["Name"] == name)["Id"];

        /// <summary>Saves the nodes, then links each to the names after its colon</summary>
        private static JArray Chart(HttpClient c, object owner, string[] names, params string[] links)
        {
            // Each name is saved in the order given, and the checks in the template copy test
            // expect GetPavedList to return them in that order.
            foreach (string name in names)
            {
                // An anonymous owner can't take a new property, so it is turned into a fresh
                // JObject to add Name.
                var node = JObject.FromObject(owner);
                node["Name"] = name;
                Assert.Equal("Success", c.Post("/api/Progress/Save", node).SubCode());
            }
            // The nodes are read back only after every save, so each name used in a link already
            // has an id.
            var nodes = Nodes(c, owner);
            // For "A:B,D" the split gives ["A","B,D"]: NodeId is A's id and ChildId joins B's and
            // D's ids with a comma. For "C:" the empty child part is filtered out, leaving an
            // empty ChildId. The query is lazy and runs while Post serialises the body, so an
            // unknown name throws there.
            var info = links.Select(l => l.Split(':')).Select(l => new { NodeId = Id(nodes, l[0]), ChildId = string.Join(",", l[1].Split(',').Where(n => n != "").Select(n => Id(nodes, n))) });
            Assert.Equal("Success", c.Post("/api/Progress/SaveProgressChartData", new { NodeInfo = info }).SubCode());
            // The nodes are read again so that the returned list carries the ChildId values that
            // were just saved.
            return Nodes(c, owner);
        }

        /// <summary>
        /// This reads the Status number of one node's running info by its id.
        /// </summary>
        private static int Status(HttpClient c, string id) => (int)c.Get("/api/Progress/GetRunningInfo?id=" + id)["Body"]["Entity"]["Status"];

        /// <summary>
        /// The test copies a template charted T1→T2 and expects the copy to have both nodes, with
        /// the link pointing at the copy's own node, and to lose its nodes when the copy is
        /// deleted.
        /// </summary>
        [Fact]
        public void TemplateCopyBringsItsNodes()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                // The save result is not checked; if nothing is saved, the Single on the next line
                // throws.
                c.Post("/api/Progress/SaveTemplate", new { Name = "Copy source", Stage = 10 });
                string tpl = (string)c.Get("/api/Progress/GetTemplateList")["Body"]["List"].Single(t => (string)t["Name"] == "Copy source")["Id"];
                Chart(c, new { IsTemplate = true, ProgressTemplateId = tpl, Stage = 10 }, new[] { "T1", "T2" }, "T1:T2");
                Assert.Equal("Success", c.Post("/api/Progress/ProgressTemplateCopy", new { TemplateId = tpl }).SubCode());
                // The copy is expected to be named after its source with "-copy" appended.
                var copy = c.Get("/api/Progress/GetTemplateList")["Body"]["List"].Single(t => (string)t["Name"] == "Copy source-copy");
                var nodes = Nodes(c, new { IsTemplate = true, ProgressTemplateId = (string)copy["Id"] });
                Assert.Equal(new[] { "T1", "T2" }, nodes.Select(n => (string)n["Name"]));
                // The ids on both sides come from the copy's node list, so this shows that the
                // link was remapped onto the copied nodes.
                Assert.Equal((string)nodes[1]["Id"], (string)nodes[0]["ChildId"]);
                Assert.Equal("Success", c.Get("/api/Progress/DeleteTemplate?id=" + copy["Id"]).SubCode());
                // Deleting the template is expected to delete its nodes as well.
                Assert.Empty(Nodes(c, new { IsTemplate = true, ProgressTemplateId = (string)copy["Id"] }));
            }
        }

        /// <summary>
        /// With the links A→B,D, B→C and D→C, each node's step is one past its parent's: A is 1, B
        /// and D are 2, and C, reached from both, is listed once at 3.
        /// </summary>
        [Fact]
        public void ChartIsComputedFromLinksInOrder()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                var owner = new { StudyId = StudyB, Stage = 30 };
                // The names are saved as C, A, B, D, so the expected order can only come from the
                // links, not from the save order.
                Chart(c, owner, new[] { "C", "A", "B", "D" }, "A:B,D", "B:C", "D:C", "C:");
                // The calculation takes only StudyId; the stage is given when the result is read.
                Assert.Equal("Success", c.Post("/api/Progress/CalculateChartProgress", new { StudyId = StudyB }).SubCode());
                var chart = c.Post("/api/Progress/GetChartProgress", new { StudyId = StudyB, Stage = 30 })["Body"]["List"];
                Assert.Equal(new[] { "A:1", "B:2", "D:2", "C:3" }, chart.Select(n => n["Name"] + ":" + n["Step"]));
            }
        }

        /// <summary>
        /// A template Start→Next with a reminder on Start is started for StudyB, and each move is
        /// checked on the Status pair of both nodes and on Start's history.
        /// </summary>
        [Fact]
        public void RunningMovesForwardBackAndRevokesWithHistory()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                c.Post("/api/Progress/SaveTemplate", new { Name = "Run template", Stage = 10 });
                string tpl = (string)c.Get("/api/Progress/GetTemplateList")["Body"]["List"].Single(t => (string)t["Name"] == "Run template")["Id"];
                var template = Chart(c, new { IsTemplate = true, ProgressTemplateId = tpl, Stage = 10 }, new[] { "Start", "Next" }, "Start:Next");
                // The reminder is saved against the template's node id, not a study node.
                c.Post("/api/Progress/SaveProgressRemind", new { ProgressTemplateId = tpl, ProgressId = Id(template, "Start"), Stage = 10, Name = "RT", Days = 1 });
                Assert.Equal("Success", c.Get($"/api/Progress/InitRunning?studyId={StudyB}&progressTemplateId={tpl}&stage=10").SubCode());
                var nodes = Nodes(c, new { StudyId = StudyB, Stage = 10 });
                string start = Id(nodes, "Start"), next = Id(nodes, "Next");
                // After InitRunning the study holds reminder RT pointing at the study's own Start
                // node, so the template reminder was carried over and remapped.
                Assert.Equal("RT:" + start, string.Join(",", c.Post("/api/Progress/GetProgressRemindList", new { StudyId = StudyB, Stage = 10 })["Body"]["List"].Select(r => r["Name"] + ":" + r["ProgressId"])));
                // Straight after the start, the statuses are expected to be 1 for Start and 0 for
                // Next.
                Assert.Equal(new[] { 1, 0 }, new[] { Status(c, start), Status(c, next) });

                // The remark given here is what GetRecord returns further down.
                Assert.Equal("Success", c.Post("/api/Progress/NextProgress", new { Id = start, Remark = "ready" }).SubCode());
                Assert.Equal(new[] { 2, 1 }, new[] { Status(c, start), Status(c, next) });
                // A second NextProgress on the node that has already moved on is expected to fail.
                Assert.Equal("Failure", c.Post("/api/Progress/NextProgress", new { Id = start }).SubCode());
                // PrevProgress is called on the following node, and it is expected to restore both
                // statuses to their values right after the start.
                Assert.Equal("Success", c.Post("/api/Progress/PrevProgress", new { Id = next }).SubCode());
                Assert.Equal(new[] { 1, 0 }, new[] { Status(c, start), Status(c, next) });

                // The result is not checked; RevokeProgress on Start then undoes this move.
                c.Post("/api/Progress/NextProgress", new { Id = start });
                Assert.Equal("Success", c.Post("/api/Progress/RevokeProgress", new { Id = start }).SubCode());
                Assert.Equal(new[] { 1, 0 }, new[] { Status(c, start), Status(c, next) });
                // Start's history lists the actions newest first, and it includes the Prev that
                // was called on Next's id, for five entries in all.
                var history = c.Get("/api/Progress/GetHistoryList?id=" + start)["Body"]["List"];
                Assert.Equal(new[] { "Revoke", "Next", "Prev", "Next", "Init" }, history.Select(h => (string)h["Action"]));
                // Only the first NextProgress carried a remark, so the single record holds
                // "ready".
                Assert.Equal("ready", (string)c.Post("/api/Progress/GetRecord", new { ProgressId = start })["Body"]["List"][0]["Content"]);
                // The navigation tree is expected to list the stage's nodes as its children in
                // chart order.
                var tree = c.Post("/api/Progress/GetNavList", new { StudyId = StudyB, Stage = 10 })["Body"]["Entity"];
                Assert.Equal(new[] { "Start", "Next" }, tree["Children"].Select(n => (string)n["Name"]));
            }
        }

        /// <summary>
        /// StudyA gets a due node with a role and a reminder, and StudyB gets the same with its
        /// task and reminder switches off. The test then checks that only StudyA's node yields one
        /// task and one reminder, and that neither comes back after it is handled and cleared.
        /// </summary>
        [Fact]
        public void DueNodeBecomesTaskAndReminder()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                var owner = new { StudyId = StudyA, Stage = 20 };
                string node = Id(Chart(c, owner, new[] { "Due now" }, "Due now:"), "Due now");
                // The reply of this InitRunning call, which has an empty template id, is not
                // checked.
                c.Get($"/api/Progress/InitRunning?studyId={StudyA}&progressTemplateId=&stage=20");
                c.Post("/api/Progress/SaveProgressRole", new { RoleId = PM, StudyId = StudyA, ProgressIds = node });
                c.Post("/api/Progress/SaveProgressRemind", new { ProgressId = node, Stage = 20, Name = "Due now", Days = 2, Content = "act" });
                // The switches are turned off before StudyB's node exists; the last two assertions
                // check their effect.
                c.Post("/api/Progress/SaveProgressSwitch", new { StudyId = StudyB, IsTask = false, IsRemind = false });
                string off = Id(Chart(c, new { StudyId = StudyB, Stage = 20 }, new[] { "Switched off" }, "Switched off:"), "Switched off");
                c.Get($"/api/Progress/InitRunning?studyId={StudyB}&progressTemplateId=&stage=20");
                c.Post("/api/Progress/SaveProgressRole", new { RoleId = RoleB, StudyId = StudyB, ProgressIds = off });
                c.Post("/api/Progress/SaveProgressRemind", new { StudyId = StudyB, ProgressId = off, Stage = 20, Name = "Switched off", Days = 2 });
                // GetTaskInfo is called a second time, and the TotalCount of 1 below shows that
                // the repeat adds no duplicate task.
                Assert.Equal("Success", c.Get("/api/Progress/GetTaskInfo").SubCode());
                c.Get("/api/Progress/GetTaskInfo");
                var tasks = c.Post("/api/Task/GetTaskRow", new { Keyword = "Due now", PageIndex = 1, PageSize = 10 })["Body"];
                Assert.Equal(1, (int)tasks["TotalCount"]);
                Assert.Equal(node, (string)tasks["List"][0]["ProgressId"]);
                // The same task can be admitted once; a second AdmitTask on its id is expected to
                // fail.
                Assert.Equal("Success", c.Get("/api/Task/AdmitTask?taskid=" + tasks["List"][0]["Id"]).SubCode());
                Assert.Equal("Failure", c.Get("/api/Task/AdmitTask?taskid=" + tasks["List"][0]["Id"]).SubCode());

                // GetProgressInfo runs before the reminder list is read, and Single expects
                // exactly one "Due now" reminder.
                c.Get("/api/Progress/GetProgressInfo");
                var remind = c.Post("/api/Task/GetTaskRemindRow", new { Keyword = "Due now" })["Body"]["List"].Single();
                Assert.Equal("Success", c.Get("/api/Task/ReadTaskRemind?id=" + remind["Id"]).SubCode());
                // The reminder was marked read first; after ClearTaskData it is expected to be
                // gone from the list.
                c.Get("/api/Task/ClearTaskData");
                Assert.Empty(c.Post("/api/Task/GetTaskRemindRow", new { Keyword = "Due now" })["Body"]["List"]);
                // Both calls run again after the clear, and they must not bring back the task or
                // the reminder for "Due now".
                c.Get("/api/Progress/GetTaskInfo");
                c.Get("/api/Progress/GetProgressInfo");
                Assert.Empty(c.Post("/api/Task/GetTaskRow", new { Keyword = "Due now" })["Body"]["List"]);
                Assert.Empty(c.Post("/api/Task/GetTaskRemindRow", new { Keyword = "Due now" })["Body"]["List"]);
                // StudyB's tasks are read through the IGCP list, and they are expected to be
                // empty.
                Assert.Empty(c.Post("/api/IGCP/GetTaskList", new { StudyId = StudyB, Keyword = "Switched off" })["Body"]["List"]);
                Assert.Empty(c.Post("/api/Task/GetTaskRemindRow", new { StudyId = StudyB, Keyword = "Switched off" })["Body"]["List"]);
            }
        }

        /// <summary>
        /// A dynamic node with one child is checked: no sub-progress exists for data "s1" until it
        /// is initialised. Once initialised, it holds a copy of the child and is listed under the
        /// node, and copying the node brings its child along.
        /// </summary>
        [Fact]
        public void SubProgressAndNodeCopyBringChildNodes()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                c.Post("/api/Progress/Save", new { StudyId = StudyA, Stage = 30, Name = "Per site", IsDynamic = true });
                string dynamicNode = Id(Nodes(c, new { StudyId = StudyA, Stage = 30 }), "Per site");
                c.Post("/api/Progress/Save", new { StudyId = StudyA, Stage = 30, Name = "Site visit", ParentId = dynamicNode });
                // Before initialisation, the lookup is expected to return a null entity rather
                // than fail.
                Assert.Equal(JTokenType.Null, c.Post("/api/Progress/CheckAndGetSubProgress", new { ProgressId = dynamicNode, DataId = "s1" })["Body"]["Entity"].Type);
                var sub = c.Post("/api/Progress/CheckAndInitSubProgress", new { ProgressId = dynamicNode, DataId = "s1", Name = "Site 1" })["Body"]["Entity"];
                Assert.Equal("Site visit", (string)sub["Nodes"].Single()["Name"]);
                // The single copied child is expected to start with Status 1.
                Assert.Equal(1, (int)sub["Nodes"][0]["Status"]);
                Assert.Equal((string)sub["Id"], (string)c.Get("/api/Progress/DynamicProgressList?dy_Id=" + dynamicNode)["Body"]["List"].Single()["Id"]);
                Assert.Equal("Success", c.Post("/api/Progress/ProgressCopy", new { ProgressId = dynamicNode }).SubCode());
                var nodes = Nodes(c, new { StudyId = StudyA, Stage = 30 });
                // The last node in the list is expected to be the copied child, whose ParentId is
                // the new "Per site-copy" node.
                Assert.Equal(Id(nodes, "Per site-copy"), (string)nodes.Last()["ParentId"]);
            }
        }

        /// <summary>
        /// The test checks that a node's events, the study's debug switch and debug logs are kept.
        /// It then checks that InitStudyFile creates a folder named after the node inside the
        /// study's folder in the stub's state.
        /// </summary>
        [Fact]
        public void NodeSettingsAndFileFoldersAreKept()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                c.Post("/api/Progress/Save", new { StudyId = StudyB, Stage = 20, Name = "Settings node" });
                string node = Id(Nodes(c, new { StudyId = StudyB, Stage = 20 }), "Settings node");
                c.Post("/api/Progress/SaveProgressEvent", new { ProgressId = node, Name = "Kick-off" });
                Assert.Equal("Kick-off", (string)c.Get("/api/Progress/GetProgressEventList?progressId=" + node)["Body"]["List"].Single()["Name"]);
                c.Post("/api/Progress/SaveProgressSwitch", new { StudyId = StudyB, IsDebug = true });
                Assert.True((bool)c.Get("/api/Progress/GetProgressSwitch?StudyId=" + StudyB)["Body"]["Entity"]["IsDebug"]);
                // The log is saved with one Name/Value item, and the log's ItemIds are used below
                // to read that item back.
                c.Post("/api/Progress/SaveProgressDebugLog", new { StudyId = StudyB, ProgressId = node, ProgressName = "Settings node", Content = "x", Items = new[] { new { Name = "k", Value = "v" } } });
                var log = c.Post("/api/Progress/GetProgressDebugLogList", new { StudyId = StudyB, ProgressId = node, PageIndex = 1, PageSize = 5 })["Body"]["List"].Single();
                Assert.Equal("v", (string)c.Get("/api/Progress/GetProgressDebugLogItemList?ItemIds=" + log["ItemIds"])["Body"]["List"].Single()["Value"]);
                // Deleting the study's debug logs is expected to leave no users in its debug-log
                // user list.
                Assert.Equal("Success", c.Get("/api/Progress/DeleteDebugLog?StudyId=" + StudyB).SubCode());
                Assert.Empty(c.Get("/api/Progress/GetProgressDebugLogUserList?StudyId=" + StudyB)["Body"]["List"]);

                Assert.Equal("Success", c.Get("/api/Progress/InitStudyFile?studyId=" + StudyB).SubCode());
                // The folders are read straight from the JSON file the stub keeps under StubState;
                // each property value of that file is one folder object.
                var folders = JObject.Parse(File.ReadAllText(Path.Combine(server.StubState, "alfresco.json"))).Properties().Select(p => p.Value).ToList();
                // The study's folder is found as the single one whose name contains the study id.
                var study = folders.Single(f => ((string)f["name"]).Contains(StudyB));
                Assert.Contains(folders, f => (string)f["name"] == "Settings node" && (string)f["parentId"] == (string)study["id"]);
            }
        }
    }
}
