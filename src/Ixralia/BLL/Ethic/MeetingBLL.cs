using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Ixralia.Common;
using Ixralia.DAL;
using Ixralia.Model.BO;
using Ixralia.Model.BO.EntityExt;
using Ixralia.Model.BO.Util;
using Ixralia.Model.DO.Ethic.Enum;
using Ixralia.Model.DO.Meeting;
using Ixralia.Model.IMPORT;
using Ixralia.Model.QO.Sys;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Ethic;

namespace Ixralia.BLL
{
    /// <summary>伦理会：人员、审查项目、签到、投票与报告</summary>
    public class MeetingBLL : BaseBLL<MeetingVO, MeetingBO>
    {
        private const string InsertUser = "INSERT INTO MeetingUser (Id, MeetingId, UserId, IsHost, IsSignin) VALUES (@Id, @MeetingId, @UserId, @IsHost, 0)";
        private const string InsertEthic = "INSERT INTO MeetingEthic (Id, MeetingId, EthicId, EthicFlowNodeId, Mode, Presiding, Consultant, VoteCode, Answers, Discuss, Report, ReviewDecisions, Voting, ReporterName) " +
            "VALUES (@Id, @MeetingId, @EthicId, @EthicFlowNodeId, @Mode, @Presiding, @Consultant, @VoteCode, @Answers, @Discuss, @Report, @ReviewDecisions, @Voting, @ReporterName)";
        /// <summary>报告类别对应的审查方式：1 快审，2 会审；无则全部</summary>
        private static readonly Dictionary<string, int> ReportModes = new Dictionary<string, int> { ["EthicMeeting_EthicFast"] = 1, ["EthicMeeting_EthicMeeting"] = 2 };

        /// <summary>保存会议；给了人员或项目列表时替换之。返回会议 Id，失败为 null</summary>
        public new string Save(MeetingBO bo)
        {
            if (string.IsNullOrEmpty(bo.Name))
                return null;
            var old = string.IsNullOrEmpty(bo.Id) ? null : Get(bo.Id);
            var vo = ObjectHelper.AutoMapping<MeetingVO>(bo);
            vo.Id = old?.Id ?? Guid.NewGuid().ToString();
            vo.CreateUserId = old?.CreateUserId ?? bo.Online.UserId;
            vo.CreateTime = old?.CreateTime ?? DateTime.Now;
            using (var db = SQLServerDAL.Open())
            using (var tx = db.BeginTransaction())
            {
                if (old == null)
                    db.Execute("INSERT INTO Meeting (Id, Name, MeetingTime, Address, Status, Remark, CreateUserId, CreateTime) VALUES (@Id, @Name, @MeetingTime, @Address, @Status, @Remark, @CreateUserId, @CreateTime)", vo, tx);
                else
                    db.Execute("UPDATE Meeting SET Name = @Name, MeetingTime = @MeetingTime, Address = @Address, Status = @Status, Remark = @Remark WHERE Id = @Id", vo, tx);
                if (bo.UserList != null)
                {
                    db.Execute("DELETE FROM MeetingUser WHERE MeetingId = @Id", vo, tx);
                    db.Execute(InsertUser, Users(vo.Id, bo.UserList), tx);
                }
                if (bo.EthicList != null)
                {
                    db.Execute("DELETE FROM MeetingEthic WHERE MeetingId = @Id", vo, tx);
                    db.Execute(InsertEthic, Ethics(vo.Id, bo.EthicList), tx);
                }
                tx.Commit();
            }
            return vo.Id;
        }

        private static IEnumerable<object> Users(string meetingId, IEnumerable<MeetingUserBO> users)
        {
            return users.GroupBy(u => u.UserId).Select(g => new { Id = Guid.NewGuid().ToString(), MeetingId = meetingId, UserId = g.Key, IsHost = g.Any(u => u.IsHost) }).ToList();
        }

        /// <summary>会议项目；未给流程节点时取伦理过程当前待处理的节点</summary>
        private static IEnumerable<MeetingEthicVO> Ethics(string meetingId, IEnumerable<MeetingEthicBO> ethics)
        {
            using (var db = SQLServerDAL.Open())
                return ethics.Select(e =>
                {
                    var vo = ObjectHelper.AutoMapping<MeetingEthicVO>(e);
                    vo.Id = Guid.NewGuid().ToString();
                    vo.MeetingId = meetingId;
                    vo.EthicFlowNodeId = vo.EthicFlowNodeId ?? db.QueryFirstOrDefault<string>("SELECT n.Id FROM EthicFlowNode n JOIN EthicProgress p ON p.EthicFlowId = n.EthicFlowId WHERE p.Id = @EthicId AND n.Status = 0", vo);
                    return vo;
                }).ToList();
        }

        /// <summary>添加会议中还没有的人员</summary>
        public bool SaveUser(SaveMeetingUserBO bo)
        {
            if (Get(bo.Id) == null)
                return false;
            using (var db = SQLServerDAL.Open())
            {
                var have = db.Query<string>("SELECT UserId FROM MeetingUser WHERE MeetingId = @Id", new { bo.Id }).ToList();
                db.Execute(InsertUser, Users(bo.Id, bo.UserList.Where(u => !have.Contains(u.UserId))));
                return true;
            }
        }

        /// <summary>添加会议中还没有的审查项目</summary>
        public bool SaveEthic(SaveMeetingEthicBO bo)
        {
            if (Get(bo.Id) == null || bo.EthicList == null)
                return false;
            using (var db = SQLServerDAL.Open())
            {
                var have = db.Query<string>("SELECT EthicId FROM MeetingEthic WHERE MeetingId = @Id", new { bo.Id }).ToList();
                db.Execute(InsertEthic, Ethics(bo.Id, bo.EthicList.Where(e => !have.Contains(e.EthicId))));
                return true;
            }
        }

        public MeetingEthicVO GetMeetingEthic(string id)
        {
            using (var db = SQLServerDAL.Open())
                return db.QueryFirstOrDefault<MeetingEthicVO>("SELECT * FROM MeetingEthic WHERE Id = @id", new { id });
        }

        public bool SaveStatus(MeetingStatusBO bo)
        {
            using (var db = SQLServerDAL.Open())
                return db.Execute("UPDATE Meeting SET Status = @Status WHERE Id = @Id", new { bo.Status, bo.Id }) > 0;
        }

        /// <summary>会议及其人员、审查项目</summary>
        public MeetingVO Get(MeetingBO bo)
        {
            var vo = Get(bo.Id);
            if (vo == null)
                return null;
            using (var db = SQLServerDAL.Open())
            {
                vo.UserList = db.Query<MeetingUser>("SELECT * FROM MeetingUser WHERE MeetingId = @Id ORDER BY rowid", vo).ToList();
                vo.EthicList = db.Query<MeetingEthicVO>("SELECT * FROM MeetingEthic WHERE MeetingId = @Id ORDER BY rowid", vo).ToList();
            }
            return vo;
        }

        public override bool Delete(string id)
        {
            using (var db = SQLServerDAL.Open())
            {
                db.Execute("DELETE FROM MeetingUser WHERE MeetingId = @id; DELETE FROM MeetingEthic WHERE MeetingId = @id; DELETE FROM EthicMeetingVote WHERE MeetingId = @id", new { id });
                return db.Execute("DELETE FROM Meeting WHERE Id = @id", new { id }) > 0;
            }
        }

        /// <summary>会议 Id 的审查项目报告（ReportApi 选审查方式）</summary>
        public ReportProgressVO GetMeetingReport(MeetingBO bo)
        {
            return Report("e.MeetingId = @id", new { id = bo.Id }, bo.ReportApi);
        }

        /// <summary>伦理过程 ethicIds 在各会议中的审查项目报告</summary>
        public ReportProgressVO GetMeetingReport(List<string> ethicIds, OnlineInfo online, string api)
        {
            return Report("e.EthicId IN @ids", new { ids = ethicIds }, api);
        }

        private ReportProgressVO Report(string where, object args, string api)
        {
            if (ReportModes.TryGetValue(api ?? "", out int mode))
                where += " AND e.Mode = " + mode;
            using (var db = SQLServerDAL.Open())
            {
                var rows = db.Query("SELECT m.Name AS MeetingName, m.MeetingTime, e.EthicId, p.Name AS EthicName, s.Name AS StudyName, e.Mode, e.ReviewDecisions, " +
                    "(SELECT COUNT(*) FROM EthicMeetingVote v WHERE v.MeetingId = e.MeetingId AND v.EthicId = e.EthicId) AS VoteCount FROM MeetingEthic e JOIN Meeting m ON m.Id = e.MeetingId " +
                    "LEFT JOIN EthicProgress p ON p.Id = e.EthicId LEFT JOIN Study s ON s.Id = p.StudyId WHERE " + where + " ORDER BY m.MeetingTime, e.rowid", args)
                    .Select(r => ((IDictionary<string, object>)r).ToDictionary(c => c.Key, c => c.Value is DateTime t ? t.ToString("yyyy-MM-dd HH:mm:ss") : c.Value?.ToString())).ToList();
                return new ReportProgressVO { Api = api, Rows = rows, Total = rows.Count, Finished = rows.Count(r => !string.IsNullOrEmpty(r["ReviewDecisions"])) };
            }
        }

        /// <summary>有审查项目的会议，分页</summary>
        public List<EthicMeetingVO> GetEthicList(MeetingBO bo)
        {
            return Page<EthicMeetingVO>("FROM Meeting m WHERE EXISTS (SELECT 1 FROM MeetingEthic e WHERE e.MeetingId = m.Id)", "m.*, (SELECT COUNT(*) FROM MeetingEthic e WHERE e.MeetingId = m.Id) AS EthicCount", new DynamicParameters(), bo.PageInfo);
        }

        /// <summary>专家 UserId 参加的会议</summary>
        public List<MeetingVO> GetListByUserId(MeetingSearchBO bo)
        {
            var args = new DynamicParameters(new { bo.UserId });
            return Page<MeetingVO>("FROM Meeting m WHERE m.Id IN (SELECT MeetingId FROM MeetingUser WHERE UserId = @UserId)", "m.*", args, bo.PageInfo);
        }

        private static List<T> Page<T>(string from, string select, DynamicParameters args, PageInfo page)
        {
            args.Add("size", page.PageSize > 0 ? page.PageSize : -1);
            args.Add("offset", page.PageSize > 0 ? (Math.Max(page.PageIndex, 1) - 1) * page.PageSize : 0);
            using (var db = SQLServerDAL.Open())
            {
                page.RowCount = db.ExecuteScalar<int>("SELECT COUNT(*) " + from, args);
                return db.Query<T>("SELECT " + select + " " + from + " ORDER BY m.MeetingTime DESC, m.rowid LIMIT @size OFFSET @offset", args).ToList();
            }
        }

        public List<EthicMeetingVoteVO> GetEthicVoteList(MeetingBO bo)
        {
            using (var db = SQLServerDAL.Open())
                return db.Query<EthicMeetingVoteVO>("SELECT * FROM EthicMeetingVote WHERE MeetingId = @Id ORDER BY EthicId, rowid", new { bo.Id }).ToList();
        }

        /// <summary>参会人员本人对会议项目投票（再投覆盖）</summary>
        public bool SaveVoteResult(MeetingEthicVoteBO bo)
        {
            return System.Enum.IsDefined(typeof(VoteResult), bo.Result) && Vote(bo, "Result = @Result", "@Result, NULL");
        }

        /// <summary>参会人员本人的投票意见</summary>
        public bool SaveVoteCode(MeetingEthicVoteBO bo)
        {
            return Vote(bo, "Comment = @Comment", "0, @Comment");
        }

        private static bool Vote(MeetingEthicVoteBO bo, string set, string values)
        {
            var args = new { bo.MeetingId, bo.EthicId, bo.Online.UserId, bo.Result, bo.Comment, Id = Guid.NewGuid().ToString(), now = DateTime.Now };
            using (var db = SQLServerDAL.Open())
            {
                if (db.ExecuteScalar<int>("SELECT COUNT(*) FROM MeetingUser u JOIN MeetingEthic e ON e.MeetingId = u.MeetingId WHERE u.MeetingId = @MeetingId AND u.UserId = @UserId AND e.EthicId = @EthicId", args) == 0)
                    return false;
                return db.Execute("UPDATE EthicMeetingVote SET " + set + ", CreateTime = @now WHERE MeetingId = @MeetingId AND EthicId = @EthicId AND UserId = @UserId", args) > 0
                    || db.Execute("INSERT INTO EthicMeetingVote (Id, MeetingId, EthicId, UserId, Result, Comment, CreateTime) VALUES (@Id, @MeetingId, @EthicId, @UserId, " + values + ", @now)", args) > 0;
            }
        }

        /// <summary>票数统计，得票最多者为结果</summary>
        public MeetingVoteStatisticsVO GetVoteStatistics(string meetingId, string ethicId)
        {
            using (var db = SQLServerDAL.Open())
            {
                var counts = db.Query<(long Result, long Count)>("SELECT Result, COUNT(*) FROM EthicMeetingVote WHERE MeetingId = @meetingId AND EthicId = @ethicId AND Result > 0 GROUP BY Result", new { meetingId, ethicId })
                    .ToDictionary(c => (VoteResult)c.Result, c => (int)c.Count);
                int Of(VoteResult r) => counts.TryGetValue(r, out int n) ? n : 0;
                var top = counts.OrderByDescending(c => c.Value).ToList();
                return new MeetingVoteStatisticsVO
                {
                    Agree = Of(VoteResult.Agree), Modify = Of(VoteResult.Modify), Disagree = Of(VoteResult.Disagree), Abstain = Of(VoteResult.Abstain),
                    Total = counts.Values.Sum(),
                    Result = top.Count == 0 || (top.Count > 1 && top[1].Value == top[0].Value) ? null : top[0].Key.ToString()
                };
            }
        }

        /// <summary>人数、签到、投票、意见数与结果</summary>
        public VoteSummaryVO GetVoteSummary(string meetingId, string ethicId)
        {
            using (var db = SQLServerDAL.Open())
            {
                var s = db.QueryFirst<VoteSummaryVO>("SELECT (SELECT COUNT(*) FROM MeetingUser WHERE MeetingId = @meetingId) AS UserCount, (SELECT COUNT(*) FROM MeetingUser WHERE MeetingId = @meetingId AND IsSignin = 1) AS SigninCount, " +
                    "(SELECT COUNT(*) FROM EthicMeetingVote WHERE MeetingId = @meetingId AND EthicId = @ethicId AND Result > 0) AS VoteCount, (SELECT COUNT(*) FROM EthicMeetingVote WHERE MeetingId = @meetingId AND EthicId = @ethicId AND IFNULL(Comment, '') <> '') AS CommentCount",
                    new { meetingId, ethicId });
                s.Decision = GetVoteStatistics(meetingId, ethicId).Result;
                return s;
            }
        }

        public string GetVoteComment(string userId, string meetingId, string ethicId)
        {
            using (var db = SQLServerDAL.Open())
                return db.QueryFirstOrDefault<string>("SELECT Comment FROM EthicMeetingVote WHERE UserId = @userId AND MeetingId = @meetingId AND EthicId = @ethicId", new { userId, meetingId, ethicId });
        }

        /// <summary>会议 Id 的人员（UserId 为空时本人）签到</summary>
        public bool SigninMeeting(SigninMeetingBO bo)
        {
            return Signin(bo.Id, new[] { string.IsNullOrEmpty(bo.UserId) ? bo.Online.UserId : bo.UserId }) > 0;
        }

        public bool SigninMeeting(SigninMeetingMultipleBO bo)
        {
            return bo.UserIds != null && Signin(bo.Id, bo.UserIds) == bo.UserIds.Distinct().Count();
        }

        private static int Signin(string meetingId, IEnumerable<string> userIds)
        {
            using (var db = SQLServerDAL.Open())
                return db.Execute("UPDATE MeetingUser SET IsSignin = 1, SigninTime = @now WHERE MeetingId = @meetingId AND UserId IN @userIds", new { now = DateTime.Now, meetingId, userIds });
        }

        /// <summary>定时：一天内开始的会议，给参会人员发提醒邮件；返回发出的邮件数</summary>
        public int RemindMeetingTask()
        {
            List<MeetingVO> meetings;
            using (var db = SQLServerDAL.Open())
                meetings = db.Query<MeetingVO>("SELECT * FROM Meeting WHERE MeetingTime BETWEEN @now AND @end", new { now = DateTime.Now, end = DateTime.Now.AddDays(1) }).ToList();
            return meetings.Count(m => RemindMail.Send("SendMeetingRemindEmail", Get(new MeetingBO { Id = m.Id }).UserList.Select(u => u.UserId),
                new Dictionary<string, string> { ["MeetingName"] = m.Name, ["MeetingTime"] = m.MeetingTime?.ToString("yyyy-MM-dd HH:mm"), ["Address"] = m.Address }));
        }
    }
}
