/*
 * Maps Web API calls under api/ with the controller and action named in the path and an optional
 * id, and lets the JSON formatter also answer text/html requests.
 */
using System.Net.Http.Headers;
using System.Web.Http;

namespace Ixralia.Api
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional });
            // JSON out, also for browsers that ask for text/html
            config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));
        }
    }
}
