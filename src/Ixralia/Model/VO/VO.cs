/*
 * Defines the core data shapes. A study carries its research centres. A role belongs to a study
 * and lists its users. A subject's current visit has a VisitStatus and an optional date. A
 * reminder configuration is looked up by Flag and holds an email title and body. The user record
 * returned by the IGCP platform has its JSON keys mapped onto properties.
 */
using System;
using System.Collections.Generic;
using Ixralia.Model.Enum;
using Newtonsoft.Json;

namespace Ixralia.Model.VO
{
    /// <summary>研究项目</summary>
    public class StudyVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>研究中心</summary>
        public List<HospitalVO> HospitalList { get; set; } = new List<HospitalVO>();
    }

    /// <summary>研究中心</summary>
    public class HospitalVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string SiteId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>角色</summary>
    public class RoleVO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>所属项目</summary>
        public string StudyId { get; set; }
        public string TenantId { get; set; }
        public string Remark { get; set; }
        /// <summary>角色的用户</summary>
        public List<RoleUserVO> UserList { get; set; }
    }

    /// <summary>受试者当前访视</summary>
    public class GCPSubjectVisitVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        /// <summary>受试者Id</summary>
        public string SubjectId { get; set; }
        public string VisitId { get; set; }
        public string VisitName { get; set; }
        public DateTime? VisitDate { get; set; }
        public VisitStatus Status { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>提醒配置</summary>
    public class RemindConfigVO
    {
        public string Id { get; set; }
        /// <summary>配置标识，代码按此取配置</summary>
        public string Flag { get; set; }
        public string Name { get; set; }
        /// <summary>邮件标题</summary>
        public string Title { get; set; }
        /// <summary>邮件内容</summary>
        public string Content { get; set; }
        public bool IsEnabled { get; set; }
    }
}

namespace Ixralia.Model.VO
{
    /// <summary>A user as the IGCP platform gives it</summary>
    public class IGCPUserInfoVO
    {
        /// <summary>
        /// The platform sends lowercase snake_case keys such as real_name. These attributes make
        /// Newtonsoft map them both when reading and when writing, so renaming a property leaves
        /// the key in the JSON unchanged.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("account")]
        public string Account { get; set; }
        [JsonProperty("real_name")]
        public string RealName { get; set; }
        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("mobile")]
        public string Mobile { get; set; }
        [JsonProperty("site_id")]
        public string SiteId { get; set; }
    }
}
