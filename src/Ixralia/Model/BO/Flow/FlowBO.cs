/*
 * Business objects for approval flows: categories, flow configurations with their template nodes
 * and node users, and the running flow of a report with its node users. The running-flow objects
 * cover saving, cancelling, rejecting, transferring and status updates. Every class derives from
 * BaseBO, so each carries Id, StudyId, caller context and PageInfo. A running flow is found by
 * ReportId, while configuration objects link by CategoryId, TemplateId and NodeId.
 */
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

    /// <summary>
    /// Keyword, PageIndex and PageSize here are properties of their own and are not tied to the
    /// inherited PageInfo, so filling one set leaves the other unchanged.
    /// </summary>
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

    public class FlowConfigNodeUserListBO : BaseBO
    {
        public string NodeId { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is never null on a new object. The same holds for
        /// FlowNodeUserListBO.BoList.
        /// </summary>
        public List<FlowConfigNodeUserBO> BoList { get; set; } = new List<FlowConfigNodeUserBO>();
    }

    public class FlowNodeUserBO : BaseBO
    {
        public string ReportId { get; set; }
        public string NodeId { get; set; }
        public string NodeName { get; set; }
        public int SortIndex { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public int Status { get; set; }
        public string Describe { get; set; }
        public string File { get; set; }
        public string FlowUserId { get; set; }
    }

    public class FlowNodeUserListBO : BaseBO
    {
        public string NodeId { get; set; }
        public List<FlowNodeUserBO> BoList { get; set; } = new List<FlowNodeUserBO>();
    }

    public class FlowSaveBO : BaseBO
    {
        public string ReportId { get; set; }
        public string TemplateId { get; set; }
        public string CategoryId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Not initialized, so it is null unless the caller sets it, unlike the BoList lists above.
        /// </summary>
        public List<FlowNodeUserBO> FlowNodeUserList { get; set; }
    }

    public class FlowCancelBO : BaseBO
    {
        public string ReportId { get; set; }
        public string Describe { get; set; }
    }

    /// <summary>
    /// Carries every field of a node user, plus RejectNodeId.
    /// </summary>
    public class FlowNodeUserRejectBO : FlowNodeUserBO
    {
        public string RejectNodeId { get; set; }
    }

    public class FlowListByUserIdBO : BaseBO
    {
        public string CategoryId { get; set; }
        /// <summary>
        /// An int, unlike the FlowStatus enum that UpdateFlowStatusBO uses for its status.
        /// </summary>
        public int NodeStatus { get; set; }
    }

    public class UpdateFlowStatusBO : BaseBO
    {
        public string ReportId { get; set; }
        /// <summary>
        /// Typed by the FlowStatus enum. The file fields beside it are plain strings.
        /// </summary>
        public FlowStatus Status { get; set; }
        public string Describe { get; set; }
        public string File { get; set; }
        public string FTimeStamp { get; set; }
    }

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

    public class FlowTransferBO : BaseBO
    {
        public string ReportId { get; set; }
        /// <summary>
        /// The node user being handed over, followed by the user who takes it, given by id and
        /// name.
        /// </summary>
        public string NodeUserId { get; set; }
        public string ToUserId { get; set; }
        public string ToUserName { get; set; }
        public string Describe { get; set; }
    }
}
