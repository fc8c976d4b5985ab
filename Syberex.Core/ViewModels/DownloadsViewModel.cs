/*
 * Adds no behaviour of its own: it passes its four services to PlayerOwnerViewModel and marks
 * itself closeable.
 */
using Peltetix.Cross.Core.Contracts;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Torrorex.Cross.Core;
using Syberex.Core.Services;
using Syberex.DataAccess;

namespace Syberex.Core.ViewModels;

public class DownloadsViewModel : PlayerOwnerViewModel, IPeltetixCloseable
{
    public DownloadsViewModel(IAudioService audioService, IDownloadManager downloadManager,
        IPeltetixDialogService dialogService, IDataService dataService) : base(audioService, downloadManager, dialogService,
        dataService)
    {
    }
}
