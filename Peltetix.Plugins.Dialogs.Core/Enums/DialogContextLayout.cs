namespace Peltetix.Plugins.Dialogs.Core.Enums
{
    public enum DialogContextLayout
    {
        /// <summary>
        /// Wrapped to its content, the default.
        /// </summary>
        Wrap,
        FullScreen
    }
}
