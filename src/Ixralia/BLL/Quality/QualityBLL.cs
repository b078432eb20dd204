/*
 * Holds the quality-control logic of studies: a config stored under its study's id, tasks listed
 * with the names of their study and hospital, and monitor points that use only the base behaviour.
 * Task lists are filtered in SQL and then paged by the page info built from the query.
 */
using System.Collections.Generic;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Util;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Quality;
using Ixralia.DAL;

namespace Ixralia.BLL
{
    /// <summary>项目质控配置: one per study, kept under the study's id</summary>
    public class QualityConfigBLL : BaseBLL<QualityConfigVO, QualityConfigBO>
    {
        public override bool Save(QualityConfigBO bo)
        {
            // Every save of one study's config uses the study's id as its own, so a study's config
            // keeps one id.
            bo.Id = bo.StudyId;
            return base.Save(bo);
        }
    }

    /// <summary>质控任务</summary>
    public class QualityTaskBLL : BaseBLL<QualityTaskVO, QualityTaskBO>
    {
        /// <summary>The tasks of the study and hospital where given, with their study and hospital names; one page</summary>
        public List<IGCPQualityTaskVO> GetList(QualityQueryTaskBO bo)
        {
            // The page info is built from the query's own fields for the Page call below; a null
            // keyword gives "%%", which matches any non-null name.
            bo.PageInfo = new PageInfo { Keyword = bo.Keyword, PageIndex = bo.PageIndex, PageSize = bo.PageSize };
            // An empty or null StudyId or HospitalId turns that filter off; the LEFT JOINs keep
            // tasks whose study or hospital row is missing, with null names.
            return SQLServerDAL.Query<IGCPQualityTaskVO>("SELECT t.*, s.Name StudyName, h.Name HospitalName FROM QualityTask t LEFT JOIN Study s ON s.Id = t.StudyId LEFT JOIN Hospital h ON h.Id = t.HospitalId " +
                "WHERE (IFNULL(@StudyId, '') = '' OR t.StudyId = @StudyId) AND (IFNULL(@HospitalId, '') = '' OR t.HospitalId = @HospitalId) AND t.Name LIKE @keyword ORDER BY t.rowid DESC",
                new { bo.StudyId, bo.HospitalId, keyword = "%" + bo.Keyword + "%" }).Page(bo.PageInfo);
        }
    }

    /// <summary>质控监查点</summary>
    public class QualityMonitorBLL : BaseBLL<QualityMonitorVO, QualityMonitorBO>
    {
    }
}
