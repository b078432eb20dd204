/*
 * Request shapes for progress roles, reminders, study status and stage, progress settings, nodes,
 * chart saves, events, status batches, navigation, run operations, templates, switches, debug
 * logs, copies and sub-progress setup. Many are empty subclasses of a VO, so they accept exactly
 * that VO's members. The ProgressStage fields here are not nullable and ProgressStage has no
 * member at 0, so a request that omits Stage carries 0.
 */
using System.Collections.Generic;
using Ixralia.Model.BO;
using Ixralia.Model.Enum;
using Ixralia.Model.VO.Progress;
using Ixralia.Model.VO.Role;

namespace Ixralia.Model.TO.Request.Progress
{
    public class ProgressRoleRequest : ProgressRoleVO { }

    public class ProgressRemindRequest : ProgressRemindVO { }

    public class ProgressRemindListRequest
    {
        public bool IsTemplate { get; set; }
        public string StudyId { get; set; }
        public string ProgressTemplateId { get; set; }
        public ProgressStage Stage { get; set; }
    }

    public class StudyStatusRequest
    {
        public string StudyId { get; set; }
        public StudyStatus Status { get; set; }
        public string Remark { get; set; }
    }

    public class ProgressConfigSaveRequest : ProgressConfigVO { }

    public class ProgressRequest : ProgressVO
    {
        public bool IsTemplate { get; set; }
        /// <summary>
        /// Null unless sent; if it is handed to PageUtil.Page it must not be null, because Page
        /// sets page.RowCount. In Page, PageSize 10 with PageIndex 3 skips 20 items and takes 10,
        /// PageIndex 0 counts as page 1, and PageSize 0 returns the whole list.
        /// </summary>
        public PageInfo PageInfo { get; set; }
    }

    public class SaveProgressChartDataRequest
    {
        public List<ProgressChartNodeVO> NodeInfo { get; set; } = new List<ProgressChartNodeVO>();
    }

    public class StudyStageRequest
    {
        public string StudyId { get; set; }
        public ProgressStage Stage { get; set; }
    }

    public class ProgressEventRequest : ProgressEventVO { }

    public class ProgressStatusItem
    {
        public string ProgressId { get; set; }
        /// <summary>
        /// Typed as ProgressStatus, whereas ProgressStatusItemBO.Status is a plain int, so moving a
        /// value between them needs a cast.
        /// </summary>
        public ProgressStatus Status { get; set; }
    }

    public class ProgressStatusSaveRequest
    {
        /// <summary>
        /// Starts empty, so a batch with no items is empty rather than null.
        /// </summary>
        public List<ProgressStatusItem> StatusList { get; set; } = new List<ProgressStatusItem>();
    }

    public class ProgressNavRequest
    {
        public string StudyId { get; set; }
        public ProgressStage Stage { get; set; }
        public string MainId { get; set; }
    }

    public class ProgressRecordRequest
    {
        public string ProgressId { get; set; }
    }

    /// <summary>运行操作：Id 为节点Id</summary>
    public class ProgressBaseRequest
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string Remark { get; set; }
    }

    public class ProgressTemplateRequest : ProgressTemplateVO { }

    public class ProgressAddStudyEthicRequest
    {
        public string StudyId { get; set; }
        public ProgressStage Stage { get; set; }
    }

    public class ProgressSwitchRequest : ProgressSwitchVO { }

    public class ProgressDebugLogRequest : ProgressDebugLogVO
    {
        public string Keyword { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public List<ProgressDebugLogItemVO> Items { get; set; } = new List<ProgressDebugLogItemVO>();
    }

    public class ProgressCopyRequest
    {
        public string ProgressId { get; set; }
    }

    public class ProgressTemplateCopyRequest
    {
        public string TemplateId { get; set; }
    }

    public class CheckAndInitSubProgressRequest
    {
        public string StudyId { get; set; }
        public string ProgressId { get; set; }
        public string DataId { get; set; }
        public string Name { get; set; }
    }
}
