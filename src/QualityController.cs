/*
 * Serves Web API actions for project quality control: a configuration looked up by project id,
 * quality tasks, and quality monitor points. Save actions map the body into a business object with
 * MappingBaseBO and return the boolean from the matching BLL Save, wrapped by CallbackData.
 * Deletes and single reads take a plain id from the query string. The two paged lists start from
 * MappingBaseBO with a null request, attach a PageInfo built from the body, and read the total
 * back from that PageInfo after GetList.
 */
using Ixralia.Common;
using Ixralia.Model.BO;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Quality;
using System.Collections.Generic;
using System.Web.Http;
using Ixralia.Model.Constant;

namespace Ixralia.Api.Controllers
{
    public class QualityController : BaseController
    {
        /// <summary>
        /// 保存项目质控配置
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveQualityConfig([FromBody]QualityConfigRequest request)
        {
            // The whole request is mapped into QualityConfigBO, and only the success flag from
            // Save is returned to the caller.
            QualityConfigBO qualityConfig = MappingBaseBO<QualityConfigBO>(request);
            bool result = mSession.QualityConfigBLL.Save(qualityConfig);
            return CallbackData(result);
        }
        /// <summary>
        /// 获取项目质控配置
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<EntityResponse<QualityConfigVO>> GetQualityConfig(string studyId)
        {
            // This action is marked HttpPost, yet studyId is a simple parameter without FromBody,
            // so Web API binds it from the URI and not from the body.
            EntityResponse<QualityConfigVO> result = new EntityResponse<QualityConfigVO>();
            // The config is looked up by studyId, the project id, rather than by an id of its own.
            result.Entity = mSession.QualityConfigBLL.Get(studyId);
            return CallbackData(result);
        }

        /// <summary>
        /// 保存质控任务
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveQualityTask([FromBody]QualityTaskRequest request)
        {
            // Save returns a bool here, so the caller gets only a success flag and not the stored
            // task.
            QualityTaskBO qualityTask = MappingBaseBO<QualityTaskBO>(request);
            bool result = mSession.QualityTaskBLL.Save(qualityTask);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除质控任务
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteQualityTask(string id)
        {
            // Deletion is exposed over GET with the id in the query string. It calls Delete rather
            // than SoftDelete, as used by the directory template actions.
            bool result = mSession.QualityTaskBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 根据Id获取质控任务
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<QualityTaskVO>> GetQualityTask(string id)
        {
            EntityResponse<QualityTaskVO> result = new EntityResponse<QualityTaskVO>();
            // Entity is whatever QualityTaskBLL.Get returns for the id; this action does not check
            // for a missing record.
            result.Entity = mSession.QualityTaskBLL.Get(id);
            return CallbackData(result);
        }

        /// <summary>
        ///根据分页获取质控任务
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<QualityTaskVO>> GetQualityTaskList([FromBody] ListRequest request)
        {
            // MappingBaseBO is called with null because the ListRequest is not mapped. Only its
            // paging fields are copied onto the business object below.
            QualityTaskBO bo = MappingBaseBO<QualityTaskBO>(null);
            bo.PageInfo = new PageInfo() { Keyword = request.Keyword, PageIndex = request.PageIndex, PageSize = request.PageSize };
            ListResponse<QualityTaskVO> response = new ListResponse<QualityTaskVO>();
            response.List = mSession.QualityTaskBLL.GetList(bo);
            // The total is read from bo.PageInfo after GetList, so it reflects whatever that call
            // left on the PageInfo.
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }


        /// <summary>
        /// 保存质控监查点
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveQualityMonitor([FromBody]QualityMonitorRequest request)
        {
            // Monitor points are saved the same way as tasks, but through QualityMonitorBLL.
            QualityMonitorBO qualityMonitor = MappingBaseBO<QualityMonitorBO>(request);
            bool result = mSession.QualityMonitorBLL.Save(qualityMonitor);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除质控监查点
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteQualityMonitor(string id)
        {
            // Like DeleteQualityTask, this runs over GET and calls Delete, not SoftDelete.
            bool result = mSession.QualityMonitorBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 根据Id获取质控监查点
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<QualityMonitorVO>> GetQualityMonitor(string id)
        {
            EntityResponse<QualityMonitorVO> result = new EntityResponse<QualityMonitorVO>();
            // Entity is set directly from QualityMonitorBLL.Get with no handling here for an
            // unknown id.
            result.Entity = mSession.QualityMonitorBLL.Get(id);
            return CallbackData(result);
        }

        /// <summary>
        ///根据分页获取质控监查点
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<QualityMonitorVO>> GetQualityMonitorList([FromBody] QualityMoitorListRequest request)
        {
            // QualityMoitorListRequest is its own request type, yet only Keyword, PageIndex and
            // PageSize are read from it, so any other field it holds never reaches GetList.
            QualityMonitorBO bo = MappingBaseBO<QualityMonitorBO>(null);
            bo.PageInfo = new PageInfo() { Keyword = request.Keyword, PageIndex = request.PageIndex, PageSize = request.PageSize };
            ListResponse<QualityMonitorVO> response = new ListResponse<QualityMonitorVO>();
            response.List = mSession.QualityMonitorBLL.GetList(bo);
            // RowCount must be read after GetList, from the PageInfo attached to bo.
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }

    }
}
