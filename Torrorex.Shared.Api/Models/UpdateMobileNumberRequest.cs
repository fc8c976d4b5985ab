/*
 * Request carrying user name and password together with a mobile number, all set after
 * construction.
 */
namespace Torrorex.Shared.Api.Models
{
    public class UpdateMobileNumberRequest
    {
        public UpdateMobileNumberRequest()
        {
        }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string MobileNumber { get; set; }
    }
}
