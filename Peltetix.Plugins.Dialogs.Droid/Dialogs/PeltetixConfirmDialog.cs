/*
 * Shows a two-button confirmation. NewInstance packs the title, the message, both button labels
 * and the request key into the fragment arguments. OnCreateDialog later wraps a custom inflated
 * layout, filled from those arguments, in an AlertDialog. The positive and negative buttons are
 * wired through the base class helpers, so a click publishes that action with the request key and
 * closes the dialog.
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
    public class PeltetixConfirmDialog : PeltetixDialog
    {
        public PeltetixConfirmDialog()
        {
        }

        /// <summary>
        /// The texts travel in the arguments bundle rather than in fields because the fragment
        /// reads them back only when its view is built.
        /// </summary>
        public static PeltetixConfirmDialog NewInstance(string title, string message, string possitiveButtonName, string nagativeButtonName, string requestKey)
        {
            var fragment = new PeltetixConfirmDialog();
            var arguments = new Bundle();
            arguments.PutString(TitleKey, title);
            arguments.PutString(MessageKey, message);
            arguments.PutString(PositiveButtonKey, possitiveButtonName);
            arguments.PutString(NagativeButtonKey, nagativeButtonName);
            arguments.PutString(RequestKey, requestKey);
            fragment.Arguments = arguments;
            return fragment;
        }
        public override void OnResume()
        {
            base.OnResume();
            if (IsCancelled)
            {
                Dismiss();
            }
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
            // The layout is inflated without a parent because the AlertDialog builder supplies the
            // container. It must contain the title id, the content id and both button ids.
            View group = inflater.Inflate(Resource.Layout.view_dialog_confirm, null);
            group.FindViewById<TextView>(Resource.Id.txt_title).Text = Arguments.GetString(TitleKey);
            group.FindViewById<TextView>(Resource.Id.txt_content).Text = Arguments.GetString(MessageKey);
            FindAndSetPositiveButton(group, Arguments.GetString(PositiveButtonKey));
            FindAndSetNegativeButton(group, Arguments.GetString(NagativeButtonKey));

            return group;
        }
    }
}
