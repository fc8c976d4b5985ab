/*
 * Shows a progress bar with a title and two buttons, and lets the caller push progress updates
 * into it. NewInstance stores the texts and the request key in the arguments. OnCreateDialog
 * inflates the progress layout, keeps the content text and the bar in fields, and wires both
 * buttons through the base helpers. UpdateProgressValue writes to those fields, so it works only
 * after the dialog view has been created. GetRequestKey lets a caller tell which pending request
 * this dialog belongs to.
 */
using System;
using Android.App;
using Android.Content;
using Android.Database;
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
    public class PeltetixProgressDialog : PeltetixDialog
    {
        private ProgressBar _progressBar;
        /// <summary>
        /// Static, so all instances share it, and each NewInstance call overwrites it.
        /// GetRequestKey reads this instance's own key from its arguments instead.
        /// </summary>
        private static string _requestKey;
        private TextView _contentTextView;
        private const string MessageKey = "Message";
        private const string TitleKey = "Title";

        public PeltetixProgressDialog()
        {

        }
        public static PeltetixProgressDialog NewInstance(string title, string message, string possitiveButtonName, string nagativeButtonName, string requestKey)
        {
            _requestKey = requestKey;
            var fragment = new PeltetixProgressDialog();
            var arguments = new Bundle();
            arguments.PutString(TitleKey, title);
            arguments.PutString(MessageKey, message);
            arguments.PutString(RequestKey, requestKey);
            arguments.PutString(PositiveButtonKey, possitiveButtonName);
            arguments.PutString(NagativeButtonKey, nagativeButtonName);
            fragment.Arguments = arguments;
            return fragment;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var builder = new AlertDialog.Builder(Activity);
            builder.SetView(CreateCustomView());
            return builder.Create();
        }

        /// <summary>
        /// Sets the label and the bar together. For example, a value of 40 shows "%40" and moves
        /// the bar to 40 of its maximum. As with any Android view, call it on the UI thread.
        /// </summary>
        public void UpdateProgressValue(int newValue)
        {
            _contentTextView.Text = string.Format("%{0}", newValue);
                _progressBar.Progress = newValue;
            
        }

        public string GetRequestKey()
        {
            return Arguments.GetString(RequestKey);
        }


        private View CreateCustomView()
        {
            LayoutInflater inflater = LayoutInflater.From(Context);
            View group = inflater.Inflate(Resource.Layout.view_dialog_progress, null);
            group.FindViewById<TextView>(Resource.Id.txt_title).Text = Arguments.GetString(TitleKey);
            // These views are kept in fields so UpdateProgressValue can reach them after the
            // dialog is shown.
            _contentTextView = group.FindViewById<TextView>(Resource.Id.txt_content);
            _progressBar = group.FindViewById<ProgressBar>(Resource.Id.progress);
            FindAndSetNegativeButton(group, Arguments.GetString(NagativeButtonKey));
            // The layout has no input field, so a positive click publishes its action with no user
            // input.
            FindAndSetPositiveButton(group, Arguments.GetString(PositiveButtonKey));
            return group;
        }
    }
}
