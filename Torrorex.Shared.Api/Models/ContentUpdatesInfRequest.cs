/*
 * Request built by GetNewContentsCount, which passes its parentId as the category. In JSON,
 * CategoryId is written as "CategoryID" and DateTime as "Date".
 */
using System;
using Newtonsoft.Json;

namespace Torrorex.Shared.Api.Models
{
    public class ContentUpdatesInfRequest : IRequest
    {
        public ContentUpdatesInfRequest(int appId, int categoryId, DateTime dateTime)
        {
            AppId = appId;
            CategoryId = categoryId;
            DateTime = dateTime;
        }

        public int AppId { get; set; }

        [JsonProperty("CategoryID")]
        public int CategoryId { get; set; }

        [JsonProperty("Date")]
        public DateTime DateTime { get; set; }
    }
}
