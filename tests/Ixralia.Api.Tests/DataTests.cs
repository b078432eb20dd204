/*
 * Drives the form-data, report, export, import and copy endpoints end to end through an admin HTTP
 * client. Most tests start from Form, which creates a new module, version, repeating nav, three
 * items and a two-column grid through the designer endpoints. It then saves one row per person and
 * returns the random key k, from which every related id and flag is built. Ok asserts the Success
 * sub-code, so a failing call stops a test at that step. Kind and Valid name the returned bytes
 * pdf, docx or xlsx, and call a package docx or xlsx only when the Open XML validator finds no
 * errors.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    /// <summary>
    /// xUnit builds a new DataTests, and so a new admin client, for each test, and Dispose releases
    /// that client; the fixture itself is shared through the collection.
    /// </summary>
    [Collection("server")]
    public class DataTests : IDisposable
    {
        private const string StudyA = "5a1c0000-0000-4000-8000-000000000001", StudyB = "5a1c0000-0000-4000-8000-000000000002";
        private readonly ServerFixture server;
        private readonly HttpClient client;

        public DataTests(ServerFixture server)
        {
            this.server = server;
            client = server.Client("admin", "Admin@123");
        }

        public void Dispose() => client.Dispose();

        /// <summary>
        /// A null body selects GET and any other body a POST of it, and the response must report
        /// Success before it is returned.
        /// </summary>
        private JObject Ok(string url, object body)
        {
            var result = body == null ? client.Get(url) : client.Post(url, body);
            Assert.Equal("Success", result.SubCode());
            return result;
        }

        /// <summary>Through the designer: module k, its version, form k+"n" (table T+k) of items name, age, email, grid k+"g" (a name no sheet may bear) of name and age; rows of the people</summary>
        private string Form(params string[] people)
        {
            // Eight hex digits of a new GUID make it unlikely that this run's ids, flags and table
            // name clash with those of earlier runs on the same database.
            string k = "k" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Ok("/api/Config/SaveModule", new { Id = k, Name = "Report " + k, Flag = k });
            Ok("/api/Config/SaveVersion", new { Id = k + "v", ModuleId = k, Name = "v1" });
            Ok("/api/Config/SaveFormNav", new { Id = k + "n", VersionId = k + "v", Name = "Subjects", Flag = k, TableName = "T" + k, IsRepeat = true });
            // The items get SortIndex 0, 1 and 2 in the order name, age, email, and later tests
            // depend on that order when they take the first two ItemList values.
            foreach (var (flag, i) in new[] { "name", "age", "email" }.Select((f, i) => (f, i)))
                Ok("/api/Config/SaveFormItem", new { Id = k + flag, NavId = k + "n", Name = flag.ToUpper(), Flag = flag, SortIndex = i });
            // The grid holds only name and age, so grid rows and columns carry two fields and
            // email is left out.
            Ok("/api/Config/SaveFormGrid", new { Id = k + "g", NavId = k + "n", Name = "Grid " + k + " / all subjects", Flag = k + "g" });
            Ok("/api/Config/AddFormGridItem", new { GridId = k + "g", ItemIdList = new[] { k + "name", k + "age" } });
            // Each person is "name age" split on a space, so "Ann 34" gives name Ann and age 34.
            foreach (var p in people.Select(p => p.Split(' ')))
                Ok("/api/Data/SaveFormData", new { NavId = k + "n", ItemList = new[] { new { ItemId = k + "name", Value = p[0] }, new { ItemId = k + "age", Value = p[1] } } });
            return k;
        }

        /// <summary>
        /// Without a query it reads every row of k's grid with the server's default paging.
        /// </summary>
        private JToken Rows(string k, object query = null) => Ok("/api/Data/GetGridRow", query ?? new { Flag = k + "g" })["Body"];

        [Fact]
        public void FormDataIsSavedUpdatedInPlaceReadAndDeleted()
        {
            // The pi user sees none of the admin's rows and is refused an explicit study and
            // hospital scope. Pi can still save, update and delete a row of its own, naming items
            // by Flag instead of ItemId.
            string k = Form("Ann 34", "Bob 17");
            using (var pi = server.Client("pi", "Pi@123"))
            {
                JToken PiRows() => pi.Post("/api/Data/GetGridRow", new { Flag = k + "g" })["Body"];
                Assert.Equal(0, (int)PiRows()["TotalCount"]);
                Assert.Equal("Failure", pi.Post("/api/Data/GetGridRow", new { Flag = k + "g", StudyId = StudyA, HospitalId = "40500000-0000-4000-8000-000000000001" }).SubCode());
                Assert.Equal("Success", pi.Post("/api/Data/SaveFormData", new { NavId = k + "n", ItemList = new[] { new { Flag = "name", Value = "Pia" } } }).SubCode());
                string mine = (string)PiRows()["List"].Single()["Id"];
                // Saving with an existing Id updates that row in place: the age becomes 50 and
                // PiRows still returns a single row.
                Assert.Equal("Success", pi.Post("/api/Data/SaveFormData", new { Id = mine, NavId = k + "n", ItemList = new[] { new { Flag = "age", Value = "50" } } }).SubCode());
                Assert.Equal("50", (string)PiRows()["List"].Single()["Data"]["age"]);
                Assert.Equal("Success", pi.Post("/api/Data/DeleteFormData", new { Id = mine, NavId = k + "n" }).SubCode());
            }
            string id = (string)Rows(k)["List"][0]["Id"];
            // Updating only the age keeps the name, so the first two ItemList values read Ann and
            // 35; the total stays 2 because pi's row is gone.
            Ok("/api/Data/SaveFormData", new { Id = id, NavId = k + "n", ItemList = new[] { new { Flag = "age", Value = "35" } } });
            var items = Ok("/api/Data/GetFormData", new { Id = id, NavId = k + "n" })["Body"]["Entity"]["ItemList"];
            Assert.Equal(new[] { "Ann", "35" }, items.Take(2).Select(i => (string)i["Value"]));
            Assert.Equal(2, (int)Rows(k)["TotalCount"]);
            Ok("/api/Data/DeleteFormData", new { Id = id, NavId = k + "n" });
            // After Ann's row is deleted, DeleteByNav removes the one row left, Bob's, and reports
            // a Count of 1.
            Assert.Equal(1, (int)Ok("/api/Data/DeleteByNav", new { Id = k + "n" })["Body"]["Entity"]["Count"]);
            Assert.Equal(0, (int)Rows(k)["TotalCount"]);
        }

        [Fact]
        public void GridRowsFollowKeywordFilterSortAndPage()
        {
            // Keyword a must match Ann, Dana and Dave without regard to case. Adults (age >= 18)
            // keeps all three, which is only true if ages compare as numbers, since the text "100"
            // sorts before "18". Sorted by age descending they run Dave 100, Dana 41, Ann 34, so
            // page 2 of size 2 holds only Ann.
            string k = Form("Ann 34", "Bob 17", "Cid 52", "Dana 41", "Dave 100");
            // Column names are the item Names, which Form sets to the upper-cased flags, in the
            // grid's order.
            Assert.Equal(new[] { "NAME", "AGE" }, Ok("/api/Data/GetGridColumn?flag=" + k + "g", null)["Body"]["Entity"]["Columns"].Select(c => (string)c["Name"]));
            Ok("/api/Config/SaveFormFilter", new { Id = k + "f", NavId = k + "n", Name = "Adults" });
            Ok("/api/Config/SaveFormFilterCondition", new { FilterId = k + "f", ItemId = k + "age", Operator = ">=", Value = "18" });
            Ok("/api/Config/SaveFormSort", new { Id = k + "s", NavId = k + "n", Name = "Oldest" });
            Ok("/api/Config/SaveFormSortItem", new { SortId = k + "s", ItemId = k + "age", IsDesc = true });
            var page = Rows(k, new { Flag = k + "g", Keyword = "a", FilterId = k + "f", SortId = k + "s", PageIndex = 2, PageSize = 2 });
            Assert.Equal(3, (int)page["TotalCount"]);
            Assert.Equal("Ann", (string)page["List"].Single()["Data"]["name"]);
        }

        [Fact]
        public void TriggerHoldsOnlyWhereItsConditionDoes()
        {
            // Form with no people saves no rows, so the triggers are evaluated against the
            // ItemList posted to ExecuteTrigger.
            string k = Form();
            Ok("/api/Trigger/CreateOrUpdateTrigger", new { Id = k + "adult", NavId = k + "n", Name = "Adult", IsEnabled = true });
            Ok("/api/Trigger/CreateOrUpdateTrigger", new { Id = k + "senior", NavId = k + "n", Name = "Senior", IsEnabled = true });
            Ok("/api/Trigger/CreateOrUpdateTriggerStep", new { TriggerId = k + "adult", ItemId = k + "age", Operator = ">=", Value = "18" });
            Ok("/api/Trigger/CreateOrUpdateTriggerStep", new { TriggerId = k + "senior", ItemId = k + "age", Operator = ">=", Value = "65" });
            // Senior holds if age >= 65 Or name is empty; with age 40 and name Ann both of its
            // steps fail, while Adult's single age step holds.
            Ok("/api/Trigger/CreateOrUpdateTriggerStep", new { TriggerId = k + "senior", ItemId = k + "name", Operator = "empty", Logic = "Or" });
            var outcome = Ok("/api/Data/ExecuteTrigger", new { NavId = k + "n", ItemList = new[] { new { ItemId = k + "age", Value = "40" }, new { ItemId = k + "name", Value = "Ann" } } })["Body"]["Entity"];
            Assert.True((bool)outcome[k + "adult"]);
            Assert.False((bool)outcome[k + "senior"]);
        }

        [Fact]
        public void DataSetsLinkageNavInfoAndGridSelectReadTheForm()
        {
            // With ages 34, 17 and 34, the Minors data set (age < 18) yields only Bob, and linking
            // on age 34 returns the names Ann and Cid in row order.
            string k = Form("Ann 34", "Bob 17", "Cid 34");
            Ok("/api/Config/SaveFormDataSet", new { Id = k + "d", NavId = k + "n", Name = "Minors " + k });
            Ok("/api/Config/SaveFormDataSetFilter", new { DataSetId = k + "d", ItemId = k + "age", Operator = "<", Value = "18" });
            // The data set is looked up by its Name, passed as Flag.
            Assert.Equal("Bob", (string)Ok("/api/Data/GetDataSet", new { Flag = "Minors " + k })["Body"]["Entity"]["Rows"].Single()["name"]);
            var linked = Ok("/api/Data/GetLinkageData", new { ItemId = k + "name", LinkItemId = k + "age", LinkValue = "34" })["Body"]["Entity"]["List"];
            Assert.Equal(new[] { "Ann", "Cid" }, linked.Select(e => (string)e["Value"]));
            Assert.Equal(3, (int)Ok("/api/Data/GetFormNavInfo/" + k + "n", null)["Body"]["Entity"]["DataCount"]);
            // This map copies each selected row's name into email when the grid select runs for
            // button k+"b".
            Ok("/api/Config/SaveFormGridItemButtonMap", new { ItemButtonId = k + "b", List = new[] { new { FromItemId = k + "name", ToItemId = k + "email" } } });
            var ids = Rows(k)["List"].Take(2).Select(r => (string)r["Id"]).ToArray();
            Ok("/api/Data/SaveFormGridSelect", new { ItemButtonId = k + "b", NavId = k + "n", DataIdList = ids });
            // Skipping the three original rows leaves the two rows the select added, whose email
            // holds the copied names Ann and Bob.
            var rows = Ok("/api/Data/GetReportData", new { NavId = k + "n" })["Body"]["Entity"]["Rows"];
            Assert.Equal(new[] { "Ann", "Bob" }, rows.Skip(3).Select(r => (string)r["email"]));
        }

        [Fact]
        public void ReportIsReadWithItsTreeRemarksAndQueries()
        {
            string k = Form("Ann 34");
            // The report tree for module k lists its one nav with its single saved row.
            Assert.Equal(1, (int)Ok("/api/Data/GetReportTree", new { Id = k })["Body"]["List"].Single()["DataCount"]);
            // One remark is a query tied to the nav and the other a plain report remark:
            // RemarkCount counts both, while the query list returns only the first.
            Ok("/api/Data/SaveRemark", new { ReportId = k, NavId = k + "n", Content = "Check age", IsQuery = true });
            Ok("/api/Data/SaveRemark", new { ReportId = k, Content = "Fine" });
            var report = Ok("/api/Data/GetReport", new { Id = k })["Body"]["Entity"];
            Assert.Equal(new[] { 1, 1, 2 }, new[] { (int)report["NavCount"], (int)report["FilledCount"], (int)report["RemarkCount"] });
            Assert.Equal("Check age", (string)Ok("/api/Data/GetReportQueryList", new { ReportId = k })["Body"]["List"].Single()["Content"]);
            Assert.Equal(2, (int)Ok("/api/Data/GetReportRemarkList", new { ReportId = k })["Body"]["TotalCount"]);
        }

        /// <summary>pdf, or for a zip package docx or xlsx by the main part it holds, where the package is valid</summary>
        private static string Kind(byte[] data)
        {
            // The bytes are read as ASCII only to test the leading signature and to find the part
            // names in the zip's plain-text entry names. A zip without a valid main part is
            // reported as "zip" and anything else as "?".
            string text = Encoding.ASCII.GetString(data);
            return text.StartsWith("%PDF") ? "pdf" : !text.StartsWith("PK") ? "?"
                : text.Contains("word/document.xml") && Valid(WordprocessingDocument.Open(new MemoryStream(data), false)) ? "docx"
                : text.Contains("xl/workbook.xml") && Valid(SpreadsheetDocument.Open(new MemoryStream(data), false)) ? "xlsx" : "zip";
        }

        /// <summary>
        /// Valid disposes the package it is given and returns true only when the validator yields
        /// no errors.
        /// </summary>
        private static bool Valid(OpenXmlPackage package)
        {
            using (package)
                return !new OpenXmlValidator().Validate(package).Any();
        }

        private static string FileKind(string path) => Kind(File.ReadAllBytes(path));

        [Fact]
        public void ReportDocumentsAndTemplatesMakeFilesOfTheStudysData()
        {
            // The report's FilePath must be readable from the test process, and the file must be a
            // valid docx; for two rows the report gives Total 3 and Finished 2.
            string k = Form("Ann 34", "Bob 17");
            var report = Ok("/api/Data/GetProgressReport", new { Id = k })["Body"]["Entity"];
            Assert.Equal(new[] { "Finished", ".docx", "docx" }, new[] { (string)report["State"], Path.GetExtension((string)report["FileName"]), FileKind((string)report["FilePath"]) });
            Assert.Equal(3, (int)report["Total"]);
            Assert.Equal(2, (int)report["Finished"]);
            Assert.Equal("pdf", FileKind((string)Ok("/api/Data/GetBjcancerReport", new { Id = k, pdf = true })["Body"]["Entity"]["FilePath"]));
            // TableRow2 writes an xlsx of the grid rows, and each returned row object holds two
            // fields, matching the grid's two items.
            var rows = Ok("/api/Data/GetProgressReportTableRow2", new { NavId = k + "n", AdditionalInfo = new { Flag = k + "g" } })["Body"]["Entity"];
            Assert.Equal("xlsx", FileKind((string)rows["FilePath"]));
            Assert.Equal(2, ((JObject)rows["Rows"][0]).Count);
            // A search for TableRow2 must list, as its last entry, a node whose Api is TableRow2.
            Assert.Equal("TableRow2", (string)Ok("/api/Data/GeReportNode", new { Keyword = "TableRow2", PageIndex = 1, PageSize = 10 })["Body"]["List"].Last()["Api"]);
            // A template saved with FileType pdf is found by its name, downloaded by its flag as a
            // pdf for study A, and then deleted by id.
            Ok("/api/Data/SaveReportTemplate", new { Name = "Template " + k, Flag = k + "t", ModuleId = k, FileType = "pdf" });
            string template = (string)Ok("/api/Data/GetReportTemplate", new { Keyword = "Template " + k })["Body"]["List"].Single()["Id"];
            Assert.Equal("pdf", FileKind((string)Ok("/api/Data/ReportDownload?StudyId=" + StudyA + "&TemplateFlag=" + k + "t", null)["Body"]["Entity"]["FilePath"]));
            Ok("/api/Data/DelReportTemplate?id=" + template, null);
        }

        [Fact]
        public void ExportsOpenAsTheFormatTheyName()
        {
            string k = Form("Ann 34", "Bob 17");
            // Data decodes the base64 Body.Data of a GET; FormData follows fileType pdf or word,
            // FormGrid gives a workbook, and Report gives a pdf.
            byte[] Data(string url) => Convert.FromBase64String((string)Ok(url, null)["Body"]["Data"]);
            Assert.Equal("pdf", Kind(Data($"/api/Export/FormData?studyId={StudyA}&id={k}n&fileType=pdf")));
            Assert.Equal("docx", Kind(Data($"/api/Export/FormData?studyId={StudyA}&id={k}n&fileType=word")));
            Assert.Equal("xlsx", Kind(Data($"/api/Export/FormGrid?studyId={StudyA}&navId={k}n&exportGridId={k}g&dataId=")));
            Assert.Equal("pdf", Kind(Data($"/api/Export/Report?studyId={StudyA}&id={k}&fileType=pdf")));
            // A row saved under study B with only a name is what the study B Word report shows:
            // Zed appears and study A's Ann does not.
            Ok("/api/Data/SaveFormData", new { NavId = k + "n", StudyId = StudyB, ItemList = new[] { new { ItemId = k + "name", Value = "Zed" } } });
            using (var word = WordprocessingDocument.Open(new MemoryStream(Data($"/api/Export/Report?studyId={StudyB}&id={k}&fileType=word")), false))
                Assert.Equal((true, false), (word.MainDocumentPart.Document.InnerText.Contains("Zed"), word.MainDocumentPart.Document.InnerText.Contains("Ann")));
            // A client without credentials can still fetch the xlsx export by path, and
            // Content-Disposition names an .xlsx file.
            using (var anonymous = server.Client())
            {
                var response = anonymous.GetAsync("/api/Export/FormData/" + k).Result;
                Assert.Equal("xlsx", Kind(response.Content.ReadAsByteArrayAsync().Result));
                Assert.Contains(".xlsx", response.Content.Headers.ContentDisposition.ToString());
            }
            // Packing the grid writes a valid docx file on disk.
            Assert.Equal("docx", FileKind((string)Ok("/api/Data/Packing", new { Flag = k + "g" })["Body"]["Entity"]["FilePath"]));
        }

        [Fact]
        public void ImportMailSyncAndClearWorkOnTheForms()
        {
            string k = Form();
            // The AGE key still fills the age item, whose Name is AGE and Flag age, and the email
            // carries k so the mail can be found below.
            Ok("/api/Data/Import", new { NavId = k + "n", Rows = new[] { new { name = "Eve", AGE = "29", email = "eve." + k + "@demo.local" } } });
            var row = Rows(k)["List"].Single();
            Assert.Equal("29", (string)row["Data"]["age"]);
            // SendEmail on the imported row writes an .eml whose text contains that row's email
            // address.
            Ok("/api/Data/SendEmail", new { NavId = k + "n", Id = (string)row["Id"] });
            Assert.Contains(Directory.GetFiles(Path.Combine(server.Root, "src/App_Data/Mail"), "*.eml"), f => File.ReadAllText(f).Contains("eve." + k));
            // Neither call takes a scope, and after ClearFormData k's grid has no rows.
            Ok("/api/Data/SyncAccountUser", null);
            Ok("/api/Data/ClearFormData", null);
            Assert.Equal(0, (int)Rows(k)["TotalCount"]);
        }

        [Fact]
        public void CopyRunSavesTheTreeWithNewIdsUnderNewParents()
        {
            // The original module k must keep its name after the copy, so Run has to save the tree
            // under new ids rather than write over the Id it names.
            string k = "c" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Ok("/api/Config/SaveModule", new { Id = k, Name = "Original " + k });
            // The tree nests module, version, nav, item and a child item without an Id; each node
            // names its type and keeps its values under a key of that same name.
            var tree = new JObject
            {
                ["type"] = "ModuleVO", ["ModuleVO"] = new JObject { ["Id"] = k, ["Name"] = "Copied " + k },
                ["Children"] = new JArray(new JObject
                {
                    ["type"] = "ModuleVersionBO", ["ModuleVersionBO"] = new JObject { ["Id"] = "old-v", ["Name"] = "v1" },
                    ["Children"] = new JArray(new JObject
                    {
                        ["type"] = "FormNavVO", ["FormNavVO"] = new JObject { ["Id"] = "old-n", ["Name"] = "Nav " + k, ["Flag"] = k },
                        ["Children"] = new JArray(new JObject { ["type"] = "FormItemVO", ["FormItemVO"] = new JObject { ["Id"] = "old-i", ["Name"] = "Weight", ["Flag"] = "weight" },
                            ["Children"] = new JArray(new JObject { ["type"] = "FormItemVO", ["FormItemVO"] = new JObject { ["Name"] = "Unit" }, ["Children"] = new JArray() }) })
                    })
                })
            };
            // Run/1 reads config.json from folder 1 inside a folder named "C:" under the server's
            // src directory, and finally removes that folder even when Run fails.
            string dir = Path.Combine(server.Root, "src", "C:");
            Directory.CreateDirectory(Path.Combine(dir, "1"));
            File.WriteAllText(Path.Combine(dir, "1", "config.json"), tree.ToString(Newtonsoft.Json.Formatting.None));
            try
            {
                Ok("/api/Copy/Run/1", null);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
            // The copy is found as a separate module by its Name, and each level below it is
            // listed by the new id of its parent.
            Assert.Equal("Original " + k, (string)Ok("/api/Config/GetModuleList", new { Keyword = k })["Body"]["List"].Single(m => (string)m["Id"] == k)["Name"]);
            string module = (string)Ok("/api/Config/GetModuleList", new { Keyword = "Copied " + k })["Body"]["List"].Single()["Id"];
            var version = (string)Ok("/api/Config/GetVersionList", new { ModuleId = module })["Body"]["List"].Single()["Id"];
            var nav = (string)Ok("/api/Config/GetFormNavList", new { VersionId = version })["Body"]["List"].Single()["Id"];
            // The nav gets a new id, and the child item is listed by passing the parent item's new
            // Id as NavId, so children are saved under the new parents.
            Assert.NotEqual("old-n", nav);
            var item = Ok("/api/Config/GetFormItemList", new { NavId = nav })["Body"]["List"].Single();
            Assert.Equal("Weight", (string)item["Name"]);
            Assert.Equal("Unit", (string)Ok("/api/Config/GetFormItemList", new { NavId = (string)item["Id"] })["Body"]["List"].Single()["Name"]);
        }
    }
}
