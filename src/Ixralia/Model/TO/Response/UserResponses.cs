/*
 * Responses for sign-in and for switching context. The login answer carries the session key with
 * the user's role and tenant, and the switch answer returns the chosen study and hospital objects
 * with the role name.
 */
using Ixralia.Model.VO;

namespace Ixralia.Model.TO.Response
{
    /// <summary>登录信息</summary>
    public class LoginResponse
    {
        public string SessionKey { get; set; }
        public string RoleId { get; set; }
        public string RoleName { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string TrueName { get; set; }
        public string Image { get; set; }
        public string TenantId { get; set; }
        public string TenantName { get; set; }
    }

    /// <summary>切换后的研究项目、研究中心和角色</summary>
    public class SwitchLoginResponse
    {
        public StudyVO Study { get; set; }
        public HospitalVO Hospital { get; set; }
        public string RoleName { get; set; }
    }
}
