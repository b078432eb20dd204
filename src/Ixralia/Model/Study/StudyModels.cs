/*
 * Shapes for study history, study overviews, data change times, start and pause requests, export
 * and list queries, downloads and account roles, spread over several namespaces. None holds logic.
 * StudyStatusFlipRequest carries the StudyId from the caller, while StudyStatusFlipBO carries only
 * Remark beyond what BaseBO gives. StudyQueryRequest inherits PageIndex and PageSize from
 * StudyHistoryRequest, so every study query is also a paging request.
 */
using System;
using Ixralia.Model.Enum;

namespace Ixralia.Model.VO.Study
{
    /// <summary>历史项目</summary>
    public class StudyHistoryVO
    {
        /// <summary>
        /// Id and StudyId are separate strings on the same row, so they must not be used
        /// interchangeably.
        /// </summary>
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Department { get; set; }
        public StudyStatus Status { get; set; }
        public ProgressStage Stage { get; set; }
        /// <summary>负责人账号</summary>
        public string UserName { get; set; }
        public string UserId { get; set; }
        public string RoleId { get; set; }
        public DateTime? StartDate { get; set; }
    }

    /// <summary>项目概况</summary>
    public class StudyOverViewVO
    {
        public string StudyId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Department { get; set; }
        public StudyStatus Status { get; set; }
        public ProgressStage Stage { get; set; }
        public int ProgressCount { get; set; }
        public int DoneCount { get; set; }
        public int MilepostCount { get; set; }
    }
}

namespace Ixralia.Model.VO.Report
{
    /// <summary>项目数据的最后变化时间</summary>
    public class FTimeStampVO
    {
        public string StudyId { get; set; }
        /// <summary>
        /// Each of the three times is nullable; any of them may be null, and comparisons or
        /// ordering must allow for that.
        /// </summary>
        public DateTime? StatusTime { get; set; }
        public DateTime? ProgressTime { get; set; }
        public DateTime? TaskTime { get; set; }
    }
}

namespace Ixralia.Model.BO.Report
{
    public class StudyStatusFlipBO : BO.BaseBO
    {
        public string Remark { get; set; }
    }
}

namespace Ixralia.Model.TO.Request.Report
{
    /// <summary>项目启动/暂停</summary>
    public class StudyStatusFlipRequest
    {
        public string StudyId { get; set; }
        public string Remark { get; set; }
    }
}

namespace Ixralia.Model.BO.Study
{
    public class StudyExportQueryBO : BO.BaseBO
    {
        public string Keyword { get; set; }
        public string Department { get; set; }
        /// <summary>
        /// Nullable so that the status can be left unset; a plain StudyStatus could not express
        /// that, because its default 0 is Preparing.
        /// </summary>
        public StudyStatus? Status { get; set; }
    }
}

namespace Ixralia.Model.TO.Request
{
    /// <summary>分页处理历史项目</summary>
    public class StudyHistoryRequest
    {
        /// <summary>
        /// Both default to 0 when the caller sends none.
        /// </summary>
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }

    /// <summary>项目概况查询</summary>
    public class StudyQueryRequest : StudyHistoryRequest
    {
        public string Keyword { get; set; }
        public string Department { get; set; }
        public StudyStatus? Status { get; set; }
    }
}

namespace Ixralia.Model.TO.Response
{
    /// <summary>A file to download</summary>
    public class DownloadResponse
    {
        public string Name { get; set; }
        /// <summary>
        /// Null on a new instance, so a writer must check it before reading its length.
        /// </summary>
        public byte[] Data { get; set; }
    }
}

namespace Ixralia.Model.TO.Response.Role
{
    /// <summary>历史项目账号应得的项目角色</summary>
    public class AccountRoleResponse
    {
        public string UserId { get; set; }
        public string StudyId { get; set; }
        public string RoleId { get; set; }
    }
}
