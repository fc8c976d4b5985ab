/*
 * Paging request for contents. The constructor takes subjectId before count and pageNumber, unlike
 * the FetchContents parameter order, so arguments must be passed in this constructor's positions.
 */
namespace Torrorex.Shared.Api.Models
{
    public class ContentsRequest : IRequest
    {
        public ContentsRequest(int appId, int categoryId, int subjectId, int count, int pageNumber)
        {
            AppId = appId;
            CategoryId = categoryId;
            SubjectId = subjectId;
            Count = count;
            PageNumber = pageNumber;
        }

        public int AppId { get; set; }
        public int CategoryId { get; set; }
        public int SubjectId { get; set; }
        public int Count { get; set; }
        public int PageNumber { get; set; }
    }
}
