/*
 * Request implementing IRequest that names an app, a category and a subject, all set after
 * construction.
 */
namespace Torrorex.Shared.Api.Models
{
    public class ContentCountRequest : IRequest
    {
        public ContentCountRequest()
        {
            
        }

        public int AppId { get; set; }
        public int CategoryId { get; set; }
        public int SubjectId { get; set; }
    }
}
