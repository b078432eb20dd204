/*
 * Query object for form data. To the BaseBO fields it adds a navigation node, a parent id, a
 * hospital, an item list and report-file options.
 */
using System.Collections.Generic;

namespace Ixralia.Model.BO
{
    /// <summary>表单数据查询</summary>
    public class FormDataBO : BaseBO
    {
        public string NavId { get; set; }
        public string ParentId { get; set; }
        public string HospitalId { get; set; }
        public List<FormDataItem> ItemList { get; set; }
        /// <summary>报告文件所取表单的 Flag，空为报告的全部表单</summary>
        public string ReportDumpApi { get; set; }
        public bool pdf { get; set; }
    }
}
