/*
 * One subject entry, an id with its title, listed in SubjectsResponse.
 */
using Newtonsoft.Json;

namespace Syberex.Api.Models
{
    public class Subject
    {
        public Subject()
        {

        }
        public int Id { get; set; }
        public string Title { get; set; }
    }
}
