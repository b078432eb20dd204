/*
 * Business objects for roles, role members, role powers, role file catalog lists, menu powers and
 * action history. Most derive from BaseBO, but RolePowerListBO and RoleFileCatalogListBO do not,
 * so whatever BaseBO carries is absent from those two.
 */
using System.Collections.Generic;
using Ixralia.Model.TO.Common;
using Ixralia.Model.VO.Role;

namespace Ixralia.Model.BO.Role
{
    public class RoleBO : BaseBO
    {
        public string Name { get; set; }
        public string TenantId { get; set; }
        public string Remark { get; set; }
    }

    public class RoleUserListBO : BaseBO
    {
        public string RoleId { get; set; }
        public bool SearchStudy { get; set; }
        /// <summary>
        /// Carries the values read from the request headers (AppKey, AccessToken, LangKey,
        /// Password) along with the member query.
        /// </summary>
        public HeaderInfo mHeader { get; set; }
    }

    public class RolePowerListBO
    {
        public string RoleId { get; set; }
        /// <summary>
        /// Starts empty, so a role with no power ids gives an empty list rather than null.
        /// </summary>
        public List<string> PowerIdList { get; set; } = new List<string>();
    }

    public class RoleFileCatalogListBO
    {
        public string RoleId { get; set; }
        public List<ProjectRolePowerVO> BOList { get; set; } = new List<ProjectRolePowerVO>();
    }

    public class PowerBO : BaseBO
    {
        public string ParentId { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string Icon { get; set; }
        public int SortIndex { get; set; }
        public bool IsMenu { get; set; }
    }
}

namespace Ixralia.Model.BO
{
    public class ActionHistoryBO : BaseBO
    {
        public string UserId { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string Parameter { get; set; }
    }

    public class ActionHistoryListBO : BaseBO
    {
        public string UserId { get; set; }
    }
}
