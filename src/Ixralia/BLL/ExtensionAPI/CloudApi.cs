using System;
using System.Collections.Generic;
using System.Linq;
using Ixralia.Common;
using Ixralia.Model.FTP;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Common;
using Ixralia.Model.TO.Response;
using Ixralia.Model.UserLib.Response;
using Ixralia.Model.UserLib.Info;
using Ixralia.Model.BO;
using Ixralia.Model.VO;
using Newtonsoft.Json.Linq;

namespace Ixralia.BLL
{
    /// <summary>Client of the cloud file service (setting CloudFileUrl)</summary>
    public static class CloudApi
    {
        private static string Url(string path) => Config.Setting("CloudFileUrl") + path;

        public static ApiResult<FileInfoListResponse> GetFileList(string[] ids)
        {
            return ServiceClient.Send<List<CloudFileVO>>("GET", Url("/files?ids=" + Uri.EscapeDataString(string.Join(",", ids)))).Map(list => new FileInfoListResponse { List = list });
        }

        /// <summary>The file's info; for a file the service doesn't know, Failure with an info that has no preview</summary>
        public static ApiResult<CloudFileVO> GetFile(string id)
        {
            var file = GetFileList(new[] { id ?? "" }).Body?.List.FirstOrDefault();
            return file != null
                ? new ApiResult<CloudFileVO> { Body = file }
                : new ApiResult<CloudFileVO> { SubCode = SubCode.Failure, Message = "file not found", Body = new CloudFileVO { Id = id } };
        }

        /// <summary>A token that lets the caller upload files of the control</summary>
        public static ApiResult<TokenResponse> NewToken(string controlId, HeaderInfo header)
        {
            return ServiceClient.Send<TokenResponse>("POST", Url("/token"), header.AccessToken, new { ControlId = controlId });
        }
    }

    /// <summary>Client of the IGCP platform (setting IGCPUrl)</summary>
    public static class IGCPApi
    {
        /// <summary>The users of the site, as IGCP gives them</summary>
        public static List<IGCPUserInfoVO> GetUserListBySiteId(IGCPRsidBO bo)
        {
            string url = Config.Setting("IGCPUrl") + "/site/users?siteId=" + Uri.EscapeDataString(bo.SiteId ?? "");
            return ServiceClient.Send<List<IGCPUserInfoVO>>("GET", url).Body ?? new List<IGCPUserInfoVO>();
        }

        /// <summary>The roles of the site</summary>
        public static List<RoleVO> GetRoleListBySiteId(string siteId)
        {
            return ServiceClient.Send<List<RoleVO>>("GET", Config.Setting("IGCPUrl") + "/site/roles?siteId=" + Uri.EscapeDataString(siteId ?? "")).Body ?? new List<RoleVO>();
        }

        /// <summary>Posts the JSON to the platform's path bo.Url; true when it took it</summary>
        public static bool SynchronizationIGCP(TranferIGCPBO bo)
        {
            return ServiceClient.Send<JToken>("POST", Config.Setting("IGCPUrl") + "/" + bo.Url, null, JToken.Parse(bo.JsonData)).SubCode == SubCode.Success;
        }

        /// <summary>One page of the platform's reminders</summary>
        public static ListResponse<DropDownListItemVO> GetRemindList(int pageIndex, int pageSize)
        {
            return ServiceClient.Send<ListResponse<DropDownListItemVO>>("GET", Config.Setting("IGCPUrl") + $"/remind/list?pageIndex={pageIndex}&pageSize={pageSize}").Body ?? new ListResponse<DropDownListItemVO>();
        }

        /// <summary>IGCP's users as users of the program</summary>
        public static List<UserInfo> ChangeSiteUserList(List<IGCPUserInfoVO> list)
        {
            return list.Select(u => new UserInfo { UserId = u.Id, UserName = u.Account, Name = u.RealName, Email = u.Email, Phone = u.Mobile, TenantId = u.SiteId, Enabled = true }).ToList();
        }
    }
}
