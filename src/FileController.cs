/*
 * Two GET actions delegate to CloudApi. One returns file information for a list of cloud file ids,
 * and the other issues an upload token for a control using mHeader.
 */
using System.Web.Http;
using Ixralia.BLL;
using Ixralia.Model.TO;
using Ixralia.Model.UserLib.Response;

namespace Ixralia.Api.Controllers
{
    /// <summary>
    /// 云文件服务控制器
    /// </summary>
    public class FileController : BaseController
    {
        /// <summary>
        /// 获取云文件列表
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<FileInfoListResponse> GetList(string ids)
        {
            // A value such as "a,b,c" becomes three ids, and an empty string becomes one empty id.
            return CloudApi.GetFileList(ids.Split(','));
        }

        /// <summary>
        /// 获取控件上传Token
        /// </summary>
        /// <param name="controlId">控件Id</param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<TokenResponse> GetToken(string controlId)
        {
            return CloudApi.NewToken(controlId, mHeader);
        }
    }
}
