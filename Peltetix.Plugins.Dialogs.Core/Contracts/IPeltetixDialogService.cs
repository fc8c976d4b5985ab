/*
 * Contract a platform implements to show dialogs, toasts and snack bars. Confirm, list-choice,
 * prompt and progress dialogs return Task<PeltetixDialogResponse>, so callers await the chosen
 * action and any input. ShowMessageDialog returns a plain Task, and toasts and snack bars return
 * void, so nothing reports back from them. Most dialog kinds take a settings object from Configs.
 * The progress dialog also takes a Progress<int> through which the caller reports values while the
 * dialog is open.
 */
using System;
using System.Threading.Tasks;
using Peltetix.Plugins.Dialogs.Core.Configs;
using Peltetix.Plugins.Dialogs.Core.Enums;
using Peltetix.Plugins.Dialogs.Core.Responses;

namespace Peltetix.Plugins.Dialogs.Core.Contracts
{
    public interface IPeltetixDialogService
    {
        /// <summary>
        /// How the dialogs shown from now on fill the screen.
        /// </summary>
        DialogContextLayout ContextLayout { get; set; }

        Task ShowMessageDialog(string title, string message, string positiveActionText = "تایید",
            PeltetixDialogStyles style = PeltetixDialogStyles.Info);

        Task<PeltetixDialogResponse> ShowConfirmDialog(string title, string message, ConfirmConfig config);

        Task<PeltetixDialogResponse> ShowListPreferenceDialog(string title, string message,string[] list, int selectedItemPosition,
            ListPrefConfig config);

        void ShowToast(string message, ToastLenght lenght,PeltetixDialogStyles style);

        void ShowSnackBar(string message, ToastLenght lenght, PeltetixDialogStyles style = PeltetixDialogStyles.Info);

        Task<PeltetixDialogResponse> ShowPromptDialog(string message, PromptConfig config);

        Task<PeltetixDialogResponse> ShowProgressDialog(ProgressConfig config,Progress<int> progress);
    }
}
