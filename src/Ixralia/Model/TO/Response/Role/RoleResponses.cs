/*
 * Response shapes for powers: a project's power nodes, a role's granted power ids and file-catalog
 * ids as two separate id lists, and the current user's navigation as power nodes.
 */
using System.Collections.Generic;
using Ixralia.Model.VO.Role;

namespace Ixralia.Model.TO.Response.Role
{
    public class ProjectPowerResponse
    {
        public List<PowerNodeVO> PowerList { get; set; }
    }

    /// <summary>角色的权限Id与文件目录Id</summary>
    public class ProjectRolePowerListResponse
    {
        public List<string> RolePowerList { get; set; }
        public List<string> RoleFileCatalogList { get; set; }
    }
}

namespace Ixralia.Model.TO.Response.Power
{
    /// <summary>当前用户的导航</summary>
    public class GetPowerByUserResponse
    {
        public List<PowerNodeVO> NavList { get; set; }
    }
}
