/*
 * Response of GetSubjects, pairing the subject list with an error code as MediaContentResponse
 * does.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Syberex.Api.Models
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
