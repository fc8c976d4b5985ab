/*
 * One media item as delivered inside MediaContentResponse.Contents.
 */
using Newtonsoft.Json;

namespace Syberex.Api.Models
{
    public class MediaContent
    {
        public MediaContent()
        {

        }
        public int Id { get; set; }
        public string Title { get; set; }
        public int CategoryId { get; set; }
        public int SubjectId { get; set; }
        public string Abstract { get; set; }
        /// <summary>
        /// Time stays a plain string and CreationDate a raw long; this model converts neither to a
        /// date type.
        /// </summary>
        public string Time { get; set; }
        public string Path { get; set; }
        public long CreationDate { get; set; }
    }
}
