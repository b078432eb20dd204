/*
 * Exposes HTTP endpoints over appointment configuration, appointment main slots and individual
 * appointment items. Each endpoint maps the request into a business object, hands it to a
 * business-logic component on mSession and wraps the result with CallbackData. The list endpoints
 * read TotalCount from the business object's PageInfo after the list call on that same object.
 * Endpoints tied to the caller take the user id or current role from mContext.Online rather than
 * from the request. ListItemOne chains three lookups: the role's configuration, then the slots for
 * that configuration, then the items for each slot, with SetUserName filling in display names.
 */
using Ixralia.Model;
using Ixralia.Model.BO;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Ixralia.Common.Tools;
using Ixralia.Model.UserLib.Info;
using Ixralia.BLL;
using Ixralia.Common;

namespace Ixralia.Api.Controllers
{
    public class AppointmentController : BaseController
    {
        /// <summary>
        /// 预约配置
        /// </summary>
        [HttpGet]
        public ApiResult<AppointmentConfigResponse> GetConfig(string id)
        {
            AppointmentConfigResponse response = new AppointmentConfigResponse();
            var entity = mSession.AppointmentConfigBLL.Get(id);
            // AutoMapping fills the new response from the entity, so the stored entity itself is
            // not returned.
            AutoMapping(entity, response);
            return CallbackData(response);
        }

        [HttpGet]
        public ApiResult<ListResponse<AppointmentConfigVO>> ListConfig()
        {
            // No request body is passed here, unlike the POST endpoints; the BO comes from the
            // parameterless MappingBaseBO overload.
            AppointmentConfigBO appointmentConfigBO = this.MappingBaseBO<AppointmentConfigBO>();
            ListResponse<AppointmentConfigVO> response = new ListResponse<AppointmentConfigVO>();
            response.List = mSession.AppointmentConfigBLL.List(appointmentConfigBO);
            // RowCount is read only after List has run on this same BO, so the total reflects what
            // the list call left in PageInfo rather than the size of the returned List.
            response.TotalCount = appointmentConfigBO.PageInfo.RowCount;
            return CallbackData(response);
        }

        [HttpPost]
        public ApiResult<CommonResponse> SaveConfig([FromBody]AppointmentConfigRequest request)
        {
            AppointmentConfigBO appointmentConfigBO = MappingBaseBO<AppointmentConfigBO>(request);
            var isOk = mSession.AppointmentConfigBLL.Save(appointmentConfigBO);
            return CallbackData(isOk);
        }

        /// <summary>
        /// 删除角色对应配置
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteConfig(string id)
        {
            var isOk = mSession.AppointmentConfigBLL.Delete(id);
            return CallbackData(isOk);

        }

        /// <summary>
        /// 获取预约医师列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<AppointmentMainVO>> ListMain([FromBody]AppointmentMainRequest request)
        {
            AppointmentMainBO appointmentMainBO = MappingBaseBO<AppointmentMainBO>(request);
            ListResponse<AppointmentMainVO> response = new ListResponse<AppointmentMainVO>();
            // ListMain and ListMainConfig differ only in this Status filter, 2 here and 1 there;
            // any Status mapped from the request is overwritten.
            appointmentMainBO.Status = 2;
            response.List = mSession.AppointmentMainBLL.List(appointmentMainBO);
            response.TotalCount = appointmentMainBO.PageInfo.RowCount;
            return CallbackData(response);
        }

        /// <summary>
        /// 获取预约医师列表(配置页面)
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<AppointmentMainVO>> ListMainConfig([FromBody]AppointmentMainRequest request)
        {
            AppointmentMainBO appointmentMainBO = MappingBaseBO<AppointmentMainBO>(request);
            ListResponse<AppointmentMainVO> response = new ListResponse<AppointmentMainVO>();
            // Forced to 1 whatever the request carried, so this endpoint never returns the rows
            // ListMain filters for.
            appointmentMainBO.Status = 1;
            response.List = mSession.AppointmentMainBLL.List(appointmentMainBO);
            response.TotalCount = appointmentMainBO.PageInfo.RowCount;
            return CallbackData(response);
        }

        /// <summary>
        /// 获取其他预约列表
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<AppointmentMainVO>> ListMainOther([FromBody]AppointmentMainRequest request)
        {
            AppointmentMainBO appointmentMainBO = MappingBaseBO<AppointmentMainBO>(request);
            ListResponse<AppointmentMainVO> response = new ListResponse<AppointmentMainVO>();
            // No Status is forced and ListOther is called instead of List, so whatever Status the
            // request mapped is passed through unchanged.
            response.List = mSession.AppointmentMainBLL.ListOther(appointmentMainBO);
            response.TotalCount = appointmentMainBO.PageInfo.RowCount;
            return CallbackData(response);
        }

        [HttpPost]
        public ApiResult<CommonResponse> SaveAutoMain([FromBody]AppointmentMainRequest request)
        {
            AppointmentMainBO appointmentMainBO = MappingBaseBO<AppointmentMainBO>(request);
            // Unlike SaveMain, the whole mapped request goes to AutoSave as one BO rather than as
            // per-row updates.
            var isOk = mSession.AppointmentMainBLL.AutoSave(appointmentMainBO);
            return CallbackData(isOk);
        }


       [HttpPost]
        public ApiResult<CommonResponse> SaveMain([FromBody]SaveMainRequest request)
        {
            // Only Id and LimitNum are copied from each item, so other fields on the request items
            // never reach SaveList; an empty Items gives an empty list, and a null Items throws a
            // NullReferenceException in the loop.
            List<AppointmentMainUpdateListBO> list = new List<AppointmentMainUpdateListBO>() { };
            foreach (var item in request.Items)
            {
                list.Add(new AppointmentMainUpdateListBO() { Id = item.Id, LimitNum = item.LimitNum});
            }
            var isOk = mSession.AppointmentMainBLL.SaveList(list);
            return CallbackData(isOk);
        }


        /// <summary>
        /// 获取正常预约的医师预约表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<AppointmentMainVO>> ListAppoint(int year, int month)
        {
            ListResponse<AppointmentMainVO> response = new ListResponse<AppointmentMainVO>();
            // Without a current role there is no RoleId to filter by, so the response returns
            // early with List unset.
            if (mContext.Online.Role.CurrentRole == null)
            {
                return CallbackData(response);
            }
            AppointmentMainBO appointmentMainBO = new AppointmentMainBO()
            {
                Year = year,
                Month = month,
                RoleId = mContext.Online.Role.CurrentRole?.Id,
            };
            response.List = mSession.AppointmentMainBLL.ListAppointmentDay(appointmentMainBO);
            // This BO was built here with no paging input from the caller, so the count depends
            // only on what ListAppointmentDay leaves in PageInfo.
            response.TotalCount = appointmentMainBO.PageInfo.RowCount;
            return CallbackData(response);
        }


        /// <summary>
        /// 获取可预约的年月
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<AppointmentMainVO>> GetAppointmentYearMonth(string configId)
        {
            ListResponse<AppointmentMainVO> response = new ListResponse<AppointmentMainVO>();
            // Only List is filled; TotalCount keeps its default.
            response.List = mSession.AppointmentMainBLL.GetYearMonth(configId);

            return CallbackData(response);
        }

        /// <summary>
        /// 剩余人数
        /// </summary>
        [HttpGet]
        public ApiResult<AppointmentMainLimitResponse> GetSurplusNum(string id)
        {
            AppointmentMainLimitResponse response = new AppointmentMainLimitResponse();
            response.Num = mSession.AppointmentItemBLL.GetSurplusNum(id);
            return CallbackData(response);
        }

        [HttpPost]
        public ApiResult<CommonResponse> SaveItem([FromBody]AppointmentItemRequest request)
        {
          
            AppointmentItemBO appointmentItemBO = MappingBaseBO<AppointmentItemBO>(request);
            // GetHashCode on an int-based enum returns its underlying integer, so Status stores
            // the numeric value of BeforSubmit.
            appointmentItemBO.Status= AppointmentType.BeforSubmit.GetHashCode();
            var isOk = mSession.AppointmentItemBLL.Save(appointmentItemBO);
            return CallbackData(isOk);
        }

        /// <summary>
        /// 医师预约删除
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> AppoinmentItemEsc([FromBody]AppointmentItemRequest request)
        {
            AppointmentItemBO appointmentItemBO = MappingBaseBO<AppointmentItemBO>(request);
            // Cancelling goes through the same Save as SaveItem, differing only in the Status
            // value set here.
            appointmentItemBO.Status= AppointmentType.Cancel.GetHashCode();
            var isOk = mSession.AppointmentItemBLL.Save(appointmentItemBO);
            return CallbackData(isOk);
        }


        /// <summary>
        /// 医师预约调整
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> AppoinmentItemAdjust([FromBody]AppointmentAdjustRequest request)
        {
            AppointmentItemBO appointmentItemBO = MappingBaseBO<AppointmentItemBO>(request);
            // The result of SaveAdjust is not read; the response is built from the constant 1 in
            // every case.
            mSession.AppointmentItemBLL.SaveAdjust(appointmentItemBO);
            return CallbackData(1);
        }



        /// <summary>
        /// 获取当前用户的预约记录
        /// </summary>
        [HttpPost]
        public ApiResult<ListResponse<AppointmentItemVO>> ListItem([FromBody]AppointmentItemRequest request)
        {
            AppointmentItemBO appointmentItemBO = MappingBaseBO<AppointmentItemBO>(request);
            ListResponse<AppointmentItemVO> response = new ListResponse<AppointmentItemVO>();
            // Only List is set; TotalCount keeps its default.
            response.List = mSession.AppointmentItemBLL.List(appointmentItemBO);
            return CallbackData(response);
        }


        /// <summary>
        /// 获取某一天(上下午)的预约信息
        /// </summary>
        [HttpPost]
        public ApiResult<AppointmentItemDayListResponse> ListItemOne([FromBody]AppointmentItemDayRequest request)
        {
            // The same request is mapped twice: first into a main BO to find the day's slots,
            // then, below, into an item BO to list the bookings for each slot.
            AppointmentMainBO appointmentMainBO = MappingBaseBO<AppointmentMainBO>(request);
            // The configuration comes from the caller's current role, not the request, and its Id
            // overrides any AppointmentConfigId the request mapped.
            var configInfo = mSession.AppointmentConfigBLL.GetByRoleId(mContext.Online.Role.CurrentRole.Id);
            appointmentMainBO.AppointmentConfigId = configInfo.Id;
            var appointmentMainInfo = mSession.AppointmentMainBLL.List(appointmentMainBO);
            AppointmentItemBO appointmentItemBO = MappingBaseBO<AppointmentItemBO>(request);
            AppointmentItemDayListResponse response = new AppointmentItemDayListResponse();

            // A slot with PointTime 1 fills ListM and any other value fills ListA; the item BO is
            // reused, with only AppointmentMainId changed per slot. With slot A (PointTime 1) and
            // slot B (PointTime 2), ListM holds A's items and ListA holds B's. If two slots share
            // a PointTime, the later one overwrites the earlier list, and with no slots both lists
            // stay unset.
            foreach (var slot in appointmentMainInfo)
            {
                if (slot.PointTime == 1)
                {
                    appointmentItemBO.AppointmentMainId = slot.Id;
                    var list = mSession.AppointmentItemBLL.List(appointmentItemBO);
                    SetUserName(list);
                    response.ListM = list;
                }
                else
                {
                    appointmentItemBO.AppointmentMainId = slot.Id;
                    var list = mSession.AppointmentItemBLL.List(appointmentItemBO);
                    SetUserName(list);
                    response.ListA = list;
                }
            }

            return CallbackData(response);
        }

        /// <summary>
        /// Names are resolved with one batched user lookup for the whole list rather than one call
        /// per booking; an id with no matching user leaves that booking's UserName null.
        /// </summary>
        private void SetUserName(List<AppointmentItemVO> list)
        {
            var userList = ExtensionData.GetUserList(list.Select(p => p.UserId).ToArray(),false);
            foreach (var booking in list)
            {
                // When userList holds several entries with the same Id, FirstOrDefault takes the
                // first one.
                booking.UserName = userList.FirstOrDefault(p => p.Id == booking.UserId)?.Name;
            }
        }

        /// <summary>
        /// 获取用户预约情况
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<AppointmentItemVO>> GetUserAppointmentList(string nodeId)
        {
            ListResponse<AppointmentItemVO> response = new ListResponse<AppointmentItemVO>();

            // The user id comes from mContext.Online rather than the request, so results are tied
            // to the caller for the given node.
            response.List = mSession.AppointmentItemBLL.UserAppointmentInfoList(mContext.Online.UserId, nodeId);

            return CallbackData(response);
        }

        /// <summary>
        /// 获取用户预约情况
        /// </summary>
        [HttpGet]
        public ApiResult<EntityResponse<UserAppointmentDayVO>> GetUserAppointment(string nodeId)
        {
            EntityResponse<UserAppointmentDayVO> response = new EntityResponse<UserAppointmentDayVO>();

            // Takes the same user and node inputs as GetUserAppointmentList, but
            // UserAppointmentInfo yields a single day record instead of a list.
            response.Entity = mSession.AppointmentItemBLL.UserAppointmentInfo(mContext.Online.UserId, nodeId);


            return CallbackData(response);
        }

        [HttpGet]
        public ApiResult<EntityResponse<AppointmentUserInfoVO>> GetUserInfo(string id)
        {
            EntityResponse<AppointmentUserInfoVO> response = new EntityResponse<AppointmentUserInfoVO>();
            var entity = mSession.AppointmentItemBLL.GetUserInfo(id);
            // entity.Id is the appointee's user id; an id that matches no appointment gives no entity.
            if (entity != null)
                entity.UserName = ExtensionData.GetUserList(new[] { entity.Id },false)
                .FirstOrDefault()?.Name;
            response.Entity = entity;
            return CallbackData(response);
        }


        [HttpGet]
        public ApiResult<EntityResponse<AppointmentOkVO>> CheckAppointment(string nodeId)
        {
            EntityResponse<AppointmentOkVO> response = new EntityResponse<AppointmentOkVO>();
            var appointmentDay = mSession.AppointmentItemBLL.UserAppointmentInfo(mContext.Online.UserId, nodeId);
            // An appointment is reported only when the returned day record has a non-empty Id; a
            // record with a null or empty Id counts as no appointment.
            response.Entity = new AppointmentOkVO() { IsAppointment = !string.IsNullOrEmpty(appointmentDay.Id) };
            return CallbackData(response);
        }

        /// <summary>
        /// 获取用户和节点的基本信息
        /// </summary>
        [HttpGet]
        public ApiResult<AppointmentSignForResponse> GetNodeUserInfo(string nodeId)
        {
            AppointmentSignForResponse response = new AppointmentSignForResponse();
            // The node id alone selects the result; unlike the other user-facing GETs here, the
            // online user id is not passed.
            response.Entity = mSession.AppointmentItemBLL.GetUserInfoByNodeId(nodeId);
            return CallbackData(response);
        }
    }
}
