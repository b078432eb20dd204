/*
 * Models for system tasks and personal reminders, spread across namespaces: a two-state TaskStatus
 * enum, the task and reminder records, BO query objects, and paged request filters. In the
 * query-side classes Status and IsRead are nullable, so a filter can leave them unset, while the
 * records hold plain values.
 */
using System;
using Ixralia.Model.Lab;

namespace Ixralia.Model.Lab
{
    /// <summary>任务状态</summary>
    public enum TaskStatus
    {
        /// <summary>
        /// Explicit values keep the numbers stable if the members are reordered.
        /// </summary>
        New = 0,
        Admitted = 1
    }
}

namespace Ixralia.Model.VO.Task
{
    /// <summary>系统任务：到期的运行节点交给其责任角色</summary>
    public class TaskVo
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string ProgressId { get; set; }
        public string RoleId { get; set; }
        public string Name { get; set; }
        public DateTime? DueDate { get; set; }
        public TaskStatus Status { get; set; }
        public string AdmitUserId { get; set; }
        public DateTime? AdmitTime { get; set; }
        public DateTime? CreateTime { get; set; }
    }

    /// <summary>个人提醒</summary>
    public class TaskRemindVo
    {
        public string Id { get; set; }
        public string RemindId { get; set; }
        public string StudyId { get; set; }
        public string ProgressId { get; set; }
        public string UserId { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public bool IsRead { get; set; }
        public DateTime? CreateTime { get; set; }
    }
}

namespace Ixralia.Model.BO.Task
{
    public class TaskBo : BO.BaseBO
    {
        public TaskStatus? Status { get; set; }
    }

    public class TaskRemindBo : BO.BaseBO
    {
        public bool? IsRead { get; set; }
    }
}

namespace Ixralia.Model.TO.Request.Task
{
    /// <summary>
    /// Inherits Keyword, PageIndex and PageSize from ListRequest, so task lists page by the same
    /// rules. StudyId narrows the list to one study.
    /// </summary>
    public class TaskRequest : ListRequest
    {
        public string StudyId { get; set; }
        public TaskStatus? Status { get; set; }
    }

    public class TaskRemindRequest : ListRequest
    {
        public string StudyId { get; set; }
        public bool? IsRead { get; set; }
    }
}
