/*
 * Response holding one integer Result for a mobile-number update call.
 */
namespace Torrorex.Shared.Api.Models.Responses
{
    public class UpdateMobileNumberResponse
    {
        public UpdateMobileNumberResponse()
        {
        }

        public int Result { get; set; }
    }
}
