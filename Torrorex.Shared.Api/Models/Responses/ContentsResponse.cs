/*
 * A page of contents plus ErrorCode. FetchContents treats any nonzero code as failure and
 * otherwise returns Contents.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Torrorex.Shared.Api.Models.Responses
{
    public class ContentsResponse<TContentType>
    {
        public ContentsResponse()
        {
        }

        public long ErrorCode { get; set; }

        public IList<TContentType> Contents { get; set; }
    }
}
