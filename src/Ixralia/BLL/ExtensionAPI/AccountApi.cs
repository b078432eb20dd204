/*
 * Wraps calls to the IAM sign-in service and its user directory. Each method builds a path under
 * the IAMUrl setting, passes the caller's access token through ServiceClient.Send and reshapes the
 * JSON reply. User lists and single users are wrapped with Map; PIN and password actions are
 * reduced to a CommonResponse with ToCommon. The forgot-password and account links are built
 * locally without any request. ExtensionData looks up users by a list of ids and sends no token.
 */
using System;
using System.Collections.Generic;
using Ixralia.Common;
using Ixralia.Model.BO;
using Ixralia.Model.SSOLib.Configuration;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Common;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.UserLib.Info;
using Ixralia.Model.UserLib.Response;
using Newtonsoft.Json.Linq;

namespace Ixralia.BLL
{
    /// <summary>Client of the cloud IAM sign-in service (setting IAMUrl)</summary>
    public static class AccountApi
    {
        /// <summary>
        /// Plain concatenation: no slash is added or trimmed between the setting and the path, so
        /// the setting and each path must fit together as written.
        /// </summary>
        private static string Url(string path) => Config.Setting("IAMUrl") + path;

        /// <summary>The user of an access token the IAM issued, or null when the IAM refuses it</summary>
        public static UserBO GetUserByToken(string token)
        {
            // Send fills Body only on success, so any refusal gives null here; the status and
            // message of the refusal are dropped.
            return ServiceClient.Send<UserBO>("GET", Url("/user"), token).Body;
        }

        /// <summary>Whether the IAM still knows the caller's token</summary>
        public static ApiResult<CommonResponse> CheckUser(HeaderInfo header)
        {
            // Only success or failure matters: the parsed user is discarded by ToCommon, and a 401
            // shows as AccessTokenError.
            return ServiceClient.Send<UserInfo>("GET", Url("/user"), header.AccessToken).ToCommon();
        }

        /// <summary>The users of the caller's tenant</summary>
        public static ApiResult<UserInfoListResponse> GetUserListByUrl(HeaderInfo header)
        {
            return GetUserList(header, "/users");
        }

        public static ApiResult<UserInfoListResponse> GetUserListByStudy(HeaderInfo header, string studyId)
        {
            // A null studyId is sent as an empty value, and the id is URL-escaped so characters
            // such as & cannot split the query.
            return GetUserList(header, "/users?studyId=" + Uri.EscapeDataString(studyId ?? ""));
        }

        public static ApiResult<UserInfoListResponse> GetUserListBySite(HeaderInfo header, string studyId, string siteId)
        {
            return GetUserList(header, "/users?studyId=" + Uri.EscapeDataString(studyId ?? "") + "&siteId=" + Uri.EscapeDataString(siteId ?? ""));
        }

        private static ApiResult<UserInfoListResponse> GetUserList(HeaderInfo header, string path)
        {
            // Map builds the response only on success; on failure Body is null and SubCode and
            // Message carry the refusal.
            return ServiceClient.Send<List<UserInfo>>("GET", Url(path), header.AccessToken).Map(list => new UserInfoListResponse { List = list });
        }

        public static ApiResult<UserInfoResponse> GetUser(HeaderInfo header, string tenantId)
        {
            // The tenant id is escaped into the query the same way, with null sent as empty; a
            // refusal leaves Body null.
            return ServiceClient.Send<UserInfo>("GET", Url("/user?tenantId=" + Uri.EscapeDataString(tenantId ?? "")), header.AccessToken).Map(user => new UserInfoResponse { User = user });
        }

        /// <summary>The IAM sends the caller a new PIN</summary>
        public static ApiResult<CommonResponse> PINGenerate(HeaderInfo header, string tenantId)
        {
            // The reply body is ignored; ToCommon turns success into IsSuccess true with Count 1,
            // and anything else into false with 0.
            return ServiceClient.Send<JObject>("POST", Url("/pin"), header.AccessToken, new { TenantId = tenantId }).ToCommon();
        }

        public static ApiResult<CommonResponse> PINVerify(HeaderInfo header, string tenantId, string pin)
        {
            return ServiceClient.Send<JObject>("POST", Url("/pin/verify"), header.AccessToken, new { TenantId = tenantId, Pin = pin }).ToCommon();
        }

        public static ApiResult<CommonResponse> UpdatePassword(HeaderInfo header, UpdatePasswordRequest request)
        {
            // The whole request object is serialized as the JSON body, so every public field of it
            // reaches the IAM.
            return ServiceClient.Send<JObject>("POST", Url("/password"), header.AccessToken, request).ToCommon();
        }

        public static ApiResult<CommonResponse> VerifyPassword(HeaderInfo header, VerifyPasswordRequest request)
        {
            return ServiceClient.Send<JObject>("POST", Url("/password/verify"), header.AccessToken, request).ToCommon();
        }

        /// <summary>The IAM's page for a forgotten password, in the caller's language</summary>
        public static ApiResult<ForgetPasswordUrlResponse> ForgetPassword(HeaderInfo header)
        {
            // No request is made; the URL is only built, with LangKey appended as given, without
            // escaping.
            return new ApiResult<ForgetPasswordUrlResponse> { Body = new ForgetPasswordUrlResponse { Url = Url(SSOPath.ForgetPassword + "?lang=" + header.LangKey) } };
        }

        /// <summary>The IAM's account management page, in the caller's language</summary>
        public static ApiResult<AccountUrlResponse> GetAccountUrl(HeaderInfo header)
        {
            return new ApiResult<AccountUrlResponse> { Body = new AccountUrlResponse { Url = Url(SSOPath.Account + "?lang=" + header.LangKey) } };
        }

        /// <summary>Registers the user with the IAM; gives the new user's id, or null when the IAM refuses</summary>
        public static string Register(TenantUserCTMSRequest request)
        {
            // Studies maps the one study to its site: {"S1": ["X1"]} with a site, {"S1": []}
            // without one, and an empty map when no study is given.
            var studies = new Dictionary<string, string[]>();
            if (!string.IsNullOrEmpty(request.StudyId))
                studies[request.StudyId] = string.IsNullOrEmpty(request.SiteId) ? new string[0] : new[] { request.SiteId };
            var body = new { request.UserName, request.Name, request.Email, request.Phone, request.Password, request.TenantId, request.TenantName, request.Enabled, Studies = studies };
            // Sent without a token. On a refusal Body is null, and ?. makes the result null
            // instead of throwing; a reply without UserId also gives null.
            return (string)ServiceClient.Send<JObject>("POST", Url("/users"), null, body).Body?["UserId"];
        }
    }

    /// <summary>Users of the cloud IAM by id</summary>
    public static class ExtensionData
    {
        public static List<UserInfo> GetUserList(string[] ids, bool includeDisabled)
        {
            // Ids are joined by commas before escaping, so ["a","b"] with false gives
            // ids=a%2Cb&includeDisabled=false; bool.ToString gives "False", hence ToLower.
            string url = Config.Setting("IAMUrl") + "/users?ids=" + Uri.EscapeDataString(string.Join(",", ids)) + "&includeDisabled=" + includeDisabled.ToString().ToLower();
            // A refused call yields an empty list rather than null, so callers such as
            // RemindMail.Emails can enumerate it directly.
            return ServiceClient.Send<List<UserInfo>>("GET", url).Body ?? new List<UserInfo>();
        }
    }
}
