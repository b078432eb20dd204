/*
 * One test takes a trigger through its whole life: it creates the trigger, queries it, adds three
 * actions, moves one, adds a parameter and finally deletes the trigger. After each change it
 * checks the result through the query endpoints, and later steps use the ids that earlier replies
 * returned.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    [Collection("server")]
    public class TriggerTests
    {
        private readonly ServerFixture server;

        public TriggerTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void TriggerLevelsAreSavedListedReorderedAndDeleted()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                // Count 1 means that one trigger row was written.
                Assert.Equal(1, (int)client.Post("/api/Trigger/CreateOrUpdateTrigger", new { NavId = "nav-levels", Name = "Level trigger", IsEnabled = true })["Body"]["Count"]);
                var list = client.Post("/api/Trigger/QueryListTrigger", new { NavId = "nav-levels", Name = "Level", PageIndex = 1, PageSize = 10 })["Body"];
                string id = (string)list["List"].Single()["Id"];
                Assert.Equal(1, (int)list["TotalCount"]);
                // The actions are added in the order a, b, c, and the first query expects that
                // order, so ids[0] is "a" and ids[2] is "c".
                foreach (var name in new[] { "a", "b", "c" })
                    client.Post("/api/Trigger/CreateOrUpdateTriggerAction", new { TriggerId = id, Name = name, ActionType = "Show" });
                // Local function that picks the Name of each item in a reply's list.
                string[] Names(JObject r) => r["Body"]["List"].Select(a => (string)a["Name"]).ToArray();
                var actions = client.Post("/api/Trigger/QueryListTriggerAction", new { TriggerId = id, PageIndex = 1, PageSize = 10 });
                var ids = actions["Body"]["List"].Select(a => (string)a["Id"]).ToArray();
                // Moves action a, with ShiftType 1, relative to c under this trigger; afterwards
                // the first page of two holds b and c, so a is no longer first.
                Assert.Equal("Success", client.Post("/api/Trigger/UpdateTriggerActionSortIndex", new { FromId = ids[0], ShiftType = 1, ToId = ids[2], ParentId = id }).SubCode());
                var page = client.Post("/api/Trigger/QueryListTriggerAction", new { TriggerId = id, PageIndex = 1, PageSize = 2 });
                Assert.Equal(new[] { "b", "c" }, Names(page));
                // Moving an action must not change how many actions there are.
                Assert.Equal(3, (int)page["Body"]["TotalCount"]);
                // The parameter goes to ids[1], action "b".
                client.Post("/api/Trigger/CreateOrUpdateTriggerActionParam", new { ActionId = ids[1], Name = "color", Value = "red" });
                var param = client.Post("/api/Trigger/QueryListTriggerActionParam", new { ActionId = ids[1], PageIndex = 1, PageSize = 10 })["Body"]["List"].Single();
                Assert.Equal("red", (string)client.Get("/api/Trigger/QueryOneTriggerActionParam?id=" + param["Id"])["Body"]["TriggerActionParamItem"]["Value"]);
                Assert.Equal("Success", client.Get("/api/Trigger/DeleteTrigger?id=" + id).SubCode());
                // After the delete, QueryOneTrigger returns a null TriggerItem rather than an
                // error.
                Assert.Equal(JTokenType.Null, client.Get("/api/Trigger/QueryOneTrigger?id=" + id)["Body"]["TriggerItem"].Type);
            }
        }
    }
}
