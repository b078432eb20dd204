/*
 * Web API controller for permission records, the site map, role permission assignments, the
 * current user's navigation and an action history log. Each action builds a BO from the request,
 * either with AutoMapping or with MappingBaseBO plus a few fields set by hand. It passes the BO to
 * a business object reached through mSession and wraps the outcome with CallbackData.
 * mContext.Online supplies the logged-in user for navigation and action history.
 */
using Common;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web.Http;
using Ixralia.BLL;
using Ixralia.Model;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Role;
using Ixralia.Model.DO;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request.Role;
using Ixralia.Model.TO.Response;
using Ixralia.Model.TO.Response.Role;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Role;

namespace Ixralia.Api.Controllers
{
    /// <summary>
    /// mSession, mContext, AutoMapping, MappingBaseBO and CallbackData are not declared in this
    /// class, so they come from BaseController.
    /// </summary>
    public class PowerController : BaseController
    {

        #region 增加或保存权限
        /// <summary>
        /// 保存权限
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SavePower([FromBody]PowerRequest request)
        {
            // Unlike the other actions here, the whole request is mapped into the BO with
            // AutoMapping, not with MappingBaseBO(null) plus fields set by hand.
            PowerBO bo = base.AutoMapping<PowerBO>(request);
            bool result = mSession.PowerBLL.Save(bo);
            // The boolean from Save is passed straight to CallbackData, which builds the
            // CommonResponse.
            return CallbackData(result);
        }
        #endregion
     

        #region 菜单管理

        [HttpPost]
        public ApiResult<ListResponse<PowerNodeVO>> GetPowerList([FromBody]PowerRequest request)
        {
            // Only Id is taken from the request. Any other PowerRequest fields are not passed to
            // GetParentList.
            PowerBO bo = base.MappingBaseBO<PowerBO>(null);
            bo.Id = request.Id;
            ListResponse<PowerNodeVO> response = new ListResponse<PowerNodeVO>();
            response.List = mSession.PowerBLL.GetParentList(bo);
            return CallbackData(response);
        }

        [HttpGet]
        public ApiResult<EntityResponse<PowerNodeVO>> GetPower(string id)
        {
            EntityResponse<PowerNodeVO> response = new EntityResponse<PowerNodeVO>();
            response.Entity = mSession.PowerBLL.Get(id);
            return CallbackData(response);
        }

        [HttpGet]
        public ApiResult<CommonResponse> DeletePower(string id)
        {
            bool result = mSession.PowerBLL.Delete(id);
            return CallbackData(result);
        }

        #endregion

        #region 网站地图集合
        [HttpGet]
        public ApiResult<ListResponse<PowerNodeVO>> GetSiteMap()
        {
            PowerBO bo = this.MappingBaseBO<PowerBO>(null);
            // ParentId is set explicitly, replacing whatever MappingBaseBO left there, before
            // GetSiteMap builds the tree.
            bo.ParentId = "";
            ListResponse<PowerNodeVO> response = new ListResponse<PowerNodeVO>();
            response.List = this.mSession.PowerBLL.GetSiteMap(bo);
            return CallbackData(response);
        }

        #endregion

        #region 授予权限给角色

        [HttpPost]
        public ApiResult<ProjectPowerResponse> GetProjectPowerList([FromBody]ProjectPowerRequest request)
        {
            ProjectPowerResponse response = new ProjectPowerResponse();
            PowerBO bo = base.MappingBaseBO<PowerBO>(null);
            // This makes the same GetParentList call as GetPowerList, but the id comes from
            // PowerId and the list goes into ProjectPowerResponse.PowerList.
            bo.Id = request.PowerId;
            response.PowerList = mSession.PowerBLL.GetParentList(bo);
            return CallbackData(response);
        }

        [HttpGet]
        public ApiResult<ProjectRolePowerListResponse> GetProjectRolePowerList(string roleId)
        {
            ProjectRolePowerListResponse response = new ProjectRolePowerListResponse();
            // The same roleId drives two lookups: one for permission ids and one for file catalog
            // ids. Both return in one response.
            response.RolePowerList = mSession.RolePowerBLL.GetRolePowerIdList(roleId);
            response.RoleFileCatalogList = mSession.RoleFileCatalogBLL.GetRoleFileCatalogIdList(roleId);
            return CallbackData(response);
        }

        [HttpPost]
        public ApiResult<CommonResponse> CreateOrUpdateProjectRolePower([FromBody]ProjectRolePowerRequest request)
        {
            // The BO carries only the role id and the file catalog list from the request. These
            // are saved through RolePowerBLL.SaveProjectRolePower.
            RoleFileCatalogListBO bo = new RoleFileCatalogListBO();
            bo.RoleId = request.RoleId;
            bo.BOList = request.RoleFileCatalogList;
            bool result = mSession.RolePowerBLL.SaveProjectRolePower(bo);
            return CallbackData(result);
        }
       
        #endregion

        #region 获取权限
        [HttpGet]
        public ApiResult<Model.TO.Response.Power.GetPowerByUserResponse> GetPowerByUser()
        {
            Model.TO.Response.Power.GetPowerByUserResponse response = new Model.TO.Response.Power.GetPowerByUserResponse();
            // The navigation list comes from the online session, not from a request parameter, so
            // it always reflects the caller.
            response.NavList = mSession.RolePowerBLL.GetListByUserIdLogin(mContext.Online);
            return CallbackData(response);
        }
        #endregion

        #region 操作纪律

        [HttpPost]
        public ApiResult<CommonResponse> SaveActionHistory(Model.TO.Request.ActionHistoryRequest request)
        {
            ActionHistoryBO bo = base.MappingBaseBO<ActionHistoryBO>(request);
            // UserId is taken from the online session after mapping, so it overwrites any user id
            // the mapping set.
            bo.UserId = mContext.Online.UserId;
            bool result = mSession.ActionHistoryBLL.Save(bo);
            return CallbackData(result);
        }

        [HttpPost]
        public ApiResult<ListResponse<ActionHistoryVO>> GetActionHistoryList(Model.TO.Request.ActionHistoryListRequest request)
        {
            ActionHistoryListBO bo = base.MappingBaseBO<ActionHistoryListBO>(request);
            // Paging and keyword filtering are passed to GetList through PageInfo.
            bo.PageInfo = new PageInfo()
            {
                PageIndex = request.PageIndex,
                PageSize = request.PageSize,
                Keyword = request.Keyword
            };
            ListResponse<ActionHistoryVO> response = new ListResponse<ActionHistoryVO>();
            response.List = mSession.ActionHistoryBLL.GetList(bo);
            // RowCount is read from the same PageInfo object after GetList runs. This line must
            // stay after that call for any count GetList writes there to reach TotalCount.
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }

        [HttpGet]
        public ApiResult<EntityResponse<ActionHistoryDetailVO>> GetActionHistory(string id)
        {
            // Only the id is set on a BO from MappingBaseBO(null); the request has no other input.
            ActionHistoryBO bo = base.MappingBaseBO<ActionHistoryBO>(null);
            bo.Id = id;
            EntityResponse<ActionHistoryDetailVO> response = new EntityResponse<ActionHistoryDetailVO>();
            response.Entity = mSession.ActionHistoryBLL.Get(bo);
            return CallbackData(response);
        }

        [HttpGet]
        public ApiResult<CommonResponse> ClearActionHistory()
        {
            // ClearData gets no arguments, so no user or filter from this controller limits what
            // is cleared.
            bool result = mSession.ActionHistoryBLL.ClearData();
            return CallbackData(result);
        }

        #endregion
    }
}
