/*
 * Response holding a single integer Score returned for an add-score call.
 */
namespace Torrorex.Shared.Api.Models.Responses
{
    public class AddScoreResponse
    {
        public AddScoreResponse()
        {
        }

        public int Score { get; set; }
    }
}
