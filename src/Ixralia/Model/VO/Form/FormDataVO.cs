/*
 * Data shapes for dynamic forms and the reports built from them. They cover grid columns and rows,
 * a form data record with its items, linkage options, dataset query results, report summaries,
 * remarks, download templates and exported files. Matching business objects and API requests carry
 * the same fields inward. Grid and dataset rows are dictionaries keyed by column name with string
 * values, so every value travels as text. FormDataSetQueryVO is the only type here with logic: it
 * converts its rows into DataEntryVO entries on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixralia.Model.BO;
using Ixralia.Model.Common;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Trigger;

namespace Ixralia.Model.VO.Form
{
    /// <summary>报表（FormGrid）的列</summary>
    public class FormGridColumnVO
    {
        public string GridId { get; set; }
        public string Name { get; set; }
        public string NavId { get; set; }
        /// <summary>
        /// Starts as an empty list, so a grid with no columns has Count zero rather than null.
        /// </summary>
        public List<FormGridColumnItemVO> Columns { get; set; } = new List<FormGridColumnItemVO>();
    }

    /// <summary>一列：表单元素及其列名（Flag）</summary>
    public class FormGridColumnItemVO
    {
        public string ItemId { get; set; }
        public string Name { get; set; }
        public string Flag { get; set; }
        public int Width { get; set; }
    }

    /// <summary>报表的一行：数据 Id 与各列（Flag）的值</summary>
    public class FormGridRowVO
    {
        public string Id { get; set; }
        /// <summary>
        /// Unlike the list properties around it, this map is not created by default, so a row built
        /// without it holds null. Its keys are column Flags, as in FormGridColumnItemVO.
        /// </summary>
        public Dictionary<string, string> Data { get; set; }
    }

    /// <summary>一条表单数据：表单元素及其值</summary>
    public class FormDataVO
    {
        public string Id { get; set; }
        public string NavId { get; set; }
        /// <summary>
        /// Starts empty, so a record can be filled item by item without first creating the list.
        /// </summary>
        public List<FormItemVO> ItemList { get; set; } = new List<FormItemVO>();
    }

    /// <summary>按表单删除的结果</summary>
    public class FormDeleteVO
    {
        public string NavId { get; set; }
        public string TableName { get; set; }
        public int Count { get; set; }
    }

    /// <summary>级联菜单的选项</summary>
    public class LinkageDataVO
    {
        public string ItemId { get; set; }
        /// <summary>
        /// Starts empty, so a linkage with no matching options yields an empty list rather than
        /// null.
        /// </summary>
        public List<DataEntryVO> List { get; set; } = new List<DataEntryVO>();
    }

    /// <summary>表单导航及其元素、报表、触发器和本项目的数据条数</summary>
    public class FormNavInfoVO
    {
        /// <summary>
        /// None of these members is initialized: Nav and the three lists are null until assigned,
        /// and DataCount defaults to 0.
        /// </summary>
        public FormNavVO Nav { get; set; }
        public List<FormItemVO> ItemList { get; set; }
        public List<FormGridVO> GridList { get; set; }
        public List<FormTriggerVO> TriggerList { get; set; }
        public int DataCount { get; set; }
    }

    /// <summary>数据集的数据</summary>
    public class FormDataSetQueryVO
    {
        public string DataSetId { get; set; }
        public string Name { get; set; }
        public List<Dictionary<string, string>> Rows { get; set; } = new List<Dictionary<string, string>>();
        /// <summary>
        /// Set independently of Rows, and nothing here keeps it equal to Rows.Count.
        /// </summary>
        public int TotalCount { get; set; }
        /// <summary>The rows as entries: Value the row's Id, Text its Name</summary>
        public List<DataEntryVO> List => Rows.Select(r => new DataEntryVO { Value = r.TryGetValue("Id", out string id) ? id : null, Text = r.TryGetValue("Name", out string name) ? name : null }).ToList();
    }
}

namespace Ixralia.Model.VO
{
    /// <summary>报告（ReportType 非 0 的模块）在一个项目中的概况</summary>
    public class ReportVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string StudyId { get; set; }
        /// <summary>
        /// NavCount, FilledCount and RemarkCount are separate numbers set by whoever builds the
        /// object; none is derived from another here.
        /// </summary>
        public int NavCount { get; set; }
        /// <summary>已有数据的表单数</summary>
        public int FilledCount { get; set; }
        public int RemarkCount { get; set; }
    }

    /// <summary>报告目录中的一个表单</summary>
    public class ReportNavVO
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Name { get; set; }
        public int DataCount { get; set; }
        /// <summary>
        /// Starts with an empty Children list, so a leaf has Count zero. ParentId and Children both
        /// describe the tree, and this class does not keep them consistent.
        /// </summary>
        public List<ReportNavVO> Children { get; set; } = new List<ReportNavVO>();
    }

    /// <summary>报告中一个表单的元素和本项目的数据行</summary>
    public class ReportDataVO
    {
        public string NavId { get; set; }
        public string Name { get; set; }
        public List<FormItemVO> ItemList { get; set; }
        /// <summary>
        /// Neither list is initialized, so ItemList and Rows are null until assigned.
        /// </summary>
        public List<Dictionary<string, string>> Rows { get; set; }
    }

    /// <summary>报告批注；IsQuery 的为质疑</summary>
    public class ReportRemarkVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string ReportId { get; set; }
        public string NavId { get; set; }
        public string ItemId { get; set; }
        public string Content { get; set; }
        public bool IsQuery { get; set; }
        public string CreateUserId { get; set; }
        public string CreateUserName { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>报告的质疑</summary>
    public class ReportQueryVO : ReportRemarkVO { }

    /// <summary>生成的报告文件（节点）</summary>
    public class ReportDownloadProgressVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string Name { get; set; }
        public string Api { get; set; }
        public string State { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// Non-nullable, so a record without a set time holds DateTime.MinValue.
        /// </summary>
        public DateTime CreateTime { get; set; }
    }

    /// <summary>导出模板：把报告（模块 ModuleId）导出为 FileType（word、pdf、excel）</summary>
    public class ReportDownloadTemplateVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Flag { get; set; }
        public string ModuleId { get; set; }
        public string FileType { get; set; }
    }

    /// <summary>按模板导出的文件</summary>
    public class ReportDownloadFileVO
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// A long, so sizes above int.MaxValue fit.
        /// </summary>
        public long Size { get; set; }
    }

    /// <summary>导出的文件</summary>
    public class ExportVO
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }

    /// <summary>从平台同步到本地的账号</summary>
    public class AccountUserVO
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string SiteId { get; set; }
        /// <summary>
        /// Non-nullable, so an account never synced still has a value, DateTime.MinValue.
        /// </summary>
        public DateTime SyncTime { get; set; }
    }
}

namespace Ixralia.Model.BO
{
    /// <summary>表单中一个元素的值（ItemId 或列名 Flag）</summary>
    public class FormDataItem
    {
        /// <summary>
        /// Either ItemId or Flag can name the element. Both may be set, and this type does not
        /// decide which one applies.
        /// </summary>
        public string ItemId { get; set; }
        public string Flag { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Adds AdditionalInfo to the FormDataBO fields; it starts null until assigned.
    /// </summary>
    public class FormDataReportBO : FormDataBO
    {
        public AdditionalInfoBO AdditionalInfo { get; set; }
    }

    /// <summary>附加条件：上级数据 DataId，报表 Flag 决定列</summary>
    public class AdditionalInfoBO
    {
        public string DataId { get; set; }
        public string Flag { get; set; }
    }

    /// <summary>
    /// Has exactly the FormDataBO fields, so trigger execution is told apart only by its type.
    /// </summary>
    public class ExecuteTriggerBO : FormDataBO { }

    public class FormGridQueryBO : BaseBO
    {
        public string Flag { get; set; }
        public string FilterId { get; set; }
        public string SortId { get; set; }
        public string ParentId { get; set; }
    }

    /// <summary>从报表选取数据：按钮 ItemButtonId 的字段映射把所选行带入表单 NavId</summary>
    public class FormGridSelectBO : BaseBO
    {
        public string ItemButtonId { get; set; }
        public string NavId { get; set; }
        public string ParentId { get; set; }
        /// <summary>
        /// Not initialized, so a selection sent without ids holds null rather than an empty list.
        /// </summary>
        public List<string> DataIdList { get; set; }
    }

    public class FormGridExportExcelBO : BaseBO
    {
        public string NavId { get; set; }
        public string ExportGridId { get; set; }
        public string DataId { get; set; }
    }

    public class FormDataSetQueryBO : BaseBO
    {
        public string Flag { get; set; }
    }

    /// <summary>级联：表单中 LinkItemId 列等于 LinkValue 的行里 ItemId 列的值</summary>
    public class FormItemLinkageBO : BaseBO
    {
        public string ItemId { get; set; }
        public string LinkItemId { get; set; }
        public string LinkValue { get; set; }
    }

    /// <summary>导入：每行按元素 Flag 或名称给值</summary>
    public class FormDataImportBO : BaseBO
    {
        public string NavId { get; set; }
        /// <summary>
        /// Not initialized, so an import with no rows carries null; each row maps a key to a text
        /// value.
        /// </summary>
        public List<Dictionary<string, string>> Rows { get; set; }
    }

    public class ReportBO : BaseBO { }

    public class ReportNavBO : BaseBO { }

    public class ReportRemarkBO : BaseBO
    {
        public string ReportId { get; set; }
        public string NavId { get; set; }
        public string ItemId { get; set; }
        public string Content { get; set; }
        public bool IsQuery { get; set; }
    }

    public class ReportQueryBO : BaseBO { }

    public class ReportDownloadTemplateBO : BaseBO
    {
        public string Name { get; set; }
        public string Flag { get; set; }
        public string ModuleId { get; set; }
        public string FileType { get; set; }
    }
}

namespace Ixralia.Model.TO.API
{
    /// <summary>表单数据：Id 为数据行（按表单删除时为表单导航）</summary>
    public class FormDataRequest
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string NavId { get; set; }
        public string ParentId { get; set; }
        public string HospitalId { get; set; }
        /// <summary>
        /// Starts as an empty list, so a request with no items binds to an empty list rather than
        /// null.
        /// </summary>
        public List<FormDataItem> ItemList { get; set; } = new List<FormDataItem>();
        /// <summary>生成 PDF 而非 Word</summary>
        public bool pdf { get; set; }
    }

    /// <summary>报表数据查询：报表 Flag，过滤器 FilterId、排序 SortId 方案，上级数据 ParentId</summary>
    public class FormGridDataRequest : Request.ListRequest
    {
        public string StudyId { get; set; }
        public string Flag { get; set; }
        public string FilterId { get; set; }
        public string SortId { get; set; }
        public string ParentId { get; set; }
        public string HospitalId { get; set; }
    }

    public class FormGridSelectRequest
    {
        public string StudyId { get; set; }
        public string ItemButtonId { get; set; }
        public string NavId { get; set; }
        public string ParentId { get; set; }
        public List<string> DataIdList { get; set; }
    }

    /// <summary>数据集查询：Flag 为数据集的 Id 或名称</summary>
    public class FormDataSetQueryRequest
    {
        public string StudyId { get; set; }
        public string Flag { get; set; }
    }

    public class FormItemLinkageRequest
    {
        public string StudyId { get; set; }
        public string ItemId { get; set; }
        public string LinkItemId { get; set; }
        public string LinkValue { get; set; }
    }

    public class FormDataImportRequest
    {
        public string StudyId { get; set; }
        public string NavId { get; set; }
        public List<Dictionary<string, string>> Rows { get; set; }
    }
}

namespace Ixralia.Model.TO.Request
{
    /// <summary>报告：Id 为报告模块</summary>
    public class ReportRequest
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
    }

    public class ReportNavRequest : ReportRequest { }

    /// <summary>
    /// Adds nothing of its own, so it has every ReportRemarkVO property, including Id and the
    /// creator fields.
    /// </summary>
    public class ReportRemarkRequest : ReportRemarkVO { }

    public class ReportQueryListRequest
    {
        public string ReportId { get; set; }
        public string StudyId { get; set; }
    }

    /// <summary>
    /// Same fields as ReportQueryListRequest: ReportId and StudyId.
    /// </summary>
    public class ReportRemarkListRequest : ReportQueryListRequest { }

    /// <summary>
    /// Has every ReportDownloadTemplateVO property, Id included, and adds none.
    /// </summary>
    public class ReportDownloadTemplateRequest : ReportDownloadTemplateVO { }
}
