/*
 * Business objects for the form-designer configuration: modules and their versions, form
 * navigation nodes, form items and item types, and the searches, filters, sorts, layouts, pages,
 * views, data sets, grids, buttons, dictionaries and auto-codes built on them. Almost every class
 * derives from BaseBO, so each also carries Id, StudyId, the caller's OnlineInfo and a PageInfo;
 * UpdateSortIndexBO is the only one that does not. Several classes get their fields from a parent
 * class instead of declaring them. Child objects point at their parent through an id property such
 * as NavId, SearchId, LayoutId or GridId.
 */
using System.Collections.Generic;
using Ixralia.Model.Enum;
using Ixralia.Model.VO;

namespace Ixralia.Model.BO
{
    public class ModuleBO : BaseBO
    {
        public string ParentId { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string Flag { get; set; }
        public int SortIndex { get; set; }
        public int ReportType { get; set; }
    }

    public class ModuleVersionBO : BaseBO
    {
        public string ModuleId { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>
    /// Belongs to a module version through VersionId, and names its module by ModuleFlag rather
    /// than by id.
    /// </summary>
    public class FormNavBO : BaseBO
    {
        public string VersionId { get; set; }
        public string ModuleFlag { get; set; }
        public string ParentId { get; set; }
        public string Flag { get; set; }
        public string Name { get; set; }
        public string TableName { get; set; }
        public int Level { get; set; }
        public int SortIndex { get; set; }
        public bool IsRepeat { get; set; }
        public bool IsShowName { get; set; }
        public string Prefix { get; set; }
    }

    /// <summary>
    /// A form item sits under a navigation node by NavId. TypeId and DictionaryId point at an item
    /// type and an item dictionary.
    /// </summary>
    public class FormItemBO : BaseBO
    {
        public string NavId { get; set; }
        public string Name { get; set; }
        public string Flag { get; set; }
        public string TypeId { get; set; }
        public string DictionaryId { get; set; }
        public int SortIndex { get; set; }
    }

    public class FormItemTypeBO : BaseBO
    {
        public string Name { get; set; }
        public string Flag { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>
    /// Declares nothing; it carries only the BaseBO fields.
    /// </summary>
    public class FormItemSystemBO : BaseBO
    {
    }

    public class FormSearchBO : BaseBO
    {
        public string NavId { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
    }

    public class FormSearchItemBO : BaseBO
    {
        public string SearchId { get; set; }
        public string ItemId { get; set; }
        public string Name { get; set; }
        public string Operator { get; set; }
        public int SortIndex { get; set; }
        /// <summary>
        /// The conditions of this search item, typed by the VO-derived class declared below.
        /// </summary>
        public List<FormSearchItemCondition> List { get; set; }
    }

    /// <summary>搜索项的条件</summary>
    public class FormSearchItemCondition : FormSearchItemConditionVO
    {
    }

    /// <summary>
    /// Filter, sort, layout, data set and grid headers all derive from FormSearchBO, so each has
    /// NavId, Name and SortIndex without declaring them.
    /// </summary>
    public class FormFilterBO : FormSearchBO
    {
    }

    public class FormFilterConditionBO : BaseBO
    {
        public string FilterId { get; set; }
        public string ItemId { get; set; }
        public string Operator { get; set; }
        public string Value { get; set; }
        public int SortIndex { get; set; }
    }

    public class FormSortBO : FormSearchBO
    {
    }

    public class FormSortItemBO : BaseBO
    {
        public string SortId { get; set; }
        public string ItemId { get; set; }
        public string Name { get; set; }
        public bool IsDesc { get; set; }
        public int SortIndex { get; set; }
    }

    public class FormLayoutBO : FormSearchBO
    {
        public string Flag { get; set; }
    }

    public class FormLayoutItemBO : BaseBO
    {
        public string LayoutId { get; set; }
        public string ItemId { get; set; }
        public string Name { get; set; }
        public int Width { get; set; }
        public int LayoutIndex { get; set; }
    }

    /// <summary>向布局批量添加表单元素</summary>
    public class FormLayoutItemAddBO : BaseBO
    {
        public string LayoutId { get; set; }
        /// <summary>
        /// Ids of the form items to add to LayoutId in one call. The class holds no per-item name
        /// or width.
        /// </summary>
        public List<string> ItemIdList { get; set; }
    }

    public class FormPageBO : BaseBO
    {
        public string Name { get; set; }
        public string Flag { get; set; }
        public int SortIndex { get; set; }
    }

    public class FormPageItemBO : BaseBO
    {
        public string PageId { get; set; }
        public string NavId { get; set; }
        public string Name { get; set; }
        public int PageIndex { get; set; }
    }

    /// <summary>
    /// A view has exactly the fields of a page: Name, Flag and SortIndex.
    /// </summary>
    public class FormViewBO : FormPageBO
    {
    }

    public class FormViewItemBO : BaseBO
    {
        public string ViewId { get; set; }
        public string NavId { get; set; }
        public string Name { get; set; }
        public int ViewIndex { get; set; }
    }

    public class FormDataSetBO : FormSearchBO
    {
    }

    public class FormDataSetFilterBO : BaseBO
    {
        public string DataSetId { get; set; }
        public string ItemId { get; set; }
        public string Operator { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Adds VersionId and Flag to the inherited NavId, Name and SortIndex.
    /// </summary>
    public class FormGridBO : FormSearchBO
    {
        public string VersionId { get; set; }
        public string Flag { get; set; }
    }

    public class FormGridItemBO : BaseBO
    {
        public string GridId { get; set; }
        public string ItemId { get; set; }
        public string Name { get; set; }
        public int Width { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>向报表批量添加表单元素</summary>
    public class FormGridItemAddBO : BaseBO
    {
        public string GridId { get; set; }
        public List<string> ItemIdList { get; set; }
    }

    public class FormGridItemButtonBO : BaseBO
    {
        public string GridItemId { get; set; }
        public string ButtonId { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>
    /// Base of FormGridItemButtonMapSaveBO. On its own it adds only ItemButtonId to the BaseBO
    /// fields.
    /// </summary>
    public class FormGridItemButtonMapBO : BaseBO
    {
        public string ItemButtonId { get; set; }
    }

    /// <summary>保存一个按钮的全部字段映射</summary>
    public class FormGridItemButtonMapSaveBO : FormGridItemButtonMapBO
    {
        /// <summary>
        /// Holds the whole list of mappings for the inherited ItemButtonId.
        /// </summary>
        public List<FormGridItemButtonMapVO> List { get; set; }
    }

    public class ButtonBO : BaseBO
    {
        public string Name { get; set; }
        public string Flag { get; set; }
        public string Icon { get; set; }
        public int SortIndex { get; set; }
    }

    public class ItemDictionaryBO : BaseBO
    {
        public string Name { get; set; }
        public string Flag { get; set; }
    }

    public class ItemDictionaryEntryBO : BaseBO
    {
        public string DictionaryId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>
    /// An auto-code is a dictionary with extra numbering fields, and it inherits Name and Flag from
    /// ItemDictionaryBO.
    /// </summary>
    public class AutocodeBO : ItemDictionaryBO
    {
        public string Prefix { get; set; }
        public int Digits { get; set; }
        public int CurrentValue { get; set; }
    }

    /// <summary>排序：把 FromId 移到 ToId 之前或之后，在 ParentId 下的同级中</summary>
    public class UpdateSortIndexBO
    {
        /// <summary>
        /// The class does not derive from BaseBO, so it has no Id, StudyId, caller context or
        /// paging. The moved item and its target are given only by FromId and ToId.
        /// </summary>
        public string FromId { get; set; }
        public ShiftType ShiftType { get; set; }
        public string ToId { get; set; }
        public string ParentId { get; set; }
    }

    /// <summary>翻译查询：版本的表单导航，或一个导航及其下的对象</summary>
    public class TranslateBo : BaseBO
    {
        public string VersionId { get; set; }
        public string NavId { get; set; }
        /// <summary>
        /// A language given by the query, separate from the caller's Online.Language inherited from
        /// BaseBO.
        /// </summary>
        public string Language { get; set; }
    }
}
