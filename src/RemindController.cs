/*
 * Gives read-only Web API access to reminder configurations: one record by id, and the full list.
 * Both results are wrapped by CallbackData.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using Ixralia.Model.BO;
using Ixralia.Model.Common;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;

namespace Ixralia.Api.Controllers
{
    public class RemindController : BaseController
    {

        #region 提醒配置
        [HttpGet]
        public ApiResult<EntityResponse<RemindConfigVO>> GetRemind(string id)
        {
            EntityResponse<RemindConfigVO> result = new EntityResponse<RemindConfigVO>();

            // The second argument is fixed to false, so callers cannot change it through this
            // action.
            result.Entity = mSession.RemindConfigBLL.Get(id, false);
            return CallbackData(result);
        }
        [HttpGet]
        public ApiResult<ListResponse<RemindConfigVO>> GetList()
        {
            ListResponse<RemindConfigVO> result = new ListResponse<RemindConfigVO>();
            // GetList takes no filter or paging, and TotalCount is never assigned on this
            // response.
            result.List = mSession.RemindConfigBLL.GetList();
            return CallbackData(result);
        }
        #endregion
    }
}
