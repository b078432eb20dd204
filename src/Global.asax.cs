/*
 * At start, registers areas, then Web API routes, then MVC routes into the shared route table, so
 * the api/ route sits ahead of the MVC route that also matches three-segment paths.
 */
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace Ixralia.Api
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
            GlobalConfiguration.Configure(WebApiConfig.Register);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}
