/*
 * Exposes ethics-meeting operations as Web API actions. They cover meeting details, participants,
 * the ethics items under review, status, progress reports, voting and sign-in. Most actions turn
 * the request, or null for reads, into a business object through MappingBaseBO. They then add an
 * id, report name or paging info, make one call on mSession.MeetingBLL and wrap the outcome with
 * CallbackData. Paged lists read their total from the PageInfo object after the list call. The
 * keyword-driven progress report first collects study-ethics ids from EthicProgressListBLL and
 * then asks MeetingBLL for the report.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Ixralia.Common;
using Ixralia.Common.Utility;
using Ixralia.Model.BO;
using Ixralia.Model.BO.Util;
using Ixralia.Model.DO;
using Ixralia.Model.DO.Ethic;
using Ixralia.Model.DO.Meeting;
using Ixralia.Model.DO.Ethic.Enum;
using Ixralia.Model.Enum;
using Ixralia.Model.IMPORT;
using Ixralia.Model.QO.Sys;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Ethic;
using Model = Ixralia.Model;
using Ixralia.Model.BO.EntityExt;

namespace Ixralia.Api.Controllers
{
    /// <summary>
    /// 伦理会
    /// </summary>
    public class MeetingController : BaseController
    {
        #region 伦理会基本信息

        /// <summary>
        /// 保存伦理会（创建/修改）
        /// </summary>
        /// <param name="request">参数封装</param>
        /// <returns>返回State为Success表示成功</returns>
        [HttpPost]
        public ApiResult<StringResponse> SaveMeeting([FromBody] MeetingRequest request)
        {

            // The BO starts from the request's base fields. The two nested lists are then copied
            // by hand because each needs a different element type.
            var _param = base.MappingBaseBO<MeetingBO>(request);

            // When UserList is null this block is skipped and the BO keeps whatever the mapping
            // gave it.
            if (request.UserList != null)
            {
                // Only the user id and host flag are carried over to each MeetingUserBO.
                _param.UserList = request.UserList.Select(p => new MeetingUserBO()
                {
                    UserId = p.UserId,
                    IsHost = p.IsHost
                }).ToList();
            }

            // Each ethics entry is copied field by field: review mode, presiding and consultant
            // roles, vote code, and the answer, discussion, report, decision, voting and reporter
            // texts. A field added to the request type must also be added here, or it never
            // reaches the business layer.
            if (request.EthicList != null)
            {
                _param.EthicList = request.EthicList.Select(p => new MeetingEthicBO()
                {
                    EthicId = p.EthicId,
                    Mode = p.Mode,
                    Presiding = p.Presiding,
                    Consultant = p.Consultant,
                    VoteCode = p.VoteCode,
                    Answers = p.Answers,
                    Discuss = p.Discuss,
                    Report = p.Report,
                    ReviewDecisions = p.ReviewDecisions,
                    Voting = p.Voting,
                    ReporterName = p.ReporterName
                }).ToList();
            }



            // The business layer signals failure with a null or empty id. Any other string is
            // returned to the caller as Value.
            string _id = mSession.MeetingBLL.Save(_param);
            if (string.IsNullOrEmpty(_id))
            {
                // Failure is reported with the ModelValidError sub code and an empty
                // StringResponse, not with a thrown exception.
                return CallbackData(SubCode.ModelValidError, "保存失败.", new StringResponse());
            }
            return CallbackData(new StringResponse()
            {
                Value = _id
            });

        }

        /// <summary>
        /// 保存会议组成人员（参与者）
        /// </summary>
        ///<remarks>实际OA业务逻辑是在已有会议的基础上添加参会人员(该接口不会覆盖原会议参会人员信息)</remarks>
        /// <param name="request">参数封装</param>
        /// <returns>返回State为1时表示成功</returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveMeetingUser([FromBody] SaveMeetingUserRequest request)
        {
            // Per the remarks, this adds participants to an existing meeting, so the list sent is
            // the set to add rather than a replacement.
            var _param = base.MappingBaseBO<SaveMeetingUserBO>(request);

            // There is no null guard here, unlike SaveMeeting, so the request must carry a
            // UserList.
            _param.UserList = request.UserList.Select(p => new MeetingUserBO()
            {
                UserId = p.UserId,
                IsHost = p.IsHost
            }).ToList();


            bool _result = mSession.MeetingBLL.SaveUser(_param);
            return CallbackData(_result);
        }

        /// <summary>
        /// 保存会议伦理项目（要审查的伦理项目）
        /// </summary>
        ///<remarks>实际OA业务逻辑是在已有会议的基础上添加新的伦理审查项目(该接口不会覆盖原会议伦理项目信息),通过此部分参数配置可以满足不同审查类型</remarks>
        /// <param name="request">参数封装</param>
        /// <returns>返回State为1时表示成功</returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveMeetingEthic([FromBody] SaveMeetingEthicRequest request)
        {
            var _param = base.MappingBaseBO<SaveMeetingEthicBO>(request);

            if (request.EthicList != null)
            {
                // Entries are converted with AutoMapping rather than a fixed field list as in
                // SaveMeeting, so matching properties are copied by the mapper.
                _param.EthicList = new List<MeetingEthicBO>();

                // The request's entry order is kept in the built list.
                foreach (var _ethic in request.EthicList)
                {
                    var _item = base.AutoMapping<MeetingEthicBO>(_ethic);
                    _param.EthicList.Add(_item);

                }
            }

            // Per the action's remarks, the items are added to the meeting without replacing its
            // current ethics items.
            bool _result = mSession.MeetingBLL.SaveEthic(_param);
            return CallbackData(_result);
        }

        /// <summary>
        /// 获取伦理会议审查项目（伦理项目）
        /// </summary>
        /// <param name="id">伦理会议ID</param>
        /// <returns>返回伦理会议审查项目（伦理项目）信息</returns>
        [HttpGet]
        public ApiResult<EntityResponse<MeetingEthicVO>> GetMeetingEthic(string id)
        {
            // The entity is whatever GetMeetingEthic returns for the id, passed on without checks.
            var _response = new EntityResponse<MeetingEthicVO>();
            _response.Entity = mSession.MeetingBLL.GetMeetingEthic(id); ;
            return CallbackData(_response);
        }

        /// <summary>
        /// 保存 伦理会 状态
        /// </summary>
        /// <param name="request">参数封装</param>
        /// <returns>返回State为1时表示成功</returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveMeetingStatus([FromBody] MeetingStatusRequest request)
        {
            // The status values come straight from the mapped request body; nothing is set here.
            var _param = base.MappingBaseBO<MeetingStatusBO>(request);

            bool _result = mSession.MeetingBLL.SaveStatus(_param);
            return CallbackData(_result);
        }



        /// <summary>
        /// 根据会议ID获取伦理会基本信息
        /// </summary>
        /// <param name="id">伦理会议ID</param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<MeetingVO>> GetMeeting(string id)
        {
            // Passing null maps no request fields, so the BO carries only its base context plus
            // the id set next.
            var _param = base.MappingBaseBO<MeetingBO>(null);

            _param.Id = id;
            // IsCreator is set only on a found meeting, by comparing its CreateUserId with the
            // signed-in user's id. A null entity is returned as it is.
            var _response = new EntityResponse<MeetingVO>();
            // A missing or deleted meeting gives an empty entity.
            _response.Entity = mSession.MeetingBLL.Get(_param);

            //计算是否为会议创建人
            if (_response.Entity != null)
                _response.Entity.IsCreator = _response.Entity.CreateUserId == mContext.Online.UserId;

            return CallbackData(_response);
        }

        /// <summary>
        /// 根据会议ID，获取会议审查进度（伦理审查信息）
        /// </summary>
        /// <param name="id">会议ID    (伦理会议ID)</param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<ReportProgressVO>> GetMeetingReport(string id)
        {
            // Three GET report actions build this same BO and differ only in the ReportApi string,
            // which names the report for GetMeetingReport.
            var _param = base.MappingBaseBO<MeetingBO>(null);
            _param.ReportApi = "EthicMeeting_EthicInfo";
            _param.Id = id;
            var _response = new EntityResponse<ReportProgressVO>();
            _response.Entity = mSession.MeetingBLL.GetMeetingReport(_param);

            return CallbackData(_response);
        }

        /// <summary>
        /// 根据会议ID，获取伦理初审进度
        /// </summary>
        /// <param name="id">会议ID</param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<ReportProgressVO>> GetMeetingReportEthicFast(string id)
        {
            var _param = base.MappingBaseBO<MeetingBO>(null);
            // This is the same call as GetMeetingReport but with the first-review report name.
            _param.ReportApi = "EthicMeeting_EthicFast";
            _param.Id = id;
            var _response = new EntityResponse<ReportProgressVO>();
            _response.Entity = mSession.MeetingBLL.GetMeetingReport(_param);

            return CallbackData(_response);
        }

        /// <summary>
        /// 根据查询条件，获取伦理初审项目进度
        /// </summary>
        /// <param name="request">查询条件对象</param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<EntityResponse<ReportProgressVO>> GetMeetingReportEthicFast([FromBody] ListRequest request)
        {
            // This POST overload shares its name with the GET version. It reports on the
            // study-ethics rows matched by keyword rather than on one meeting.
            var _param = base.MappingBaseBO<StudyEthicListBO>(null);

            // Only the keyword is taken from the request. Page index and size are set to zero
            // rather than copied from it.
            _param.PageInfo = new PageInfo() { Keyword = request.Keyword, PageIndex = 0, PageSize = 0 };
            // The matched rows are reduced to their ids, which are the only thing passed on to the
            // report.
            var studyEthicIds = mSession.EthicProgressListBLL.GetStudyEthicList(_param).Select(p => p.Id).ToList();

            EntityResponse<ReportProgressVO> _response = new EntityResponse<ReportProgressVO>();
            // With no meeting BO here, the id-list overload receives the online context and the
            // report name as separate arguments.
            _response.Entity = mSession.MeetingBLL.GetMeetingReport(studyEthicIds, _param.Online, "EthicMeeting_EthicFast");

            return CallbackData(_response);
        }

        /// <summary>
        /// 根据会议ID，获取会议项目进度（伦理复审普通）
        /// </summary>
        /// <param name="id">会议ID  （伦理会议ID）</param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<ReportProgressVO>> GetMeetingReportEthicMeeting(string id)
        {
            var _param = base.MappingBaseBO<MeetingBO>(null);
            // This is the regular re-review variant; only the report name differs from
            // GetMeetingReport.
            _param.ReportApi = "EthicMeeting_EthicMeeting";
            _param.Id = id;
            var _response = new EntityResponse<ReportProgressVO>();
            _response.Entity = mSession.MeetingBLL.GetMeetingReport(_param);

            return CallbackData(_response);
        }

        /// <summary>
        /// 删除会议
        /// </summary>
        /// <param name="id">会议ID   (伦理会议ID)</param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<CommonResponse> DeleteMeeting(string id)
        {
            // The raw id goes straight to the business layer with no BO, so no online context is
            // passed with it.
            bool _result = mSession.MeetingBLL.Delete(id);
            return CallbackData(_result);
        }

        /// <summary>
        /// 获取伦理会议列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<EthicMeetingVO>> GetEthicList([FromBody] ListRequest request)
        {

            var _param = base.MappingBaseBO<MeetingBO>(null);
            // Only page index and size are copied; the request keyword is not forwarded, unlike in
            // GetMeetingList.
            _param.PageInfo = new PageInfo() { PageIndex = request.PageIndex, PageSize = request.PageSize };

            var _response = new ListResponse<EthicMeetingVO>();
            _response.List = mSession.MeetingBLL.GetEthicList(_param);

            // This action never sets RowCount. Reading it after the list call makes the total
            // whatever the business layer left on this same PageInfo object.
            _response.TotalCount = _param.PageInfo.RowCount;
            return CallbackData(_response);
        }

        /// <summary>
        /// 获取会议投票列表
        /// </summary>
        /// <param name="id">伦理会议ID</param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<EthicMeetingVoteVO>> GetEthicVoteList(string id)
        {

            var _param = base.MappingBaseBO<MeetingBO>(null);
            _param.Id = id;

            var _response = new ListResponse<EthicMeetingVoteVO>();
            _response.List = mSession.MeetingBLL.GetEthicVoteList(_param);

            // There is no paging here, so the total is just the number of vote rows returned; for
            // example, 5 rows give TotalCount 5.
            _response.TotalCount = _response.List.Count;
            return CallbackData(_response);
        }

        /// <summary>
        /// 保存投票结果
        /// </summary>
        /// <param name="request">参数封装</param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveVoteResult([FromBody] MeetingEthicVoteRequest request)
        {
            // This takes the same request and BO type as SaveVoteCode; the two differ only in the
            // business method called.
            var _param = base.MappingBaseBO<MeetingEthicVoteBO>(request);

            bool _result = mSession.MeetingBLL.SaveVoteResult(_param);
            return CallbackData(_result);
        }

        /// <summary>
        /// 保存投票意见
        /// </summary>
        /// <param name="request">参数封装</param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> SaveVoteCode([FromBody] MeetingEthicVoteRequest request)
        {
            // Shares its input shape with SaveVoteResult; here the vote code is what gets saved,
            // through SaveVoteCode.
            var _param = base.MappingBaseBO<MeetingEthicVoteBO>(request);

            bool _result = mSession.MeetingBLL.SaveVoteCode(_param);
            return CallbackData(_result);
        }

        /// <summary>
        /// 获取投票概要
        /// </summary>
        /// <param name="meetingId"></param>
        /// <param name="ethicId"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<EntityResponse<VoteSummaryVO>> GetVoteSummary(string meetingId, string ethicId)
        {
            EntityResponse<VoteSummaryVO> _response = new EntityResponse<VoteSummaryVO>();
            // Neither id is checked here; both go straight to the business layer.
            _response.Entity = mSession.MeetingBLL.GetVoteSummary(meetingId, ethicId);
            return CallbackData(_response);
        }

        /// <summary>
        /// 获取投票结果统计
        /// </summary>
        /// <param name="meetingId"></param>
        /// <param name="ethicId"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<MeetingVoteStatisticsVO>> GetVoteStatistics(string meetingId, string ethicId)
        {
            EntityResponse<MeetingVoteStatisticsVO> _response = new EntityResponse<MeetingVoteStatisticsVO>();
            _response.Entity = mSession.MeetingBLL.GetVoteStatistics(meetingId, ethicId);
            return CallbackData(_response);
        }

        /// <summary>
        /// 获取会议投票意见
        /// </summary>
        /// <param name="meetingId"></param>
        /// <param name="ethicId"></param>
        /// <returns></returns>
        [HttpGet]
        public ApiResult<EntityResponse<VoteCommentVO>> GetVoteComment(string meetingId, string ethicId)
        {
            // The BO is mapped only to obtain the online user; no other field of it is used.
            var _param = base.MappingBaseBO<BaseBO>(null);

            EntityResponse<VoteCommentVO> _response = new EntityResponse<VoteCommentVO>();
            VoteCommentVO _entity = new VoteCommentVO();
            // The lookup is keyed by the signed-in user as well as the meeting and ethics ids, so
            // the result depends on who is calling.
            _entity.Comment = mSession.MeetingBLL.GetVoteComment(_param.Online.UserId, meetingId, ethicId);
            _response.Entity = _entity;
            return CallbackData(_response);
        }

        /// <summary>
        /// 获取伦理会列表
        /// </summary>
        /// <param name="request">查询条件对象</param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<MeetingVO>> GetMeetingList([FromBody] ListRequest request)
        {
            var _param = base.MappingBaseBO<MeetingBO>(null);
            // Keyword, page index and page size all come from the request. The total is read back
            // from RowCount after the call.
            _param.PageInfo = new PageInfo() { Keyword = request.Keyword, PageIndex = request.PageIndex, PageSize = request.PageSize };

            ListResponse<MeetingVO> _response = new ListResponse<MeetingVO>();
            _response.List = mSession.MeetingBLL.GetList(_param);

            _response.TotalCount = _param.PageInfo.RowCount;
            return CallbackData(_response);
        }

        /// <summary>
        /// 根据伦理会编号和专家编号获取伦理会列表
        /// 只返回绑定至此会议的伦理列表
        /// </summary>
        /// <param name="request">伦理会编号和专家编号获</param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<ListResponse<MeetingVO>> GetMeetingListByUserId([FromBody] MeetingSearchRequest request)
        {
            var _param = base.MappingBaseBO<MeetingSearchBO>(request);
            // A null or empty UserId falls back to the signed-in user, so callers can list their
            // own meetings without sending an id.
            if(string.IsNullOrEmpty(_param.UserId))
            {
                _param.UserId = mContext.Online.UserId;
            }

            ListResponse<MeetingVO> _response = new ListResponse<MeetingVO>();
            _response.List = mSession.MeetingBLL.GetListByUserId(_param);

            // Here PageInfo comes from the mapped request rather than being built in this action.
            _response.TotalCount = _param.PageInfo.RowCount;
            return CallbackData(_response);
        }


        /// <summary>
        /// 会前签到(伦理专员)
        /// </summary>
        /// <param name="request">参数封装</param>
        /// <returns>返回State为Success表示成功</returns>
        [HttpPost]
        public ApiResult<CommonResponse> SigninMeeting([FromBody] SigninMeetingRequest request)
        {

            var _param = base.MappingBaseBO<SigninMeetingBO>(request);

            // Pre-meeting sign-in by the ethics officer. The single-user BO type selects which
            // SigninMeeting overload runs.
            bool _result = mSession.MeetingBLL.SigninMeeting(_param);
            return CallbackData(_result);
        }

        /// <summary>
        /// 会中签到(参与者)
        /// </summary>
        /// <param name="request">参数封装</param>
        /// <returns>返回State为Success表示成功</returns>
        [HttpPost]
        public ApiResult<CommonResponse> SigninMeetingMultiple([FromBody] SigninMeetingMultipleRequest request)
        {

            var _param = base.MappingBaseBO<SigninMeetingMultipleBO>(request);

            // Same method name as above, but the multiple-participant BO type selects a different
            // SigninMeeting overload at compile time.
            bool _result = mSession.MeetingBLL.SigninMeeting(_param);
            return CallbackData(_result);
        }
        #endregion

    }
}
