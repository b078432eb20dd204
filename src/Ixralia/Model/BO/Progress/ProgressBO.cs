/*
 * Holds the business-object shapes for progress work: nodes, templates, role links, reminders,
 * study status changes, settings, chart saves, events, switches and debug logs. Every type here
 * derives from BaseBO and none carries logic, so any behaviour lives in the code that fills and
 * reads them. The types are spread over three namespaces, Ixralia.Model.BO,
 * Ixralia.Model.BO.Progress and Ixralia.Model.BO.SysMgr. A using directive must therefore name the
 * type's namespace, not its folder.
 */
using System.Collections.Generic;
using Ixralia.Model.Enum;
using Ixralia.Model.VO.Progress;

namespace Ixralia.Model.BO
{
    /// <summary>进度节点</summary>
    public class ProgressBO : BaseBO
    {
        public string ProgressTemplateId { get; set; }
        public string ParentId { get; set; }
        public string MainId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Left unset, this holds default(ProgressStage), which is 0 and matches none of the named
        /// stages 10, 20 or 30.
        /// </summary>
        public ProgressStage Stage { get; set; }
        public string Flag { get; set; }
        public int Days { get; set; }
        public bool IsDynamic { get; set; }
        public int SortIndex { get; set; }
        public string NodeType { get; set; }
        public string ChildId { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        /// <summary>模板的节点（不属于项目）</summary>
        public bool IsTemplate { get; set; }
        /// <summary>运行操作的备注</summary>
        public string Remark { get; set; }
    }
}

namespace Ixralia.Model.BO.Progress
{
    public class ProgressRoleSaveBO : BaseBO
    {
        public string RoleId { get; set; }
        /// <summary>
        /// All the progress ids for the role travel in this one string rather than a list, so the
        /// code that joins them and the code that splits them must use the same separator.
        /// </summary>
        public string ProgressIds { get; set; }
    }

    public class ProgressRemindBO : BaseBO
    {
        public string ProgressTemplateId { get; set; }
        public ProgressStage Stage { get; set; }
        public string ProgressId { get; set; }
        public string Name { get; set; }
        public int Days { get; set; }
        public string Content { get; set; }
    }

    public class StudyStatusBO : BaseBO
    {
        /// <summary>
        /// Declares the same members as StudyStatusLogBo further down, but the two are separate
        /// types, so a change to one does not carry over to the other.
        /// </summary>
        public StudyStatus Status { get; set; }
        public string Remark { get; set; }
    }

    public class ProgressConfigSaveBO : BaseBO
    {
        public string ProgressId { get; set; }
        public string Flag { get; set; }
        public string Value { get; set; }
    }

    public class SaveProgressChartDataBO : BaseBO
    {
        /// <summary>
        /// Starts as an empty list, so a new instance can be enumerated without a null check unless
        /// null is assigned.
        /// </summary>
        public List<ProgressChartNodeVO> NodeInfo { get; set; } = new List<ProgressChartNodeVO>();
    }

    public class ProgressEventBO : BaseBO
    {
        public string ProgressId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Nullable, so an event may have no date; readers must handle null.
        /// </summary>
        public System.DateTime? EventDate { get; set; }
        public string Remark { get; set; }
    }

    public class ProgressStatusItemBO : BaseBO
    {
        /// <summary>
        /// A plain int here, while ProgressStatusItem.Status in the request types is typed as
        /// ProgressStatus; nothing limits the range, so any int is accepted and moving between the
        /// two needs a cast.
        /// </summary>
        public int Status { get; set; }
    }

    public class ProgressTemplateBO : BaseBO
    {
        public string Name { get; set; }
        public ProgressStage Stage { get; set; }
        public string Remark { get; set; }
        public string CreateUserId { get; set; }
    }

    /// <summary>动态节点 ProgressId 针对数据 DataId 的子项目</summary>
    public class CheckAndInitSubProgressBO : BaseBO
    {
        public string ProgressId { get; set; }
        public string DataId { get; set; }
        public string Name { get; set; }
    }

    public class StudyStatusLogBo : BaseBO
    {
        public StudyStatus Status { get; set; }
        public string Remark { get; set; }
    }
}

namespace Ixralia.Model.BO.SysMgr
{
    public class ProgressSwitchBO : BaseBO
    {
        public bool IsDebug { get; set; }
        public bool IsRemind { get; set; }
        public bool IsTask { get; set; }
    }

    public class ProgressDebugLogBO : BaseBO
    {
        public string ProgressId { get; set; }
        public string ProgressName { get; set; }
        public string UserId { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// Starts empty, so log items can be added straight away.
        /// </summary>
        public List<ProgressDebugLogItemVO> Items { get; set; } = new List<ProgressDebugLogItemVO>();
    }
}
