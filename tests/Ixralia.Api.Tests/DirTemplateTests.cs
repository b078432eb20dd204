/*
 * Drives the directory-template endpoints end to end as admin. It creates a template and finds its
 * server-generated id by keyword. It hangs a two-level entry tree, a file rule and two template
 * references on it. It then deletes the root entry and the template, and checks that the listings
 * no longer show them.
 */
using System.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    [Collection("server")]
    public class DirTemplateTests
    {
        private readonly ServerFixture server;

        public DirTemplateTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void TemplateEntriesRulesAndRefsAreSavedListedAndSoftDeleted()
        {
            using (var client = server.Client("admin", "Admin@123"))
            {
                client.Post("/api/DirTemplate/Save", new { Name = "TMF template" });
                var list = client.Post("/api/DirTemplate/List", new { Keyword = "TMF template", PageIndex = 1, PageSize = 10 })["Body"];
                // The template id is generated by the server, so it is read back from the keyword
                // list; Single fails the test unless exactly one template matches "TMF template".
                string tpl = (string)list["List"].Single()["Id"];
                // The root entry gets a fixed id so the child entry, the rule and the delete can
                // name it without another lookup.
                client.Post("/api/DirTemplate/SaveDir", new { Id = "entry-root", TplId = tpl, Name = "01 Trial" });
                client.Post("/api/DirTemplate/SaveDir", new { TplId = tpl, ParentId = "entry-root", Name = "Protocol" });
                // DirList returns a tree: the root is the only top-level node, and the child entry
                // appears under its Children.
                var tree = client.Get("/api/DirTemplate/DirList/" + tpl)["Body"]["List"].Single();
                Assert.Equal("Protocol", (string)tree["Children"].Single()["Name"]);
                client.Post("/api/DirTemplate/SaveDirRule", new { EntryId = "entry-root", Name = "Signed protocol", FileType = "pdf" });
                Assert.Equal("pdf", (string)client.Get("/api/DirTemplate/DirRuleList/entry-root")["Body"]["List"].Single()["FileType"]);
                // Two references to different RefTplId values are saved, so the count check below
                // expects 2.
                client.Post("/api/DirTemplate/SaveTplRef", new { TplId = tpl, RefTplId = "other", Name = "ref one" });
                client.Post("/api/DirTemplate/SaveTplRef", new { TplId = tpl, RefTplId = "other2", Name = "ref two" });
                Assert.Equal(2, (int)client.Get("/api/DirTemplate/RefListByTplId?tplId=" + tpl)["Body"]["TotalCount"]);
                Assert.Equal("Success", client.Post("/api/DirTemplate/DeleteDir", new { Id = "entry-root" }).SubCode());
                // Once the root entry is deleted, the template's tree listing comes back empty.
                Assert.Empty(client.Get("/api/DirTemplate/DirList/" + tpl)["Body"]["List"]);
                client.Post("/api/DirTemplate/Delete", new { Id = tpl });
                // After the template itself is deleted, the same keyword search reports a
                // TotalCount of 0.
                Assert.Equal(0, (int)client.Post("/api/DirTemplate/List", new { Keyword = "TMF template", PageIndex = 1, PageSize = 10 })["Body"]["TotalCount"]);
            }
        }
    }
}
