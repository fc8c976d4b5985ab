/*
 * Shows a notice with a title, a message and one action button. NewInstance stores the texts, the
 * request key and the style name in the fragment arguments, and OnCreateDialog inflates the notify
 * layout and fills it from them. The single button is wired through the neutral helper, so tapping
 * it publishes the Nuteral action with the request key and dismisses the dialog.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Peltetix.Plugins.Dialogs.Droid.Dialogs.Abstracts;
using Peltetix.Plugins.Dialogs.Droid.Messages;
using MvvmCross;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using IDialogInterface = Android.Content.IDialogInterface;
using Object = Java.Lang.Object;
using Fragment = Android.Support.V4.App.Fragment;

namespace Peltetix.Plugins.Dialogs.Droid.Dialogs
{
    public class PeltetixMessageDialog : PeltetixDialog
    {
        /// <summary>
        /// These hide the base class keys but hold the same strings, so both sets of keys refer to
        /// the same bundle entries.
        /// </summary>
        private const string TitleKey = "Title";
        private const string MessageKey = "Message";
        private const string ActionTextKey = "ActoinText";
        private const string StyleKey = "Style";
        private const string NagativeNuteralKey = "Nuteral";

        public PeltetixMessageDialog()
        {
            
        }

        public static PeltetixMessageDialog NewInstance(string title, string message, string requestKey, string actionText, Core.Enums.PeltetixDialogStyles style)
        {
            var fragment = new PeltetixMessageDialog();
            var arguments = new Bundle();
            arguments.PutString(TitleKey, title);
            arguments.PutString(MessageKey, message);
            arguments.PutString(ActionTextKey, actionText);
            arguments.PutString(RequestKey, requestKey);
            // The style is stored as the enum member's name string rather than its numeric value.
            arguments.PutString(StyleKey, style.ToString());
            fragment.Arguments = arguments;
            return fragment;
        }
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var builder = new AlertDialog.Builder(Activity);
            builder.SetView(CreateCustomView());
            return builder.Create();
        }

        private View CreateCustomView()
        {
            LayoutInflater inflater = LayoutInflater.From(Context);
            View group = inflater.Inflate(Resource.Layout.view_dialog_notify, null);
            group.FindViewById<TextView>(Resource.Id.txt_title).Text = Arguments.GetString(TitleKey);
            group.FindViewById<TextView>(Resource.Id.txt_content).Text = Arguments.GetString(MessageKey);
            // The action text labels the only button, and no positive or negative button is wired
            // in this dialog.
            FindAndSetNuteralButton(group, Arguments.GetString(ActionTextKey));
            return group;
        }
    }
}
