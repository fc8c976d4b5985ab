/*
 * Flattens an AudioTrack into a Bundle of plain values under fixed keys, and rebuilds it on the
 * receiving side; ToBundle and ToAudioTrack must use the same key strings. Only the content's
 * scalar fields cross. The parent object is not sent: it is looked up again by ParentId in
 * AppContext.Parents, and comes back null when that list is null or has no match.
 */
using System.Linq;
using Android.OS;
using Syberex.Core;
using Syberex.Core.PModels;
using Torrorex.Cross.Core.PModels;
using Torrorex.DataAccess.Models;

namespace Syberex.Droid.Helpers
{
    /// <summary>An audio track carried to the media service in an intent, and made again there.</summary>
    public static class AudioTrackBundleExts
    {
        public static Bundle ToBundle(this AudioTrack track)
        {
            var content = track.ContentWrapper.Content;
            var bundle = new Bundle();
            bundle.PutInt("Id", content.Id);
            bundle.PutInt("ParentId", content.ParentId);
            bundle.PutString("Title", content.Title);
            bundle.PutString("Duration", content.Duration);
            bundle.PutString("Description", content.Description);
            bundle.PutString("FileName", content.FileName);
            // Falls back to the parent's name when the content has none, so the rebuilt track
            // still carries a name without the parent lookup.
            bundle.PutString("MadahName", content.MadahName ?? content.Parent?.Name);
            bundle.PutString("ScrimColor", track.ScrimColor);
            bundle.PutBoolean("PlayOnline", track.PlayOnline);
            return bundle;
        }

        public static AudioTrack ToAudioTrack(this Bundle bundle)
        {
            var parentId = bundle.GetInt("ParentId");
            var content = new MediaContent
            {
                Id = bundle.GetInt("Id"),
                ParentId = parentId,
                Parent = AppContext.Parents?.FirstOrDefault(x => x.Id == parentId),
                Title = bundle.GetString("Title"),
                Duration = bundle.GetString("Duration"),
                Description = bundle.GetString("Description"),
                FileName = bundle.GetString("FileName"),
                MadahName = bundle.GetString("MadahName")
            };
            return new AudioTrack(new ContentWrapper<MediaContent>(content))
            {
                ScrimColor = bundle.GetString("ScrimColor"),
                PlayOnline = bundle.GetBoolean("PlayOnline", true)
            };
        }
    }
}
