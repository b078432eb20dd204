using System;
using System.Collections.Generic;
using Ixralia.IBLL.Lab;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Task;
using Ixralia.Model.BO.Util;
using Ixralia.Model.VO.Task;

namespace Ixralia.BLL
{
    /// <summary>任务与个人提醒</summary>
    public class TaskCoreBLL : ITaskCoreBLL
    {
        /// <summary>The study's tasks of the caller's role, paged</summary>
        public List<TaskVo> GetTaskList(TaskBo bo)
        {
            return ProgressSql.Query<TaskVo>("SELECT * FROM Task WHERE StudyId = @StudyId AND (RoleId = '' OR RoleId = @RoleId) AND (@Status IS NULL OR Status = @Status) AND Name LIKE @keyword ORDER BY rowid DESC",
                new { bo.StudyId, RoleId = bo.Online?.Role?.CurrentRoleId ?? "", Status = (int?)bo.Status, keyword = "%" + bo.PageInfo.Keyword + "%" }).Page(bo.PageInfo);
        }

        /// <summary>The caller's reminders of the study, newest first, paged</summary>
        public List<TaskRemindVo> GetTaskRemindList(TaskRemindBo bo)
        {
            return ProgressSql.Query<TaskRemindVo>("SELECT * FROM TaskRemind WHERE UserId = @UserId AND StudyId = @StudyId AND (@IsRead IS NULL OR IsRead = @IsRead) AND Title LIKE @keyword ORDER BY rowid DESC",
                new { bo.Online.UserId, bo.StudyId, bo.IsRead, keyword = "%" + bo.PageInfo.Keyword + "%" }).Page(bo.PageInfo);
        }

        public bool AdmitTask(BaseBO bo)
        {
            return ProgressSql.Execute("UPDATE Task SET Status = 1, AdmitUserId = @UserId, AdmitTime = @now WHERE Id = @Id AND Status = 0", new { bo.Id, bo.Online.UserId, now = DateTime.Now }) > 0;
        }

        public bool ReadTaskRemind(TaskRemindBo bo)
        {
            return ProgressSql.Execute("UPDATE TaskRemind SET IsRead = 1 WHERE Id = @Id AND UserId = @UserId", new { bo.Id, bo.Online.UserId }) > 0;
        }

        /// <summary>Removes admitted tasks and read reminders</summary>
        public bool ClearData()
        {
            ProgressSql.Execute("DELETE FROM Task WHERE Status = 1; DELETE FROM TaskRemind WHERE IsRead = 1");
            return true;
        }
    }
}
