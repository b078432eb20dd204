/*
 * Defines the data for project quality control. Each project has one configuration with a check
 * cycle in days. Tasks are planned per hospital. Monitor points link to a task through
 * QualityTaskId. All three carry StudyId.
 */
using System;

namespace Ixralia.Model.VO.Quality
{
    /// <summary>项目质控配置，每个项目一条</summary>
    public class QualityConfigVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>质控周期（天）</summary>
        public int CheckCycle { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>质控任务</summary>
    public class QualityTaskVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string Name { get; set; }
        public string HospitalId { get; set; }
        /// <summary>
        /// Nullable, so a task can be recorded before a plan date is chosen.
        /// </summary>
        public DateTime? PlanDate { get; set; }
        public int Status { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>质控监查点</summary>
    public class QualityMonitorVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string QualityTaskId { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public int Status { get; set; }
    }
}
