using System.Net;
using System.Text;
using Ixralia.Common;
using Ixralia.Model.BO;
using Ixralia.Model.Constant;
using Newtonsoft.Json;

namespace Ixralia.BLL
{
    /// <summary>Client of the cloud IAM sign-in service (setting IAMUrl)</summary>
    public static class AccountApi
    {
        /// <summary>The user of an access token the IAM issued, or null when the IAM refuses it</summary>
        public static UserBO GetUserByToken(string token)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HeaderKey.AccessToken] = token;
                try
                {
                    return JsonConvert.DeserializeObject<UserBO>(client.DownloadString(Config.Setting("IAMUrl") + "/user"));
                }
                catch (WebException ex) when (ex.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return null;
                }
            }
        }
    }
}
