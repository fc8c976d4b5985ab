/*
 * Which action closed a dialog, as SelectedAction or ButtonType reports it.
 */
namespace Peltetix.Plugins.Dialogs.Core.Enums
{
    public enum DialogActions
    {
        Positive,
        Negative,
        Nuteral,
        ListItemSelection,
        dismiss
    }
}
