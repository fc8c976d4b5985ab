/*
 * Abstract base that platform services derive from to implement IPeltetixDialogService. It stores
 * ContextLayout as a plain auto-property and declares each dialog method abstract. The
 * optional-parameter defaults on ShowMessageDialog and ShowSnackBar repeat those on the interface.
 * C# takes a default from the static type a call is made through, so if the two drift apart, the
 * same call gives different arguments through a base reference and through an interface reference.
 */
using System;
using System.Threading.Tasks;
using Peltetix.Plugins.Dialogs.Core.Configs;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Peltetix.Plugins.Dialogs.Core.Enums;
using Peltetix.Plugins.Dialogs.Core.Responses;

namespace Peltetix.Plugins.Dialogs.Core.Impls
{
    /// <summary>
    /// Adds nothing to IPeltetixDialogService; each platform subclass supplies every member.
    /// </summary>
    public abstract class PeltetixDialogServiceBase : IPeltetixDialogService
    {
        /// <summary>
        /// Implemented here rather than left abstract, so every subclass shares this storage and
        /// need not declare it.
        /// </summary>
        public DialogContextLayout ContextLayout { get; set; }

        public abstract Task<PeltetixDialogResponse> ShowConfirmDialog(string title, string message, ConfirmConfig config);

        public abstract void ShowToast(string message, ToastLenght lenght, PeltetixDialogStyles style);

        public abstract void ShowSnackBar(string message, ToastLenght lenght, PeltetixDialogStyles style = PeltetixDialogStyles.Info);

        public abstract Task ShowMessageDialog(string title, string message, string positiveActionText = "تایید",
            PeltetixDialogStyles style = PeltetixDialogStyles.Info);

        public abstract Task<PeltetixDialogResponse> ShowPromptDialog(string message, PromptConfig config);

        public abstract Task<PeltetixDialogResponse> ShowProgressDialog(ProgressConfig config,Progress<int> progress);

        public abstract Task<PeltetixDialogResponse> ShowListPreferenceDialog(string title, string message, string[] list, int selectedItemPosition,
            ListPrefConfig config);
    }
}
