/*
 * Bindable wrapper around one media content item that adds playback and download state for views.
 * It raises every property change of the wrapped ContentWrapper again under the same name, and its
 * own setters raise PropertyChanged so bound converters update. CurrentPosition starts at -1 and
 * raises only when the value really changes, while the other setters raise on every assignment,
 * even an equal one.
 */
namespace Syberex.Core.PModels
{
    using MvvmCross.Core.ViewModels;
    using global::Torrorex.Cross.Core.PModels;
    using global::Torrorex.DataAccess.Models;
    using Syberex.DataAccess.Models;
    using Syberex.Common;
    using MvvmCross.Platform.WeakSubscription;

    public class AudioTrack : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Starting position value, used before any position has been set.
        /// </summary>
        private const int LoadingValue = -1;
        private AudioTrackState _currentState;
        private int _durationInMilliSec;
        /// <summary>
        /// Stays Indeterminate until a download status is assigned.
        /// </summary>
        private DownloadStatus _downloadStatus = DownloadStatus.Indeterminate;
        private string _scrimColor;
        private int _currentPosition = LoadingValue;

        public bool PlayOnline { get; set; } = true;

        public AudioTrack(ContentWrapper<MediaContent> contentWrapper)
        {
            ContentWrapper = contentWrapper;
            // Forwards each change on the wrapped content under its own property name, so bindings
            // to the track also see content changes; the subscription is weak.
            ContentWrapper.WeakSubscribe((sender, e) => RaisePropertyChanged(e.PropertyName));
        }

        public ContentWrapper<MediaContent> ContentWrapper { get; private set; }

        public string OfflineUrl
        {
            get
            {
                // The local path comes only from the content id passed to FileHelper; the getter
                // does not check that the file exists.
                return FileHelper.GetLocalFileFullPath(ContentWrapper.Content.Id.ToString());
            }
        }

        public string ScrimColor
        {
            get
            {
                return _scrimColor;
            }
            set
            {
                _scrimColor = value;
                RaisePropertyChanged(() => ScrimColor);
            }
        }
        public int DurationInMilliSec
        {
            get
            {
                return _durationInMilliSec;
            }
            set
            {
                _durationInMilliSec = value;
                RaisePropertyChanged(() => DurationInMilliSec);
            }
        }

        public DownloadStatus DownloadStatus
        {
            get
            {
                return _downloadStatus;
            }
            set
            {
                _downloadStatus = value;
                RaisePropertyChanged(() => DownloadStatus);
            }
        }

        public AudioTrackState CurrentState
        {
            get
            {
                return _currentState;
            }
            set
            {
                _currentState = value;
                RaisePropertyChanged(() => CurrentState);
            }
        }

        public int CurrentPosition
        {
            get
            {
                return _currentPosition;
            }
            set
            {
                // Repeated reports of the same position raise no notification.
                if (value == _currentPosition) return;
                _currentPosition = value;
                RaisePropertyChanged(() => CurrentPosition);
            }
        }
    }
}
