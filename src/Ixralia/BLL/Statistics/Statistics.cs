/*
 * Builds the home page's dashboard figures, each with a single raw SQL query that leaves out
 * studies marked IsDeleted. StudySumary and StudyProgressStatusSumary count only the studies the
 * caller holds a RoleUser row in. The stage and status breakdowns go through CountPerValue, which
 * gives one row per enum value and 0 where the query found none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Statistics;
using Ixralia.Model.Enum;
using Ixralia.Model.VO.Flow;
using Ixralia.Model.VO.Statistics;
using Ixralia.DAL;

namespace Ixralia.BLL.Statistics
{
    /// <summary>首页项目概况：调用者参与的项目</summary>
    public static class StudySumary
    {
        public static StudySumaryVO GetData(StudySumaryBO bo)
        {
            // CTE s holds the caller's live studies; the department filter is skipped when
            // @Department is null or empty. CTE p holds the top-level progresses of those studies
            // (empty MainId), with status 0 when there is no ProgressRunning row. The outer Status
            // is the study's own status. SUM(Status = 1) counts matches because a comparison gives
            // 1 or 0, and IFNULL turns the NULL sum over no studies into 0. Example: two studies
            // with statuses 1 and 3 give StudyCount 2, RunningCount 1, PausedCount 0,
            // FinishedCount 1.
            return SQLServerDAL.First<StudySumaryVO>(
                "WITH s AS (SELECT * FROM Study WHERE Id IN (SELECT StudyId FROM RoleUser WHERE UserId = @UserId) AND IFNULL(IsDeleted, 0) = 0 AND (IFNULL(@Department, '') = '' OR Department = @Department)), " +
                "p AS (SELECT p.Id, IFNULL(r.Status, 0) Status FROM Progress p LEFT JOIN ProgressRunning r ON r.Id = p.Id WHERE p.StudyId IN (SELECT Id FROM s) AND IFNULL(p.MainId, '') = '') " +
                "SELECT COUNT(*) StudyCount, IFNULL(SUM(Status = 1), 0) RunningCount, IFNULL(SUM(Status = 2), 0) PausedCount, IFNULL(SUM(Status = 3), 0) FinishedCount, " +
                "(SELECT COUNT(*) FROM p) ProgressCount, (SELECT COUNT(*) FROM p WHERE Status = 2) DoneProgressCount FROM s",
                new { bo.Online.UserId, bo.Department });
        }
    }

    /// <summary>项目进展情况：各阶段的项目数</summary>
    public static class StudyProgressSumary
    {
        public static List<IdNameCommonVO> GetData()
        {
            // A null Stage counts as 0. The group key is cast to text so it compares equal to the
            // string ids CountPerValue builds.
            return CountPerValue<ProgressStage>(SQLServerDAL.Query<IdNameCommonVO>("SELECT CAST(IFNULL(Stage, 0) AS TEXT) Id, COUNT(*) Count FROM Study WHERE IFNULL(IsDeleted, 0) = 0 GROUP BY IFNULL(Stage, 0)"));
        }

        /// <summary>A count per value of the enum</summary>
        internal static List<IdNameCommonVO> CountPerValue<T>(List<IdNameCommonVO> counts)
        {
            // The cast (int)v works only for enums whose underlying type is int. Stages that are
            // not enum values are dropped. Example: rows {"0":3, "2":1} over values 0, 1, 2 give
            // counts 3, 0, 1, in Enum.GetValues order.
            return Enum.GetValues(typeof(T)).Cast<object>().Select(v => new IdNameCommonVO
            {
                Id = ((int)v).ToString(), Name = v.ToString(), Count = counts.FirstOrDefault(c => c.Id == ((int)v).ToString())?.Count ?? 0
            }).ToList();
        }
    }

    /// <summary>各科室的项目数</summary>
    public static class StudyDepartmentSumary
    {
        public static List<StudyDepartmentSumaryVO> GetData(StudySumaryBO bo)
        {
            // A null department is grouped with the empty one as ''. The running and finished
            // columns count studies whose Status is 1 and 3.
            return SQLServerDAL.Query<StudyDepartmentSumaryVO>("SELECT IFNULL(Department, '') Department, COUNT(*) StudyCount, IFNULL(SUM(Status = 1), 0) RunningCount, IFNULL(SUM(Status = 3), 0) FinishedCount " +
                "FROM Study WHERE IFNULL(IsDeleted, 0) = 0 AND (IFNULL(@Department, '') = '' OR Department = @Department) GROUP BY IFNULL(Department, '') ORDER BY Department", new { bo.Department });
        }
    }

    /// <summary>节点完成情况：每个角色负责的节点及其中已完成的</summary>
    public static class ProgressRoleSumary
    {
        public static List<ProgressRoleSumaryVO> GetData()
        {
            // The ids of progresses whose running status is 2; these are the ones counted as done.
            var done = new HashSet<string>(SQLServerDAL.Query<string>("SELECT Id FROM ProgressRunning WHERE Status = 2"));
            // Maps role id to name. Duplicate role ids would make ToDictionary throw.
            var roles = SQLServerDAL.Query<Model.VO.RoleVO>("SELECT * FROM Role").ToDictionary(r => r.Id, r => r.Name);
            return SQLServerDAL.Query<Model.VO.Role.ProgressRoleVO>("SELECT pr.* FROM ProgressRole pr JOIN Study s ON s.Id = pr.StudyId AND IFNULL(s.IsDeleted, 0) = 0")
                .GroupBy(r => r.RoleId).Select(g =>
                {
                    // A role can have rows in several studies; their ProgressIds are joined and
                    // each id is counted once.
                    var ids = g.SelectMany(r => IdList.Parse(r.ProgressIds)).Distinct().ToList();
                    // The null check on g.Key matters because TryGetValue throws on a null key. An
                    // unknown or null role gets a null name, and OrderBy puts null names first.
                    return new ProgressRoleSumaryVO { RoleId = g.Key, RoleName = roles.TryGetValue(g.Key ?? "", out var n) ? n : null, Total = ids.Count, Done = ids.Count(done.Contains) };
                }).OrderBy(r => r.RoleName).ToList();
        }
    }

    /// <summary>调用者参与项目的状态统计</summary>
    public static class StudyProgressStatusSumary
    {
        public static List<IdNameCommonVO> GetData(OnlineInfo online)
        {
            // Like the stage count, but grouped by study Status, limited to studies the caller
            // holds a role in, and spread over the StudyStatus values.
            return StudyProgressSumary.CountPerValue<StudyStatus>(SQLServerDAL.Query<IdNameCommonVO>(
                "SELECT CAST(IFNULL(Status, 0) AS TEXT) Id, COUNT(*) Count FROM Study WHERE Id IN (SELECT StudyId FROM RoleUser WHERE UserId = @UserId) AND IFNULL(IsDeleted, 0) = 0 GROUP BY IFNULL(Status, 0)", new { online.UserId }));
        }
    }
}
