/*
 * Links a study role to its progress nodes, kept as one comma-separated id string, and carries a
 * bare user id and name.
 */
namespace Ixralia.Model.VO.Role
{
    /// <summary>角色在项目中负责的节点</summary>
    public class ProgressRoleVO
    {
        public string Id { get; set; }
        public string StudyId { get; set; }
        public string RoleId { get; set; }
        /// <summary>节点Id，逗号分隔</summary>
        public string ProgressIds { get; set; }
    }

    public class UserVO
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
    }
}
