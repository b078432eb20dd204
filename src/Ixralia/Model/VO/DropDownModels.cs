/*
 * Plain data shapes for dropdowns, lookups and a few small requests, with no behaviour of their
 * own. Several lookup types derive from LookupVO, so code written against LookupVO accepts any of
 * them but sees only Id, Name and SortIndex. DropDownListResponse and NodeVO create their lists up
 * front, so those lists start empty rather than null.
 */
using System.Collections.Generic;
using Ixralia.Model.VO;

namespace Ixralia.Model.VO
{
    /// <summary>下拉项</summary>
    public class DropDownListItemVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

namespace Ixralia.Model.TO.Response
{
    public class DropDownListResponse
    {
        /// <summary>
        /// Starts as an empty list, so a response with no items serializes as an empty array
        /// instead of null, and items can be added without creating the list first.
        /// </summary>
        public List<DropDownListItemVO> List { get; set; } = new List<DropDownListItemVO>();
    }
}

namespace Ixralia.Model.VO
{
    /// <summary>布局表未使用的表单数据项</summary>
    public class FormLayoutItemUnselectedVO
    {
        public string ItemId { get; set; }
        public string Name { get; set; }
        public string Flag { get; set; }
    }

    /// <summary>树节点（地区）</summary>
    public class NodeVO
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// A new node starts with an empty Children list, so tree-walking code can loop over it
        /// without a null check. ParentId and Children both describe the hierarchy, and nothing in
        /// this class keeps the two in agreement.
        /// </summary>
        public List<NodeVO> Children { get; set; } = new List<NodeVO>();
    }
}

namespace Ixralia.Model.VO.Progress
{
    /// <summary>进度节点下拉项</summary>
    public class ProgressDropVO
    {
        public string Value { get; set; }
        public string Text { get; set; }
        public string NodeType { get; set; }
        public string ParentId { get; set; }
    }
}

namespace Ixralia.Model.TO.Request
{
    public class ModuleListRequest
    {
        public string ParentId { get; set; }
    }

    public class DefaultDataSourceRequest
    {
        public string DictionaryId { get; set; }
    }

    /// <summary>同一伦理配置中除 Id 外的节点</summary>
    public class GetOtherEthicNodesRequest
    {
        public string Id { get; set; }
        public string EthicConfigId { get; set; }
    }
}

namespace Ixralia.Model.BO
{
    public class DefaultDataSourceBO : BaseBO
    {
        public string DictionaryId { get; set; }
    }
}

namespace Ixralia.Model.VO
{
    /// <summary>下拉查找表的一项</summary>
    public class LookupVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
    }

    public class VisitVersionVO : LookupVO
    {
        public string StudyId { get; set; }
    }

    public class AreaVO : LookupVO
    {
        public string ParentId { get; set; }
    }

    public class StepTypeVO : LookupVO
    {
        public int FType { get; set; }
    }

    public class ValueTypeVO : LookupVO { }

    public class FunctionVO : LookupVO
    {
        public bool IsAction { get; set; }
    }

    public class CustomFunctionVO : LookupVO { }
}

namespace Ixralia.Model.BO
{
    public class StudyBO : BaseBO
    {
        /// <summary>
        /// Adds mHeader, of type TO.Common.HeaderInfo, to the BaseBO fields; it starts null until
        /// assigned.
        /// </summary>
        public TO.Common.HeaderInfo mHeader { get; set; }
    }

    public class VisitVersionBO : BaseBO { }
}
