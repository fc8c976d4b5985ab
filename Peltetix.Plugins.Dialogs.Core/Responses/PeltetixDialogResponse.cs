/*
 * Result of a dialog task: the action that closed it plus any entered text.
 */
using Peltetix.Plugins.Dialogs.Core.Enums;

namespace Peltetix.Plugins.Dialogs.Core.Responses
{
    public class PeltetixDialogResponse
    {
        public string Input { get; set; }
        public DialogActions SelectedAction { get; set; }
    }
}
