/*
 * Runs ethics committee meetings. A meeting owns MeetingUser rows (members, host flag, sign-in)
 * and MeetingEthic rows (review items tied to a progress through EthicId and to a flow node), and
 * each member has at most one vote row per item. Save, SaveUser and SaveEthic write those child
 * rows through AddUsers and AddEthics. Statistics, summaries and reports read them back, and
 * Delete removes them before the meeting itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixralia.Common;
using Ixralia.Model.BO;
using Ixralia.Model.BO.EntityExt;
using Ixralia.Model.BO.Util;
using Ixralia.Model.DO.Ethic.Enum;
using Ixralia.Model.DO.Meeting;
using Ixralia.Model.IMPORT;
using Ixralia.Model.QO.Sys;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Ethic;
using static Ixralia.BLL.EthicDb;
using static Ixralia.DAL.SQLServerDAL;

namespace Ixralia.BLL
{
    /// <summary>伦理会：人员、审查项目、签到、投票与报告</summary>
    public class MeetingBLL : BaseBLL<MeetingVO, MeetingBO>
    {
        /// <summary>报告类别对应的审查方式：1 快审，2 会审；其他为全部</summary>
        private static readonly Dictionary<string, int> ReportModes = new Dictionary<string, int> { ["EthicMeeting_EthicFast"] = 1, ["EthicMeeting_EthicMeeting"] = 2 };

        /// <summary>保存会议，给了人员或项目列表时替换之；返回会议 Id，失败为 null</summary>
        public new string Save(MeetingBO bo)
        {
            // Id, creator and creation time come from the stored meeting when one exists, so
            // editing keeps them.
            var old = string.IsNullOrEmpty(bo.Id) ? null : Get(bo.Id);
            var vo = ObjectHelper.AutoMapping<MeetingVO>(bo);
            vo.Id = old?.Id ?? Id();
            vo.CreateUserId = old?.CreateUserId ?? bo.Online.UserId;
            vo.CreateTime = old?.CreateTime ?? DateTime.Now;
            // An empty Name fails before anything is stored, and a null result means failure.
            if (string.IsNullOrEmpty(bo.Name) || !Store(vo))
                return null;
            // A null list leaves the stored rows alone, while any non-null list, even an empty
            // one, replaces them. For example, UserList = [] removes all members.
            if (bo.UserList != null)
                Execute("DELETE FROM MeetingUser WHERE MeetingId = @Id", vo);
            if (bo.EthicList != null)
                Execute("DELETE FROM MeetingEthic WHERE MeetingId = @Id", vo);
            AddUsers(vo.Id, bo.UserList);
            AddEthics(vo.Id, bo.EthicList);
            return vo.Id;
        }

        private static void AddUsers(string meetingId, IEnumerable<MeetingUserBO> users)
        {
            // Entries are grouped by UserId, so a user listed twice gets one row, which is marked
            // host if any of that user's entries says so.
            foreach (var g in (users ?? new MeetingUserBO[0]).GroupBy(u => u.UserId))
                Store(new MeetingUser { Id = Id(), MeetingId = meetingId, UserId = g.Key, IsHost = g.Any(u => u.IsHost) });
        }

        /// <summary>会议项目；未给流程节点时取伦理过程（EthicId）当前待处理的节点</summary>
        private static void AddEthics(string meetingId, IEnumerable<MeetingEthicBO> ethics)
        {
            foreach (var e in ethics ?? new MeetingEthicBO[0])
            {
                var vo = ObjectHelper.AutoMapping<MeetingEthicVO>(e);
                vo.Id = Id();
                vo.MeetingId = meetingId;
                // When the item has no flow node, the pending (Status 0) node of its progress's
                // flow is filled in.
                vo.EthicFlowNodeId = vo.EthicFlowNodeId ?? First<string>("SELECT n.Id FROM EthicFlowNode n JOIN EthicProgress p ON p.EthicFlowId = n.EthicFlowId WHERE p.Id = @EthicId AND n.Status = 0", vo);
                Store(vo);
            }
        }

        /// <summary>添加会议中还没有的人员</summary>
        public bool SaveUser(SaveMeetingUserBO bo)
        {
            var existing = Query<string>("SELECT UserId FROM MeetingUser WHERE MeetingId = @Id", new { bo.Id });
            if (Get(bo.Id) == null)
                return false;
            // Only users not yet in the meeting are added, and AddUsers merges duplicates within
            // the new list.
            AddUsers(bo.Id, bo.UserList.Where(u => !existing.Contains(u.UserId)));
            return true;
        }

        /// <summary>添加会议中还没有的审查项目</summary>
        public bool SaveEthic(SaveMeetingEthicBO bo)
        {
            var existing = Query<string>("SELECT EthicId FROM MeetingEthic WHERE MeetingId = @Id", new { bo.Id });
            if (Get(bo.Id) == null || bo.EthicList == null)
                return false;
            // Items whose EthicId is already in the meeting are skipped, and a null list returns
            // false.
            AddEthics(bo.Id, bo.EthicList.Where(e => !existing.Contains(e.EthicId)));
            return true;
        }

        public MeetingEthicVO GetMeetingEthic(string id) => First<MeetingEthicVO>("SELECT * FROM MeetingEthic WHERE Id = @id", new { id });

        public bool SaveStatus(MeetingStatusBO bo) => Execute("UPDATE Meeting SET Status = @Status WHERE Id = @Id", new { bo.Status, bo.Id }) > 0;

        /// <summary>会议及其人员、审查项目</summary>
        public MeetingVO Get(MeetingBO bo)
        {
            var vo = Get(bo.Id);
            if (vo != null)
            {
                vo.UserList = Query<MeetingUser>("SELECT * FROM MeetingUser WHERE MeetingId = @Id ORDER BY rowid", vo);
                vo.EthicList = Query<MeetingEthicVO>("SELECT * FROM MeetingEthic WHERE MeetingId = @Id ORDER BY rowid", vo);
            }
            return vo;
        }

        public override bool Delete(string id)
        {
            // The meeting's members, items and votes are removed first. The result reflects only
            // the base delete.
            Execute("DELETE FROM MeetingUser WHERE MeetingId = @id; DELETE FROM MeetingEthic WHERE MeetingId = @id; DELETE FROM EthicMeetingVote WHERE MeetingId = @id", new { id });
            return base.Delete(id);
        }

        /// <summary>会议 Id 的审查项目报告，ReportApi 选审查方式</summary>
        public ReportProgressVO GetMeetingReport(MeetingBO bo) => Report("e.MeetingId = @id", new { id = bo.Id }, bo.ReportApi);

        /// <summary>伦理过程 ethicIds 在各会议中的审查项目报告</summary>
        public ReportProgressVO GetMeetingReport(List<string> ethicIds, OnlineInfo online, string api) => Report("e.EthicId IN @ids", new { ids = ethicIds }, api);

        private static ReportProgressVO Report(string where, object args, string api)
        {
            // Only an integer from ReportModes enters the SQL text. An unknown or null api adds no
            // Mode filter, so every item is listed.
            if (ReportModes.TryGetValue(api ?? "", out int mode))
                where += " AND e.Mode = " + mode;
            // Each row becomes a string dictionary, with DateTime values formatted as yyyy-MM-dd
            // HH:mm:ss and nulls kept as null. VoteCount counts votes for that meeting and item.
            var rows = Query<dynamic>("SELECT m.Name AS MeetingName, m.MeetingTime, e.EthicId, p.Name AS EthicName, s.Name AS StudyName, e.Mode, e.ReviewDecisions, " +
                "(SELECT COUNT(*) FROM EthicMeetingVote v WHERE v.MeetingId = e.MeetingId AND v.EthicId = e.EthicId) AS VoteCount FROM MeetingEthic e JOIN Meeting m ON m.Id = e.MeetingId " +
                "LEFT JOIN EthicProgress p ON p.Id = e.EthicId LEFT JOIN Study s ON s.Id = p.StudyId WHERE " + where + " ORDER BY m.MeetingTime, e.rowid", args)
                .Select(r => ((IDictionary<string, object>)r).ToDictionary(c => c.Key, c => c.Value is DateTime t ? t.ToString("yyyy-MM-dd HH:mm:ss") : c.Value?.ToString())).ToList();
            // Finished counts rows with a non-empty ReviewDecisions. For example, three items with
            // one decided give Total 3 and Finished 1.
            return new ReportProgressVO { Api = api, Rows = rows, Total = rows.Count, Finished = rows.Count(r => !string.IsNullOrEmpty(r["ReviewDecisions"])) };
        }

        /// <summary>有审查项目的会议，分页</summary>
        public List<EthicMeetingVO> GetEthicList(MeetingBO bo)
        {
            // Lists meetings with at least one item, newest first, with EthicCount carrying the
            // item count.
            return Query<EthicMeetingVO>("SELECT m.*, (SELECT COUNT(*) FROM MeetingEthic e WHERE e.MeetingId = m.Id) AS EthicCount FROM Meeting m WHERE EthicCount > 0 ORDER BY m.MeetingTime DESC").Page(bo.PageInfo);
        }

        /// <summary>专家 UserId 参加的会议</summary>
        public List<MeetingVO> GetListByUserId(MeetingSearchBO bo)
        {
            return Query<MeetingVO>("SELECT * FROM Meeting WHERE Id IN (SELECT MeetingId FROM MeetingUser WHERE UserId = @UserId) ORDER BY MeetingTime DESC", new { bo.UserId }).Page(bo.PageInfo);
        }

        public List<EthicMeetingVoteVO> GetEthicVoteList(MeetingBO bo) => Query<EthicMeetingVoteVO>("SELECT * FROM EthicMeetingVote WHERE MeetingId = @Id ORDER BY EthicId, rowid", new { bo.Id });

        /// <summary>参会人员本人对会议项目投票，再投覆盖</summary>
        public bool SaveVoteResult(MeetingEthicVoteBO bo) => System.Enum.IsDefined(typeof(VoteResult), bo.Result) && Vote(bo, "Result = @Result", "@Result, NULL");

        /// <summary>参会人员本人的投票意见</summary>
        public bool SaveVoteCode(MeetingEthicVoteBO bo) => Vote(bo, "Comment = @Comment", "0, @Comment");

        private static bool Vote(MeetingEthicVoteBO bo, string set, string values)
        {
            // A new Id is generated on each call but is used only when a row is inserted.
            var args = new { bo.MeetingId, bo.EthicId, bo.Online.UserId, bo.Result, bo.Comment, Id = Id(), now = DateTime.Now };
            // The caller must be a member of the meeting and the item must belong to it. The
            // user's existing vote row is then updated, and a row is inserted only if none exists.
            // Each public method sets just its own column, so result and comment are kept apart. A
            // comment-only row is inserted with Result 0, which the statistics and summary do not
            // count as a vote.
            return First<int>("SELECT COUNT(*) FROM MeetingUser u JOIN MeetingEthic e ON e.MeetingId = u.MeetingId WHERE u.MeetingId = @MeetingId AND u.UserId = @UserId AND e.EthicId = @EthicId", args) > 0
                && (Execute("UPDATE EthicMeetingVote SET " + set + ", CreateTime = @now WHERE MeetingId = @MeetingId AND EthicId = @EthicId AND UserId = @UserId", args) > 0
                || Execute("INSERT INTO EthicMeetingVote (Id, MeetingId, EthicId, UserId, Result, Comment, CreateTime) VALUES (@Id, @MeetingId, @EthicId, @UserId, " + values + ", @now)", args) > 0);
        }

        /// <summary>各结果票数；得票唯一最多者为结果</summary>
        public MeetingVoteStatisticsVO GetVoteStatistics(string meetingId, string ethicId)
        {
            // Result 0 rows are excluded, and the groups are sorted by count, highest first.
            var counts = Query<(long Result, long Count)>("SELECT Result, COUNT(*) FROM EthicMeetingVote WHERE MeetingId = @meetingId AND EthicId = @ethicId AND Result > 0 GROUP BY Result ORDER BY COUNT(*) DESC", new { meetingId, ethicId });
            // A result with no votes falls back to the default tuple and reads as 0.
            int Of(VoteResult r) => (int)counts.FirstOrDefault(c => c.Result == (long)r).Count;
            // The result is the top group unless there are no votes or the top two counts tie. For
            // example, Agree 3 and Modify 3 give null, while Agree 4 and Disagree 1 give "Agree".
            // Total sums every positive result, named or not.
            return new MeetingVoteStatisticsVO
            {
                Agree = Of(VoteResult.Agree), Modify = Of(VoteResult.Modify), Disagree = Of(VoteResult.Disagree), Abstain = Of(VoteResult.Abstain), Total = (int)counts.Sum(c => c.Count),
                Result = counts.Count == 0 || (counts.Count > 1 && counts[1].Count == counts[0].Count) ? null : ((VoteResult)counts[0].Result).ToString()
            };
        }

        /// <summary>人数、签到、投票、意见数与结果</summary>
        public VoteSummaryVO GetVoteSummary(string meetingId, string ethicId)
        {
            // UserCount and SigninCount come from the member table. VoteCount counts this item's
            // non-zero results and CommentCount its non-empty comments.
            var summary = First<VoteSummaryVO>("SELECT (SELECT COUNT(*) FROM MeetingUser WHERE MeetingId = @meetingId) AS UserCount, (SELECT COUNT(*) FROM MeetingUser WHERE MeetingId = @meetingId AND IsSignin = 1) AS SigninCount, " +
                "COUNT(NULLIF(Result, 0)) AS VoteCount, COUNT(NULLIF(Comment, '')) AS CommentCount FROM EthicMeetingVote WHERE MeetingId = @meetingId AND EthicId = @ethicId", new { meetingId, ethicId });
            summary.Decision = GetVoteStatistics(meetingId, ethicId).Result;
            return summary;
        }

        public string GetVoteComment(string userId, string meetingId, string ethicId)
        {
            return First<string>("SELECT Comment FROM EthicMeetingVote WHERE UserId = @userId AND MeetingId = @meetingId AND EthicId = @ethicId", new { userId, meetingId, ethicId });
        }

        /// <summary>会议 Id 的人员（UserId 为空时本人）签到</summary>
        public bool SigninMeeting(SigninMeetingBO bo) => Signin(bo.Id, new[] { string.IsNullOrEmpty(bo.UserId) ? bo.Online.UserId : bo.UserId }) > 0;

        /// <summary>
        /// Returns true only when every distinct id was signed in, but the member ids are updated
        /// even when others are not members. For example, [a, a, b] with only a as a member updates
        /// 1 row against 2 distinct ids and returns false, although a is signed in.
        /// </summary>
        public bool SigninMeeting(SigninMeetingMultipleBO bo) => bo.UserIds != null && Signin(bo.Id, bo.UserIds) == bo.UserIds.Distinct().Count();

        private static int Signin(string meetingId, IEnumerable<string> userIds)
        {
            // Signing in again overwrites SigninTime.
            return Execute("UPDATE MeetingUser SET IsSignin = 1, SigninTime = @now WHERE MeetingId = @meetingId AND UserId IN @userIds", new { now = DateTime.Now, meetingId, userIds });
        }

        /// <summary>定时：一天内开始的会议，给参会人员发提醒邮件；返回发出的邮件数</summary>
        public int RemindMeetingTask()
        {
            // Selects meetings starting between now and 24 hours from now. The count is of
            // meetings whose mail send returned true, and each send goes to all of that meeting's
            // member ids.
            return Query<MeetingVO>("SELECT * FROM Meeting WHERE MeetingTime BETWEEN @now AND @end", new { now = DateTime.Now, end = DateTime.Now.AddDays(1) })
                .Count(m => RemindMail.Send("SendMeetingRemindEmail", Query<string>("SELECT UserId FROM MeetingUser WHERE MeetingId = @Id", m),
                    new Dictionary<string, string> { ["MeetingName"] = m.Name, ["MeetingTime"] = m.MeetingTime?.ToString("yyyy-MM-dd HH:mm"), ["Address"] = m.Address }));
        }
    }
}
