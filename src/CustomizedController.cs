/*
 * Serves study-specific HTTP actions: ethics emails, referee settings and selection, document
 * mapping, signature data and reporting, template export, study participation and business
 * numbers. Most actions follow one path: get a business object from the base MappingBaseBO helper,
 * overwrite the fields the action needs from the query string or body, call the matching method on
 * mSession.CustomizedBLL, and pass the result to CallbackData, usually wrapped in an
 * EntityResponse or ListResponse. The controller keeps no state between calls; data flows from the
 * request to CustomizedBLL and back. ExportByFlag differs: it parses a JSON argument, picks a
 * template flag and returns the generated file's bytes.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using RCommon;
using Ixralia.Model.BO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Customized;

namespace Ixralia.Api.Controllers
{
    /// <summary>
    /// 自定制功能接口
    /// </summary>
    public class CustomizedController : BaseController
    {
        #region 伦理函件

        /// <summary>
        /// 获取试验伦理函
        /// </summary>
        /// <param name="studyId"></param>
        /// <param name="dataId"></param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<EntityResponse<EthicsEmailVO>> GetEthicsEmail(string studyId, string dataId)
        {
            // dataId becomes the BO's Id and studyId its StudyId; CustomizedBLL.GetEthicsEmail
            // gets nothing else from the request.
            var bo = MappingBaseBO<BaseBO>();
            bo.Id = dataId;
            bo.StudyId = studyId;
            var response = new EntityResponse<EthicsEmailVO>();
            response.Entity = mSession.CustomizedBLL.GetEthicsEmail(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取启动会，关闭会邮件内容
        /// </summary>
        /// <param name="studyId">试验ID</param>
        /// <param name="dataId">会议ID</param>
        /// <param name="emailFlag">邮件类型：SendEthicsStartingEmail:启动会邮件；SendEthicsClosingEmail关闭会邮件</param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<EntityResponse<EthicsEmailVO>> GetEthicsCRAEmail(string studyId, string dataId, string emailFlag)
        {
            // emailFlag is passed through as-is to RemindConfigFlag, so whatever value the caller
            // sends reaches CustomizedBLL.GetEthicsCRAEmail. ReceiveEmailFlag is fixed to
            // "DefaultName" here and in GetEthicsResearcherEmail, the other action that calls this
            // BLL method.
            var bo = MappingBaseBO<CustomizedEmailBO>();
            bo.Id = dataId;
            bo.StudyId = studyId;
            bo.RemindConfigFlag = emailFlag;
            bo.ReceiveEmailFlag = "DefaultName";
            var response = new EntityResponse<EthicsEmailVO>();
            response.Entity = mSession.CustomizedBLL.GetEthicsCRAEmail(bo);
            return CallbackData(response);
        }
        /// <summary>
        /// 研究者会议
        /// </summary>
        /// <param name="studyId"></param>
        /// <param name="dataId"></param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<EntityResponse<EthicsEmailVO>> GetEthicsResearcherEmail(string studyId, string dataId)
        {
            // Makes the same BLL call as GetEthicsCRAEmail with RemindConfigFlag fixed to
            // "SendEthicsResearcherEmail", so the researcher-meeting email differs from the
            // starting and closing emails only by this flag value.
            var bo = MappingBaseBO<CustomizedEmailBO>();
            bo.Id = dataId;
            bo.StudyId = studyId;
            bo.RemindConfigFlag = "SendEthicsResearcherEmail";
            bo.ReceiveEmailFlag = "DefaultName";
            var response = new EntityResponse<EthicsEmailVO>();
            response.Entity = mSession.CustomizedBLL.GetEthicsCRAEmail(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 年度会议
        /// </summary>
        /// <param name="studyId"></param>
        /// <param name="dataId"></param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<EntityResponse<EthicsEmailVO>> GetEthicsClerkEmail(string studyId, string dataId)
        {
            // Unlike the two actions above, this one leaves ReceiveEmailFlag as MappingBaseBO
            // produced it and sends the BO to CustomizedBLL.GetEthicsClerkEmail instead of
            // GetEthicsCRAEmail.
            var bo = MappingBaseBO<CustomizedEmailBO>();
            bo.Id = dataId;
            bo.StudyId = studyId;
            bo.RemindConfigFlag = "SendEthicsClerkEmail";
            var response = new EntityResponse<EthicsEmailVO>();
            response.Entity = mSession.CustomizedBLL.GetEthicsClerkEmail(bo);
            return CallbackData(response);
        }
        #endregion

        #region 评审员
        /// <summary>
        /// 获取试验评审设置
        /// </summary>
        /// <param name="studyId"></param>
        /// <param name="dataId"></param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<EntityResponse<StudyRefereeSettingVO>> GetStudyRefereeSetting(string studyId, string dataId)
        {
            // Fills Id and StudyId from dataId and studyId, the same mapping GetEthicsEmail uses.
            var bo = MappingBaseBO<BaseBO>();
            bo.Id = dataId;
            bo.StudyId = studyId;
            var response = new EntityResponse<StudyRefereeSettingVO>();
            response.Entity = mSession.CustomizedBLL.GetStudyRefereeSetting(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取评审结果邮件
        /// </summary>
        /// <param name="NodeId"></param>
        /// <param name="StudyId"></param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<EntityResponse<StudyRefereeEmailVO>> GetStudyRefereeEmail(string NodeId, string StudyId)
        {
            var bo = MappingBaseBO<BaseBO>();
            // StudyId is overwritten only when the query supplies a non-empty value; otherwise the
            // value MappingBaseBO placed there is kept. NodeId is passed to the BLL as a separate
            // argument, not on the BO.
            if (!string.IsNullOrEmpty(StudyId))
            {
                bo.StudyId = StudyId;
            }
            var response = new EntityResponse<StudyRefereeEmailVO>();
            response.Entity = mSession.CustomizedBLL.GetStudyRefereeEmail(bo, NodeId);
            return CallbackData(response);
        }

        /// <summary>
        /// 保存评审结果邮件
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<CommonResponse> SaveStudyRefereeEmail([FromBody]SaveStudyRefereeEmailRequest request)
        {
            // This overload of MappingBaseBO takes the request body. The BLL result goes to
            // CallbackData directly, with no response wrapper built here.
            var bo = MappingBaseBO<SaveStudyRefereeEmailBO>(request);
            var result = mSession.CustomizedBLL.SaveStudyRefereeEmail(bo);
            return CallbackData(result);
        }
        #endregion

        #region 行政研究者
        /// <summary>
        /// 获取邮件内容
        /// </summary>
        /// <param name="id">节点ID</param>
        /// <returns></returns>
        [HttpGet()]
        public Model.TO.ApiResult<EntityResponse<StudyEmailVO>> GetStudyEmail(string id)
        {
            // The id is the node ID and is the only request value CustomizedBLL.GetStudyEmail
            // receives.
            var bo = MappingBaseBO<BaseBO>();
            bo.Id = id;
            var response = new EntityResponse<StudyEmailVO>();
            response.Entity = mSession.CustomizedBLL.GetStudyEmail(bo);
            return CallbackData(response);
        }
        #endregion

        #region 文档映射

        /// <summary>
        /// 新增或修改文档映射信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<CommonResponse> SaveStudyFileMap([FromBody]SaveStudyFileMapRequest request)
        {
            // Body fields reach the BO only through MappingBaseBO; nothing is set by hand before
            // CustomizedBLL.SaveStudyFileMap runs.
            var bo = MappingBaseBO<SaveStudyFileMapBO>(request);
            var result = mSession.CustomizedBLL.SaveStudyFileMap(bo);
            return CallbackData(result);
        }

        /// <summary>
        /// 获取文档映射信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<EntityResponse<StudyFileMapVO>> GetStudyFileMap(string id)
        {
            var bo = MappingBaseBO<BaseBO>();
            bo.Id = id;
            var response = new EntityResponse<StudyFileMapVO>();
            response.Entity = mSession.CustomizedBLL.GetStudyFileMap(bo);
            return CallbackData(response);
        }
        #endregion

        #region 签章接入
        /// <summary>
        /// 签章数据源
        /// </summary>
        /// <param name="studyId"></param>
        /// <param name="key"></param>
        /// <param name="nodeid"></param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<EntityResponse<StudySignForVO>> GetStudySignFor(string studyId, string key, string nodeid)
        {
            // Only StudyId goes on the BO; key and nodeid are passed to
            // CustomizedBLL.GetStudySignFor as separate arguments.
            var bo = MappingBaseBO<BaseBO>();
            bo.StudyId = studyId;
            var response = new EntityResponse<StudySignForVO>();
            response.Entity = mSession.CustomizedBLL.GetStudySignFor(bo, key, nodeid);
            return CallbackData(response);
        }
        /// <summary>
        /// 上报
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<EntityResponse<ReportProgressVO>> GetStudySignForRepport([FromBody]StudySignReportRequest request)
        {
            var bo = MappingBaseBO<StudySignBO>(request);
            // DataId and Api are assigned after the body is mapped, so the request's nodeid and
            // the fixed value "Signature" replace whatever the mapping produced for those two
            // fields.
            bo.DataId = request.nodeid;
            bo.Api = "Signature";
            var response = new EntityResponse<ReportProgressVO>();
            response.Entity = mSession.CustomizedBLL.GetStudySignForReport(bo);
            return CallbackData(response);
        }

        /// <summary>
        ///  获取配置
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<ListResponse<KeyValue>> GetStudySignForConfig()
        {
            // This action takes no request parameters: the BO from MappingBaseBO is the only
            // input, and the configuration comes back as a list of KeyValue pairs.
            var bo = MappingBaseBO<BaseBO>();
            var response = new ListResponse<KeyValue>();
            response.List = mSession.CustomizedBLL.GetStudySignForConfig(bo);
            return CallbackData(response);
        }
        #endregion

        #region SP导出PDF

        /// <summary>
        /// 试验报告按钮权限
        /// </summary>
        /// <param name="studyId"></param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<EntityResponse<TrialExportButtonVO>> GetTrialShowButton(string studyId)
        {
            // studyId is the only value set on the BO before CustomizedBLL.TrialShowButton is
            // asked for the TrialExportButtonVO.
            var bo = MappingBaseBO<BaseBO>();
            bo.StudyId = studyId;
            var response = new EntityResponse<TrialExportButtonVO>();
            response.Entity = mSession.CustomizedBLL.TrialShowButton(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// SP文档导出
        /// </summary>
        /// <param name="studyId"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<DownloadResponse> ExportByFlag(string studyId, string param)
        {
            // param is a JSON object sent as a query-string value. When isNullOrEmpty reports it
            // empty, the action throws before any parsing or BLL work.
            var rsp = new DownloadResponse();
            if (param.isNullOrEmpty())
            {
                throw new Exception("未接收到参数");
            }
            var bo = MappingBaseBO<ExportWordBO>();
            // The JSON is read through nodeVal for five fields: navflag, flag, key, fileName and
            // iswatermark. For example, {"flag":"A","fileName":"report.docx","iswatermark":"True"}
            // gives flag "A" and leaves navflag empty.
            var args = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JToken>(param);
            var navflag = args.nodeVal("navflag");
            var flag = args.nodeVal("flag");
            var key = args.nodeVal("key");
            var fileName = args.nodeVal("fileName");
            // Only a value whose lower-cased text is "true" turns the watermark on, so "True" and
            // "TRUE" count while "1" or "yes" do not.
            var iswatermark = args.nodeVal("iswatermark").ToLower() == "true";
            string templateFlag = null;
            // navflag takes priority. flag is checked only when navflag does not pass istrue, and
            // if neither passes, templateFlag stays null and the check below throws.
            if (navflag.istrue())
            {
                templateFlag = navflag;
            }
            else if (flag.istrue())
            {
                templateFlag = flag;
            }

            if (templateFlag.isNullOrEmpty())
            {
                throw new Exception("未接收到flag参数");
            }
            bo.SignForKey = key;
            // TemplateFlag takes the flag chosen above: navflag, else flag.
            bo.TemplateFlag = templateFlag;
            bo.IsWatermark = iswatermark;
            bo.StudyId = studyId;
            // An empty or missing fileName falls back to "默认", so the download name below always
            // has a base.
            bo.FileName = string.IsNullOrEmpty(fileName) ? "默认" : fileName;
            var result = mSession.CustomizedBLL.ExportByFlag(bo);
            // When the BLL returns a file path, the download name keeps the requested base name
            // but takes the generated file's extension. For example, FileName "report.docx" with a
            // FilePath ending in "x.pdf" gives "report.pdf", and the default "默认" becomes
            // "默认.pdf". With a null FilePath, the name is FileName as is.
            rsp.Name = result.FilePath == null ? bo.FileName : System.IO.Path.GetFileNameWithoutExtension(bo.FileName) + System.IO.Path.GetExtension(result.FilePath);
            // The whole file at FilePath is read into the response as bytes, so the file must
            // already exist when CustomizedBLL.ExportByFlag returns.
            rsp.Data = Ixralia.Common.Tools.FileHelper.FileToBytes(result.FilePath);
            return CallbackData(rsp);

        }

        #endregion
        #region 参与试验
        /// <summary>
        /// 参与试验CRC，PI
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<DynamicResponse> PartakeStudyByCRC(string id)
        {
            // No business object is built here: the raw id goes straight to
            // CustomizedBLL.PartakeStudyByCRC, and its result is returned as the dynamic payload.
            var rsp = new DynamicResponse();
            rsp.Dynamic = mSession.CustomizedBLL.PartakeStudyByCRC(id);
            return CallbackData(rsp);
        }
        #endregion

        #region 评审员选择

        /// <summary>
        /// 获取所有评审员
        /// </summary>
        /// <param name="StudyId"></param>
        /// <returns></returns>
        [HttpGet]
        public Model.TO.ApiResult<ListResponse<RefereeUserVO>> GetRefereeUserList(string StudyId)
        {
            // As in GetStudyRefereeEmail, StudyId is overwritten only when the query supplies one.
            var bo = MappingBaseBO<BaseBO>();
            if (!string.IsNullOrEmpty(StudyId))
            {
                bo.StudyId = StudyId;
            }
            var response = new ListResponse<RefereeUserVO>();
            response.List = mSession.CustomizedBLL.GetRefereeUserList(bo);
            return CallbackData(response);
        }

        /// <summary>
        /// 重新随机生成评审员
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<ListResponse<RandomRefereeUserVO>> RandomRefereeUserList([FromBody]GetRandomRefereeUserRequest request)
        {
            // StudyId is carried on the BO while NodeId and Ids are passed alongside it; the
            // request body itself is not mapped onto the BO.
            var bo = MappingBaseBO<BaseBO>();
            bo.StudyId = request.StudyId;
            var response = new ListResponse<RandomRefereeUserVO>();
            response.List = mSession.CustomizedBLL.RandomRefereeUserList(bo, request.NodeId, request.Ids);
            return CallbackData(response);
        }

        /// <summary>
        /// 获取已选择的评审员
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<EntityResponse<SelectedRefereeUserVO>> SelectedRefereeUserList([FromBody]GetSelectedRefereeUserRequest request)
        {
            // Same shape as RandomRefereeUserList but without Ids: the BLL gets the study through
            // the BO and the node as a separate argument.
            var bo = MappingBaseBO<BaseBO>();
            bo.StudyId = request.StudyId;
            var response = new EntityResponse<SelectedRefereeUserVO>();
            response.Entity = mSession.CustomizedBLL.SelectedRefereeUserList(bo, request.NodeId);
            return CallbackData(response);
        }
        #endregion

        #region 药研要求的题目
        /// <summary>
        /// 获取试验业务编号
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public Model.TO.ApiResult<QueryStudyBizNumberResponse> GetStudyBizNumber([FromBody]QueryStudyBizNumberRequest request)
        {
            // The body is mapped onto the BO, and the BLL result is copied into
            // QueryStudyBizNumberResponse with AutoMapping instead of being wrapped. The response
            // therefore carries only what AutoMapping copies from the result.
            var bo = MappingBaseBO<QueryStudyBizNumberBO>(request);
            var response = new QueryStudyBizNumberResponse();
            var result = mSession.CustomizedBLL.GetStudyBizNumber(bo);
            AutoMapping(result, response);
            return CallbackData(response);
        }
        #endregion
    }
}
