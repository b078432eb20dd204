/*
 * Sends one HTTP request with an optional JSON body and access-token header, and turns the reply
 * into an ApiResult. On success the body is deserialized into T. On an HTTP error status the reply
 * text becomes Message, with SubCode AccessTokenError for 401 and Failure otherwise. Map and
 * ToCommon reshape a result and keep its SubCode and Message.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Ixralia.Model.Constant;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixralia.BLL
{
    /// <summary>
    /// JSON over HTTP to the outside services. A refusal gives AccessTokenError (401) or Failure
    /// with the service's message.
    /// </summary>
    internal static class ServiceClient
    {
        public static ApiResult<T> Send<T>(string method, string url, string token = null, object body = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            // The token travels in the header named by HeaderKey.AccessToken; with no token, no
            // such header is sent.
            if (token != null)
                request.Headers[HeaderKey.AccessToken] = token;
            if (body != null)
            {
                // The body is written to the request stream before GetResponse is called, as
                // HttpWebRequest requires.
                byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                request.ContentType = "application/json";
                using (var stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
            }
            // Only WebExceptions that carry an HTTP response are caught below; other network
            // errors and JSON errors in a success body reach the caller.
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                    return new ApiResult<T> { SubCode = SubCode.Success, Body = JsonConvert.DeserializeObject<T>(Read(response)) };
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse response)
            {
                string message = Read(response);
                // A JSON error body such as {"Message":"bad pin"} yields "bad pin"; a body that is
                // not a JSON object, or has no Message, is kept whole.
                try { message = (string)JObject.Parse(message)["Message"] ?? message; } catch (JsonException) { }
                return new ApiResult<T> { SubCode = response.StatusCode == HttpStatusCode.Unauthorized ? SubCode.AccessTokenError : SubCode.Failure, Message = message };
            }
        }

        /// <summary>The same answer with another body, made from the body when there is one</summary>
        public static ApiResult<R> Map<T, R>(this ApiResult<T> result, Func<T, R> body)
        {
            // The mapper runs only on success, so it never sees the default Body of a failed
            // result.
            return new ApiResult<R> { SubCode = result.SubCode, Message = result.Message, Body = result.SubCode == SubCode.Success ? body(result.Body) : default(R) };
        }

        public static ApiResult<CommonResponse> ToCommon<T>(this ApiResult<T> result)
        {
            // Count is 1 on success and 0 otherwise, matching IsSuccess.
            return new ApiResult<CommonResponse> { SubCode = result.SubCode, Message = result.Message, Body = new CommonResponse { IsSuccess = result.SubCode == SubCode.Success, Count = result.SubCode == SubCode.Success ? 1 : 0 } };
        }

        private static string Read(WebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
