/*
 * Declares a Web API controller with no actions. It derives from ApiController rather than
 * BaseController.
 */
using System.Net.Http;
using System.Web.Http;
using Ixralia.Model.BO;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;
using Ixralia.Model.VO;
using Ixralia.Model.VO.Quality;

namespace Ixralia.Api.Controllers
{
    public class QualityMonitorController : ApiController
    {

    }
}
