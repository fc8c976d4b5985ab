/*
 * Messenger payload that a dialog publishes when it closes, carrying its request key, the chosen
 * action and any non-blank typed input.
 */
using MvvmCross.Plugins.Messenger;

namespace Peltetix.Plugins.Dialogs.Droid.Messages
{
    public class DroidDialogFragmentResultMessage : MvxMessage
    {
        public DroidDialogFragmentResultMessage(object sender) : base(sender)
        {
        }

        public string UserInput { get; set; }

        public Core.Enums.DialogActions UserAction;
        public string RequestKey;
    }
}
