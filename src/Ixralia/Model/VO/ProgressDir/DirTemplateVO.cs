/*
 * Holds the data for directory templates in three layers. The VO classes describe a template, the
 * directory entries inside it, the file rules under each entry and references from one template to
 * another. The BO classes repeat the same fields on BaseBO, and the request types inherit the VOs
 * unchanged. Entries belong to a template through TplId and nest through ParentId. Rules attach to
 * an entry through EntryId, and a reference links TplId to RefTplId. DirTreeNodeVO adds a Children
 * list so flat entries can be built into a tree, and DirTreeResponse returns such a tree for one
 * TplId.
 */
using System.Collections.Generic;
using Ixralia.Model.VO;

namespace Ixralia.Model.VO
{
    /// <summary>目录模板</summary>
    public class DirTemplateVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>目录模板中的一个目录，ParentId 为空时在第一层</summary>
    public class DirTemplateEntryVO
    {
        public string Id { get; set; }
        public string TplId { get; set; }
        public string ParentId { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>目录树的节点</summary>
    public class DirTreeNodeVO : DirTemplateEntryVO
    {
        /// <summary>
        /// Starts as an empty list, so a leaf node carries an empty list rather than null, and
        /// children can be appended without a null check.
        /// </summary>
        public List<DirTreeNodeVO> Children { get; set; } = new List<DirTreeNodeVO>();
    }

    /// <summary>目录规则：目录下应有的文件</summary>
    public class DirTemplateEntryRuleVO
    {
        public string Id { get; set; }
        public string EntryId { get; set; }
        public string Name { get; set; }
        /// <summary>文件类型，如 pdf、docx</summary>
        public string FileType { get; set; }
        public bool IsRequired { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>模板关联：模板 TplId 引用模板 RefTplId</summary>
    public class DirTemplateRefVO
    {
        public string Id { get; set; }
        public string TplId { get; set; }
        public string RefTplId { get; set; }
        public string Name { get; set; }
        public bool IsDeleted { get; set; }
    }
}

namespace Ixralia.Model.BO.ProgressDir
{
    public class DirTemplateBO : BaseBO
    {
        public string Name { get; set; }
        public string Remark { get; set; }
    }

    public class DirTemplateEntryBO : BaseBO
    {
        public string TplId { get; set; }
        public string ParentId { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
    }

    public class DirTemplateEntryRuleBO : BaseBO
    {
        public string EntryId { get; set; }
        public string Name { get; set; }
        public string FileType { get; set; }
        public bool IsRequired { get; set; }
    }

    public class DirTemplateRefBO : BaseBO
    {
        public string TplId { get; set; }
        public string RefTplId { get; set; }
        public string Name { get; set; }
    }
}

namespace Ixralia.Model.TO.Request
{
    /// <summary>目录模板</summary>
    public class DirTemplateRequest : DirTemplateVO { }

    /// <summary>目录</summary>
    public class DirTemplateEntryRequest : DirTemplateEntryVO { }

    /// <summary>目录规则</summary>
    public class DirTemplateEntryRuleRequest : DirTemplateEntryRuleVO { }

    /// <summary>模板关联</summary>
    public class DirTemplateRefRequest : DirTemplateRefVO { }
}

namespace Ixralia.Model.TO.Response
{
    /// <summary>一个模板的目录树</summary>
    public class DirTreeResponse
    {
        public string TplId { get; set; }
        /// <summary>
        /// Initialised empty, so a template with no entries yields an empty list rather than null.
        /// </summary>
        public List<DirTreeNodeVO> List { get; set; } = new List<DirTreeNodeVO>();
    }
}
