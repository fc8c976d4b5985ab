/*
 * Authentication response carrying a single integer StatusCode and nothing else.
 */
namespace Torrorex.Shared.Api.Models.Responses
{
    public class AuthenticateResponse
    {
        public AuthenticateResponse()
        {
        }
        
        public int StatusCode { get; set; }
    }
}
