/*
 * Request implementing IRequest that asks by app and category, without subject or paging.
 */
namespace Torrorex.Shared.Api.Models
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
