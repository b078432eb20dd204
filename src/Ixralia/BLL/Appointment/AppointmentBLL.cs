using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Ixralia.DAL;
using Ixralia.Model;
using Ixralia.Model.BO;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Customized;

namespace Ixralia.BLL
{
    /// <summary>角色的预约配置</summary>
    public class AppointmentConfigBLL : BaseBLL<AppointmentConfigVO, AppointmentConfigBO>
    {
        public List<AppointmentConfigVO> List(AppointmentConfigBO bo) => GetList(bo);

        public AppointmentConfigVO GetByRoleId(string roleId)
        {
            using (var db = SQLServerDAL.Open())
                return db.QueryFirstOrDefault<AppointmentConfigVO>("SELECT * FROM AppointmentConfig WHERE RoleId = @roleId ORDER BY rowid", new { roleId });
        }
    }

    /// <summary>医师排班（每天上下午的名额）</summary>
    public class AppointmentMainBLL
    {
        internal const string Booked = "(SELECT COUNT(*) FROM AppointmentItem i WHERE i.AppointmentMainId = m.Id AND i.Status <> 3)";
        private const string Select = "SELECT m.*, " + Booked + " AS BookedNum, m.LimitNum - " + Booked + " AS SurplusNum FROM AppointmentMain m ";

        /// <summary>排班，按配置、年、月、日筛选；Status 2 时只取今天起有名额的</summary>
        public List<AppointmentMainVO> List(AppointmentMainBO bo)
        {
            string where = "WHERE (@AppointmentConfigId IS NULL OR m.AppointmentConfigId = @AppointmentConfigId) AND (@Year = 0 OR m.Year = @Year) AND (@Month = 0 OR m.Month = @Month) AND (@Day = 0 OR m.Day = @Day)";
            if (bo.Status == 2)
                where += " AND m.AppointDate >= @today AND m.LimitNum > 0";
            return Query(where, bo);
        }

        /// <summary>同月其他配置中已有预约的排班</summary>
        public List<AppointmentMainVO> ListOther(AppointmentMainBO bo)
        {
            return Query("WHERE m.AppointmentConfigId <> IFNULL(@AppointmentConfigId, '') AND (@Year = 0 OR m.Year = @Year) AND (@Month = 0 OR m.Month = @Month) AND " + Booked + " > 0", bo);
        }

        private static List<AppointmentMainVO> Query(string where, AppointmentMainBO bo)
        {
            using (var db = SQLServerDAL.Open())
            {
                var list = db.Query<AppointmentMainVO>(Select + where + " ORDER BY m.AppointDate, m.PointTime",
                    new { AppointmentConfigId = string.IsNullOrEmpty(bo.AppointmentConfigId) ? null : bo.AppointmentConfigId, bo.Year, bo.Month, bo.Day, today = DateTime.Today }).ToList();
                bo.PageInfo.RowCount = list.Count;
                return list;
            }
        }

        /// <summary>按配置的星期为 StartDate 至 EndDate（或 Year 年 Month 月）生成还没有的上下午排班</summary>
        public bool AutoSave(AppointmentMainBO bo)
        {
            DateTime start = bo.StartDate ?? (bo.Year > 0 && bo.Month > 0 ? new DateTime(bo.Year, bo.Month, 1) : DateTime.Today);
            DateTime end = bo.EndDate ?? (bo.Year > 0 && bo.Month > 0 ? start.AddMonths(1).AddDays(-1) : start);
            return Generate(bo.AppointmentConfigId, start.Date, end.Date) >= 0;
        }

        private static int Generate(string configId, DateTime start, DateTime end)
        {
            using (var db = SQLServerDAL.Open())
            {
                var config = db.QueryFirstOrDefault<AppointmentConfigVO>("SELECT * FROM AppointmentConfig WHERE Id = @configId", new { configId });
                if (config == null || end < start)
                    return -1;
                var days = (config.Weekdays ?? "").Split(',').Select(d => d.Trim()).ToList();
                int count = 0;
                for (var date = start; date <= end; date = date.AddDays(1))
                    if (days.Contains(((int)date.DayOfWeek).ToString()))
                        foreach (int point in new[] { 1, 2 })
                            count += db.Execute("INSERT INTO AppointmentMain (Id, AppointmentConfigId, Year, Month, Day, AppointDate, PointTime, LimitNum) SELECT @Id, @configId, @Year, @Month, @Day, @date, @point, @LimitNum " +
                                "WHERE NOT EXISTS (SELECT 1 FROM AppointmentMain WHERE AppointmentConfigId = @configId AND Year = @Year AND Month = @Month AND Day = @Day AND PointTime = @point)",
                                new { Id = Guid.NewGuid().ToString(), configId, date.Year, date.Month, date.Day, date, point, config.LimitNum });
                return count;
            }
        }

        /// <summary>修改名额，不得少于已约人数</summary>
        public bool SaveList(List<AppointmentMainUpdateListBO> list)
        {
            using (var db = SQLServerDAL.Open())
                return list.Sum(i => db.Execute("UPDATE AppointmentMain SET LimitNum = @LimitNum WHERE Id = @Id AND @LimitNum >= (SELECT COUNT(*) FROM AppointmentItem WHERE AppointmentMainId = @Id AND Status <> 3)", i)) == list.Count && list.Count > 0;
        }

        /// <summary>角色 RoleId 的配置在 Year 年 Month 月可约的排班</summary>
        public List<AppointmentMainVO> ListAppointmentDay(AppointmentMainBO bo)
        {
            var config = new AppointmentConfigBLL().GetByRoleId(bo.RoleId);
            if (config == null)
                return new List<AppointmentMainVO>();
            bo.AppointmentConfigId = config.Id;
            bo.Status = 2;
            return List(bo);
        }

        /// <summary>配置本月起有排班的年月</summary>
        public List<AppointmentMainVO> GetYearMonth(string configId)
        {
            using (var db = SQLServerDAL.Open())
                return db.Query<AppointmentMainVO>("SELECT DISTINCT Year, Month FROM AppointmentMain WHERE AppointmentConfigId = @configId AND Year * 100 + Month >= @now ORDER BY Year, Month",
                    new { configId, now = DateTime.Today.Year * 100 + DateTime.Today.Month }).ToList();
        }

        /// <summary>定时：各配置生成今天起 DaysAhead 天内的排班；返回新生成数</summary>
        public int AutoSaveList()
        {
            using (var db = SQLServerDAL.Open())
                return db.Query<AppointmentConfigVO>("SELECT * FROM AppointmentConfig").ToList().Sum(c => Math.Max(0, Generate(c.Id, DateTime.Today, DateTime.Today.AddDays(c.DaysAhead))));
        }
    }

    /// <summary>预约：名额内预约、取消、调整与查看</summary>
    public class AppointmentItemBLL
    {
        private static readonly object bookLock = new object();
        private const string Select = "SELECT i.*, m.AppointDate, m.PointTime FROM AppointmentItem i JOIN AppointmentMain m ON m.Id = i.AppointmentMainId ";

        public int GetSurplusNum(string id)
        {
            using (var db = SQLServerDAL.Open())
                return db.QueryFirstOrDefault<int?>("SELECT m.LimitNum - " + AppointmentMainBLL.Booked + " FROM AppointmentMain m WHERE m.Id = @id", new { id }) ?? 0;
        }

        /// <summary>Status 为 Cancel 时取消预约 Id；否则在有余额且本人未约时新建预约</summary>
        public bool Save(AppointmentItemBO bo)
        {
            int cancel = (int)AppointmentType.Cancel;
            using (var db = SQLServerDAL.Open())
            {
                if (bo.Status == cancel)
                    return db.Execute("UPDATE AppointmentItem SET Status = @cancel WHERE Id = @Id AND Status <> @cancel", new { cancel, bo.Id }) > 0;
                string userId = string.IsNullOrEmpty(bo.UserId) ? bo.Online.UserId : bo.UserId;
                lock (bookLock)
                {
                    if (GetSurplusNum(bo.AppointmentMainId) <= 0 || db.ExecuteScalar<int>("SELECT COUNT(*) FROM AppointmentItem WHERE AppointmentMainId = @AppointmentMainId AND UserId = @userId AND Status <> @cancel", new { bo.AppointmentMainId, userId, cancel }) > 0)
                        return false;
                    bo.Id = Guid.NewGuid().ToString();
                    return db.Execute("INSERT INTO AppointmentItem (Id, AppointmentMainId, UserId, StudyId, NodeId, Status, Remark, CreateTime) VALUES (@Id, @AppointmentMainId, @userId, @StudyId, @NodeId, @Status, @Remark, @now)",
                        new { bo.Id, bo.AppointmentMainId, userId, bo.StudyId, bo.NodeId, bo.Status, bo.Remark, now = DateTime.Now }) > 0;
                }
            }
        }

        /// <summary>把预约 Id 调到有余额的排班 AppointmentMainId</summary>
        public bool SaveAdjust(AppointmentItemBO bo)
        {
            lock (bookLock)
                using (var db = SQLServerDAL.Open())
                    return GetSurplusNum(bo.AppointmentMainId) > 0 && db.Execute("UPDATE AppointmentItem SET AppointmentMainId = @AppointmentMainId WHERE Id = @Id AND Status <> 3", new { bo.AppointmentMainId, bo.Id }) > 0;
        }

        /// <summary>排班 AppointmentMainId 的、或用户（默认本人）的有效预约</summary>
        public List<AppointmentItemVO> List(AppointmentItemBO bo)
        {
            using (var db = SQLServerDAL.Open())
                return db.Query<AppointmentItemVO>(Select + "WHERE i.Status <> 3 AND " + (string.IsNullOrEmpty(bo.AppointmentMainId) ? "i.UserId = @UserId" : "i.AppointmentMainId = @AppointmentMainId") + " ORDER BY m.AppointDate, m.PointTime, i.rowid",
                    new { bo.AppointmentMainId, UserId = string.IsNullOrEmpty(bo.UserId) ? bo.Online.UserId : bo.UserId }).ToList();
        }

        public List<AppointmentItemVO> UserAppointmentInfoList(string userId, string nodeId)
        {
            using (var db = SQLServerDAL.Open())
                return db.Query<AppointmentItemVO>(Select + "WHERE i.UserId = @userId AND (@nodeId IS NULL OR i.NodeId = @nodeId) ORDER BY i.rowid DESC", new { userId, nodeId }).ToList();
        }

        /// <summary>用户在节点的有效预约；无则为空对象</summary>
        public UserAppointmentDayVO UserAppointmentInfo(string userId, string nodeId)
        {
            using (var db = SQLServerDAL.Open())
                return db.QueryFirstOrDefault<UserAppointmentDayVO>(Select + "WHERE i.UserId = @userId AND (@nodeId IS NULL OR i.NodeId = @nodeId) AND i.Status <> 3 ORDER BY i.rowid DESC", new { userId, nodeId }) ?? new UserAppointmentDayVO();
        }

        /// <summary>预约 id 的预约人及时间</summary>
        public AppointmentUserInfoVO GetUserInfo(string id)
        {
            using (var db = SQLServerDAL.Open())
                return db.QueryFirstOrDefault<AppointmentUserInfoVO>("SELECT i.UserId AS Id, i.NodeId, i.StudyId, i.Status, m.AppointDate, m.PointTime FROM AppointmentItem i JOIN AppointmentMain m ON m.Id = i.AppointmentMainId WHERE i.Id = @id", new { id });
        }

        /// <summary>节点的有效预约：项目、预约人、日期与上下午</summary>
        public StudySignForVO GetUserInfoByNodeId(string nodeId)
        {
            using (var db = SQLServerDAL.Open())
            {
                var item = db.QueryFirstOrDefault<AppointmentItemVO>(Select + "WHERE i.NodeId = @nodeId AND i.Status <> 3 ORDER BY i.rowid DESC", new { nodeId });
                if (item == null)
                    return null;
                var user = ExtensionData.GetUserList(new[] { item.UserId }, false).FirstOrDefault();
                return new StudySignForVO
                {
                    StudyId = item.StudyId,
                    NodeId = nodeId,
                    StudyName = db.QueryFirstOrDefault<string>("SELECT Name FROM Study WHERE Id = @StudyId", item),
                    Data = new Dictionary<string, string> { ["UserId"] = item.UserId, ["UserName"] = user?.Name, ["Email"] = user?.Email, ["AppointDate"] = item.AppointDate?.ToString("yyyy-MM-dd"), ["PointTime"] = item.PointTime.ToString() }
                };
            }
        }

        /// <summary>定时：明天的有效预约给预约人发提醒邮件（每条一次）；返回发出数</summary>
        public int AutoSendEmail()
        {
            using (var db = SQLServerDAL.Open())
            {
                var items = db.Query<AppointmentItemVO>(Select + "WHERE i.Status <> 3 AND i.RemindTime IS NULL AND m.AppointDate >= @from AND m.AppointDate < @to", new { from = DateTime.Today.AddDays(1), to = DateTime.Today.AddDays(2) }).ToList();
                int sent = 0;
                foreach (var i in items)
                    if (RemindMail.Send("SendAppointmentRemindEmail", new[] { i.UserId }, new Dictionary<string, string> { ["AppointDate"] = i.AppointDate?.ToString("yyyy-MM-dd"), ["PointTime"] = i.PointTime == 1 ? "上午" : "下午" }))
                        sent += db.Execute("UPDATE AppointmentItem SET RemindTime = @now WHERE Id = @Id", new { now = DateTime.Now, i.Id });
                return sent;
            }
        }
    }
}
