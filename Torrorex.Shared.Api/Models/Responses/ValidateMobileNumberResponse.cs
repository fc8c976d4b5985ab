/*
 * Mobile-number validation reply: an integer StatusCode, an activation code string and a sequence
 * of error messages.
 */
using System.Collections.Generic;

namespace Torrorex.Shared.Api.Models.Responses
{
    public class ValidateMobileNumberResponse
    {
        public ValidateMobileNumberResponse()
        {
        }

        public int StatusCode { get; set; }

        public string ActivationCode { get; set; }

        public IEnumerable<string> Errors { get; set; }
    }
}
