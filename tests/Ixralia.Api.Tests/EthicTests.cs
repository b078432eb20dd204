/*
 * Exercises the ethics-review workflow and meeting voting against the running server. Template
 * builds a review template of three ordered nodes, with a single operation leading from Submit to
 * Meeting; DropDownListTests reuses it. Progress finds study A's progress record for one template.
 * The tests copy a template, then start a flow, move it forward and back, revoke and close it.
 * They also put the flow on a meeting wait list, record a decision, and tally members' votes per
 * meeting item.
 */
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    [Collection("server")]
    public class EthicTests
    {
        /// <summary>
        /// Same study id as IGCPTests.StudyA, so both classes work on one study.
        /// </summary>
        private const string StudyA = "5a1c0000-0000-4000-8000-000000000001";
        /// <summary>
        /// The cra user's id, matching the Cra constant in FlowTests.
        /// </summary>
        private const string Cra = "0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e02";
        private readonly ServerFixture server;

        public EthicTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>A template "name" with nodes Submit, Meeting (IsMeeting), Decision; gives its id and the node ids</summary>
        internal static (string config, JToken[] nodes) Template(HttpClient client, string name)
        {
            client.Post("/api/Ethic/SaveConfig", new { Name = name, IsOpen = true });
            // Single on the exact name fails if two templates share that name, so each caller
            // passes its own name.
            string config = (string)client.Post("/api/Ethic/GetConfigList", new { Keyword = name })["Body"]["List"].Single(c => (string)c["Name"] == name)["Id"];
            // The pre-increment gives the nodes SortIndex 1, 2 and 3, and only "Meeting" gets
            // IsMeeting true.
            int i = 0;
            foreach (var node in new[] { "Submit", "Meeting", "Decision" })
                client.Post("/api/Ethic/SaveConfigNode", new { EthicConfigId = config, Name = node, SortIndex = ++i, IsMeeting = node == "Meeting" });
            // Callers index this list as Submit, Meeting, Decision, relying on it coming back in
            // SortIndex order.
            var nodes = client.Post("/api/Ethic/GetConfigNodeList", new { EthicConfigId = config })["Body"]["List"].ToArray();
            // The only operation moves Submit to Meeting; the copy test checks that it survives
            // copying.
            client.Post("/api/Ethic/SaveConfigOperate", new { EthicConfigNodeId = (string)nodes[0]["Id"], Name = "To meeting", NextNodeId = (string)nodes[1]["Id"] });
            return (config, nodes);
        }

        internal static JToken Progress(HttpClient client, string config)
        {
            // Single on EthicConfigId requires exactly one progress record for this template in
            // study A.
            return client.Post("/api/Ethic/getEthicProgressList", new { StudyId = StudyA })["Body"]["List"].Single(p => (string)p["EthicConfigId"] == config);
        }

        [Fact]
        public void CopiedTemplateKeepsOperationsAndFlowMovesNextThenBack()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                var (config, nodes) = Template(client, "Flow rules");
                // The copy keeps the original name with " - 副本" appended and is found among the
                // open templates.
                Assert.Equal("Success", client.Get("/api/Ethic/CopyConfigFlow?configid=" + config).SubCode());
                string copy = (string)client.Get("/api/Ethic/GetConfigListIsOpen")["Body"]["List"].Single(c => (string)c["Name"] == "Flow rules - 副本")["Id"];
                var copied = client.Post("/api/Ethic/GetConfigNodeList", new { EthicConfigId = copy })["Body"]["List"];
                // In the copy, the Submit node's operation points at the copy's own Meeting node,
                // so node ids are remapped rather than reused.
                Assert.Equal((string)copied[1]["Id"], (string)client.Post("/api/Ethic/GetConfigOperateList", new { EthicConfigNodeId = (string)copied[0]["Id"] })["Body"]["List"].Single()["NextNodeId"]);
                // Starting a flow for study A on the original template creates the progress record
                // whose CurrentNodeId is the first step.
                Assert.Equal("Success", client.Get($"/api/Ethic/SaveFlowInfo?studyId={StudyA}&id={config}").SubCode());
                var progress = Progress(client, config);
                string first = (string)progress["CurrentNodeId"];
                // Id names the current step, and NextNodeId names the template node to move to.
                Assert.Equal("Success", client.Post("/api/Ethic/GoNextFlowNode", new { Id = first, NextNodeId = (string)nodes[1]["Id"] }).SubCode());
                string meeting = (string)Progress(client, config)["CurrentNodeId"];
                // Going back from the meeting step adds a new Submit step instead of reopening the
                // old one, giving the step list Submit:1, Meeting:2, Submit:0.
                Assert.Equal("Success", client.Post("/api/Ethic/GoPrevFlowNode", new { Id = meeting, Remark = "incomplete" }).SubCode());
                var steps = client.Get("/api/Ethic/GetFlowNodesList?flowid=" + progress["EthicFlowId"])["Body"]["Entity"]["NodeList"];
                Assert.Equal(new[] { "Submit:1", "Meeting:2", "Submit:0" }, steps.Select(n => n["Name"] + ":" + n["Status"]));
                string again = (string)steps[2]["Id"];
                // The new Submit step is moved to Meeting again so that it can be revoked.
                client.Post("/api/Ethic/GoNextFlowNode", new { Id = again, NextNodeId = (string)nodes[1]["Id"] });
                // Revoking from that step makes it the progress record's current node again.
                Assert.Equal("Success", client.Get("/api/Ethic/RevokeFlow?nodeid=" + again).SubCode());
                Assert.Equal(again, (string)Progress(client, config)["CurrentNodeId"]);
                Assert.Equal("Success", client.Get("/api/Ethic/CloseFlow?nodeid=" + again).SubCode());
                // Closing the flow sets the progress record's FlowStatus to 3.
                Assert.Equal(3, (int)Progress(client, config)["FlowStatus"]);
            }
        }

        [Fact]
        public void StudyWaitsForMeetingUntilPlannedAndGetsDecision()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                var (config, nodes) = Template(client, "Wait list");
                client.Get($"/api/Ethic/SaveFlowInfo?studyId={StudyA}&id={config}");
                var progress = Progress(client, config);
                client.Post("/api/Ethic/GoNextFlowNode", new { Id = (string)progress["CurrentNodeId"], NextNodeId = (string)nodes[1]["Id"] });
                string node = (string)Progress(client, config)["CurrentNodeId"];
                // Reaching the node marked IsMeeting puts the step on the meeting wait list.
                Assert.Contains(client.Get("/api/Ethic/getEthicMeetingWaitList")["Body"]["List"], w => (string)w["NodeId"] == node);
                // A meeting whose EthicList holds this progress record takes the step off the wait
                // list.
                client.Post("/api/Meeting/SaveMeeting", new { Name = "Wait board", EthicList = new[] { new { EthicId = (string)progress["Id"], Mode = 2 } } });
                Assert.DoesNotContain(client.Get("/api/Ethic/getEthicMeetingWaitList")["Body"]["List"], w => (string)w["NodeId"] == node);
                client.Post("/api/Ethic/EthicFinish", new { EthicProgressId = (string)progress["Id"], Decision = "Agree" });
                // The decision is stored per progress record and read back by its id.
                Assert.Equal("Agree", (string)client.Get("/api/Ethic/GetEthicFinish?id=" + progress["Id"])["Body"]["Entity"]["Decision"]);
                var list = client.Post("/api/Ethic/GetStudyEthicList", new { Keyword = "Wait list", PageIndex = 1, PageSize = 5 })["Body"];
                // After the decision, the study list still names Meeting as the current node.
                Assert.Equal("Meeting", (string)list["List"].Single()["CurrentNodeName"]);
            }
        }

        [Fact]
        public void MeetingVotesAreTalliedPerItem()
        {
            using (var admin = server.Client("admin", "Admin@123"))
            using (var cra = server.Client("cra", "Cra@123"))
            {
                // The admin user's id; this member hosts the meeting.
                var users = new[] { new { UserId = "0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e01", IsHost = true } };
                // The new meeting's id comes back in Body.Value.
                string id = (string)admin.Post("/api/Meeting/SaveMeeting", new { Name = "Vote board", UserList = users, EthicList = new[] { new { EthicId = "item-1", Mode = 1 } } })["Body"]["Value"];
                admin.Post("/api/Meeting/SaveMeetingUser", new { Id = id, UserList = new[] { new { UserId = Cra, IsHost = false } } });
                admin.Post("/api/Meeting/SaveMeetingEthic", new { Id = id, EthicList = new[] { new { EthicId = "item-2", Mode = 2 } } });
                var meeting = admin.Get("/api/Meeting/GetMeeting?id=" + id)["Body"]["Entity"];
                Assert.True((bool)meeting["IsCreator"]);
                // An unknown meeting id still answers with Success.
                Assert.Equal("Success", admin.Get("/api/Meeting/GetMeeting?id=none").SubCode());
                // The host plus the cra added through SaveMeetingUser makes two members.
                Assert.Equal(2, meeting["UserList"].Count());
                Assert.Equal("Success", admin.Post("/api/Meeting/SigninMeetingMultiple", new { Id = id, UserIds = new[] { users[0].UserId, Cra } }).SubCode());
                admin.Post("/api/Meeting/SaveVoteResult", new { MeetingId = id, EthicId = "item-1", Result = 1 });
                cra.Post("/api/Meeting/SaveVoteResult", new { MeetingId = id, EthicId = "item-1", Result = 3 });
                // The cra votes twice on item-1 and only the later vote counts. The tally is
                // therefore admin's 1 plus cra's 1: Agree 2, Disagree 0, Total 2.
                cra.Post("/api/Meeting/SaveVoteResult", new { MeetingId = id, EthicId = "item-1", Result = 1 });
                cra.Post("/api/Meeting/SaveVoteCode", new { MeetingId = id, EthicId = "item-1", Comment = "consent form fine" });
                var stats = admin.Get($"/api/Meeting/GetVoteStatistics?meetingId={id}&ethicId=item-1")["Body"]["Entity"];
                Assert.Equal(new[] { 2, 0, 2 }, new[] { (int)stats["Agree"], (int)stats["Disagree"], (int)stats["Total"] });
                Assert.Equal("Agree", (string)stats["Result"]);
                var summary = admin.Post($"/api/Meeting/GetVoteSummary?meetingId={id}&ethicId=item-1", new { })["Body"]["Entity"];
                // Both members signed in, each has one vote, and only the cra commented, so the
                // counts are 2, 2, 2 and 1.
                Assert.Equal(new[] { 2, 2, 2, 1 }, new[] { "UserCount", "SigninCount", "VoteCount", "CommentCount" }.Select(k => (int)summary[k]));
                Assert.Equal(1, (int)admin.Get("/api/Meeting/GetMeetingReportEthicFast?id=" + id)["Body"]["Entity"]["Total"]);
            }
        }
    }
}
