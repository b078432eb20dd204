/*
 * Provides create-or-update, delete, paged list and single-item lookup HTTP actions for four
 * record kinds: triggers, trigger steps, trigger actions and action parameters. Each kind has its
 * own BLL on mSession: FormTriggerBLL, FormTriggerStepBLL, FormTriggerActionBLL and
 * FormTriggerActionParamBLL. Steps, actions and parameters also have a reorder action that passes
 * an UpdateSortIndexRequset's four values to UpdateSortIndex. Write actions turn the body into a
 * BO and return the BLL's int result through CallbackData. List actions copy paging fields onto
 * the BO's PageInfo and return the rows together with the total the BLL reports through an out
 * parameter.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using Ixralia.Model.BO.Trigger;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Request.Trigger;
using Ixralia.Model.TO.Response;
using Ixralia.Model.TO.Response.Trigger;

namespace Ixralia.Api.Controllers
{
    /// <summary>
    /// 触发器功能接口
    /// </summary>
    public class TriggerController : BaseController
    {
        #region 触发器
        
        /// <summary>
        /// 新增修改触发器
        /// </summary>
        /// <param name="body">触发器实体</param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<CommonResponse> CreateOrUpdateTrigger([FromBody] TriggerRequset body)
        {
            // A new TriggerBO is filled from the body by AutoMapping. Whether a record is created
            // or updated is left to FormTriggerBLL.CreateOrUpdate, and its int result is what
            // CallbackData receives.
            var paramBody= new TriggerBO();
            AutoMapping<TriggerRequset, TriggerBO>(body, paramBody);
            int result = mSession.FormTriggerBLL.CreateOrUpdate(paramBody);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除触发器
        /// </summary>
        /// <param name="id">触发器的ID</param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<CommonResponse> DeleteTrigger(string id)
        {
            // Deletion is a GET that takes only the id; the BLL's int result goes to CallbackData.
            int result = mSession.FormTriggerBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 查询触发器列表
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<TriggerResponse> QueryListTrigger([FromBody] TriggerRequset body)
        {
            // CreateObject builds the response object; its rows and total count are filled below.
            var res = CreateObject<TriggerResponse>();
            var paramBody = new TriggerBO();
            AutoMapping<TriggerRequset, TriggerBO>(body, paramBody);
            // Paging is set after AutoMapping, so PageIndex, PageSize and the Name used as Keyword
            // are the values the query sees. These writes need the new TriggerBO to already hold a
            // PageInfo instance.
            paramBody.PageInfo.PageIndex = body.PageIndex;
            paramBody.PageInfo.PageSize = body.PageSize;
            paramBody.PageInfo.Keyword = body.Name;
            // QueryList returns only the requested page and reports the overall match count
            // through totalCount, which becomes TotalCount. For example, page 2 at size 20 can
            // hold 20 rows while totalCount is 45.
            var totalCount = 0;
            res.List = mSession.FormTriggerBLL.QueryList(paramBody, out totalCount);
            res.TotalCount = totalCount;
            return CallbackData(res);
        }

        /// <summary>
        /// 根据ID查询触发器
        /// </summary>
        /// <param name="id">触发器ID</param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<TriggerOneResponse> QueryOneTrigger(string id)
        {
            // The id is passed straight to FormTriggerBLL.QueryOne, and the single trigger it
            // returns is placed in TriggerItem.
            var res = CreateObject<TriggerOneResponse>();
            res.TriggerItem = mSession.FormTriggerBLL.QueryOne(id);
            return CallbackData(res);
        }
        #endregion

        #region 触发步骤
        
        /// <summary>
        /// 添加修改触发器步骤
        /// </summary>
        /// <param name="body">实体</param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<CommonResponse> CreateOrUpdateTriggerStep([FromBody] TriggerStepRequset body)
        {
            // Uses the same new-BO-plus-AutoMapping create-or-update path as
            // CreateOrUpdateTrigger, applied to steps through FormTriggerStepBLL.
            var paramBody = new TriggerStepBO();
            AutoMapping<TriggerStepRequset, TriggerStepBO>(body, paramBody);
            int result = mSession.FormTriggerStepBLL.CreateOrUpdate(paramBody);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除触发器步骤
        /// </summary>
        /// <param name="id">触发器步骤的ID</param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<CommonResponse> DeleteTriggerStep(string id)
        {
            // Deletes a step by id, mirroring DeleteTrigger, and returns the BLL's int result.
            int result = mSession.FormTriggerStepBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 查询触发器步骤
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<TriggerStepResponse> QueryListTriggerStep([FromBody] TriggerStepRequset body)
        {
            var res = CreateObject<TriggerStepResponse>();
            // Unlike QueryListTrigger, the BO comes from MappingBaseBO rather than a new object
            // plus AutoMapping, and no Keyword is set. The step list is therefore filtered only by
            // what the mapping carries over.
            var paramBody = MappingBaseBO<TriggerStepBO>(body);
            // These values are written after mapping, so the body's PageIndex and PageSize decide
            // which page is returned.
            paramBody.PageInfo.PageIndex = body.PageIndex;
            paramBody.PageInfo.PageSize = body.PageSize;
            var totalCount = 0;
            res.List = mSession.FormTriggerStepBLL.QueryList(paramBody, out totalCount);
            res.TotalCount = totalCount;
            return CallbackData(res);
        }

        /// <summary>
        /// 根据ID查询触发器步骤
        /// </summary>
        /// <param name="id">触发器步骤ID</param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<TriggerStepOneResponse> QueryOneTriggerStep(string id)
        {
            var res = CreateObject<TriggerStepOneResponse>();
            res.TriggerStepItem = mSession.FormTriggerStepBLL.QueryOne(id);
            return CallbackData(res);
        }
        #endregion

        /// <summary>
        /// 修改触发器步骤排序号
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<CommonResponse> UpdateTriggerStepSortIndex([FromBody] UpdateSortIndexRequset body)
        {
            // All four body values are handed to FormTriggerStepBLL.UpdateSortIndex in this order
            // without being read or changed here. The action and parameter reorder actions use the
            // same call shape.
            int result = mSession.FormTriggerStepBLL.UpdateSortIndex(body.FromId, body.ShiftType, body.ToId, body.ParentId);
            return CallbackData(result);
        }

        #region 触发器执行动作
        
        /// <summary>
        /// 添加修改触发器执行动作
        /// </summary>
        /// <param name="body">触发器执行动作实体</param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<CommonResponse> CreateOrUpdateTriggerAction([FromBody] TriggerActionRequset body)
        {
            // Actions follow the trigger create-or-update path, with FormTriggerActionBLL deciding
            // whether the record is created or updated.
            var paramBody = new TriggerActionBO();
            AutoMapping<TriggerActionRequset, TriggerActionBO>(body, paramBody);
            int result = mSession.FormTriggerActionBLL.CreateOrUpdate(paramBody);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除触发器执行动作
        /// </summary>
        /// <param name="id">触发器执行动作ID</param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<CommonResponse> DeleteTriggerAction(string id)
        {
            int result = mSession.FormTriggerActionBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 查询触发器执行动作列表
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<TriggerActionResponse> QueryListTriggerAction([FromBody] TriggerActionRequset body)
        {
            var res = CreateObject<TriggerActionResponse>();
            // Built with MappingBaseBO like the step list, then paged by PageIndex and PageSize
            // only, with no Keyword filter.
            var paramBody = MappingBaseBO<TriggerActionBO>(body);
            paramBody.PageInfo.PageIndex = body.PageIndex;
            paramBody.PageInfo.PageSize = body.PageSize;

            var totalCount = 0;
            res.List = mSession.FormTriggerActionBLL.QueryList(paramBody, out totalCount);
            res.TotalCount = totalCount;
            return CallbackData(res);
        }

        /// <summary>
        ///根据ID查询触发器执行动作
        /// </summary>
        /// <param name="id">触发器执行动作ID</param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<TriggerActionOneResponse> QueryOneTriggerAction(string id)
        {
            var res = CreateObject<TriggerActionOneResponse>();
            res.TriggerActionItem = mSession.FormTriggerActionBLL.QueryOne(id);
            return CallbackData(res);
        }
        #endregion

        /// <summary>
        /// 修改触发器执行动作排序序列
        /// </summary>
        /// <param name="body">触发器执行动作排序序列对象</param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<CommonResponse> UpdateTriggerActionSortIndex([FromBody] UpdateSortIndexRequset body)
        {
            // Reorders actions with the same four values as UpdateTriggerStepSortIndex, sent to
            // FormTriggerActionBLL instead.
            int result = mSession.FormTriggerActionBLL.UpdateSortIndex(body.FromId, body.ShiftType, body.ToId, body.ParentId);
            return CallbackData(result);
        }

        #region 触发器动作参数
        
        /// <summary>
        /// 触发器动作参数
        /// </summary>
        /// <param name="body">触发器动作参数实体</param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<CommonResponse> CreateOrUpdateTriggerActionParam([FromBody] TriggerActionParamRequset body)
        {
            // Parameters take the same new-BO-plus-AutoMapping path as triggers, steps and actions
            // before FormTriggerActionParamBLL.CreateOrUpdate runs.
            var paramBody = new TriggerActionParamBO();
            AutoMapping<TriggerActionParamRequset, TriggerActionParamBO>(body, paramBody);
            int result = mSession.FormTriggerActionParamBLL.CreateOrUpdate(paramBody);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除触发器动作参数
        /// </summary>
        /// <param name="id">触发器动作参数</param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<CommonResponse> DeleteTriggerActionParam(string id)
        {
            // Deletes a parameter by id and returns the BLL's int result.
            int result = mSession.FormTriggerActionParamBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 查询触发器动作参数列表
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<TriggerActionParamResponse> QueryListTriggerActionParam([FromBody] TriggerActionParamRequset body)
        {
            var res = CreateObject<TriggerActionParamResponse>();
            // Mapped with MappingBaseBO and paged like the step and action lists; no Keyword is
            // set.
            var paramBody = MappingBaseBO<TriggerActionParamBO>(body);
            paramBody.PageInfo.PageIndex = body.PageIndex;
            paramBody.PageInfo.PageSize = body.PageSize;
            var totalCount = 0;
            res.List = mSession.FormTriggerActionParamBLL.QueryList(paramBody, out totalCount);
            res.TotalCount = totalCount;
            return CallbackData(res);
        }

        /// <summary>
        /// 根据ID查询动作参数
        /// </summary>
        /// <param name="id">触发器动作参数ID</param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<TriggerActionParamOneResponse> QueryOneTriggerActionParam(string id)
        {
            var res = CreateObject<TriggerActionParamOneResponse>();
            // The single parameter returned by FormTriggerActionParamBLL.QueryOne is placed in
            // TriggerActionParamItem.
            res.TriggerActionParamItem = mSession.FormTriggerActionParamBLL.QueryOne(id);
            return CallbackData(res);
        }
        #endregion

        /// <summary>
        /// 修改触发器动作参数排序序列
        /// </summary>
        /// <param name="body">触发器动作参数排序序列对象</param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<CommonResponse> UpdateTriggerActionParamSortIndex([FromBody] UpdateSortIndexRequset body)
        {
            // Same reorder call as the step and action versions, sent to
            // FormTriggerActionParamBLL.
            int result = mSession.FormTriggerActionParamBLL.UpdateSortIndex(body.FromId, body.ShiftType, body.ToId, body.ParentId);
            return CallbackData(result);
        }
    }
}
