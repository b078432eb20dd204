/*
 * Defines the data for roles and permissions. RoleUserVO places a user in a role within a study.
 * Permission nodes nest by ParentId and are flagged as menus or not. A role's grants come as
 * permissions, file catalogs, or one ProjectRolePowerVO that may name either or both.
 * ActionHistoryVO records a user's call with its URL and parameters, and the detail form adds the
 * study name.
 */
using System;
using System.Collections.Generic;

namespace Ixralia.Model.VO
{
    /// <summary>用户在项目中的角色</summary>
    public class RoleUserVO
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public string StudyId { get; set; }
        public string RoleId { get; set; }
    }
}

namespace Ixralia.Model.VO.Role
{
    /// <summary>权限（菜单或功能），按 ParentId 成树</summary>
    public class PowerNodeVO
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string Icon { get; set; }
        public int SortIndex { get; set; }
        /// <summary>是否菜单（网站地图只含菜单）</summary>
        public bool IsMenu { get; set; }
        public List<PowerNodeVO> Children { get; set; }
        /// <summary>
        /// ItemList gives callers a non-null list even when Children is null. In that case it
        /// builds a new, unstored list on every read. JsonIgnore keeps it out of the JSON so the
        /// children are not written twice.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<PowerNodeVO> ItemList => Children ?? new List<PowerNodeVO>();
    }

    /// <summary>角色的权限</summary>
    public class RolePowerVO
    {
        public string Id { get; set; }
        public string RoleId { get; set; }
        public string PowerId { get; set; }
    }

    /// <summary>角色可见的文件目录</summary>
    public class RoleFileCatalogVO
    {
        public string Id { get; set; }
        public string RoleId { get; set; }
        public string FileCatalogId { get; set; }
    }

    /// <summary>项目角色的一项授权：权限、文件目录或两者</summary>
    public class ProjectRolePowerVO
    {
        public string PowerId { get; set; }
        public string FileCatalogId { get; set; }
    }

    /// <summary>操作记录</summary>
    public class ActionHistoryVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>操作名称</summary>
        public string Name { get; set; }
        public string Url { get; set; }
        /// <summary>操作参数</summary>
        public string Parameter { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>操作记录详情</summary>
    public class ActionHistoryDetailVO : ActionHistoryVO
    {
        public string StudyName { get; set; }
    }
}
