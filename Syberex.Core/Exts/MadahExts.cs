/*
 * Extension helpers on Madah that track visits: one stamps the visit time and clears the
 * new-content counter, one decides when that counter should be refreshed, and one saves the object
 * through the IDataService resolved from the Mvx container.
 */
namespace Syberex.Core.Exts
{
    using System;
    using System.Threading.Tasks;
    using MvvmCross.Platform;
    using Syberex.DataAccess;
    using Syberex.DataAccess.Models;

    public static class MadahExts
    {
        /// <summary>
        /// Local time, read again on every access.
        /// </summary>
        private static DateTime CurrentDateTime => DateTime.Now;


        public static async Task SaveChanges(this Madah madah)
        {
            await MvvmCross.Platform.Mvx.Resolve<IDataService>().UpdateMadahAsync(madah);
        }
        /// <summary>
        /// Changes only the object in memory; it is stored only once SaveChanges is called.
        /// </summary>
        public static void UpdateLastVisitDateTime(this Madah madah)
        {
            madah.LastVisitDateTime = CurrentDateTime;
            madah.NewContentsCount = 0;
        }

        public static bool CheckIfNewContentsCountNeedsUpdate(this Madah madah)
        {
            // Refresh when the count is null, or when the last visit is more than three hours old:
            // a visit at 09:00 checked at 12:01 gives true. A non-null count with a null visit
            // time gives false.
            return madah.NewContentsCount == null ||
                   (madah.LastVisitDateTime != null &&
                    madah.LastVisitDateTime < CurrentDateTime.Subtract(TimeSpan.FromHours(3)));
        }
    }
}
