/*
 * Server time payload; its CurrentDateTime is what the date-time extensions return.
 */
using System;

namespace Torrorex.Shared.Api.Models.Responses
{
    public class CurrentDateTimeResponse
    {
        public CurrentDateTimeResponse()
        {
            
        }

        public DateTime CurrentDateTime { get; set; }
    }
}
