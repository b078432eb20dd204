/*
 * Exposes study-history HTTP endpoints. Each one prepares its input, calls
 * mSession.StudyHistoryBLL and wraps the outcome with CallbackData. The two POST actions that take
 * a StudyHistoryRequest map it to a FormDataBO and copy the request's paging onto it. The overview
 * actions map a StudyQueryRequest to a StudyExportQueryBO instead. The GET actions pass a single
 * id or nothing at all.
 */
using System.Collections.Generic;
using System.Security.Principal;
using System.Web;
using System.Web.Http;
using Ixralia.API.Filter;
using Ixralia.Common;
using Ixralia.Common.Tools;
using Ixralia.IBLL;
using Ixralia.Model.BO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.TO.Response.Role;
using Ixralia.Model.VO;
using Ixralia.Model.BO.Study;
using Ixralia.Model.TO;
using Ixralia.Model.VO.Study;

namespace Ixralia.Api.Controllers
{
    public class StudyHistoryController : BaseController
    {
        [HttpPost]
        public ApiResult<CommonResponse> CreateStudies([FromBody]StudyHistoryRequest request)
        {
            var bo = MappingBaseBO<FormDataBO>(request);
            // Paging is assigned after mapping, so the business layer always receives the
            // request's PageIndex and PageSize, whatever MappingBaseBO produced.
            bo.PageInfo = new PageInfo { PageIndex = request.PageIndex, PageSize = request.PageSize };
            var result = mSession.StudyHistoryBLL.CreateStudies(bo);
            return CallbackData(result);
        }
        [HttpPost]
        public ApiResult<CommonResponse> SynCtdms([FromBody]StudyHistoryRequest request)
        {
            var bo = MappingBaseBO<FormDataBO>(request);
            // Prepared exactly like CreateStudies; only the business call that receives the object
            // differs.
            bo.PageInfo = new PageInfo { PageIndex = request.PageIndex, PageSize = request.PageSize };
            var result = mSession.StudyHistoryBLL.SynCtdms(bo);
            return CallbackData(result);
        }

        [HttpGet]
        public ApiResult<EntityResponse<StudyHistoryVO>> GetStudy(string StudyId)
        {
            var res = new EntityResponse<StudyHistoryVO>();
            res.Entity = mSession.StudyHistoryBLL.GetStudyHistoryById(StudyId);
            return CallbackData(res);
        }

        [HttpGet]
        public ApiResult<CommonResponse> MergeAccount()
        {
            var result = mSession.StudyHistoryBLL.MergeAccount();
            return CallbackData(result);
        }
        [HttpGet]
        public ApiResult<CommonResponse> MergeStudyHistoryData()
        {
            var result = mSession.StudyHistoryBLL.MergeStudyHistoryData();
            return CallbackData(result);
        }

        #region  项目概况
        [HttpPost]
        public ApiResult<ListResponse<StudyOverViewVO>> StudyOverView([FromBody]StudyQueryRequest request)
        {
            var bo = MappingBaseBO<StudyExportQueryBO>(request);
            ListResponse<StudyOverViewVO> res = new ListResponse<StudyOverViewVO>();
            var totalCount = 0;
            // totalCount starts at 0 and is passed by ref, so the query can report the full match
            // count alongside the single page it returns. It is copied to TotalCount only after
            // the call.
            res.List = mSession.StudyHistoryBLL.QueryStudyOverView(bo, ref totalCount, request.PageIndex, request.PageSize);
            res.TotalCount = totalCount;
            return this.CallbackData(res);
        }
        [HttpPost]
        public ApiResult<DownloadResponse> ExportStudyOverView([FromBody]StudyQueryRequest request)
        {
            var bo = MappingBaseBO<StudyExportQueryBO>(request);
            var path = mSession.StudyHistoryBLL.WriteExcel(bo);
            DownloadResponse res = new DownloadResponse();
            // When WriteExcel returns null or an empty path, the response still succeeds but
            // leaves Name and Data unset.
            if (!string.IsNullOrEmpty(path))
            {
                res.Name = System.IO.Path.GetFileName(path);
                // The whole file is read into memory and sent as Data. Name drops the directory,
                // so a path ending in \Export\overview.xlsx yields overview.xlsx.
                res.Data = Common.Tools.FileHelper.FileToBytes(path);
            }
            return this.CallbackData(res);
        }
        #endregion
    }
}
