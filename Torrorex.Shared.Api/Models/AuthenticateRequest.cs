/*
 * User name and password payload; unlike the content requests, it doesn't implement IRequest.
 */
namespace Torrorex.Shared.Api.Models
{
    public class AuthenticateRequest
    {
        public AuthenticateRequest()
        {
        }
        
        public string UserName { get; set; }
        
        public string Password { get; set; }
    }
}
