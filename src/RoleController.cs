/*
 * Handles roles, the user links on a role, and the powers granted to a role. Role actions come in
 * two parallel sets. The plain set builds RoleUserListBO by hand with RoleId and the controller's
 * mHeader, while the Tenant set starts from MappingBaseBO with null and then sets RoleId. Role
 * saves return the saved RoleVO rather than a boolean, and both role lists use GetListUserNew,
 * with only GetRoleList setting SearchStudy. Power saves are built with AutoMapping rather than
 * MappingBaseBO.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using Ixralia.Model.BO;
using Ixralia;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.TO.Request.Progress;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Flow;
using Ixralia.Model.BO.Role;
using Ixralia.Model.TO.Request.Role;
using Ixralia.Model.VO.Role;
using Ixralia.Common;

namespace Ixralia.Api.Controllers
{
    public class RoleController : BaseController
    {

        #region 角色管理
        [HttpPost]
        public ApiResult<EntityResponse<RoleVO>> CreateOrUpdateRole([FromBody]RoleRequest request)
        {
            RoleBO role = MappingBaseBO<RoleBO>(request);
            EntityResponse<RoleVO> result = new EntityResponse<RoleVO>();
            // Save returns a RoleVO, so the response carries the role object itself instead of a
            // success flag.
            result.Entity = mSession.RoleBLL.Save(role);
            return CallbackData(result);
        }

        [HttpGet]
        public ApiResult<CommonResponse> DeleteRole(string id)
        {
            // Only RoleId and mHeader are set on this hand-built object, unlike DeleteRoleTenant,
            // which starts from MappingBaseBO.
            RoleUserListBO roleBO = new RoleUserListBO() { RoleId = id,mHeader = mHeader};
            bool result = mSession.RoleBLL.Delete(roleBO);
            return CallbackData(result);
        }

        [HttpGet]
        public ApiResult<EntityResponse<RoleVO>> GetRole(string id)
        {
            EntityResponse<RoleVO> result = new EntityResponse<RoleVO>();
            // Get takes the same RoleId-plus-mHeader object that DeleteRole builds, not a bare id.
            RoleUserListBO roleBO = new RoleUserListBO() {RoleId=id,mHeader=mHeader };
            result.Entity = mSession.RoleBLL.Get(roleBO);
            return CallbackData(result);
        }

        [HttpPost]
        public ApiResult<ListResponse<RoleVO>> GetRoleList([FromBody] ListRequest request)
        {
            // GetRoleListTenant runs the same GetListUserNew query without setting SearchStudy, so
            // that flag is the only difference between the two list actions.
            RoleUserListBO bo = MappingBaseBO<RoleUserListBO>(null);
            //这里用于判断是否要判断为真正项目
            bo.SearchStudy = true;
            bo.PageInfo = new PageInfo() { Keyword = request.Keyword, PageIndex = request.PageIndex, PageSize = request.PageSize };
            ListResponse<RoleVO> response = new ListResponse<RoleVO>();
            response.List = mSession.RoleBLL.GetListUserNew(bo);
            // The total is read from bo.PageInfo after GetListUserNew, so it reflects that call.
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }

        [HttpPost]
        public ApiResult<EntityResponse<RoleVO>> CreateOrUpdateRoleTenant([FromBody]RoleRequest request)
        {
            // The body is identical to CreateOrUpdateRole, and nothing in this action sets
            // tenant-specific fields.
            RoleBO role = MappingBaseBO<RoleBO>(request);
            EntityResponse<RoleVO> result = new EntityResponse<RoleVO>();
            result.Entity = mSession.RoleBLL.Save(role);
            return CallbackData(result);
        }

        [HttpGet]
        public ApiResult<CommonResponse> DeleteRoleTenant(string id)
        {
            // The business object comes from MappingBaseBO with null instead of the hand-built
            // object with mHeader used in DeleteRole. RoleId is then taken from the query string.
            RoleUserListBO roleBO = MappingBaseBO<RoleUserListBO>(null);
            roleBO.RoleId = id;
            bool result = mSession.RoleBLL.Delete(roleBO);
            return CallbackData(result);
        }

        [HttpGet]
        public ApiResult<EntityResponse<RoleVO>> GetRoleTenant(string id)
        {
            EntityResponse<RoleVO> result = new EntityResponse<RoleVO>();
            RoleUserListBO roleBO = MappingBaseBO<RoleUserListBO>(null);
            // RoleId must be set after MappingBaseBO returns the object, because mapping from null
            // carries no id.
            roleBO.RoleId = id;
            result.Entity = mSession.RoleBLL.Get(roleBO);
            return CallbackData(result);
        }

        [HttpPost]
        public ApiResult<ListResponse<RoleVO>> GetRoleListTenant([FromBody] ListRequest request)
        {
            RoleUserListBO bo = MappingBaseBO<RoleUserListBO>(null);
            bo.PageInfo = new PageInfo() { Keyword = request.Keyword, PageIndex = request.PageIndex, PageSize = request.PageSize };
            ListResponse<RoleVO> response = new ListResponse<RoleVO>();
            response.List = mSession.RoleBLL.GetListUserNew(bo);
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }

        #endregion

        #region 角色用户关系
        [HttpGet]
        public ApiResult<CommonResponse> DeleteRoleUser(string id)
        {
            // The single id string is passed to DeleteBatch unchanged; this action neither splits
            // nor checks it.
            bool result = mSession.RoleUserBLL.DeleteBatch(id);
            return CallbackData(result);
        }
        #endregion

        #region 角色权限关系
        [HttpPost]
        public ApiResult<CommonResponse> CreateOrUpdateRolePower([FromBody]RolePowerRequest request)
        {
            // AutoMapping builds RolePowerListBO here, a different helper from the MappingBaseBO
            // used by the role actions.
            RolePowerListBO rolePowers = AutoMapping<RolePowerListBO>(request);
            bool result = mSession.RolePowerBLL.Save(rolePowers);
            return CallbackData(result);
        }

        [HttpGet]
        public ApiResult<ListResponse<RolePowerVO>> GetRolePowerList(string roleId)
        {
            ListResponse<RolePowerVO> result = new ListResponse<RolePowerVO>();
            // Powers are listed by roleId with no paging, and TotalCount is not set.
            result.List = mSession.RolePowerBLL.GetList(roleId);
            return CallbackData(result);
        }

        #endregion

    }
}
