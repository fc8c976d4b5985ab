/*
 * Declares the local data contract for Madah records, downloads, viewing history, Rahnemood
 * categories and contents, creators and favorites. Every member is asynchronous and returns a
 * Task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syberex.DataAccess.Models;

namespace Syberex.DataAccess
{
    public interface IDataService
    {
        Task<IList<Madah>> GetMadahanAsync();

        Task<Madah> GetMadahAsync(int id);

        Task<IEnumerable<Download>> GetAllDownloadsAsync();

        Task InsertOrUpdateDownloadAsync(Download download);

        /// <summary>
        /// Looks up a download by a long reference id, which differs from the int id taken by
        /// GetDownloadByIdAsync.
        /// </summary>
        Task<Download> GetDownloadByRefIdAsync(long referenceId);

        Task<Download> GetRunningDownloadAsync();

        Task<Download> GetDownloadByIdAsync(int id);

        Task<IEnumerable<ViewHistory>> GetAllViewingHistoryItems();

        Task<IEnumerable<Download>> GetAllWithStatusAsync(DownloadStatus status);

        Task<IEnumerable<RahnemoodCategory>> GetRahnemoodTitles();

        Task<IEnumerable<RahnemoodContent>> GetRahnemoodContents(int ParentId);

        /// <summary>
        /// Returns a bool, while the other removal methods return a plain Task.
        /// </summary>
        Task<bool> RemoveDownlaodAsync(int id);

        Task RemoveAllViewingHistoryItemsAsync();

        /// <summary>
        /// Takes a set of primary keys, so several history items go in one call.
        /// </summary>
        Task RemoveViewingHistoryItems(IEnumerable<int> pks);

        Task<IEnumerable<Creator>> GetCreatorsAsync();

        Task UpdateMadahanAsync(IEnumerable<Madah> madah);

        Task<Download> GetPausedDownloadAsync();

        Task UpdateMadahAsync(Madah madah);

        Task InsertOrUpdateViewHistoryAsync(ViewHistory mediaView);

        Task InsertToFavoritesAsync(Favorite toAdd);

        Task RemoveFromFavoritesAsync(Favorite favorite);

        /// <summary>
        /// Looks up by content id, which is Favorite's primary key.
        /// </summary>
        Task<Favorite> GetFavorite(int contentId);

        Task<IEnumerable<Favorite>> GetAllFavoritesAsync();

        Task<ViewHistory> GetViewingHistoryById(int contentId);
    }
}
