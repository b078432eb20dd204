/*
 * Exposes HTTP endpoints for form grids, form records, triggers, reports, data sets, linkage
 * menus, export progress and export templates. Most actions follow one path: turn the request into
 * a business object with MappingBaseBO from the base controller, set the few fields the mapping
 * does not carry, call one service on mSession, and wrap the entity, list or bool with
 * CallbackData. For paged lists, one PageInfo object is shared between the query call and the
 * response, so the row count is read only after the query has run. Only GetGridRow and
 * DelReportTemplate reject input themselves.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Ixralia.Model.BO;
using Ixralia.Model.TO.API;
using Newtonsoft.Json;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.Enum;
using Ixralia.Model.VO;
using RCommon;
using Ixralia.Model.TO;
using System.Web;
using Ixralia.Model.VO.Form;
using Ixralia.Api.Common;

namespace Ixralia.Api.Controllers
{
    /// <summary>
    /// Holds no fields of its own; the mSession services, the mContext user, and the mapping and
    /// wrapping helpers all come from BaseController.
    /// </summary>
    public class DataController : BaseController
    {

        [HttpGet]
        public ApiResult<EntityResponse<FormGridColumnVO>> GetGridColumn(string flag)
        {
            // GET actions have no body, so the parameterless MappingBaseBO overload is used and
            // the query-string value is copied onto the object by hand.
            FormGridBO bo = MappingBaseBO<FormGridBO>();
            bo.Flag = flag;
            EntityResponse<FormGridColumnVO> response = new EntityResponse<FormGridColumnVO>
            {
                Entity = mSession.DataQuery.GetGridColumn(bo)
            };
            return CallbackData(response);
        }


        [HttpPost]
        public ApiResult<ListResponse<FormGridRowVO>> GetGridRow([FromBody] FormGridDataRequest request)
        {
            // The mapping does not fill paging, so PageInfo is rebuilt from the request's Keyword,
            // PageIndex and PageSize before the query uses it.
            FormGridQueryBO bo = MappingBaseBO<FormGridQueryBO>(request);
            bo.PageInfo = new PageInfo
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize,
            };
            // A null or empty HospitalId skips both the membership check and the hospital filter,
            // so the query runs without narrowing to one hospital.
            if (!string.IsNullOrEmpty(request.HospitalId))
            {
                //只能查看当前用户所属项目的中心
                if (!mContext.User.StudyList.SelectMany(p => p.HospitalList).Any(p => p.Id == request.HospitalId))
                {
                    // The lookup flattens every hospital of every study on the current user; if
                    // none has a matching Id, the action returns SubCode.Failure and never reaches
                    // the query. For example, a user whose studies list hospitals "A" and "B" gets
                    // Failure when asking for "C".
                    return Error<ListResponse<FormGridRowVO>>(SubCode.Failure);
                }
                // This is set only after the membership check has passed, so the filter can only
                // name a hospital the user belongs to.
                bo.Online.HospitalId = request.HospitalId;
            }
            // List is assigned before TotalCount in this initializer, so RowCount is read from the
            // same PageInfo only after GetGridRow has run with it.
            ListResponse<FormGridRowVO> response = new ListResponse<FormGridRowVO>
            {
                List = mSession.DataQuery.GetGridRow(bo),
                TotalCount = bo.PageInfo.RowCount
            };
            return CallbackData(response);
        }

        [HttpPost]
        public ApiResult<EntityResponse<FormDataVO>> GetFormData([FromBody]FormDataRequest request)
        {
            FormDataBO bo = MappingBaseBO<FormDataBO>(request);
            EntityResponse<FormDataVO> response = new EntityResponse<FormDataVO>
            {
                Entity = mSession.DataQuery.Get(bo)
            };
            return CallbackData(response);
        }
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormData([FromBody]FormDataRequest request)
        {
            FormDataBO bo = MappingBaseBO<FormDataBO>(request);

            // Each incoming item is mapped to a FormDataItem one by one; a null ItemList makes
            // Select throw before Save is called.
            bo.ItemList = request.ItemList.Select(p => AutoMapping<FormDataItem>(p)).ToList();

            // Save reports only success or failure, and CallbackData turns that bool into the
            // CommonResponse result.
            bool result = mSession.DataOperate.Save(bo);
            return CallbackData(result);
        }
        [HttpPost]
        public ApiResult<CommonResponse> SaveFormGridSelect([FromBody]FormGridSelectRequest request)
        {
            // The request maps straight onto FormGridSelectBO, and no extra fields are set before
            // SaveGridSelect.
            FormGridSelectBO bo = MappingBaseBO<FormGridSelectBO>(request);

            bool result = mSession.DataOperate.SaveGridSelect(bo);

  
            return CallbackData(result);
        }

        [HttpPost]
        public ApiResult<CommonResponse> DeleteFormData([FromBody]FormDataRequest request)
        {
            // The same FormDataRequest shape is used for read, save, delete, email and trigger
            // calls; only the service method differs.
            FormDataBO bo = MappingBaseBO<FormDataBO>(request);
            bool result = mSession.DataOperate.Delete(bo);

            return CallbackData(result);
        }

        [HttpPost]
        public ApiResult<EntityResponse<Dictionary<string, bool>>> ExecuteTrigger([FromBody]FormDataRequest request)
        {
            // ExecuteTriggerBO takes the same item list as SaveFormData, so triggers run against
            // the submitted values rather than stored ones.
            ExecuteTriggerBO bo = MappingBaseBO<ExecuteTriggerBO>(request);
            bo.ItemList = request.ItemList.Select(p => AutoMapping<FormDataItem>(p)).ToList();
            // The result is a map from string keys to bool flags, passed to the client unchanged
            // inside the entity.
            EntityResponse<Dictionary<string, bool>> response = new EntityResponse<Dictionary<string, bool>>
            {
                Entity = mSession.DataOperate.ExecuteTrigger(bo)
            };
            return CallbackData(response);
        }
        [HttpPost]
        public ApiResult<EntityResponse<FormDeleteVO>> DeleteByNav([FromBody]FormDataRequest request)
        {
            // Only the base fields are mapped here; a plain BaseBO is enough for a
            // navigation-based delete.
            BaseBO bo = MappingBaseBO<BaseBO>(request);
            EntityResponse<FormDeleteVO> response = new EntityResponse<FormDeleteVO>
            {
                Entity = mSession.DataOperate.DeleteByNav(bo)
            };
            return CallbackData(response);
        }

        [HttpPost]
        public ApiResult<EntityResponse<ReportVO>> GetReport([FromBody]ReportRequest request)
        {
            // The report request maps onto ReportBO with no extra fields before
            // ReportBLL.GetReport.
            ReportBO bo = MappingBaseBO<ReportBO>(request);
            EntityResponse<ReportVO> response = new EntityResponse<ReportVO>
            {
                Entity = mSession.ReportBLL.GetReport(bo)
            };
            return CallbackData(response);
        }

        [HttpPost]
        public ApiResult<ListResponse<ReportNavVO>> GetReportTree([FromBody]ReportNavRequest request)
        {
            // The tree comes back as a flat list from GetNavs, with no paging and no total count
            // set.
            ReportNavBO bo = MappingBaseBO<ReportNavBO>(request);
            ListResponse<ReportNavVO> response = new ListResponse<ReportNavVO>
            {
                List = mSession.ReportBLL.GetNavs(bo)
            };
            return CallbackData(response);
        }
       
        [HttpPost]
        public ApiResult<EntityResponse<ReportDataVO>> GetReportData([FromBody]FormDataRequest request)
        {
            // Report item data reuses the form-data request shape, but it is handled by ReportBLL
            // rather than DataQuery.
            FormDataBO bo = MappingBaseBO<FormDataBO>(request);
            EntityResponse<ReportDataVO> response = new EntityResponse<ReportDataVO>
            {
                Entity = mSession.ReportBLL.GetReportItem(bo)
            };
            return CallbackData(response);
        }
        [HttpPost]
        public ApiResult<EntityResponse<FormDataSetQueryVO>> GetDataSet([FromBody]FormDataSetQueryRequest request)
        {
            // Data-set rows are fetched by flag through FormDataSetBLL, and the whole result
            // returns as one entity.
            FormDataSetQueryBO bo = MappingBaseBO<FormDataSetQueryBO>(request);

            EntityResponse<FormDataSetQueryVO> response = new EntityResponse<FormDataSetQueryVO>
            {
                Entity = mSession.FormDataSetBLL.GetDataListByFlag(bo)
            };
            return CallbackData(response);
        }
        /// <summary>
        /// 请求级联菜单数据
        /// </summary>
        [HttpPost]
        public ApiResult<EntityResponse<LinkageDataVO>> GetLinkageData([FromBody]FormItemLinkageRequest request)
        {
            // The linkage request maps onto FormItemLinkageBO, and the result goes back as one
            // entity for the cascading menu.
            FormItemLinkageBO bo = MappingBaseBO<FormItemLinkageBO>(request);

            EntityResponse<LinkageDataVO> response = new EntityResponse<LinkageDataVO>
            {
                Entity = mSession.DataQuery.GetLinkageData(bo)
            };
            return CallbackData(response);
        }
        [HttpPost]
        public ApiResult<CommonResponse> SaveRemark([FromBody]ReportRemarkRequest request)
        {
            ReportRemarkBO bo = MappingBaseBO<ReportRemarkBO>(request);
            // A remark save returns only a bool, like the other write actions.
            bool result = mSession.ReportBLL.SaveRemark(bo);
            return CallbackData(result);
        }
        [HttpPost]
        public ApiResult<ListResponse<ReportQueryVO>> GetReportQueryList([FromBody]ReportQueryListRequest request)
        {
            ReportQueryBO bo = MappingBaseBO<ReportQueryBO>(request);
            // ReportId travels separately in the request, so it is copied onto the object's Id for
            // QueryListByReport.
            bo.Id = request.ReportId;
            // Unlike GetGridRow, PageInfo is not built here from the request; the count comes from
            // whatever PageInfo the mapped object carries after QueryListByReport has run.
            ListResponse<ReportQueryVO> response = new ListResponse<ReportQueryVO>
            {
                List = mSession.ReportBLL.QueryListByReport(bo),
                TotalCount = bo.PageInfo.RowCount
            };
            return CallbackData(response);
        }
        [HttpPost]
        public ApiResult<ListResponse<ReportRemarkVO>> GetReportRemarkList([FromBody]ReportRemarkListRequest request)
        {
            // The remark list reads RowCount the same way, from the mapped object's PageInfo after
            // RemarkListByReport has run.
            ReportRemarkBO bo = MappingBaseBO<ReportRemarkBO>(request);

            ListResponse<ReportRemarkVO> response = new ListResponse<ReportRemarkVO>
            {
                List = mSession.ReportBLL.RemarkListByReport(bo),
                TotalCount = bo.PageInfo.RowCount
            };
            return CallbackData(response);
        }

        [HttpGet]
        public ApiResult<EntityResponse<FormNavInfoVO>> GetFormNavInfo(string id)
        {
            // The id comes from the query string and is set on the object after mapping, as in
            // GetGridColumn.
            BaseBO bo = MappingBaseBO<BaseBO>();
            bo.Id = id;
            EntityResponse<FormNavInfoVO> response = new EntityResponse<FormNavInfoVO>
            {
               Entity= mSession.FormNavBLL.GetFormNavInfo(bo)
            };
            return CallbackData(response);
        }
        /// <summary>
        /// 点击通知的 发送邮件按钮发送邮件
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SendEmail([FromBody]FormDataRequest request)
        {
            FormDataBO bo = MappingBaseBO<FormDataBO>(request);
            // Sending is delegated entirely to DataOperate.SendEmail; the action returns only
            // whether it succeeded.
            bool result = mSession.DataOperate.SendEmail(bo);


            return CallbackData(result);
        }
        /// <summary>
        /// 数据批量导入
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> Import([FromBody]FormDataImportRequest request)
        {
            FormDataImportBO bo = MappingBaseBO<FormDataImportBO>(request);
            // The import request maps onto FormDataImportBO, and only a success flag comes back.
            bool result = mSession.DataOperate.Import(bo);

            return CallbackData(result);
        }
        /// <summary>
        /// 整理病例
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<EntityResponse<ExportVO>> Packing([FromBody]FormGridDataRequest request)
        {
            // Packing takes the grid query shape but sets no PageInfo or hospital filter here,
            // unlike GetGridRow.
            FormGridQueryBO bo = MappingBaseBO<FormGridQueryBO>(request);
            EntityResponse<ExportVO> response = new EntityResponse<ExportVO>
            {
                Entity=mSession.DataOperate.Packing(bo)
            };
            return CallbackData(response);
        }

        /// <summary>
        /// 从过康平台同步账号到本地
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> SyncAccountUser()
        {
            // Only the Online part of the mapped object is passed on, so the sync works from the
            // current session state alone.
            BaseBO bo = MappingBaseBO<BaseBO>();
            bool result= mSession.DataOperate.SyncAccountUser(bo.Online);
            return CallbackData(result);
        }
        
        /// <summary>
        /// 清除开发系统的公共数据
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> ClearFormData()
        {
            // No business object is built; the call takes no arguments from the request or
            // session.
            bool result = mSession.DataOperate.ClearFormData();
            return CallbackData(result);
        }
        /// <summary>
        /// 获取项目下载进度
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<EntityResponse<ReportProgressVO>> GetProgressReport([FromBody]FormDataRequest request)
        {
            // The same GetProgressReport call serves the next action too; here ReportDumpApi is
            // left as mapped.
            FormDataBO bo = MappingBaseBO<FormDataBO>(request);
            EntityResponse<ReportProgressVO> response = new EntityResponse<ReportProgressVO>
            {
                Entity = mSession.DataQuery.GetProgressReport(bo)
            };
            return CallbackData(response);
        }
        /// <summary>
        /// 获取项目下载进度
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<EntityResponse<ReportProgressVO>> GetProgressReportApplicationTable([FromBody]FormDataRequest request)
        {
            FormDataBO bo = MappingBaseBO<FormDataBO>(request);
            // This literal is the only difference from GetProgressReport, choosing a different
            // dump path inside the same query method.
            bo.ReportDumpApi = "ApplicationTable";
            EntityResponse<ReportProgressVO> response = new EntityResponse<ReportProgressVO>
            {
                Entity = mSession.DataQuery.GetProgressReport(bo)
            };
            return CallbackData(response);
        }
        /// <summary>
        /// 获取exl导出
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<EntityResponse<ReportProgressVO>> GetProgressReportTableRow([FromBody]FormDataRequest request)
        {
            // The request is mapped and passed on unchanged; GetProgressReportTableRow2 below
            // differs by carrying AdditionalInfo.
            FormDataBO bo = MappingBaseBO<FormDataBO>(request);
            EntityResponse<ReportProgressVO> response = new EntityResponse<ReportProgressVO>
            {
                Entity = mSession.DataQuery.GetProgressReportTableRow(bo)
            };
            return CallbackData(response);
        }
        /// <summary>
        /// /获取项目下载进度 表现专用
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<EntityResponse<ReportProgressVO>> GetProgressReportTableRow2([FromBody]FormDataReportRequest request)
        {
            FormDataReportBO bo = MappingBaseBO<FormDataReportBO>(request);
            // AdditionalInfo is optional: when absent, bo.AdditionalInfo keeps whatever the
            // mapping left; when present, only DataId and Flag are copied.
            if (request.AdditionalInfo != null)
            {
                bo.AdditionalInfo = new AdditionalInfoBO
                {
                    DataId = request.AdditionalInfo.DataId,
                    Flag = request.AdditionalInfo.Flag,

                };
            }
            EntityResponse<ReportProgressVO> response = new EntityResponse<ReportProgressVO>
            {
                Entity = mSession.DataQuery.GetProgressReportTableRow2(bo)
            };
            return CallbackData(response);
        }
        /// <summary>
        /// 获取bj项目下载进度
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<EntityResponse<ReportProgressVO>> GetBjcancerReport([FromBody]FormDataRequest request)
        {
            FormDataBO bo = MappingBaseBO<FormDataBO>(request);
            // The pdf value is copied by hand because the base mapping does not carry it onto the
            // FormDataBO.
            bo.pdf = request.pdf;
            EntityResponse<ReportProgressVO> response = new EntityResponse<ReportProgressVO>
            {
                Entity = mSession.DataQuery.GetBjcancerReport(bo)
            };
            return CallbackData(response);
        }
        /// <summary>
        /// 获取形成的节点
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<ReportDownloadProgressVO>> GeReportNode([FromBody]ListRequest request)
        {
            BaseBO bo = MappingBaseBO<BaseBO>(request);
            // Paging is built from the request as in GetGridRow, but the response below sets no
            // TotalCount.
            bo.PageInfo = new PageInfo
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize,
            };
            ListResponse<ReportDownloadProgressVO> response = new ListResponse<ReportDownloadProgressVO>
            {
                List = mSession.DataQuery.GeReportNode(bo)
            };
            return CallbackData(response);
        }
        /// <summary>
        /// 保存导出模板
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveReportTemplate([FromBody]ReportDownloadTemplateRequest request)
        {
            // The template save is routed through DataQuery rather than DataOperate and returns a
            // bool.
            ReportDownloadTemplateBO bo = MappingBaseBO<ReportDownloadTemplateBO>(request);
            bool result = mSession.DataQuery.SaveReportTemplate(bo);
            return CallbackData(result);
        }
        /// <summary>
        /// 查询导出模板
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<ReportDownloadTemplateVO>> GetReportTemplate([FromBody]ListRequest request)
        {
            ReportDownloadTemplateBO bo = MappingBaseBO<ReportDownloadTemplateBO>(request);
            // PageInfo is built here so that, after GetReportTemplate runs, its RowCount can fill
            // TotalCount.
            bo.PageInfo = new PageInfo
            {
                Keyword = request.Keyword,
                PageIndex = request.PageIndex,
                PageSize = request.PageSize,
            };
            ListResponse<ReportDownloadTemplateVO> response = new ListResponse<ReportDownloadTemplateVO>
            {
                List = mSession.DataQuery.GetReportTemplate(bo),
                TotalCount=bo.PageInfo.RowCount,
            };
            return CallbackData(response);
        }



        /// <summary>
        /// 数据导出下载
        /// </summary>
        /// <param name="StudyId"></param>
        /// <param name="TemplateFlag"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<ReportDownloadFileVO>> ReportDownload(string StudyId,string TemplateFlag)
        {
            // Both query-string values go straight to the service without MappingBaseBO, so no
            // session-derived fields are attached here.
            EntityResponse<ReportDownloadFileVO> response = new EntityResponse<ReportDownloadFileVO>
            {
                Entity = mSession.DataQuery.ReportDownload(StudyId, TemplateFlag)
            };
            return CallbackData(response);
        }
        /// <summary>
        /// 删除导出模板
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> DelReportTemplate(string id)
        {
            // A null or empty id returns InvalidModel without calling Delete; the result is built
            // directly instead of through a helper.
            if (string.IsNullOrEmpty(id))
            {
                return new ApiResult<CommonResponse> { SubCode = SubCode.InvalidModel };
            }
            // Deletion goes to ReportDownloadTemplateBLL by raw id, not through a mapped business
            // object.
            bool result = mSession.ReportDownloadTemplateBLL.Delete(id);
            return CallbackData(result);
        }
    }
}
