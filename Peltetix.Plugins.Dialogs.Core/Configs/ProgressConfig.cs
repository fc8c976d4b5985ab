/*
 * Progress dialog settings: Titile and Message start null, while both button labels default to
 * Persian text.
 */
namespace Peltetix.Plugins.Dialogs.Core.Configs
{
    public class ProgressConfig
    {
        public string Titile { get; set; }
        public string Message { get; set; }
        public string PositiveText { get; set; } = "تایید";
        public string NegativeText { get; set; } = "انصراف";



    }
}
