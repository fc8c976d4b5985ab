/*
 * Count of new contents. The "errors" JSON field lands in ServerSideException, and any non-empty
 * text makes GetNewContentsCount throw.
 */
using Newtonsoft.Json;

namespace Torrorex.Shared.Api.Models.Responses
{
    public class ContentUpdatesInfResponse
    {
        public ContentUpdatesInfResponse()
        {
        }

        public int Count { get; set; }

        [JsonProperty("errors")]
        public string ServerSideException { get; set; }
    }
}
