/*
 * Request body for GetSubjects, narrowed by app and category but, unlike the content requests, not
 * by subject.
 */
using Newtonsoft.Json;
using Torrorex.Shared.Api.Models;

namespace Syberex.Api.Models
{
    public class SubjectsRequest : IRequest
    {
        public SubjectsRequest()
        {

        }
        public int AppId { get; set; }
        public int CategoryId { get; set; }
    }
}
