using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Ixralia.Model.TO
{
    /// <summary>
    /// The envelope of every API answer: the SubCode of success or refusal, a message, and the body.
    /// </summary>
    public class ApiResult<T>
    {
        /// <summary>Success, or the reason of the refusal</summary>
        public SubCode SubCode { get; set; }
        /// <summary>Text for the caller</summary>
        public string Message { get; set; }
        /// <summary>The answer itself</summary>
        public T Body { get; set; }
    }

    /// <summary>
    /// Result codes of the API
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SubCode
    {
        /// <summary>成功</summary>
        Success = 0,
        /// <summary>操作失败</summary>
        Failure = 1,
        /// <summary>服务器内部错误</summary>
        Error = 2,
        /// <summary>AppKey 缺失或错误</summary>
        AppKeyError = 10,
        /// <summary>未登录或会话已过期</summary>
        NotLogin = 11,
        /// <summary>AccessToken 无效</summary>
        AccessTokenError = 12,
        /// <summary>切换登录信息失败</summary>
        AppiSWITCHLoginFit = 20,
        /// <summary>参数无效</summary>
        InvalidModel = 30,
        /// <summary>数据校验失败</summary>
        ModelValidError = 31
    }
}
