/*
 * Shows Android dialogs, toasts and snackbars, and returns tasks for dialogs that finish when the
 * user responds. Each dialog call makes a TaskCompletionSource, files it in _requests under a new
 * GUID string, and shows the fragment with that same string as its tag. The constructor's
 * messenger subscription completes the matching task when a DroidDialogFragmentResultMessage
 * carrying that key arrives, and then removes the entry. A progress dialog can also be closed from
 * code through CancelTcs, which completes it with a dismiss result. Only the last snackbar is
 * tracked, so showing a new one dismisses the old one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.Design.Widget;
using Android.Widget;
using Peltetix.Plugins.Dialogs.Core.Configs;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Peltetix.Plugins.Dialogs.Core.Enums;
using Peltetix.Plugins.Dialogs.Core.Responses;
using Peltetix.Plugins.Dialogs.Droid.Dialogs;
using Peltetix.Plugins.Dialogs.Droid.Dialogs.Abstracts;
using Peltetix.Plugins.Dialogs.Droid.Messages;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Text;
using MvvmCross.Platform.Droid.Platform;

namespace Peltetix.Plugins.Dialogs.Droid.Impls
{
    public class PeltetixDroidDialogService : IPeltetixDialogService
    {
        public  PeltetixDroidDialogService()
        {
            // Messenger is resolved from Mvx here, so IMvxMessenger must be registered before this
            // service is built. The returned token is kept in _token for the lifetime of the
            // service.
            _token = Messenger.Subscribe<DroidDialogFragmentResultMessage>( m =>
            {
                // Messages whose key is not pending are ignored, for example a key that CancelTcs
                // has already removed.
                var hasValue = _requests.TryGetValue(m.RequestKey, out var requestedTcs);
                if (!hasValue)
                    return;
                // The entry is removed before the task is completed, so a repeated message with
                // the same key finds nothing and returns.
                _requests.Remove(m.RequestKey);
                if (requestedTcs.Task.IsCanceled)
                {
                    return;
                }
                requestedTcs.SetResult(new PeltetixDialogResponse
                {
                    SelectedAction = m.UserAction,
                    Input = m.UserInput
                });
            });
        }

        public DialogContextLayout ContextLayout { get; set; }

        /// <summary>
        /// Resolved again on every access, so two reads in one method can see different activities.
        /// A null activity passes through the cast.
        /// </summary>
        private AppCompatActivity CurrentTopActivity => (AppCompatActivity)Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        private MvxSubscriptionToken _token;

        private IMvxMessenger Messenger => Mvx.Resolve<IMvxMessenger>();

        /// <summary>
        /// Pending dialog tasks, keyed by the GUID string that is also the fragment's tag. An entry
        /// lives from the Show call until a result message or CancelTcs removes it.
        /// </summary>
        private Dictionary<string, TaskCompletionSource<PeltetixDialogResponse>> _requests =
            new Dictionary<string, TaskCompletionSource<PeltetixDialogResponse>>();

        public Task<PeltetixDialogResponse> ShowListPreferenceDialog(string title, string message, string[] list, int selectedItemPosition, ListPrefConfig config)
        {
            var tcs = new TaskCompletionSource<PeltetixDialogResponse>();
            var requestKey = Guid.NewGuid().ToString();
            // The entry is added before the dialog is shown, so a result message sent by the
            // fragment always finds its task.
            _requests.Add(requestKey, tcs);
            var dialog = ListPreferenceDialog.NewInstance(title, list, selectedItemPosition, config.NegativeText, requestKey);
            if (CurrentTopActivity == null)
                throw new NullReferenceException(nameof(CurrentTopActivity));
            // Using requestKey as the fragment tag is what lets TryGetDialogByTag find this dialog
            // again later.
            dialog.Show(CurrentTopActivity.SupportFragmentManager, requestKey);
            tcs.Task.ConfigureAwait(false);
            return tcs.Task;
        }

        public Task<PeltetixDialogResponse> ShowConfirmDialog(string title, string message, ConfirmConfig config)
        {
            var tcs = new TaskCompletionSource<PeltetixDialogResponse>();
            var requestKey = Guid.NewGuid().ToString();
            _requests.Add(requestKey, tcs);
            var dialog = PeltetixConfirmDialog.NewInstance(title, message, config.PositiveText, config.NegativeText, requestKey);
            if (CurrentTopActivity == null)
                throw new NullReferenceException(nameof(CurrentTopActivity));
            dialog.Show(CurrentTopActivity.SupportFragmentManager, requestKey);
            tcs.Task.ConfigureAwait(false);
            return tcs.Task;
        }

        /// <summary>
        /// ToastLenght.Long maps to ToastLength.Long, and any other value maps to Short. The toast
        /// uses the application context, so it does not need a top activity.
        /// </summary>
        public void ShowToast(string message, ToastLenght lenght, PeltetixDialogStyles style)
        {
            var toast = Toast.MakeText(Android.App.Application.Context, message, lenght == ToastLenght.Long ? ToastLength.Long : ToastLength.Short);
            // Any style without a case here keeps the toast's default background.
            switch (style)
            {
                case PeltetixDialogStyles.Error:
                    toast.View.Background = new ColorDrawable(Color.Red);
                    break;
                case PeltetixDialogStyles.Success:
                    toast.View.Background = new ColorDrawable(Color.DarkGreen);
                    break;
                case PeltetixDialogStyles.Warning:
                    toast.View.Background = new ColorDrawable(Color.OrangeRed);
                    break;
                case PeltetixDialogStyles.Info:
                    toast.View.Background = new ColorDrawable(Color.DarkGray);
                    break;
            }

            toast.Show();
        }
        
        private WeakReference<Snackbar> _currentSnackbar;
        
        /// <summary>
        /// Any snackbar still alive is dismissed first, even if no new one can be shown because
        /// there is no top activity.
        /// </summary>
        public void ShowSnackBar(string message, ToastLenght lenght, PeltetixDialogStyles style)
        {
            if (_currentSnackbar != null && _currentSnackbar.TryGetTarget(out var snackbar))
            {
                snackbar.Dismiss();
            }

            if (CurrentTopActivity == null)
            {
                return;
            }
            // The numeric value of the ToastLenght enum is passed straight through as the Snackbar
            // duration.
            snackbar = Snackbar.Make(CurrentTopActivity.Window.DecorView, message, (int)lenght);
            // Gray is the fallback for any style that has no case below, for example Warning.
            var bkColor = Color.Gray;
            switch (style)
            {
                case PeltetixDialogStyles.Error:
                    bkColor = Color.Red;
                    break;
                case PeltetixDialogStyles.Info:
                    bkColor = Color.DarkGray;
                    break;
                case PeltetixDialogStyles.Success:
                    bkColor = Color.DarkGreen;
                    break;
            }
            snackbar.View.Background = new ColorDrawable(bkColor);

            snackbar.Show();
            // A weak reference keeps this service from holding the snackbar alive. If the snackbar
            // has been collected, later dismiss calls do nothing.
            _currentSnackbar = new WeakReference<Snackbar>(snackbar);
        }

        public void DismissSnackBar()
        {
            if (_currentSnackbar != null && _currentSnackbar.TryGetTarget(out var snackbar))
            {
                snackbar.Dismiss();
            }
            // The reference is cleared even when the target was already gone.
            _currentSnackbar = null;
        }

        public Task<PeltetixDialogResponse> ShowPromptDialog(string message, PromptConfig config)
        {
            var tcs = new TaskCompletionSource<PeltetixDialogResponse>();
            var requestKey = Guid.NewGuid().ToString();
            _requests.Add(requestKey, tcs);
            var dialog = PeltetixPromptDialog.NewInstance(message, config.PositiveText, config.NegativeText, requestKey, config.InputType);
            if (CurrentTopActivity == null)
                throw new NullReferenceException(nameof(CurrentTopActivity));
            dialog.Show(CurrentTopActivity.SupportFragmentManager, requestKey);
            tcs.Task.ConfigureAwait(false);
            return tcs.Task;
        }

        /// <summary>
        /// The task completes with a dismiss result once a reported value leaves the 0–99 range, or
        /// when the fragment sends a result message. For example, Report(42) updates the bar, while
        /// Report(100) or Report(-1) closes the dialog.
        /// </summary>
        public Task<PeltetixDialogResponse> ShowProgressDialog(ProgressConfig config, Progress<int> progress)
        {
            var tcs = new TaskCompletionSource<PeltetixDialogResponse>();
            var requestKey = Guid.NewGuid().ToString();
            _requests.Add(requestKey, tcs);
            var dialog = PeltetixProgressDialog.NewInstance(config.Titile, config.Message, config.PositiveText, config.NegativeText, requestKey);

            // The handler is assigned null first so the lambda can refer to itself and
            // unsubscribe.
            EventHandler<int> handler = null;
            handler = (s, e) =>
            {
                // The lookup returns null once the fragment is gone or the lookup throws. The cast
                // to PeltetixProgressDialog still throws if this tag holds some other
                // PeltetixDialog type.
                var progressDialog = (PeltetixProgressDialog)TryGetDialogByTag(requestKey);
                if (e < 0 || e >= 100)
                {
                    // The handler unsubscribes before ending, so later reports no longer reach
                    // this dialog.
                    progress.ProgressChanged -= handler;
                    CancelTcs(requestKey);
                    progressDialog?.Dismiss();
                    return;
                }
                
                // If the dialog was closed by the user, the handler detaches without touching the
                // task, which the result message has already handled.
                if (progressDialog == null)
                {
                    progress.ProgressChanged -= handler;
                    return;
                }
                progressDialog?.UpdateProgressValue(e);
            };
            // The dialog is shown before the handler is attached, so the first report can already
            // find the fragment by its tag.
            dialog.Show(CurrentTopActivity.SupportFragmentManager, requestKey);
            progress.ProgressChanged += handler;
            return tcs.Task;
        }

        /// <summary>
        /// Returns null when the tag is not found, the fragment is not an PeltetixDialog, or the
        /// lookup throws.
        /// </summary>
        private PeltetixDialog TryGetDialogByTag(string tag)
        {
            try
            {
                return CurrentTopActivity.SupportFragmentManager.FindFragmentByTag(tag) as PeltetixDialog;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// The result is returned as a plain Task, so callers learn only that the dialog finished,
        /// not which action was taken.
        /// </summary>
        public Task ShowMessageDialog(string title, string message, string positiveActionText = "تایید", PeltetixDialogStyles style = PeltetixDialogStyles.Info)
        {
            var tcs = new TaskCompletionSource<PeltetixDialogResponse>();
            var requestKey = Guid.NewGuid().ToString();
            _requests.Add(requestKey, tcs);
            var dialog = PeltetixMessageDialog.NewInstance(title, message, requestKey, positiveActionText, style);
            if (CurrentTopActivity == null)
                throw new NullReferenceException(nameof(CurrentTopActivity));
            dialog.Show(CurrentTopActivity.SupportFragmentManager, requestKey);
            tcs.Task.ConfigureAwait(false);
            return tcs.Task;
        }

        /// <summary>
        /// TrySetResult does not throw if the task has already completed. Removing the entry
        /// afterwards makes a later result message for this key a no-op.
        /// </summary>
        private void CancelTcs(string requestKey)
        {
            if (!_requests.TryGetValue(requestKey, out var requestedTcs))
                return;

            requestedTcs.TrySetResult(new PeltetixDialogPromptResponse
            {
                SelectedAction = DialogActions.dismiss
            });
            _requests.Remove(requestKey);
        }
    }
}
