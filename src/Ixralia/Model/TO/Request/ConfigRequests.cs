/*
 * Request shapes for the form designer: modules and versions, form navigation, items, search,
 * filter, sort, layout, page, view, data set, grid, button, dictionary, autocode and translation.
 * Most are empty subclasses of the matching VO, so a request carries exactly the VO's members, and
 * any change to a VO changes what that request accepts. The list requests derive from ListRequest
 * and add the id of the parent they list under. The copy requests carry only the id of the thing
 * to copy, and the add requests pair a target id with a list of form item ids.
 */
using System.Collections.Generic;
using Ixralia.Model.Enum;
using Ixralia.Model.VO;

namespace Ixralia.Model.TO.Request
{
    /// <summary>模块</summary>
    public class ModuleRequest : ModuleVO { }

    /// <summary>版本</summary>
    public class ModuleVersionRequest : ModuleVersionVO { }

    /// <summary>模块的版本列表</summary>
    public class ModuleVersionListRequest : ListRequest
    {
        public string ModuleId { get; set; }
    }

    /// <summary>版本中一个模块的表单导航</summary>
    public class FormNavTreeRequest
    {
        /// <summary>
        /// The module is picked by its ModuleFlag string together with the version, not by a module
        /// id.
        /// </summary>
        public string VersionId { get; set; }
        public string ModuleFlag { get; set; }
    }

    /// <summary>表单导航</summary>
    public class FormNavRequest : FormNavVO { }

    /// <summary>复制表单导航</summary>
    public class FormNavCopyRequest
    {
        /// <summary>
        /// Each copy request carries just one id: a NavId, a FilterId or a GridId.
        /// </summary>
        public string NavId { get; set; }
    }

    /// <summary>复制筛选方案</summary>
    public class FormFilterCopyRequest
    {
        public string FilterId { get; set; }
    }

    /// <summary>复制报表</summary>
    public class FormGridCopyRequest
    {
        public string GridId { get; set; }
    }

    /// <summary>表单导航的元素列表</summary>
    public class FormItemListRequest : ListRequest
    {
        public string NavId { get; set; }
    }

    /// <summary>表单元素</summary>
    public class FormItemRequest : FormItemVO { }

    /// <summary>表单元素类型</summary>
    public class FormItemTypeRequest : FormItemTypeVO { }

    /// <summary>搜索方案，也用于过滤器方案</summary>
    public class FormSearchRequest : FormSearchVO { }

    /// <summary>搜索项及其条件列表</summary>
    public class FormSearchItemRequest : FormSearchItemVO { }

    /// <summary>过滤器条件</summary>
    public class FormFilterConditionRequest : FormFilterConditionVO { }

    /// <summary>排序方案</summary>
    public class FormSortRequest : FormSortVO { }

    /// <summary>排序项</summary>
    public class FormSortItemRequest : FormSortItemVO { }

    /// <summary>布局方案</summary>
    public class FormLayoutRequest : FormLayoutVO { }

    /// <summary>布局元素</summary>
    public class FormLayoutItemRequest : FormLayoutItemVO { }

    /// <summary>向布局批量添加表单元素</summary>
    public class FormLayoutItemAddRequest
    {
        public string LayoutId { get; set; }
        /// <summary>
        /// Has no initializer, so it is null unless the caller sends it, unlike
        /// StringListRequest.IdList.
        /// </summary>
        public List<string> ItemIdList { get; set; }
    }

    /// <summary>Id 列表</summary>
    public class StringListRequest
    {
        /// <summary>
        /// Starts as an empty list, so a request with no ids is empty rather than null.
        /// </summary>
        public List<string> IdList { get; set; } = new List<string>();
    }

    /// <summary>排序：把 FromId 移到 ToId 之前或之后，在 ParentId 下的同级中（ParentId 空则全表）</summary>
    public class UpdateSortIndexRequset
    {
        public string FromId { get; set; }
        /// <summary>
        /// Left unset, this is Before, the ShiftType member at 0.
        /// </summary>
        public ShiftType ShiftType { get; set; }
        public string ToId { get; set; }
        public string ParentId { get; set; }
    }

    /// <summary>表单页方案</summary>
    public class FormPageRequest : FormPageVO { }

    /// <summary>表单页元素</summary>
    public class FormPageItemRequest : FormPageItemVO { }

    /// <summary>视图方案</summary>
    public class FormViewRequest : FormViewVO { }

    /// <summary>视图元素</summary>
    public class FormViewItemRequest : FormViewItemVO { }

    /// <summary>数据集</summary>
    public class FormDataSetRequest : FormDataSetVO { }

    /// <summary>数据集条件</summary>
    public class FormDataSetFilterRequest : FormDataSetFilterVO { }

    /// <summary>报表列表：NavId 空时列出版本的全部报表</summary>
    public class FormGridListRequest : ListRequest
    {
        public string VersionId { get; set; }
        public string NavId { get; set; }
    }

    /// <summary>报表</summary>
    public class FormGridRequest : FormGridVO { }

    /// <summary>报表列列表</summary>
    public class FormGridItemListRequest : ListRequest
    {
        public string GridId { get; set; }
    }

    /// <summary>报表列</summary>
    public class FormGridItemRequest : FormGridItemVO { }

    /// <summary>向报表批量添加表单元素</summary>
    public class FormGridItemAddRequest
    {
        public string GridId { get; set; }
        /// <summary>
        /// Null unless sent, as with FormLayoutItemAddRequest.ItemIdList.
        /// </summary>
        public List<string> ItemIdList { get; set; }
    }

    /// <summary>报表列按钮</summary>
    public class FormGridItemButtonRequest : FormGridItemButtonVO { }

    /// <summary>按钮映射</summary>
    public class FormGridItemButtonMapRequest : FormGridItemButtonMapVO { }

    /// <summary>一个按钮的全部映射，替换已存的</summary>
    public class FormGridItemButtonMapSaveRequest
    {
        public string ItemButtonId { get; set; }
        /// <summary>
        /// Holds FormGridItemButtonMapVO items directly rather than the request subclass, and is
        /// null unless sent.
        /// </summary>
        public List<FormGridItemButtonMapVO> List { get; set; }
    }

    /// <summary>按钮</summary>
    public class ButtonRequest : ButtonVO { }

    /// <summary>字典</summary>
    public class ItemDictionaryRequest : ItemDictionaryVO { }

    /// <summary>字典项列表</summary>
    public class ItemDictionaryEntryListRequest : ListRequest
    {
        public string DictionaryId { get; set; }
    }

    /// <summary>字典项</summary>
    public class ItemDictionaryEntryRequest : ItemDictionaryEntryVO { }

    /// <summary>自增编号</summary>
    public class AutocodeRequest : AutocodeVO { }

    /// <summary>待翻译文本：NavId 给出时为该导航及其下的对象，否则为版本的表单导航；Language 空时为全部语言</summary>
    public class TranslateRequest
    {
        public string VersionId { get; set; }
        public string NavId { get; set; }
        /// <summary>
        /// A plain string; nothing here limits it to a known set of languages.
        /// </summary>
        public string Language { get; set; }
    }

    /// <summary>一批翻译</summary>
    public class TranslateListRequest
    {
        /// <summary>
        /// Null unless sent; it holds TranslateVO items as they are.
        /// </summary>
        public List<TranslateVO> List { get; set; }
    }
}
