using System.Collections.Generic;
using Ixralia.Model.Enum;

namespace Ixralia.Model.BO.Flow
{
    public class FlowRemindBO : BaseBO
    {
        public string CategoryId { get; set; }
        public bool IsRemind { get; set; }
        public int RemindDays { get; set; }
        public string Content { get; set; }
    }

    public class FlowCategoryBO : BaseBO
    {
        public string Name { get; set; }
        public int SortIndex { get; set; }
    }

    public class FlowConfigBO : BaseBO
    {
        public string CategoryId { get; set; }
        public string Name { get; set; }
        public bool IsAuto { get; set; }
        public int FlowDivide { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>流程模板列表查询</summary>
    public class FlowConfigListBO : FlowConfigBO
    {
        public string Keyword { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }

    public class FlowConfigNodeBO : BaseBO
    {
        public string TemplateId { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
        public string CreateUserId { get; set; }
    }

    public class FlowConfigNodeUserBO : BaseBO
    {
        public string NodeId { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>模板节点的全部审批人</summary>
    public class FlowConfigNodeUserListBO : BaseBO
    {
        public string NodeId { get; set; }
        public List<FlowConfigNodeUserBO> BoList { get; set; } = new List<FlowConfigNodeUserBO>();
    }

    /// <summary>节点审批人，或审批人的一步操作</summary>
    public class FlowNodeUserBO : BaseBO
    {
        public string ReportId { get; set; }
        public string NodeId { get; set; }
        /// <summary>送审时：节点名与节点顺序</summary>
        public string NodeName { get; set; }
        public int SortIndex { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public int Status { get; set; }
        public string Describe { get; set; }
        public string File { get; set; }
        /// <summary>操作的审批人</summary>
        public string FlowUserId { get; set; }
    }

    public class FlowNodeUserListBO : BaseBO
    {
        public string NodeId { get; set; }
        public List<FlowNodeUserBO> BoList { get; set; } = new List<FlowNodeUserBO>();
    }

    /// <summary>送审</summary>
    public class FlowSaveBO : BaseBO
    {
        public string ReportId { get; set; }
        public string TemplateId { get; set; }
        public string CategoryId { get; set; }
        public string Name { get; set; }
        public List<FlowNodeUserBO> FlowNodeUserList { get; set; }
    }

    public class FlowCancelBO : BaseBO
    {
        public string ReportId { get; set; }
        public string Describe { get; set; }
    }

    /// <summary>驳回到所选节点（为空则驳回给送审人）</summary>
    public class FlowNodeUserRejectBO : FlowNodeUserBO
    {
        public string RejectNodeId { get; set; }
    }

    public class FlowListByUserIdBO : BaseBO
    {
        public string CategoryId { get; set; }
        /// <summary>FlowNodeUserStatus of the caller's steps</summary>
        public int NodeStatus { get; set; }
    }

    public class UpdateFlowStatusBO : BaseBO
    {
        public string ReportId { get; set; }
        public FlowStatus Status { get; set; }
        public string Describe { get; set; }
        public string File { get; set; }
        public string FTimeStamp { get; set; }
    }

    /// <summary>加在当前节点之后的节点</summary>
    public class FlowNodeBO : BaseBO
    {
        public string ReportId { get; set; }
        public string Name { get; set; }
        public List<FlowNodeUserBO> FlowNodeUserList { get; set; }
    }

    public class FlowBO : BaseBO
    {
        public string ReportId { get; set; }
    }

    /// <summary>把待审批的一步转给他人</summary>
    public class FlowTransferBO : BaseBO
    {
        public string ReportId { get; set; }
        /// <summary>转移的审批人记录；为空则为当前用户在该报告中的待审批</summary>
        public string NodeUserId { get; set; }
        public string ToUserId { get; set; }
        public string ToUserName { get; set; }
        public string Describe { get; set; }
    }
}
