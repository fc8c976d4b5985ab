/*
 * Asks the user for a single typed value. NewInstance stores the message, the button labels, the
 * request key and the name of the requested input type in the arguments, and OnCreateDialog
 * inflates the prompt layout from them. Assigning the edit field to the base InputTextView is what
 * makes a positive click publish the typed text with the result. A negative click publishes no
 * input.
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

    public class PeltetixPromptDialog : PeltetixDialog
    {
        protected const string InputTypeKey = "InputType";
        public PeltetixPromptDialog()
        {

        }

        /// <summary>
        /// No title is taken or shown, so the message is the only text above the field.
        /// </summary>
        public static PeltetixPromptDialog NewInstance(string message, string possitiveButtonName, string nagativeButtonName, string requestKey, Type inputType)
        {
            var fragment = new PeltetixPromptDialog();
            var arguments = new Bundle();
            arguments.PutString(MessageKey, message);
            arguments.PutString(PositiveButtonKey, possitiveButtonName);
            arguments.PutString(NagativeButtonKey, nagativeButtonName);
            arguments.PutString(RequestKey, requestKey);
            // The requested type's name, or null when the caller named none.
            arguments.PutString(InputTypeKey, inputType?.FullName);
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
            // The layout must contain the content id, both button ids and the edit field id, or
            // the lookups below return null.
            View group = inflater.Inflate(Resource.Layout.view_dialog_prompt, null);
            group.FindViewById<TextView>(Resource.Id.txt_content).Text = Arguments.GetString(MessageKey);
            FindAndSetPositiveButton(group, Arguments.GetString(PositiveButtonKey));
            FindAndSetNegativeButton(group, Arguments.GetString(NagativeButtonKey));
            InputTextView = group.FindViewById<EditText>(Resource.Id.etxt_number);
            // A number is typed on the number pad; any other requested type takes text.
            var inputType = Arguments.GetString(InputTypeKey);
            // With no requested type, the field keeps whatever input type the layout defines. For
            // example, typeof(int) selects the number class, while typeof(string) or
            // typeof(double) selects text.
            if (inputType != null)
                InputTextView.InputType = inputType == typeof(int).FullName ? Android.Text.InputTypes.ClassNumber : Android.Text.InputTypes.ClassText;
            return group;
        }
    }
}
