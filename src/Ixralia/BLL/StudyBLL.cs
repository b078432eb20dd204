/*
 * Study queries and changes. The user's studies are loaded with their hospitals through two
 * queries and matched in memory. Other calls return the latest change times, flip the status
 * between running and paused with a log entry, set the stage, and delete a study softly or with
 * its related rows. A RoleUserBLL part looks up the role a user holds in one study.
 */
using System.Collections.Generic;
using System.Linq;
using Ixralia.DAL;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Progress;
using Ixralia.Model.BO.Report;
using Ixralia.Model.Enum;
using Ixralia.Model.VO.Report;
using Ixralia.Model.VO;

namespace Ixralia.BLL
{
    /// <summary>研究项目</summary>
    public class StudyBLL : BaseBLL<StudyVO, BaseBO>
    {
        /// <summary>The studies the user holds a role in, each with its centres</summary>
        public List<StudyVO> GetListByUser(string userId)
        {
            // Studies the user has at least one RoleUser row in, in rowid order.
            var studies = SQLServerDAL.Query<StudyVO>("SELECT s.* FROM Study s WHERE s.Id IN (SELECT StudyId FROM RoleUser WHERE UserId = @userId) ORDER BY s.rowid", new { userId });
            // A single query fetches the hospitals of every study at once; Dapper expands the id
            // list into the IN clause.
            var hospitals = SQLServerDAL.Query<HospitalVO>("SELECT * FROM Hospital WHERE StudyId IN @ids ORDER BY rowid", new { ids = studies.Select(s => s.Id) });
            studies.ForEach(s => s.HospitalList = hospitals.Where(h => h.StudyId == s.Id).ToList());
            return studies;
        }
        /// <summary>When the study's status, progress and tasks last changed</summary>
        public FTimeStampVO GetFTimeStamp(string studyId)
        {
            // Each MAX over no rows is NULL, so a time with no history comes back null. StudyId
            // simply echoes the argument.
            return SQLServerDAL.First<FTimeStampVO>("SELECT @studyId StudyId, (SELECT MAX(CreateTime) FROM StudyStatusLog WHERE StudyId = @studyId) StatusTime, " +
                "(SELECT MAX(CreateTime) FROM ProgressRunningHistory WHERE StudyId = @studyId) ProgressTime, (SELECT MAX(CreateTime) FROM Task WHERE StudyId = @studyId) TaskTime", new { studyId });
        }

        /// <summary>Pauses a running study, else starts it; the change is logged</summary>
        public bool FlipStudyStatus(StudyStatusFlipBO bo)
        {
            // A null status column reads as 0; a null result means no study has that id.
            var status = SQLServerDAL.First<StudyStatus?>("SELECT IFNULL(Status, 0) FROM Study WHERE Id = @StudyId", bo);
            if (status == null)
                return false;
            // Every status other than Running leads to Running, including 0 and finished.
            var to = status == StudyStatus.Running ? StudyStatus.Paused : StudyStatus.Running;
            SQLServerDAL.Execute("UPDATE Study SET Status = @to WHERE Id = @StudyId", new { to = (int)to, bo.StudyId });
            // The status is already updated here, so the returned value is the result of writing
            // the log entry.
            return new StudyStatusLogBLL().GetStudyStatusLog(new StudyStatusLogBo { StudyId = bo.StudyId, Status = to, Remark = bo.Remark, Online = bo.Online });
        }

        public bool UpdateStudyStage(OnlineInfo online, string studyId, ProgressStage stage)
        {
            // true when at least one study row changed.
            return SQLServerDAL.Execute("UPDATE Study SET Stage = @stage WHERE Id = @studyId", new { stage = (int)stage, studyId }) > 0;
        }

        public bool DeleteStudy(string id) => SoftDelete(id);

        /// <summary>Removes the study with its centres, members and progress data</summary>
        public bool DeleteStudyPhysical(string id, OnlineInfo online)
        {
            // Stops when no study row was deleted, so related rows are removed only for a study
            // that existed.
            if (SQLServerDAL.Execute("DELETE FROM Study WHERE Id = @id", new { id }) == 0)
                return false;
            SQLServerDAL.Execute("DELETE FROM Hospital WHERE StudyId = @id; DELETE FROM RoleUser WHERE StudyId = @id", new { id });
            Ixralia.Common.Log.Callback("DeleteStudyPhysical", id + " " + online?.UserName);
            // The final result comes from ProgressBLL.ClearStudyData, which is called without the
            // study id.
            return new ProgressBLL().ClearStudyData();
        }
    }

    /// <summary>用户的项目角色</summary>
    public partial class RoleUserBLL
    {
        /// <summary>The role the user holds in the study (empty when none)</summary>
        public LoginRoleBO GetByUserId(string userId, string studyId)
        {
            // With no ORDER BY, a user holding several roles in the study gets whichever row comes
            // first.
            var role = SQLServerDAL.First<RoleVO>("SELECT r.* FROM RoleUser ru JOIN Role r ON r.Id = ru.RoleId WHERE ru.UserId = @userId AND ru.StudyId = @studyId", new { userId, studyId });
            // With no role found, the role fields are null while StudyId is still set.
            return new LoginRoleBO { StudyId = studyId, CurrentRoleId = role?.Id, CurrentRoleName = role?.Name, CurrentRole = role };
        }
    }
}
