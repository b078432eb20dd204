/*
 * Response shapes for configuration screens: an id and name pair for form navigation names,
 * translation lists with their language codes, and module and form-navigation trees. Each tree
 * node carries both a ParentId and a Children list, so the same record can be read flat or nested.
 */
using System.Collections.Generic;
using Ixralia.Model.VO;

namespace Ixralia.Model.TO.Response
{
    public class KeyValue
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>待翻译文本与可选语言</summary>
    public class TranslateListResponse
    {
        public List<TranslateVO> List { get; set; }
        public List<string> Languages { get; set; }
    }

    /// <summary>版本的表单导航名称</summary>
    public class TranslateFromNavResponse
    {
        public List<KeyValue> List { get; set; }
    }
}

namespace Ixralia.Model.TO.Response.Config
{
    public class ModuleNode : ModuleVO
    {
        /// <summary>
        /// Starts empty, so a leaf node holds an empty list rather than null.
        /// </summary>
        public List<ModuleNode> Children { get; set; } = new List<ModuleNode>();
    }

    public class GetModuleTreeResponse
    {
        public List<ModuleNode> Tree { get; set; } = new List<ModuleNode>();
    }

    /// <summary>
    /// Holds the FormNavVO fields except VersionId, ModuleFlag and CreateUserId, and adds Children.
    /// Unlike ModuleNode it does not inherit, so a new FormNavVO field must be added here by hand.
    /// </summary>
    public class NavNode
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Flag { get; set; }
        public string Name { get; set; }
        public string TableName { get; set; }
        public int Level { get; set; }
        public int SortIndex { get; set; }
        public bool IsRepeat { get; set; }
        public bool IsShowName { get; set; }
        public string Prefix { get; set; }
        public List<NavNode> Children { get; set; } = new List<NavNode>();
    }

    public class GetFormNavTreeResponse
    {
        public List<NavNode> Tree { get; set; } = new List<NavNode>();
    }
}
