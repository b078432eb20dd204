/*
 * Turns export requests into downloadable files. Each action builds a request object from its
 * query values, asks an export service on mSession for a generated file, and reads that file from
 * disk into bytes. Three actions wrap the file name and bytes in a DownloadResponse returned
 * through CallbackData. The one-parameter FormData overload instead writes the bytes straight to
 * the current HTTP response as an attachment. That overload is marked with IsNeedLogin set to
 * false and takes its file from DataExportSpecialBLL rather than DataExport.
 */
using System.Web.Http;
using Ixralia.API.Filter;
using Ixralia.BLL.Factory;
using Ixralia.Common.Enum;
using Ixralia.Common.Tools;
using Ixralia.Model.BO;
using Ixralia.Model.Enum;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;

namespace Ixralia.Api.Controllers
{
    /// <summary>
    /// 导出控制器
    /// </summary>
    public class ExportController : BaseController
    {
        /// <summary>
        /// 获取录入界面导出的文件流
        /// </summary>
        /// <param name="studyId">课题id</param>
        /// <param name="id">报告id</param>  
        /// <param name="fileType">word或者pdf</param>    
        /// <returns></returns>   
        [HttpGet]
        public ApiResult<DownloadResponse> FormData(string studyId, string id, string fileType)
        {
            // Only "pdf", in any letter case, selects pdf. Anything else, such as "PDF" giving pdf
            // but "docx" or "" giving word, falls back to word. A null fileType throws on ToLower.
            ReportExportType reportExportType = fileType.ToLower() == "pdf" ? ReportExportType.pdf : ReportExportType.word;

            // The object from MappingBaseBO is given the report id and study id from the query
            // before it goes to the export service.
            var baseBo = MappingBaseBO<BaseBO>();
            baseBo.Id = id;
            baseBo.StudyId = studyId;

            var exportVo = mSession.DataExport.ExportFormData(baseBo, reportExportType);

            // The whole file is loaded into memory and sent in the response body, so the response
            // grows with the file's size.
            DownloadResponse response = new DownloadResponse
            {
                Name = exportVo.FileName,
                Data = FileHelper.FileToBytes(exportVo.FilePath)
            };
            return CallbackData(response);
        }


        /// <summary>
        /// 获取录入界面grid对应的excel文件流
        /// </summary>
        /// <param name="studyId">课题id</param>
        /// <param name="navId">导航id</param>
        /// <param name="exportGridId">录入界面导出的具体grid</param>
        /// <param name="dataId">数据id，按id查询导出时需要</param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<DownloadResponse> FormGrid(string studyId, string navId, string exportGridId, string dataId)
        {
            // All four query values go into the BO unchanged. A missing dataId is passed on as
            // null.
            FormGridExportExcelBO bo = new FormGridExportExcelBO
            {
                NavId = navId,
                ExportGridId = exportGridId,
                DataId = dataId,
                StudyId = studyId
            };
            var exportVo = mSession.DataExport.ExportFormGrid(bo);

            DownloadResponse response = new DownloadResponse
            {
                Name = exportVo.FileName,
                Data = FileHelper.FileToBytes(exportVo.FilePath)
            };
            return CallbackData(response);
        }


        /// <summary>
        /// 获取报告文件流
        /// </summary>
        /// <param name="studyId">课题id</param>
        /// <param name="id">报告id</param>  
        /// <param name="fileType">word或者pdf</param>   
        /// <returns></returns>
        [HttpGet]
        public ApiResult<DownloadResponse> Report(string studyId, string id, string fileType)
        {
            // The format choice matches FormData. Only the service call differs: ExportReport
            // here, ExportFormData there.
            ReportExportType reportExportType = fileType.ToLower() == "pdf" ? ReportExportType.pdf : ReportExportType.word;

            var baseBo = MappingBaseBO<BaseBO>();
            baseBo.Id = id;
            baseBo.StudyId = studyId;

            var exportVo = mSession.DataExport.ExportReport(baseBo, reportExportType);

            DownloadResponse response = new DownloadResponse
            {
                Name = exportVo.FileName,
                Data = FileHelper.FileToBytes(exportVo.FilePath)
            };
            return CallbackData(response);
        }

        /// <summary>
        /// 特殊通路获取录入界面excel
        /// </summary>
        /// <param name="id">录入界面ID（XML配置文件内的Value）</param>
        /// <returns></returns>
        [HttpGet]
        [IxraliaActionFilter(IsNeedLogin = false)]
        public void FormData(string id)
        {
            // No ApiResult is produced here. The action answers by writing to HttpContext, and it
            // uses only the id, with no MappingBaseBO data.
            ExportVO exportVo = mSession.DataExportSpecialBLL.ExportFormData(id);
            // A null export ends the action with nothing written to the response.
            if (exportVo == null)
                return;

            System.IO.FileStream fs = new System.IO.FileStream(exportVo.FilePath, System.IO.FileMode.Open);
            // The buffer is sized to the file length. The int cast limits this to files below 2
            // GB.
            byte[] bytes = new byte[(int)fs.Length];
            fs.Read(bytes, 0, bytes.Length);
            fs.Close();
            System.Web.HttpContext.Current.Response.ContentType = "application/octet-stream;charset=gb2321";

            // The name is URL-encoded as UTF-8 so that non-ASCII characters survive in the
            // Content-Disposition header.
            System.Web.HttpContext.Current.Response.AddHeader("Content-Disposition",
                "attachment; filename=" +
                System.Web.HttpUtility.UrlEncode(exportVo.FileName,
                    System.Text.Encoding.UTF8));
            System.Web.HttpContext.Current.Response.BinaryWrite(bytes);
            System.Web.HttpContext.Current.Response.Flush();
            // Flush sends the bytes, and End stops further request processing so nothing is
            // appended after the file.
            System.Web.HttpContext.Current.Response.End();
        }
    }
}
