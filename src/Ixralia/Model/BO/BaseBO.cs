using System.Collections.Generic;
using Ixralia.Model.VO;

namespace Ixralia.Model.BO
{
    /// <summary>
    /// Base of the business objects: the id, the study, the caller's context and the paging
    /// </summary>
    public class BaseBO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public OnlineInfo Online { get; set; } = new OnlineInfo();
        public PageInfo PageInfo { get; set; } = new PageInfo();
    }

    /// <summary>Paging of a list: the query and, after the list is read, the full row count</summary>
    public class PageInfo
    {
        public string Keyword { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int RowCount { get; set; }
    }

    /// <summary>The signed-in caller of a request</summary>
    public class OnlineInfo
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string TenantId { get; set; }
        public string StudyId { get; set; }
        public string HospitalId { get; set; }
        public string SiteId { get; set; }
        public string Language { get; set; }
        public LoginRoleBO Role { get; set; }
    }

    /// <summary>The role the user holds in the current study</summary>
    public class LoginRoleBO
    {
        public string StudyId { get; set; }
        public string CurrentRoleId { get; set; }
        public string CurrentRoleName { get; set; }
        public RoleVO CurrentRole { get; set; }
    }

    /// <summary>The session of a signed-in user, kept in memcached under Sessionkey</summary>
    public class UserBO
    {
        public string Sessionkey { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Image { get; set; }
        public string TenantId { get; set; }
        public string TenantName { get; set; }
        public string HospitalId { get; set; }
        public string SiteId { get; set; }
        public List<StudyVO> StudyList { get; set; } = new List<StudyVO>();
        public LoginRoleBO LoginRole { get; set; } = new LoginRoleBO();
    }
}
