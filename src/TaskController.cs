/*
 * Serves the task and personal reminder endpoints over mSession.TaskCoreBLL. The two list actions
 * map the request, attach a PageInfo holding the keyword and paging, and fetch one page. They then
 * take the total from bo.PageInfo.RowCount once the list call returns. The single-item actions map
 * from null and set only the Id before calling the business method.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using Ixralia.Common;
using Ixralia.IBLL.Lab;
using Ixralia.Model;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Task;
using Ixralia.Model.Lab;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Request.Task;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Task;

namespace Ixralia.Api.Controllers
{
    public class TaskController : BaseController
    {
        #region 查询系统消息提醒列表
        [HttpPost]
        public ApiResult<ListResponse<TaskVo>> GetTaskRow([FromBody]TaskRequest request)
        {
            var bo = MappingBaseBO<TaskBo>(request);
            bo.PageInfo = new PageInfo { Keyword = request.Keyword, PageIndex = request.PageIndex, PageSize = request.PageSize };
            ListResponse<TaskVo> res = new ListResponse<TaskVo>();
            res.List = mSession.TaskCoreBLL.GetTaskList(bo);
            // Must stay after GetTaskList. The list call receives this same PageInfo instance, and
            // TotalCount takes whatever RowCount holds once that call returns; read earlier, it
            // would be the initial value.
            res.TotalCount = bo.PageInfo.RowCount;
            return this.CallbackData(res);
        }
        #endregion

        #region 查询个人系统消息提醒列表
        [HttpPost]
        public ApiResult<ListResponse<TaskRemindVo>> GetTaskRemindRow([FromBody]TaskRemindRequest request)
        {
            var bo = MappingBaseBO<TaskRemindBo>(request);
            bo.PageInfo = new PageInfo { Keyword = request.Keyword, PageIndex = request.PageIndex, PageSize = request.PageSize };
            ListResponse<TaskRemindVo> res = new ListResponse<TaskRemindVo>();
            res.List = mSession.TaskCoreBLL.GetTaskRemindList(bo);
            // Same ordering rule as GetTaskRow: RowCount is read only after GetTaskRemindList has
            // run with this PageInfo.
            res.TotalCount = bo.PageInfo.RowCount;
            return this.CallbackData(res);
        }
        #endregion

        #region 查看系统消息
        [HttpGet]
        public ApiResult<CommonResponse> AdmitTask(string taskid)
        {
            // There is no request body to map, so the object holds only what MappingBaseBO adds by
            // itself plus the task id from the query string.
            var bo = MappingBaseBO<BaseBO>(null);;
            bo.Id = taskid;
            var result = mSession.TaskCoreBLL.AdmitTask(bo);
            return CallbackData(result);
        }
        #endregion

        #region 查看系统消息
        [HttpGet]
        public ApiResult<CommonResponse> ReadTaskRemind(string id)
        {
            // Follows the AdmitTask pattern but builds a TaskRemindBo, the type ReadTaskRemind
            // takes.
            var bo = MappingBaseBO<TaskRemindBo>(null);
            bo.Id = id;
            var result = mSession.TaskCoreBLL.ReadTaskRemind(bo);
            return CallbackData(result);
        }
        #endregion

        #region 清理任务
        [HttpGet]
        public ApiResult<CommonResponse> ClearTaskData()
        {
            var result = mSession.TaskCoreBLL.ClearData();
            return CallbackData(result);
        }
        #endregion
    }
}
