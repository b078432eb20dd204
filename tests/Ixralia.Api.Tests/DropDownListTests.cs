/*
 * Checks the DropDownList endpoints, which return lists whose Name values are compared, against
 * data the tests create first. The helpers Form, Row and Ok are imported statically from
 * IGCPTests: Form builds a throwaway form, Row stores a data row, and Ok asserts a Success sub
 * code. The first test covers lists drawn from a form's design (navs, dictionary entries,
 * unselected layout items) and from its saved data (linked rows, a sponsor data set). The second
 * test covers progress trees, ethic nodes, permission pages, the area tree, translated step types
 * and reminders posted to the stub service.
 */
using System.Linq;
using System.Net.Http;
using Xunit;
using static Ixralia.Api.Tests.IGCPTests;

namespace Ixralia.Api.Tests
{
    [Collection("server")]
    public class DropDownListTests
    {
        private readonly ServerFixture server;

        public DropDownListTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Sends a POST when a body is given and a GET otherwise (through Ok), then projects
        /// Body.List to its Name strings in server order, so the array comparisons below depend on
        /// that order.
        /// </summary>
        private static string[] Names(HttpClient c, string action, object body = null) => Ok(c, "/api/DropDownList/" + action, body)["Body"]["List"].Select(e => (string)e["Name"]).ToArray();

        [Fact]
        public void FormListsComeFromTheDesignAndTheData()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                // Form returns the random key plus "n"; trimming the trailing 'n' recovers the key
                // k, e.g. "i0f3a9c1en" gives "i0f3a9c1e". The key's eight characters are hex
                // digits, so only the suffix is removed.
                string nav = Form(c, "ddForm", "DdPeople", "Name", "Sex"), k = nav.TrimEnd('n');
                Ok(c, "/api/Config/SaveItemDictionary", new { Id = "dd-dict", Name = "Sex", Flag = "ddSex" });
                Ok(c, "/api/Config/SaveItemDictionaryEntry", new { Id = "dd-m", DictionaryId = "dd-dict", Name = "Male", Value = "M" });
                // Re-saving the Sex item under its existing id links it to the dictionary and
                // renames it from "Sex name" to "Sex", which the unselected-items check later
                // relies on.
                Ok(c, "/api/Config/SaveFormItem", new { Id = k + "Sex", NavId = nav, Name = "Sex", Flag = "Sex", DictionaryId = "dd-dict" });
                Row(c, nav, StudyA, "Name=Ann", "Sex=M");
                // Version id k + "v" is the one Form created, and its only nav is named after the
                // table, "DdPeople".
                Assert.Equal(new[] { "DdPeople" }, Names(c, $"FormNavIsForm?versionId={k}v&id="));
                Assert.Equal(new[] { "Male" }, Names(c, "FormItemByInner?itemId=" + k + "Sex"));
                // Linkage lists the Name values of rows whose Sex item equals "M", so Ann's row
                // yields ["Ann"].
                Assert.Equal(new[] { "Ann" }, Names(c, "FormItemByLinkage", new { ItemId = k + "Name", LinkItemId = k + "Sex", LinkValue = "M" }));
                Ok(c, "/api/Config/SaveFormLayout", new { Id = k + "l", NavId = nav, Name = "Layout", Flag = k + "l" });
                Ok(c, "/api/Config/AddFormLayoutItem", new { LayoutId = k + "l", ItemIdList = new[] { k + "Name" } });
                // With Name put on the layout, Sex is the only item of the form left unselected.
                Assert.Equal(new[] { "Sex" }, Names(c, "FormLayoutItemUnselected?layoutId=" + k + "l"));
                using (var anonymous = server.Client())
                {
                    // The anonymous client carries no login. Its Sponsor list is empty until a
                    // SponsorDataSet is defined for the form and a row is saved.
                    Assert.Empty(Names(anonymous, "Sponsor"));
                    Ok(c, "/api/Config/SaveFormDataSet", new { NavId = nav, Name = "SponsorDataSet" });
                    using (var pi = server.Client("pi", "Pi@123"))
                        Row(pi, nav, null, "Name=Acme");
                    Assert.Equal(new[] { "Acme" }, Names(anonymous, "Sponsor"));
                }
            }
        }

        [Fact]
        public void OtherListsComeFromTheirStoredSources()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                string progressQuery = "&isTemplate=false&ProgressTemplateId=&studyId=" + StudyA;
                c.Post("/api/Progress/Save", new { StudyId = StudyA, Name = "dd root" });
                // The freshly saved node is picked by name out of the ProgressByRoot list, which
                // is queried with an empty id for study A.
                string root = (string)Ok(c, "/api/DropDownList/ProgressByRoot?id=" + progressQuery)["Body"]["List"].Single(n => (string)n["Name"] == "dd root")["Id"];
                c.Post("/api/Progress/Save", new { StudyId = StudyA, Name = "dd child", ParentId = root });
                // Keeping only names that start with "dd" ignores other children that may exist
                // under the same node.
                Assert.Equal(new[] { "dd child" }, Names(c, "Progress?id=" + root + progressQuery).Where(n => n.StartsWith("dd")));

                var (config, nodes) = EthicTests.Template(c, "dd ethic");
                // For the template's first node (Submit), GetOtherEthicNodes returns the other two
                // nodes in their sort order.
                Assert.Equal(new[] { "Meeting", "Decision" }, Names(c, "GetOtherEthicNodes", new { Id = (string)nodes[0]["Id"], EthicConfigId = config }));
                Ok(c, "/api/Power/SavePower", new { Id = "dd-top", Name = "Top" });
                Ok(c, "/api/Power/SavePower", new { Id = "dd-leaf", ParentId = "dd-top", Name = "Leaf page" });
                // Of the two saved permission entries, only the child page appears in the Nav
                // list; the parent "Top" does not.
                Assert.Equal(new[] { "Leaf page" }, Names(c, "Nav").Where(n => n == "Leaf page" || n == "Top"));
                // This expects stored area data that this test does not create.
                Assert.Equal("海淀区", (string)Ok(c, "/api/DropDownList/GetAreaTree")["Body"]["List"][0]["Children"][0]["Name"]);

                Ok(c, "/api/Translate/UpTranslate", new { List = new[] { new { ObjectId = "st-screen", Language = "en-US", Name = "Screening" } } });
                // The LangKey header stays on this client for every later request. With it, the
                // step type "st-screen" shows its translated name, while the untranslated step
                // keeps "随访".
                c.DefaultRequestHeaders.Add("LangKey", "en-US");
                Assert.Equal(new[] { "Screening", "随访" }, Names(c, "DropDownListStepTypeId?ftype=1"));
                // The reminder is posted straight to the stub service with a separate HttpClient,
                // and GetRemindDropDownList must then include it.
                new HttpClient().PostAsync(server.StubUrl + "/igcp/remind", new StringContent("{\"Name\":\"Visit window\"}")).Wait();
                Assert.Contains("Visit window", Names(c, "GetRemindDropDownList"));
            }
        }
    }
}
