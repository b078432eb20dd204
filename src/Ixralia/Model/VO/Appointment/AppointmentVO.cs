/*
 * Models for role-based appointment booking. A per-role config sets the booking rules. Each main
 * record is one half-day slot holding its limit, booked and surplus counts. Each item is one
 * user's booking in a slot, with a status taken from AppointmentType. BO classes carry query and
 * update inputs, while the request and response classes carry slot edits, bookings, moves between
 * slots and per-day lists.
 */
using System;
using System.Collections.Generic;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Customized;

namespace Ixralia.Model
{
    public enum AppointmentType
    {
        /// <summary>
        /// Values start at 1, so 0 matches no member. AppointmentItemVO.Status stores these values
        /// as a plain int.
        /// </summary>
        BeforSubmit = 1,
        Submit = 2,
        Cancel = 3
    }
}

namespace Ixralia.Model.VO
{
    /// <summary>角色的预约配置：每半天名额、可约的星期（0 为周日）、提前生成的天数</summary>
    public class AppointmentConfigVO
    {
        public string Id { get; set; }
        public string RoleId { get; set; }
        public string Name { get; set; }
        public int LimitNum { get; set; }
        public string Weekdays { get; set; }
        public int DaysAhead { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>医师排班：某天上午（PointTime 1）或下午（2）的名额</summary>
    public class AppointmentMainVO
    {
        public string Id { get; set; }
        public string AppointmentConfigId { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
        public DateTime? AppointDate { get; set; }
        public int PointTime { get; set; }
        /// <summary>
        /// LimitNum, BookedNum and SurplusNum are all stored fields with setters. Nothing here
        /// derives one from the others, so whatever writes a slot must set each one.
        /// </summary>
        public int LimitNum { get; set; }
        public int BookedNum { get; set; }
        public int SurplusNum { get; set; }
    }

    public class AppointmentItemVO
    {
        public string Id { get; set; }
        public string AppointmentMainId { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string StudyId { get; set; }
        public string NodeId { get; set; }
        /// <summary>AppointmentType</summary>
        public int Status { get; set; }
        public string Remark { get; set; }
        public DateTime? CreateTime { get; set; }
        public DateTime? AppointDate { get; set; }
        public int PointTime { get; set; }
    }

    /// <summary>
    /// Adds no members; it is the item shape under another name.
    /// </summary>
    public class UserAppointmentDayVO : AppointmentItemVO { }

    public class AppointmentUserInfoVO
    {
        /// <summary>预约人 Id</summary>
        public string Id { get; set; }
        public string UserName { get; set; }
        public string NodeId { get; set; }
        public string StudyId { get; set; }
        public DateTime? AppointDate { get; set; }
        public int PointTime { get; set; }
        public int Status { get; set; }
    }

    public class AppointmentOkVO
    {
        public bool IsAppointment { get; set; }
    }
}

namespace Ixralia.Model.BO
{
    public class AppointmentConfigBO : BaseBO
    {
        public string RoleId { get; set; }
        public string Name { get; set; }
        public int LimitNum { get; set; }
        public string Weekdays { get; set; }
        public int DaysAhead { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>排班查询；Status 1 为全部（配置页），2 为今天起有名额的（预约）</summary>
    public class AppointmentMainBO : BaseBO
    {
        public string AppointmentConfigId { get; set; }
        public string RoleId { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// Both dates are nullable, so a query can leave either end of the range unset.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }

    /// <summary>
    /// Same Id and LimitNum pair as AppointmentMainUpdate in the request namespace, so a slot-limit
    /// edit can be carried over field for field.
    /// </summary>
    public class AppointmentMainUpdateListBO
    {
        public string Id { get; set; }
        public int LimitNum { get; set; }
    }

    public class AppointmentItemBO : BaseBO
    {
        public string AppointmentMainId { get; set; }
        public string UserId { get; set; }
        public string NodeId { get; set; }
        public int Status { get; set; }
        public string Remark { get; set; }
    }
}

namespace Ixralia.Model.TO.Request
{
    public class AppointmentConfigRequest : AppointmentConfigVO { }

    public class AppointmentMainRequest
    {
        public string AppointmentConfigId { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }

    public class SaveMainRequest
    {
        /// <summary>
        /// Not initialized, so a request built without Items leaves it null rather than empty.
        /// </summary>
        public List<AppointmentMainUpdate> Items { get; set; }
    }

    public class AppointmentMainUpdate
    {
        public string Id { get; set; }
        public int LimitNum { get; set; }
    }

    /// <summary>
    /// Has no Status field, unlike AppointmentItemBO, so a booking request cannot set its own
    /// status.
    /// </summary>
    public class AppointmentItemRequest
    {
        public string Id { get; set; }
        public string AppointmentMainId { get; set; }
        public string UserId { get; set; }
        public string StudyId { get; set; }
        public string NodeId { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>把预约 Id 调到排班 AppointmentMainId</summary>
    public class AppointmentAdjustRequest
    {
        public string Id { get; set; }
        public string AppointmentMainId { get; set; }
    }

    /// <summary>
    /// Names one day by its year, month and day numbers rather than by a DateTime.
    /// </summary>
    public class AppointmentItemDayRequest
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
    }
}

namespace Ixralia.Model.TO.Response
{
    public class AppointmentConfigResponse : AppointmentConfigVO { }

    public class AppointmentMainLimitResponse
    {
        public int Num { get; set; }
    }

    public class AppointmentItemDayListResponse
    {
        /// <summary>
        /// Both lists start empty, so a response built for a day with no bookings still holds two
        /// empty lists.
        /// </summary>
        public List<AppointmentItemVO> ListM { get; set; } = new List<AppointmentItemVO>();
        public List<AppointmentItemVO> ListA { get; set; } = new List<AppointmentItemVO>();
    }

    public class AppointmentSignForResponse
    {
        /// <summary>
        /// Wraps one StudySignForVO from the Customized namespace, which carries a key, the study
        /// and node ids, and a string-to-string data map.
        /// </summary>
        public StudySignForVO Entity { get; set; }
    }
}
