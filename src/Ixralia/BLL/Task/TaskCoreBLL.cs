/*
 * Reads and changes the tasks and personal reminders of studies with SQL on the Task and
 * TaskRemind tables. Lists leave out rows flagged IsDeleted (a null flag counts as 0), match the
 * page keyword with LIKE and page the result with the query's page info. Admitting a task, or the
 * check of finished nodes, moves a task's Status from 0 to 1. ClearData only flags rows, and the
 * counts group the tasks that are left by study, stage and role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixralia.IBLL.Lab;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Task;
using Ixralia.Model.BO.Util;
using Ixralia.Model.Enum;
using Ixralia.Model.Lab;
using Ixralia.Model.VO.Task;
using Ixralia.DAL;

namespace Ixralia.BLL
{
    /// <summary>任务与个人提醒</summary>
    public class TaskCoreBLL : ITaskCoreBLL
    {
        /// <summary>The study's tasks of the caller's role, paged</summary>
        public List<TaskVo> GetTaskList(TaskBo bo)
        {
            // A task with RoleId '' is for any role; a caller with no current role gets "" and so
            // sees only those tasks. A null Status turns the status filter off.
            return SQLServerDAL.Query<TaskVo>("SELECT * FROM Task WHERE StudyId = @StudyId AND IFNULL(IsDeleted, 0) = 0 AND (RoleId = '' OR RoleId = @RoleId) AND (@Status IS NULL OR Status = @Status) AND Name LIKE @keyword ORDER BY rowid DESC",
                new { bo.StudyId, RoleId = bo.Online?.Role?.CurrentRoleId ?? "", Status = (int?)bo.Status, keyword = "%" + bo.PageInfo.Keyword + "%" }).Page(bo.PageInfo);
        }

        /// <summary>The caller's reminders of the study, newest first, paged</summary>
        public List<TaskRemindVo> GetTaskRemindList(TaskRemindBo bo)
        {
            // bo.Online must be set here; a null IsRead lists read and unread reminders alike.
            return SQLServerDAL.Query<TaskRemindVo>("SELECT * FROM TaskRemind WHERE UserId = @UserId AND IFNULL(IsDeleted, 0) = 0 AND StudyId = @StudyId AND (@IsRead IS NULL OR IsRead = @IsRead) AND Title LIKE @keyword ORDER BY rowid DESC",
                new { bo.Online.UserId, bo.StudyId, bo.IsRead, keyword = "%" + bo.PageInfo.Keyword + "%" }).Page(bo.PageInfo);
        }

        public bool AdmitTask(BaseBO bo)
        {
            // The Status = 0 guard lets a task be admitted once: a second call, or a task that is
            // already closed, changes no row and returns false.
            return SQLServerDAL.Execute("UPDATE Task SET Status = 1, AdmitUserId = @UserId, AdmitTime = @now WHERE Id = @Id AND Status = 0", new { bo.Id, bo.Online.UserId, now = DateTime.Now }) > 0;
        }

        public bool ReadTaskRemind(TaskRemindBo bo)
        {
            // UserId in the WHERE clause lets callers mark only their own reminders; another
            // user's id returns false.
            return SQLServerDAL.Execute("UPDATE TaskRemind SET IsRead = 1 WHERE Id = @Id AND UserId = @UserId", new { bo.Id, bo.Online.UserId }) > 0;
        }

        /// <summary>Removes admitted tasks and read reminders from the lists; the rows stay, so the scheduler doesn't make them again</summary>
        public bool ClearData()
        {
            // Both updates only set flags, so the rows remain; the result is true whatever they
            // match.
            SQLServerDAL.Execute("UPDATE Task SET IsDeleted = 1 WHERE Status = 1; UPDATE TaskRemind SET IsDeleted = 1 WHERE IsRead = 1");
            return true;
        }

        /// <summary>New tasks whose node is done are closed; returns their count</summary>
        public int CheckUpdateTask()
        {
            // AdmitUserId is left as it is. The count is of rows changed, so three new tasks on
            // finished nodes give 3.
            return SQLServerDAL.Execute("UPDATE Task SET Status = 1, AdmitTime = @now WHERE Status = 0 AND ProgressId IN (SELECT Id FROM ProgressRunning WHERE Status = 2)", new { now = DateTime.Now });
        }

        /// <summary>The tasks of the study (all where none is given) in the status, paged</summary>
        public List<TaskVo> GetHumanApprovalsList(TaskQueryBO bo)
        {
            // Unlike GetTaskList there is no role filter, and an empty StudyId covers all studies.
            return SQLServerDAL.Query<TaskVo>("SELECT * FROM Task WHERE (IFNULL(@StudyId, '') = '' OR StudyId = @StudyId) AND IFNULL(IsDeleted, 0) = 0 AND (@Status IS NULL OR Status = @Status) AND Name LIKE @keyword ORDER BY rowid DESC",
                new { bo.StudyId, bo.Status, keyword = "%" + bo.PageInfo.Keyword + "%" }).Page(bo.PageInfo);
        }

        /// <summary>The tasks no role is responsible for (the one of bo.Id where given), paged</summary>
        public List<TaskUnKnowVO> GetGbaseTaskList(TaskQueryBO bo)
        {
            // A null RoleId counts as no role, the same as an empty one.
            return SQLServerDAL.Query<TaskUnKnowVO>("SELECT t.*, s.Name StudyName FROM Task t LEFT JOIN Study s ON s.Id = t.StudyId WHERE IFNULL(t.RoleId, '') = '' AND IFNULL(t.IsDeleted, 0) = 0 AND (IFNULL(@Id, '') = '' OR t.Id = @Id) " +
                "AND (IFNULL(@StudyId, '') = '' OR t.StudyId = @StudyId) AND (@Status IS NULL OR t.Status = @Status) AND t.Name LIKE @keyword ORDER BY t.rowid DESC",
                new { bo.Id, bo.StudyId, bo.Status, keyword = "%" + bo.PageInfo.Keyword + "%" }).Page(bo.PageInfo);
        }

        /// <summary>Task counts per study, stage and role (of the study and role where given)</summary>
        public Dictionary<string, Dictionary<string, Dictionary<string, TaskNumCount>>> GetTaskNum(TaskStatisticsBO bo)
        {
            // A missing study falls back to its StudyId, a missing progress to stage 0 and a
            // missing role to ''. The columns map to the tuple by position.
            var rows = SQLServerDAL.Query<(string Study, int Stage, string Role, int Status)>("SELECT IFNULL(s.Name, t.StudyId), IFNULL(p.Stage, 0), IFNULL(r.Name, ''), t.Status FROM Task t " +
                "LEFT JOIN Study s ON s.Id = t.StudyId LEFT JOIN Progress p ON p.Id = t.ProgressId LEFT JOIN Role r ON r.Id = t.RoleId " +
                "WHERE IFNULL(t.IsDeleted, 0) = 0 AND (IFNULL(@StudyId, '') = '' OR t.StudyId = @StudyId) AND (IFNULL(@RoleId, '') = '' OR t.RoleId = @RoleId)", new { bo.StudyId, bo.RoleId });
            // The nesting is study, stage name, role name. For two tasks of one study, stage and
            // role, one New and one Admitted, the counts are Total 2, New 1 and Admitted 1; other
            // statuses count only in Total.
            return rows.GroupBy(r => r.Study).ToDictionary(s => s.Key, s => s.GroupBy(r => ((ProgressStage)r.Stage).ToString()).ToDictionary(g => g.Key, g => g.GroupBy(r => r.Role)
                .ToDictionary(x => x.Key, x => new TaskNumCount { Total = x.Count(), New = x.Count(r => r.Status == (int)TaskStatus.New), Admitted = x.Count(r => r.Status == (int)TaskStatus.Admitted) })));
        }
    }
}
