using System;
using System.Net.Http;
using System.Web.Http;
using Ixralia.API.Filter;
using Ixralia.BLL.Factory;
using Ixralia.Common;
using Ixralia.Model.BO;
using Ixralia.Model.Constant;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Common;
using Ixralia.Model.TO.Response;

namespace Ixralia.Api
{
    /// <summary>
    /// The caller of a request: the session's user, its online info and language
    /// </summary>
    public class ApiContext
    {
        public UserBO User { get; set; }
        public OnlineInfo Online { get; set; }
        public string Language { get; set; }
    }

    /// <summary>
    /// Base of the API controllers: the session of business classes, the caller's context and
    /// headers, and the helpers that build the answers
    /// </summary>
    [IxraliaActionFilter]
    public abstract class BaseController : ApiController
    {
        /// <summary>Name of the cookie whose value is the session key (UserBO.Sessionkey)</summary>
        public const string SESSION_KEY = "Sessionkey";

        private ApiContext context;
        private HeaderInfo header;

        protected BLLSession mSession => SessionFactory.SessionService;

        /// <summary>The signed-in caller; set by IxraliaActionFilter from the session</summary>
        protected ApiContext mContext => context ?? (context = CreateContext(Request?.Properties.TryGetValue(IxraliaActionFilter.UserKey, out var user) == true ? (UserBO)user : null, mHeader.LangKey));

        protected HeaderInfo mHeader => header ?? (header = new HeaderInfo
        {
            AppKey = HeaderValue(HeaderKey.AppKey),
            AccessToken = HeaderValue(HeaderKey.AccessToken),
            LangKey = HeaderValue(HeaderKey.LangKey) ?? "zh-CN",
            Password = HeaderValue(HeaderKey.Password)
        });

        internal static ApiContext CreateContext(UserBO user, string language)
        {
            var online = new OnlineInfo { Language = language };
            if (user != null)
            {
                online.UserId = user.UserId;
                online.UserName = user.UserName;
                online.TenantId = user.TenantId;
                online.StudyId = user.LoginRole?.StudyId;
                online.HospitalId = user.HospitalId;
                online.SiteId = user.SiteId;
                online.Role = user.LoginRole;
            }
            return new ApiContext { User = user, Online = online, Language = language };
        }

        private string HeaderValue(string name)
        {
            return Request == null ? null : IxraliaActionFilter.Header(Request, name);
        }

        [NonAction]
        protected ApiResult<CommonResponse> CallbackData(bool result)
        {
            return CallbackData(result ? 1 : 0);
        }

        [NonAction]
        protected ApiResult<CommonResponse> CallbackData(int count)
        {
            return new ApiResult<CommonResponse> { SubCode = count > 0 ? SubCode.Success : SubCode.Failure, Body = new CommonResponse { IsSuccess = count > 0, Count = count } };
        }

        [NonAction]
        protected ApiResult<T> CallbackData<T>(T response)
        {
            return CallbackData(SubCode.Success, null, response);
        }

        [NonAction]
        protected ApiResult<T> CallbackData<T>(SubCode subCode, string message, T response)
        {
            return new ApiResult<T> { SubCode = subCode, Message = message, Body = response };
        }

        [NonAction]
        protected ApiResult<T> Error<T>(SubCode subCode)
        {
            return new ApiResult<T> { SubCode = subCode, Message = subCode.ToString() };
        }

        /// <summary>
        /// A BO carrying the fields of src (none when null) and the caller's context: Online,
        /// the current study where src gives none, and an empty PageInfo
        /// </summary>
        [NonAction]
        protected T MappingBaseBO<T>(object src = null) where T : BaseBO, new()
        {
            T bo = src == null ? new T() : ObjectHelper.AutoMapping<T>(src);
            bo.Online = mContext.Online;
            if (string.IsNullOrEmpty(bo.StudyId))
                bo.StudyId = mContext.Online.StudyId;
            bo.PageInfo = bo.PageInfo ?? new PageInfo();
            return bo;
        }

        [NonAction]
        protected T AutoMapping<T>(object src) where T : new()
        {
            return ObjectHelper.AutoMapping<T>(src);
        }

        [NonAction]
        protected void AutoMapping<TSrc, TDst>(TSrc src, TDst dst)
        {
            ObjectHelper.AutoMapping(src, dst);
        }

        [NonAction]
        protected T CreateObject<T>() where T : new()
        {
            return new T();
        }

        /// <summary>A flag names a configuration entry: letters, digits and underscores only</summary>
        [NonAction]
        protected void ValidateFlag(string flag)
        {
            if (string.IsNullOrEmpty(flag) || !System.Text.RegularExpressions.Regex.IsMatch(flag, "^[A-Za-z0-9_]+$"))
                throw new ArgumentException("Invalid flag: " + flag);
        }
    }
}
