/*
 * Value objects for the configurable form system. A module has versions, and each version has a
 * tree of form navigation entries. A form entry owns its items (fields), which refer to a
 * FormItemTypeVO by TypeId and to an ItemDictionaryVO by DictionaryId. For each navigation entry
 * there are named schemes for search, filter, sort, layout, grid and data set, each a parent
 * record whose child rows link back by the parent's Id. Pages and views group forms through their
 * items' NavId. Buttons, autocodes, query results and translations complete the set.
 */
using System.Collections.Generic;
using Ixralia.Model.Enum;

namespace Ixralia.Model.VO
{
    /// <summary>模块</summary>
    public class ModuleVO
    {
        public string Id { get; set; }
        /// <summary>
        /// ParentId links modules into a tree, which ModuleNode in the config responses nests
        /// through its Children list.
        /// </summary>
        public string ParentId { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string Flag { get; set; }
        public int SortIndex { get; set; }
        public int ReportType { get; set; }
    }

    /// <summary>模块版本</summary>
    public class ModuleVersionVO
    {
        public string Id { get; set; }
        public string ModuleId { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>表单导航：分组，或数据存于 TableName 的表单</summary>
    public class FormNavVO
    {
        public string Id { get; set; }
        public string VersionId { get; set; }
        /// <summary>
        /// VersionId ties the entry to one module version, and ModuleFlag names the module by its
        /// flag. ParentId and Level place the entry within the navigation tree.
        /// </summary>
        public string ModuleFlag { get; set; }
        public string ParentId { get; set; }
        public string Flag { get; set; }
        public string Name { get; set; }
        public string TableName { get; set; }
        public int Level { get; set; }
        public int SortIndex { get; set; }
        /// <summary>
        /// NavNode copies IsRepeat, IsShowName and Prefix under the same names, so a change here
        /// should be mirrored there.
        /// </summary>
        public bool IsRepeat { get; set; }
        public bool IsShowName { get; set; }
        public string Prefix { get; set; }
        public string CreateUserId { get; set; }
    }

    /// <summary>表单元素（字段），Flag 为数据表的列名</summary>
    public class FormItemVO
    {
        public string Id { get; set; }
        public string NavId { get; set; }
        public string Name { get; set; }
        public string Flag { get; set; }
        public string TypeId { get; set; }
        /// <summary>
        /// DictionaryId matches the DictionaryId shared by ItemDictionaryEntryVO rows, and TypeId
        /// refers to a FormItemTypeVO.
        /// </summary>
        public string DictionaryId { get; set; }
        public int SortIndex { get; set; }
        /// <summary>当前项目表单中存的值</summary>
        public string Value { get; set; }
    }

    /// <summary>表单元素类型</summary>
    public class FormItemTypeVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Flag { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>系统字段，每个表单都有</summary>
    public class FormItemSystemVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Flag { get; set; }
        /// <summary>
        /// System fields carry no NavId, so they are not tied to any one form.
        /// </summary>
        public int SortIndex { get; set; }
    }

    /// <summary>表单字段或系统字段</summary>
    public class FormOrSystemFieldVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// IsSystem tells whether the Id belongs to a FormItemVO or a FormItemSystemVO, so one list
        /// can mix both kinds.
        /// </summary>
        public bool IsSystem { get; set; }
    }

    /// <summary>表单搜索方案</summary>
    public class FormSearchVO
    {
        public string Id { get; set; }
        public string NavId { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
        /// <summary>
        /// Not initialized, so a scheme built without its items holds null here, not an empty list.
        /// The same holds for every Items and List property in this file.
        /// </summary>
        public List<FormSearchItemVO> Items { get; set; }
    }

    /// <summary>表单搜索项</summary>
    public class FormSearchItemVO
    {
        public string Id { get; set; }
        public string SearchId { get; set; }
        /// <summary>
        /// ItemId is the form item searched. The condition rows in List give the Text shown and the
        /// Value used for each choice.
        /// </summary>
        public string ItemId { get; set; }
        public string Name { get; set; }
        public string Operator { get; set; }
        public int SortIndex { get; set; }
        /// <summary>条件列表</summary>
        public List<FormSearchItemConditionVO> List { get; set; }
    }

    /// <summary>搜索项的条件</summary>
    public class FormSearchItemConditionVO
    {
        public string Id { get; set; }
        public string SearchItemId { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>表单过滤器方案</summary>
    public class FormFilterVO
    {
        public string Id { get; set; }
        public string NavId { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
        /// <summary>
        /// Same CreateUserId field as FormNavVO and FormGridVO; the search, sort and layout schemes
        /// have none.
        /// </summary>
        public string CreateUserId { get; set; }
        public List<FormFilterConditionVO> Items { get; set; }
    }

    /// <summary>表单过滤器条件</summary>
    public class FormFilterConditionVO
    {
        public string Id { get; set; }
        public string FilterId { get; set; }
        public string ItemId { get; set; }
        /// <summary>
        /// Operator and Value are both strings, so a typed value is held as text.
        /// </summary>
        public string Operator { get; set; }
        public string Value { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>表单排序方案</summary>
    public class FormSortVO
    {
        public string Id { get; set; }
        public string NavId { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
        public List<FormSortItemVO> Items { get; set; }
    }

    /// <summary>表单排序项</summary>
    public class FormSortItemVO
    {
        public string Id { get; set; }
        public string SortId { get; set; }
        public string ItemId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// IsDesc selects descending order for this item, and SortIndex orders the items within the
        /// scheme.
        /// </summary>
        public bool IsDesc { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>表单布局方案</summary>
    public class FormLayoutVO
    {
        public string Id { get; set; }
        public string NavId { get; set; }
        public string Name { get; set; }
        public string Flag { get; set; }
        public int SortIndex { get; set; }
        public List<FormLayoutItemVO> Items { get; set; }
    }

    /// <summary>布局中的表单元素</summary>
    public class FormLayoutItemVO
    {
        public string Id { get; set; }
        public string LayoutId { get; set; }
        public string ItemId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Width and LayoutIndex are plain ints with no unit or range set here.
        /// </summary>
        public int Width { get; set; }
        public int LayoutIndex { get; set; }
    }

    /// <summary>表单页方案</summary>
    public class FormPageVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Flag { get; set; }
        public int SortIndex { get; set; }
        public List<FormPageItemVO> Items { get; set; }
    }

    /// <summary>表单页中的表单</summary>
    public class FormPageItemVO
    {
        public string Id { get; set; }
        public string PageId { get; set; }
        public string NavId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// PageIndex places the form within its page, as ViewIndex does in FormViewItemVO. The page
        /// itself has no NavId; only its items point at forms.
        /// </summary>
        public int PageIndex { get; set; }
    }

    /// <summary>表单视图方案</summary>
    public class FormViewVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Flag { get; set; }
        public int SortIndex { get; set; }
        public List<FormViewItemVO> Items { get; set; }
    }

    /// <summary>视图中的表单</summary>
    public class FormViewItemVO
    {
        public string Id { get; set; }
        public string ViewId { get; set; }
        public string NavId { get; set; }
        public string Name { get; set; }
        public int ViewIndex { get; set; }
    }

    /// <summary>表单数据集</summary>
    public class FormDataSetVO
    {
        public string Id { get; set; }
        public string NavId { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>数据集条件</summary>
    public class FormDataSetFilterVO
    {
        public string Id { get; set; }
        public string DataSetId { get; set; }
        public string ItemId { get; set; }
        public string Operator { get; set; }
        /// <summary>
        /// Unlike filter conditions, data-set conditions have no SortIndex, so the record keeps no
        /// order for them.
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>表单报表</summary>
    public class FormGridVO
    {
        public string Id { get; set; }
        public string NavId { get; set; }
        public string Name { get; set; }
        public string Flag { get; set; }
        public int SortIndex { get; set; }
        public string CreateUserId { get; set; }
        public List<FormGridItemVO> Items { get; set; }
    }

    /// <summary>报表列</summary>
    public class FormGridItemVO
    {
        public string Id { get; set; }
        public string GridId { get; set; }
        public string ItemId { get; set; }
        public string Name { get; set; }
        public int Width { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>报表列上的按钮</summary>
    public class FormGridItemButtonVO
    {
        public string Id { get; set; }
        /// <summary>
        /// The chain runs from a grid to its columns to their buttons through GridItemId, and each
        /// button link has field maps through ItemButtonId.
        /// </summary>
        public string GridItemId { get; set; }
        public string ButtonId { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>按钮的字段映射：点按钮时把 FromItemId 的值带到 ToItemId</summary>
    public class FormGridItemButtonMapVO
    {
        public string Id { get; set; }
        public string ItemButtonId { get; set; }
        public string Name { get; set; }
        public string FromItemId { get; set; }
        public string ToItemId { get; set; }
    }

    /// <summary>按钮</summary>
    public class ButtonVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Flag { get; set; }
        public string Icon { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>字典</summary>
    public class ItemDictionaryVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Flag { get; set; }
    }

    /// <summary>字典项</summary>
    public class ItemDictionaryEntryVO
    {
        public string Id { get; set; }
        public string DictionaryId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>自增编号</summary>
    public class AutocodeVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Flag { get; set; }
        public string Prefix { get; set; }
        /// <summary>
        /// Digits and CurrentValue are ints, so the counter is bounded by int.MaxValue. This class
        /// only stores the parts and builds no code from them.
        /// </summary>
        public int Digits { get; set; }
        public int CurrentValue { get; set; }
    }

    /// <summary>综合查询结果</summary>
    public class QueryVO
    {
        public string Id { get; set; }
        /// <summary>
        /// QueryType comes from Ixralia.Model.Enum and sorts each hit by kind.
        /// </summary>
        public QueryType Type { get; set; }
        public string Name { get; set; }
        public string Flag { get; set; }
        /// <summary>所在表单导航（表单导航本身时为空）</summary>
        public string NavId { get; set; }
    }

    /// <summary>对象名称的翻译，每种语言一条</summary>
    public class TranslateVO
    {
        public string Id { get; set; }
        /// <summary>被翻译对象的 Id</summary>
        public string ObjectId { get; set; }
        /// <summary>
        /// Language is a plain string, as are the language values listed in TranslateListResponse.
        /// </summary>
        public string Language { get; set; }
        /// <summary>译名</summary>
        public string Name { get; set; }
        /// <summary>原名</summary>
        public string Text { get; set; }
    }
}
