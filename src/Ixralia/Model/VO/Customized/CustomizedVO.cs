/*
 * Models for study-specific features: filled emails with recipients, referee selection per node,
 * file maps saved as JSON, sign-for data, export-button flags, Word export paths and
 * business-number queries. VOs hold results, BOs add service inputs to BaseBO, and request and
 * response classes carry the same data to and from clients. Several types only rename a base class
 * and add no members.
 */
using System;
using System.Collections.Generic;
using Ixralia.Model.VO.Customized;

namespace Ixralia.Model.VO.Customized
{
    /// <summary>填好的邮件及收件人</summary>
    public class EthicsEmailVO
    {
        public string Title { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// Starts empty, so a new email object has a list ready for recipients, and StudyEmailVO
        /// inherits it.
        /// </summary>
        public List<string> ToList { get; set; } = new List<string>();
    }

    public class StudyEmailVO : EthicsEmailVO { }

    public class StudyRefereeSettingVO
    {
        public string StudyId { get; set; }
        public string DataId { get; set; }
        /// <summary>每次选出的评审员数</summary>
        public int RefereeNum { get; set; }
        public int PoolCount { get; set; }
        public int SelectedCount { get; set; }
    }

    /// <summary>节点选定的评审员及通知邮件</summary>
    public class StudyRefereeVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string NodeId { get; set; }
        /// <summary>逗号分隔</summary>
        public string UserIds { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// Nullable, so a record can exist with no send time set.
        /// </summary>
        public DateTime? SendTime { get; set; }
    }

    public class StudyRefereeEmailVO : StudyRefereeVO { }

    public class RefereeUserVO
    {
        public string UserId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// Adds no members; it is a RefereeUserVO under its own name.
    /// </summary>
    public class RandomRefereeUserVO : RefereeUserVO { }

    public class SelectedRefereeUserVO
    {
        public string NodeId { get; set; }
        public DateTime? SendTime { get; set; }
        /// <summary>
        /// Starts empty, so a node with nothing selected still has a list.
        /// </summary>
        public List<RefereeUserVO> UserList { get; set; } = new List<RefereeUserVO>();
    }

    public class StudyFileMapVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Keeps the map as a raw JSON string; nothing here parses it.
        /// </summary>
        public string MapJson { get; set; }
    }

    public class StudySignForVO
    {
        public string Key { get; set; }
        public string StudyId { get; set; }
        public string StudyName { get; set; }
        public string NodeId { get; set; }
        /// <summary>
        /// A string-to-string map that starts empty. Setting a duplicate key through the indexer
        /// overwrites the old value, while Add throws.
        /// </summary>
        public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }

    public class TrialExportButtonVO
    {
        public bool ShowEthicReport { get; set; }
        public bool ShowDecision { get; set; }
        public bool ShowMeeting { get; set; }
    }

    public class ExportWordVO
    {
        public string FilePath { get; set; }
    }

    public class QueryStudyBizNumberVO
    {
        public string StudyId { get; set; }
        public string BizNumber { get; set; }
    }
}

namespace Ixralia.Model.BO
{
    public class CustomizedEmailBO : BaseBO
    {
        public string RemindConfigFlag { get; set; }
        public string ReceiveEmailFlag { get; set; }
    }

    public class SaveStudyRefereeEmailBO : BaseBO
    {
        public string NodeId { get; set; }
        /// <summary>
        /// UserIds is a list here, but StudyRefereeVO keeps the ids as one comma-separated string,
        /// so moving between the two means joining with commas and splitting on them.
        /// </summary>
        public List<string> UserIds { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
    }

    public class SaveStudyFileMapBO : BaseBO
    {
        public string Name { get; set; }
        public string MapJson { get; set; }
    }

    public class StudySignBO : BaseBO
    {
        public string DataId { get; set; }
        public string Api { get; set; }
        public string Key { get; set; }
    }

    public class ExportWordBO : BaseBO
    {
        public string SignForKey { get; set; }
        public string TemplateFlag { get; set; }
        public bool IsWatermark { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// Prefix is the only field added to BaseBO, and the matching request sends it with a StudyId.
    /// </summary>
    public class QueryStudyBizNumberBO : BaseBO
    {
        public string Prefix { get; set; }
    }
}

namespace Ixralia.Model.TO.Request
{
    public class SaveStudyRefereeEmailRequest
    {
        public string StudyId { get; set; }
        public string NodeId { get; set; }
        public List<string> UserIds { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
    }

    public class SaveStudyFileMapRequest : StudyFileMapVO { }

    public class StudySignReportRequest
    {
        public string StudyId { get; set; }
        public string nodeid { get; set; }
        public string Key { get; set; }
    }

    public class GetSelectedRefereeUserRequest
    {
        public string StudyId { get; set; }
        public string NodeId { get; set; }
    }

    /// <summary>Ids 为不要的评审员</summary>
    public class GetRandomRefereeUserRequest : GetSelectedRefereeUserRequest
    {
        /// <summary>
        /// Inherits StudyId and NodeId, so the exclusion list applies within one study node.
        /// </summary>
        public List<string> Ids { get; set; }
    }

    public class QueryStudyBizNumberRequest
    {
        public string StudyId { get; set; }
        public string Prefix { get; set; }
    }
}

namespace Ixralia.Model.TO.Response
{
    public class DynamicResponse
    {
        /// <summary>
        /// Typed as object, so any value can be returned and its shape is fixed only by the code
        /// that fills it.
        /// </summary>
        public object Dynamic { get; set; }
    }

    /// <summary>
    /// Adds no members to QueryStudyBizNumberVO, so it carries just the StudyId and BizNumber pair.
    /// </summary>
    public class QueryStudyBizNumberResponse : QueryStudyBizNumberVO { }
}
