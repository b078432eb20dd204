/*
 * Request bodies for the signed-in user: switching to a study and hospital, changing or checking a
 * password, and registering a user with tenant, study and site in one body.
 */
using System.Collections.Generic;

namespace Ixralia.Model.TO.Request
{
    /// <summary>切换到一个研究项目或研究中心</summary>
    public class SwitchLoginRequest
    {
        /// <summary>
        /// Both ids are sent together, and SwitchLoginResponse answers with the matching study and
        /// hospital objects.
        /// </summary>
        public string StudyId { get; set; }
        public string HospitalId { get; set; }
    }

    public class UpdatePasswordRequest
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }

    public class VerifyPasswordRequest
    {
        public string Password { get; set; }
    }

    /// <summary>注册CRA: the IAM user, and the study and centre the user works in</summary>
    public class TenantUserCTMSRequest
    {
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Password { get; set; }
        public string TenantId { get; set; }
        public string TenantName { get; set; }
        public string StudyId { get; set; }
        public string SiteId { get; set; }
        /// <summary>
        /// A plain bool, so it is false when not set.
        /// </summary>
        public bool Enabled { get; set; }
    }
}
