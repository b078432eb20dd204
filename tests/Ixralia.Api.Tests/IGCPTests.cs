/*
 * Tests the IGCP integration endpoints and holds helpers shared with other test classes. Ok sends
 * a GET or a POST depending on whether a body is given, and asserts a Success sub code. Form
 * builds a fresh module, version, form nav and items under a random key and returns the nav id.
 * Row saves one data row from "Flag=Value" strings. The tests read study data through IGCP calls,
 * run sync jobs whose posts the stub service records in igcp.json, and check that the restore call
 * refuses bad signatures.
 */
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
        /// <summary>
        /// Internal so that DropDownListTests can use it through its static import.
        /// </summary>
        internal const string StudyA = "5a1c0000-0000-4000-8000-000000000001";
        private const string StudyC = "5a1c0000-0000-4000-8000-000000000003";
        private readonly ServerFixture server;

        public IGCPTests(ServerFixture server)
        {
            this.server = server;
        }

        internal static JObject Ok(HttpClient c, string url, object body = null)
        {
            var result = body == null ? c.Get(url) : c.Post(url, body);
            // The failure message carries the url and the whole response.
            Assert.True(result.SubCode() == "Success", url + ": " + result);
            return result;
        }

        internal static string Form(HttpClient c, string flag, string tableName, params string[] items)
        {
            // Eight hex characters make every call's ids distinct. Every id is derived from k: k +
            // "v" for the version, k + "n" for the nav, and k + item for each item.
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
            // Each value is split on '=' and only the first two parts are used, so "Sex=M" gives
            // Flag "Sex" and Value "M". A value containing a second '=' is cut there. A null
            // studyId saves a row with no study.
            Ok(c, "/api/Data/SaveFormData", new { NavId = nav, StudyId = studyId, ItemList = values.Select(v => v.Split('=')).Select(v => new { Flag = v[0], Value = v[1] }) });
        }

        /// <summary>
        /// Posts raw JSON to the stub server with its own HttpClient and parses the reply.
        /// </summary>
        private JObject Stub(string path, string json) => JObject.Parse(new HttpClient().PostAsync(server.StubUrl + path, new StringContent(json)).Result.Content.ReadAsStringAsync().Result);

        [Fact]
        public void StudyJobsReadItsFormsAndFoldersAndDeleteIt()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                Ok(c, "/api/IGCP/Hello");
                string nav = Form(c, "ExtendedField", "StudyExt", "Alfresco");
                Row(c, nav, StudyC, "Alfresco=node-42");
                // The Alfresco item of the study's ExtendedField row is what GetStudyFolder
                // returns.
                Assert.Equal("node-42", (string)Ok(c, "/api/IGCP/GetStudyFolder?studyId=" + StudyC)["Body"]["Value"]);
                Ok(c, "/api/Config/SaveFormView", new { Id = "igcp-view", Name = "Summary", Flag = "StudySummary" });
                Ok(c, "/api/Config/SaveFormViewItem", new { ViewId = "igcp-view", NavId = nav, Name = "Ext" });
                // The summary lists the view's items as Key (the item name) and Value pairs.
                Assert.Equal("Alfresco name", (string)Ok(c, "/api/IGCP/GetStudySummary?studyId=" + StudyC)["Body"]["List"].Single(v => (string)v["Value"] == "node-42")["Key"]);

                string root = (string)Ok(c, "/api/System/InitAlfresco")["Body"]["Entity"]["rootNodeId"];
                // A folder is created under the root directly on the stub, and GetGCPFolder must
                // return its id.
                string folder = (string)Stub("/alfresco/nodes/children?parentId=" + root, "{\"name\":\"机构立项相关资料\"}")["entry"]["id"];
                Assert.Equal(folder, (string)Ok(c, "/api/IGCP/GetGCPFolder")["Body"]["Value"]);

                Ok(c, "/api/IGCP/UpdateStudyStage", new { StudyId = StudyC, Stage = 20 });
                Ok(c, "/api/IGCP/GetStudyFlowChart", new { StudyId = StudyC, Stage = 20 });
                Ok(c, "/api/IGCP/DeleteStudy?id=" + StudyC);
                Ok(c, "/api/IGCP/DeleteStudyPhysical?id=" + StudyC);
                // The second physical delete of the same study fails.
                Assert.Equal("Failure", c.Get("/api/IGCP/DeleteStudyPhysical?id=" + StudyC).SubCode());
            }
        }

        [Fact]
        public void SyncJobsPostStoredDataToTheIGCPStandIn()
        {
            using (var c = server.Client("admin", "Admin@123"))
            {
                Ok(c, "/api/IGCP/SaveTask", new { other_id = "gb-1", taskname = "GBase review", taskstep = 10 });
                Ok(c, "/api/Config/SaveItemDictionary", new { Id = "igcp-dict", Name = "Sex", Flag = "igcpSex" });
                Ok(c, "/api/Config/SaveItemDictionaryEntry", new { Id = "igcp-male", DictionaryId = "igcp-dict", Name = "Male" });
                string companies = Form(c, "Companies", "Company", "Name", "CompanyCategory", "AgreementFile", "QualificationsFile", "IsExcellent", "HasProtocol");
                Row(c, companies, null, "CompanyCategory=6c6a3f21-546d-478d-9cdd-4d35f5bf5f42", "AgreementFile=f-9");
                Row(c, companies, "5a1c0000-0000-4000-8000-000000000002", "CompanyCategory=67ba37b8-634b-43e2-89f4-a5d4f7b211e6", "IsExcellent=no", "HasProtocol=yes");
                Row(c, Form(c, "Departments", "Department", "Name", "Code"), null, "Code=CAR");
                // Each sync job must refuse an anonymous client with NotLogin before the admin
                // runs it with the same key.
                foreach (string job in new[] { "TaskData", "DictionaryData", "ItemDictionaryData", "CompanyData", "DeportData" })
                {
                    using (var anonymous = server.Client())
                        Assert.Equal("NotLogin", anonymous.Get("/api/IGCP/SyncIGCP" + job + "?key=k").SubCode());
                    Ok(c, "/api/IGCP/SyncIGCP" + job + "?key=k");
                }
                // The stub records what it received in igcp.json under StubState, and the sections
                // read below are its top-level keys.
                var stored = JObject.Parse(File.ReadAllText(Path.Combine(server.StubState, "igcp.json")));
                Assert.Equal("GBase review", (string)stored["task"]["gb-1"]["taskname"]);
                Assert.Equal("igcpSex|Male", stored["datamain"]["igcp-dict"]["Flag"] + "|" + stored["datachild"]["igcp-male"]["Name"]);
                // The first company row lands in "cro" and the second in "smo". Each section holds
                // exactly one property, and that property's value is the posted row.
                Assert.Equal("f-9|CAR", stored["cro"].Single().First["AgreementFile"] + "|" + stored["department"].Single().First["Code"]);
                Assert.Equal("no|yes", stored["smo"].Single().First["IsExcellent"] + "|" + stored["smo"].Single().First["HasProtocol"]);

                Stub("/igcp/site/roles", "{\"Id\":\"igcp-role\",\"Name\":\"Site PI\",\"SiteId\":\"site-z\"}");
                // The stub is given a role for site-z first, and SyncRole with that key brings it
                // in so the role API can read it.
                Ok(c, "/api/IGCP/SyncRole?key=site-z");
                Assert.Equal("Site PI", (string)c.Get("/api/Role/GetRole?id=igcp-role")["Body"]["Entity"]["Name"]);
            }
        }

        [Fact]
        public void RestoreRefusesAWrongOrStaleSignature()
        {
            // Unix seconds one day in the past, as a string.
            string yesterday = DateTimeOffset.UtcNow.AddDays(-1).ToUnixTimeSeconds().ToString();
            // The sign is the lowercase-hex MD5 of the timestamp followed by the secret text. It
            // is built for the day-old time to show that an old request is refused.
            string sign = string.Concat(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(yesterday + "<RESTORE_SIGN_SECRET>")).Select(b => b.ToString("x2")));
            using (var c = server.Client(appKey: false))
            {
                // The current time with a sign that does not match is refused with
                // AccessTokenError.
                Assert.Equal("AccessTokenError", c.Get("/api/IGCP/RestoreDatabaseDemo?cur_time=" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "&sign=0123456789abcdef0123456789abcdef").SubCode());
                Assert.Equal("AccessTokenError", c.Get("/api/IGCP/RestoreDatabaseDemo?cur_time=" + yesterday + "&sign=" + sign).SubCode());
            }
        }
    }
}
