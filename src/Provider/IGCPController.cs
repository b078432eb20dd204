/*
 * A Web API controller for an external system called IGCP. Study and task actions hand their
 * arguments to business objects on mSession and wrap the outcome with CallbackData. A group of
 * sync actions reads local dictionaries, progress templates, companies and departments. For each
 * row, they build a JSON payload and send it with IGCPApi.SynchronizationIGCP to a remote path.
 * Some actions turn off the login and app-key checks through IxraliaActionFilter flags.
 * RestoreDatabaseDemo instead relies on a time-limited MD5 signature.
 */
using Ixralia.BLL;
using Ixralia.BLL.ExtensionAPI;
using Ixralia.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Ixralia.API.Filter;
using Ixralia.Common.Tools;
using Ixralia.DAL;
using Ixralia.DAL.Base;
using Ixralia.IBLL;
using Ixralia.Model;
using Ixralia.Model.BO;
using Ixralia.Model.DAO;
using Ixralia.Model.DAO.Base;
using Ixralia.Model.Enum;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Request.Progress;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Progress;
using Ixralia.Model.VO.Task;

namespace Ixralia.Api.Controllers.Provider
{
    /// <summary>
    /// mSession, mContext, MappingBaseBO and CallbackData are used here but not declared, so they
    /// come from BaseController.
    /// </summary>
    public class IGCPController : BaseController
    {
        #region 系统业务

        /// <summary>
        /// 系统对接驱动接口,用于测试通讯是否正常
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<StringResponse> Hello()
        {
            // Fixed greeting returned so the caller can confirm that the connection and response
            // wrapping work end to end.
            var result = new StringResponse()
            {
                Value = "Hello,IGCP welcome to CTMS!"
            };

            return CallbackData(result);
        }


        #endregion

        #region 项目管理

        /// <summary>
        /// 创建项目的专业
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<FlowChartNodeVO>> GetStudyFlowChart(StudyStageRequest request)
        {
            ListResponse<FlowChartNodeVO> result = new ListResponse<FlowChartNodeVO>();
            // The flow chart comes from ProgressRunningBLL, filtered by both the study Id and the
            // requested stage.
            result.List = mSession.ProgressRunningBLL.GetFlowChart(request.StudyId, request.Stage);
            return CallbackData(result);
        }

        /// <summary>
        /// 更新项目的阶段
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> UpdateStudyStage(StudyStageRequest request)
        {
            OnlineInfo online = mContext.Online;
            // The current online user is passed along with the study and stage. The bool result
            // goes to the CallbackData overload that produces a CommonResponse.
            bool result = mSession.StudyBLL.UpdateStudyStage(online, request.StudyId, request.Stage);

            return CallbackData(result);
        }

        /// <summary>
        /// 获取项目的文档空间文件夹
        /// </summary>
        /// <param name="studyId"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<StringResponse> GetStudyFolder(string studyId)
        {
            // Reads the study's extended fields by looking up a BaseBO whose Id is the study Id.
            var valueDto = mSession.DataQuery.GetValue(new BaseBO { Id = studyId }, ExtensionFlag.ExtendedField);
            StringResponse result = new StringResponse();
            // The folder reference is the "Alfresco" entry among the extended fields.
            result.Value = valueDto.GetValue("Alfresco");

            return CallbackData(result);
        }

        /// <summary>
        /// 删除项目
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteStudy(string id)
        {
            var result = mSession.StudyBLL.DeleteStudy(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 物理删除项目
        /// </summary>
        /// <param name="id">项目Id</param>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteStudyPhysical(string id)
        {
            // Unlike DeleteStudy, the physical delete also receives the current online user.
            var result = mSession.StudyBLL.DeleteStudyPhysical(id, this.mContext.Online);
            return CallbackData(result);
        }

        /// <summary>
        /// 获取临床的历史文件
        /// </summary>
        /// <param name="studyId"></param>
        /// <returns></returns>
        [HttpGet]
        [IxraliaActionFilter(IsNeedLogin = false, IsNeedAppKey = false)]
        public ApiResult<ListResponse<KeyValueVO>> GetStudySummary(string studyId)
        {
            ListResponse<KeyValueVO> result = new ListResponse<KeyValueVO>();
            // Loads the "StudySummary" form data for the study as key/value pairs. The filter
            // attribute lets this run without login or app key.
            result.List = mSession.FormViewBLL.GetData(studyId, "StudySummary");

            return CallbackData(result);
        }

        #endregion

        #region 机构文档

        /// <summary>
        /// 获取机构文档的文档空间文件夹
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<StringResponse> GetGCPFolder()
        {
            // Logs in to Alfresco as the current online user, only to obtain that session's root
            // node Id.
            var rootNodeId = AlfrescoApi.GetLogin(this.mContext.Online).rootNodeId;
            var folderName = "机构立项相关资料";
            // Looks up the institution-document folder by its fixed name under the root node.
            var folder = AlfrescoApi.GetNodeByName(rootNodeId, folderName);
            StringResponse response = new StringResponse();
            // If the folder is not found, folder is null and Value stays null instead of throwing.
            response.Value = folder?.Id;
            return CallbackData(response);
        }

        #endregion

        /// <summary>
        /// 恢复CTMS数据库演示（外部方法请不要暴露该方法）
        /// </summary>
        /// <param name="cur_time">签名时间，Unix 秒</param>
        /// <param name="sign"></param>
        /// <returns></returns>
        [HttpGet]
        [IxraliaActionFilter(IsNeedLogin = false, IsNeedAppKey = false)]
        public ApiResult<CommonResponse> RestoreDatabaseDemo(string cur_time, string sign)
        {
            // Only cur_time is logged, not the signature.
            var log = new { cur_time }.ToJson();
            Log.Callback("RestoreDatabaseDemo", log);

            // The signed text is cur_time followed by a fixed suffix. Its 32-character MD5 must
            // equal sign.
            var signSource = $"{cur_time}<RESTORE_SIGN_SECRET>";

            //签名时间须在 5 分钟内，旧的时间与签名不能重放
            long.TryParse(cur_time, out long signedAt);
            // Both checks must pass. Math.Abs also lets cur_time be up to 300 seconds ahead of the
            // server. Example: cur_time 1000 and now 1250 gives 250, which is within the window.
            if (Math.Abs(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - signedAt) <= 300 && signSource.Md5By32() == sign)
            {
                Log.Callback("执行数据库还原", System.DateTime.Now.ToString());
                // A result code of 1 counts as success and becomes true. Any other code becomes
                // false.
                var resultCode = SQLServerDAL.RestoreDB();

                return CallbackData(resultCode == 1);
            }
            else
            {
                // A rejection is built directly rather than through CallbackData, with SubCode
                // AccessTokenError.
                return new ApiResult<CommonResponse> { SubCode = SubCode.AccessTokenError, Message = "签名验证失败." };
            }
        }

        #region 系统业务

        /// <summary>
        /// 同步角色
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        [HttpGet]
        [IxraliaActionFilter(IsNeedLogin = false, IsNeedAppKey = false)]
        public ApiResult<CommonResponse> SyncRole(string key)
        {
            // key is passed straight to RoleBLL.SyncIGCPRole, and no login is required.
            return CallbackData(mSession.RoleBLL.SyncIGCPRole(key));
        }
        #endregion

        #region 任务中心

        /// <summary>
        /// 获取人工审批列表(文档，体细胞，伦理资料)
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<TaskVo>> GetTaskList(IGCPTaskRequest request)
        {
            // MappingBaseBO copies the shared request fields into the query. Paging is then set
            // explicitly from Keyword, PageIndex and PageSize.
            var query = this.MappingBaseBO<TaskQueryBO>(request);
            query.PageInfo = new PageInfo { Keyword = request.Keyword, PageIndex = request.PageIndex, PageSize = request.PageSize };
            // TaskStatus from the request becomes the query's Status filter.
            query.Status = request.TaskStatus;

            ListResponse<TaskVo> result = new ListResponse<TaskVo>();
            // No TotalCount is set here, unlike the quality and unknown task lists.
            result.List = mSession.TaskCoreBLL.GetHumanApprovalsList(query);
            return CallbackData(result);
        }

        /// <summary>
        /// 获取质量任务列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<IGCPQualityTaskVO>> GetQualityTaskList(IGCPQualityTaskRequest request)
        {
            // Here paging comes only from the mapping; no PageInfo is built in this method.
            var bo = this.MappingBaseBO<QualityQueryTaskBO>(request);

            ListResponse<IGCPQualityTaskVO> result = new ListResponse<IGCPQualityTaskVO>();
            result.List = mSession.QualityTaskBLL.GetList(bo);
            // RowCount is read after GetList, so it reflects whatever GetList wrote into
            // bo.PageInfo. Moving this line above the call would report the wrong total.
            result.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(result);
        }

        /// <summary>
        /// 获取Gbase 未知任务列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<TaskUnKnowVO>> GetUnKonwTaskList(IGCPUnKnowTaskRequest request)
        {
            var query = this.MappingBaseBO<TaskQueryBO>(request);
            ListResponse<TaskUnKnowVO> result = new ListResponse<TaskUnKnowVO>();
            query.PageInfo = new PageInfo { Keyword = request.Keyword, PageIndex = request.PageIndex, PageSize = request.PageSize };
            query.Id = request.Id;
            // The status filter is applied only when present. int.Parse throws on a non-numeric
            // value such as "open".
            if (!string.IsNullOrEmpty(request.Status))
            {
                query.Status = int.Parse(request.Status);
            }
            result.List = mSession.TaskCoreBLL.GetGbaseTaskList(query);

            // As with quality tasks, the total is taken from the RowCount filled in by
            // GetGbaseTaskList.
            result.TotalCount = query.PageInfo.RowCount;
            return CallbackData(result);
        }

        #endregion



        #region 首页-人员统计

        /// <summary>
        /// 获取项目统计
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<EntityResponse<Dictionary<string, Dictionary<string, Dictionary<string, TaskNumCount>>>>> GetTaskStageNum(TaskStatisticsRequest request)
        {
            var bo = this.MappingBaseBO<TaskStatisticsBO>(request);

            // The result is three levels of string-keyed dictionaries with TaskNumCount leaves,
            // exactly as built by TaskCoreBLL.GetTaskNum.
            EntityResponse<Dictionary<string, Dictionary<string, Dictionary<string, TaskNumCount>>>> result = new EntityResponse<Dictionary<string, Dictionary<string, Dictionary<string, TaskNumCount>>>>();
            result.Entity = mSession.TaskCoreBLL.GetTaskNum(bo);

            return CallbackData(result);

        }

        #endregion

        #region 接口同步

        /// <summary>
        /// 同步登入相关用户信息
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        [HttpGet]
        [IxraliaActionFilter(IsNeedLogin = false, IsNeedAppKey = false)]
        public ApiResult<CommonResponse> SyncIGCPRoleList(string key)
        {
            // key is sent as the SiteId. Nothing from the call is examined, and the action returns
            // true whenever no exception is thrown.
            IGCPApi.GetUserListBySiteId(new IGCPRsidBO { SiteId = key });
            return CallbackData(true);
        }

        /// <summary>
        /// 同步IGCP现有正在运营中的任务到GBase
        /// </summary>
        [HttpGet]
        [IxraliaActionFilter]
        public ApiResult<CommonResponse> SyncIGCPTaskData(string key)
        {
            // Each progress template node becomes one separate remote call. The node's Id, Name
            // and Stage fill the task payload's other_id, taskname and taskstep.
            var templateNodes = mSession.ProgressBLL.GetTempList();
            foreach (M_Progress node in templateNodes)
            {
                IGCPApi.SynchronizationIGCP(
                    new TranferIGCPBO
                    {
                        JsonData = new IGCPSyncTaskBO
                        {
                            other_id = node.Id,
                            taskname = node.Name,
                            taskstep = node.Stage,
                            modulename = 101
                        }.ToJson(),
                        Url = "api/gbase/task/sync_ctms_task"
                    });
            }

             // Returns true once the loop completes; the individual sync calls are not checked.
             return CallbackData(true);
        }

        /// <summary>
        /// 同步IGCP字典数据到GBase
        /// </summary>
        [HttpGet]
        [IxraliaActionFilter]
        public ApiResult<CommonResponse> SyncIGCPDictionaryData(string key)
        {
            var list = mSession.ItemDictionaryBLL.GetAllList();
            // bo and saveBo are reused for every item. Each call serializes with ToJson at that
            // moment, so it carries the current item.
            var bo = new IGCPSyncSaveDataInfoBO();
            var dictionaryBo = new IGCPSyncItemDictionaryBO();
            var saveBo = new IGCPSyncSaveDataBO();
            foreach (var node in list)
            {
                // A fresh dictionary payload per item keeps earlier items' mapped fields from
                // leaking into later ones.
                dictionaryBo = new IGCPSyncItemDictionaryBO();
                node.AutoMapping(dictionaryBo);
                bo.sdata = dictionaryBo;
                // "datamain" marks dictionary headers. SyncIGCPItemDictionaryData sends entries to
                // the same path as "datachild".
                bo.stype = "datamain";
                saveBo.mjson = bo;

                IGCPApi.SynchronizationIGCP(
                 new TranferIGCPBO
                 {
                     JsonData = saveBo.ToJson(),
                     Url = "api/gbase/table/sync_ctms_data"
                 });
            }

            return CallbackData(true);
        }
        /// <summary>
        /// 同步IGCP字典数据到GBase
        /// </summary>
        [HttpGet]
        [IxraliaActionFilter]
        public ApiResult<CommonResponse> SyncIGCPItemDictionaryData(string key)
        {
            var bo = new IGCPSyncSaveDataInfoBO();
            var saveBo = new IGCPSyncSaveDataBO();
            var entryBo = new IGCPSyncItemDictionaryEntryBO();
            // Entries are sent one per call to the same path as the dictionaries, differing only
            // in stype.
            var entryList = mSession.ItemDictionaryEntryBLL.GetAllList();
            foreach (var entry in entryList)
            {
                entryBo = new IGCPSyncItemDictionaryEntryBO();
                entry.AutoMapping(entryBo);
                bo.sdata = entryBo;
                bo.stype = "datachild";
                saveBo.mjson = bo;

                IGCPApi.SynchronizationIGCP(
                 new TranferIGCPBO
                 {
                     JsonData = saveBo.ToJson(),
                     Url = "api/gbase/table/sync_ctms_data"
                 });
            }

            return CallbackData(true);
        }
        /// <summary>
        /// 同步机构数据到GBase
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [IxraliaActionFilter]
        public ApiResult<CommonResponse> SyncIGCPCompanyData(string key)
        {
            // Company rows are read through the static session factory rather than mSession. Each
            // row is projected into one info object before the category is examined.
            var data = Ixralia.BLL.Factory.SessionFactory.SessionService.DataQuery.GetData("Company", null).AsEnumerable().Select(p => new IGCPSyncCompanyInfoBO
            {
                Id = p.Get("Id"),
                Name = p.Get("Name"),
                AgreementFile = p.GetValue("AgreementFile"),
                CkG20 = p.GetValue("Gk20"),
                CompanyCategory = p.GetValue("CompanyCategory"),
                HasProtocol = p.GetValue("HasProtocol"),
                IsExcellent = p.GetValue("IsExcellent"),
                QualificationsFile = p.Get("QualificationsFile"),
                SponsorCategory = p.GetValue("SponsorCategory")
            });
            var saveBo = new IGCPSyncSaveDataBO();
            foreach (var node in data)
            {
                var bo = new IGCPSyncSaveDataInfoBO();
                // Rows with either of these two fixed Ids are never sent.
                if (!(node.Id == "ff42e36f-0939-489b-868e-7e9f8c7cdb8e" || node.Id == "00bbe6d6-0be4-476c-a266-68352ba093fe"))
                {


                    //申办方
                    if (node.CompanyCategory == "ccb6b9eb-25fe-469e-bcf9-db452fb675e1")
                    {
                        var sponsorBo = new IGCPSyncSponsorBO();
                        node.AutoMapping(sponsorBo);
                        bo.stype = "sponsor";
                        sponsorBo.Id = node.Id;
                        sponsorBo.QualificationsFile = node.QualificationsFile;
                        sponsorBo.AgreementFile = node.AgreementFile;
                        sponsorBo.CkG20 = node.CkG20;
                        sponsorBo.SponsorCategory = node.SponsorCategory;
                        bo.sdata = sponsorBo;
                    }
                    //研究机构
                    if (node.CompanyCategory == "8d82064a-53d6-4855-9103-1f240c77317b")
                    {
                        var researchunitBo = new IGCPSyncResearchunitBO();
                        node.AutoMapping(researchunitBo);
                        researchunitBo.Id = node.Id;
                        bo.stype = "researchunit";
                        bo.sdata = researchunitBo;
                    }
                    //CRO
                    else if (node.CompanyCategory == "6c6a3f21-546d-478d-9cdd-4d35f5bf5f42")
                    {
                        var croBo = new IGCPSyncCROBO();
                        node.AutoMapping(croBo);
                        croBo.Id = node.Id;
                        bo.stype = "cro";
                        croBo.AgreementFile = node.AgreementFile;
                        croBo.QualificationsFile = node.QualificationsFile;
                        bo.sdata = croBo;
                    }

                    //SMO
                    else if (node.CompanyCategory == "67ba37b8-634b-43e2-89f4-a5d4f7b211e6")
                    {
                        var smoBo = new IGCPSyncSMOBO();
                        node.AutoMapping(smoBo);
                        smoBo.Id = node.Id;
                        smoBo.AgreementFile = node.AgreementFile;
                        smoBo.IsExcellent = node.IsExcellent;
                        smoBo.HasProtocol = node.HasProtocol;
                        bo.sdata = smoBo;
                        bo.stype = "smo";
                    }

                    // A category matching none of the four Ids leaves sdata null, and the row is
                    // skipped without a call.
                    if (bo.sdata == null)
                    {
                        continue;
                    }
                    // saveBo is shared across rows but serialized immediately, so each call sends
                    // only the current row.
                    saveBo.mjson = bo;
                    IGCPApi.SynchronizationIGCP(
            new TranferIGCPBO
            {
                JsonData = saveBo.ToJson(),
                Url = "api/gbase/table/sync_ctms_data"
            });
                }


            }
            return CallbackData(true);

        }
        /// <summary>
        /// 同步IGCP部门信息到GBase中
        /// </summary>
        [HttpGet]
        [IxraliaActionFilter]
        public ApiResult<CommonResponse> SyncIGCPDeportData(string key)
        {
            // Every Department row is sent; unlike companies, no rows are filtered out.
            var data = Ixralia.BLL.Factory.SessionFactory.SessionService.DataQuery.GetData("Department", null).AsEnumerable();

            foreach (var row in data)
            {
                // CreateTime is the server's local time at send time, formatted as "yyyy-MM-dd
                // HH:mm:ss". CreateUserId is a fixed Id for every row.
                var department = new IGCPSyncDepartmentBO()
                {
                    CreateTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    CreateUserId = "181312ed-e1a5-4ca9-8c5b-6d6582a1e955",
                    Id = row.Get("Id"),
                    Name = row.Get("Name"),
                    Code = row.Get("Code")

                };

                // Fresh wrappers are built per row, so no payload state carries over between
                // iterations.
                var bo = new IGCPSyncSaveDataBO()
                {
                    mjson = new IGCPSyncSaveDataInfoBO
                    {
                        stype = "department",
                        sdata = department
                    }
                };
                IGCPApi.SynchronizationIGCP(
               new TranferIGCPBO
               {
                   JsonData = bo.ToJson(),
                   Url = "api/gbase/table/sync_ctms_data"
               });


            }


            return CallbackData(true);
        }

        /// <summary>
        /// The posted IGCP task is handed unchanged to ProgressBLL.SaveIGCPTask, and its result is
        /// wrapped as a CommonResponse.
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveTask(IGCPSyncTaskBO request)
        {

            return CallbackData(mSession.ProgressBLL.SaveIGCPTask(request));
        }

        #endregion
    }
}
