/*
 * Carries a read-only URL, fixed at construction, to the view presenter as an MvvmCross
 * presentation hint.
 */
using MvvmCross.Core.ViewModels;

namespace Syberex.Core.ViewModels
{
    public class ShowWebPagePresentationHint : MvxPresentationHint
    {
        public ShowWebPagePresentationHint(string url) : base()
        {
            Url = url;

        }
        public string Url { get; }
    }
}
