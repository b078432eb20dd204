/*
 * Data shapes for study progress tracking. They cover template and study nodes with their chart
 * layout, running state per node, and the tree, history, records, events, reminders, configuration
 * and switches built around them, plus dynamic sub-projects, study status logs and file
 * categories. Nodes link by string ids: ParentId for hierarchy, ChildId as a comma-separated list
 * of following nodes, and MainId for the sub-project. ProgressInfoVO extends ProgressPavedVO,
 * which extends ProgressVO, so one object carries layout, status and dates together. Stage and
 * status fields use the ProgressStage, ProgressStatus and StudyStatus enums.
 */
using System;
using System.Collections.Generic;
using Ixralia.Model.Enum;

namespace Ixralia.Model.VO.Progress
{
    /// <summary>进度节点（StudyId 为空时属于模板）</summary>
    public class ProgressVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string ProgressTemplateId { get; set; }
        public string ParentId { get; set; }
        /// <summary>所属子项目（DynamicProgress）Id，主流程为空</summary>
        public string MainId { get; set; }
        public string Name { get; set; }
        public ProgressStage Stage { get; set; }
        /// <summary>小旗子</summary>
        public string Flag { get; set; }
        /// <summary>计划天数</summary>
        public int Days { get; set; }
        public bool IsDynamic { get; set; }
        public int SortIndex { get; set; }
        public string NodeType { get; set; }
        /// <summary>后续节点Id，逗号分隔</summary>
        public string ChildId { get; set; }
        /// <summary>
        /// Position and size of the node on the chart, the same four values ProgressChartNodeVO
        /// carries for the designer.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    /// <summary>泳道列表项</summary>
    public class ProgressPavedVO : ProgressVO
    {
        public ProgressStatus Status { get; set; }
        /// <summary>
        /// Nullable, so a node without a due date carries null rather than a placeholder date.
        /// </summary>
        public DateTime? DueDate { get; set; }
    }

    /// <summary>流程设计器节点</summary>
    public class ProgressChartNodeVO
    {
        /// <summary>
        /// Names the node NodeId rather than Id and holds the same layout fields as ProgressVO, so
        /// moving between the two types maps NodeId to Id.
        /// </summary>
        public string NodeId { get; set; }
        public string Name { get; set; }
        public string NodeType { get; set; }
        public string ChildId { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    /// <summary>计算后的流程图节点</summary>
    public class FlowChartNodeVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public ProgressStage Stage { get; set; }
        public string ProgressId { get; set; }
        public string Name { get; set; }
        /// <summary>第几步，从1起</summary>
        public int Step { get; set; }
        public int SortIndex { get; set; }
        public string PrevIds { get; set; }
        public string NextIds { get; set; }
    }

    /// <summary>运行状态（一节点一行，Id 即节点Id）</summary>
    public class ProgressRunningVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public ProgressStatus Status { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? FinishTime { get; set; }
    }

    /// <summary>节点运行信息</summary>
    public class ProgressInfoVO : ProgressPavedVO
    {
        public DateTime? StartTime { get; set; }
        public DateTime? FinishTime { get; set; }
        /// <summary>当前角色是否为责任者</summary>
        public bool IsResponsible { get; set; }
    }

    /// <summary>运行树</summary>
    public class ProgressRunningTreeVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public ProgressStatus Status { get; set; }
        public bool IsResponsible { get; set; }
        /// <summary>
        /// Starts empty, so a leaf in the running tree has Count zero and needs no null check.
        /// </summary>
        public List<ProgressRunningTreeVO> Children { get; set; } = new List<ProgressRunningTreeVO>();
    }

    /// <summary>运行历史</summary>
    public class ProgressRunningHistoryVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string ProgressId { get; set; }
        /// <summary>Next, Prev, Revoke</summary>
        public string Action { get; set; }
        /// <summary>
        /// Together, FromStatus and ToStatus record one status transition. Both are enums, so an
        /// unset value is 0 of ProgressStatus.
        /// </summary>
        public ProgressStatus FromStatus { get; set; }
        public ProgressStatus ToStatus { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// Non-nullable, so an unset time is DateTime.MinValue.
        /// </summary>
        public DateTime CreateTime { get; set; }
    }

    /// <summary>过程记录（节点完成时写入）</summary>
    public class ProgressRecordVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string ProgressId { get; set; }
        public string Content { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class ProgressTemplateVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public ProgressStage Stage { get; set; }
        public string Remark { get; set; }
        public string CreateUserId { get; set; }
    }

    public class ProgressEventVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string ProgressId { get; set; }
        public string Name { get; set; }
        public DateTime? EventDate { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>甘特图提醒：节点到期前 Days 天提醒</summary>
    public class ProgressRemindVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string ProgressTemplateId { get; set; }
        public ProgressStage Stage { get; set; }
        public string ProgressId { get; set; }
        public string Name { get; set; }
        public int Days { get; set; }
        public string Content { get; set; }
    }

    /// <summary>工作流配置项</summary>
    public class ProgressConfigVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string ProgressId { get; set; }
        public string Flag { get; set; }
        public string Value { get; set; }
    }

    /// <summary>项目开关（一项目一行，Id 即项目Id）</summary>
    public class ProgressSwitchVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public bool IsDebug { get; set; }
        public bool IsRemind { get; set; }
        public bool IsTask { get; set; }
    }

    public class ProgressDebugLogVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string ProgressId { get; set; }
        public string ProgressName { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string Content { get; set; }
        public string ItemIds { get; set; }
        public DateTime? CreateTime { get; set; }
    }

    public class ProgressDebugLogItemVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ProgressFilterItemVO
    {
        public string ProgressId { get; set; }
        public string ProgressName { get; set; }
        public int Count { get; set; }
    }

    /// <summary>检视频率：每个项目的节点完成情况</summary>
    public class ProgessCountViewListVO
    {
        public string StudyId { get; set; }
        public string StudyName { get; set; }
        /// <summary>
        /// Running, Done and Overdue are separate counts; nothing here makes them add up to Total.
        /// </summary>
        public int Total { get; set; }
        public int Running { get; set; }
        public int Done { get; set; }
        public int Overdue { get; set; }
    }

    /// <summary>阶段的伦理节点</summary>
    public class ProgressAddStudyEthic
    {
        public string StudyId { get; set; }
        public ProgressStage Stage { get; set; }
        public string ProgressId { get; set; }
        public string Name { get; set; }
        public bool IsNew { get; set; }
    }

    /// <summary>动态子项目</summary>
    public class DynamicProgressVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string DynamicId { get; set; }
        public string DataId { get; set; }
        public string Name { get; set; }
        public DateTime? CreateTime { get; set; }
    }

    public class SubProgressVO : DynamicProgressVO
    {
        public bool IsNew { get; set; }
        /// <summary>
        /// Starts empty, so a sub-project can collect its ProgressVO nodes without first creating
        /// the list.
        /// </summary>
        public List<ProgressVO> Nodes { get; set; } = new List<ProgressVO>();
    }

    public class StudyStatusLogVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        /// <summary>
        /// A StudyStatus enum value; an unset log holds 0 of that enum.
        /// </summary>
        public StudyStatus Status { get; set; }
        public string Remark { get; set; }
        public string UserId { get; set; }
        public DateTime? CreateTime { get; set; }
    }

    /// <summary>项目文件分类（Alfresco 文件夹）</summary>
    public class StudyFileCategoryVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string ProgressId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Identifies the Alfresco folder; it is separate from this category's own Id.
        /// </summary>
        public string NodeId { get; set; }
    }
}
