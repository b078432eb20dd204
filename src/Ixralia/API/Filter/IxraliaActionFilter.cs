/*
 * Gates each Web API call on the app key header and a session, and turns an action's exception
 * into a logged, ordinary result. Before the action, the session's UserBO is read from memcached
 * by the session-key cookie. When there is none and an access token header is present,
 * CreateSession builds one from the account API and the database, caches it and sets the cookie. A
 * user that is found is left in the request properties under UserKey for the controllers. Refusals
 * and errors are sent as HTTP 200, with the reason in the ApiResult's SubCode.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Ixralia.Api;
using Ixralia.BLL;
using Ixralia.BLL.Factory;
using Ixralia.Common;
using Ixralia.Common.Tools;
using Ixralia.Model.BO;
using Ixralia.Model.Constant;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Response;

namespace Ixralia.API.Filter
{
    /// <summary>
    /// Checks the app key and the session of each call. A call without session that carries the
    /// IAM's access token gets a session made for the token's user.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class IxraliaActionFilter : ActionFilterAttribute
    {
        /// <summary>Key of the session's UserBO in the request properties</summary>
        public const string UserKey = "Ixralia.User";

        /// <summary>Session expiry, in seconds</summary>
        private const int SessionSeconds = 2 * 60 * 60;

        /// <summary>
        /// Set false to let calls without a session through; a user that is found is still
        /// attached.
        /// </summary>
        public bool IsNeedLogin { get; set; } = true;
        public bool IsNeedAppKey { get; set; } = true;

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var request = actionContext.Request;
            // Checked first, so a wrong app key is refused even when a valid session exists.
            if (IsNeedAppKey && Header(request, HeaderKey.AppKey) != Config.Setting("AppKey"))
            {
                actionContext.Response = Refuse(request, SubCode.AppKeyError);
                return;
            }
            // The cache key is the session-key cookie's value; a missing or non-UserBO entry
            // leaves user null.
            UserBO user = CacheHelper.Memcached.Get(Utils.GetCookies(BaseController.SESSION_KEY)) as UserBO;
            string token = Header(request, HeaderKey.AccessToken);
            // The token is only tried when the cookie gave no session, so an existing session wins
            // over a token.
            if (user == null && !string.IsNullOrEmpty(token))
            {
                user = CreateSession(token);
                // With IsNeedLogin false, a token that gives no user is not refused and the call
                // goes on without a user.
                if (user == null && IsNeedLogin)
                {
                    actionContext.Response = Refuse(request, SubCode.AccessTokenError);
                    return;
                }
            }
            if (user == null && IsNeedLogin)
            {
                actionContext.Response = Refuse(request, SubCode.NotLogin);
                return;
            }
            // Set only when found, so readers of this property must allow for it being absent on
            // calls that need no login.
            if (user != null)
                request.Properties[UserKey] = user;
        }

        public override void OnActionExecuted(HttpActionExecutedContext context)
        {
            // A result returned by the action passes unchanged; only failed actions are rewritten.
            if (context.Exception == null)
                return;
            Log.Callback("Error", context.Request.RequestUri + Environment.NewLine + context.Exception);
            // The exception message goes to the caller with SubCode.Error, still with status 200
            // like the refusals.
            context.Response = context.Request.CreateResponse(HttpStatusCode.OK,
                new ApiResult<CommonResponse> { SubCode = SubCode.Error, Message = context.Exception.Message });
        }

        /// <summary>
        /// The session for the IAM user of the token: studies, centres and role from the database,
        /// kept in memcached, its key set as cookie for this and later requests
        /// </summary>
        private static UserBO CreateSession(string token)
        {
            // No user for the token means nothing is cached and no cookie is set.
            UserBO user = AccountApi.GetUserByToken(token);
            if (user == null)
                return null;
            BLLSession session = SessionFactory.SessionService;
            // The "N" format gives 32 hex digits without hyphens; the same value serves as cache
            // key and cookie value.
            user.Sessionkey = Guid.NewGuid().ToString("N");
            user.StudyList = session.StudyBLL.GetListByUser(user.UserId);
            // Role, hospital and site come from the first study of the list; with no study, the
            // role is looked up with a null study id, and hospital and site become empty strings.
            var study = user.StudyList.Count > 0 ? user.StudyList[0] : null;
            user.LoginRole = session.RoleUserBLL.GetByUserId(user.UserId, study?.Id);
            var hospital = study != null && study.HospitalList.Count > 0 ? study.HospitalList[0] : null;
            user.HospitalId = hospital?.Id ?? "";
            user.SiteId = hospital?.SiteId ?? "";
            // Kept for SessionSeconds, 7200 seconds.
            CacheHelper.Memcached.Set(user.Sessionkey, user, SessionSeconds);
            var cookie = new HttpCookie(BaseController.SESSION_KEY, user.Sessionkey) { Path = "/", HttpOnly = true };
            // Setting the request cookie too lets code later in this same request that reads
            // cookies see the new key; the response cookie carries it to the client.
            HttpContext.Current.Request.Cookies.Set(cookie);
            HttpContext.Current.Response.Cookies.Set(cookie);
            return user;
        }

        /// <summary>The request header's value, or null</summary>
        internal static string Header(HttpRequestMessage request, string name)
        {
            // Several values of one header come back joined with commas.
            return request.Headers.TryGetValues(name, out var values) ? string.Join(",", values) : null;
        }

        private static HttpResponseMessage Refuse(HttpRequestMessage request, SubCode subCode)
        {
            // The SubCode's enum name doubles as the message.
            return request.CreateResponse(HttpStatusCode.OK, new ApiResult<CommonResponse> { SubCode = subCode, Message = subCode.ToString() });
        }
    }
}
