/*
 * Hands work to another installed app through intents: Telegram opens a channel or shares plain
 * text, and Bazaar opens this app's page to rate it. Each method first checks that the target
 * package is installed; if it is not, the method starts nothing and returns false. Otherwise it
 * binds the intent to that package, so no other app can take it, and returns true once the
 * activity is started. The NewTask flag is set because the activity is started from the
 * application context, not from an activity.
 */
using Android.App;
using Android.Content;
using Peltetix.Cross.Core.Tasks.Contracts;
using Peltetix.Cross.Droid.Helpers;

namespace Peltetix.Cross.Droid.Tasks
{
    /// <summary>Opens a channel in the Telegram app, or shares a text through it, when it is installed.</summary>
    public class PeltetixDroidTelegramTasks : IPeltetixTelegramTasks
    {
        private const string TelegramPackage = "org.telegram.messenger";

        public bool ShowChannel(string channelName)
        {
            if (!IntentHelper.IsAppAvailable(Application.Context, TelegramPackage))
                return false;
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("tg://resolve?domain=" + channelName));
            intent.SetPackage(TelegramPackage).SetFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
            return true;
        }

        public bool SendMessage(string message)
        {
            if (!IntentHelper.IsAppAvailable(Application.Context, TelegramPackage))
                return false;
            // A plain-text send intent, with the message as its extra text.
            var intent = new Intent(Intent.ActionSend).SetType("text/plain").PutExtra(Intent.ExtraText, message);
            intent.SetPackage(TelegramPackage).SetFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
            return true;
        }
    }

    /// <summary>Opens the app's page in the Bazaar store to rate it, when the store is installed.</summary>
    public class BrimelorDroidRateUsTask : IBrimelorRateUsTask
    {
        private const string BazaarPackage = "com.farsitel.bazaar";

        public bool RateUs(string where)
        {
            if (!IntentHelper.IsAppAvailable(Application.Context, BazaarPackage))
                return false;
            // Asks for the details page of this app's own package name, read from the application
            // context.
            var intent = new Intent(Intent.ActionEdit, Android.Net.Uri.Parse("bazaar://details?id=" + Application.Context.PackageName));
            intent.SetPackage(BazaarPackage).SetFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
            return true;
        }
    }
}
