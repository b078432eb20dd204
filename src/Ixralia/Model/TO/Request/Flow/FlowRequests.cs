/*
 * Request shapes for flow configuration, for submitting a report to approval, and for the approver
 * actions: pass, reject, cancel, transfer and adding a node. Pass, pass-back and reject share
 * FlowPassRequest, so each carries ReportId, NodeId, Describe and File, and reject adds
 * RejectNodeId. The batch and add-node requests start with empty user lists, while
 * FlowSubmitRequest.FlowNodeUserList starts as null.
 */
using System.Collections.Generic;
using Ixralia.Model.VO.Flow;

namespace Ixralia.Model.TO.Request.Flow
{
    public class FlowRemindRequest : FlowRemindVO { }

    public class FlowCategoryRequest : FlowCategoryVO { }

    public class FlowConfigRequest : FlowConfigVO { }

    public class FlowConifgListRequest : ListRequest
    {
        public string CategoryId { get; set; }
    }

    public class FlowConfigNodeRequest : FlowConfigNodeVO { }

    public class FlowConfigNodeUserBatchRequest
    {
        public string NodeId { get; set; }
        /// <summary>
        /// Starts empty, so the batch can be read without a null check.
        /// </summary>
        public List<FlowConfigNodeUserVO> NodeUserList { get; set; } = new List<FlowConfigNodeUserVO>();
    }

    public class FlowNodeUserBatchRequest
    {
        public string NodeId { get; set; }
        public List<FlowNodeUserVO> NodeUserList { get; set; } = new List<FlowNodeUserVO>();
    }

    /// <summary>送审的一位审批人：节点名、节点顺序（同顺序为同一节点）与用户</summary>
    public class FlowNodeUserRequest
    {
        public string NodeName { get; set; }
        public int SortIndex { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>送审；不给审批人时按模板的节点与审批人</summary>
    public class FlowSubmitRequest
    {
        public string ReportId { get; set; }
        public string TemplateId { get; set; }
        public string CategoryId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Has no initializer, so an instance built without approvers holds null here, unlike the
        /// empty list that FlowNodeAddRequest starts with.
        /// </summary>
        public List<FlowNodeUserRequest> FlowNodeUserList { get; set; }
    }

    public class FlowCancelRequest
    {
        public string ReportId { get; set; }
        public string Describe { get; set; }
    }

    /// <summary>当前用户在报告（或节点）中的待审批一步</summary>
    public class FlowPassRequest
    {
        public string ReportId { get; set; }
        public string NodeId { get; set; }
        public string Describe { get; set; }
        public string File { get; set; }
    }

    /// <summary>整个节点通过</summary>
    public class FlowPassBackRequest : FlowPassRequest { }

    /// <summary>
    /// Inherits every member of FlowPassRequest, so a reject names the report and node the same way
    /// a pass does.
    /// </summary>
    public class FlowNodeUserRejectRequest : FlowPassRequest
    {
        /// <summary>驳回到的节点；为空则驳回给送审人</summary>
        public string RejectNodeId { get; set; }
    }

    public class FlowCategorySearchRequest : ListRequest
    {
        public string CategoryId { get; set; }
        /// <summary>FlowNodeUserStatus: 1 待审批, 2 已通过 ...</summary>
        public int ProcessingStatus { get; set; }
    }

    public class FlowNodeAddRequest
    {
        public string ReportId { get; set; }
        public string Name { get; set; }
        public List<FlowNodeUserRequest> FlowNodeUserList { get; set; } = new List<FlowNodeUserRequest>();
    }

    public class FlowTransferRequest
    {
        public string ReportId { get; set; }
        public string NodeUserId { get; set; }
        public string ToUserId { get; set; }
        /// <summary>
        /// ToUserId and ToUserName both travel with the request, so the new approver's name is
        /// taken as the caller sends it.
        /// </summary>
        public string ToUserName { get; set; }
        public string Describe { get; set; }
    }
}
