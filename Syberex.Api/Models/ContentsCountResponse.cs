/*
 * Response of GetMediaContentsCount, whose single value is Count.
 */
using Newtonsoft.Json;

namespace Syberex.Api.Models
{
    public class ContentsCountResponse
    {
        public ContentsCountResponse()
        {

        }
        public int Count { get; set; }
    }
}
