/*
 * Request shapes for ethics configuration, the ethics flow, ethics progress and meetings. Several
 * are empty subclasses of a VO or DO type, so they accept exactly that type's members. In the
 * meeting requests, Id is the meeting, and the user or ethics list beside it names the members to
 * save or sign in.
 */
using System.Collections.Generic;
using Ixralia.Model.DO.Meeting;
using Ixralia.Model.VO.Ethic;

namespace Ixralia.Model.TO.Request
{
    public class EthicConfigRequest : EthicConfigVO { }

    public class EthicConfigNodeRequest : EthicConfigNodeVO { }

    public class EthicConfigOperateRequest : EthicConfigOperateVO { }

    public class GetConfigNodeListRequest : ListRequest
    {
        public string EthicConfigId { get; set; }
    }

    public class GetConfigOperateListRequest : ListRequest
    {
        public string EthicConfigNodeId { get; set; }
    }

    /// <summary>退回：Id 为当前流程节点</summary>
    public class EthicFlowPrevNodeRequest
    {
        public string Id { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>提交：Id 为当前流程节点，NextNodeId 为去往的模板节点</summary>
    public class EthicFlowNextNodeRequest : EthicFlowPrevNodeRequest
    {
        /// <summary>
        /// Inherits Id and Remark from EthicFlowPrevNodeRequest, so a submit carries the same
        /// fields as a return, plus the target template node.
        /// </summary>
        public string NextNodeId { get; set; }
    }

    public class EthicProgressRequest : EthicProgressVO { }

    public class EthicMeetingSaveReques : EthicMeetingInfo { }

    public class StudyEthicListRequest : ListRequest
    {
        public string StudyId { get; set; }
    }

    public class EthicFinishReques : EthicFinishVO { }

    public class MeetingRequest : MeetingVO { }

    /// <summary>Id 为会议</summary>
    public class SaveMeetingUserRequest
    {
        public string Id { get; set; }
        public List<MeetingUser> UserList { get; set; }
    }

    /// <summary>Id 为会议</summary>
    public class SaveMeetingEthicRequest
    {
        public string Id { get; set; }
        public List<MeetingEthicVO> EthicList { get; set; }
    }

    public class MeetingStatusRequest
    {
        public string Id { get; set; }
        /// <summary>
        /// A plain int; no enum or range is tied to it here, so any int is accepted.
        /// </summary>
        public int Status { get; set; }
    }

    public class MeetingEthicVoteRequest : EthicMeetingVoteVO { }

    public class MeetingSearchRequest : ListRequest
    {
        public string UserId { get; set; }
    }

    /// <summary>Id 为会议</summary>
    public class SigninMeetingRequest
    {
        public string Id { get; set; }
        public string UserId { get; set; }
    }

    /// <summary>Id 为会议</summary>
    public class SigninMeetingMultipleRequest
    {
        public string Id { get; set; }
        /// <summary>
        /// Null unless sent, as are UserList and EthicList above.
        /// </summary>
        public List<string> UserIds { get; set; }
    }
}
