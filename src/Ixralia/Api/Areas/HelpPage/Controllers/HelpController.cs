using System.Linq;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Mvc;

namespace Ixralia.Api.Areas.HelpPage.Controllers
{
    /// <summary>
    /// The API help pages: the list of actions and one page per action.
    /// </summary>
    public class HelpController : Controller
    {
        /// <summary>
        /// Lists every action the API explorer knows, grouped by controller.
        /// </summary>
        public ActionResult Index()
        {
            return View(GlobalConfiguration.Configuration.Services.GetApiExplorer().ApiDescriptions);
        }

        /// <summary>
        /// Shows one action, found by its friendly id (see <see cref="ApiDescriptionExtensions.GetFriendlyId"/>).
        /// </summary>
        public ActionResult Api(string apiId)
        {
            ApiDescription description = GlobalConfiguration.Configuration.Services.GetApiExplorer().ApiDescriptions
                .FirstOrDefault(d => d.GetFriendlyId() == apiId);
            if (description == null)
            {
                return HttpNotFound("No API with the id " + apiId);
            }
            return View(description);
        }
    }
}
