/*
 * Exposes project progress operations over ASP.NET Web API: role and reminder settings, study
 * status and workflow configuration, swim-lane tasks, flow charts, events, the running navigation
 * tree with step moves, templates, switches, debug logs and sub-progress checks. Most actions
 * follow one path. They build a business object from the request with the inherited MappingBaseBO,
 * or by hand from mContext.Online, and pass it to one business-logic component reached through the
 * shared mSession. The bool, entity or list that comes back is wrapped by CallbackData. Some
 * actions reshape input before that call, for example turning a null or template study id into an
 * empty string, and paged lists read the total row count from the same object after the business
 * call returns.
 */
namespace Ixralia.Api.Controllers
{
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Web.Http;
    using System.Web.Http.Description;
    using Ixralia.BLL.Form.FormLogic;
    using Ixralia.Common;
    using Ixralia.Model.BO;
    using Ixralia.Model.BO.Progress;
    using Ixralia.Model.BO.SysMgr;
    using Ixralia.Model.Common;
    using Ixralia.Model.Enum;
    using Ixralia.Model.TO;
    using Ixralia.Model.TO.Request;
    using Ixralia.Model.TO.Request.Progress;
    using Ixralia.Model.TO.Response;
    using Ixralia.Model.VO;
    using Ixralia.Model.VO.Progress;
    using Ixralia.Model.VO.Role;

    /// <summary>
    /// No fields are declared here; every action depends on mSession, mContext, MappingBaseBO and
    /// CallbackData inherited from BaseController, so changes to those members affect every
    /// endpoint below.
    /// </summary>
    public class ProgressController : BaseController
    {
        #region 项目进度记录
        /// <summary>
        /// 保存项目进度记责任者
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<CommonResponse> SaveProgressRole([FromBody]ProgressRoleRequest request)
        {
            var bo = MappingBaseBO<ProgressRoleSaveBO>(request);
            // Only the bool from SaveProgressRole is handed to CallbackData; the saved data is not
            // echoed back to the caller.
            bool result = mSession.ProgressBLL.SaveProgressRole(bo);
            return CallbackData(result);
        }
        /// <summary>
        /// 获取项目进度记责任者
        /// </summary>
        /// <param name="roleId">角色Id</param>
        /// <param name="studyId">项目Id</param>
        [HttpGet]
        public ApiResult<EntityResponse<ProgressRoleVO>> GetProgressRole(string roleId, string studyId)
        {
            EntityResponse<ProgressRoleVO> response = new EntityResponse<ProgressRoleVO>();
            // A null or empty studyId is passed on as "", so the business call never receives null
            // for it; for example roleId "r1" with no studyId queries with ("r1", ""). roleId
            // itself is forwarded unchanged, null included.
            response.Entity = mSession.ProgressBLL.GetProgressRole(roleId, string.IsNullOrEmpty(studyId) ? "" : studyId);
            return this.CallbackData(response);
        }
        #endregion
        #region 项目甘特图提醒设置
        /// <summary>
        /// 保存项目甘特图提醒设置
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<CommonResponse> SaveProgressRemind([FromBody]ProgressRemindRequest request)
        {
            var progressRemind = MappingBaseBO<ProgressRemindBO>(request);
            // The mapped ProgressRemindBO is saved as one unit; the client learns only whether the
            // save succeeded.
            bool result = mSession.ProgressRemindBLL.Save(progressRemind);
            return CallbackData(result);
        }
        /// <summary>
        /// 获取项目甘特图提醒设置
        /// </summary>
        /// <param name="id">提醒Id</param>
        [HttpGet]
        public ApiResult<EntityResponse<ProgressRemindVO>> GetProgressRemind(string id)
        {
            EntityResponse<ProgressRemindVO> response = new EntityResponse<ProgressRemindVO>();
            // The id is forwarded unchanged, and whatever the business layer returns for it,
            // including nothing, becomes Entity.
            response.Entity = mSession.ProgressRemindBLL.Get(id);
            return this.CallbackData(response);
        }
        /// <summary>
        /// 获取项目甘特图提醒设置列表
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<ListResponse<ProgressRemindVO>> GetProgressRemindList([FromBody]ProgressRemindListRequest request)
        {
            ListResponse<ProgressRemindVO> response = new ListResponse<ProgressRemindVO>();
            // For template requests the study id is blanked before the lookup. IsTemplate true
            // with StudyId "s1" queries ("", templateId, stage), while IsTemplate false passes
            // "s1" through; ProgressTemplateId and Stage are forwarded either way.
            string studyId = request.IsTemplate ? "" : request.StudyId;
            response.List = mSession.ProgressRemindBLL.GetList(studyId, request.ProgressTemplateId, request.Stage);
            return this.CallbackData(response);
        }
        /// <summary>
        /// 删除项目甘特图提醒设置
        /// </summary>
        /// <param name="id">设置Id</param>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteProgressRemind(string id)
        {
            // Deletion runs on a GET that carries only the id, and the business layer's bool is
            // the whole result.
            bool result = mSession.ProgressRemindBLL.Delete(id);
            return CallbackData(result);
        }
        #endregion
        #region 维护阶段项目状态相关

        /// <summary>
        /// 修改项目状态
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<CommonResponse> SaveStudyStatus([FromBody]StudyStatusRequest request)
        {
            var bo = MappingBaseBO<StudyStatusBO>(request);
            // Study status changes go through ProgressConfigBLL, the same component that saves and
            // lists workflow configuration below, not through ProgressBLL.
            bool result = mSession.ProgressConfigBLL.SaveStudyStatus(bo);
            return CallbackData(result);
        }
        /// <summary>
        /// 保存工作流配置
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<CommonResponse> SaveProgressConfig([FromBody]ProgressConfigSaveRequest request)
        {
            var bo = MappingBaseBO<ProgressConfigSaveBO>(request);
            // The whole configuration arrives as one ProgressConfigSaveBO, so the business layer
            // receives it in a single Save call and returns a single success flag.
            bool result = mSession.ProgressConfigBLL.Save(bo);
            return CallbackData(result);
        }
        /// <summary>
        /// 获取流程配置
        /// </summary>
        /// <param name="studyId">项目Id</param>
        [HttpGet]
        public ApiResult<ListResponse<ProgressConfigVO>> GetProgressConfig(string studyId)
        {
            ListResponse<ProgressConfigVO> response = new ListResponse<ProgressConfigVO>();
            // Same null-to-empty rule as GetProgressRole: a missing or empty studyId becomes ""
            // before GetList is called.
            response.List = mSession.ProgressConfigBLL.GetList(string.IsNullOrEmpty(studyId) ? "" : studyId);
            return this.CallbackData(response);
        }

        #endregion
        #region 泳道
        /// <summary>
        /// 获取实体
        /// </summary>
        /// <param name="id">Id</param>
        [HttpGet]
        public ApiResult<EntityResponse<ProgressVO>> Get(string id)
        {
            EntityResponse<ProgressVO> response = new EntityResponse<ProgressVO>();
            // Single task lookup by id; the entity is returned without further shaping.
            response.Entity = mSession.ProgressBLL.Get(id);
            return this.CallbackData(response); ;
        }

        /// <summary>
        /// 保存项目任务
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<CommonResponse> Save([FromBody]ProgressRequest request)
        {
            var progress = MappingBaseBO<ProgressBO>(request);
            // A task sent without a parent is saved with ParentId "" rather than null, so
            // top-level tasks carry an empty string. A ParentId that is already set, even to "",
            // is kept as sent.
            if (progress.ParentId == null)
            {
                progress.ParentId = "";
            }
            bool result = mSession.ProgressBLL.Save(progress);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除实体
        /// </summary>
        /// <param name="id">Id</param>
        [HttpGet]
        public ApiResult<CommonResponse> Delete(string id)
        {
            // The id goes straight to ProgressBLL.Delete; nothing is checked here first.
            bool result = mSession.ProgressBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 获取小旗子列表
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<DataEntryVO>> GetFlagList()
        {
            ListResponse<DataEntryVO> response = new ListResponse<DataEntryVO>();
            // GetFlagList takes no arguments, so the flag list is the same for every caller of
            // this endpoint.
            response.List = mSession.ProgressBLL.GetFlagList();
            return this.CallbackData(response);
        }

        /// <summary>
        /// 获取泳道列表
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<ListResponse<ProgressPavedVO>> GetPavedList([FromBody]ProgressRequest request)
        {
            var progress = MappingBaseBO<ProgressBO>(request);
            // Template lane lists are requested with StudyId cleared, the same rule
            // GetProgressRemindList applies. The mapped object, including its PageInfo, is then
            // handed whole to GetPavedList.
            if (progress.IsTemplate)
            {
                progress.StudyId = "";
            }
            ListResponse<ProgressPavedVO> response = new ListResponse<ProgressPavedVO>();
            response.List = mSession.ProgressBLL.GetPavedList(progress);
            // TotalCount is read from progress.PageInfo.RowCount only after GetPavedList returns,
            // so it reports the row count left on that object by the call. Moving this line above
            // the call would miss that count, and a null PageInfo would throw here.
            response.TotalCount = progress.PageInfo.RowCount;
            return this.CallbackData(response);
        }

        #endregion

        #region 项目流程设计器

        /// <summary>
        /// 获取进展轨迹
        /// </summary>
        ///  <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<ListResponse<ProgressChartNodeVO>> GetProgressChartData([FromBody]ProgressRequest request)
        {
            var progress = MappingBaseBO<ProgressBO>(request);
            // Template chart data is also fetched with StudyId cleared, so template and study
            // charts are told apart only by that empty id.
            if (progress.IsTemplate)
            {
                progress.StudyId = "";
            }
            ListResponse<ProgressChartNodeVO> response = new ListResponse<ProgressChartNodeVO>();

            response.List = mSession.ProgressBLL.GetProgressChartData(progress);
            // Unlike GetPavedList, the total is the length of the returned list rather than a
            // paged row count, so every node sent back is counted. This line needs
            // GetProgressChartData to return a list, since Count on null would throw.
            response.TotalCount = response.List.Count;
            return this.CallbackData(response);
        }

        /// <summary>
        /// 保存项目节点序列
        /// </summary>
        /// <param name="request">NodeInfo(NodeId,NodeType,ChildId,x,y,width,height)</param>
        [HttpPost]
        public ApiResult<CommonResponse> SaveProgressChartData(SaveProgressChartDataRequest request)
        {
            // The business object is mapped from an empty anonymous object, so it holds only what
            // MappingBaseBO supplies by itself. The node layout is then copied from
            // request.NodeInfo, whose entries the parameter doc lists as node id, type, child id,
            // position and size.
            var progress = MappingBaseBO<SaveProgressChartDataBO>(new { });
            progress.NodeInfo = request.NodeInfo;
            bool result = mSession.ProgressBLL.SaveProgressChartData(progress);

            return CallbackData(result);
        }


        /// <summary>
        /// 计算流程图
        /// </summary>
        /// <param name="request">StudyId </param>
        [HttpPost]
        public ApiResult<CommonResponse> CalculateChartProgress(StudyStageRequest request)
        {
            // Only request.StudyId is used; the Stage carried by the same request type is ignored
            // here but forwarded by GetChartProgress.
            bool result = mSession.ProgressBLL.CalculateFlowChart(request.StudyId);

            return CallbackData(result);
        }

        /// <summary>
        /// 项目流程 获取流程图
        /// </summary>
        /// <param name="request">StudyId </param>
        [HttpPost]
        public ApiResult<ListResponse<FlowChartNodeVO>> GetChartProgress(StudyStageRequest request)
        {
            ListResponse<FlowChartNodeVO> response = new ListResponse<FlowChartNodeVO>();
            // Both StudyId and Stage are forwarded. The list goes back without a TotalCount,
            // unlike GetProgressChartData.
            response.List = mSession.ProgressBLL.GetFlowChart(request.StudyId, request.Stage);

            return CallbackData(response);
        }

        #endregion

        #region 项目事件

        /// <summary>
        /// 保存项目事件
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<CommonResponse> SaveProgressEvent([FromBody]ProgressEventRequest request)
        {
            var progressEvent = MappingBaseBO<ProgressEventBO>(request);
            // The mapped event is saved as a whole, and only the success flag is returned.
            bool result = mSession.ProgressEventBLL.Save(progressEvent);
            return CallbackData(result);
        }
        /// <summary>
        /// 获取项目事件
        /// </summary>
        /// <param name="id">事件Id</param>
        [HttpGet]
        public ApiResult<EntityResponse<ProgressEventVO>> GetProgressEvent(string id)
        {
            EntityResponse<ProgressEventVO> response = new EntityResponse<ProgressEventVO>();
            // Event lookup by its own id; the entity is returned as the business layer gives it.
            response.Entity = mSession.ProgressEventBLL.Get(id);
            return this.CallbackData(response);
        }
        /// <summary>
        /// 获取项目进度事项列表
        /// </summary>
        /// <param name="progressId">任务Id</param>
        [HttpGet]
        public ApiResult<ListResponse<ProgressEventVO>> GetProgressEventList(string progressId)
        {
            ListResponse<ProgressEventVO> response = new ListResponse<ProgressEventVO>();
            // The filter object is built directly with only ProgressId set rather than through
            // MappingBaseBO, so the event list is narrowed by that one value.
            response.List = mSession.ProgressEventBLL.GetList(new ProgressEventBO() { ProgressId = progressId });
            return this.CallbackData(response);
        }
        /// <summary>
        /// 删除项目事件
        /// </summary>
        /// <param name="id">事件Id</param>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteProgressEvent(string id)
        {
            // Events are deleted by their own id, not by their task's ProgressId.
            bool result = mSession.ProgressEventBLL.Delete(id);
            return CallbackData(result);
        }

        public ApiResult<CommonResponse> SaveProgressStatus([FromBody]ProgressStatusSaveRequest request)
        {
            List<ProgressStatusItemBO> statusItems = new List<ProgressStatusItemBO>();
            foreach (ProgressStatusItem item in request.StatusList)
            {
                ProgressStatusItemBO statusItem = new ProgressStatusItemBO();
                statusItem.Id = item.ProgressId;
                statusItem.Status = (int)item.Status;
                statusItems.Add(statusItem);
            }
            return CallbackData(false);
        }

        #endregion

        #region 研究导航(Nav)

        /// <summary>
        /// 获取导航列表
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<EntityResponse<ProgressRunningTreeVO>> GetNavList([FromBody]ProgressNavRequest request)
        {
            var bo = MappingBaseBO<ProgressBO>(request);
            // MainId is passed through ToNullString before the tree query, so the tree call
            // receives that normalized value rather than the raw mapped one.
            bo.MainId = bo.MainId.ToNullString();
            EntityResponse<ProgressRunningTreeVO> response = new EntityResponse<ProgressRunningTreeVO>();
            // The running tree is fetched only when the user on the mapped object has a role with
            // a non-empty CurrentRoleId. Otherwise the response goes back with Entity never
            // assigned. The check itself dereferences bo.Online, so it assumes MappingBaseBO has
            // set Online.
            if (bo.Online.Role != null && !string.IsNullOrEmpty(bo.Online.Role.CurrentRoleId))
            {
                response.Entity = mSession.ProgressRunningBLL.GetRunningTree(bo);
            }
            return CallbackData(response);
        }

        /// <summary>
        /// 获取当前节点运行信息
        /// </summary>
        /// <param name="id">ProgressId</param>
        [HttpGet]
        public ApiResult<EntityResponse<ProgressInfoVO>> GetRunningInfo(string id)
        {
            // Built by hand instead of through MappingBaseBO: only Online from mContext and the
            // progress id are set, and that is all GetProgressInfo receives.
            BaseBO bo = new BaseBO();
            bo.Online = mContext.Online;
            bo.Id = id;
            EntityResponse<ProgressInfoVO> response = new EntityResponse<ProgressInfoVO>();
            response.Entity = mSession.ProgressRunningBLL.GetProgressInfo(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取研究运行历史
        /// </summary>
        /// <param name="id">ProgressId</param>
        [HttpGet]
        public ApiResult<ListResponse<ProgressRunningHistoryVO>> GetHistoryList(string id)
        {
            // Same hand-built BaseBO as GetRunningInfo, here used to read the history list for one
            // progress id.
            BaseBO bo = new BaseBO();
            bo.Online = mContext.Online;
            bo.Id = id;
            ListResponse<ProgressRunningHistoryVO> response = new ListResponse<ProgressRunningHistoryVO>();
            response.List = mSession.ProgressRunningBLL.GetHistoryList(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取实验过程记录
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<ListResponse<ProgressRecordVO>> GetRecord([FromBody]ProgressRecordRequest request)
        {
            ListResponse<ProgressRecordVO> response = new ListResponse<ProgressRecordVO>();
            // Only ProgressId from the request reaches GetRecordList; no user or paging data is
            // passed.
            response.List = mSession.ProgressRecordBLL.GetRecordList(request.ProgressId);
            return CallbackData(response);
        }

        /// <summary>
        /// 进入下一步骤
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<CommonResponse> NextProgress([FromBody]ProgressBaseRequest request)
        {
            var bo = MappingBaseBO<ProgressBO>(request);

            // NextProgress, PrevProgress and RevokeProgress use the identical ProgressBaseRequest
            // mapping. Which transition happens depends only on the ProgressRunningBLL method
            // called, so the three actions must keep the same request shape.
            bool result = mSession.ProgressRunningBLL.NextProgress(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 返回上一步骤
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<CommonResponse> PrevProgress([FromBody]ProgressBaseRequest request)
        {
            var bo = MappingBaseBO<ProgressBO>(request);

            bool result = mSession.ProgressRunningBLL.PrevProgress(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 撤销操作
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<CommonResponse> RevokeProgress([FromBody]ProgressBaseRequest request)
        {
            var bo = MappingBaseBO<ProgressBO>(request);

            bool result = mSession.ProgressRunningBLL.RevokeProgress(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 初始化研究文件
        /// </summary>
        /// <param name="studyId">研究Id</param>
        [HttpGet]
        public ApiResult<CommonResponse> InitStudyFile(string studyId)
        {
            // Only Online and StudyId are set. The file categories are created by a static library
            // helper rather than a component from mSession.
            BaseBO bo = new BaseBO();
            bo.Online = mContext.Online;
            bo.StudyId = studyId;

            bool result = AlfrescoStudyLibrary.InitStudyFileCategory(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 初始化工作流模板
        /// </summary>
        /// <param name="studyId">研究Id</param>
        /// <param name="progressTemplateId">进度模板Id</param>
        /// <param name="stage">项目阶段</param>
        [HttpGet]
        public ApiResult<CommonResponse> InitProgress(string studyId, string progressTemplateId, string stage)
        {
            // MappingBaseBO is given null, so every progress field that matters here is filled in
            // below from the query string.
            var bo = MappingBaseBO<ProgressBO>(null);
            // Stage codes map "10" to Research, "20" to Production and "30" to Analysis. There is
            // no default branch, so any other value, such as "40" or null, leaves Stage as
            // MappingBaseBO produced it, and initialization still runs.
            switch (stage)
            {
                case "10":
                    bo.Stage = ProgressStage.Research;
                    break;
                case "20":
                    bo.Stage = ProgressStage.Production;
                    break;
                case "30":
                    bo.Stage = ProgressStage.Analysis;
                    break;
            }
            bo.StudyId = studyId;
            bo.ProgressTemplateId = progressTemplateId;
            // MainId is always forced to "" for initialization, whatever MappingBaseBO left there.
            bo.MainId = "";

            bool result = mSession.ProgressBLL.InitProgress(bo);

            return CallbackData(result);
        }

        /// <summary>
        /// 初始化运行流程
        /// </summary>
        /// <param name="studyId">研究Id</param>
        /// <param name="progressTemplateId">进度模板Id</param>
        /// <param name="stage">项目阶段</param>
        [HttpGet]
        public ApiResult<CommonResponse> InitRunning(string studyId, string progressTemplateId, string stage)
        {
            var bo = MappingBaseBO<ProgressBO>(null);
            // This switch repeats InitProgress's stage mapping, so a change to the accepted stage
            // codes has to be made in both places to keep the two initializations consistent.
            switch (stage)
            {
                case "10":
                    bo.Stage = ProgressStage.Research;
                    break;
                case "20":
                    bo.Stage = ProgressStage.Production;
                    break;
                case "30":
                    bo.Stage = ProgressStage.Analysis;
                    break;
            }
            bo.StudyId = studyId;
            bo.ProgressTemplateId = progressTemplateId;
            bo.MainId = "";
            // Running initialization goes to ProgressRunningBLL, while the template initialization
            // above goes to ProgressBLL, even though both receive an identically built object.
            bool result = mSession.ProgressRunningBLL.InitRunning(bo);
            return CallbackData(result);
        }
        #endregion
        #region 系统后台
        /// <summary>
        /// 清除项目数据
        /// </summary>
        [HttpGet]
        public ApiResult<CommonResponse> ClearStudyData()
        {
            // No parameters are taken, so what gets cleared is decided entirely inside
            // ClearStudyData.
            bool result = mSession.ProgressBLL.ClearStudyData();
            return CallbackData(result);
        }
        [HttpGet]
        public ApiResult<ListResponse<ProgressTemplateVO>> GetTemplateList()
        {
            ListResponse<ProgressTemplateVO> response = new ListResponse<ProgressTemplateVO>();
            // An empty ProgressTemplateBO is passed as the filter, so no field of the request or
            // user narrows the template list here.
            response.List = mSession.ProgressTemplateBLL.GetList(new ProgressTemplateBO { });
            return CallbackData(response);
        }
        [HttpGet]

        public ApiResult<EntityResponse<ProgressTemplateVO>> GetTemplate(string id)
        {
            EntityResponse<ProgressTemplateVO> response = new EntityResponse<ProgressTemplateVO>();
            // Template lookup by id, returned unchanged.
            response.Entity = mSession.ProgressTemplateBLL.Get(id);
            return this.CallbackData(response);
        }
        /// <summary>
        /// 保存阶段模板
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<CommonResponse> SaveTemplate([FromBody]ProgressTemplateRequest request)
        {
            var progressTemplate = MappingBaseBO<ProgressTemplateBO>(request);
            // The mapped template is saved in one call, and only the success flag comes back.
            bool result = mSession.ProgressTemplateBLL.Save(progressTemplate);
            return CallbackData(result);
        }
        /// <summary>
        /// 删除阶段模板
        /// </summary>
        /// <param name="id">Id</param>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteTemplate(string id)
        {
            // Templates are deleted by id on a GET request, like the other delete actions in this
            // controller.
            bool result = mSession.ProgressTemplateBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 检视频率
        /// </summary>
        [HttpGet]
        public ApiResult<ListResponse<ProgessCountViewListVO>> GetcountviewList()
        {
            ListResponse<ProgessCountViewListVO> response = new ListResponse<ProgessCountViewListVO>();
            // StatisticView takes no arguments; the counts are the same for any caller of this
            // endpoint.
            response.List = mSession.ProgressRunningBLL.StatisticView();
            return this.CallbackData(response);
        }

        /// <summary>
        /// 研究科室
        /// </summary>
        /// <param name="request">StudyId </param>
        [HttpPost]
        public ApiResult<EntityResponse<ProgressAddStudyEthic>> AddStudyEthic([FromBody]ProgressAddStudyEthicRequest request)
        {
            EntityResponse<ProgressAddStudyEthic> response = new EntityResponse<ProgressAddStudyEthic>();
            // Only StudyId and Stage are forwarded, and the result is returned as a
            // ProgressAddStudyEthic entity rather than a VO type.
            response.Entity = mSession.ProgressBLL.AddStudyEthic(request.StudyId, request.Stage);
            return this.CallbackData(response);
        }

        /// <summary>
        /// 保存项目开关
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<CommonResponse> SaveProgressSwitch([FromBody]ProgressSwitchRequest request)
        {
            var progressSwitcher = MappingBaseBO<ProgressSwitchBO>(request);
            // The switch settings are mapped and saved as one object, and the bool is the whole
            // reply.
            bool result = mSession.ProgressSwitchBLL.Save(progressSwitcher);
            return CallbackData(result);
        }
        /// <summary>
        /// 获取项目开关
        /// </summary>
        /// <param name="StudyId">研究Id</param>
        [HttpGet]
        public ApiResult<EntityResponse<ProgressSwitchVO>> GetProgressSwitch(string StudyId)
        {
            EntityResponse<ProgressSwitchVO> response = new EntityResponse<ProgressSwitchVO>();
            // The switch is looked up by the study id passed in, not by an id of its own.
            response.Entity = mSession.ProgressSwitchBLL.Get(StudyId);
            return this.CallbackData(response);
        }
        /// <summary>
        /// 获取项目调试日志进展列表
        /// </summary>
        /// <param name="StudyId">研究Id</param>
        [HttpGet]
        public ApiResult<ListResponse<ProgressFilterItemVO>> GetProgressDebugLogProgressList(string StudyId)
        {
            ListResponse<ProgressFilterItemVO> response = new ListResponse<ProgressFilterItemVO>();
            // The filter items for the debug log are read per study, using StudyId unchanged.
            response.List = mSession.ProgressDebugLogBLL.GetProgressFilterItemList(StudyId);
            return this.CallbackData(response);
        }
        /// <summary>
        /// 获取项目调试日志人员列表
        /// </summary>
        /// <param name="StudyId">研究Id</param>
        [HttpGet]
        public ApiResult<ListResponse<UserVO>> GetProgressDebugLogUserList(string StudyId)
        {
            ListResponse<UserVO> response = new ListResponse<UserVO>();
            // The user list for debug-log filtering is read per study, with StudyId forwarded as
            // given.
            response.List = mSession.ProgressDebugLogBLL.GetUserList(StudyId);
            return this.CallbackData(response);
        }
        [HttpPost]
        public ApiResult<ListResponse<ProgressDebugLogVO>> GetProgressDebugLogList([FromBody]ProgressDebugLogRequest request)
        {
            var bo = MappingBaseBO<ProgressDebugLogBO>(request);
            // PageInfo is replaced with a new one built from Keyword, PageIndex and PageSize on
            // the request, so any paging values set by MappingBaseBO are overwritten before the
            // query.
            bo.PageInfo = new PageInfo()
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };

            ListResponse<ProgressDebugLogVO> response = new ListResponse<ProgressDebugLogVO>();
            response.List = mSession.ProgressDebugLogBLL.GetList(bo);
            // As in GetPavedList, RowCount is read only after GetList returns, from the PageInfo
            // created above.
            response.TotalCount = bo.PageInfo.RowCount;
            return this.CallbackData(response);
        }

        /// <summary>
        /// 保存调试日志
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<CommonResponse> SaveProgressDebugLog([FromBody]ProgressDebugLogRequest request)
        {
            var progressDebugLog = MappingBaseBO<ProgressDebugLogBO>(request);
            // Saving uses the same ProgressDebugLogRequest type as the paged query, but without
            // the PageInfo rebuild done there.
            bool result = mSession.ProgressDebugLogBLL.Save(progressDebugLog);
            return CallbackData(result);
        }

        /// <summary>
        /// 获取项目调试日志明细列表
        /// </summary>
        /// <param name="ItemIds">ItemIds</param>
        [HttpGet]
        public ApiResult<ListResponse<ProgressDebugLogItemVO>> GetProgressDebugLogItemList(string ItemIds)
        {
            ListResponse<ProgressDebugLogItemVO> response = new ListResponse<ProgressDebugLogItemVO>();
            // ItemIds is forwarded as one string, exactly as received.
            response.List = mSession.ProgressDebugLogBLL.GetItemList(ItemIds);
            return this.CallbackData(response);
        }

        /// <summary>
        /// 删除项目调试日志
        /// </summary>
        /// <param name="StudyId">StudyId</param>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteDebugLog(string StudyId)
        {
            // Deletion is keyed by StudyId rather than by a log id, and the value is passed
            // unchanged.
            bool result = mSession.ProgressDebugLogBLL.Delete(StudyId);
            return CallbackData(result);
        }

        /// <summary>
        /// 复制项目
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> ProgressCopy([FromBody]ProgressCopyRequest request)
        {
            string msg = "";
            // The copy runs as the user in mContext.Online, with fixed values for the remaining
            // arguments. msg receives whatever text the call writes through ref, and only result
            // is sent back.
            bool result = mSession.ProgressBLL.ProgressCopy(request.ProgressId, mContext.Online, ref  msg, "", true, "");
            return CallbackData(result);
        }

        /// <summary>
        /// 复制进度模板
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> ProgressTemplateCopy([FromBody]ProgressTemplateCopyRequest request)
        {
            // The template copy also runs as mContext.Online, with only TemplateId taken from the
            // request.
            bool result = mSession.ProgressTemplateBLL.ProgressTemplateCopy(request.TemplateId, mContext.Online);
            return CallbackData(result);
        }

        #endregion

        #region 子项目
        #region 子项目列表
        /// <summary>
        /// 动态项目列表
        /// </summary>
        /// <param name="dy_Id">动态项目Id</param>
        [HttpGet]
        public ApiResult<ListResponse<DynamicProgressVO>> DynamicProgressList(string dy_Id)
        {
            ListResponse<DynamicProgressVO> response = new ListResponse<DynamicProgressVO>();
            // dy_Id is forwarded together with a fixed false second argument, so callers cannot
            // change that argument.
            response.List = mSession.DynamicProgressBLL.List(dy_Id,false);
            return this.CallbackData(response);
        }
        #endregion
        #region 子项目

        /// <summary>
        /// 保存动态子项目
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<EntityResponse<SubProgressVO>> CheckAndInitSubProgress([FromBody]CheckAndInitSubProgressRequest request)
        {
            var bo = MappingBaseBO<CheckAndInitSubProgressBO>(request);
            EntityResponse<SubProgressVO> response = new EntityResponse<SubProgressVO>();
            // The request is mapped the same way as in CheckAndGetSubProgress; this action calls
            // CheckAndInitSubProgress, and the SubProgressVO it returns becomes the entity.
            response.Entity = mSession.ProgressBLL.CheckAndInitSubProgress(bo);

            return this.CallbackData(response);
        }

        /// <summary>
        /// 保存动态子项目
        /// </summary>
        /// <param name="request">请求参数</param>
        [HttpPost]
        public ApiResult<EntityResponse<SubProgressVO>> CheckAndGetSubProgress([FromBody]CheckAndInitSubProgressRequest request)
        {
            var bo = MappingBaseBO<CheckAndInitSubProgressBO>(request);
            EntityResponse<SubProgressVO> response = new EntityResponse<SubProgressVO>();
            // Same mapping and request type as CheckAndInitSubProgress, but it calls
            // CheckAndGetSubProgress. The two actions differ only in that business method.
            response.Entity = mSession.ProgressBLL.CheckAndGetSubProgress(bo);

            return this.CallbackData(response);
        }
        #endregion
        #endregion

        /// <summary>
        /// 保存项目状态日志
        /// </summary>
        [HttpPost]
        public ApiResult<CommonResponse> SaveStudyStatusLog([FromBody]StudyStatusLogBo study)
        {
            // The body already arrives as a StudyStatusLogBo and is still passed through
            // MappingBaseBO before the StudyStatusLogBLL call, whose bool becomes the reply.
            var bo = MappingBaseBO<StudyStatusLogBo>(study);
            bool result = mSession.StudyStatusLogBLL.GetStudyStatusLog(bo);
            return CallbackData(result);
        }

        //定时任务接口
        [HttpGet]
        public ApiResult<CommonResponse> GetProgressInfo()
        {
            // No request data is read; the bool from GetProgressInfos is the entire response.
            bool result = mSession.ProgressBLL.GetProgressInfos();
            return CallbackData(result);
        }
        [HttpGet]
        public ApiResult<CommonResponse> GetTaskInfo()
        {
            // Shaped like GetProgressInfo, but it calls GetTaskInfos, again returning only its
            // bool.
            bool result = mSession.ProgressBLL.GetTaskInfos();
            return CallbackData(result);
        }
    }
}
