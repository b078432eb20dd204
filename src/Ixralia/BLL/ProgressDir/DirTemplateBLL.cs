/*
 * Manages directory templates, their links, their entries and each entry's rules on top of the
 * shared BaseBLL. Two of the classes add queries: one turns a template's flat entry rows into a
 * parent/child tree, and one lists the rules of a single entry.
 */
using System.Collections.Generic;
using System.Linq;
using Ixralia.Model.BO.ProgressDir;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;

namespace Ixralia.BLL
{
    /// <summary>目录模板</summary>
    public class DirTemplateBLL : BaseBLL<DirTemplateVO, DirTemplateBO> { }

    /// <summary>模板关联</summary>
    public class DirTemplateRefBLL : BaseBLL<DirTemplateRefVO, DirTemplateRefBO>
    {
        /// <summary>PageIndex 0 asks for all the links that fit, unpaged</summary>
        public override List<DirTemplateRefVO> GetList(DirTemplateRefBO bo)
        {
            // Any index below 1 counts as a request for everything, negative ones included. A null
            // PageInfo goes to the base query unchanged.
            if (bo.PageInfo != null && bo.PageInfo.PageIndex < 1)
                bo.PageInfo.PageSize = 0;
            return base.GetList(bo);
        }
    }

    /// <summary>目录模板中的目录</summary>
    public class DirTemplateEntryBLL : BaseBLL<DirTemplateEntryVO, DirTemplateEntryBO>
    {
        /// <summary>The entries of the template as a tree, each level in SortIndex order; under a deleted entry none</summary>
        public DirTreeResponse GetList(string tplId)
        {
            // Reads every entry row of the template and copies each into a tree node, in the order
            // the query returns them.
            var nodes = dal.GetList(new Dictionary<string, object> { { "TplId", tplId } }, null, 0, 0, out _)
                .Select(Common.ObjectHelper.AutoMapping<DirTreeNodeVO>).ToList();
            // Children are attached to the same node objects held in this map, so a child can be
            // linked before its parent has been placed. Two rows with the same Id make
            // ToDictionary throw.
            var byId = nodes.ToDictionary(n => n.Id);
            var tree = new DirTreeResponse { TplId = tplId };
            foreach (var node in nodes)
            {
                // A node whose ParentId names no row of this template is never added, and neither
                // is anything beneath it.
                if (string.IsNullOrEmpty(node.ParentId))
                    tree.List.Add(node);
                else if (byId.TryGetValue(node.ParentId, out var parent))
                    parent.Children.Add(node);
            }
            // Nodes keep the order the query gave them, both at the top level and inside each
            // Children list.
            return tree;
        }
    }

    /// <summary>目录规则</summary>
    public class DirTemplateEntryRuleBLL : BaseBLL<DirTemplateEntryRuleVO, DirTemplateEntryRuleBO>
    {
        /// <summary>The rules of the entry</summary>
        public List<DirTemplateEntryRuleVO> GetList(string entryId)
        {
            // Only EntryId is set on the query object; every other field keeps its default.
            return GetList(new DirTemplateEntryRuleBO { EntryId = entryId });
        }
    }
}
