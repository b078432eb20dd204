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

    /// <summary>角色及其用户的查询</summary>
    public class RoleUserListBO : BaseBO
    {
        public string RoleId { get; set; }
        /// <summary>只列真实项目的角色</summary>
        public bool SearchStudy { get; set; }
        public HeaderInfo mHeader { get; set; }
    }

    /// <summary>角色的全部权限</summary>
    public class RolePowerListBO
    {
        public string RoleId { get; set; }
        public List<string> PowerIdList { get; set; } = new List<string>();
    }

    /// <summary>项目角色的全部授权</summary>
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

    /// <summary>操作记录查询：可按用户</summary>
    public class ActionHistoryListBO : BaseBO
    {
        public string UserId { get; set; }
    }
}
