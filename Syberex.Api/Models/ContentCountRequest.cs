/*
 * Request body for GetMediaContentsCount, filtering by app, category and subject identifiers.
 */
using Newtonsoft.Json;
using Torrorex.Shared.Api.Models;

namespace Syberex.Api.Models
{
    public class ContentCountRequest : IRequest
    {
        public ContentCountRequest()
        {

        }
        public int AppId { get; set; }
        public int CategoryId { get; set; }
        public int SubjectId { get; set; }
    }
}
