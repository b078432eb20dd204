/*
 * Web API endpoints for report approval flows: reminder settings, temporary and standard flow
 * templates with their nodes and node users, flow categories, and the live submit, pass, reject,
 * cancel, transfer and log operations. Most actions map the request into a business object with
 * MappingBaseBO or AutoMapping, stamp the caller's identity from mContext where needed, call one
 * business object on mSession and wrap the result with CallbackData. Paged list actions read the
 * total from bo.PageInfo.RowCount after the business call, so that call has to run before
 * TotalCount is set. Statuses are stored as enum hash codes, which for an int-backed enum equal
 * its numeric value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Ixralia.BLL.Factory;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Flow;
using Ixralia.Model.Enum;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Request.Flow;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Flow;

namespace Ixralia.Api.Controllers
{
    /// <summary>
    /// Every action returns an ApiResult built by CallbackData. GET actions take ids from the query
    /// string, and POST actions read their request from the body.
    /// </summary>
    public class FlowController : BaseController
    {
        /// <summary>
        /// 流程模块设置-保存报告流程短信提醒配置
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveFlowConfigRemind([FromBody]FlowRemindRequest request)
        {
            // The same FlowRemindRequest type serves both saving and list filtering in
            // GetFlowConfigRemindList, and both map it to FlowRemindBO.
            var bo = MappingBaseBO<FlowRemindBO>(request);

            var result = mSession.FlowRemindBLL.Save(bo);

            return CallbackData(result);
        }

        /// <summary>
        /// 流程模块设置-获取报告流程短信提醒配置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<FlowRemindVO>> GetFlowConfigRemind(string id)
        {
            // No check is made here on the lookup. Whatever Get returns for the id is sent back as
            // Entity.
            var result = new EntityResponse<FlowRemindVO>
            {
                Entity = mSession.FlowRemindBLL.Get(id)
            };

            return CallbackData(result);
        }


        /// <summary>
        /// 流程模块设置-获取报告流程短信提醒配置列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<FlowRemindVO>> GetFlowConfigRemindList([FromBody]FlowRemindRequest request)
        {
            var bo = MappingBaseBO<FlowRemindBO>(request);

            var result = new ListResponse<FlowRemindVO>
            {
                List = mSession.FlowRemindBLL.GetList(bo)
            };

            return CallbackData(result);
        }


        /// <summary>
        /// 流程模块设置-删除报告流程短信提醒配置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteFlowConfigRemind(string id)
        {
            // Deletion goes by id alone, and no caller context is attached, unlike DeleteCategory.
            var result = mSession.FlowRemindBLL.Delete(id);

            return CallbackData(result);
        }


        /// <summary>
        /// 临时流程设置-保存临时流程节点
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> CreateOrUpdateTempNode([FromBody]FlowConfigNodeRequest request)
        {
            // AutoMapping is used instead of MappingBaseBO, so the caller's user id is set by
            // hand. bo.Online must already be non-null after mapping, because only its UserId is
            // assigned.
            var bo = AutoMapping<FlowConfigNodeBO>(request);
            bo.Online.UserId = mContext.User.UserId;
            var result = mSession.FlowConfigNodeBLL.Save(bo);

            return CallbackData(result);
        }

        /// <summary>
        /// 临时流程设置-删除临时流程节点
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteTempNode(string id)
        {
            var result = mSession.FlowConfigNodeBLL.Delete(id);
            return CallbackData(result);
        }

        /// <summary>
        /// 临时流程设置-获取临时流程节点
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<FlowConfigNodeVO>> GetTempNode(string id)
        {
            var entityResponse = new EntityResponse<FlowConfigNodeVO>
            {
                Entity = mSession.FlowConfigNodeBLL.Get(id)
            };

            return CallbackData(entityResponse);
        }

        /// <summary>
        /// 临时流程设置-获取临时流程节点列表
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ListResponse<FlowConfigNodeVO>> GetTempNodeList(string templateId)
        {
            // The second GetList argument is null from this action, so only templateId is passed
            // to narrow the list.
            var listResponse = new ListResponse<FlowConfigNodeVO>
            {
                List = mSession.FlowConfigNodeBLL.GetList(templateId, null)
            };

            return CallbackData(listResponse);
        }

        /// <summary>
        /// 临时流程设置-保存临时流程节点用户
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> CreateOrUpdateTempNodeUser([FromBody]FlowConfigNodeUserBatchRequest request)
        {
            var boList = new List<FlowConfigNodeUserBO>();
            // Each submitted node user is mapped separately and stamped with the caller's user id.
            // An empty NodeUserList still sends an empty BoList to SaveOrUpdateBatch, and a null
            // NodeUserList throws on Any.
            if (request.NodeUserList.Any())
            {
                foreach (var nodeUser in request.NodeUserList)
                {
                    var bo = AutoMapping<FlowConfigNodeUserBO>(nodeUser);
                    bo.Online.UserId = mContext.User.UserId;
                    boList.Add(bo);
                }
            }

            // The batch-level fields are mapped from the request itself, and then BoList is
            // replaced by the per-user list built above.
            var boBatch = MappingBaseBO<FlowConfigNodeUserListBO>(request);

            boBatch.BoList = boList;

            var result = mSession.FlowConfigNodeUserBLL.SaveOrUpdateBatch(boBatch);

            return CallbackData(result);
        }

        /// <summary>
        /// 获取临时流程节点用户列表
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ListResponse<FlowConfigNodeUserVO>> GetFlowTemplateNodeUserList(string nodeId)
        {
            // The caller's online context goes with the node id into the query.
            var result = new ListResponse<FlowConfigNodeUserVO>()
            {
                List = mSession.FlowConfigNodeUserBLL.GetList(nodeId, mContext.Online)
            };
            return CallbackData(result);
        }

        /// <summary>
        /// 新建 修改流程节点
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> CreateOrUpdateNodeUser([FromBody]FlowNodeUserBatchRequest request)
        {
            //组合节点
            var bo = MappingBaseBO<FlowNodeUserListBO>();

            // The temporary-node batch is mapped from the request. This batch comes from
            // MappingBaseBO with no request argument, so NodeId and BoList are the only request
            // data it carries.
            var boList = new List<FlowNodeUserBO>();
            if (request.NodeUserList.Any())
            {
                foreach (var nodeUser in request.NodeUserList)
                {
                    var nodeUserBo = AutoMapping<FlowNodeUserBO>(nodeUser);
                    nodeUserBo.Online.UserId = mContext.User.UserId;
                    boList.Add(nodeUserBo);
                }
            }

            // NodeId is copied by hand because the batch BO was not mapped from the request.
            bo.NodeId = request.NodeId;
            bo.BoList = boList;

            var result = mSession.FlowNodeUserBLL.SaveOrUpdateBatch(bo);

            return CallbackData(result);
        }

        /// <summary>
        /// 获取 流程节点审核人列表
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ListResponse<FlowNodeUserVO>> GetFlowNodeUserList(string nodeId)
        {
            var result = new ListResponse<FlowNodeUserVO>()
            {
                List = mSession.FlowNodeUserBLL.GetList(nodeId, mContext.Online)
            };

            return CallbackData(result);
        }


        /// <summary>
        /// 根据当前用户获取流程
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<FlowCombinVO>> GetByUserId(string nodeId)
        {
            // The node id and the caller's online context together select the combined flow view
            // returned as Entity.
            var result = new EntityResponse<FlowCombinVO>
            {
                Entity = mSession.FlowBLL.GetByUserId(nodeId, mContext.Online)
            };

            return CallbackData(result);
        }

        #region 新流程接口

        /// <summary>
        /// 再次送审时获取报告模板参数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<FlowConfigVO>> GetFlowInfo(string id)
        {

            var response = new EntityResponse<FlowConfigVO>();
            // A fresh FlowConfigVO receives only IsAuto, CategoryId and FlowDivide from the
            // template, and its other fields keep their defaults.
            response.Entity = new FlowConfigVO();
            // This lookup goes through SessionFactory.SessionService rather than mSession.
            // template must be non-null because its fields are read directly.
            var template = SessionFactory.SessionService.FlowCategoryBLL.GetTemplateByDataId(id);
            response.Entity.IsAuto = template.IsAuto;
            response.Entity.CategoryId = template.CategoryId;
            response.Entity.FlowDivide = template.FlowDivide;
            return CallbackData(response);
        }

        /// <summary>
        /// 送审
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SubmitFlow([FromBody]FlowSubmitRequest request)
        {
            //组合节点
            var bo = MappingBaseBO<FlowSaveBO>(request);

            // FlowNodeUserList is optional. When it is null, bo keeps what MappingBaseBO produced.
            // When it is present, the list is rebuilt with every user's Status reset to None, so
            // statuses sent by the client are dropped.
            if (request.FlowNodeUserList != null)
            {
                bo.FlowNodeUserList = new List<FlowNodeUserBO>();
                foreach (var item in request.FlowNodeUserList)
                {
                    var nodeUser = MappingBaseBO<FlowNodeUserBO>(item);
                    // Status gets the numeric value of FlowNodeUserStatus.None through
                    // GetHashCode.
                    nodeUser.Status = FlowNodeUserStatus.None.GetHashCode();
                    bo.FlowNodeUserList.Add(nodeUser);
                }
            }
            var result = mSession.FlowBLL.SaveNew(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 指定人弃审
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> CancelFlow([FromBody] FlowCancelRequest request)
        {
            // Cancel uses only the mapped request data, and no caller id is added here.
            var bo = MappingBaseBO<FlowCancelBO>(request);
            var result = mSession.FlowBLL.CancelFlow(bo);
            return  CallbackData(result);
        }

        /// <summary>
        /// 驳回选择的节点
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> RejectFlow([FromBody]FlowNodeUserRejectRequest request)
        {
            var bo = MappingBaseBO<FlowNodeUserRejectBO>(request);
            // The rejecting user is always the caller, and Status is forced to Reject whatever the
            // request held.
            bo.FlowUserId = mContext.User.UserId;
            bo.Status = FlowNodeUserStatus.Reject.GetHashCode();
            var result = mSession.FlowNodeUserBLL.Reject(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 获取车间主任页面数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<FlowCombinVO>> GetFlowListByUserId([FromBody] FlowCategorySearchRequest request)
        {
            var bo = MappingBaseBO<FlowListByUserIdBO>(request);
            // Keyword and paging values go into PageInfo, and the request's ProcessingStatus
            // becomes NodeStatus.
            bo.PageInfo = new PageInfo()
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize =request.PageSize
            };
            bo.NodeStatus = request.ProcessingStatus;

            var listResponse = new ListResponse<FlowCombinVO>();
            listResponse.List = mSession.FlowBLL.GetListByUserId(bo);
            // RowCount is read only after GetListByUserId, which must fill it in. For example,
            // with PageSize 10 and RowCount 37 the client gets one page of the list plus
            // TotalCount 37.
            listResponse.TotalCount = bo.PageInfo.RowCount;
            return  CallbackData(listResponse);
        }

        /// <summary>
        /// 同意
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> PassFlowUser([FromBody]FlowPassRequest request)
        {
            // AutoMapping is used, so the caller's id goes into both Online.UserId and FlowUserId.
            // The approval is recorded against the current user, not against any id in the
            // request.
            var bo =AutoMapping<FlowNodeUserBO>(request);
            bo.Online.UserId = mContext.User.UserId;
            bo.FlowUserId = mContext.User.UserId;
            var result = mSession.FlowNodeUserBLL.Pass(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 整体同意
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> PassFlow(string reportId)
        {
            // A whole-report pass sets status Pass with empty Describe, File and FTimeStamp
            // strings and the caller's online context.
            var bo =new UpdateFlowStatusBO()
            {
                ReportId = reportId,
                Status = FlowStatus.Pass,
                Describe = "",
                File = "",
                Online = mContext.Online,
                FTimeStamp = ""
            };
            var result = mSession.FlowBLL.UpdateStatus(bo);
            return CallbackData(result);
        }
        /// <summary>
        /// 增加下一位顺序同意人(选中人名)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> AddNextFlowNode([FromBody]FlowNodeAddRequest request)
        {
            var bo = MappingBaseBO<FlowNodeBO>(request);
            var flowNodeUserList = new List<FlowNodeUserBO>();
            // Every added node user starts with Status None. An empty list passes no users to
            // Save, and a null FlowNodeUserList throws on Any.
            if (request.FlowNodeUserList.Any())
            {
                foreach (var item in request.FlowNodeUserList)
                {
                    var nodeUser = MappingBaseBO<FlowNodeUserBO>(item);
                    nodeUser.Status = FlowNodeUserStatus.None.GetHashCode();
                    flowNodeUserList.Add(nodeUser);
                }
            }
            
            bo.FlowNodeUserList = flowNodeUserList;

            var result = mSession.FlowNodeBLL.Save(bo);
            return CallbackData(result);

        }
        /// <summary>
        /// 审批返回
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> PassFlowUserBack([FromBody]FlowPassBackRequest request)
        {
            // PassAll receives the mapped request with FlowUserId overwritten by the caller's id.
            var bo = MappingBaseBO<FlowNodeUserBO>(request);
            bo.FlowUserId = mContext.User.UserId;
            var result = mSession.FlowNodeUserBLL.PassAll(bo);
            return CallbackData(result);
        }
        #endregion

        #region 流程频道

        /// <summary>
        /// 流程模板频道新建修改流程频道
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> CreateOrUpdateCategory([FromBody]FlowCategoryRequest request)
        {
            //组合节点
            var bo = MappingBaseBO<FlowCategoryBO>(request);
            // A single SaveOrUpdate call serves both create and update, and FlowCategoryBLL
            // decides which one happens.
            var result = mSession.FlowCategoryBLL.SaveOrUpdate(bo);
          
            return CallbackData(result);
        }

        /// <summary>
        /// 删除流程频道
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteCategory(string id)
        {
            // Delete receives a BaseBO holding only the id and the caller's online context.
            var bo = new BaseBO()
            {
                Id = id,
                Online = mContext.Online
            };
            var result = mSession.FlowCategoryBLL.Delete(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 获取流程频道数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<FlowCategoryVO>> GetCategory(string id)
        {

            var entityResponse = new EntityResponse<FlowCategoryVO>
            {
                Entity = mSession.FlowCategoryBLL.Get(id)
            };
            return CallbackData(entityResponse);
        }


        /// <summary>
        /// 获取流程频道列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<FlowCategoryVO>> GetCategoryList([FromBody]ListRequest request)
        {
            //组合节点
            var bo = MappingBaseBO<FlowCategoryBO>();
          
            // The ListRequest itself is not mapped. Only its Keyword and paging values are copied
            // into PageInfo, and RowCount is read back after GetList.
            bo.PageInfo = new PageInfo()
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize
            };
            var result = new ListResponse<FlowCategoryVO>
            {
                List = mSession.FlowCategoryBLL.GetList(bo)
            };
            result.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(result);
        }
        #endregion

        #region 流程模板

        /// <summary>
        /// 流程模块设置-新建或修改标准流程
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<EntityResponse<FlowConfigReturnVO>> CreateOrUpdateFlowTemplate([FromBody]FlowConfigRequest request)
        {

            // This save returns a FlowConfigReturnVO as the Entity, where most save actions here
            // return a CommonResponse.
            var bo = MappingBaseBO<FlowConfigBO>(request);

            var result = new EntityResponse<FlowConfigReturnVO>
            {
                Entity = mSession.FlowConfigBLL.SaveOrUpdateReturnVO(bo)
            };

            return CallbackData(result);
        }

        /// <summary>
        /// 流程模块设置-获取标准流程
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<FlowConfigVO>> GetFlowTemplate(string id)
        {
            var result = new EntityResponse<FlowConfigVO>
            {
                Entity = mSession.FlowConfigBLL.Get(id)
            };

            return CallbackData(result);
        }

        /// <summary>
        /// 流程模块设置-获取标准流程列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<FlowConfigVO>> GetFlowTemplateList([FromBody]FlowConifgListRequest request)
        {
            //组合节点
            var bo = MappingBaseBO<FlowConfigListBO>(request);
            var result = new ListResponse<FlowConfigVO>
            {
                List = mSession.FlowConfigBLL.GetAllListByCategoryId(bo)
            };
            // PageInfo here comes from mapping the request, so it must be non-null after
            // MappingBaseBO for RowCount to be read.
            result.TotalCount = bo.PageInfo.RowCount;
            return CallbackData(result);
        }

        #endregion
        /// <summary>
        /// 获取报告的流程日志
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<ListResponse<FlowLogVO>> GetFlowLog(string id)
        {
            var response = new ListResponse<FlowLogVO>();
            // The BO from MappingBaseBO is given the report id, and GetFlowLogByReportId returns
            // the log list for that report.
            var bo = MappingBaseBO<FlowBO>();
            bo.ReportId = id;
            response.List = mSession.FlowBLL.GetFlowLogByReportId(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 转移流程
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> FlowTransfer([FromBody]FlowTransferRequest request)
        {
            // Transfer is handled by FlowNodeUserBLL rather than FlowBLL, and the mapped request
            // is passed unchanged.
            var bo = MappingBaseBO<FlowTransferBO>(request);
            var result = mSession.FlowNodeUserBLL.TransferUser(bo);
            return CallbackData(result);

        }
        /// <summary>
        /// 清除流程数据
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> ClearFlowData()
        {
            // This action takes no input, so the call carries no id or caller context.
            var result = mSession.FlowBLL.ClearFlowData();
            return CallbackData(result);
        }
    }
}
