/*
 * Builds the ethics-review add-ons from direct queries and returns them as view objects. Notices
 * for ethics progresses, meetings and flow nodes go through Email, which fills a RemindMail
 * template and turns user Ids into recipients. Referees are picked from the users of the Referee
 * role, and one StudyReferee row per study and node stores them as a comma list that Split reads
 * back. GetStudySignFor gathers a study's latest ethics data into a fixed set of fields, which
 * both the report and the Word or PDF export use. The class keeps no state, so each call queries
 * afresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixralia.Common;
using Ixralia.Common.Code;
using Ixralia.Common.Utility;
using Ixralia.Model.BO;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Customized;
using Ixralia.Model.VO.Ethic;
using static Ixralia.BLL.EthicDb;
using static Ixralia.DAL.SQLServerDAL;

namespace Ixralia.BLL
{
    /// <summary>伦理定制：邮件、评审员、文档映射、签章数据、导出与业务编号</summary>
    public class CustomizedBLL
    {
        private static string StudyName(string studyId) => First<string>("SELECT Name FROM Study WHERE Id = @studyId", new { studyId });

        private static List<string> StudyUsers(string studyId) => Query<string>("SELECT UserId FROM RoleUser WHERE StudyId = @studyId", new { studyId });

        /// <summary>
        /// Returns null when there are no values, which is how a missing meeting reaches the
        /// caller, or when Fill gives no mail for the flag. The caller has already queried userIds
        /// before this runs.
        /// </summary>
        private static EthicsEmailVO Email(string flag, IEnumerable<string> userIds, Dictionary<string, string> values)
        {
            var mail = values == null ? null : RemindMail.Fill(flag, values);
            return mail == null ? null : new EthicsEmailVO { Title = mail.Title, Content = mail.Content, ToList = RemindMail.Emails(userIds) };
        }

        /// <summary>伦理过程 Id 的通知：当前节点、最新审查决定，发给项目人员</summary>
        public EthicsEmailVO GetEthicsEmail(BaseBO bo)
        {
            // NodeName is the flow's node with Status 0. Decision is the newest EthicFinish by
            // CreateTime, and rowid breaks ties between rows made at the same time.
            var ethic = First<dynamic>("SELECT p.Name, p.StudyId, (SELECT Name FROM EthicFlowNode WHERE EthicFlowId = p.EthicFlowId AND Status = 0) AS NodeName, " +
                "(SELECT Decision FROM EthicFinish WHERE EthicProgressId = p.Id ORDER BY CreateTime DESC, rowid DESC) AS Decision FROM EthicProgress p WHERE p.Id = @Id", new { bo.Id });
            return ethic == null ? null : Email("SendEthicsEmail", StudyUsers(ethic.StudyId), new Dictionary<string, string> { ["StudyName"] = StudyName(ethic.StudyId), ["EthicName"] = ethic.Name, ["NodeName"] = ethic.NodeName, ["Decision"] = ethic.Decision });
        }

        private static Dictionary<string, string> MeetingValues(CustomizedEmailBO bo)
        {
            var meeting = First<MeetingVO>("SELECT * FROM Meeting WHERE Id = @Id", new { bo.Id });
            // With ReceiveEmailFlag "DefaultName" the greeting is a fixed group salutation; any
            // other value uses the name of the user who is online.
            return meeting == null ? null : new Dictionary<string, string>
            {
                ["StudyName"] = StudyName(bo.StudyId), ["MeetingName"] = meeting.Name, ["MeetingTime"] = meeting.MeetingTime?.ToString("yyyy-MM-dd HH:mm"), ["Address"] = meeting.Address,
                ["UserName"] = bo.ReceiveEmailFlag == "DefaultName" ? "各位老师" : bo.Online.UserName
            };
        }

        /// <summary>会议 Id 的通知（模板 RemindConfigFlag），发给项目人员</summary>
        public EthicsEmailVO GetEthicsCRAEmail(CustomizedEmailBO bo) => Email(bo.RemindConfigFlag, StudyUsers(bo.StudyId), MeetingValues(bo));

        /// <summary>会议 Id 的秘书通知，发给会议主持人</summary>
        public EthicsEmailVO GetEthicsClerkEmail(CustomizedEmailBO bo) => Email(bo.RemindConfigFlag, Query<string>("SELECT UserId FROM MeetingUser WHERE MeetingId = @Id AND IsHost = 1", new { bo.Id }), MeetingValues(bo));

        /// <summary>流程节点 Id 的通知，发给流程发起人</summary>
        public StudyEmailVO GetStudyEmail(BaseBO bo)
        {
            // Finds the flow through the node's EthicFlowId. The mail goes only to the user who
            // created that flow.
            var flow = First<dynamic>("SELECT f.StudyId, f.Name AS FlowName, f.CreateUserId, n.Name AS NodeName FROM EthicFlowNode n JOIN EthicFlow f ON f.Id = n.EthicFlowId WHERE n.Id = @Id", new { bo.Id });
            var mail = flow == null ? null : Email("SendStudyEmail", new string[] { flow.CreateUserId }, new Dictionary<string, string> { ["StudyName"] = StudyName(flow.StudyId), ["FlowName"] = flow.FlowName, ["NodeName"] = flow.NodeName });
            // The Email result is mapped onto the study mail type, so a missing node or template
            // still gives null.
            return mail == null ? null : ObjectHelper.AutoMapping<StudyEmailVO>(mail);
        }

        /// <summary>每次选出的评审员数：设置 RefereeNum，默认 2</summary>
        private static int RefereeNum => int.TryParse(Config.Setting("RefereeNum"), out int n) && n > 0 ? n : 2;

        /// <summary>评审员：角色 Referee 的用户</summary>
        public List<RefereeUserVO> GetRefereeUserList(BaseBO bo) => Users(Query<string>("SELECT DISTINCT ru.UserId FROM RoleUser ru JOIN Role r ON r.Id = ru.RoleId WHERE r.Name = 'Referee'"));

        /// <summary>
        /// An empty Id list returns at once without calling GetUserList.
        /// </summary>
        private static List<RefereeUserVO> Users(List<string> ids)
        {
            return ids.Count == 0 ? new List<RefereeUserVO>() : ExtensionData.GetUserList(ids.ToArray(), false).Select(u => new RefereeUserVO { UserId = u.UserId, Name = u.Name, Email = u.Email }).ToList();
        }

        public StudyRefereeSettingVO GetStudyRefereeSetting(BaseBO bo)
        {
            // Here bo.Id serves as the node Id. Split turns a missing row into a count of 0.
            return new StudyRefereeSettingVO { StudyId = bo.StudyId, DataId = bo.Id, RefereeNum = RefereeNum, PoolCount = GetRefereeUserList(bo).Count, SelectedCount = Split(Selected(bo.StudyId, bo.Id)?.UserIds).Count };
        }

        /// <summary>随机选出 RefereeNum 名评审员，不含 ids</summary>
        public List<RandomRefereeUserVO> RandomRefereeUserList(BaseBO bo, string nodeId, List<string> ids)
        {
            // The predicate is true for users already in ids, so those are passed over. When ids
            // is null, ?. gives null, which is not true, so no user is excluded.
            return RandomHelper.Pick(GetRefereeUserList(bo), RefereeNum, u => ids?.Contains(u.UserId) == true).Select(ObjectHelper.AutoMapping<RandomRefereeUserVO>).ToList();
        }

        private static StudyRefereeVO Selected(string studyId, string nodeId) => First<StudyRefereeVO>("SELECT * FROM StudyReferee WHERE StudyId = @studyId AND NodeId = @nodeId", new { studyId, nodeId });

        /// <summary>
        /// Splits on commas and drops empty entries, so null gives an empty list and "a,,b" gives a
        /// and b.
        /// </summary>
        private static List<string> Split(string ids) => (ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

        public SelectedRefereeUserVO SelectedRefereeUserList(BaseBO bo, string nodeId)
        {
            var selected = Selected(bo.StudyId, nodeId);
            // With no stored row, SendTime is null and UserList is empty.
            return new SelectedRefereeUserVO { NodeId = nodeId, SendTime = selected?.SendTime, UserList = Users(Split(selected?.UserIds)) };
        }

        /// <summary>节点已存的评审通知，未存时按模板 SendStudyRefereeEmail 填写</summary>
        public StudyRefereeEmailVO GetStudyRefereeEmail(BaseBO bo, string nodeId)
        {
            var mail = RemindMail.Fill("SendStudyRefereeEmail", new Dictionary<string, string> { ["StudyName"] = StudyName(bo.StudyId) });
            var vo = new StudyRefereeEmailVO { StudyId = bo.StudyId, NodeId = nodeId, Title = mail?.Title, Content = mail?.Content };
            // The template text is set first and the stored row is mapped over it, so a saved
            // Title and Content win over the template.
            ObjectHelper.AutoMapping(Selected(bo.StudyId, nodeId), vo);
            return vo;
        }

        /// <summary>存节点选定的评审员与通知，并发邮件给他们</summary>
        public bool SaveStudyRefereeEmail(SaveStudyRefereeEmailBO bo)
        {
            // Saves nothing unless both a node and at least one user are given.
            if (string.IsNullOrEmpty(bo.NodeId) || bo.UserIds == null || bo.UserIds.Count == 0)
                return false;
            var vo = GetStudyRefereeEmail(bo, bo.NodeId);
            // Keeps the Id of the stored row, so a second save replaces it instead of adding
            // another.
            vo.Id = vo.Id ?? Id();
            // Duplicate user Ids are joined only once.
            vo.UserIds = string.Join(",", bo.UserIds.Distinct());
            vo.Title = bo.Title ?? vo.Title;
            vo.Content = bo.Content ?? vo.Content;
            // SendTime moves to now only when Send reports success; otherwise it keeps its earlier
            // value. The row is stored either way.
            vo.SendTime = MailHelper.Send(RemindMail.Emails(bo.UserIds), vo.Title, vo.Content) ? DateTime.Now : vo.SendTime;
            return Store<StudyRefereeVO>(vo);
        }

        public bool SaveStudyFileMap(SaveStudyFileMapBO bo)
        {
            var vo = ObjectHelper.AutoMapping<StudyFileMapVO>(bo);
            vo.Id = string.IsNullOrEmpty(vo.Id) ? Id() : vo.Id;
            return Store(vo);
        }

        /// <summary>映射 Id 的，或项目 Id 的最新一条</summary>
        public StudyFileMapVO GetStudyFileMap(BaseBO bo) => First<StudyFileMapVO>("SELECT * FROM StudyFileMap WHERE Id = @Id OR StudyId = @Id ORDER BY Id = @Id DESC, rowid DESC", new { bo.Id });

        public List<KeyValue> GetStudySignForConfig(BaseBO bo) => Query<KeyValue>("SELECT Id, Name FROM StudySignConfig ORDER BY rowid");

        /// <summary>签章 key 的数据：项目、最新伦理过程（节点 nodeId 所在的，有时）及节点、审查决定、会议</summary>
        public StudySignForVO GetStudySignFor(BaseBO bo, string key, string nodeId)
        {
            string studyName = StudyName(bo.StudyId);
            // Returns null for an unknown config key or a study with no name.
            if (First<string>("SELECT Id FROM StudySignConfig WHERE Id = @key", new { key }) == null || studyName == null)
                return null;
            // An empty node becomes null so that the "@nodeId IS NULL" tests in the query pick the
            // open node and any flow.
            nodeId = string.IsNullOrEmpty(nodeId) ? null : nodeId;
            // Takes the study's newest progress. When a node is given, it takes only a progress
            // whose flow holds that node. The meeting time is the latest one linked to that
            // progress.
            var ethic = First<dynamic>("SELECT p.Id, p.Name, p.StartDate, (SELECT Name FROM EthicFlowNode WHERE Id = @nodeId OR (@nodeId IS NULL AND EthicFlowId = p.EthicFlowId AND Status = 0)) AS NodeName, " +
                "(SELECT Decision FROM EthicFinish WHERE EthicProgressId = p.Id ORDER BY CreateTime DESC, rowid DESC) AS Decision, (SELECT MAX(CreateTime) FROM EthicFinish WHERE EthicProgressId = p.Id) AS DecisionDate, " +
                "(SELECT MAX(m.MeetingTime) FROM MeetingEthic e JOIN Meeting m ON m.Id = e.MeetingId WHERE e.EthicId = p.Id) AS MeetingTime FROM EthicProgress p WHERE p.StudyId = @StudyId " +
                "AND (@nodeId IS NULL OR p.EthicFlowId = (SELECT EthicFlowId FROM EthicFlowNode WHERE Id = @nodeId)) ORDER BY p.rowid DESC", new { bo.StudyId, nodeId });
            var data = new Dictionary<string, string> { ["StudyName"] = studyName };
            foreach (var field in new[] { "Name", "StartDate", "NodeName", "Decision", "DecisionDate", "MeetingTime" })
                {
                // When no progress is found, every value is null, but the keys are still added, so
                // Data always holds seven entries.
                object v = ((IDictionary<string, object>)ethic)?[field];
                // Name is stored as EthicName. DateTime values, and text in fields ending in Date
                // or Time that parses as a date, become "yyyy-MM-dd HH:mm". All other values keep
                // their text.
                data[field == "Name" ? "EthicName" : field] = v is DateTime t || (field.EndsWith("Date") || field.EndsWith("Time")) && DateTime.TryParse(v?.ToString(), out t) ? t.ToString("yyyy-MM-dd HH:mm") : v?.ToString();
            }
            return new StudySignForVO { Key = key, StudyId = bo.StudyId, StudyName = studyName, NodeId = nodeId, Data = data };
        }

        /// <summary>签章数据的上报：各项及已有值的项数</summary>
        public ReportProgressVO GetStudySignForReport(StudySignBO bo)
        {
            // Here DataId serves as the node. With no data, Total and Finished are both 0.
            var data = GetStudySignFor(bo, bo.Key, bo.DataId)?.Data ?? new Dictionary<string, string>();
            // Finished counts the values that are not empty. For example, a progress with no
            // decision and no meeting gives Total 7 and Finished 4.
            return new ReportProgressVO
            {
                Api = bo.Api, Total = data.Count, Finished = data.Count(d => !string.IsNullOrEmpty(d.Value)),
                Rows = data.Select(d => new Dictionary<string, string> { ["Field"] = d.Key, ["Value"] = d.Value }).ToList()
            };
        }

        public TrialExportButtonVO TrialShowButton(BaseBO bo)
        {
            // One row of three EXISTS flags for the study: any ethics progress, any decision on
            // one, any meeting linked to one.
            return First<TrialExportButtonVO>("SELECT EXISTS (SELECT 1 FROM EthicProgress WHERE StudyId = @StudyId) AS ShowEthicReport, " +
                "EXISTS (SELECT 1 FROM EthicFinish f JOIN EthicProgress p ON p.Id = f.EthicProgressId WHERE p.StudyId = @StudyId) AS ShowDecision, " +
                "EXISTS (SELECT 1 FROM MeetingEthic e JOIN EthicProgress p ON p.Id = e.EthicId WHERE p.StudyId = @StudyId) AS ShowMeeting", new { bo.StudyId });
        }

        /// <summary>签章数据导出为 Word，TemplateFlag 含 pdf 时为 PDF；IsWatermark 时加操作人与日期水印</summary>
        public ExportWordVO ExportByFlag(ExportWordBO bo)
        {
            // With no key given, the first sign config in rowid order is used.
            var key = string.IsNullOrEmpty(bo.SignForKey) ? GetStudySignForConfig(bo).FirstOrDefault()?.Id : bo.SignForKey;
            // Passing null as the node selects the study's newest progress in any flow.
            var data = GetStudySignFor(bo, key, null) ?? throw new Exception("无签章数据: " + key);
            var title = First<string>("SELECT Name FROM StudySignConfig WHERE Id = @key", new { key }) + " - " + data.StudyName;
            var rows = data.Data.Select(d => new[] { d.Key, d.Value }).ToList();
            string watermark = bo.IsWatermark ? bo.Online.UserName + " " + DateTime.Now.ToString("yyyy-MM-dd") : null;
            // The "pdf" test ignores case and matches anywhere in TemplateFlag, so "WordPdf" gives
            // a PDF. A null flag gives Word.
            return new ExportWordVO
            {
                FilePath = (bo.TemplateFlag ?? "").IndexOf("pdf", StringComparison.OrdinalIgnoreCase) >= 0
                    ? DocumentHelper.Pdf(DocumentHelper.TempFile(".pdf"), title, rows, watermark) : DocumentHelper.Word(DocumentHelper.TempFile(".docx"), title, rows, watermark)
            };
        }

        /// <summary>用户 id 参与的项目及角色</summary>
        public object PartakeStudyByCRC(string id)
        {
            // Returns one row for each role the user holds in a study, so a study appears once per
            // role.
            return Query<dynamic>("SELECT s.Id AS StudyId, s.Name AS StudyName, r.Name AS RoleName FROM RoleUser ru JOIN Study s ON s.Id = ru.StudyId JOIN Role r ON r.Id = ru.RoleId WHERE ru.UserId = @id ORDER BY s.rowid", new { id });
        }

        /// <summary>业务编号：前缀-首次伦理的年份-该年第几个开始伦理的项目</summary>
        public QueryStudyBizNumberVO GetStudyBizNumber(QueryStudyBizNumberBO bo)
        {
            // Gives each study's earliest ethics start, in order. Studies with no StartDate are
            // left out.
            var starts = Query<(string StudyId, DateTime Start)>("SELECT StudyId, MIN(StartDate) FROM EthicProgress WHERE StartDate IS NOT NULL GROUP BY StudyId ORDER BY MIN(StartDate)");
            // When the study is not found, the default tuple has a null StudyId, and BizNumber
            // stays null.
            var mine = starts.FirstOrDefault(s => s.StudyId == bo.StudyId);
            // The sequence counts the studies whose first start falls in the same year, up to and
            // including this one. For example, if A, B and C first start in that order in one
            // year, C gets 3. Two studies with the same start both get the higher count.
            return new QueryStudyBizNumberVO
            {
                StudyId = bo.StudyId,
                BizNumber = mine.StudyId == null ? null : SerialNumber.Format(bo.Prefix, mine.Start.Year, starts.Count(s => s.Start.Year == mine.Start.Year && s.Start <= mine.Start))
            };
        }
    }
}
