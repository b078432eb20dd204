/*
 * Data shapes for the report approval flow. Categories group templates, a template has ordered
 * nodes, and each node has ordered approvers. A submission produces a flow with its own nodes,
 * approvers and log entries. All links are string ids such as CategoryId, TemplateId, NodeId,
 * FlowId and ReportId, and each status is a plain int whose meaning comes from the enum named in
 * that field's comment. FlowRemindVO holds per-study reminder settings.
 */
using System;

namespace Ixralia.Model.VO.Flow
{
    /// <summary>报告流程短信提醒配置</summary>
    public class FlowRemindVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string CategoryId { get; set; }
        public bool IsRemind { get; set; }
        /// <summary>待审批多少天后提醒</summary>
        public int RemindDays { get; set; }
        public string Content { get; set; }
    }

    /// <summary>流程频道</summary>
    public class FlowCategoryVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
        /// <summary>
        /// A flag rather than a removal: the category object keeps its Id, so CategoryId values
        /// held by templates and flows can still match it.
        /// </summary>
        public bool IsDeleted { get; set; }
    }

    /// <summary>流程模板</summary>
    public class FlowConfigVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string CategoryId { get; set; }
        public string Name { get; set; }
        /// <summary>自动送审</summary>
        public bool IsAuto { get; set; }
        /// <summary>分中心审批</summary>
        public int FlowDivide { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>保存后的流程模板</summary>
    public class FlowConfigReturnVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>流程模板节点</summary>
    public class FlowConfigNodeVO
    {
        public string Id { get; set; }
        public string TemplateId { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
        public string CreateUserId { get; set; }
    }

    /// <summary>流程模板节点审批人</summary>
    public class FlowConfigNodeUserVO
    {
        public string Id { get; set; }
        public string NodeId { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Orders approvers within one NodeId. FlowNodeUserVO has no such field, so approver order
        /// inside a running flow node is not carried by that type.
        /// </summary>
        public int SortIndex { get; set; }
    }

    /// <summary>一次送审的流程</summary>
    public class FlowVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        /// <summary>送审的数据（报告）Id</summary>
        public string ReportId { get; set; }
        public string TemplateId { get; set; }
        public string CategoryId { get; set; }
        public string Name { get; set; }
        /// <summary>FlowStatus</summary>
        public int Status { get; set; }
        public string CurrentNodeId { get; set; }
        public string CreateUserId { get; set; }
        public string CreateUserName { get; set; }
        /// <summary>
        /// Non-nullable, unlike the DateTime? fields elsewhere, so an unset value is
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime CreateTime { get; set; }
    }

    /// <summary>流程节点</summary>
    public class FlowNodeVO
    {
        public string Id { get; set; }
        public string FlowId { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
        /// <summary>FlowNodeStatus</summary>
        public int Status { get; set; }
    }

    /// <summary>流程节点审批人</summary>
    public class FlowNodeUserVO
    {
        public string Id { get; set; }
        public string FlowId { get; set; }
        /// <summary>
        /// Carries FlowId as well as NodeId, so the approvers of a whole flow can be picked out by
        /// FlowId alone.
        /// </summary>
        public string NodeId { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>FlowNodeUserStatus</summary>
        public int Status { get; set; }
        public string Describe { get; set; }
        public string File { get; set; }
        public DateTime? UpdateTime { get; set; }
    }

    /// <summary>用户的一步审批及其流程、节点</summary>
    public class FlowCombinVO
    {
        /// <summary>
        /// Flattens a flow, one of its nodes and one approver step into a single row. FlowStatus
        /// holds the flow's status, while Status holds the user's own step, and each follows a
        /// different enum, as their comments say.
        /// </summary>
        public string FlowId { get; set; }
        public string ReportId { get; set; }
        public string FlowName { get; set; }
        public int FlowStatus { get; set; }
        public string CategoryId { get; set; }
        public string CreateUserName { get; set; }
        public DateTime CreateTime { get; set; }
        public string NodeId { get; set; }
        public string NodeName { get; set; }
        public string NodeUserId { get; set; }
        /// <summary>FlowNodeUserStatus of the user's step</summary>
        public int Status { get; set; }
    }

    /// <summary>流程日志</summary>
    public class FlowLogVO
    {
        public string Id { get; set; }
        public string FlowId { get; set; }
        public string ReportId { get; set; }
        public string NodeId { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>Submit, Pass, PassNode, End, Reject, Cancel, Transfer, AddNode, FlowPass</summary>
        public string Action { get; set; }
        public string Describe { get; set; }
        public string File { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
