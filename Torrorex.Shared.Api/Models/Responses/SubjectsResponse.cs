/*
 * Subjects for a request alongside a long ErrorCode, the same shape as ContentsResponse but
 * non-generic.
 */
using System.Collections.Generic;
using Torrorex.DataAccess.Models;

namespace Torrorex.Shared.Api.Models.Responses
{
    public class SubjectsResponse
    {
        public SubjectsResponse()
        {
            
        }
        public IEnumerable<Subject> Subjects { get; set; }
        public long ErrorCode { get; set; }
    }
}
