/*
 * Reads milestone events from the MilepostEvent table. Both list methods go through Paged, which
 * filters in SQL by the caller's condition, then filters names by keyword in memory and pages by
 * PageInfo.
 */
using System.Collections.Generic;
using System.Linq;
using Ixralia.Model.BO.EntityExt;
using Ixralia.Model.BO.Util;
using Ixralia.Model.DO.Milepost;
using Ixralia.Model.VO.Ethic;
using Ixralia.DAL;

namespace Ixralia.BLL
{
    /// <summary>里程碑事件</summary>
    public class MilepostBLL : BaseBLL<MilepostEventVO, MilepostEventBO>
    {
        public MilepostEventVO Get(MilepostEventBO bo)
        {
            return Get(bo.Id);
        }

        /// <summary>The events of the studies the user holds a role in, by date, paged</summary>
        public List<MilepostEventVO> GetEventList(MilepostEventBO bo)
        {
            // bo.Online is dereferenced here, so a request without it throws.
            return Paged("StudyId IN (SELECT StudyId FROM RoleUser WHERE UserId = @UserId)", bo, new { bo.Online.UserId });
        }

        /// <summary>The events of the study, by date, paged</summary>
        public List<MilepostEventVO> GetEventInfoList(MilepostEventBO bo)
        {
            return Paged("StudyId = @StudyId", bo, new { bo.StudyId });
        }

        private List<MilepostEventVO> Paged(string where, MilepostEventBO bo, object args)
        {
            // All matching rows load before the keyword filter and Page run. A null name counts as
            // empty, and a null or empty keyword keeps every event. rowid breaks ties between
            // equal dates.
            return SQLServerDAL.Query<MilepostEventVO>("SELECT * FROM MilepostEvent WHERE " + where + " ORDER BY EventDate, rowid", args)
                .Where(e => (e.Name ?? "").Contains(bo.PageInfo.Keyword ?? "")).Page(bo.PageInfo);
        }

        public List<MilepostDateVO> GetEventDateList(List<string> studyIds)
        {
            // A null studyIds becomes an empty list. Id is aliased to EventId so it maps onto
            // MilepostDateVO.
            return SQLServerDAL.Query<MilepostDateVO>("SELECT StudyId, Id EventId, Name, EventDate, Status FROM MilepostEvent WHERE StudyId IN @ids ORDER BY StudyId, EventDate", new { ids = studyIds ?? new List<string>() });
        }
    }
}
