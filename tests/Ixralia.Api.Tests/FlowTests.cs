/*
 * Tests the approval-flow endpoints with the admin, cra and pi logins. Each test takes unique
 * report ids from NewReport, so searches by keyword see only its own flows. Submit starts an
 * ad-hoc flow with one node per user, Steps lists the calling user's steps for a report by status,
 * and Log reads the action names of the report's history. Every Steps check depends on which
 * client calls it. The tests cover category, template and reminder settings, then submit, pass,
 * reject, transfer, added nodes, pass-back, cancel, one-call pass and clearing of flow data.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    [Collection("server")]
    public class FlowTests
    {
        /// <summary>
        /// User ids behind the admin, cra and pi logins that server.Client signs in with.
        /// </summary>
        private const string Admin = "0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e01", Cra = "0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e02", Pi = "0b8f2a8e-4d2c-4f57-9c3e-1a2b3c4d5e03";
        private readonly ServerFixture server;

        public FlowTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Format "N" gives 32 hex digits without dashes; the id also serves as the flow name and
        /// as the search keyword in Steps.
        /// </summary>
        private static string NewReport() => "report-" + Guid.NewGuid().ToString("N");

        /// <summary>Submits the report with a node per user (cra, then admin by default)</summary>
        private static void Submit(HttpClient client, string report, params string[] users)
        {
            // With no users given, the default order is cra first, admin second.
            users = users.Length > 0 ? users : new[] { Cra, Admin };
            // Node names and sort indexes are 1-based by position: {Cra, Admin} gives Node 1 for
            // cra and Node 2 for admin. Any id other than Admin or Cra is named "pi".
            var list = users.Select((u, i) => new { NodeName = "Node " + (i + 1), SortIndex = i + 1, UserId = u, UserName = u == Admin ? "admin" : u == Cra ? "cra" : "pi" });
            Assert.Equal("Success", client.Post("/api/Flow/SubmitFlow", new { ReportId = report, Name = report, FlowNodeUserList = list }).SubCode());
        }

        /// <summary>The caller's steps of the report in the status (1 pending, 2 passed)</summary>
        private static JToken[] Steps(HttpClient client, string report, int status = 1)
        {
            // A page of 10 is enough because the keyword is the report id.
            return client.Post("/api/Flow/GetFlowListByUserId", new { ProcessingStatus = status, Keyword = report, PageIndex = 1, PageSize = 10 })["Body"]["List"].ToArray();
        }

        private static string[] Log(HttpClient client, string report)
        {
            return client.Get("/api/Flow/GetFlowLog?id=" + report)["Body"]["List"].Select(l => (string)l["Action"]).ToArray();
        }

        [Fact]
        public void ReportIsSubmittedFromATemplateOfItsCategory()
        {
            using (var admin = server.Client("admin", "Admin@123"))
            using (var cra = server.Client("cra", "Cra@123"))
            {
                admin.Post("/api/Flow/SaveFlowConfigRemind", new { CategoryId = "remind-cat", RemindDays = 3 });
                // The reminder setting is found through its category, read by id, deleted, and the
                // category's list is then empty.
                string id = (string)admin.Post("/api/Flow/GetFlowConfigRemindList", new { CategoryId = "remind-cat" })["Body"]["List"].Single()["Id"];
                Assert.Equal(3, (int)admin.Get("/api/Flow/GetFlowConfigRemind?id=" + id)["Body"]["Entity"]["RemindDays"]);
                Assert.Equal("Success", admin.Get("/api/Flow/DeleteFlowConfigRemind?id=" + id).SubCode());
                Assert.Empty(admin.Post("/api/Flow/GetFlowConfigRemindList", new { CategoryId = "remind-cat" })["Body"]["List"]);

                admin.Post("/api/Flow/CreateOrUpdateCategory", new { Name = "Template category" });
                var page = admin.Post("/api/Flow/GetCategoryList", new { Keyword = "Template category", PageIndex = 1, PageSize = 5 })["Body"];
                Assert.Equal(1, (int)page["TotalCount"]);
                string category = (string)page["List"][0]["Id"];
                var template = admin.Post("/api/Flow/CreateOrUpdateFlowTemplate", new { CategoryId = category, Name = "Monitoring report", IsAuto = true, FlowDivide = 1 })["Body"]["Entity"];
                string templateId = (string)template["Id"];
                Assert.Equal("Monitoring report", (string)admin.Get("/api/Flow/GetFlowTemplate?id=" + templateId)["Body"]["Entity"]["Name"]);
                Assert.Equal(1, (int)admin.Post("/api/Flow/GetFlowTemplateList", new { CategoryId = category, PageIndex = 1, PageSize = 5 })["Body"]["TotalCount"]);
                admin.Post("/api/Flow/CreateOrUpdateTempNode", new { TemplateId = templateId, Name = "Check", SortIndex = 1 });
                admin.Post("/api/Flow/CreateOrUpdateTempNode", new { TemplateId = templateId, Name = "Extra", SortIndex = 2 });
                var nodes = admin.Get("/api/Flow/GetTempNodeList?templateId=" + templateId)["Body"]["List"];
                // CreateUserId is the caller, here admin.
                Assert.Equal(Admin, (string)admin.Get("/api/Flow/GetTempNode?id=" + nodes[0]["Id"])["Body"]["Entity"]["CreateUserId"]);
                // Deleting "Extra" leaves "Check" as the template's only node, which the submitted
                // flow later shows.
                Assert.Equal("Success", admin.Get("/api/Flow/DeleteTempNode?id=" + nodes[1]["Id"]).SubCode());
                admin.Post("/api/Flow/CreateOrUpdateTempNodeUser", new { NodeId = nodes[0]["Id"], NodeUserList = new[] { new { UserId = Cra, UserName = "cra" } } });
                Assert.Equal(Cra, (string)admin.Get("/api/Flow/GetFlowTemplateNodeUserList?nodeId=" + nodes[0]["Id"])["Body"]["List"].Single()["UserId"]);

                string report = NewReport();
                // With a TemplateId and no user list, the flow takes its nodes and users from the
                // template, so cra's only pending step is "Check".
                Assert.Equal("Success", admin.Post("/api/Flow/SubmitFlow", new { ReportId = report, TemplateId = templateId, Name = report }).SubCode());
                // A second submit for the same report id fails.
                Assert.Equal("Failure", admin.Post("/api/Flow/SubmitFlow", new { ReportId = report, TemplateId = templateId }).SubCode());
                var step = Steps(cra, report).Single();
                Assert.Equal("Check", (string)step["NodeName"]);
                Assert.Equal(category, (string)step["CategoryId"]);
                var info = admin.Get("/api/Flow/GetFlowInfo?id=" + report)["Body"]["Entity"];
                Assert.Equal(category, (string)info["CategoryId"]);
                Assert.True((bool)info["IsAuto"]);
                Assert.Equal("Success", admin.Get("/api/Flow/DeleteCategory?id=" + category).SubCode());
                // After the category is deleted, GetCategory answers with a null Entity.
                Assert.Equal(JTokenType.Null, admin.Get("/api/Flow/GetCategory?id=" + category)["Body"]["Entity"].Type);
            }
        }

        [Fact]
        public void TwoNodeFlowPassesToItsEnd()
        {
            string report = NewReport();
            using (var admin = server.Client("admin", "Admin@123"))
            using (var cra = server.Client("cra", "Cra@123"))
            {
                Submit(admin, report);
                // Admin holds the second node, so nothing is pending for admin until cra passes.
                Assert.Empty(Steps(admin, report));
                // Admin cannot pass a step it does not currently hold.
                Assert.Equal("Failure", admin.Post("/api/Flow/PassFlowUser", new { ReportId = report }).SubCode());
                Assert.Equal("Success", cra.Post("/api/Flow/PassFlowUser", new { ReportId = report, Describe = "checked" }).SubCode());
                var step = Steps(admin, report).Single();
                Assert.Equal("Node 2", (string)step["NodeName"]);
                // A pending step can also be looked up by its NodeId.
                Assert.Equal("Node 2", (string)admin.Get("/api/Flow/GetByUserId?nodeId=" + step["NodeId"])["Body"]["Entity"]["NodeName"]);
                // The step is passed here by NodeId instead of ReportId.
                admin.Post("/api/Flow/PassFlowUser", new { NodeId = step["NodeId"] });
                // Once the last node passes, admin's passed list (status 2) shows FlowStatus 2.
                Assert.Equal(2, (int)Steps(admin, report, 2).Single()["FlowStatus"]);
                // The log holds Submit, one Pass per node, then End, and entry 1 is cra's pass.
                Assert.Equal(new[] { "Submit", "Pass", "Pass", "End" }, Log(admin, report));
                Assert.Equal("cra", (string)admin.Get("/api/Flow/GetFlowLog?id=" + report)["Body"]["List"][1]["UserName"]);
            }
        }

        [Fact]
        public void RejectGoesBackToTheChosenNode()
        {
            string report = NewReport();
            using (var admin = server.Client("admin", "Admin@123"))
            using (var cra = server.Client("cra", "Cra@123"))
            {
                Submit(admin, report);
                string first = (string)Steps(cra, report).Single()["NodeId"];
                cra.Post("/api/Flow/PassFlowUser", new { ReportId = report });
                // Admin, holding Node 2, rejects back to Node 1 by its node id. The cra then
                // becomes pending on that same node id, and Reject is logged last.
                Assert.Equal("Success", admin.Post("/api/Flow/RejectFlow", new { ReportId = report, RejectNodeId = first, Describe = "redo" }).SubCode());
                Assert.Empty(Steps(admin, report));
                Assert.Equal(first, (string)Steps(cra, report).Single()["NodeId"]);
                Assert.Equal("Reject", Log(admin, report).Last());
            }
        }

        [Fact]
        public void TransferMovesThePendingStep()
        {
            string report = NewReport();
            using (var admin = server.Client("admin", "Admin@123"))
            using (var cra = server.Client("cra", "Cra@123"))
            using (var pi = server.Client("pi", "Pi@123"))
            {
                Submit(admin, report);
                // The transfer takes cra's pending step and gives it to pi.
                Assert.Equal("Success", cra.Post("/api/Flow/FlowTransfer", new { ReportId = report, ToUserId = Pi, ToUserName = "pi" }).SubCode());
                Assert.Empty(Steps(cra, report));
                var step = Steps(pi, report).Single();
                // On that node, the user entries read status 4 and then 1.
                Assert.Equal(new[] { 4, 1 }, admin.Get("/api/Flow/GetFlowNodeUserList?nodeId=" + step["NodeId"])["Body"]["List"].Select(u => (int)u["Status"]));
                Assert.Equal("Success", pi.Post("/api/Flow/PassFlowUser", new { ReportId = report }).SubCode());
                // Pi's pass moves the flow on to admin's Node 2.
                Assert.Single(Steps(admin, report));
            }
        }

        [Fact]
        public void ApproversAreAddedAndFlowsWithdrawnPassedAndCleared()
        {
            string report = NewReport(), other = NewReport();
            using (var admin = server.Client("admin", "Admin@123"))
            using (var cra = server.Client("cra", "Cra@123"))
            using (var pi = server.Client("pi", "Pi@123"))
            {
                // The order is reversed here: admin holds Node 1 and cra holds Node 2.
                Submit(admin, report, Admin, Cra);
                // The added node for pi comes after admin's current node and before cra's Node 2.
                Assert.Equal("Success", admin.Post("/api/Flow/AddNextFlowNode", new { ReportId = report, Name = "Added", FlowNodeUserList = new[] { new { UserId = Pi, UserName = "pi" } } }).SubCode());
                admin.Post("/api/Flow/PassFlowUser", new { ReportId = report });
                var step = Steps(pi, report).Single();
                Assert.Equal("Added", (string)step["NodeName"]);
                // Adding cra to the Added node gives cra a pending step there as well.
                admin.Post("/api/Flow/CreateOrUpdateNodeUser", new { NodeId = step["NodeId"], NodeUserList = new[] { new { UserId = Cra, UserName = "cra" } } });
                Assert.Single(Steps(cra, report));
                // Pi's pass-back moves the flow to Node 2, and cra's pending step on Added
                // disappears, leaving a single step.
                Assert.Equal("Success", pi.Post("/api/Flow/PassFlowUserBack", new { ReportId = report }).SubCode());
                Assert.Equal("Node 2", (string)Steps(cra, report).Single()["NodeName"]);
                Assert.Equal("Success", admin.Post("/api/Flow/CancelFlow", new { ReportId = report, Describe = "withdrawn" }).SubCode());
                Assert.Empty(Steps(cra, report));
                // A pass-back is logged as PassNode, and adding a node is logged as AddNode.
                Assert.Equal(new[] { "Submit", "AddNode", "Pass", "PassNode", "Cancel" }, Log(admin, report));

                Submit(admin, other);
                // PassFlow takes only the report id and finishes the whole flow in one call, after
                // which it appears in cra's passed list with FlowStatus 2.
                Assert.Equal("Success", admin.Get("/api/Flow/PassFlow?reportId=" + other).SubCode());
                Assert.Equal(2, (int)Steps(cra, other, 2).Single()["FlowStatus"]);
                // ClearFlowData takes no report id; afterwards the other report's log is empty.
                Assert.Equal("Success", admin.Get("/api/Flow/ClearFlowData").SubCode());
                Assert.Empty(Log(admin, other));
            }
        }
    }
}
