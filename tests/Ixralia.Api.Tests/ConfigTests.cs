/*
 * Tests the configuration and translation HTTP APIs end to end as admin. xunit builds the class
 * anew for each test, so every test logs in its own client and Dispose releases it. Small helpers
 * post or get a URL and return Body.List or Body.Entity, assert a Success sub-code, or pull the
 * Name fields out of a list. Most tests start from Form, which puts a section nav, a form nav and
 * three items under a random version id, so each of those tests works on its own rows. The tests
 * then save, reorder, copy, delete and translate records, and compare the lists, trees, counts and
 * names that come back.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    [Collection("server")]
    public class ConfigTests : IDisposable
    {
        private readonly ServerFixture server;
        /// <summary>
        /// The admin client used by every helper. Entity can also take another client, so the same
        /// request can be sent with different headers.
        /// </summary>
        private readonly HttpClient client;

        public ConfigTests(ServerFixture server)
        {
            this.server = server;
            client = server.Client("admin", "Admin@123");
        }

        /// <summary>
        /// Called by xunit after each test, releasing the client made in the constructor.
        /// </summary>
        public void Dispose() => client.Dispose();

        /// <summary>
        /// Posts when a body is given and gets otherwise, then returns Body.List. Tests that need
        /// TotalCount, Count or Tree read Body directly.
        /// </summary>
        private JToken List(string url, object body = null) => (body == null ? client.Get(url) : client.Post(url, body))["Body"]["List"];

        /// <summary>
        /// Reads Body.Entity through the admin client unless another is passed; the translation
        /// test passes a client that sends a language header.
        /// </summary>
        private JToken Entity(string url, HttpClient other = null) => (other ?? client).Get(url)["Body"]["Entity"];

        /// <summary>
        /// Only posts. Delete calls here are GETs, so those tests check SubCode themselves.
        /// </summary>
        private void Ok(string url, object body) => Assert.Equal("Success", client.Post(url, body).SubCode());

        private static string[] Names(JToken list) => list.Select(p => (string)p["Name"]).ToArray();

        /// <summary>
        /// The first 8 hex digits of a fresh GUID in "N" form (no hyphens), e.g. 3f2a9c1b. Putting
        /// it into names, flags and version ids keeps one run's rows from matching another's
        /// searches.
        /// </summary>
        private static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>A version with a section nav and a form nav of three items under it; returns (version, form nav, item ids)</summary>
        private (string version, string nav, string[] items) Form()
        {
            // The version itself is never saved here. The random id only serves as VersionId, so
            // the nav lists read below contain only this call's navs.
            string version = Unique();
            Ok("/api/Config/SaveFormNav", new { VersionId = version, ModuleFlag = "crf", Name = "Section", Flag = "sec" });
            // Only one nav exists for this fresh version so far, so index 0 is the section.
            string section = (string)List("/api/Config/GetFormNavList", new { VersionId = version })[0]["Id"];
            Ok("/api/Config/SaveFormNav", new { VersionId = version, ModuleFlag = "crf", ParentId = section, Name = "Vitals", Flag = "vitals", TableName = "Vitals", SortIndex = 1 });
            // Picked by Flag rather than by position, because the list now holds both navs.
            string nav = (string)List("/api/Config/GetFormNavList", new { VersionId = version }).Single(n => (string)n["Flag"] == "vitals")["Id"];
            for (int i = 1; i <= 3; i++)
                Ok("/api/Config/SaveFormItem", new { NavId = nav, Name = "Item " + i, Flag = "item" + i, SortIndex = i });
            // Ids come back in list order. Later tests rely on items[0..2] being Item 1..3, as the
            // Flag check on items[0] in FormItemsReorderAndMergeWithSystemFields confirms.
            return (version, nav, List("/api/Config/GetFormItemList", new { NavId = nav }).Select(p => (string)p["Id"]).ToArray());
        }

        [Fact]
        public void ModuleTreePlacesChildrenAndVersionsAreKept()
        {
            // Both module names start with this key, so keyword searches match only this test's
            // rows.
            string key = Unique();
            Ok("/api/Config/SaveModule", new { Name = key + " root", Flag = "m" + key, SortIndex = 1 });
            var root = List("/api/Config/GetModuleList", new { Keyword = key + " root" }).Single();
            Ok("/api/Config/SaveModule", new { Name = key + " child", ParentId = (string)root["Id"], SortIndex = 2 });
            // The keyword matches both modules, yet the tree has a single root with the child
            // nested inside it, not two top-level entries.
            var tree = client.Post("/api/Config/GetModuleTree", new { Keyword = key, PageIndex = 1, PageSize = 10 })["Body"]["Tree"];
            Assert.Equal(key + " child", (string)tree.Single()["Children"].Single()["Name"]);

            Ok("/api/Config/SaveVersion", new { ModuleId = (string)root["Id"], Name = "v1" });
            var version = List("/api/Config/GetVersionList", new { ModuleId = (string)root["Id"], PageIndex = 1, PageSize = 10 }).Single();
            Assert.Equal("v1", (string)Entity("/api/Config/GetVersion?id=" + version["Id"])["Name"]);
            // Deletes are GET calls with the id in the query string, so the check uses SubCode
            // directly instead of Ok.
            Assert.Equal("Success", client.Get("/api/Config/DeleteVersion?id=" + version["Id"]).SubCode());
            // After deletion the version no longer appears in its module's list.
            Assert.Empty(List("/api/Config/GetVersionList", new { ModuleId = (string)root["Id"] }));
            Assert.Equal("Success", client.Get("/api/Config/DeleteModule?id=" + root["Id"]).SubCode());
        }

        [Fact]
        public void PagedListCountsAllRowsOnACutPage()
        {
            string key = Unique();
            for (int i = 1; i <= 5; i++)
                Ok("/api/Config/SaveButton", new { Name = key + i, Flag = "b" + i, SortIndex = i });
            // Five buttons match the key. Page 2 of size 2 skips two and takes two, giving names
            // key3 and key4, while TotalCount still reports all 5 rather than the 2 on the page.
            var page = client.Post("/api/Config/GetButtonList", new { Keyword = key, PageIndex = 2, PageSize = 2 })["Body"];
            Assert.Equal(5, (int)page["TotalCount"]);
            Assert.Equal(new[] { key + 3, key + 4 }, Names(page["List"]));
        }

        [Fact]
        public void FormNavTreeAndRefusedFlag()
        {
            var (version, nav, _) = Form();
            // A flag containing a space and a semicolon gets the sub-code Error, and the next
            // assertion shows no nav named Bad was stored.
            var refused = client.Post("/api/Config/SaveFormNav", new { VersionId = version, Name = "Bad", Flag = "bad flag;" });
            Assert.Equal("Error", refused.SubCode());
            Assert.DoesNotContain("Bad", Names(List("/api/Config/GetFormNavList", new { VersionId = version })));
            // For ModuleFlag crf the tree holds the section alone at the top, with the form nav as
            // its only child; asking for ModuleFlag other returns an empty tree.
            var tree = client.Post("/api/Config/GetFormNavTree", new { VersionId = version, ModuleFlag = "crf" })["Body"]["Tree"];
            Assert.Equal("Section", (string)tree.Single()["Name"]);
            Assert.Equal(nav, (string)tree.Single()["Children"].Single()["Id"]);
            Assert.Empty(client.Post("/api/Config/GetFormNavTree", new { VersionId = version, ModuleFlag = "other" })["Body"]["Tree"]);
        }

        [Fact]
        public void FormItemsReorderAndMergeWithSystemFields()
        {
            var (_, nav, items) = Form();
            // ShiftType 0 places FromId before ToId. Moving Item 3 before Item 1 gives Item 3,
            // Item 1, Item 2, as asserted next. The reported Count of 3 equals the number of items
            // under the nav.
            var moved = client.Post("/api/Config/UpdateFormItemSortIndex", new { FromId = items[2], ShiftType = 0, ToId = items[0], ParentId = nav });
            Assert.Equal(3, (int)moved["Body"]["Count"]);
            Assert.Equal(new[] { "Item 3", "Item 1", "Item 2" }, Names(List("/api/Config/GetFormItemList", new { NavId = nav })));
            var fields = client.Get("/api/Config/GetFormOrSystemField?NavId=" + nav)["Body"];
            // The three form items come first with IsSystem false, and system fields follow them
            // in the same list; the next line looks for one system field by name.
            Assert.Equal(new[] { false, false, false, true }, fields["List"].Take(4).Select(f => (bool)f["IsSystem"]));
            Assert.Contains("创建时间", Names(fields["List"]));
            // Reads back the item's own fields, here Flag item1 for items[0].
            Assert.Equal("item1", (string)Entity("/api/Config/GetFormItemAndValue?id=" + items[0])["Flag"]);
            Ok("/api/Config/SaveFormType", new { Name = "Date picker", Flag = "date" });
            var type = List("/api/Config/GetFormTypeList", new { Keyword = "Date picker" }).Single();
            Assert.Equal("date", (string)Entity("/api/Config/GetFormType?id=" + type["Id"])["Flag"]);
        }

        [Fact]
        public void SchemesKeepTheirItemsAndAFilterCopyBringsItsConditions()
        {
            var (_, nav, items) = Form();
            Ok("/api/Config/SaveFormSearch", new { NavId = nav, Name = "Quick" });
            string search = (string)List("/api/Config/GetFormSearchList?navId=" + nav).Single()["Id"];
            // The choice list travels inline as Text/Value pairs and is returned under the search
            // item in the same order, M then F.
            Ok("/api/Config/SaveFormSearchItem", new { SearchId = search, ItemId = items[0], Name = "Sex", List = new[] { new { Text = "M", Value = "1" }, new { Text = "F", Value = "2" } } });
            var withItems = List("/api/Config/GetFormSearchListWithItems?navId=" + nav).Single();
            Assert.Equal(new[] { "M", "F" }, withItems["Items"].Single()["List"].Select(c => (string)c["Text"]));

            Ok("/api/Config/SaveFormFilter", new { NavId = nav, Name = "Adults" });
            string filter = (string)List("/api/Config/GetFormFilterList?navId=" + nav).Single()["Id"];
            Ok("/api/Config/SaveFormFilterCondition", new { FilterId = filter, ItemId = items[1], Operator = ">=", Value = "18" });
            // Count 2 equals the filter plus its one condition. The copy that follows carries the
            // condition's Value 18.
            Assert.Equal(2, (int)client.Post("/api/Config/CopyFormFilter", new { FilterId = filter })["Body"]["Count"]);
            // The copy is the filter whose Id differs from the original; its name gains the suffix
            // " (copy)".
            var copy = List("/api/Config/GetFormFilterListWithItems?navId=" + nav).Single(f => (string)f["Id"] != filter);
            Assert.Equal("Adults (copy)", (string)copy["Name"]);
            Assert.Equal("18", (string)copy["Items"].Single()["Value"]);

            Ok("/api/Config/SaveFormSort", new { NavId = nav, Name = "By age" });
            string sort = (string)List("/api/Config/GetFormSortList?navId=" + nav).Single()["Id"];
            Ok("/api/Config/SaveFormSortItem", new { SortId = sort, ItemId = items[0], Name = "A", SortIndex = 1 });
            Ok("/api/Config/SaveFormSortItem", new { SortId = sort, ItemId = items[1], Name = "B", SortIndex = 2 });
            var sortItems = List("/api/Config/GetFormSortItemList?SortId=" + sort);
            // ShiftType 1 places FromId after ToId, so moving A after B turns A, B into B, A.
            Ok("/api/Config/UpdateFormSortItemSortIndex", new { FromId = (string)sortItems[0]["Id"], ShiftType = 1, ToId = (string)sortItems[1]["Id"], ParentId = sort });
            Assert.Equal(new[] { "B", "A" }, Names(List("/api/Config/GetFormSortListWithItems?navId=" + nav).Single()["Items"]));
        }

        [Fact]
        public void LayoutsPagesViewsAndDataSetsHoldOrderedItems()
        {
            var (_, nav, items) = Form();
            Ok("/api/Config/SaveFormLayout", new { NavId = nav, Name = "Main", Flag = "main" });
            string layout = (string)List("/api/Config/GetFormLayoutList?navId=" + nav).Single()["Id"];
            // Three item ids in one call add three layout items, and Count reports 3.
            Assert.Equal(3, (int)client.Post("/api/Config/AddFormLayoutItem", new { LayoutId = layout, ItemIdList = items })["Body"]["Count"]);
            var layoutItems = List("/api/Config/GetFormLayoutItemList?LayoutId=" + layout);
            // Item 3 moves before Item 1 (3, 1, 2). Then the layout item read second before the
            // move, Item 2's, is deleted, leaving Item 3, Item 1.
            Ok("/api/Config/UpdateFormLayoutItemLayoutIndex", new { FromId = (string)layoutItems[2]["Id"], ShiftType = 0, ToId = (string)layoutItems[0]["Id"], ParentId = layout });
            Ok("/api/Config/DeleteFormLayoutItem", new { IdList = new[] { (string)layoutItems[1]["Id"] } });
            Assert.Equal(new[] { "Item 3", "Item 1" }, Names(List("/api/Config/GetFormLayoutListWithItems?navId=" + nav).Single()["Items"]));

            // One fresh flag is used for both the page and the view; each is found by that flag in
            // its own list, which is fetched unfiltered.
            string flag = "p" + Unique();
            Ok("/api/Config/SaveFormPage", new { Name = "Page", Flag = flag });
            string page = (string)List("/api/Config/GetFormPageList").Single(p => (string)p["Flag"] == flag)["Id"];
            Ok("/api/Config/SaveFormPageItem", new { PageId = page, NavId = nav, Name = "P1", PageIndex = 1 });
            Ok("/api/Config/SaveFormPageItem", new { PageId = page, NavId = nav, Name = "P2", PageIndex = 2 });
            var pageItems = List("/api/Config/GetFormPageItemList?PageId=" + page);
            // ShiftType 0 moves P2 before P1, so the page lists P2, P1.
            Ok("/api/Config/UpdateFormPageItemPageIndex", new { FromId = (string)pageItems[1]["Id"], ShiftType = 0, ToId = (string)pageItems[0]["Id"], ParentId = page });
            Assert.Equal(new[] { "P2", "P1" }, Names(List("/api/Config/GetFormPageListWithItems").Single(p => (string)p["Id"] == page)["Items"]));

            Ok("/api/Config/SaveFormView", new { Name = "View", Flag = flag });
            string view = (string)List("/api/Config/GetFormViewList").Single(p => (string)p["Flag"] == flag)["Id"];
            Ok("/api/Config/SaveFormViewItem", new { ViewId = view, NavId = nav, Name = "V1" });
            string viewItem = (string)List("/api/Config/GetFormViewItemList?ViewId=" + view).Single()["Id"];
            Assert.Equal("V1", (string)Entity("/api/Config/GetFormViewItem?id=" + viewItem)["Name"]);
            // Deleting the view's only item leaves its Items list empty.
            Assert.Equal("Success", client.Get("/api/Config/DeleteFormViewItem?id=" + viewItem).SubCode());
            Assert.Empty(List("/api/Config/GetFormViewListWithItems").Single(p => (string)p["Id"] == view)["Items"]);

            Ok("/api/Config/SaveFormDataSet", new { NavId = nav, Name = "Adults" });
            string dataSet = (string)List("/api/Config/GetFormDataSetList", new { NavId = nav }).Single()["Id"];
            Ok("/api/Config/SaveFormDataSetFilter", new { DataSetId = dataSet, ItemId = items[0], Operator = ">", Value = "17" });
            Assert.Equal("17", (string)List("/api/Config/GetFormDataSetFilterList?dataSetId=" + dataSet).Single()["Value"]);
            Assert.Equal("Adults", (string)Entity("/api/Config/GetFormDataSet?id=" + dataSet)["Name"]);
        }

        [Fact]
        public void GridsWithItemsButtonsAndMaps()
        {
            var (version, nav, items) = Form();
            Ok("/api/Config/SaveFormGrid", new { NavId = nav, Name = "Vitals list", Flag = "vitalslist" });
            string grid = (string)List("/api/Config/GetFormGridList", new { VersionId = version }).Single()["Id"];
            // Only the first two items are added, so Count is 2 and the grid holds Item 1 and Item
            // 2.
            Assert.Equal(2, (int)client.Post("/api/Config/AddFormGridItem", new { GridId = grid, ItemIdList = items.Take(2) })["Body"]["Count"]);
            var gridItems = List("/api/Config/GetFormGridItemList", new { GridId = grid });
            Ok("/api/Config/SaveButton", new { Name = "Open", Flag = "open" });
            // The keyword may also match Open buttons saved by other tests or runs; [0] takes the
            // first, and any of them serves.
            string button = (string)List("/api/Config/GetButtonList", new { Keyword = "Open" })[0]["Id"];
            Ok("/api/Config/SaveFormGridItemButton", new { GridItemId = (string)gridItems[0]["Id"], ButtonId = button, Name = "Open" });
            string itemButton = (string)List("/api/Config/GetFormGridItemButtonList", new { GridItemId = (string)gridItems[0]["Id"] }).Single()["Id"];
            Ok("/api/Config/SaveFormGridItemButtonMap", new { ItemButtonId = itemButton, List = new[] { new { FromItemId = items[0], ToItemId = items[2] } } });
            Assert.Equal(items[2], (string)List("/api/Config/GetFormGridItemButtonMapList", new { ItemButtonId = itemButton }).Single()["ToItemId"]);
            // 5 = the grid + its 2 items + the item button + its 1 map, i.e. every record under
            // the grid.
            Assert.Equal(5, (int)client.Post("/api/Config/CopyFormGrid", new { GridId = grid })["Body"]["Count"]);
            var grids = List("/api/Config/GetFormGridListWithItems", new { NavId = nav });
            // The copy lists after the original, named with " (copy)", and keeps the same two
            // items.
            Assert.Equal(new[] { "Vitals list", "Vitals list (copy)" }, Names(grids));
            Assert.Equal(new[] { "Item 1", "Item 2" }, Names(grids[1]["Items"]));
        }

        [Fact]
        public void DictionaryEntriesReorderAndAutocodesAreKept()
        {
            // This name and flag are fixed rather than unique, so the list may hold rows from
            // earlier runs; [0] takes the first match.
            Ok("/api/Config/SaveItemDictionary", new { Name = "Sex", Flag = "sex" });
            string dictionary = (string)List("/api/Config/GetItemDictionaryList", new { Keyword = "Sex" })[0]["Id"];
            foreach (var name in new[] { "Male", "Female", "Unknown" })
                Ok("/api/Config/SaveItemDictionaryEntry", new { DictionaryId = dictionary, Name = name });
            var entries = List("/api/Config/GetItemDictionaryEntryList", new { DictionaryId = dictionary });
            // ShiftType 1 moves Unknown after Male, turning Male, Female, Unknown into Male,
            // Unknown, Female.
            Ok("/api/Config/UpdateItemDictionaryEntrySortIndex", new { FromId = (string)entries[2]["Id"], ShiftType = 1, ToId = (string)entries[0]["Id"], ParentId = dictionary });
            Assert.Equal(new[] { "Male", "Unknown", "Female" }, Names(List("/api/Config/GetItemDictionaryEntryList", new { DictionaryId = dictionary })));
            Ok("/api/Config/SaveAutocode", new { Name = "Subject number", Flag = "subject", Prefix = "S-", Digits = 4 });
            string autocode = (string)List("/api/Config/GetAutocodeList", new { Keyword = "Subject number" }).Single()["Id"];
            Assert.Equal(4, (int)Entity("/api/Config/GetAutocode?id=" + autocode)["Digits"]);
        }

        [Fact]
        public void OverallSearchCountsAllMatchesOfTheType()
        {
            var (_, nav, _) = Form();
            string key = Unique();
            for (int i = 1; i <= 3; i++)
                Ok("/api/Config/SaveFormItem", new { NavId = nav, Name = key + i, Flag = "f" + i });
            // With queryType 2, the three items just saved match the key. Page 1 of size 2 returns
            // key1 and key2 along with their NavId, and TotalCount is 3. With queryType 1 none of
            // them come back.
            var page = client.Get($"/api/Config/OverallSituationQuery?key={key}&queryType=2&pageIndex=1&pageSize=2")["Body"];
            Assert.Equal(3, (int)page["TotalCount"]);
            Assert.Equal(new[] { key + 1, key + 2 }, Names(page["List"]));
            Assert.Equal(nav, (string)page["List"][0]["NavId"]);
            Assert.Empty(client.Get($"/api/Config/OverallSituationQuery?key={key}&queryType=1")["Body"]["List"]);
        }

        [Fact]
        public void FormNavCopyBringsItsChildren()
        {
            var (version, nav, items) = Form();
            Ok("/api/Config/SaveFormGrid", new { NavId = nav, Name = "Grid", Flag = "grid" });
            string grid = (string)List("/api/Config/GetFormGridList", new { NavId = nav }).Single()["Id"];
            Ok("/api/Config/AddFormGridItem", new { GridId = grid, ItemIdList = items.Take(1) });
            // 6 = the nav + its 3 items + the grid + its 1 grid item, so copying a nav brings its
            // whole subtree.
            Assert.Equal(6, (int)client.Post("/api/Config/CopyFormNav", new { NavId = nav })["Body"]["Count"]);
            // The copy stays in the same version and gets the flag vitals_copy, so it is found by
            // that flag.
            var copy = List("/api/Config/GetFormNavList", new { VersionId = version }).Single(n => (string)n["Flag"] == "vitals_copy");
            string copyId = (string)copy["Id"];
            var copiedItems = List("/api/Config/GetFormItemList", new { NavId = copyId });
            Assert.Equal(new[] { "Item 1", "Item 2", "Item 3" }, Names(copiedItems));
            var copiedGrid = List("/api/Config/GetFormGridListWithItems", new { NavId = copyId }).Single();
            // The copied grid item points at the copied Item 1, not at the original item.
            Assert.Equal((string)copiedItems[0]["Id"], (string)copiedGrid["Items"].Single()["ItemId"]);
            // The source nav still has its three items after the copy.
            Assert.Equal(3, List("/api/Config/GetFormItemList", new { NavId = nav }).Count());
        }

        [Fact]
        public void TranslationsNameObjectsInTheCallersLanguage()
        {
            var (version, nav, items) = Form();
            var texts = client.Post("/api/Translate/QueryTranslateList", new { NavId = nav })["Body"];
            Assert.Equal(new[] { "zh-CN", "en-US" }, texts["Languages"].Select(l => (string)l));
            Assert.Equal(8, texts["List"].Count());
            Assert.Equal(new[] { "Section", "Vitals" }, Names(client.Get("/api/Translate/GetFormNavName?VersionId=" + version)["Body"]["List"]));
            // Fixed ids let the translation below target the dictionary entry by ObjectId without
            // reading it back.
            Ok("/api/Config/SaveItemDictionary", new { Id = "tr-dict", Name = "Yes/No", Flag = "trYesNo" });
            Ok("/api/Config/SaveItemDictionaryEntry", new { Id = "tr-yes", DictionaryId = "tr-dict", Name = "是", Value = "Y" });
            // One call stores en-US names for three kinds of object: a form item, the nav and a
            // dictionary entry.
            Ok("/api/Translate/UpTranslate", new { List = new[] { new { ObjectId = items[0], Language = "en-US", Name = "Pulse" }, new { ObjectId = nav, Language = "en-US", Name = "Vital signs" }, new { ObjectId = "tr-yes", Language = "en-US", Name = "Yes" } } });
            var english = client.Post("/api/Translate/QueryTranslateList", new { NavId = nav, Language = "en-US" })["Body"]["List"];
            Assert.Equal("Pulse", (string)english.Single(t => (string)t["ObjectId"] == items[0])["Name"]);
            using (var en = server.Client("admin", "Admin@123"))
            {
                // A separate login sends the LangKey header en-US. Single reads, lists, the nav
                // tree and both dropdowns then return the stored English names in place of the
                // saved ones.
                en.DefaultRequestHeaders.Add("LangKey", "en-US");
                Assert.Equal("Pulse", (string)Entity("/api/Config/GetFormItem?id=" + items[0], en)["Name"]);
                var tree = en.Post("/api/Config/GetFormNavTree", new { VersionId = version })["Body"]["Tree"];
                Assert.Equal("Vital signs", (string)tree.Single()["Children"].Single()["Name"]);
                Assert.Equal("Pulse", Names(en.Post("/api/Config/GetFormItemList", new { NavId = nav })["Body"]["List"])[0]);
                Assert.Contains("Vital signs", Names(en.Get("/api/DropDownList/FormNav")["Body"]["List"]));
                Assert.Equal(new[] { "Yes" }, Names(en.Get("/api/DropDownList/ItemDictionaryData?flag=trYesNo")["Body"]["List"]));
            }
            // Without the header, the admin client still sees Item 1, so storing a translation
            // leaves the object's own name unchanged.
            Assert.Equal("Item 1", (string)Entity("/api/Config/GetFormItem?id=" + items[0])["Name"]);
            Assert.Equal("Item 1", Names(List("/api/Config/GetFormItemList", new { NavId = nav }))[0]);
        }
    }
}
