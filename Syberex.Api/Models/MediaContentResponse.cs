/*
 * Response of GetMediaContents, pairing an error code with the returned media items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Syberex.Api.Models
{
    public class MediaContentResponse
    {
        public MediaContentResponse()
        {

        }
        public long ErrorCode { get; set; }
        public IEnumerable<MediaContent> Contents { get; set; }
    }
}
