/*
 * Keeps per-madah content counts and content pages in Akavache's LocalMachine cache, under string
 * keys built from ids. CachePageAsync writes a page and also records the highest page number
 * written for that madah. ResetMadahCacheAsync reads that record to know how many page keys to
 * invalidate, then drops the record. Count and page reads turn a missing key into -1 or an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using Syberex.DataAccess.Models;
using Torrorex.DataAccess.Models;


namespace Syberex.DataAccess
{
	public static class CacheHelper
	{
		public static async Task ResetMadahCacheAsync(int madahId)
		{
			await BlobCache.LocalMachine.Invalidate(GenerateCountKey(madahId));
			var lastPageNo = 0;
			try
			{
				lastPageNo = await BlobCache.LocalMachine.GetObject<int>(GenerateLastCachedPageKey(madahId));
			}
			catch (Exception)
			{
				// If the last-page record can't be read for any reason, there are no page keys to
				// walk; the count entry was already invalidated above.
				return;
			}

			// Only pages cached under subject id 0 are invalidated here; pages stored with other
			// subject ids stay in the cache.
			for (var i = 1; i <= lastPageNo; i++)
				await BlobCache.LocalMachine.Invalidate(GeneratePageNumberKey(madahId, i, 0));

			await BlobCache.LocalMachine.Invalidate(GenerateLastCachedPageKey(madahId));
		}



		public static async Task<int> GetCachedCountAsync(int madahId)
		{
			try
			{
				return await BlobCache.LocalMachine.GetObject<int>(GenerateCountKey(madahId));
			}
			catch (KeyNotFoundException)
			{
				// -1 marks a count that was never cached, so it can't be confused with a cached
				// count of zero.
				return -1;
			}
		}
		public static void CacheMadahCount(int madahId, int count)
		{
			BlobCache.LocalMachine.InsertObject(GenerateCountKey(madahId), count);
		}
		/// <summary>
		/// Each subject's pages have their own cache entries.
		/// </summary>
		public static async Task<IList<MediaContent>> GetCachedPageAsync(int madahId, int page, int subjectId)
		{
			IEnumerable<MediaContent> list;
			try
			{
				list = await BlobCache.LocalMachine.GetObject<IEnumerable<MediaContent>>
				(
					GeneratePageNumberKey(madahId, page, subjectId)
				);
			}
			catch (KeyNotFoundException)
			{
				// A missing page yields an empty list, so callers can't tell an uncached page from
				// an empty one.
				list = Enumerable.Empty<MediaContent>();
			}
			return list.ToList();
		}
		public static IObservable<System.Reactive.Unit> Vacium()
		{
			return BlobCache.LocalMachine.Vacuum();
		}
		public static async void CachePageAsync(int madahId, int page, IEnumerable<MediaContent> list, int subjectId)
		{
			await BlobCache.LocalMachine.InsertObject(GeneratePageNumberKey(madahId, page, subjectId), list);
			// Records the highest page cached, so caching page 2 after page 5 keeps 5 for reset.
			var lastPage = await BlobCache.LocalMachine.GetObject<int>(GenerateLastCachedPageKey(madahId)).Catch(Observable.Return(0));
			await BlobCache.LocalMachine.InsertObject(GenerateLastCachedPageKey(madahId), Math.Max(page, lastPage));
		}
		private static string GenerateCountKey(int madahId)
		{
			return string.Format("Count_{0}", madahId);
		}
		private static string GeneratePageNumberKey(int madahId, int pageNumber, int subjectId)
		{
			// For example, madah 7, page 2 and subject 3 give the key "7_2_3".
			return string.Format("{0}_{1}_{2}", madahId, pageNumber, subjectId);
		}
		private static string GenerateLastCachedPageKey(int madahId)
		{
			return string.Format("LastCachedPage_{0}", madahId);
		}
		public static async Task InsertObject<T>(string key, T value)
		{
			await BlobCache.LocalMachine.InsertObject(key, value);
		}
		public static async Task<T> GetObject<T>(string key)
		{
			return await BlobCache.LocalMachine.GetObject<T>(key);
		}
	} // static class CacheHelper

}
