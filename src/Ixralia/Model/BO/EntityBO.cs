/*
 * Business objects for quality checks, subject visits and reminders. Each is built on BaseBO and
 * so carries its Id, StudyId, caller context and paging. IGCPRsidBO is the exception: it stands
 * alone with just a site id.
 */
using System;
using Ixralia.Model.Enum;

namespace Ixralia.Model.BO
{
    public class QualityConfigBO : BaseBO
    {
        public bool IsEnabled { get; set; }
        public int CheckCycle { get; set; }
        public string Remark { get; set; }
    }

    public class QualityTaskBO : BaseBO
    {
        public string Name { get; set; }
        public string HospitalId { get; set; }
        /// <summary>
        /// Nullable, so a task can be saved without a planned date.
        /// </summary>
        public DateTime? PlanDate { get; set; }
        public int Status { get; set; }
        public string Remark { get; set; }
    }

    public class QualityMonitorBO : BaseBO
    {
        public string QualityTaskId { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public int Status { get; set; }
    }

    public class GCPSubjectVisitBO : BaseBO
    {
        public string SubjectId { get; set; }
        public string VisitId { get; set; }
        public string VisitName { get; set; }
        public DateTime? VisitDate { get; set; }
        /// <summary>
        /// Typed by the VisitStatus enum, unlike the int Status fields of the quality classes.
        /// </summary>
        public VisitStatus Status { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>
    /// Declares nothing beyond the BaseBO fields.
    /// </summary>
    public class RemindConfigBO : BaseBO
    {
    }
}

namespace Ixralia.Model.BO
{
    /// <summary>A site of the IGCP platform</summary>
    public class IGCPRsidBO
    {
        public string SiteId { get; set; }
    }
}
