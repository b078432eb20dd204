/*
 * Business objects for ethics review: review templates with nodes and operations, progress through
 * a review flow, meetings with their members, agenda items and votes, and sign-in. Most classes
 * derive from BaseBO, and for several of them the inherited Id stands for a related object, a flow
 * node or a meeting, as their summaries state. MeetingUserBO and MeetingEthicBO carry no BaseBO
 * fields and appear only as list elements of the meeting classes. MeetingSearchBO stores its
 * PageIndex and PageSize into the inherited PageInfo rather than into fields of its own.
 */
using System;
using System.Collections.Generic;
using Ixralia.Model.BO.EntityExt;

namespace Ixralia.Model.BO
{
    public class EthicConfigBO : BaseBO
    {
        public string Name { get; set; }
        public bool IsOpen { get; set; }
        public string Remark { get; set; }
        public DateTime? CreateTime { get; set; }
    }

    public class EthicConfigNodeBO : BaseBO
    {
        public string EthicConfigId { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
        public bool IsMeeting { get; set; }
        public string Remark { get; set; }
    }

    public class EthicConfigOperateBO : BaseBO
    {
        public string EthicConfigNodeId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Links an operation to the node it leads to.
        /// </summary>
        public string NextNodeId { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>
    /// Declares nothing beyond BaseBO.
    /// </summary>
    public class EthicFlowNodeBO : BaseBO { }

    /// <summary>退回：Id 为当前流程节点</summary>
    public class EthicFlowPrevNodeBO : BaseBO
    {
        public string Remark { get; set; }
    }

    /// <summary>提交：Id 为当前流程节点，NextNodeId 为去往的模板节点</summary>
    public class EthicFlowNextNodeBO : EthicFlowPrevNodeBO
    {
        /// <summary>
        /// Inherits Remark from EthicFlowPrevNodeBO, so a submit carries the same remark field as a
        /// return.
        /// </summary>
        public string NextNodeId { get; set; }
    }

    public class EthicProgressBO : BaseBO
    {
        public string EthicFlowId { get; set; }
        public string EthicConfigId { get; set; }
        public string Name { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? PassDate { get; set; }
        public DateTime? SuperviseDate { get; set; }
        public string Remark { get; set; }
    }

    public class EthicMeetingBO : BaseBO
    {
        public string EthicFlowNodeId { get; set; }
        public string MeetingType { get; set; }
        public string Content { get; set; }
    }

    public class StudyEthicListBO : BaseBO { }

    public class EthicFinishBO : BaseBO
    {
        public string EthicProgressId { get; set; }
        public string EthicFlowNodeId { get; set; }
        public string Decision { get; set; }
        public string Opinion { get; set; }
    }

    public class MeetingBO : BaseBO
    {
        public string Name { get; set; }
        public DateTime? MeetingTime { get; set; }
        public string Address { get; set; }
        public int Status { get; set; }
        public string Remark { get; set; }
        /// <summary>报告类别</summary>
        public string ReportApi { get; set; }
        /// <summary>
        /// These lists are not initialized, so both are null unless the caller sets them.
        /// </summary>
        public List<MeetingUserBO> UserList { get; set; }
        public List<MeetingEthicBO> EthicList { get; set; }
    }

    /// <summary>Id 为会议</summary>
    public class SaveMeetingUserBO : BaseBO
    {
        public List<MeetingUserBO> UserList { get; set; }
    }

    /// <summary>Id 为会议</summary>
    public class SaveMeetingEthicBO : BaseBO
    {
        public List<MeetingEthicBO> EthicList { get; set; }
    }

    public class MeetingEthicVoteBO : BaseBO
    {
        public string MeetingId { get; set; }
        public string EthicId { get; set; }
        public int Result { get; set; }
        public string Comment { get; set; }
    }
}

namespace Ixralia.Model.BO.EntityExt
{
    /// <summary>
    /// A plain list element with no BaseBO fields. IsHost marks the host among a meeting's users.
    /// </summary>
    public class MeetingUserBO
    {
        public string UserId { get; set; }
        public bool IsHost { get; set; }
    }

    /// <summary>
    /// One agenda entry of a meeting: the ethic item and its flow node, plus the meeting record's
    /// text fields.
    /// </summary>
    public class MeetingEthicBO
    {
        public string EthicId { get; set; }
        public string EthicFlowNodeId { get; set; }
        public int Mode { get; set; }
        public string Presiding { get; set; }
        public string Consultant { get; set; }
        public string VoteCode { get; set; }
        public string Answers { get; set; }
        public string Discuss { get; set; }
        public string Report { get; set; }
        public string ReviewDecisions { get; set; }
        public string Voting { get; set; }
        public string ReporterName { get; set; }
    }
}

namespace Ixralia.Model.BO.Util
{
    /// <summary>签到：Id 为会议，UserId 为空时为本人</summary>
    public class SigninMeetingBO : BaseBO
    {
        public string UserId { get; set; }
    }

    public class SigninMeetingMultipleBO : BaseBO
    {
        /// <summary>
        /// Several user ids at once, in place of the single UserId of SigninMeetingBO.
        /// </summary>
        public List<string> UserIds { get; set; }
    }
}

namespace Ixralia.Model.QO.Sys
{
    /// <summary>某专家参加的会议</summary>
    public class MeetingSearchBO : BO.BaseBO
    {
        public string UserId { get; set; }
        /// <summary>The request's paging, kept in PageInfo</summary>
        public int PageIndex { get => PageInfo.PageIndex; set => PageInfo.PageIndex = value; }
        /// <summary>
        /// Forwards to PageInfo, like PageIndex, so a request that binds these two fills the paging
        /// that BaseBO already carries. For example, setting PageSize to 20 makes PageInfo.PageSize
        /// 20. BaseBO creates PageInfo, so this never meets null unless PageInfo is replaced with
        /// null.
        /// </summary>
        public int PageSize { get => PageInfo.PageSize; set => PageInfo.PageSize = value; }
    }
}

namespace Ixralia.Model.IMPORT
{
    public class MeetingStatusBO : BO.BaseBO
    {
        public int Status { get; set; }
    }
}
