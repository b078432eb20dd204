/*
 * Supplies drop-down and tree data for lookup tables. The LookupBLL subclasses each read every row
 * of their table that matches an optional column filter, translate the names into the requested
 * language and reduce each row to a value/text pair. AreaBLL instead loads all areas and links
 * them into a parent/child tree below a given area id.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Ixralia.Model.BO;
using Ixralia.Model.Common;
using Ixralia.Model.VO;

namespace Ixralia.BLL
{
    /// <summary>Lookup lists of the drop-downs: entries named in the language</summary>
    public class LookupBLL<TVO> : BaseBLL<TVO, BaseBO> where TVO : LookupVO, new()
    {
        protected List<DataEntryVO> Entries(string language, Dictionary<string, object> filters = null)
        {
            // A null filter becomes an empty dictionary, so every row is read. The paging
            // arguments are passed as null and zero, and the row count is discarded.
            return dal.Translate(dal.GetList(filters ?? new Dictionary<string, object>(), null, 0, 0, out _), language).Select(v => new DataEntryVO { Value = v.Id, Text = v.Name }).ToList();
        }
    }

    /// <summary>访视版本</summary>
    public class VisitVersionBLL : BaseBLL<VisitVersionVO, VisitVersionBO> { }

    /// <summary>地区（约访城市）</summary>
    public class AreaBLL : BaseBLL<AreaVO, BaseBO>
    {
        /// <summary>The areas under the area id (from the top when empty), each with its children</summary>
        public List<NodeVO> GetTree(string id)
        {
            var nodes = GetList(new BaseBO()).Select(a => new NodeVO { Id = a.Id, ParentId = a.ParentId, Name = a.Name }).ToList();
            // Id and ParentId are the link keys, and the setter stores each node's children. id is
            // passed to Build as the root.
            return TreeHelper.Build(nodes, n => n.Id, n => n.ParentId, (n, children) => n.Children = children, id);
        }
    }

    /// <summary>访视步骤类型</summary>
    public class StepTypeBLL : LookupBLL<StepTypeVO>
    {
        public List<DataEntryVO> GetEntryList(string language, int ftype) => Entries(language, new Dictionary<string, object> { ["FType"] = ftype });
    }

    /// <summary>访视值域类型</summary>
    public class ValueTypeBLL : LookupBLL<ValueTypeVO>
    {
        public List<DataEntryVO> GetEntryList(string language) => Entries(language);
    }

    /// <summary>函数（Filter/DataAlert）</summary>
    public class FunctionBLL : LookupBLL<FunctionVO>
    {
        public List<DataEntryVO> GetEntryList(string language, bool isAction) => Entries(language, new Dictionary<string, object> { ["IsAction"] = isAction });
    }

    /// <summary>自定义函数</summary>
    public class CustomFunctionBLL : LookupBLL<CustomFunctionVO>
    {
        public List<DataEntryVO> GetEntryList(string language) => Entries(language);
    }
}
