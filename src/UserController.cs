/*
 * Serves user and session endpoints: reading the cached login, switching the active study and
 * hospital, listing studies and users, PIN and password operations, registration, and chat
 * contacts and history. Most actions forward the request header to AccountApi and return its
 * result unchanged. Others read mContext.User, the logged-in user object for the current request.
 * LoginSwitch is the only action here that writes to the cache: it edits the user object and
 * stores it again under its session key, so later requests see the new study, hospital, site and
 * role. Chat actions map request bodies onto business objects, then set the user fields from the
 * logged-in user before calling ImHistoryBLL.
 */
using Ixralia.API.Filter;
using Ixralia.BLL;
using Ixralia.Common.Tools;
using Ixralia.Model.App.BO.Contact;
using Ixralia.Model.App.Enum;
using Ixralia.Model.App.Request.Contact;
using Ixralia.Model.App.Response.Contact;
using Ixralia.Model.BO;
using Ixralia.Model.Enum;
using Ixralia.Model.SSOLib.Configuration;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Common;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.UserLib.Info;
using Ixralia.Model.UserLib.Response;
using Ixralia.Model.VO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Ixralia.Api.Controllers
{
    public class UserController : BaseController
    {
        /// <summary>
        /// 获取基础用户信息，当前角色不属于研究时，调用此接口
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [IxraliaActionFilter(IsNeedLogin = true)]
        public ApiResult<LoginResponse> GBaseUserInfo()
        {
            // The user is read straight from Memcached, using the cookie value stored under
            // SESSION_KEY as the cache key, and then cast to UserBO.
            UserBO context = (UserBO)CacheHelper.Memcached.Get(Utils.GetCookies(SESSION_KEY));
            // Role fields come from LoginRole, so they reflect the study most recently chosen
            // through LoginSwitch.
            LoginResponse response = new LoginResponse()
            {
                SessionKey=context.Sessionkey,
                RoleId = context.LoginRole.CurrentRoleId,
                RoleName =context.LoginRole.CurrentRoleName,
                UserId = context.UserId,
                UserName = context.UserName,
                TrueName = context.Name,
                Image = context.Image,
                TenantId = context.TenantId,
                TenantName=context.TenantName
            };
            return CallbackData(response);
        }

        /// <summary>
        /// 切换当前登录信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<SwitchLoginResponse> LoginSwitch([FromBody] SwitchLoginRequest request)
        {
            SwitchLoginResponse response = new SwitchLoginResponse();
            //获取当前登录用户对象
            UserBO user = mContext.User;
            // A hospital id takes precedence over a study id. With HospitalId "H1" and StudyId
            // "S2", only the hospital branch runs, and the study is then derived from the
            // hospital.
            if (!String.IsNullOrEmpty(request.HospitalId))
            {
                //三级菜单，判断hospitalId是否有效
                HospitalVO hospital = user.StudyList.SelectMany(p => p.HospitalList).Where(p => p.Id == request.HospitalId).FirstOrDefault();
                // The hospital is searched across every study's hospital list, so an id is
                // accepted only if it belongs to one of the user's own studies.
                if (hospital != null)
                {
                    // The study comes from hospital.StudyId, not from the request, so the returned
                    // study and hospital always match each other.
                    response.Study = user.StudyList.Where(p => p.Id == hospital.StudyId).FirstOrDefault();
                    response.Hospital = hospital;
                    user.HospitalId = hospital.Id;
                    user.SiteId = hospital.SiteId;
                    // Roles are loaded per user and study, so switching hospitals reloads the role
                    // for the study that owns the hospital.
                    user.LoginRole = mSession.RoleUserBLL.GetByUserId(user.UserId, hospital.StudyId);
                    response.RoleName = user.LoginRole.CurrentRoleName;
                }
                else
                {
                    // Validation happens before any field of the user is changed, so an invalid id
                    // leaves both the in-memory object and the cache untouched.
                    return Error<SwitchLoginResponse>(SubCode.AppiSWITCHLoginFit);
                }
            }
            else if (!String.IsNullOrEmpty(request.StudyId))
            {
                //二级菜单， 判断studyId是否有效
                StudyVO study = user.StudyList.Where(p => p.Id == request.StudyId).FirstOrDefault();
                if (study != null)
                {
                    user.LoginRole = mSession.RoleUserBLL.GetByUserId(user.UserId, study.Id);
                    // Choosing only a study selects that study's first hospital as the default.
                    HospitalVO hospital = study.HospitalList.FirstOrDefault();
                    if (hospital != null)
                    {
                        response.Hospital = hospital;
                        user.HospitalId = hospital.Id;
                        user.SiteId = hospital.SiteId;
                    }
                    else
                    {
                        // With no hospitals in the study, the hospital and site are cleared to
                        // empty strings. Otherwise they would keep values from the previously
                        // selected study.
                        user.HospitalId = "";
                        user.SiteId = "";
                    }
                    response.Study = study;
                    response.RoleName = user.LoginRole.CurrentRoleName;
                }
                else
                {
                    return Error<SwitchLoginResponse>(SubCode.AppiSWITCHLoginFit);
                }
                
            }
            else
            {
                // A request with neither a hospital id nor a study id is rejected as a failed
                // switch.
                return Error<SwitchLoginResponse>(SubCode.AppiSWITCHLoginFit);
            } 
            // Writes the changed user object back under its own session key. Without this step,
            // later requests would not see the new selection.
            CacheHelper.Memcached.Set(user.Sessionkey, user);
            return CallbackData(response);
        }

        /// <summary>
        /// 切换当前登录信息(IGCP)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> GCPLoginSwitch([FromBody] SwitchLoginRequest request)
        {
            return CallbackData(true);
        }

        /// <summary>
        /// 更新登录信息到common服务
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> CheckLogin()
        {
            //调用云iam服务接口
            return AccountApi.CheckUser(mHeader);
        }

        /// <summary>
        /// 获取研究项目列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ListResponse<StudyVO>> GetStudyList()
        {
            ListResponse<StudyVO> response = new ListResponse<StudyVO>();
            // Returns the study list held on the logged-in user, with no further filtering.
            response.List = mContext.User.StudyList;
            return CallbackData(response);
        }

        /// <summary>
        /// 获取用户列表-IGCP使用接口
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ListResponse<UserInfo>> GetUserListByTenant()
        {
            // The tenant id is passed as the site id to IGCPApi. ChangeSiteUserList then converts
            // the returned IGCP users into UserInfo items.
            ListResponse<UserInfo> response = new ListResponse<UserInfo>();
            //先获取用户列表
            List<IGCPUserInfoVO> list = IGCPApi.GetUserListBySiteId(new IGCPRsidBO { SiteId = mContext.User.TenantId });
            response.List = IGCPApi.ChangeSiteUserList(list);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取用户列表-根据byUrl
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<UserInfoListResponse> GetUserListByUrl()
        {
            //调用云iam服务接口
            return AccountApi.GetUserListByUrl(mHeader);
        }

        /// <summary>
        /// 获取用户列表-根据studyId
        /// </summary>
        /// <param name="studyId"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<UserInfoListResponse> GetUserListByStudy(String studyId)
        {
            //调用云iam服务接口
            return AccountApi.GetUserListByStudy(mHeader, studyId);
        }

        /// <summary>
        /// 获取用户列表-根据siteId
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<UserInfoListResponse> GetUserListBySite(String studyId, String siteId)
        {
            //调用云iam服务接口
            return  AccountApi.GetUserListBySite(mHeader, studyId, siteId);
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<UserInfoResponse> GetUser()
        {
            //调用云iam服务接口
            return AccountApi.GetUser(mHeader,mContext.User.TenantId);
        }

        /// <summary>
        /// 发送PIN
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> PINGenerate()
        {
            //调用云iam服务接口
            return AccountApi.PINGenerate(mHeader, mContext.User.TenantId);
        }

        /// <summary>
        /// 校验PIN
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> PINVerify(String pin)
        {
            // The PIN is checked together with the user's tenant id, the same tenant id used by
            // PINGenerate.
            return AccountApi.PINVerify(mHeader, mContext.User.TenantId, pin);
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> UpdatePassword([FromBody] UpdatePasswordRequest request)
        {
            // The request body and header are forwarded unchanged, and AccountApi's result is
            // returned as is.
            return AccountApi.UpdatePassword(mHeader, request);
        }

        /// <summary>
        /// 验证密码
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> VerifyPassword([FromBody] VerifyPasswordRequest request)
        {
            // This only forwards the request to AccountApi. No local state is read or changed.
            return AccountApi.VerifyPassword(mHeader, request);
        }

        /// <summary>
        /// 忘记密码
        /// </summary>
        [HttpGet]
        [IxraliaActionFilter(IsNeedLogin = false)]
        public ApiResult<ForgetPasswordUrlResponse> ForgetPassword()
        {
            // The filter allows this action without a login, so it relies only on the request
            // header and not on mContext.
            return AccountApi.ForgetPassword(mHeader);
        }

        /// <summary>
        /// 获取云IAM账户管理系统Url
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [IxraliaActionFilter(IsNeedLogin = false)]
        public ApiResult<AccountUrlResponse> GetAccountUrl()
        {
            // This action is also reachable without a login, and it returns whatever URL
            // AccountApi provides.
            return AccountApi.GetAccountUrl(mHeader);
        }

        /// <summary>
        /// RegisterCRA
        /// </summary>
        [HttpPost]
        [IxraliaActionFilter(IsNeedLogin = false)]
        public ApiResult<CommonResponse> RegisterCRA([FromBody] TenantUserCTMSRequest request)
        {
            
            // Enabled is forced to true, replacing whatever value the caller sent, before the
            // request goes to DataOperate.RegisterCRA.
            request.Enabled = true;
            var response = mSession.DataOperate.RegisterCRA(mHeader, request);
            return CallbackData(response);
        }

        #region Chat
        /// <summary>
        /// 获取联系人详情
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<GetContactDetailResponse> GetContactDetail([FromBody] GetContactDetailRequest body)
        {
            GetContactDetailResponse response = new GetContactDetailResponse();
            // The body id is converted to a Guid and formatted with "d" (hyphenated, no braces)
            // before the lookup. The first match is used, or none.
            var user = ExtensionData.GetUserList(new[] { Utils.ConvertToGuid(body.Id).ToString("d") }, false).FirstOrDefault();
            if (user == null)
                return Error<GetContactDetailResponse>(SubCode.Failure);
            // The user's Image field is treated as a file reference and resolved through CloudApi.
            var imageFile = CloudApi.GetFile(user.Image).Body;
            this.AutoMapping(user, response);
            // This assignment comes after AutoMapping, so the preview URL replaces whatever the
            // mapping copied into Image.
            response.Image = imageFile.PreviewUrl;
            return CallbackData(response);
        }

        /// <summary>
        /// 保存一条聊天记录
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveImHistory([FromBody] Model.App.Request.Contact.SaveImHistoryRequest body)
        {
            SaveImHistoryBO bo = new SaveImHistoryBO();
            this.AutoMapping(body, bo);
            // The sender is set after mapping, so it is always the logged-in user, whatever the
            // body contained.
            bo.FromUserId = mContext.User.UserId;
            var saveResult = mSession.ImHistoryBLL.SaveImHistory(bo);
            return CallbackData(saveResult);
        }

        /// <summary>
        /// 获取聊天记录
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<GetImHistoryResponse> GetImHistory([FromBody] Model.App.Request.Contact.GetImHistoryRequest body)
        {
            GetImHistoryResponse response = new GetImHistoryResponse();

            GetImHistoryBO bo = new GetImHistoryBO();
            this.AutoMapping(body, bo);
            // As in SaveImHistory, UserId is set after mapping, so history is always queried for
            // the logged-in user.
            bo.UserId = mContext.User.UserId;
            response.List = mSession.ImHistoryBLL.GetImHistory(bo);

            return CallbackData(response);
        }

        #endregion
    }
}
