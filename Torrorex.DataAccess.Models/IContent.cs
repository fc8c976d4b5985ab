/*
 * Describes a content item that belongs to a parent group; the base class reads and writes Id and
 * ParentId under the JSON keys "ID" and "CategoryID".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Torrorex.DataAccess.Models
{
    public interface IContent
    {
        /// <summary>
        /// شماره این محتوا
        /// </summary>
        int Id { get; set; }

        IParent Parent { get; set; }

        /// <summary>
        /// شماره سرگروه
        /// </summary>
        int ParentId { get; set; }
    }

    public abstract class Content<T> : IContent
    {
        [JsonProperty("ID")]
        public int Id { get; set; }

        /// <summary>
        /// Only ParentId is serialized, so after deserialization Parent stays null until the caller
        /// assigns it.
        /// </summary>
        [IgnoreDataMember]
        public IParent Parent { get; set; }

        [JsonProperty("CategoryID")]
        public int ParentId { get; set; }
    }
}
