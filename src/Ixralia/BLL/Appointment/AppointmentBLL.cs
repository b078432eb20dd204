/*
 * Books appointments over three tables. Per-role configs hold the weekdays, slot limit and days
 * ahead. AppointmentMain holds one slot per date and half-day (PointTime 1 or 2) with its
 * LimitNum. AppointmentItem holds the bookings, where Status 3 marks a cancelled one that no
 * longer counts. Slots are generated from a config on request or by the scheduled AutoSaveList.
 * Bookings take a slot's remaining places under a static lock, and AutoSendEmail reminds each user
 * of tomorrow's booking once. Booked and remaining counts are computed in SQL from the items, not
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixralia.Model;
using Ixralia.Model.BO;
using Ixralia.Model.Common;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Customized;
using static Ixralia.BLL.EthicDb;
using static Ixralia.DAL.SQLServerDAL;

namespace Ixralia.BLL
{
    /// <summary>角色的预约配置</summary>
    public class AppointmentConfigBLL : BaseBLL<AppointmentConfigVO, AppointmentConfigBO>
    {
        public List<AppointmentConfigVO> List(AppointmentConfigBO bo) => GetList(bo);

        /// <summary>
        /// The role's config with the lowest rowid, or null when the role has none.
        /// </summary>
        public AppointmentConfigVO GetByRoleId(string roleId) => First<AppointmentConfigVO>("SELECT * FROM AppointmentConfig WHERE RoleId = @roleId ORDER BY rowid", new { roleId });

        public List<DataEntryVO> GetEntryList() => GetEntryList(new AppointmentConfigBO());
    }

    /// <summary>医师排班：每天上下午的名额</summary>
    public class AppointmentMainBLL
    {
        /// <summary>
        /// Correlated subquery counting a slot's live bookings; the enclosing query must alias the
        /// slot as m.
        /// </summary>
        internal const string BookedCountSql = "(SELECT COUNT(*) FROM AppointmentItem i WHERE i.AppointmentMainId = m.Id AND i.Status <> 3)";

        /// <summary>排班，按配置、年、月、日筛选；Status 2 时只取今天起有名额的</summary>
        public List<AppointmentMainVO> List(AppointmentMainBO bo)
        {
            // A null @AppointmentConfigId matches every config through IFNULL, and Day 0 matches
            // every day. For example, an empty config id with Day 0 lists every slot of the month.
            return Query("IFNULL(@AppointmentConfigId, m.AppointmentConfigId) = m.AppointmentConfigId AND @Day IN (0, m.Day)" + (bo.Status == 2 ? " AND m.AppointDate >= @today AND m.LimitNum > 0" : ""), bo);
        }

        /// <summary>同月其他配置中已有预约的排班</summary>
        public List<AppointmentMainVO> ListOther(AppointmentMainBO bo) => Query("m.AppointmentConfigId <> IFNULL(@AppointmentConfigId, '') AND " + BookedCountSql + " > 0", bo);

        private static List<AppointmentMainVO> Query(string where, AppointmentMainBO bo)
        {
            // Year and Month 0 mean any, and an empty config id is sent as null. SurplusNum is
            // LimitNum minus live bookings, e.g. a limit of 10 with 3 live bookings and 1
            // cancelled gives 7.
            var list = Query<AppointmentMainVO>("SELECT m.*, " + BookedCountSql + " AS BookedNum, m.LimitNum - " + BookedCountSql + " AS SurplusNum FROM AppointmentMain m WHERE @Year IN (0, m.Year) AND @Month IN (0, m.Month) AND " + where + " ORDER BY m.AppointDate, m.PointTime",
                new { AppointmentConfigId = string.IsNullOrEmpty(bo.AppointmentConfigId) ? null : bo.AppointmentConfigId, bo.Year, bo.Month, bo.Day, today = DateTime.Today });
            // No paging is applied, so RowCount is the full count; bo.PageInfo must be set before
            // the call.
            bo.PageInfo.RowCount = list.Count;
            return list;
        }

        /// <summary>按配置的星期为 StartDate 至 EndDate（或 Year 年 Month 月）生成还没有的上下午排班</summary>
        public bool AutoSave(AppointmentMainBO bo)
        {
            // Without explicit dates, Year and Month span the whole month, because the end is the
            // next month's 1st minus one day; with neither, only today is generated.
            DateTime start = bo.StartDate ?? (bo.Year > 0 && bo.Month > 0 ? new DateTime(bo.Year, bo.Month, 1) : DateTime.Today);
            DateTime end = bo.EndDate ?? (bo.Year > 0 && bo.Month > 0 ? start.AddMonths(1).AddDays(-1) : start);
            // Generate returns -1 for an unknown config or an end before the start; 0 new slots,
            // where all already exist, still counts as success.
            return Generate(bo.AppointmentConfigId, start.Date, end.Date) >= 0;
        }

        private static int Generate(string configId, DateTime start, DateTime end)
        {
            var config = First<AppointmentConfigVO>("SELECT * FROM AppointmentConfig WHERE Id = @configId", new { configId });
            if (config == null || end < start)
                return -1;
            // Weekdays is a comma list of DayOfWeek numbers, 0 for Sunday to 6 for Saturday, e.g.
            // "1,3" gives Mondays and Wednesdays; a null list matches no day.
            var days = (config.Weekdays ?? "").Split(',').Select(d => d.Trim()).ToList();
            int count = 0;
            // Each matching day gets a slot for PointTime 1 and 2 with the config's LimitNum. The
            // NOT EXISTS guard skips slots already present, so overlapping reruns do not duplicate
            // them.
            for (var date = start; date <= end; date = date.AddDays(1))
                if (days.Contains(((int)date.DayOfWeek).ToString()))
                    foreach (int point in new[] { 1, 2 })
                        count += Execute("INSERT INTO AppointmentMain (Id, AppointmentConfigId, Year, Month, Day, AppointDate, PointTime, LimitNum) SELECT @Id, @configId, @Year, @Month, @Day, @date, @point, @LimitNum " +
                            "WHERE NOT EXISTS (SELECT 1 FROM AppointmentMain WHERE AppointmentConfigId = @configId AND AppointDate = @date AND PointTime = @point)",
                            new { Id = Id(), configId, date.Year, date.Month, date.Day, date, point, config.LimitNum });
            return count;
        }

        /// <summary>修改名额，不得少于已约人数</summary>
        public bool SaveList(List<AppointmentMainUpdateListBO> list)
        {
            // A row updates only when its new limit is at least its live booking count. Sum runs
            // every update, and the result is true only when all rows updated; an empty list gives
            // false.
            return list.Count > 0 && list.Sum(i => Execute("UPDATE AppointmentMain SET LimitNum = @LimitNum WHERE Id = @Id AND @LimitNum >= (SELECT COUNT(*) FROM AppointmentItem WHERE AppointmentMainId = @Id AND Status <> 3)", i)) == list.Count;
        }

        /// <summary>角色 RoleId 的配置在 Year 年 Month 月可约的排班</summary>
        public List<AppointmentMainVO> ListAppointmentDay(AppointmentMainBO bo)
        {
            // A role without a config yields an empty list, since List would treat a null config
            // id as any config.
            bo.AppointmentConfigId = new AppointmentConfigBLL().GetByRoleId(bo.RoleId)?.Id;
            bo.Status = 2;
            return bo.AppointmentConfigId == null ? new List<AppointmentMainVO>() : List(bo);
        }

        /// <summary>配置本月起有排班的年月</summary>
        public List<AppointmentMainVO> GetYearMonth(string configId)
        {
            // Year*100+Month compares year-month pairs as one number, e.g. month 12 of year Y
            // (Y*100+12) sorts before month 1 of Y+1 (Y*100+101).
            return Query<AppointmentMainVO>("SELECT DISTINCT Year, Month FROM AppointmentMain WHERE AppointmentConfigId = @configId AND Year * 100 + Month >= @now ORDER BY Year, Month",
                new { configId, now = DateTime.Today.Year * 100 + DateTime.Today.Month });
        }

        /// <summary>定时：各配置生成今天起 DaysAhead 天内的排班；返回新生成数</summary>
        public int AutoSaveList()
        {
            // Each config generates from today through DaysAhead days ahead, inclusive; Math.Max
            // turns a config's -1 into 0, so the sum counts only new slots.
            return Query<AppointmentConfigVO>("SELECT * FROM AppointmentConfig").Sum(c => Math.Max(0, Generate(c.Id, DateTime.Today, DateTime.Today.AddDays(c.DaysAhead))));
        }
    }

    /// <summary>预约：名额内预约、取消、调整与查看</summary>
    public class AppointmentItemBLL
    {
        /// <summary>
        /// Shared by all instances, so in this process the remaining-places check and the following
        /// write run as one step.
        /// </summary>
        private static readonly object bookLock = new object();
        private const string SelectSql = "SELECT i.*, m.AppointDate, m.PointTime FROM AppointmentItem i JOIN AppointmentMain m ON m.Id = i.AppointmentMainId WHERE ";

        /// <summary>
        /// A missing slot gives 0 places, so it can't be booked or moved to.
        /// </summary>
        public int GetSurplusNum(string id) => First<int?>("SELECT m.LimitNum - " + AppointmentMainBLL.BookedCountSql + " FROM AppointmentMain m WHERE m.Id = @id", new { id }) ?? 0;

        /// <summary>Status 为 Cancel 时取消预约 Id；否则在有余额且本人未约时新建预约</summary>
        public bool Save(AppointmentItemBO bo)
        {
            // Already cancelled items are skipped, so a second cancel returns false.
            if (bo.Status == (int)AppointmentType.Cancel)
                return Execute("UPDATE AppointmentItem SET Status = 3 WHERE Id = @Id AND Status <> 3", new { bo.Id }) > 0;
            string userId = string.IsNullOrEmpty(bo.UserId) ? bo.Online.UserId : bo.UserId;
            // The checks run in order: places remain, then the user has no live booking on this
            // slot, then the insert; && stops at the first failure. bo.Id receives the new id.
            lock (bookLock)
                return GetSurplusNum(bo.AppointmentMainId) > 0 && First<int>("SELECT COUNT(*) FROM AppointmentItem WHERE AppointmentMainId = @AppointmentMainId AND UserId = @userId AND Status <> 3", new { bo.AppointmentMainId, userId }) == 0
                    && Execute("INSERT INTO AppointmentItem (Id, AppointmentMainId, UserId, StudyId, NodeId, Status, Remark, CreateTime) VALUES (@Id, @AppointmentMainId, @userId, @StudyId, @NodeId, @Status, @Remark, @now)",
                        new { Id = bo.Id = Id(), bo.AppointmentMainId, userId, bo.StudyId, bo.NodeId, bo.Status, bo.Remark, now = DateTime.Now }) > 0;
        }

        /// <summary>把预约 Id 调到有余额的排班 AppointmentMainId</summary>
        public bool SaveAdjust(AppointmentItemBO bo)
        {
            // Only live bookings move, and only the target slot's remaining places are checked.
            lock (bookLock)
                return GetSurplusNum(bo.AppointmentMainId) > 0 && Execute("UPDATE AppointmentItem SET AppointmentMainId = @AppointmentMainId WHERE Id = @Id AND Status <> 3", new { bo.AppointmentMainId, bo.Id }) > 0;
        }

        /// <summary>排班 AppointmentMainId 的，或用户（默认本人）的有效预约</summary>
        public List<AppointmentItemVO> List(AppointmentItemBO bo)
        {
            // Without AppointmentMainId, lists bo.UserId's bookings, or the caller's when it is
            // empty; the order is date, half-day, then insertion.
            return Query<AppointmentItemVO>(SelectSql + "i.Status <> 3 AND " + (string.IsNullOrEmpty(bo.AppointmentMainId) ? "i.UserId = @UserId" : "i.AppointmentMainId = @AppointmentMainId") + " ORDER BY m.AppointDate, m.PointTime, i.rowid",
                new { bo.AppointmentMainId, UserId = string.IsNullOrEmpty(bo.UserId) ? bo.Online.UserId : bo.UserId });
        }

        public List<AppointmentItemVO> UserAppointmentInfoList(string userId, string nodeId)
        {
            // Includes cancelled bookings, newest first; a null nodeId matches every node.
            return Query<AppointmentItemVO>(SelectSql + "i.UserId = @userId AND (@nodeId IS NULL OR i.NodeId = @nodeId) ORDER BY i.rowid DESC", new { userId, nodeId });
        }

        /// <summary>用户在节点的有效预约；无则为空对象</summary>
        public UserAppointmentDayVO UserAppointmentInfo(string userId, string nodeId)
        {
            return First<UserAppointmentDayVO>(SelectSql + "i.UserId = @userId AND (@nodeId IS NULL OR i.NodeId = @nodeId) AND i.Status <> 3 ORDER BY i.rowid DESC", new { userId, nodeId }) ?? new UserAppointmentDayVO();
        }

        /// <summary>预约 id 的预约人（Id）及时间</summary>
        public AppointmentUserInfoVO GetUserInfo(string id)
        {
            return First<AppointmentUserInfoVO>("SELECT i.UserId AS Id, i.NodeId, i.StudyId, i.Status, m.AppointDate, m.PointTime FROM AppointmentItem i JOIN AppointmentMain m ON m.Id = i.AppointmentMainId WHERE i.Id = @id", new { id });
        }

        /// <summary>节点的有效预约：项目、预约人、日期与上下午</summary>
        public StudySignForVO GetUserInfoByNodeId(string nodeId)
        {
            // Returns null overall when the node has no live booking.
            var item = First<AppointmentItemVO>(SelectSql + "i.NodeId = @nodeId AND i.Status <> 3 ORDER BY i.rowid DESC", new { nodeId });
            var user = item == null ? null : ExtensionData.GetUserList(new[] { item.UserId }, false).FirstOrDefault();
            return item == null ? null : new StudySignForVO
            {
                StudyId = item.StudyId, NodeId = nodeId, StudyName = First<string>("SELECT Name FROM Study WHERE Id = @StudyId", item),
                Data = new Dictionary<string, string> { ["UserId"] = item.UserId, ["UserName"] = user?.Name, ["Email"] = user?.Email, ["AppointDate"] = item.AppointDate?.ToString("yyyy-MM-dd"), ["PointTime"] = item.PointTime.ToString() }
            };
        }

        /// <summary>定时：明天的有效预约给预约人发提醒邮件，每条一次；返回发出数</summary>
        public int AutoSendEmail()
        {
            // Takes live bookings for tomorrow that have no RemindTime. RemindTime is set only
            // after a send that reports success, so a failed send is tried again on a later run.
            // PointTime 1 reads as morning, any other value as afternoon.
            return Query<AppointmentItemVO>(SelectSql + "i.Status <> 3 AND i.RemindTime IS NULL AND m.AppointDate = @day", new { day = DateTime.Today.AddDays(1) })
                .Count(i => RemindMail.Send("SendAppointmentRemindEmail", new[] { i.UserId }, new Dictionary<string, string> { ["AppointDate"] = i.AppointDate?.ToString("yyyy-MM-dd"), ["PointTime"] = i.PointTime == 1 ? "上午" : "下午" })
                    && Execute("UPDATE AppointmentItem SET RemindTime = @now WHERE Id = @Id", new { now = DateTime.Now, i.Id }) > 0);
        }
    }
}
