using System;
using System.Collections.Generic;
using System.Linq;
using Ixralia.Common;
using Ixralia.DAL;
using Ixralia.Model.BO;
using Ixralia.Model.VO;

namespace Ixralia.BLL
{
    /// <summary>Reports viewed in the app: a report is a module; its forms are the navs of its last version</summary>
    public class ReportBLL : BaseBLL<ReportRemarkVO, ReportRemarkBO>
    {
        /// <summary>The navs of the module's last version, in order</summary>
        public static List<FormNavVO> Navs(string moduleId)
        {
            return SQLServerDAL.Query<FormNavVO>("SELECT * FROM FormNav WHERE VersionId = (SELECT Id FROM ModuleVersion WHERE ModuleId = @moduleId ORDER BY SortIndex DESC, rowid DESC LIMIT 1) ORDER BY Level, SortIndex, rowid", new { moduleId });
        }

        /// <summary>The report bo.Id in the study: its forms, those with data, its remarks</summary>
        public ReportVO GetReport(ReportBO bo)
        {
            var module = Factory.SessionFactory.SessionService.ModuleBLL.Get(bo.Id);
            if (module == null)
                return null;
            var navs = GetNavs(new ReportNavBO { Id = bo.Id, StudyId = bo.StudyId });
            var all = navs.Concat(navs.SelectMany(n => n.Children)).ToList();
            return new ReportVO
            {
                Id = module.Id, Name = module.Name, StudyId = bo.StudyId, NavCount = all.Count, FilledCount = all.Count(n => n.DataCount > 0),
                RemarkCount = RemarkListByReport(new ReportRemarkBO { ReportId = bo.Id, StudyId = bo.StudyId }).Count
            };
        }

        /// <summary>The report's forms as a tree (children under their parent nav), each with the study's row count</summary>
        public List<ReportNavVO> GetNavs(ReportNavBO bo)
        {
            var navs = Navs(bo.Id).Select(n => new ReportNavVO
            {
                Id = n.Id, ParentId = n.ParentId, Name = n.Name,
                DataCount = FormTable.Of(n.Id)?.Count(bo.StudyId) ?? 0
            }).ToList();
            foreach (var nav in navs)
                navs.FirstOrDefault(p => p.Id == nav.ParentId)?.Children.Add(nav);
            return navs.Where(n => navs.All(p => p.Id != n.ParentId)).ToList();
        }

        /// <summary>The form bo.NavId of a report: its items and the study's rows</summary>
        public ReportDataVO GetReportItem(FormDataBO bo)
        {
            var table = FormTable.Of(bo.NavId);
            return table == null ? null : new ReportDataVO
            {
                NavId = bo.NavId, Name = table.Nav.Name, ItemList = table.Items,
                Rows = table.Rows(new FormRowQuery { StudyId = bo.StudyId, ParentId = bo.ParentId }, out _)
            };
        }

        /// <summary>Stores a remark (a query when IsQuery) of the caller on the report</summary>
        public bool SaveRemark(ReportRemarkBO bo)
        {
            if (string.IsNullOrEmpty(bo.ReportId) || string.IsNullOrEmpty(bo.Content))
                return false;
            var vo = ObjectHelper.AutoMapping<ReportRemarkVO>(bo);
            vo.Id = Guid.NewGuid().ToString();
            vo.CreateUserId = bo.Online?.UserId;
            vo.CreateUserName = bo.Online?.UserName;
            vo.CreateTime = DateTime.Now;
            return dal.Save(vo) > 0;
        }

        /// <summary>The queries on the report bo.Id in the study</summary>
        public List<ReportQueryVO> QueryListByReport(ReportQueryBO bo)
        {
            var list = SQLServerDAL.Query<ReportQueryVO>("SELECT * FROM ReportRemark WHERE ReportId = @Id AND StudyId = @StudyId AND IsQuery = 1 ORDER BY CreateTime, rowid", bo);
            bo.PageInfo.RowCount = list.Count;
            return list;
        }

        /// <summary>The remarks and queries on the report bo.ReportId in the study</summary>
        public List<ReportRemarkVO> RemarkListByReport(ReportRemarkBO bo)
        {
            return GetList(bo);
        }
    }

    /// <summary>导出模板</summary>
    public class ReportDownloadTemplateBLL : BaseBLL<ReportDownloadTemplateVO, ReportDownloadTemplateBO> { }
}
