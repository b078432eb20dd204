using System.Linq;
using Ixralia.Model.BO;
using Ixralia.Model.VO;

namespace Ixralia.BLL
{
    /// <summary>受试者访视: the current visit of each subject of a study</summary>
    public class VisitBLL : BaseBLL<GCPSubjectVisitVO, GCPSubjectVisitBO>
    {
        /// <summary>Saves the subject's current visit, replacing the one saved before</summary>
        public bool SaveGCPSubjectVisit(GCPSubjectVisitBO bo)
        {
            bo.Id = GetGCPSubjectVisit(new BaseBO { Id = bo.SubjectId, StudyId = bo.StudyId, Online = bo.Online })?.Id;
            return Save(bo);
        }

        /// <summary>The current visit of the subject bo.Id in the caller's study</summary>
        public GCPSubjectVisitVO GetGCPSubjectVisit(BaseBO bo)
        {
            return GetList(new GCPSubjectVisitBO { SubjectId = bo.Id, StudyId = bo.StudyId ?? bo.Online.StudyId }).FirstOrDefault();
        }
    }
}
