
/*
 * Report of one action, adding optional category, content and subject ids and free-form data to
 * ReportBase.
 */
namespace Torrorex.Shared.Api.Models
{
    public class Action : ReportBase
    {
        public Action()
        {
        }

        public int ActionId { get; set; }

        public int? CategoryId { get; set; }

        public int? ContentId { get; set; }

        public int? SubjectId { get; set; }

        public string Data { get; set; }
    }
}
