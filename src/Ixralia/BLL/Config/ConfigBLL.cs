/*
 * Business classes of the form designer: modules, versions, navs (forms), their items, and the
 * schemes hung off a nav, such as search, filter, sort, layout, page, view, data set and grid,
 * plus dictionaries and buttons. Most are plain BaseBLL entities. The others add reads that attach
 * child rows through ConfigData.Children, copies of whole trees through ConfigData.Copy,
 * replace-all saves of child lists and raw SQL queries. Calls across entities go through
 * SessionFactory.SessionService, and names are translated into the caller's language by the DAL's
 * Translate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixralia.BLL.Factory;
using Ixralia.DAL;
using Ixralia.DAL.Base;
using Ixralia.Model.BO;
using Ixralia.Model.Common;
using Ixralia.Model.Enum;
using Ixralia.Model.VO;

namespace Ixralia.BLL
{
    /// <summary>模块</summary>
    public class ModuleBLL : BaseBLL<ModuleVO, ModuleBO> { }

    /// <summary>模块版本</summary>
    public class VersionBLL : BaseBLL<ModuleVersionVO, ModuleVersionBO> { }

    /// <summary>表单导航</summary>
    public partial class FormNavBLL : BaseBLL<FormNavVO, FormNavBO>
    {
        /// <summary>All navs of bo.VersionId (and bo.ModuleFlag where given), named in bo.Online.Language</summary>
        public List<FormNavVO> GetTree(FormNavBO bo)
        {
            // Only VersionId and ModuleFlag filter here, not every ...Id as in GetList; an empty
            // ModuleFlag means all modules.
            var filters = new Dictionary<string, object> { ["VersionId"] = bo.VersionId };
            if (!string.IsNullOrEmpty(bo.ModuleFlag))
                filters["ModuleFlag"] = bo.ModuleFlag;
            // Passes no keyword, page 0 of size 0, and drops the row count; bo.Online must be set
            // because its Language is read directly.
            return dal.Translate(dal.GetList(filters, null, 0, 0, out _), bo.Online.Language);
        }

        /// <summary>Copies the nav with its child navs, items, schemes, grids and data sets for the user</summary>
        public int CopyFormNav(string navId, OnlineInfo online)
        {
            return ConfigData.Copy("FormNav", navId, online);
        }

        /// <summary>
        /// The designer's objects of the type (all for QueryType.All) whose name, or flag for
        /// QueryFlag.Flag, holds the key: one page, rowCount the count of all that match
        /// </summary>
        public List<QueryVO> OverallSituationQuery(string key, out int rowCount, QueryType queryType, QueryFlag queryFlag, int pageIndex, int pageSize)
        {
            // The table names in the SQL come only from this map, while the search key goes in as
            // a parameter.
            var sources = new Dictionary<QueryType, string>
            {
                [QueryType.FormNav] = "FormNav", [QueryType.FormItem] = "FormItem", [QueryType.FormGrid] = "FormGrid",
                [QueryType.Module] = "Module", [QueryType.ItemDictionary] = "ItemDictionary"
            };
            rowCount = 0;
            // An undefined QueryFlag, or a type outside the map, gives an empty list with rowCount
            // 0.
            if (!System.Enum.IsDefined(typeof(QueryFlag), queryFlag) || (queryType != QueryType.All && !sources.ContainsKey(queryType)))
                return new List<QueryVO>();
            // QueryFlag.Flag searches Flag; any other defined flag searches Name.
            string column = queryFlag == QueryFlag.Flag ? "Flag" : "Name";
            // One SELECT per chosen table, joined by UNION ALL into one shape: Type is the
            // QueryType number, and NavId is filled only for items and grids. QueryType.All gives
            // five SELECTs.
            string union = string.Join(" UNION ALL ", sources.Where(s => queryType == QueryType.All || s.Key == queryType).Select(s =>
                $"SELECT Id, {(int)s.Key} AS Type, Name, Flag, {(s.Value == "FormItem" || s.Value == "FormGrid" ? "NavId" : "NULL")} AS NavId FROM [{s.Value}] WHERE [{column}] LIKE @key"));
            // The key is wrapped in % for a contains match; pageIndex 1 or below starts at offset
            // 0, e.g. pageIndex 3 with pageSize 20 skips 40 rows.
            var args = new { key = "%" + key + "%", pageSize, offset = (Math.Max(pageIndex, 1) - 1) * pageSize };
            rowCount = SQLServerDAL.Scalar<int>($"SELECT COUNT(*) FROM ({union})", args);
            // LIMIT and OFFSET are added only for a positive pageSize; otherwise every match
            // returns, ordered by type, then name.
            return SQLServerDAL.Query<QueryVO>($"SELECT * FROM ({union}) ORDER BY Type, Name" + (pageSize > 0 ? " LIMIT @pageSize OFFSET @offset" : ""), args);
        }

        /// <summary>The root navs of bo.VersionId other than bo.Id</summary>
        public List<DataEntryVO> GetEntryListIsRoot(FormNavBO bo) => Entries(bo, n => string.IsNullOrEmpty(n.ParentId));

        /// <summary>The navs of bo.VersionId that are forms (name a table), other than bo.Id</summary>
        public List<DataEntryVO> GetEntryListIsForm(FormNavBO bo) => Entries(bo, n => !string.IsNullOrEmpty(n.TableName));

        private List<DataEntryVO> Entries(FormNavBO bo, Func<FormNavVO, bool> fits)
        {
            // An empty VersionId is left out of GetList's filters, so without bo.VersionId the
            // navs of every version are listed.
            var list = GetList(new FormNavBO { VersionId = bo.VersionId ?? "" }).Where(n => n.Id != bo.Id && fits(n)).ToList();
            // The inner GetList's BO has no Online, so names are translated here into the caller's
            // language.
            return dal.Translate(list, bo.Online?.Language).Select(n => new DataEntryVO { Value = n.Id, Text = n.Name }).ToList();
        }
    }

    /// <summary>表单元素</summary>
    public class FormItemBLL : BaseBLL<FormItemVO, FormItemBO>
    {
        /// <summary>
        /// The item bo.Id in the caller's language with its Value: the item's column (Flag) in the
        /// row of the caller's study of its form's table, where both exist
        /// </summary>
        public FormItemVO GetInfoAndValue(FormItemBO bo)
        {
            // bo.Online must be set; its Language is read directly.
            var item = Get(bo.Id, bo.Online.Language);
            var nav = item == null ? null : SessionFactory.SessionService.FormNavBLL.Get(item.NavId);
            // Without a form table or a Flag, the item returns with no Value.
            if (string.IsNullOrEmpty(nav?.TableName) || string.IsNullOrEmpty(item.Flag))
                return item;
            var columns = SQLServerDAL.Query<string>("SELECT name FROM pragma_table_info(@TableName)", nav);
            // IFNULL on both sides lets a null StudyId match rows whose StudyId is null or empty;
            // the first row's value comes back as text.
            if (columns.Contains(item.Flag) && columns.Contains("StudyId"))
                item.Value = SQLServerDAL.Scalar<object>($"SELECT [{item.Flag}] FROM [{nav.TableName}] WHERE IFNULL(StudyId, '') = IFNULL(@StudyId, '')", bo)?.ToString();
            return item;
        }

        /// <summary>The entries of the dictionary bo.DictionaryId: Value the id, Other the code</summary>
        public List<DataEntryVO> GetDataSource(DefaultDataSourceBO bo)
        {
            // An empty DictionaryId is dropped from GetList's filters, so without bo.DictionaryId
            // the entries of every dictionary come back.
            return SessionFactory.SessionService.ItemDictionaryEntryBLL.GetList(new ItemDictionaryEntryBO { DictionaryId = bo.DictionaryId ?? "", Online = bo.Online })
                .Select(e => new DataEntryVO { Value = e.Id, Text = e.Name, Other = e.Value }).ToList();
        }

        /// <summary>The values stored in the item's column</summary>
        public List<DataEntryVO> GetDataValues(FormItemBO bo)
        {
            return SessionFactory.SessionService.DataQuery.GetLinkageData(new FormItemLinkageBO { ItemId = bo.Id, StudyId = bo.StudyId }).List;
        }
    }

    /// <summary>表单元素类型</summary>
    public class FormItemTypeBLL : BaseBLL<FormItemTypeVO, FormItemTypeBO> { }

    /// <summary>系统字段</summary>
    public class FormItemSystemBLL : BaseBLL<FormItemSystemVO, FormItemSystemBO> { }

    /// <summary>表单搜索方案</summary>
    public class FormSearchBLL : BaseBLL<FormSearchVO, FormSearchBO>
    {
        public List<FormSearchVO> GetListWithItems(FormSearchBO bo)
        {
            var list = GetList(bo);
            // One query per scheme, and FormSearchItemBLL's GetList also attaches each item's
            // conditions.
            list.ForEach(s => s.Items = SessionFactory.SessionService.FormSearchItemBLL.GetList(new FormSearchItemBO { SearchId = s.Id }));
            return list;
        }
    }

    /// <summary>表单搜索项，带条件列表</summary>
    public class FormSearchItemBLL : BaseBLL<FormSearchItemVO, FormSearchItemBO>
    {
        private readonly BaseDAL<FormSearchItemConditionVO> conditions = new BaseDAL<FormSearchItemConditionVO>();

        public override FormSearchItemVO Get(string id)
        {
            var item = base.Get(id);
            if (item != null)
                item.List = ConfigData.Children<FormSearchItemConditionVO>("SearchItemId", id);
            return item;
        }

        public override List<FormSearchItemVO> GetList(FormSearchItemBO bo)
        {
            var list = base.GetList(bo);
            list.ForEach(i => i.List = ConfigData.Children<FormSearchItemConditionVO>("SearchItemId", i.Id));
            return list;
        }

        /// <summary>Saves the item and, where bo.List is given, replaces its conditions with it</summary>
        public override bool Save(FormSearchItemBO bo)
        {
            // The item is saved first, so a new item has bo.Id before its conditions point to it.
            if (!base.Save(bo))
                return false;
            // An empty List deletes all conditions, while a null one leaves them.
            if (bo.List == null)
                return true;
            SQLServerDAL.Execute("DELETE FROM FormSearchItemCondition WHERE SearchItemId = @Id", bo);
            for (int i = 0; i < bo.List.Count; i++)
            {
                // Fresh ids make each condition a new row, and SortIndex follows list order, e.g.
                // three conditions get 1, 2, 3.
                bo.List[i].Id = Guid.NewGuid().ToString();
                bo.List[i].SearchItemId = bo.Id;
                bo.List[i].SortIndex = i + 1;
                conditions.Save(bo.List[i]);
            }
            return true;
        }
    }

    /// <summary>表单过滤器方案</summary>
    public class FormFilterBLL : BaseBLL<FormFilterVO, FormFilterBO>
    {
        public List<FormFilterVO> GetListWithItems(FormFilterBO bo)
        {
            var list = GetList(bo);
            list.ForEach(f => f.Items = ConfigData.Children<FormFilterConditionVO>("FilterId", f.Id));
            return list;
        }

        /// <summary>Copies the filter with its conditions for the user</summary>
        public int FilterCopyById(string filterId, OnlineInfo online)
        {
            return ConfigData.Copy("FormFilter", filterId, online);
        }
    }

    /// <summary>表单过滤器条件</summary>
    public class FormFilterConditionBLL : BaseBLL<FormFilterConditionVO, FormFilterConditionBO> { }

    /// <summary>表单排序方案</summary>
    public class FormSortBLL : BaseBLL<FormSortVO, FormSortBO>
    {
        public List<FormSortVO> GetListWithItems(FormSortBO bo)
        {
            var list = GetList(bo);
            list.ForEach(s => s.Items = ConfigData.Children<FormSortItemVO>("SortId", s.Id));
            return list;
        }
    }

    /// <summary>表单排序项</summary>
    public class FormSortItemBLL : BaseBLL<FormSortItemVO, FormSortItemBO> { }

    /// <summary>表单布局方案</summary>
    public class FormLayoutBLL : BaseBLL<FormLayoutVO, FormLayoutBO>
    {
        public List<FormLayoutVO> GetListWithItems(FormLayoutBO bo)
        {
            var list = GetList(bo);
            // Layout items come ordered by LayoutIndex, the column FormLayoutItemBLL numbers.
            list.ForEach(l => l.Items = ConfigData.Children<FormLayoutItemVO>("LayoutId", l.Id, "LayoutIndex"));
            return list;
        }

        /// <summary>Adds the form items not yet in the layout after its last item; returns the count added</summary>
        public int AddItemList(FormLayoutItemAddBO bo)
        {
            var items = SessionFactory.SessionService.FormLayoutItemBLL;
            // An unknown layout adds nothing.
            if (Get(bo.LayoutId) == null)
                return 0;
            var existing = items.GetList(new FormLayoutItemBO { LayoutId = bo.LayoutId });
            // New items continue after the highest LayoutIndex, 0 for an empty layout, e.g.
            // indexes 1, 2, 5 give the new items 6, 7 and so on.
            int index = existing.Select(i => i.LayoutIndex).DefaultIfEmpty().Max();
            // Count runs Save once per remaining item, in order, and counts the saves that
            // succeed; index advances for each attempt.
            return FormItems(bo.ItemIdList).Where(f => existing.All(h => h.ItemId != f.Id))
                .Count(f => items.Save(new FormLayoutItemBO { LayoutId = bo.LayoutId, ItemId = f.Id, Name = f.Name, LayoutIndex = ++index }));
        }

        /// <summary>The stored form items of the ids, in their order</summary>
        internal static IEnumerable<FormItemVO> FormItems(List<string> ids)
        {
            // Duplicate ids are dropped, ids with no stored item are skipped, and a null list
            // gives none. Evaluation is lazy, so items load as the caller enumerates.
            return (ids ?? new List<string>()).Distinct().Select(SessionFactory.SessionService.FormItemBLL.Get).Where(f => f != null);
        }

        /// <summary>The items of the layout's form not yet in the layout, named in the language</summary>
        public List<FormLayoutItemUnselectedVO> GetUnselectedItems(FormLayoutBO bo)
        {
            // bo.Id is the layout id.
            var layout = Get(bo.Id);
            if (layout == null)
                return new List<FormLayoutItemUnselectedVO>();
            var used = SessionFactory.SessionService.FormLayoutItemBLL.GetList(new FormLayoutItemBO { LayoutId = bo.Id }).Select(i => i.ItemId).ToList();
            // Candidates are the items of the layout's nav; an empty NavId is left out of the
            // filter, so all items are candidates then.
            var items = SessionFactory.SessionService.FormItemBLL.GetList(new FormItemBO { NavId = layout.NavId }).Where(i => !used.Contains(i.Id)).ToList();
            // Translated here because the inner GetList ran without Online.
            return new BaseDAL<FormItemVO>().Translate(items, bo.Online?.Language).Select(i => new FormLayoutItemUnselectedVO { ItemId = i.Id, Name = i.Name, Flag = i.Flag }).ToList();
        }
    }

    /// <summary>布局元素，按 LayoutIndex 排列</summary>
    public class FormLayoutItemBLL : BaseBLL<FormLayoutItemVO, FormLayoutItemBO>
    {
        /// <summary>
        /// UpdateSortIndex, through UpdateLayoutIndex, orders and renumbers by LayoutIndex.
        /// </summary>
        protected override string SortColumn => "LayoutIndex";

        public int UpdateLayoutIndex(UpdateSortIndexBO bo)
        {
            return UpdateSortIndex(bo);
        }
    }

    /// <summary>表单页方案</summary>
    public class FormPageBLL : BaseBLL<FormPageVO, FormPageBO>
    {
        public List<FormPageVO> GetListWithItems(FormPageBO bo)
        {
            var list = GetList(bo);
            list.ForEach(p => p.Items = ConfigData.Children<FormPageItemVO>("PageId", p.Id, "PageIndex"));
            return list;
        }
    }

    /// <summary>表单页元素，按 PageIndex 排列</summary>
    public class FormPageItemBLL : BaseBLL<FormPageItemVO, FormPageItemBO>
    {
        /// <summary>
        /// UpdateSortIndex, through UpdatePageIndex, orders and renumbers by PageIndex.
        /// </summary>
        protected override string SortColumn => "PageIndex";

        public int UpdatePageIndex(UpdateSortIndexBO bo)
        {
            return UpdateSortIndex(bo);
        }
    }

    /// <summary>表单视图方案及其元素</summary>
    public class FormViewBLL : BaseBLL<FormViewVO, FormViewBO>
    {
        /// <summary>视图元素，按 ViewIndex 排列</summary>
        private class ItemBLL : BaseBLL<FormViewItemVO, FormViewItemBO>
        {
            /// <summary>
            /// View items order and renumber by ViewIndex.
            /// </summary>
            protected override string SortColumn => "ViewIndex";
        }

        /// <summary>
        /// View items are reached only through FormViewBLL's item methods.
        /// </summary>
        private readonly ItemBLL items = new ItemBLL();

        public FormViewVO Get(FormViewBO bo)
        {
            // bo.Online must be set.
            return Get(bo.Id, bo.Online.Language);
        }

        public List<FormViewVO> GetListWithItems(FormViewBO bo)
        {
            var list = GetList(bo);
            list.ForEach(v => v.Items = items.GetList(new FormViewItemBO { ViewId = v.Id }));
            return list;
        }

        public FormViewItemVO GetItem(FormViewItemBO bo)
        {
            return items.Get(bo.Id, bo.Online.Language);
        }

        public List<FormViewItemVO> GetItemList(FormViewItemBO bo)
        {
            return items.GetList(bo);
        }

        public bool SaveItem(FormViewItemBO bo)
        {
            return items.Save(bo);
        }

        public bool DeleteItem(string id)
        {
            return items.Delete(id);
        }

        public int UpdateViewIndex(UpdateSortIndexBO bo)
        {
            return items.UpdateSortIndex(bo);
        }

        /// <summary>The study's values in the forms of the view whose Flag is flag: item name and value</summary>
        public List<KeyValueVO> GetData(string studyId, string flag)
        {
            var result = new List<KeyValueVO>();
            // An empty BO lists all views; string equality means a null flag matches views whose
            // Flag is null.
            foreach (var view in GetList(new FormViewBO()).Where(v => v.Flag == flag))
                foreach (var item in items.GetList(new FormViewItemBO { ViewId = view.Id }))
                {
                    // A view item whose nav gives no form table is skipped.
                    var table = FormTable.Of(item.NavId);
                    // Only the study's first row is read.
                    var row = table?.Rows(new FormRowQuery { StudyId = studyId, PageSize = 1 }, out _).FirstOrDefault();
                    if (row != null)
                        result.AddRange(table.Items.Select(i => new KeyValueVO { Key = i.Name, Value = row.TryGetValue(i.Flag, out string v) ? v : null }));
                }
            return result;
        }
    }

    /// <summary>表单数据集</summary>
    public partial class FormDataSetBLL : BaseBLL<FormDataSetVO, FormDataSetBO>
    {
        public FormDataSetVO Get(FormDataSetBO bo)
        {
            // bo.Online must be set.
            return Get(bo.Id, bo.Online.Language);
        }
    }

    /// <summary>数据集条件</summary>
    public class FormDataSetFilterBLL : BaseBLL<FormDataSetFilterVO, FormDataSetFilterBO> { }

    /// <summary>表单报表</summary>
    public class FormGridBLL : BaseBLL<FormGridVO, FormGridBO>
    {
        /// <summary>The grids of the navs of bo.VersionId, with the BO's keyword and paging, named in bo.Online.Language</summary>
        public List<FormGridVO> GetListByVersionId(FormGridBO bo)
        {
            // PageInfo is created when missing, so the row count can be written back.
            var page = bo.PageInfo ?? (bo.PageInfo = new PageInfo());
            // Grids are reached through their nav's VersionId; IFNULL lets a null Name match the
            // keyword pattern like an empty one.
            string from = "FROM FormGrid g JOIN FormNav n ON n.Id = g.NavId WHERE n.VersionId = @VersionId AND IFNULL(g.Name, '') LIKE @keyword";
            // pageIndex 1 or below starts at offset 0, e.g. index 2 with size 10 skips 10 rows.
            var args = new { bo.VersionId, keyword = "%" + page.Keyword + "%", page.PageSize, offset = (Math.Max(page.PageIndex, 1) - 1) * page.PageSize };
            page.RowCount = SQLServerDAL.Scalar<int>("SELECT COUNT(*) " + from, args);
            // Ordered by SortIndex, then rowid; a PageSize of 0 or less returns every row.
            return dal.Translate(SQLServerDAL.Query<FormGridVO>("SELECT g.* " + from + " ORDER BY g.SortIndex, g.rowid" + (page.PageSize > 0 ? " LIMIT @PageSize OFFSET @offset" : ""), args), bo.Online?.Language);
        }

        /// <summary>The grids of bo.NavId, or of the version where no nav is given, each with its items</summary>
        public List<FormGridVO> GetListWithItems(FormGridBO bo)
        {
            // Without a NavId, grids come from the whole version with keyword and paging; with
            // one, from GetList's ...Id filters.
            var list = string.IsNullOrEmpty(bo.NavId) ? GetListByVersionId(bo) : GetList(bo);
            list.ForEach(g => g.Items = ConfigData.Children<FormGridItemVO>("GridId", g.Id));
            return list;
        }

        /// <summary>Copies the grid with its items, their buttons and the buttons' maps for the user</summary>
        public int GridCopyById(string gridId, OnlineInfo online)
        {
            return ConfigData.Copy("FormGrid", gridId, online);
        }

        /// <summary>Adds the form items not yet in the grid after its last item; returns the count added</summary>
        public int AddItemList(FormGridItemAddBO bo)
        {
            var items = SessionFactory.SessionService.FormGridItemBLL;
            if (Get(bo.GridId) == null)
                return 0;
            var existing = items.GetList(new FormGridItemBO { GridId = bo.GridId });
            // Continues from the highest SortIndex, 0 for an empty grid, as in
            // FormLayoutBLL.AddItemList.
            int index = existing.Select(i => i.SortIndex).DefaultIfEmpty().Max();
            return FormLayoutBLL.FormItems(bo.ItemIdList).Where(f => existing.All(h => h.ItemId != f.Id))
                .Count(f => items.Save(new FormGridItemBO { GridId = bo.GridId, ItemId = f.Id, Name = f.Name, SortIndex = ++index }));
        }

        /// <summary>The grids of bo.NavId: Value the flag the grid is called by, Other its id</summary>
        public List<DataEntryVO> GetGridList(FormGridBO bo)
        {
            // Value is the grid's Flag, not its id.
            return GetList(bo).Select(g => new DataEntryVO { Value = g.Flag, Text = g.Name, Other = g.Id }).ToList();
        }
    }

    /// <summary>报表列</summary>
    public class FormGridItemBLL : BaseBLL<FormGridItemVO, FormGridItemBO> { }

    /// <summary>报表列按钮</summary>
    public class FormGridItemButtonBLL : BaseBLL<FormGridItemButtonVO, FormGridItemButtonBO> { }

    /// <summary>按钮的字段映射</summary>
    public class FormGridItemButtonMapBLL : BaseBLL<FormGridItemButtonMapVO, FormGridItemButtonMapBO>
    {
        /// <summary>Replaces the maps of bo.ItemButtonId with bo.List</summary>
        public bool Save(FormGridItemButtonMapSaveBO bo)
        {
            // Without an ItemButtonId, nothing is deleted and false is returned.
            if (string.IsNullOrEmpty(bo.ItemButtonId))
                return false;
            // The old maps go first, so a null or empty List clears them; each new map gets a
            // fresh id.
            SQLServerDAL.Execute("DELETE FROM FormGridItemButtonMap WHERE ItemButtonId = @ItemButtonId", bo);
            foreach (var map in bo.List ?? new List<FormGridItemButtonMapVO>())
            {
                map.Id = Guid.NewGuid().ToString();
                map.ItemButtonId = bo.ItemButtonId;
                dal.Save(map);
            }
            return true;
        }
    }

    /// <summary>按钮</summary>
    public class ButtonBLL : BaseBLL<ButtonVO, ButtonBO> { }

    /// <summary>字典</summary>
    public class ItemDictionaryBLL : BaseBLL<ItemDictionaryVO, ItemDictionaryBO>
    {
        public List<ItemDictionaryVO> GetAllList() => GetList(new ItemDictionaryBO());

        /// <summary>The entries of the dictionary whose Flag is bo.Flag: Value the code (the id where none)</summary>
        public List<DataEntryVO> GetEntryListByFlag(ItemDictionaryBO bo)
        {
            // All dictionaries are read, and the first with a matching Flag is picked in memory.
            var dictionary = GetList(new ItemDictionaryBO()).FirstOrDefault(d => d.Flag == bo.Flag);
            // An entry with no code falls back to its id, e.g. an entry with Id a1 and a null
            // Value gives Value a1.
            return dictionary == null ? new List<DataEntryVO>() : SessionFactory.SessionService.ItemDictionaryEntryBLL.GetList(new ItemDictionaryEntryBO { DictionaryId = dictionary.Id, Online = bo.Online })
                .Select(e => new DataEntryVO { Value = e.Value ?? e.Id, Text = e.Name, Other = e.Id }).ToList();
        }
    }

    /// <summary>字典项</summary>
    public class ItemDictionaryEntryBLL : BaseBLL<ItemDictionaryEntryVO, ItemDictionaryEntryBO>
    {
        public List<ItemDictionaryEntryVO> GetAllList() => GetList(new ItemDictionaryEntryBO());
    }

    /// <summary>自增编号</summary>
    public class AutocodeBLL : BaseBLL<AutocodeVO, AutocodeBO> { }
}
