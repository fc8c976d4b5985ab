/*
 * Builds one bindable version line from the app name and the installed version name, both resolved
 * from the IoC container when the view model is constructed.
 */
using Peltetix.Cross.Core.Contracts;
using Peltetix.Plugin.VersionManager.Core.Contracts;
using Syberex.Common;
using MvvmCross.Platform;

namespace Syberex.Core.ViewModels
{
    public class AboutViewModel : ViewModelBase, IPeltetixCloseable
    {
        private string _versionComment;

        public AboutViewModel()
        {
            var version = Mvx.Resolve<IVersionManager>().CurrentVersionName;
            // The app name goes in slot 0 and the version name in slot 1, separated by a fixed
            // label.
            VersionComment = string.Format("{0} - نسخه {1}",Mvx.Resolve<IAppSpecificValues>().AppName,version);
        }

        public string VersionComment
        {
            get { return _versionComment; }
            set
            {
                _versionComment = value;
                RaisePropertyChanged(() => VersionComment);
            }
        }
    }
}
