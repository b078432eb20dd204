using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    [Collection("server")]
    public class IGCPTests
    {
        private const string StudyA = "5a1c0000-0000-4000-8000-000000000001", StudyC = "5a1c0000-0000-4000-8000-000000000003";
        private readonly ServerFixture server;

        public IGCPTests(ServerFixture server)
        {
            this.server = server;
        }

        internal static JObject Ok(HttpClient c, string url, object body = null)
        {
            var result = body == null ? c.Get(url) : c.Post(url, body);
            Assert.True(result.SubCode() == "Success", url + ": " + result);
            return result;
        }

        /// <summary>A form (table tableName, nav flag) of the items through the designer; gives the nav id</summary>
        internal static string Form(HttpClient c, string flag, string tableName, params string[] items)
        {
            string k = "i" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Ok(c, "/api/Config/SaveModule", new { Id = k, Name = k, Flag = k });
            Ok(c, "/api/Config/SaveVersion", new { Id = k + "v", ModuleId = k, Name = "v1" });
            Ok(c, "/api/Config/SaveFormNav", new { Id = k + "n", VersionId = k + "v", Name = tableName, Flag = flag, TableName = tableName });
            foreach (string item in items)
                Ok(c, "/api/Config/SaveFormItem", new { Id = k + item, NavId = k + "n", Name = item + " name", Flag = item });
            return k + "n";
        }

        internal static void Row(HttpClient c, string nav, string studyId, params string[] values)
        {
            Ok(c, "/api/Data/SaveFormData", new { NavId = nav, StudyId = studyId, ItemList = values.Select(v => v.Split('=')).Select(v => new { Flag = v[0], Value = v[1] }) });
        }

        private JObject Stored() => JObject.Parse(File.ReadAllText(Path.Combine(server.StubState, "igcp.json")));

        [Fact]
        public void StudyJobsReadItsFormsAndFoldersAndDeleteIt()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                Assert.Contains("IGCP", (string)Ok(c, "/api/IGCP/Hello")["Body"]["Value"]);
                string nav = Form(c, "ExtendedField", "StudyExt", "Alfresco");
                Row(c, nav, StudyC, "Alfresco=node-42");
                Assert.Equal("node-42", (string)Ok(c, "/api/IGCP/GetStudyFolder?studyId=" + StudyC)["Body"]["Value"]);
                Ok(c, "/api/Config/SaveFormView", new { Name = "Summary", Flag = "StudySummary" });
                string view = (string)c.Get("/api/Config/GetFormViewList")["Body"]["List"].Single(v => (string)v["Flag"] == "StudySummary")["Id"];
                Ok(c, "/api/Config/SaveFormViewItem", new { ViewId = view, NavId = nav, Name = "Ext" });
                var summary = Ok(c, "/api/IGCP/GetStudySummary?studyId=" + StudyC)["Body"]["List"].Single();
                Assert.Equal("Alfresco name=node-42", summary["Key"] + "=" + summary["Value"]);

                string root = (string)c.Get("/api/System/InitAlfresco")["Body"]["Entity"]["rootNodeId"];
                string folder = (string)JObject.Parse(new HttpClient().PostAsync(server.StubUrl + "/alfresco/nodes/children?parentId=" + root,
                    new StringContent("{\"name\":\"机构立项相关资料\"}")).Result.Content.ReadAsStringAsync().Result)["entry"]["id"];
                Assert.Equal(folder, (string)Ok(c, "/api/IGCP/GetGCPFolder")["Body"]["Value"]);

                Ok(c, "/api/IGCP/UpdateStudyStage", new { StudyId = StudyC, Stage = 20 });
                Ok(c, "/api/IGCP/GetStudyFlowChart", new { StudyId = StudyC, Stage = 20 });
                Ok(c, "/api/IGCP/DeleteStudy?id=" + StudyC);
                Ok(c, "/api/IGCP/DeleteStudyPhysical?id=" + StudyC);
                Assert.Equal("Failure", c.Get("/api/IGCP/DeleteStudyPhysical?id=" + StudyC).SubCode());
            }
        }

        [Fact]
        public void TaskListsAndCountsComeFromStoredTasks()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                Ok(c, "/api/Progress/Save", new { StudyId = StudyA, Stage = 50, Name = "Nobody's node" });
                c.Get($"/api/Progress/InitRunning?studyId={StudyA}&progressTemplateId=&stage=50");
                Ok(c, "/api/Progress/GetTaskInfo");
                var query = new { Keyword = "Nobody's", PageIndex = 1, PageSize = 5 };
                Assert.Single(Ok(c, "/api/IGCP/GetTaskList", query)["Body"]["List"]);
                Assert.Equal("Demo Study A", (string)Ok(c, "/api/IGCP/GetUnKonwTaskList", query)["Body"]["List"].Single()["StudyName"]);
                Assert.True((int)Ok(c, "/api/IGCP/GetTaskStageNum", new { StudyId = StudyA })["Body"]["Entity"]["Demo Study A"]["50"][""]["New"] >= 1);
                Ok(c, "/api/Quality/SaveQualityTask", new { StudyId = StudyA, Name = "IGCP site check", Status = 1 });
                var quality = Ok(c, "/api/IGCP/GetQualityTaskList", new { Keyword = "IGCP site", PageIndex = 1, PageSize = 5 })["Body"];
                Assert.Equal("Demo Study A", (string)quality["List"].Single()["StudyName"]);
            }
        }

        [Fact]
        public void SyncJobsPostStoredDataToTheIGCPStandIn()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                Ok(c, "/api/IGCP/SaveTask", new { other_id = "gb-1", taskname = "GBase review", taskstep = 10, modulename = 101 });
                Ok(c, "/api/IGCP/SyncIGCPTaskData?key=k");
                Assert.Equal("GBase review", (string)Stored()["task"]["gb-1"]["taskname"]);

                Ok(c, "/api/Config/SaveItemDictionary", new { Id = "igcp-dict", Name = "Sex", Flag = "igcpSex" });
                Ok(c, "/api/Config/SaveItemDictionaryEntry", new { Id = "igcp-male", DictionaryId = "igcp-dict", Name = "Male", Value = "1" });
                Ok(c, "/api/IGCP/SyncIGCPDictionaryData?key=k");
                Ok(c, "/api/IGCP/SyncIGCPItemDictionaryData?key=k");
                Assert.Equal("igcpSex", (string)Stored()["datamain"]["igcp-dict"]["Flag"]);
                Assert.Equal("Male", (string)Stored()["datachild"]["igcp-male"]["Name"]);

                Row(c, Form(c, "Companies", "Company", "Name", "CompanyCategory", "AgreementFile", "QualificationsFile"), null, "Name=Acme CRO", "CompanyCategory=6c6a3f21-546d-478d-9cdd-4d35f5bf5f42", "AgreementFile=f-9");
                Row(c, Form(c, "Departments", "Department", "Name", "Code"), null, "Name=Cardiology", "Code=CAR");
                Ok(c, "/api/IGCP/SyncIGCPCompanyData?key=k");
                Ok(c, "/api/IGCP/SyncIGCPDeportData?key=k");
                Assert.Equal("f-9", (string)((JObject)Stored()["cro"]).Properties().Single().Value["AgreementFile"]);
                Assert.Equal("CAR", (string)((JObject)Stored()["department"]).Properties().Single().Value["Code"]);

                new HttpClient().PostAsync(server.StubUrl + "/igcp/site/roles", new StringContent("{\"Id\":\"igcp-role\",\"Name\":\"Site PI\",\"SiteId\":\"site-z\"}")).Wait();
                Ok(c, "/api/IGCP/SyncRole?key=site-z");
                Assert.Equal("Site PI", (string)c.Get("/api/Role/GetRole?id=igcp-role")["Body"]["Entity"]["Name"]);
                Ok(c, "/api/IGCP/SyncIGCPRoleList?key=site-z");
            }
        }

        [Fact]
        public void RestoreRefusesAWrongSignature()
        {
            using (var c = server.Client(appKey: false))
                Assert.Equal("AccessTokenError", c.Get("/api/IGCP/RestoreDatabaseDemo?cur_time=" + DateTime.Now.Ticks + "&sign=0123456789abcdef0123456789abcdef").SubCode());
        }
    }
}
