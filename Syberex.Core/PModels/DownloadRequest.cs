/*
 * Copies the fields of a media content item into a download request when it is created, so later
 * changes to the wrapper do not touch the request.
 */
namespace Syberex.Core.PModels
{
    using global::Torrorex.Cross.Core.PModels;
    using global::Torrorex.DataAccess.Models;

    public enum DownloadType
    {
        Audio
    }

    public class DownloadRequest
    {
        public DownloadRequest(ContentWrapper<MediaContent> contentWrapper, DownloadType type)
        {
            // Both the wrapper and its Content must be non-null, or a NullReferenceException is
            // thrown here.
            var content = contentWrapper.Content;
            Title = content.Title;
            Description = content.Description;
            // MadahId takes the parent's id, while MadahiId below takes the content's own id.
            MadahId = content.ParentId;
            Url = content.Url;
            MadahiId = content.Id;
            Duration = content.Duration;
            // Prefers the content's MadahName and falls back to the parent's Name; the result is
            // null if both are missing or Parent is null.
            MadahName = content.MadahName ?? content.Parent?.Name;
            Type = type;
        }

        public string Title { get; set; }
        public string Description { get; set; }
        public int MadahId { get; set; }
        public string Url { get; set; }
        public int MadahiId { get; set; }
        public string Duration { get; set; }
        public string MadahName { get; set; }
        public DownloadType Type { get; }
    }
}
