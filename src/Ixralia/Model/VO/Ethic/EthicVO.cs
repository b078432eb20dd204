/*
 * Data shapes for the ethics review workflow and its meetings: configuration templates with their
 * nodes and operations, flows created for a study, per-step flow nodes, progress rows, meeting
 * reviews and votes. The types link only by string ids. An EthicFlowNodeVO reaches its flow
 * through EthicFlowId and its configured step through EthicConfigNodeId, and an operation names
 * the configured node it leads to through NextNodeId. Status and vote fields are plain ints
 * holding the numbers of the EthicNodeStatus and VoteResult members, so the number is what
 * travels, not the member name. The report progress shape and the MeetingUser record used by
 * MeetingVO are declared here as well.
 */
using System;
using System.Collections.Generic;
using Ixralia.Model.DO;
using Ixralia.Model.DO.Meeting;

namespace Ixralia.Model.VO.Ethic
{
    /// <summary>伦理工作流模板</summary>
    public class EthicConfigVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>是否启用</summary>
        public bool IsOpen { get; set; }
        public string Remark { get; set; }
        public DateTime? CreateTime { get; set; }
    }

    public class EthicConfigNodeVO
    {
        public string Id { get; set; }
        public string EthicConfigId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Orders nodes within the same EthicConfigId; the class itself does not check that two
        /// nodes have different indexes.
        /// </summary>
        public int SortIndex { get; set; }
        /// <summary>节点需上伦理会</summary>
        public bool IsMeeting { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>节点操作项：去往 NextNodeId 节点</summary>
    public class EthicConfigOperateVO
    {
        public string Id { get; set; }
        public string EthicConfigNodeId { get; set; }
        public string Name { get; set; }
        public string NextNodeId { get; set; }
        public int SortIndex { get; set; }
    }

    /// <summary>流程节点（流程中的一步）</summary>
    public class EthicFlowNodeVO
    {
        public string Id { get; set; }
        public string EthicFlowId { get; set; }
        public string EthicConfigNodeId { get; set; }
        public string Name { get; set; }
        /// <summary>EthicNodeStatus</summary>
        public int Status { get; set; }
        public string PrevNodeId { get; set; }
        public string Remark { get; set; }
        public string UserId { get; set; }
        public DateTime? CreateTime { get; set; }
        public DateTime? FinishTime { get; set; }
    }

    public class FlowNodesListVO
    {
        /// <summary>
        /// Groups one flow with its run-time nodes and the template nodes of its configuration. A
        /// caller can match each EthicFlowNodeVO.EthicConfigNodeId against an Id in ConfigNodeList.
        /// Neither list is initialized, so both are null until assigned.
        /// </summary>
        public EthicFlow Flow { get; set; }
        public List<EthicFlowNodeVO> NodeList { get; set; }
        public List<EthicConfigNodeVO> ConfigNodeList { get; set; }
    }

    public class EthicFlowNodeInfoVO
    {
        /// <summary>
        /// Pairs one flow node with its operation list. OperateList is not initialized and stays
        /// null, not empty, until assigned.
        /// </summary>
        public EthicFlowNodeVO Node { get; set; }
        public List<EthicConfigOperateVO> OperateList { get; set; }
    }

    public class EthicProgressVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string EthicFlowId { get; set; }
        public string EthicConfigId { get; set; }
        public string Name { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? PassDate { get; set; }
        public DateTime? SuperviseDate { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>
    /// Extends EthicProgressVO, so every progress field is present in each list row alongside the
    /// study name, the flow status number and the current node's id and name.
    /// </summary>
    public class EthicProgressListVO : EthicProgressVO
    {
        public string StudyName { get; set; }
        public int FlowStatus { get; set; }
        public string CurrentNodeId { get; set; }
        public string CurrentNodeName { get; set; }
    }

    public class EthicProgressTemplateListVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string EthicFlowId { get; set; }
    }

    public class EthicMeetingWaitListVO
    {
        public string EthicProgressId { get; set; }
        public string StudyId { get; set; }
        public string StudyName { get; set; }
        public string EthicFlowId { get; set; }
        public string NodeId { get; set; }
        public string NodeName { get; set; }
        public DateTime? CreateTime { get; set; }
    }

    /// <summary>
    /// Reuses every field of a meeting wait-list row and adds the node's Status number and the
    /// configuration name.
    /// </summary>
    public class EthicProgressNodeVO : EthicMeetingWaitListVO
    {
        public int Status { get; set; }
        public string ConfigName { get; set; }
    }

    /// <summary>上会申请及会议类型</summary>
    public class EthicMeetingInfo
    {
        public string Id { get; set; }
        public string EthicFlowNodeId { get; set; }
        public string StudyId { get; set; }
        public string MeetingType { get; set; }
        public string Content { get; set; }
        public string UserId { get; set; }
        public DateTime? CreateTime { get; set; }
    }

    public class EthicFinishVO
    {
        public string Id { get; set; }
        public string EthicProgressId { get; set; }
        public string EthicFlowNodeId { get; set; }
        public string Decision { get; set; }
        public string Opinion { get; set; }
        public string UserId { get; set; }
        public DateTime? CreateTime { get; set; }
    }

    public class MeetingVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DateTime? MeetingTime { get; set; }
        public string Address { get; set; }
        public int Status { get; set; }
        public string Remark { get; set; }
        public string CreateUserId { get; set; }
        public DateTime? CreateTime { get; set; }
        public bool IsCreator { get; set; }
        /// <summary>
        /// UserList and EthicList are not initialized, so a MeetingVO built without them carries
        /// null for both.
        /// </summary>
        public List<MeetingUser> UserList { get; set; }
        public List<MeetingEthicVO> EthicList { get; set; }
    }

    public class EthicMeetingVO : MeetingVO
    {
        /// <summary>
        /// A separate number on the meeting; it is an ordinary property and is not computed from
        /// EthicList.
        /// </summary>
        public int EthicCount { get; set; }
    }

    /// <summary>会议审查项目：EthicId 为伦理过程 Id</summary>
    public class MeetingEthicVO
    {
        public string Id { get; set; }
        public string MeetingId { get; set; }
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

    /// <summary>投票（每人每项目一条）</summary>
    public class EthicMeetingVoteVO
    {
        public string Id { get; set; }
        public string MeetingId { get; set; }
        public string EthicId { get; set; }
        public string UserId { get; set; }
        /// <summary>VoteResult</summary>
        public int Result { get; set; }
        public string Comment { get; set; }
        public DateTime? CreateTime { get; set; }
    }

    public class VoteSummaryVO
    {
        public int UserCount { get; set; }
        public int SigninCount { get; set; }
        public int VoteCount { get; set; }
        public int CommentCount { get; set; }
        public string Decision { get; set; }
    }

    public class MeetingVoteStatisticsVO
    {
        /// <summary>
        /// One counter per VoteResult member. Total is its own property and is not computed here
        /// from the four counters.
        /// </summary>
        public int Agree { get; set; }
        public int Modify { get; set; }
        public int Disagree { get; set; }
        public int Abstain { get; set; }
        public int Total { get; set; }
        /// <summary>得票最多的结果（VoteResult 名），无票或并列时为空</summary>
        public string Result { get; set; }
    }

    public class VoteCommentVO
    {
        public string Comment { get; set; }
    }
}

namespace Ixralia.Model.VO
{
    /// <summary>一份报告：名称、条目总数与已完成数、各行；生成了文件时其状态与文件</summary>
    public class ReportProgressVO
    {
        public string Api { get; set; }
        public int Total { get; set; }
        public int Finished { get; set; }
        /// <summary>
        /// Starts as an empty list; each row maps a column key to a string value.
        /// </summary>
        public List<Dictionary<string, string>> Rows { get; set; } = new List<Dictionary<string, string>>();
        public string State { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }
}

namespace Ixralia.Model.DO
{
    /// <summary>伦理流程（按模板为项目新建）</summary>
    public class EthicFlow
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string EthicConfigId { get; set; }
        public string Name { get; set; }
        /// <summary>EthicNodeStatus: Pending 进行中, Closed 已结束</summary>
        public int Status { get; set; }
        public string CreateUserId { get; set; }
        public DateTime? CreateTime { get; set; }
    }
}

namespace Ixralia.Model.DO.Ethic
{
    /// <summary>流程节点及流程的状态</summary>
    public enum EthicNodeStatus
    {
        /// <summary>
        /// The explicit values fix the numbers held by the int Status fields of flow nodes and
        /// flows. Renumbering or reordering members would change what existing int values mean.
        /// </summary>
        Pending = 0,
        Done = 1,
        Returned = 2,
        Closed = 3
    }
}

namespace Ixralia.Model.DO.Ethic.Enum
{
    public enum VoteResult
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is not a member; EthicMeetingVoteVO.Result holds these
        /// numbers.
        /// </summary>
        Agree = 1,
        Modify = 2,
        Disagree = 3,
        Abstain = 4
    }
}

namespace Ixralia.Model.DO.Meeting
{
    public class MeetingUser
    {
        public string Id { get; set; }
        public string MeetingId { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// IsHost and IsSignin are independent flags. SigninTime is nullable, so a participant who
        /// has not signed in can carry no time.
        /// </summary>
        public bool IsHost { get; set; }
        public bool IsSignin { get; set; }
        public DateTime? SigninTime { get; set; }
    }
}
