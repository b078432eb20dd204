/*
 * Status enums for a flow, for its nodes and for each node's approvers, all with explicit numbers.
 * Each has a member at 0, so an unset value reads as None, BeginFlow or None respectively.
 */
namespace Ixralia.Model.Enum
{
    /// <summary>流程状态</summary>
    public enum FlowStatus
    {
        None = 0,
        /// <summary>审批中</summary>
        Running = 1,
        Pass = 2,
        Reject = 3,
        /// <summary>已撤回</summary>
        Cancel = 4
    }

    /// <summary>流程节点状态</summary>
    public enum FlowNodeStatus
    {
        /// <summary>未开始</summary>
        BeginFlow = 0,
        Processing = 1,
        Pass = 2
    }

    /// <summary>节点审批人状态</summary>
    public enum FlowNodeUserStatus
    {
        /// <summary>未轮到</summary>
        None = 0,
        /// <summary>待审批</summary>
        Pending = 1,
        Pass = 2,
        Reject = 3,
        /// <summary>已转给他人</summary>
        Transfer = 4
    }
}
