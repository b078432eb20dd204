/*
 * Exposes Web API endpoints for four related kinds of record: directory templates, the directory
 * entries under them, rules on those entries, and template reference settings. Each save or delete
 * action maps its request body into a business object with MappingBaseBO, passes that object or
 * just its Id to the matching logic object on mSession, and wraps the outcome with CallbackData.
 * Deletes go through SoftDelete and pass only the mapped Id, so every other field in a delete
 * request is ignored. Paged list actions build a PageInfo, pass it inside a business object to
 * GetList, and then read RowCount from that same PageInfo as the total.
 */
using System.Collections.Generic;
using System.Web.Http;
using Ixralia.Model.BO;
using Ixralia.Model.BO.ProgressDir;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;

namespace Ixralia.Api.Controllers
{
    public class DirTemplateController : BaseController
    {
        /// <summary>
        /// 添加目录模板，编辑目录模板
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> Save([FromBody] DirTemplateRequest request)
        {
            // One request type serves both adding and editing. This action never branches between
            // the two, so DirTemplateBLL.Save alone decides whether to insert or update.
            var bo = MappingBaseBO<DirTemplateBO>(request);
            var result = mSession.DirTemplateBLL.Save(bo);
            return CallbackData(result);
        }
        /// <summary>
        /// 获取目录模板列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<DirTemplateVO>> List([FromBody] ListRequest request)
        {
            // Keyword, PageIndex and PageSize are copied straight from the body with no defaults
            // or range checks here, so a zero or negative PageSize reaches GetList unchanged.
            var pageInfo = new PageInfo() { Keyword = request.Keyword, PageIndex = request.PageIndex, PageSize = request.PageSize };
            var response = new ListResponse<DirTemplateVO>();
            response.List = mSession.DirTemplateBLL.GetList(new DirTemplateBO() { PageInfo = pageInfo });
            // TotalCount is read from the pageInfo instance that was handed to GetList inside the
            // business object, so this read has to stay after the GetList call.
            response.TotalCount = pageInfo.RowCount;
            return CallbackData(response);
        }
        /// <summary>
        /// 删除目录模板
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> Delete([FromBody] DirTemplateRequest request)
        {
            var bo = MappingBaseBO<DirTemplateBO>(request);
            // The whole request is mapped, but only bo.Id reaches SoftDelete and the rest of the
            // mapped object is discarded.
            var result = mSession.DirTemplateBLL.SoftDelete(bo.Id);
            return CallbackData(result);
        }
        /// <summary>
        /// 保存目录设置
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveDir([FromBody] DirTemplateEntryRequest request)
        {
            // Entries are saved through DirTemplateEntryBLL, separately from the template record
            // that Save writes through DirTemplateBLL.
            var bo = MappingBaseBO<DirTemplateEntryBO>(request);
            var result = mSession.DirTemplateEntryBLL.Save(bo);
            return CallbackData(result);
        }
        /// <summary>
        /// 目录列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<DirTreeResponse> DirList(string id)
        {
            // The query-string id goes straight through. GetList itself returns the
            // DirTreeResponse, so this action builds no response object of its own.
            var response = mSession.DirTemplateEntryBLL.GetList(id);
            return CallbackData(response);
        }
        /// <summary>
        /// 删除目录
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> DeleteDir([FromBody] DirTemplateEntryRequest request)
        {
            var bo = MappingBaseBO<DirTemplateEntryBO>(request);
            // As with template deletes, only the mapped Id is used, and the entry is soft-deleted
            // through DirTemplateEntryBLL.
            var result = mSession.DirTemplateEntryBLL.SoftDelete(bo.Id);
            return CallbackData(result);
        }
        /// <summary>
        /// 保存目录规则设置
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveDirRule([FromBody] DirTemplateEntryRuleRequest request)
        {
            // Rules have their own logic object, DirTemplateEntryRuleBLL, separate from the entry
            // and template objects.
            var bo = MappingBaseBO<DirTemplateEntryRuleBO>(request);
            var result = mSession.DirTemplateEntryRuleBLL.Save(bo);
            return CallbackData(result);
        }
        /// <summary>
        /// 目录规则列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ListResponse<DirTemplateEntryRuleVO>> DirRuleList(string id)
        {
            // Rules come back without paging. The list is filled, but TotalCount is never assigned
            // on this response.
            var response = new ListResponse<DirTemplateEntryRuleVO>();
            response.List = mSession.DirTemplateEntryRuleBLL.GetList(id);
            return CallbackData(response);
        }
        /// <summary>
        /// 删除目录规则
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> DeleteDirRule([FromBody] DirTemplateEntryRuleRequest request)
        {
            var bo = MappingBaseBO<DirTemplateEntryRuleBO>(request);
            // Only the mapped Id reaches SoftDelete on DirTemplateEntryRuleBLL.
            var result = mSession.DirTemplateEntryRuleBLL.SoftDelete(bo.Id);
            return CallbackData(result);
        }
        #region 模板关联设置
        /// <summary>
        /// 保存模板关联设置
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveTplRef([FromBody] DirTemplateRefRequest request)
        {
            // Reference settings follow the same map-then-Save pattern through DirTemplateRefBLL.
            var bo = MappingBaseBO<DirTemplateRefBO>(request);
            var result = mSession.DirTemplateRefBLL.Save(bo);
            return CallbackData(result);
        }
        /// <summary>
        /// 根据目录模板Id，获取目录关联列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ListResponse<DirTemplateRefVO>> RefListByTplId(string tplId)
        {
            // Paging here is fixed rather than taken from the caller: empty keyword, page index 0
            // and page size 1. Only TplId comes from the query string.
            var pageInfo = new PageInfo() { Keyword = "", PageIndex = 0, PageSize = 1 };
            var response = new ListResponse<DirTemplateRefVO>();
            // TplId is the only filter this action supplies, and it sits on the business object
            // next to the fixed PageInfo.
            response.List = mSession.DirTemplateRefBLL.GetList(new DirTemplateRefBO { TplId = tplId, PageInfo = pageInfo });
            response.TotalCount = pageInfo.RowCount;
            return CallbackData(response);
        }
        /// <summary>
        /// 分页获取目录关联列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<DirTemplateRefVO>> RefList([FromBody] ListRequest request)
        {
            var pageInfo = new PageInfo() { Keyword = request.Keyword, PageIndex = request.PageIndex, PageSize = request.PageSize };
            var response = new ListResponse<DirTemplateRefVO>();
            // Unlike RefListByTplId, no TplId is set here. Only the caller's keyword and paging
            // values are passed to GetList.
            response.List = mSession.DirTemplateRefBLL.GetList(new DirTemplateRefBO() { PageInfo = pageInfo });
            response.TotalCount = pageInfo.RowCount;
            return CallbackData(response);
        }
        /// <summary>
        /// 删除模板关联
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> DeletTplRef([FromBody] DirTemplateRefRequest request)
        {
            var bo = MappingBaseBO<DirTemplateRefBO>(request);
            // DeletTplRef passes only the mapped Id to SoftDelete, like the other delete actions
            // in this controller.
            var result = mSession.DirTemplateRefBLL.SoftDelete(bo.Id);
            return CallbackData(result);
        }
        #endregion
    }
}
