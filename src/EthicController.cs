/*
 * Exposes the ethics-review workflow over HTTP: template configurations, their nodes and per-node
 * operate items, running flow instances, progress records, meetings and review decisions. Nearly
 * every action follows one path: the inherited MappingBaseBO copies the request into a business
 * object (it is given null when there is no body), one BLL held on mSession is called with it, and
 * CallbackData wraps the result into an ApiResult. Paged list actions build a PageInfo on the
 * business object before the BLL call and read RowCount from that same object afterwards, so the
 * call has to come first. Actions that take a bare id from the query string pass it to the BLL
 * either directly or as the Id of an otherwise empty business object.
 */
using Newtonsoft.Json.Linq;
using RCommon;
using System.Web.Http;
using System.Collections.Generic;
using Ixralia.Common.Code;
using Ixralia.Model;
using Ixralia.Model.BO;
using Ixralia.Model.DO;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Ethic;

namespace Ixralia.Api.Controllers
{
    /// <summary>
    /// 伦理工作流接口
    /// </summary>
    public class EthicController : BaseController
    {
        #region 模板配置
        /// <summary>
        /// 保存伦理工作流配置
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveConfig([FromBody] EthicConfigRequest request)
        {
            // The request is mapped into an EthicConfigBO and the Save outcome is returned
            // unchanged as a CommonResponse; this action makes no checks of its own before calling
            // Save.
            var bo = MappingBaseBO<EthicConfigBO>(request);
            var result = mSession.EthicConfigBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除伦理工作流配置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteConfig(string id)
        {
            // Deletion is exposed as a GET with the id read from the query string, and only that
            // string reaches the BLL, so nothing produced by MappingBaseBO is passed along.
            var result = mSession.EthicConfigBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 获取伦理工作流配置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<EthicConfigVO>> GetConfig(string id)
        {
            EntityResponse<EthicConfigVO> response = new EntityResponse<EthicConfigVO>();
            // The lookup key is an EthicConfigBO with only Id set; every other field keeps its
            // default, and whatever Get returns, including null, goes into Entity as is.
            response.Entity = mSession.EthicConfigBLL.Get(new EthicConfigBO
            {
                Id = id
            });
            return CallbackData(response);
        }

        /// <summary>
        /// 获取伦理工作流配置
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<EthicConfigVO>> GetConfigList([FromBody] ListRequest request)
        {
            // Mapping from null rather than from request means only Keyword, PageIndex and
            // PageSize from the body reach the BLL; nothing else in the body is copied.
            // GetConfigNodeList, by contrast, maps its whole request.
            var bo = MappingBaseBO<EthicConfigBO>(null);
            bo.PageInfo = new PageInfo()
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };
            ListResponse<EthicConfigVO> response = new ListResponse<EthicConfigVO>();
            response.List = mSession.EthicConfigBLL.GetList(bo);
            // RowCount is read after GetList has run against this same PageInfo instance, so any
            // total the query records there is reported; reading it before the call would give the
            // value the new PageInfo started with.
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }

        /// <summary>
        /// 获取伦理工作流配置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ListResponse<EthicConfigVO>> GetConfigListIsOpen()
        {
            // No PageInfo is created here, so the RowCount read below comes from whatever PageInfo
            // the mapped business object or GetListIsOpen leaves on bo, and no paging input comes
            // from the caller.
            var bo = MappingBaseBO<EthicConfigBO>(null);
            ListResponse<EthicConfigVO> response = new ListResponse<EthicConfigVO>();
            response.List = mSession.EthicConfigBLL.GetListIsOpen(bo);
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }
        #endregion

        #region 模版节点
        /// <summary>
        /// 配置工作流节点
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveConfigNode([FromBody] EthicConfigNodeRequest request)
        {
            // Same map, save and wrap path as SaveConfig, but against EthicConfigNodeBLL.
            var bo = MappingBaseBO<EthicConfigNodeBO>(request);
            var result = mSession.EthicConfigNodeBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除工作流节点配置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteConfigNode(string id)
        {
            // Same GET-based deletion by raw id as DeleteConfig, applied to node records.
            var result = mSession.EthicConfigNodeBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 获取工作流节点配置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<EthicConfigNodeVO>> GetConfigNode(string id)
        {
            EntityResponse<EthicConfigNodeVO> response = new EntityResponse<EthicConfigNodeVO>();
            // Same id-only lookup as GetConfig, with every other field of the node business object
            // left at its default.
            response.Entity = mSession.EthicConfigNodeBLL.Get(new EthicConfigNodeBO()
            {
                Id = id
            });
            return CallbackData(response);
        }

        /// <summary>
        /// 获取工作流节点配置
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<EthicConfigNodeVO>> GetConfigNodeList([FromBody] GetConfigNodeListRequest request)
        {
            // The whole request is mapped first so its other fields can shape the query, and
            // PageInfo is assigned afterwards, which overrides any PageInfo the mapping produced
            // with one built from the request's paging fields.
            var bo = MappingBaseBO<EthicConfigNodeBO>(request);
            bo.PageInfo = new PageInfo()
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };
            ListResponse<EthicConfigNodeVO> response = new ListResponse<EthicConfigNodeVO>();
            response.List = mSession.EthicConfigNodeBLL.GetList(bo);
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }
        #endregion

        #region 节点对应的操作项方法
        /// <summary>
        /// 配置节点操作项
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveConfigOperate([FromBody] EthicConfigOperateRequest request)
        {
            // Operate items use the same map, save and wrap path as configs and nodes, against
            // EthicConfigOperateBLL.
            var bo = MappingBaseBO<EthicConfigOperateBO>(request);
            var result = mSession.EthicConfigOperateBLL.Save(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 删除节点操作项配置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteConfigOperate(string id)
        {
            // Same GET-based deletion by raw id as the other Delete actions.
            var result = mSession.EthicConfigOperateBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 获取节点操作项配置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<EthicConfigOperateVO>> GetConfigOperate(string id)
        {
            EntityResponse<EthicConfigOperateVO> response = new EntityResponse<EthicConfigOperateVO>();
            // Id-only lookup, as in GetConfig and GetConfigNode.
            response.Entity = mSession.EthicConfigOperateBLL.Get(new EthicConfigOperateBO()
            {
                Id = id
            });
            return CallbackData(response);
        }

        /// <summary>
        /// 获取节点操作项配置
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<EthicConfigOperateVO>> GetConfigOperateList([FromBody] GetConfigOperateListRequest request)
        {
            // Mirrors GetConfigNodeList: the full request is mapped, PageInfo is set from the
            // paging fields, and RowCount is read only after GetList has run.
            var bo = MappingBaseBO<EthicConfigOperateBO>(request);
            bo.PageInfo = new PageInfo()
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };
            ListResponse<EthicConfigOperateVO> response = new ListResponse<EthicConfigOperateVO>();
            response.List = mSession.EthicConfigOperateBLL.GetList(bo);
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }
        #endregion

        #region 工作流操作方法
        /// <summary>
        /// 新建流程
        /// </summary>
        /// <param name="studyId">项目的id</param>
        /// <param name="id">模板的id</param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> SaveFlowInfo(string studyId, string id)
        {
            // Despite the parameter name, id is the template id according to the doc comment. It
            // is placed in bo.Id while studyId goes in StudyId, so NewFlow receives both on one
            // EthicConfigBO.
            var bo = MappingBaseBO<EthicConfigBO>(null);
            bo.Id = id;
            bo.StudyId = studyId;
            var result = mSession.EthicCoreBLL.NewFlow(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 获取流程节点列表
        /// </summary>
        /// <param name="flowid">流程的id</param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<FlowNodesListVO>> GetFlowNodesList(string flowid)
        {
            // A plain BaseBO is used and only its Id is set here; it holds the flow id for
            // GetFlowNodesList.
            var bo = MappingBaseBO< BaseBO>(null);
            bo.Id = flowid;
            EntityResponse<FlowNodesListVO> response = new EntityResponse<FlowNodesListVO>();
            response.Entity = mSession.EthicFlowBLL.GetFlowNodesList(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取流程节点列表
        /// </summary>
        /// <param name="nodeId">流程节点的id</param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ListResponse<EthicFlowNodeVO>> GetFlowNodesListBySelf(string nodeId)
        {
            // Same shape as GetFlowNodesList, but Id holds a node id, and the result is a flat
            // list rather than a single entity.
            var bo = MappingBaseBO<BaseBO>(null);
            bo.Id = nodeId;
            ListResponse<EthicFlowNodeVO> response = new ListResponse<EthicFlowNodeVO>();
            response.List = mSession.EthicFlowBLL.GetFlowNodesListBySelf(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取节点进度的处理项
        /// </summary>
        /// <param name="id">流程节点的id</param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<EthicFlowNodeInfoVO>> GetFlowNodeInfo(string id)
        {
            // Unlike the two node-list actions, this goes to EthicCoreBLL rather than
            // EthicFlowBLL, and it uses an EthicFlowNodeBO whose Id is the flow node id.
            var bo = MappingBaseBO<EthicFlowNodeBO>(null);
            bo.Id = id;
            EntityResponse<EthicFlowNodeInfoVO> response = new EntityResponse<EthicFlowNodeInfoVO>();
            response.Entity = mSession.EthicCoreBLL.GetFlowNodeInfo(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// go Back
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> GoPrevFlowNode([FromBody]EthicFlowPrevNodeRequest request)
        {
            // The body is mapped into an EthicFlowPrevNodeBO and GoPrev decides the move; the
            // controller only returns the CommonResponse it produces.
            var bo = MappingBaseBO<EthicFlowPrevNodeBO>(request);
            var result = mSession.EthicCoreBLL.GoPrev(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 复制生成一份新的模版副本
        /// </summary>
        /// <param name="configid"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> CopyConfigFlow(string configid)
        {
            // CopyConfigFlow receives the raw config id with no mapped business object, so
            // everything about the copy happens inside EthicConfigBLL.
            var result = mSession.EthicConfigBLL.CopyConfigFlow(configid);
            return CallbackData(result);
        }

        /// <summary>
        /// Revoke
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> RevokeFlow(string nodeid)
        {
            // The business object is mapped from null only to obtain its Online value, which
            // RevokeFlow takes alongside the node id; bo itself is not passed.
            var bo = MappingBaseBO<BaseBO>(null);
            var result = mSession.EthicCoreBLL.RevokeFlow(nodeid, bo.Online);
            return CallbackData(result);
        }

        /// <summary>
        /// 结束流程
        /// </summary>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> CloseFlow(string nodeid)
        {
            // Same pattern as RevokeFlow: the node id plus the Online value from a freshly mapped
            // business object.
            var bo = MappingBaseBO<BaseBO>(null);
            var result = mSession.EthicCoreBLL.CloseFlow(nodeid, bo.Online);
            return CallbackData(result);
        }

        /// <summary>
        /// go Next
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> GoNextFlowNode([FromBody]EthicFlowNextNodeRequest request)
        {
            // Counterpart of GoPrevFlowNode: the body becomes an EthicFlowNextNodeBO and is handed
            // to GoNext.
            var bo = MappingBaseBO <EthicFlowNextNodeBO >(request);
            var result = mSession.EthicCoreBLL.GoNext(bo);
            return CallbackData(result);
        }
        #endregion

        #region EthicProgress伦理过程表（存主表id，以及审查开始时间、初始审查通过时间、监督审查等信息）

        /// <summary>
        /// 保存EthicProgress
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> saveEthicProgress([FromBody]EthicProgressRequest request)
        {
            // The whole progress record travels in the request body and is mapped into an
            // EthicProgressBO before saving.
            var bo = MappingBaseBO<EthicProgressBO>(request);

            var result = mSession.EthicProgressListBLL.saveEthicProgress(bo);

            return CallbackData(result);
        }

        /// <summary>
        /// 项目详情伦理列表及获取模板信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<EthicProgressListVO>> getEthicProgressList([FromBody]EthicProgressRequest request)
        {
            var bo = MappingBaseBO<EthicProgressBO>(request);

            ListResponse<EthicProgressListVO> response = new ListResponse<EthicProgressListVO>();
            // No PageInfo is built and TotalCount is never set, so this list comes back unpaged
            // with only List filled.
            response.List = mSession.EthicProgressListBLL.getEthicProgressList(bo);

            return CallbackData(response);
        }

        /// <summary>
        /// 删除伦理过程
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> DelEthicProgressList([FromBody]EthicProgressRequest request)
        {
            var bo = MappingBaseBO<EthicProgressBO>(request);

            // Deletion here takes the whole request body mapped into an EthicProgressBO rather
            // than a single id, so the BLL works out what to delete from those fields.
            var result = mSession.EthicProgressListBLL.DelEthicProgressList(bo);

            return CallbackData(result);
        }

        /// <summary>
        /// 获取某个项目下的模板列表
        /// </summary>
        /// <param name="studyId"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ListResponse<EthicProgressTemplateListVO>> getEthicProgressTemplateList(string studyId)
        {
            ListResponse<EthicProgressTemplateListVO> response = new ListResponse<EthicProgressTemplateListVO>();
            // studyId goes straight to the BLL; no business object is mapped for this call.
            response.List = mSession.EthicProgressListBLL.getEthicProgressTemplateList(studyId);

            return CallbackData(response);
        }
        #endregion
        #region EthicMeeting伦理会议表
        /// <summary>
        /// 获取等待伦理会议的项目，对应的最新不在会议中的节点记录
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ListResponse<EthicMeetingWaitListVO>> getEthicMeetingWaitList()
        {
            // Online is read from mContext directly instead of from a mapped business object, and
            // it is the only input passed to the BLL.
            var online = mContext.Online;
            ListResponse<EthicMeetingWaitListVO> response = new ListResponse<EthicMeetingWaitListVO>();
            response.List = mSession.EthicProgressListBLL.getEthicMeetingWaitList(online);

            return CallbackData(response);
        }

        /// <summary>
        /// 根据当前节点id，获取对应的节点信息（提交并签署，跳转到上传资料项目需要）
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<EthicProgressNodeVO>> GetEthicMeetingNode(string id)
        {
            EntityResponse<EthicProgressNodeVO> response = new EntityResponse<EthicProgressNodeVO>();
            // id is passed as a raw string; according to the doc comment it is the current node
            // id.
            response.Entity = mSession.EthicProgressListBLL.GetEthicMeetingNode(id);
            return CallbackData(response);
        }

        /// <summary>
        /// 提交保存伦理会议
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> saveEthicMeeting([FromBody] EthicMeetingSaveReques request)
        {
            // saveEthicMeeting and SaveEthicMeetingType take the same request type and map it into
            // the same EthicMeetingBO; they differ only in the BLL method they call.
            var bo =MappingBaseBO<EthicMeetingBO>(request);

            var result = mSession.EthicProgressListBLL.saveEthicMeeting(bo);

            return CallbackData(result);
        }

        /// <summary>
        /// 会议类型设置
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveEthicMeetingType([FromBody] EthicMeetingSaveReques request)
        {
            var bo = MappingBaseBO<EthicMeetingBO>(request);

            var result = mSession.EthicProgressListBLL.SaveEthicMeetingType(bo);

            return CallbackData(result);
        }

        /// <summary>
        /// 获取会议的类型
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<EthicMeetingInfo>> GetEthicMeetingInfo(string id)
        {
            // Id on a plain BaseBO carries the caller's id into GetEthicMeetingInfo.
            var bo = MappingBaseBO<BaseBO>(null);
            bo.Id = id;
            EntityResponse<EthicMeetingInfo> response = new EntityResponse<EthicMeetingInfo>();
            response.Entity = mSession.EthicProgressListBLL.GetEthicMeetingInfo(bo);
            return CallbackData(response);
        }
        #endregion

        #region 伦理委员会查询项目的工作列表
        /// <summary>
        /// 伦理委员会查询项目的工作列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<EthicProgressListVO>> GetStudyEthicList([FromBody] StudyEthicListRequest request)
        {
            // Same paging pattern as the config lists: the whole request is mapped, PageInfo is
            // overridden from its paging fields, and RowCount is read after GetStudyEthicList has
            // run.
            var bo = MappingBaseBO<StudyEthicListBO>(request);

            bo.PageInfo = new PageInfo()
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };

            ListResponse<EthicProgressListVO> response = new ListResponse<EthicProgressListVO>();
            response.List = mSession.EthicProgressListBLL.GetStudyEthicList(bo);
            response.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(response);
        }
        #endregion

        #region 审查决定

        /// <summary>
        /// 保存审查决定
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> EthicFinish([FromBody] EthicFinishReques request)
        {
            // The review decision is mapped into an EthicFinishBO and saved through the progress
            // BLL rather than a separate one.
            var bo = MappingBaseBO<EthicFinishBO>(request);

            var result = mSession.EthicProgressListBLL.EthicFinish(bo);

            return CallbackData(result);
        }

        /// <summary>
        /// 获取最新的审查记录
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<EthicFinishVO>> GetEthicFinish(string id)
        {
            EntityResponse <EthicFinishVO> response = new EntityResponse<EthicFinishVO>();
            // GetEthicFinish takes the raw id, and whatever it returns, including null, is placed
            // in Entity unchanged.
            response.Entity = mSession.EthicProgressListBLL.GetEthicFinish(id);
            return CallbackData(response);
        }
        #endregion

    }
}
