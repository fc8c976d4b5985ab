/*
 * Keeps a bindable list of completed downloads, newest first. InitAsync loads every download from
 * the data service, keeps only those with Completed status and sorts them by Date descending.
 * Afterwards, each status message reporting Completed fetches that download and appends it.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Peltetix.Cross.Core.Contracts;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Syberex.Core.Messages;
using Syberex.Core.Services;
using Syberex.DataAccess;
using Syberex.DataAccess.Models;
using Debug = System.Diagnostics.Debug;

namespace Syberex.Core.ViewModels;

public class DownloadedListViewModel : ViewModelBase, IPeltetixCloseable
{
    private readonly IDataService _dataService;
    private ObservableCollection<Download> _downloads;
    private MvxSubscriptionToken _token;

    public DownloadedListViewModel(IDataService dataService)
    {
        _dataService = dataService;

        // The token is kept in a field because MvvmCross drops a subscription once its token is
        // garbage collected.
        _token = _messenger.Subscribe<DownloadStatusChangedMessage>(async x =>
        {
            if (x.NewStatus == DownloadStatus.Completed)
            {
                await AddToListAsync(x.DownloadId);
            }
        });
    }

    /// <summary>
    /// Resolved from the container on each access instead of being injected.
    /// </summary>
    private IMvxMessenger _messenger => Mvx.Resolve<IMvxMessenger>();

    private async Task AddToListAsync(int downloadId)
    {
        var download = await _dataService.GetDownloadByIdAsync(downloadId);
        // Waits for the first load, which may already hold the item. Appended at the end, so a
        // newly finished item follows the date-descending order only until the next InitAsync.
        await InitializationTask;
        // The Id check stops a duplicate when the first load already held the item or the same
        // Completed message arrives twice.
        if (Downloads.All(x => x.Id != download.Id))
            Downloads.Add(download);
    }

    public ObservableCollection<Download> Downloads
    {
        get => _downloads;
        set
        {
            _downloads = value;
            // Bindings learn of a replaced collection only through this notification, as when
            // InitAsync assigns a new instance.
            RaisePropertyChanged(() => Downloads);
        }
    }

    protected override async Task InitAsync()
    {
        Downloads = new ObservableCollection<Download>((await _dataService.GetAllDownloadsAsync()).Where(x =>
            x.Status == DownloadStatus.Completed).OrderByDescending(x => x.Date));
    }

    private async Task ReloadAsync()
    {
        var downloads = (await _dataService.GetAllDownloadsAsync()).Where(x =>
            x.Status == DownloadStatus.Completed).OrderByDescending(x => x.Date);

        // Refills the existing instance, so bound views get a Reset and then one Add per item
        // instead of a new collection.
        Downloads.Clear();
        foreach (var download in downloads)
        {
            Downloads.Add(download);
        }
    }
}
