/*
 * Returns the figures behind dashboard panels: project summary, project progress, progress by
 * department, node completion by role, and project status counts. Each action fills an
 * EntityResponse or ListResponse from a GetData call and wraps it with CallbackData. Only the
 * summary and department actions read a request body, and both map it into StudySumaryBO. The
 * status count receives mContext.Online instead, and the remaining two take no input.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using Ixralia.Model.BO;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;
using Ixralia.Model.TO.Request.Statistics;
using Ixralia.BLL.Statistics;
using Ixralia.Model.VO.Statistics;
using Ixralia.Common;
using Ixralia.Model.VO.Flow;
using Ixralia.Model.BO.Statistics;

namespace Ixralia.Api.Controllers
{
    /// <summary>
    /// Dashboard statistics. These call static classes in Ixralia.BLL.Statistics directly rather
    /// than going through mSession.
    /// </summary>
    public class StatisticsController : BaseController
    {
        /// <summary>
        /// 首页项目概况
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<EntityResponse<StudySumaryVO>> GetStudySumary([FromBody] StudySumaryRequest request)
        {
            StudySumaryBO bo = MappingBaseBO<StudySumaryBO>(request);
            var result = new EntityResponse<StudySumaryVO>();
            // The mapped business object is the only argument, so every filter for the summary has
            // to reach GetData through StudySumaryBO.
            result.Entity = StudySumary.GetData(bo);
            return CallbackData(result);
        }
        /// <summary>
        /// 项目进展情况
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<IdNameCommonVO>> GetStudyProgressSumary()
        {
            ListResponse<IdNameCommonVO> result = new ListResponse<IdNameCommonVO>();
            // No request data is passed to GetData for this panel.
            result.List = StudyProgressSumary.GetData();
            return CallbackData(result);
        }
        /// <summary>
        /// 部门项目进展情况
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<StudyDepartmentSumaryVO>> GetStudyDepartmentSumary([FromBody] StudyDepartmentSumaryRequest request)
        {
            // The department request is mapped into StudySumaryBO, the same business object type
            // GetStudySumary uses, so both actions hand their filters to GetData in one shape.
            StudySumaryBO bo = MappingBaseBO<StudySumaryBO>(request);
            ListResponse<StudyDepartmentSumaryVO> result = new ListResponse<StudyDepartmentSumaryVO>();
            result.List = StudyDepartmentSumary.GetData(bo);
            return CallbackData(result);
        }
        /// <summary>
        /// 节点完成情况
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<ProgressRoleSumaryVO>> GetProgressRoleSumary()
        {
            ListResponse<ProgressRoleSumaryVO> result = new ListResponse<ProgressRoleSumaryVO>();
            // Like the progress summary, this panel passes no request data to GetData.
            result.List = ProgressRoleSumary.GetData();
            return CallbackData(result);
        }

        /// <summary>
        /// 项目状态统计
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<IdNameCommonVO>> GetStudyProgressStatusSumary()
        {
            ListResponse<IdNameCommonVO> result = new ListResponse<IdNameCommonVO>();
            // mContext.Online is the only input, and it comes from the controller's context rather
            // than from the request.
            result.List = StudyProgressStatusSumary.GetData(mContext.Online);
            return CallbackData(result);
        }
    }
}
