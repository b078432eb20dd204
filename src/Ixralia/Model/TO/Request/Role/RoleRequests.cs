/*
 * Request bodies for role and power work: role and power-node edits reuse the VO shapes. Grant
 * requests pair one role id with a list of power ids or project catalog entries. Action-history
 * requests either log one named call or page through one user's log.
 */
using System.Collections.Generic;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Role;

namespace Ixralia.Model.TO.Request.Role
{
    public class RoleRequest : RoleVO { }

    /// <summary>角色的全部权限</summary>
    public class RolePowerRequest
    {
        public string RoleId { get; set; }
        /// <summary>
        /// Initialized empty, so a request built without this list holds no ids rather than null.
        /// </summary>
        public List<string> PowerIdList { get; set; } = new List<string>();
    }

    public class PowerRequest : PowerNodeVO { }

    /// <summary>权限树的根</summary>
    public class ProjectPowerRequest
    {
        public string PowerId { get; set; }
    }

    /// <summary>项目角色的全部授权</summary>
    public class ProjectRolePowerRequest
    {
        public string RoleId { get; set; }
        public List<ProjectRolePowerVO> RoleFileCatalogList { get; set; } = new List<ProjectRolePowerVO>();
    }
}

namespace Ixralia.Model.TO.Request
{
    public class ActionHistoryRequest
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string Parameter { get; set; }
    }

    public class ActionHistoryListRequest : ListRequest
    {
        public string UserId { get; set; }
    }
}
