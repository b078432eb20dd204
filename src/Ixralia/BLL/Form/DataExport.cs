using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixralia.Common;
using Ixralia.Common.Enum;
using Ixralia.Common.Utility;
using Ixralia.DAL;
using Ixralia.Model.BO;
using Ixralia.Model.VO;

namespace Ixralia.BLL
{
    /// <summary>Exports of the forms' data as Word, PDF and Excel files</summary>
    public class DataExport
    {
        /// <summary>Writes the rows as a file of the type (word, pdf, excel: the first row heads the sheet) under the temp folder</summary>
        public static ExportVO Write(string title, string fileType, List<string[]> rows)
        {
            string type = (fileType ?? "word").ToLowerInvariant();
            string extension = type == "pdf" ? ".pdf" : type == "excel" ? ".xlsx" : ".docx";
            string path = DocumentHelper.TempFile(extension);
            if (type == "pdf")
                DocumentHelper.Pdf(path, title, rows);
            else if (type == "excel")
                File.WriteAllBytes(path, ExcelHelper.ToXlsx(new string(title.Where(c => ":\\/?*[]".IndexOf(c) < 0).Take(31).ToArray()), rows[0], rows.Skip(1).Select(r => (IList<object>)r.Cast<object>().ToList())));
            else
                DocumentHelper.Word(path, title, rows);
            string name = string.Concat(title.Split(Path.GetInvalidFileNameChars())) + extension;
            return new ExportVO { FileName = name, FilePath = path };
        }

        /// <summary>The study's data of the form bo.Id: a line per item of each row</summary>
        public ExportVO ExportFormData(BaseBO bo, ReportExportType type)
        {
            var table = FormTable.Of(bo.Id);
            if (table == null)
                return null;
            var rows = new List<string[]> { new[] { "项目", "内容" } };
            foreach (var row in table.Rows(new FormRowQuery { StudyId = bo.StudyId }, out _))
                rows.AddRange(table.Items.Select(i => new[] { i.Name ?? i.Flag, row.TryGetValue(i.Flag, out string v) ? v : "" }));
            return Write(table.Nav.Name, type.ToString(), rows);
        }

        /// <summary>The study's rows of the grid ExportGridId (only DataId's where given) as Excel</summary>
        public ExportVO ExportFormGrid(FormGridExportExcelBO bo)
        {
            var query = new FormGridQueryBO { Flag = bo.ExportGridId, StudyId = bo.StudyId, Online = bo.Online };
            var grid = Factory.SessionFactory.SessionService.DataQuery.GetGridColumn(new FormGridBO { Flag = bo.ExportGridId });
            if (grid == null || (!string.IsNullOrEmpty(bo.NavId) && grid.NavId != bo.NavId))
                return null;
            var rows = new List<string[]> { grid.Columns.Select(c => c.Name).ToArray() };
            rows.AddRange(Factory.SessionFactory.SessionService.DataQuery.GetGridRow(query)
                .Where(r => string.IsNullOrEmpty(bo.DataId) || r.Id == bo.DataId)
                .Select(r => grid.Columns.Select(c => r.Data[c.Flag] ?? "").ToArray()));
            return Write(grid.Name, "excel", rows);
        }

        /// <summary>The report bo.Id of the study as Word or PDF</summary>
        public ExportVO ExportReport(BaseBO bo, ReportExportType type)
        {
            var report = Factory.SessionFactory.SessionService.DataQuery.GetBjcancerReport(new FormDataBO { Id = bo.Id, StudyId = bo.StudyId, pdf = type == ReportExportType.pdf });
            return new ExportVO { FileName = report.FileName, FilePath = report.FilePath };
        }
    }

    /// <summary>Exports reached without login</summary>
    public class DataExportSpecialBLL
    {
        /// <summary>All rows of the form whose nav has the flag (or id) as Excel; null when there is none</summary>
        public ExportVO ExportFormData(string id)
        {
            var table = FormTable.Of(SQLServerDAL.First<string>("SELECT Id FROM FormNav WHERE Flag = @id OR Id = @id ORDER BY rowid LIMIT 1", new { id }));
            if (table == null)
                return null;
            var rows = new List<string[]> { table.Items.Select(i => i.Name ?? i.Flag).ToArray() };
            rows.AddRange(table.Rows(new FormRowQuery { AllStudies = true }, out _).Select(r => table.Items.Select(i => r.TryGetValue(i.Flag, out string v) ? v ?? "" : "").ToArray()));
            return DataExport.Write(table.Nav.Name, "excel", rows);
        }
    }
}

namespace Ixralia.Common.Enum
{
    /// <summary>报告导出的文件类型</summary>
    public enum ReportExportType
    {
        word = 0,
        pdf = 1
    }
}
