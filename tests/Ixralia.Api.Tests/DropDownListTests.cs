using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;
using static Ixralia.Api.Tests.IGCPTests;

namespace Ixralia.Api.Tests
{
    [Collection("server")]
    public class DropDownListTests
    {
        private const string StudyA = "5a1c0000-0000-4000-8000-000000000001";
        private readonly ServerFixture server;

        public DropDownListTests(ServerFixture server)
        {
            this.server = server;
        }

        private static string[] Names(HttpClient c, string action, object body = null) => Ok(c, "/api/DropDownList/" + action, body)["Body"]["List"].Select(e => (string)e["Name"]).ToArray();

        [Fact]
        public void FormListsComeFromTheDesignAndTheData()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                string nav = Form(c, "ddForm", "DdPeople", "Name", "Sex"), k = nav.TrimEnd('n');
                Ok(c, "/api/Config/SaveItemDictionary", new { Id = "dd-dict", Name = "Sex", Flag = "ddSex" });
                Ok(c, "/api/Config/SaveItemDictionaryEntry", new { Id = "dd-m", DictionaryId = "dd-dict", Name = "Male", Value = "M" });
                Ok(c, "/api/Config/SaveFormItem", new { Id = k + "Sex", NavId = nav, Name = "Sex", Flag = "Sex", DictionaryId = "dd-dict" });
                Row(c, nav, StudyA, "Name=Ann", "Sex=M");
                Assert.Equal(new[] { "DdPeople" }, Names(c, $"FormNavIsForm?versionId={k}v&id="));
                Assert.Equal(new[] { "Male" }, Names(c, "FormItemByInner?itemId=" + k + "Sex"));
                Assert.Equal(new[] { "Male" }, Names(c, "ItemDictionaryData?flag=ddSex"));
                Assert.Equal("M", (string)Ok(c, "/api/DropDownList/DefaultDataSource", new { DictionaryId = "dd-dict" })["Body"]["List"].Single()["Value"]);
                Assert.Equal(new[] { "Ann" }, Names(c, "FormItemData?studyId=&id=" + k + "Name"));
                Assert.Equal(new[] { "Ann" }, Names(c, "FormItemByLinkage", new { ItemId = k + "Name", LinkItemId = k + "Sex", LinkValue = "M" }));
                Ok(c, "/api/Config/SaveFormLayout", new { Id = k + "l", NavId = nav, Name = "Layout", Flag = k + "l" });
                Ok(c, "/api/Config/AddFormLayoutItem", new { LayoutId = k + "l", ItemIdList = new[] { k + "Name" } });
                Assert.Equal(new[] { "Sex" }, Names(c, "FormLayoutItemUnselected?layoutId=" + k + "l"));
                Ok(c, "/api/Config/SaveFormGrid", new { Id = k + "g", NavId = nav, Name = "People", Flag = k + "grid" });
                Assert.Equal(k + "grid", (string)Ok(c, "/api/DropDownList/GetGridList?navid=" + nav)["Body"]["List"].Single()["Id"]);
                Ok(c, "/api/Config/SaveFormDataSet", new { NavId = nav, Name = "SponsorDataSet" });
                using (var anonymous = server.Client())
                    Assert.Contains("Ann", Names(anonymous, "Sponsor"));
            }
        }

        [Fact]
        public void OtherListsComeFromTheirStoredSources()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                c.Post("/api/Progress/Save", new { StudyId = StudyA, Stage = 60, Name = "dd root" });
                string root = (string)Ok(c, $"/api/DropDownList/ProgressByRoot?id=&isTemplate=false&ProgressTemplateId=&studyId={StudyA}")["Body"]["List"].Single(n => (string)n["Name"] == "dd root")["Id"];
                c.Post("/api/Progress/Save", new { StudyId = StudyA, Stage = 60, Name = "dd child", ParentId = root });
                var progress = Names(c, $"Progress?id={root}&isTemplate=false&ProgressTemplateId=&studyId={StudyA}");
                Assert.Contains("dd child", progress);
                Assert.DoesNotContain("dd root", progress);
                Assert.DoesNotContain("dd child", Names(c, $"ProgressByRoot?id=&isTemplate=false&ProgressTemplateId=&studyId={StudyA}"));

                var (config, nodes) = EthicTests.Template(c, "dd ethic");
                Assert.Equal(new[] { "Meeting", "Decision" }, Names(c, "GetOtherEthicNodes", new { Id = (string)nodes[0]["Id"], EthicConfigId = config }));
                Ok(c, "/api/Power/SavePower", new { Id = "dd-top", Name = "Top" });
                Ok(c, "/api/Power/SavePower", new { Id = "dd-leaf", ParentId = "dd-top", Name = "Leaf page" });
                Assert.Contains("Leaf page", Names(c, "Nav"));
                Assert.DoesNotContain("Top", Names(c, "Nav"));
                Assert.Equal("海淀区", (string)Ok(c, "/api/DropDownList/GetAreaTree")["Body"]["List"][0]["Children"][0]["Name"]);

                Ok(c, "/api/Translate/UpTranslate", new { List = new[] { new { ObjectId = "st-screen", Language = "en-US", Name = "Screening" } } });
                using (var en = server.Client("admin", "Admin@123"))
                {
                    en.DefaultRequestHeaders.Add("LangKey", "en-US");
                    Assert.Equal(new[] { "Screening", "随访" }, Names(en, "DropDownListStepTypeId?ftype=1"));
                }
                new HttpClient().PostAsync(server.StubUrl + "/igcp/remind", new StringContent("{\"Name\":\"Visit window\",\"Value\":\"3d\"}")).Wait();
                Assert.Contains("Visit window", Names(c, "GetRemindDropDownList"));
            }
        }
    }
}
