/*
 * Exposes a fixed header and the about text supplied by the app-specific values service, both set
 * once in the constructor, for the view to bind to.
 */
using Syberex.Common;
using MvvmCross.Platform;

namespace Syberex.Core.ViewModels
{
    public class AboutAppViewModel : ViewModelBase
    {
        private string _header;
        private string _content;

        public AboutAppViewModel()
        {
            Header = "باسمه تعالی";
            // The text comes from the IoC container, so each app build can supply its own content.
            Content = Mvx.Resolve<IAppSpecificValues>().GetAboutContent();
        }

        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                RaisePropertyChanged(() => Header);
            }
        }

        public string Content
        {
            get { return _content; }
            set
            {
                _content = value;
                RaisePropertyChanged(() => Content);
            }
        }
    }

}
