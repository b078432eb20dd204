/*
 * Exposes milestone events through Web API actions for saving, reading, deleting and listing them.
 * Where a BO is needed, the action maps its input into a MilepostEventBO, makes one call on
 * mSession.MilepostBLL and wraps the outcome with CallbackData. The two paged lists build PageInfo
 * from the request and read the total back from its RowCount after the list call.
 */
using System.Collections.Generic;
using System.Web.Http;
using Ixralia.Common;
using Ixralia.Common.Utility;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Util;
using Ixralia.Model.DO;
using Ixralia.Model.DO.Milepost;
using Ixralia.Model.Enum;
using Ixralia.Model.IMPORT;
using Ixralia.Model.QO.Sys;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Ethic;
using Ixralia.Model.BO.EntityExt;
using Ixralia.DAL;

namespace Ixralia.Api.Controllers
{
    /// <summary>
    /// 里程碑事件
    /// </summary>
    public class MilepostController : BaseController
    {
        #region 里程碑事件
        /// <summary>
        /// 保存里程碑事件（创建和修改）
        /// </summary>
        /// <param name="request">请求参数对象</param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveEvent([FromBody] MilepostEventRequest request)
        {
            // One action serves both create and modify; which of the two happens is left to the
            // business layer.
            var _param = base.MappingBaseBO<MilepostEventBO>(request);
            bool _result = mSession.MilepostBLL.Save(_param);
            return CallbackData(_result);
        }

        /// <summary>
        /// 获取里程碑事件
        /// </summary>
        /// <param name="id">里程碑事件id</param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<MilepostEventVO>> GetEvent(string id)
        {
            // Mapping null gives a BO with only its base context, so the id set next is the lookup
            // key.
            var _param = base.MappingBaseBO<MilepostEventBO>(null);
            _param.Id = id;

            var _response = new EntityResponse<MilepostEventVO>();
            _response.Entity = mSession.MilepostBLL.Get(_param);

            return CallbackData(_response);
        }

        /// <summary>
        /// 删除里程碑事件
        /// </summary>
        /// <param name="id">里程碑事件id</param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteEvent(string id)
        {
            // Deletion takes the raw id with no BO, so no online context accompanies it.
            bool _result = mSession.MilepostBLL.Delete(id);
            return CallbackData(_result);
        }

        /// <summary>
        /// 获取里程碑事件列表
        /// </summary>
        /// <param name="request">查询条件对象</param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<MilepostEventVO>> GetEventList([FromBody] ListRequest request)
        {
            // Both list actions build identical paging from the request and differ only in which
            // business method reads the rows.
            var _param = base.MappingBaseBO<MilepostEventBO>(null);
            _param.PageInfo = new PageInfo() { Keyword = request.Keyword, PageIndex = request.PageIndex, PageSize = request.PageSize };

            var _response = new ListResponse<MilepostEventVO>();
            _response.List = mSession.MilepostBLL.GetEventList(_param);

            // This action never sets RowCount, so the total is what the business layer left on
            // this PageInfo after the call.
            _response.TotalCount = _param.PageInfo.RowCount;
            return CallbackData(_response);
        }

        /// <summary>
        /// 获取项目的里程碑事件列表
        /// </summary>
        /// <param name="request">查询条件对象</param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<MilepostEventVO>> GetEventInfoList([FromBody] ListRequest request)
        {
            var _param = base.MappingBaseBO<MilepostEventBO>(null);
            _param.PageInfo = new PageInfo() { Keyword = request.Keyword, PageIndex = request.PageIndex, PageSize = request.PageSize };

            var _response = new ListResponse<MilepostEventVO>();
            // Project-level event list, with the same paging and total handling as GetEventList.
            _response.List = mSession.MilepostBLL.GetEventInfoList(_param);

            _response.TotalCount = _param.PageInfo.RowCount;
            return CallbackData(_response);
        }

        /// <summary>
        /// 根据项目ID列表获取里程碑事件日期列表
        /// </summary>
        /// <param name="request">条件对象</param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<MilepostDateVO>> GetEventDateList([FromBody] MilepostDateRequest request)
        {
            var _response = new ListResponse<MilepostDateVO>();
            // The study id list is passed as it is, with no BO or online context, and no
            // TotalCount is set on this response.
            _response.List = mSession.MilepostBLL.GetEventDateList(request.StudyIdList);
            return CallbackData(_response);
        }
        #endregion
    }
}
