/*
 * Response carrying a single integer Count, without the error field ContentsResponse has.
 */
namespace Torrorex.Shared.Api.Models.Responses
{
    public class ContentsCountResponse
    {
        public ContentsCountResponse()
        {
            
        }

        public int Count { get; set; }
    }
}
