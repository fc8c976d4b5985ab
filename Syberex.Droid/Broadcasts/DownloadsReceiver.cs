/*
 * Handles two system download manager broadcasts. A finished download is handed to DownloadService
 * by starting it with the download id, and a click on a download notification opens the system
 * downloads screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using Syberex.Droid.Services;

namespace Syberex.Droid.Broadcasts
{
    [BroadcastReceiver(Enabled = true, Exported = true, Name = "syberex.droid.broadcasts.DownloadsReceiver")]
    [IntentFilter(new[] { DownloadManager.ActionDownloadComplete, DownloadManager.ActionNotificationClicked })]
    public class DownloadsReceiver : BroadcastReceiver
    {
        public DownloadsReceiver() : base()
        {
        }

        public override void OnReceive(Context context, Intent intent)
        {
            switch (intent.Action)
            {
                case DownloadManager.ActionDownloadComplete:
                    // Falls back to -1 when the broadcast carries no id.
                    var downloadId = intent.GetLongExtra(DownloadManager.ExtraDownloadId, -1);
                    var myIntent = new Intent(context, typeof(DownloadService));
                    // The extra's key is the member name produced by nameof, so DownloadService
                    // must read it under that same string.
                    myIntent.PutExtra(nameof(DownloadService.ExtraCmpletedDownloadReferenceId), downloadId);
                    context.StartService(myIntent);
                    break;
                case DownloadManager.ActionNotificationClicked:
                    Intent pageView = new Intent(DownloadManager.ActionViewDownloads);
                    // NewTask is needed because the activity is started from a receiver context,
                    // not from an activity.
                    pageView.SetFlags(ActivityFlags.NewTask);
                    context.StartActivity(pageView);
                    break;
            }
        }
    }
}
