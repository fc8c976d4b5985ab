/*
 * Older dialog contract in which each show method, except ShowMessage, returns a Tuple of a string
 * and a task. Results arrive as PeltetixDialogResponsePre, with ButtonType and UserInput.
 * CancelRequest and UpdateProgressDialog address an open request by a string key rather than by
 * its task.
 */
using System;
using System.Threading.Tasks;
using Peltetix.Plugins.Dialogs.Core.Enums;
using Peltetix.Plugins.Dialogs.Core.ParamObjects;

namespace Peltetix.Plugins.Dialogs.Core.Contracts
{
    public interface IPeltetixDialogServicePre
    {
        Tuple<string, Task> ShowNotifyDialog(string title, string message,
            PeltetixDialogStyles style = PeltetixDialogStyles.Info);

        Tuple<string,Task<PeltetixDialogResponsePre>> ShowConfirmDialog(string title, string message, string posButtonName, string negButtonName);

        void ShowMessage(string message, bool @long, PeltetixMessageColors color);


        Tuple<string, Task<PeltetixDialogResponsePre>> ShowProgressDialog(string message, string title);

        void CancelRequest(string reqKey);

        void UpdateProgressDialog(string requestKey, int progress);

        Tuple<string, Task<PeltetixDialogResponsePre>> ShowNumberDialog(string message, string posButtonName, string negButtonName);

    }
}
