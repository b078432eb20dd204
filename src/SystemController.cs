/*
 * Hosts system-level endpoints: callbacks and scheduled-job triggers that run without login,
 * configuration readers, a file-store login and download hook, a log file download and an outbound
 * sync call. Each callback first records an entry through Log.Callback under a fixed name, then
 * calls one or two business methods on mSession and answers through CallbackData. The
 * configuration endpoints read the static Config holder directly. DownloadLogFile streams a file
 * in a raw HttpResponseMessage, and test returns the remote reply as a plain string, so neither
 * uses the ApiResult wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using Ixralia.API.Filter;
using Ixralia.Common;
using Ixralia.Common.Tools;
using Ixralia.IBLL;
using Ixralia.Model;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Response;
using Newtonsoft.Json.Linq;
using Ixralia.BLL.ExtensionAPI;
using Ixralia.Model.Alfresco;
using System.Net;

namespace Ixralia.Api.Controllers
{
    public class SystemController : BaseController
    {
        /// <summary>
        /// 接收超期提醒回调
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [IxraliaActionFilter(IsNeedLogin = false)]
        public ApiResult<CommonResponse> OverdueRemindCallback([FromBody]JToken jt)
        {
            // The posted body is only logged as JSON; the business call receives none of it.
            Log.Callback("OverdueRemindCallback", jt.ToJson());
            mSession.ProgressRemindTaskBLL.OverdueRemindCallback();
            return CallbackData(true);
        }

        /// <summary>
        /// 接收超期回调
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [IxraliaActionFilter(IsNeedLogin = false)]
        public ApiResult<CommonResponse> OverdueProgressCallback([FromBody]JToken jt)
        {
            Log.Callback("OverdueProgressCallback", jt.ToJson());
            mSession.ProgressRunningBLL.OverdueProgressCallback();
            return CallbackData(true);
        }

        /// <summary>
        /// 接收预约项自动发送提醒邮件回调
        /// </summary>
        /// <returns></returns>
        [IxraliaActionFilter(IsNeedLogin = false)]
        [HttpPost]
        public ApiResult<CommonResponse> AppointmentRemindEmailAuto()
        {
            Log.Callback("AppointmentRemindEmailAuto", "预约模块");
            var result = mSession.AppointmentItemBLL.AutoSendEmail();
            // Runs after AutoSendEmail whatever that returned, and its own outcome is not
            // reported, so the response reflects only the email step.
            mSession.AppointmentMainBLL.AutoSaveList();
            return CallbackData(result);
        }

        /// <summary>
        /// 接收满足时间规则的会议列表定时任务
        /// </summary>
        /// <returns></returns>
        [IxraliaActionFilter(IsNeedLogin = false)]
        [HttpPost]
        public ApiResult<CommonResponse> RemindMeetingTask()
        {
            Log.Callback("RemindMeetingTask", "定时任务触发一天内的会议");
            var result = mSession.MeetingBLL.RemindMeetingTask();
            return CallbackData(result);
        }

        /// <summary>
        /// 接收定时任务触发的任务状态修改
        /// </summary>
        /// <returns></returns>
        [IxraliaActionFilter(IsNeedLogin = false)]
        [HttpPost]
        public ApiResult<CommonResponse> RemindTask()
        {
            Log.Callback("RemindTask", "定时任务触发任务状态修改");
            var result = mSession.TaskCoreBLL.CheckUpdateTask();
            return CallbackData(result);
        }

        /// <summary>
        /// 获取当前配置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [IxraliaActionFilter(IsNeedLogin = false)]
        public ApiResult<EntityResponse<WebsiteConfig>> GetCurrentConfig()
        {
            var res = new EntityResponse<WebsiteConfig>();
            // The response carries a WebsiteConfig built by AutoMapping from Config.CurrentConfig,
            // not CurrentConfig's own type.
            res.Entity = ObjectHelper.AutoMapping<WebsiteConfig>(Config.CurrentConfig);
            return CallbackData(res);
        }

        /// <summary>
        /// 获取配置列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [IxraliaActionFilter(IsNeedLogin = false)]
        public ApiResult<ListResponse<SystemConfig>> GetConfigList()
        {
            var res = new ListResponse<SystemConfig>();
            // Sorting by Id keeps the returned order the same between calls, however ConfigList
            // itself is ordered.
            res.List = Config.ConfigList.OrderBy(item => item.Id).ToList();
            return CallbackData(res);
        }

        /// <summary>
        /// 启用配置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [IxraliaActionFilter(IsNeedLogin = false)]
        public ApiResult<EntityResponse<SystemConfig>> EnableConfig(string id)
        {
            // Every call ends in this exception, so no configuration can be enabled through this
            // endpoint; id is never read.
            throw new Exception("不允许该操作");
        }

        /// <summary>
        /// 回调接口
        /// </summary>
        /// <param name="jt"></param>
        /// <returns></returns>
        [HttpPost]
        [IxraliaActionFilter(IsNeedLogin = false)]
        public ApiResult<CommonResponse> DownloadAlfresco([FromBody]JToken jt)
        {
            // The body must be an object with a Ticket key. If the key is absent, the indexer
            // yields null and ToString throws.
            var ticket = jt["Ticket"].ToString();
            AlfrescoApi.DownloadData("ff35f2c2-e083-48e9-89ac-d7e55fabe01b");
            return CallbackData(true);
        }

        [HttpGet]
        public ApiResult<EntityResponse<AlfrescoLoginVO>> InitAlfresco()
        {

            var res = new EntityResponse<AlfrescoLoginVO>();
            // Login details are built for the signed-in user held in mContext.Online. This action
            // carries no attribute turning IsNeedLogin off, unlike the callbacks above.
            res.Entity = AlfrescoApi.GetLogin(mContext.Online);
            return CallbackData(res);
        }


        #region 导出日志文件

        /// <summary>
        /// Both the login and app-key checks are switched off here, so the CheckPassword test below
        /// is the action's own way of refusing access.
        /// </summary>
        [IxraliaActionFilter(IsNeedLogin = false, IsNeedAppKey = false)]
        [HttpGet]
        public HttpResponseMessage DownloadLogFile(string relativePath)
        {
            // A failed check returns 403 before any path is resolved or opened.
            if (!ApiIdentityVerification.CheckPassword())
            {
                return new HttpResponseMessage(HttpStatusCode.Forbidden);
            }
            // GetFullPath turns the base directory plus /Log/ into an absolute path ending in a
            // separator, which the prefix test below relies on.
            string logDirectory = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "/Log/");
            string filePath = System.IO.Path.GetFullPath(logDirectory + relativePath);
            // The requested path is fully resolved first and must still start with the log
            // directory, compared case-insensitively. For example, "../Web.config" resolves above
            // Log and gets 403, while "2020/app.log" stays inside and passes.
            if (!filePath.StartsWith(logDirectory, StringComparison.OrdinalIgnoreCase))
            {
                return new HttpResponseMessage(HttpStatusCode.Forbidden);
            }
            // The offered name always ends in .txt, whatever the stored extension, so "error.log"
            // is downloaded as "error.txt".
            string fileName = System.IO.Path.GetFileNameWithoutExtension(relativePath) + ".txt";
            // FileShare.ReadWrite allows opening a file a logger still holds open for writing. A
            // missing file throws here, and the stream passes to StreamContent, which closes it
            // when the response is disposed.
            var fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
            var result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new StreamContent(fileStream);
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = HttpUtility.UrlEncode(fileName)
            };
            // The URL-encoded name is also sent in a custom FileName header, and
            // Access-Control-Expose-Headers lets browser scripts on other origins read that
            // header.
            result.Headers.Add("Access-Control-Expose-Headers", "FileName");
            result.Headers.Add("FileName", HttpUtility.UrlEncode(fileName));
            return result;
        }
        #endregion


        /// <summary>
        /// Posts a fixed JSON body holding one subject record to the GtrialUrl setting plus
        /// /recruit/sync_subject, then returns the server's reply body as text.
        /// </summary>
        [HttpGet]
        [IxraliaActionFilter]
        public string test()
        {
            string responseText;
            string json = "{\"datas\":[{\"group_code\":\"1111111111111\",\"accept_number\":\"YW2020114\",\"original_patient_id\":\"00000001\",\"name\":\"示例患者2\",\"gender\":\"0\",\"born_date\":\"1990-01-01\",\"nation\":\"\",\"cert_id\":\"000000199001010000\",\"cost_type\":\"55\",\"contact_addr\":\"示例地址-\",\"phone\":\"-\",\"contact_name\":\"示例联系人\",\"contact_telephone\":\"13800000000\",\"medical_record_no\":\"00000000\",\"in_hospital_department\":\"25001\",\"in_hospital_date\":\"2020-01-06 08:38:09\",\"zyxh\":\"000001\",\"diagnose\":\"\"}]}";
            string url = Config.Setting("GtrialUrl") + "/recruit/sync_subject";
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(json);
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
            req.Method = "POST";
            req.ContentType = "application/json";
            // ContentLength uses the UTF-8 byte count rather than the string length, because the
            // body contains non-ASCII characters that take several bytes each.
            req.ContentLength = dataBytes.Length;
            req.CookieContainer = new CookieContainer();
            req.Credentials = CredentialCache.DefaultCredentials;
            // 创建Stream对象，用来发送json的数据包
            System.IO.Stream stream = req.GetRequestStream();
            stream.Write(dataBytes, 0, dataBytes.Length);
            stream.Flush();
            // The request stream must be closed before GetResponse, which completes the request
            // and waits for the reply.
            stream.Close();
            //定义response对象，接收从服务器返回的数据包
            System.IO.StreamReader reader = new System.IO.StreamReader(req.GetResponse().GetResponseStream(), System.Text.Encoding.UTF8);
            // GetResponse throws a WebException for error status codes, so a failing reply
            // surfaces as an exception instead of reaching this text.
            responseText = reader.ReadToEnd();
            reader.Close();
            return responseText;
        }
    }
}
