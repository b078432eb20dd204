/*
 * Request bodies for exporting a report table: a form data request plus extra conditions, a parent
 * row's DataId and a report Flag.
 */
using Ixralia.Model.TO.API;

namespace Ixralia.Api.Common
{
    /// <summary>报告表格导出，带附加条件</summary>
    public class FormDataReportRequest : FormDataRequest
    {
        public AdditionalInfoRequest AdditionalInfo { get; set; }
    }

    /// <summary>附加条件：上级数据 DataId，报表 Flag 决定列</summary>
    public class AdditionalInfoRequest
    {
        public string DataId { get; set; }
        public string Flag { get; set; }
    }
}
