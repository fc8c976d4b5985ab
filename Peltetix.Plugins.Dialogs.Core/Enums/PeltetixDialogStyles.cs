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
        Success,
        /// <summary>
        /// Styles of the app's later dialogs and snack bars: a plain dialog, one with a single OK
        /// button, one with only a decline button, and the notices that the connection was lost and
        /// restored.
        /// </summary>
        Flat,
        OK,
        SingleButton,
        DeclineOnly,
        INTERNET_OFF,
        INTERNET_ON
    }
}
