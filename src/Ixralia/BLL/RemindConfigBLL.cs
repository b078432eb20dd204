using System.Collections.Generic;
using System.Linq;
using Ixralia.Model.BO;
using Ixralia.Model.Common;
using Ixralia.Model.VO;

namespace Ixralia.BLL
{
    /// <summary>提醒配置: the configs of the schema's demo data, which the code names by Flag</summary>
    public class RemindConfigBLL : BaseBLL<RemindConfigVO, RemindConfigBO>
    {
        /// <summary>The config of the id, or of the flag when byFlag</summary>
        public RemindConfigVO Get(string id, bool byFlag)
        {
            return byFlag ? GetList().FirstOrDefault(p => p.Flag == id) : Get(id);
        }

        public List<RemindConfigVO> GetList()
        {
            return GetList(new RemindConfigBO());
        }

        public List<DataEntryVO> GetEntryList() => GetEntryList(new RemindConfigBO());
    }
}
