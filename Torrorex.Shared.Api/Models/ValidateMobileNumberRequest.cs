/*
 * Same three fields as UpdateMobileNumberRequest: user name, password and the mobile number to
 * validate.
 */
using System.Net.NetworkInformation;

namespace Torrorex.Shared.Api.Models
{
    public class ValidateMobileNumberRequest
    {
        public ValidateMobileNumberRequest()
        {
        }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string MobileNumber { get; set; }
    }
}
