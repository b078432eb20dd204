/*
 * Configures the Web API help page. Documentation is read from two XML files in the site's bin
 * folder, and the application/bson media type shows a fixed text sample instead of a generated
 * one.
 */
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;

namespace Ixralia.Api.Areas.HelpPage
{
    public static class HelpPageConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.SetDocumentationProvider(new MultiXmlDocumentationProvider(
                HttpContext.Current.Server.MapPath("~/bin/Ixralia.Api.xml"),
                HttpContext.Current.Server.MapPath("~/bin/Ixralia.Model.xml")));

            config.SetSampleForMediaType(
                new TextSample("Binary JSON content. See http://bsonspec.org for details."),
                new MediaTypeHeaderValue("application/bson"));
        }
    }
}
