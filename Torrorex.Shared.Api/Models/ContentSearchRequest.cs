/*
 * Paged search request for an app and category. SearchQuery is serialized as "Text" and
 * RequestToken as "Token", the same JSON name ContentSearchResult reads back.
 */
using Newtonsoft.Json;

namespace Torrorex.Shared.Api.Models
{
    public class ContentSearchRequest
    {
        public ContentSearchRequest()
        {
            
        }

        [JsonProperty("Text")]
        public string SearchQuery { get; set; }

        [JsonProperty("Token")]
        public string RequestToken { get; set; }

        public int CategoryId { get; set; }
        public int AppId { get; set; }
        public int Count { get; set; }
        public int PageNumber { get; set; }
    }
}
