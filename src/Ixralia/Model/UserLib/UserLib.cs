/*
 * Cloud IAM user data and the response wrappers around it: user lists and single users, cloud file
 * lists, an upload token with its URL, and the URLs for password reset and account pages.
 */
using System.Collections.Generic;
using Ixralia.Model.FTP;
using Ixralia.Model.UserLib.Info;

namespace Ixralia.Model.UserLib.Info
{
    /// <summary>A user of the cloud IAM</summary>
    public class UserInfo
    {
        /// <summary>
        /// Id reads this value through an expression-bodied getter, so the two never differ and Id
        /// cannot be set on its own.
        /// </summary>
        public string UserId { get; set; }
        /// <summary>Same as UserId</summary>
        public string Id => UserId;
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        /// <summary>Cloud file id of the user's picture</summary>
        public string Image { get; set; }
        public string TenantId { get; set; }
        public string TenantName { get; set; }
        public bool Enabled { get; set; }
    }
}

namespace Ixralia.Model.UserLib.Response
{
    public class UserInfoListResponse
    {
        /// <summary>
        /// Not initialized, so the list is null until it is filled.
        /// </summary>
        public List<UserInfo> List { get; set; }
    }

    public class UserInfoResponse
    {
        public UserInfo User { get; set; }
    }

    public class FileInfoListResponse
    {
        public List<CloudFileVO> List { get; set; }
    }

    /// <summary>Upload token of the cloud file service for one control</summary>
    public class TokenResponse
    {
        public string Token { get; set; }
        public string UploadUrl { get; set; }
    }

    public class ForgetPasswordUrlResponse
    {
        public string Url { get; set; }
    }

    public class AccountUrlResponse
    {
        public string Url { get; set; }
    }
}
