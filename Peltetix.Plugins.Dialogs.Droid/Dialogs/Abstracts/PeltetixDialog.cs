/*
 * Base class for the plugin's Android dialog fragments. Subclasses put their texts and a request
 * key in the fragment arguments, and this class reads the key in OnCreate and reports the user's
 * choice through the MvvmCross messenger. Each button handler publishes a
 * DroidDialogFragmentResultMessage with the key, the chosen action and, for the positive button,
 * any typed input, then dismisses the fragment. Cancelling publishes the dismiss action instead.
 * Subclasses wire their buttons by calling the FindAndSet helpers on their inflated view, so each
 * layout must contain the matching button ids.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Peltetix.Plugins.Dialogs.Droid.Messages;
using MvvmCross;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Plugins.Messenger;
using Object = Java.Lang.Object;

namespace Peltetix.Plugins.Dialogs.Droid.Dialogs.Abstracts
{
    public abstract class PeltetixDialog : AppCompatDialogFragment
    {
        /// <summary>
        /// Bundle keys shared by every subclass's NewInstance and view-building code, so the writer
        /// and the reader of each entry agree.
        /// </summary>
        protected const string TitleKey = "Title";
        protected const string MessageKey = "Message";
        protected const string PositiveButtonKey = "Positive";
        protected const string NagativeButtonKey = "Nagative";
        protected const string RequestKey = "RequestKey";


        protected Button PositiveButton;
        protected Button NegativeButton;
        protected Button NuteralButton;
        
        protected string RequestToken { get; set; }

        /// <summary>
        /// Resolved from the MvvmCross container on each access rather than held in a field.
        /// </summary>
        protected IMvxMessenger Messenger => Mvx.Resolve<IMvxMessenger>();

        public bool IsCancelled { get; set; }

        public EditText InputTextView { get; set; }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Back presses and touches outside the dialog no longer cancel it.
            Cancelable = false;
            // Arguments must already be set, as every NewInstance here does. The token goes into
            // each result message so the requester can match replies to requests.
            RequestToken = Arguments.GetString(RequestKey);
        }

        public override void OnResume()
        {
            base.OnResume();
            // A dialog flagged as cancelled while it was not in the foreground closes on its next
            // resume, without publishing a result.
            if (IsCancelled)
            {
                Dismiss();
            }
        }
        protected virtual void OnPositiveButtonClicked(object sender, EventArgs e)
        {
            PublishDialogFragmentResultMessage(Core.Enums.DialogActions.Positive, InputTextView?.Text);
            Dismiss();
        }

        protected void OnNegativeButtonClicked(object sender, EventArgs e)
        {
            PublishDialogFragmentResultMessage(Core.Enums.DialogActions.Negative, null);
            Dismiss();
        }

        protected void OnNuteralButtonClicked(object sender, EventArgs e)
        {
            PublishDialogFragmentResultMessage(Core.Enums.DialogActions.Nuteral, null);
            Dismiss();
        }

        protected void PublishDialogFragmentResultMessage(Core.Enums.DialogActions action, string userInput)
        {
            var message = new DroidDialogFragmentResultMessage(this) {RequestKey = RequestToken, UserAction = action};
            // Blank input, such as three spaces, leaves UserInput null, so receivers see no input
            // instead of whitespace.
            if (!string.IsNullOrWhiteSpace(userInput))
                message.UserInput = userInput;

            Messenger.Publish(message);
        }

        protected void FindAndSetPositiveButton(View group, string label)
        {
            PositiveButton = group.FindViewById<Button>(Resource.Id.btn_positive);
            // Each call adds one more handler, so wiring the same button twice would publish two
            // messages per click.
            PositiveButton.Click += OnPositiveButtonClicked;
            PositiveButton.Text = label;
        }

        protected void FindAndSetNegativeButton(View group, string label)
        {
            NegativeButton = group.FindViewById<Button>(Resource.Id.btn_negative);
            NegativeButton.Click += OnNegativeButtonClicked;
            NegativeButton.Text = label;
        }
        
        protected void FindAndSetNuteralButton(View group, string label)
        {
            NegativeButton = group.FindViewById<Button>(Resource.Id.btn_nuteral);
            NegativeButton.Click += OnNuteralButtonClicked;
            NegativeButton.Text = label;
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            // Cancelling already closes the dialog, so only the dismiss action is published here.
            PublishDialogFragmentResultMessage(Core.Enums.DialogActions.dismiss, null);
        }
    }
}
