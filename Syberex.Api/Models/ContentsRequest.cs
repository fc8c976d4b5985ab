/*
 * Request body for GetMediaContents, carrying app, category and subject filters plus the Count and
 * PageNumber paging values.
 */
using Newtonsoft.Json;
using Torrorex.Shared.Api.Models;

namespace Syberex.Api.Models
{
    public class ContentsRequest : IRequest
    {
        public ContentsRequest()
        {

        }

        public int AppId { get; set; }
        public int CategoryId { get; set; }
        public int SubjectId { get; set; }
        public int Count { get; set; }
        public int PageNumber { get; set; }
    }
}
