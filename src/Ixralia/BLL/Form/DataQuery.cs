using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Ixralia.BLL.Factory;
using Ixralia.Common;
using Ixralia.DAL;
using Ixralia.DAL.Base;
using Ixralia.Model.BO;
using Ixralia.Model.Common;
using Ixralia.Model.Enum;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Form;

namespace Ixralia.BLL
{
    /// <summary>Queries on the forms' data, read through the designer's configuration</summary>
    public class DataQuery
    {
        private readonly BaseDAL<ReportDownloadProgressVO> reportDownloads = new BaseDAL<ReportDownloadProgressVO>();

        /// <summary>The columns of the grid of bo.Flag: its items in order with their column names</summary>
        public FormGridColumnVO GetGridColumn(FormGridBO bo)
        {
            using (var connection = SQLServerDAL.Open())
            {
                var grid = connection.QueryFirstOrDefault<FormGridColumnVO>("SELECT Id AS GridId, Name, NavId FROM FormGrid WHERE Flag = @Flag OR Id = @Flag ORDER BY rowid LIMIT 1", new { bo.Flag });
                if (grid != null)
                    grid.Columns = connection.Query<FormGridColumnItemVO>("SELECT g.ItemId, IFNULL(g.Name, i.Name) AS Name, i.Flag, g.Width FROM FormGridItem g JOIN FormItem i ON i.Id = g.ItemId WHERE g.GridId = @GridId ORDER BY g.SortIndex, g.rowid", grid).ToList();
                return grid;
            }
        }

        /// <summary>
        /// The rows of the grid's form with the grid's columns: the study's, of the caller's hospital,
        /// the keyword in any column, the filter's conditions and the sort's items; one page, the
        /// count of all to bo.PageInfo.RowCount
        /// </summary>
        public List<FormGridRowVO> GetGridRow(FormGridQueryBO bo)
        {
            var grid = GetGridColumn(new FormGridBO { Flag = bo.Flag });
            var table = grid == null ? null : FormTable.Of(grid.NavId);
            if (table == null)
                return new List<FormGridRowVO>();
            var query = new FormRowQuery
            {
                StudyId = bo.StudyId, HospitalId = bo.Online?.HospitalId, ParentId = bo.ParentId,
                Keyword = bo.PageInfo.Keyword, KeywordColumns = grid.Columns.Select(c => c.Flag).ToList(),
                PageIndex = bo.PageInfo.PageIndex, PageSize = bo.PageInfo.PageSize
            };
            if (!string.IsNullOrEmpty(bo.FilterId))
                query.Conditions = table.Conditions("FormFilterCondition", "FilterId", bo.FilterId);
            if (!string.IsNullOrEmpty(bo.SortId))
                query.Sorts = ConfigData.Children<FormSortItemVO>("SortId", bo.SortId).Where(s => table.Item(s.ItemId) != null)
                    .Select(s => new KeyValuePair<string, bool>(table.Item(s.ItemId).Flag, s.IsDesc)).ToList();
            var rows = table.Rows(query, out int rowCount);
            bo.PageInfo.RowCount = rowCount;
            return rows.Select(r => new FormGridRowVO { Id = r["Id"], Data = grid.Columns.ToDictionary(c => c.Flag, c => r.TryGetValue(c.Flag, out string v) ? v : null) }).ToList();
        }

        /// <summary>The row bo.Id of the form bo.NavId (the study's row where no id is given) with the form's items and their values</summary>
        public FormDataVO Get(FormDataBO bo)
        {
            var table = FormTable.Of(bo.NavId);
            if (table == null)
                return null;
            var row = table.Rows(new FormRowQuery { StudyId = bo.StudyId, Id = bo.Id, ParentId = bo.ParentId, PageSize = 1 }, out _).FirstOrDefault();
            var data = new FormDataVO { Id = row?["Id"], NavId = bo.NavId };
            foreach (var item in table.Items)
            {
                var copy = ObjectHelper.AutoMapping<FormItemVO>(item);
                copy.Value = row != null && row.TryGetValue(item.Flag, out string value) ? value : null;
                data.ItemList.Add(copy);
            }
            return data;
        }

        /// <summary>The distinct values of ItemId's column in the study's rows of its form whose LinkItemId column is LinkValue</summary>
        public LinkageDataVO GetLinkageData(FormItemLinkageBO bo)
        {
            var item = SessionFactory.SessionService.FormItemBLL.Get(bo.ItemId);
            var table = item == null ? null : FormTable.Of(item.NavId);
            var result = new LinkageDataVO { ItemId = bo.ItemId };
            if (table?.Item(item.Id) == null)
                return result;
            var query = new FormRowQuery { StudyId = bo.StudyId };
            var link = string.IsNullOrEmpty(bo.LinkItemId) ? null : table.Item(bo.LinkItemId);
            if (link != null)
                query.Conditions.Add(new FormCondition { Column = link.Flag, Operator = "==", Value = bo.LinkValue });
            query.Sorts.Add(new KeyValuePair<string, bool>(item.Flag, false));
            result.List = table.Rows(query, out _).Select(r => r[item.Flag]).Where(v => !string.IsNullOrEmpty(v)).Distinct()
                .Select(v => new DataEntryVO { Value = v, Text = v }).ToList();
            return result;
        }

        public List<DataEntryVO> GetEntryListByLinkage(FormItemLinkageBO bo) => GetLinkageData(bo).List;

        /// <summary>The entries of the item's dictionary, named in the language</summary>
        public List<DataEntryVO> GetEntryListByInner(string itemId, string language)
        {
            var item = SessionFactory.SessionService.FormItemBLL.Get(itemId);
            if (string.IsNullOrEmpty(item?.DictionaryId))
                return new List<DataEntryVO>();
            var entries = SessionFactory.SessionService.ItemDictionaryEntryBLL.GetList(new ItemDictionaryEntryBO { DictionaryId = item.DictionaryId });
            return new BaseDAL<ItemDictionaryEntryVO>().Translate(entries, language).Select(e => new DataEntryVO { Value = e.Value ?? e.Id, Text = e.Name }).ToList();
        }

        /// <summary>The rows of the form whose table is tableName (the study's where bo gives one, all without bo), with the form's columns</summary>
        public DataTable GetData(string tableName, BaseBO bo)
        {
            return ToTable(FormTable.Of(SQLServerDAL.First<string>("SELECT Id FROM FormNav WHERE TableName = @tableName ORDER BY rowid", new { tableName })), bo?.StudyId, null, bo == null);
        }

        /// <summary>The study bo.Id's row of the form whose Flag is the flag; null when there is none</summary>
        public DataRow GetValue(BaseBO bo, ExtensionFlag flag)
        {
            var table = ToTable(FormTable.Of(SQLServerDAL.First<string>("SELECT Id FROM FormNav WHERE Flag = @flag ORDER BY rowid", new { flag = flag.ToString() })), bo.Id, 1);
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }

        private static DataTable ToTable(FormTable form, string studyId, int? pageSize, bool allStudies = false)
        {
            var table = new DataTable();
            if (form == null)
                return table;
            foreach (string column in FormTable.SystemColumns.Concat(form.Items.Select(i => i.Flag)))
                table.Columns.Add(column);
            foreach (var row in form.Rows(new FormRowQuery { StudyId = studyId, AllStudies = allStudies, PageSize = pageSize ?? 0 }, out _))
                table.Rows.Add(table.Columns.Cast<DataColumn>().Select(c => row.TryGetValue(c.ColumnName, out string v) ? (object)v : DBNull.Value).ToArray());
            return table;
        }

        /// <summary>The report document (Word) of the study: the report's forms, only the one whose Flag is ReportDumpApi where given</summary>
        public ReportProgressVO GetProgressReport(FormDataBO bo)
        {
            return Report(bo, bo.ReportDumpApi ?? "ProgressReport", "word");
        }

        /// <summary>The study's rows of the form bo.NavId as an Excel table</summary>
        public ReportProgressVO GetProgressReportTableRow(FormDataBO bo)
        {
            return TableRow(bo, "TableRow", null, bo.ParentId);
        }

        /// <summary>As GetProgressReportTableRow, the rows under AdditionalInfo.DataId with the columns of the grid AdditionalInfo.Flag</summary>
        public ReportProgressVO GetProgressReportTableRow2(FormDataReportBO bo)
        {
            return TableRow(bo, "TableRow2", bo.AdditionalInfo?.Flag, bo.AdditionalInfo?.DataId ?? bo.ParentId);
        }

        /// <summary>The report document of the study as PDF when bo.pdf, else Word</summary>
        public ReportProgressVO GetBjcancerReport(FormDataBO bo)
        {
            return Report(bo, "BjcancerReport", bo.pdf ? "pdf" : "word");
        }

        /// <summary>The documents made for the study, in the order they were made</summary>
        public List<ReportDownloadProgressVO> GeReportNode(BaseBO bo)
        {
            var list = reportDownloads.GetList(new Dictionary<string, object> { ["StudyId"] = bo.StudyId }, bo.PageInfo.Keyword, bo.PageInfo.PageIndex, bo.PageInfo.PageSize, out int rowCount, "CreateTime");
            bo.PageInfo.RowCount = rowCount;
            return list;
        }

        public bool SaveReportTemplate(ReportDownloadTemplateBO bo)
        {
            return SessionFactory.SessionService.ReportDownloadTemplateBLL.Save(bo);
        }

        public List<ReportDownloadTemplateVO> GetReportTemplate(ReportDownloadTemplateBO bo)
        {
            return SessionFactory.SessionService.ReportDownloadTemplateBLL.GetList(bo);
        }

        /// <summary>The file of the template of the flag for the study: its report in its file type</summary>
        public ReportDownloadFileVO ReportDownload(string studyId, string templateFlag)
        {
            var template = SQLServerDAL.First<ReportDownloadTemplateVO>("SELECT * FROM ReportDownloadTemplate WHERE Flag = @templateFlag", new { templateFlag });
            if (template == null)
                return null;
            var report = Report(new FormDataBO { Id = template.ModuleId, StudyId = studyId }, template.Flag, template.FileType);
            return new ReportDownloadFileVO { FileName = report.FileName, FilePath = report.FilePath, Size = new System.IO.FileInfo(report.FilePath).Length };
        }

        private ReportProgressVO Report(FormDataBO bo, string api, string fileType)
        {
            var module = SessionFactory.SessionService.ModuleBLL.Get(bo.Id);
            var navs = ReportBLL.Navs(bo.Id).Where(n => bo.ReportDumpApi == null || n.Flag == bo.ReportDumpApi).ToList();
            var result = new ReportProgressVO { Api = api };
            var rows = new List<string[]> { new[] { "表单", "项目", "内容" } };
            foreach (var table in navs.Select(n => FormTable.Of(n.Id)).Where(t => t != null))
            {
                var data = table.Rows(new FormRowQuery { StudyId = bo.StudyId }, out _);
                result.Total += table.Items.Count;
                result.Finished += table.Items.Count(i => data.Any(r => r.TryGetValue(i.Flag, out string v) && !string.IsNullOrEmpty(v)));
                foreach (var row in data.DefaultIfEmpty(new Dictionary<string, string>()))
                {
                    var cells = table.Items.ToDictionary(i => i.Name ?? i.Flag, i => row.TryGetValue(i.Flag, out string v) ? v : "");
                    result.Rows.Add(cells);
                    rows.AddRange(cells.Select(c => new[] { table.Nav.Name, c.Key, c.Value }));
                }
            }
            return WriteAndRecord(result, bo.StudyId, (module?.Name ?? "Report") + " " + api, fileType, rows);
        }

        private ReportProgressVO TableRow(FormDataBO bo, string api, string gridFlag, string parentId)
        {
            var table = FormTable.Of(bo.NavId);
            if (table == null)
                return null;
            var columns = table.Items.Select(i => new FormGridColumnItemVO { Flag = i.Flag, Name = i.Name }).ToList();
            var grid = string.IsNullOrEmpty(gridFlag) ? null : GetGridColumn(new FormGridBO { Flag = gridFlag });
            if (grid != null && grid.NavId == bo.NavId)
                columns = grid.Columns;
            var data = table.Rows(new FormRowQuery { StudyId = bo.StudyId, ParentId = parentId }, out _);
            var result = new ReportProgressVO { Api = api, Total = data.Count, Finished = data.Count };
            result.Rows = data.Select(r => columns.ToDictionary(c => c.Name ?? c.Flag, c => r.TryGetValue(c.Flag, out string v) ? v : "")).ToList();
            var rows = new List<string[]> { columns.Select(c => c.Name ?? c.Flag).ToArray() };
            rows.AddRange(result.Rows.Select(r => r.Values.ToArray()));
            return WriteAndRecord(result, bo.StudyId, table.Nav.Name + " " + api, "excel", rows);
        }

        /// <summary>Writes the document, records it as a node of the study and puts its state and file on the result</summary>
        private ReportProgressVO WriteAndRecord(ReportProgressVO result, string studyId, string title, string fileType, List<string[]> rows)
        {
            var file = DataExport.Write(title, fileType, rows);
            result.State = "Finished";
            result.FileName = file.FileName;
            result.FilePath = file.FilePath;
            reportDownloads.Save(new ReportDownloadProgressVO
            {
                Id = Guid.NewGuid().ToString(), StudyId = studyId, Name = title, Api = result.Api, State = result.State,
                FileName = file.FileName, FilePath = file.FilePath, CreateTime = DateTime.Now
            });
            return result;
        }
    }
}
