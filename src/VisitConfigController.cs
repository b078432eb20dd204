/*
 * Saves and reads a subject's visit record. Each action builds a business object from its input,
 * delegates to VisitBLL, and wraps the result in the standard API result.
 */
using Ixralia.Common.Tools;
using Ixralia.Model.BO;
using Ixralia.Model.Enum;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;
using System.Web.Http;

namespace Ixralia.Api.Controllers
{
    public class VisitConfigController:BaseController
    {
        /// <summary>
        /// 保存当前受试者访视信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveGCPSubjectVisit([FromBody] GCPSubjectVisitRequest request)
        {
            // The business object is built through the base controller's MappingBaseBO helper
            // rather than AutoMapping.
            GCPSubjectVisitBO bo = MappingBaseBO<GCPSubjectVisitBO>(request);
            var result = mSession.VisitBLL.SaveGCPSubjectVisit(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 获取当前受试者访视信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<GCPSubjectVisitVO>> GetGCPSubjectVisit(string id)
        {
            EntityResponse<GCPSubjectVisitVO> response = new EntityResponse<GCPSubjectVisitVO>();
            // The lookup passes the record id together with the context's Online flag.
            response.Entity = mSession.VisitBLL.GetGCPSubjectVisit(new BaseBO() { Id = id, Online = mContext.Online });
            return CallbackData(response);
        }
    }
}
