/*
 * Request, business and view shapes for study statistics, department summaries, role progress
 * counts and id-grouped counts. StudyDepartmentSumaryRequest adds nothing to StudySumaryRequest,
 * so both carry only Department, which StudySumaryBO also declares.
 */
namespace Ixralia.Model.TO.Request.Statistics
{
    /// <summary>首页项目概况（Department 为空时不限科室）</summary>
    public class StudySumaryRequest
    {
        public string Department { get; set; }
    }

    public class StudyDepartmentSumaryRequest : StudySumaryRequest { }
}

namespace Ixralia.Model.BO.Statistics
{
    public class StudySumaryBO : BO.BaseBO
    {
        public string Department { get; set; }
    }
}

namespace Ixralia.Model.VO.Statistics
{
    /// <summary>用户所参与项目的概况</summary>
    public class StudySumaryVO
    {
        /// <summary>
        /// The counts are plain ints that start at 0, so a summary with nothing counted reports
        /// zeros rather than nulls.
        /// </summary>
        public int StudyCount { get; set; }
        public int RunningCount { get; set; }
        public int PausedCount { get; set; }
        public int FinishedCount { get; set; }
        public int ProgressCount { get; set; }
        public int DoneProgressCount { get; set; }
    }

    public class StudyDepartmentSumaryVO
    {
        public string Department { get; set; }
        public int StudyCount { get; set; }
        public int RunningCount { get; set; }
        public int FinishedCount { get; set; }
    }

    /// <summary>角色负责节点的完成情况</summary>
    public class ProgressRoleSumaryVO
    {
        public string RoleId { get; set; }
        public string RoleName { get; set; }
        /// <summary>
        /// A completion rate computed as Done over Total must guard against a Total of 0.
        /// </summary>
        public int Total { get; set; }
        public int Done { get; set; }
    }
}

namespace Ixralia.Model.VO.Flow
{
    /// <summary>按 Id 分组的计数</summary>
    public class IdNameCommonVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Count { get; set; }
    }
}
