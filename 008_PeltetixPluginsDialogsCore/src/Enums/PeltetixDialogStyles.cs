namespace Peltetix.Plugins.Dialogs.Core.Enums
{
    public enum PeltetixDialogStyles
    {
        /// <summary>
        /// Info is the default style for message and notify dialogs.
        /// </summary>
        Info,
        Warning,
        Error,
        Success
    }
}
