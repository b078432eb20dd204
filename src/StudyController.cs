/*
 * Exposes two project actions: reading the FTimeStamp value for a project by studyId, and the
 * start/pause toggle backed by StudyBLL.FlipStudyStatus. Both return their result through
 * CallbackData.
 */
using System.Net.Http;
using System.Web.Http;
using Ixralia.Model.BO;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;
using Ixralia.Model.TO.Request.Progress;
using Ixralia.Model.BO.Report;
using Ixralia.Model.TO.Request.Report;
using Ixralia.Model.VO.Report;
using Ixralia.Model.VO.Study;

namespace Ixralia.Api.Controllers
{
    public class StudyController : BaseController
    {
        #region 主动数据拉取
        [HttpGet]
        public ApiResult<EntityResponse<FTimeStampVO>> GetFTimeStamp(string studyId)
        {
            // The response is created through CreateObject instead of new, unlike the other
            // actions in these controllers.
            EntityResponse<FTimeStampVO> result = CreateObject<EntityResponse<FTimeStampVO>>();
            result.Entity = mSession.StudyBLL.GetFTimeStamp(studyId);
            return CallbackData(result);
        }
        #endregion

        /// <summary>
        /// 项目启动/暂停 功能按钮
        /// </summary>
        /// <param name="study"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResult<CommonResponse> FlipStudyStatus([FromBody]StudyStatusFlipRequest study)
        {
            StudyStatusFlipBO bo = MappingBaseBO<StudyStatusFlipBO>(study);
            // Only the success flag from FlipStudyStatus is returned. The resulting status is not
            // sent back, so a caller has to fetch it again to learn the new state.
            bool result = mSession.StudyBLL.FlipStudyStatus(bo);
            return CallbackData(result);
        }
    }
}
