/*
 * Public fields holding a list dialog's title, message and negative label.
 */
namespace Peltetix.Plugins.Dialogs.Core.Configs
{
    public class ListPrefConfig
    {
        public string NegativeText;
        public string Title;
        public string Message;
    }
}
