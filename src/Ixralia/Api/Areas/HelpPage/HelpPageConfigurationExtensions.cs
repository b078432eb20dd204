using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Http.Description;

namespace Ixralia.Api.Areas.HelpPage
{
    /// <summary>
    /// Settings of the help pages, kept in the <see cref="HttpConfiguration"/>.
    /// </summary>
    public static class HelpPageConfigurationExtensions
    {
        private const string SamplesKey = "Ixralia.Api.Areas.HelpPage.MediaTypeSamples";

        /// <summary>
        /// Replaces the <see cref="IDocumentationProvider"/> service with <paramref name="provider"/>.
        /// </summary>
        public static void SetDocumentationProvider(this HttpConfiguration config, IDocumentationProvider provider)
        {
            config.Services.Replace(typeof(IDocumentationProvider), provider);
        }

        /// <summary>
        /// Registers a sample shown for every action under the given media type.
        /// </summary>
        public static void SetSampleForMediaType(this HttpConfiguration config, object sample, MediaTypeHeaderValue mediaType)
        {
            config.GetSamplesForMediaTypes()[mediaType.MediaType] = sample;
        }

        /// <summary>
        /// Gets the registered samples, keyed by media type (e.g. "application/bson").
        /// </summary>
        /// <returns>The samples; empty when none was registered.</returns>
        public static IDictionary<string, object> GetSamplesForMediaTypes(this HttpConfiguration config)
        {
            return (IDictionary<string, object>)config.Properties.GetOrAdd(SamplesKey, k => new Dictionary<string, object>());
        }
    }
}
