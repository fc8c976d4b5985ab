/*
 * Wraps Android's system DownloadManager for the app. It translates the system's download states
 * into the app's own DownloadStatus model, turns a failure reason code into a user-facing message,
 * reads the raw status of a single download by its reference id, and removes a download while
 * absorbing any exception. The system service is looked up through MvvmCross's global application
 * context on every use. The only state kept between calls is the lazily built status map.
 */
using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Util;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Syberex.DataAccess.Models;
using Syberex.DataAccess;
using MvvmCross.Platform.Droid;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;

namespace Syberex.Droid.Platform
{
    public static class DownloadHelper
    {
        /// <summary>
        /// Resolved anew on each access, so it depends on MvvmCross setup having registered
        /// IMvxAndroidGlobals before any helper method runs.
        /// </summary>
        static Android.App.DownloadManager SystemDownloadManager
        {
            get {
                return (Android.App.DownloadManager)Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext
                    .GetSystemService(Context.DownloadService);
            }
        }       

        static Dictionary<Android.App.DownloadStatus, DataAccess.Models.DownloadStatus> _DownloadStatusMap;
        /// <summary>
        /// Built on first read with five entries; note that Successful becomes Completed. A status
        /// outside these five, including the -1 from GetDownloadStatus, has no key, so the indexer
        /// throws KeyNotFoundException and TryGetValue is the way to probe.
        /// </summary>
        public static Dictionary<Android.App.DownloadStatus, DataAccess.Models.DownloadStatus> DownloadStatusMap
        {
            get
            {
                if (_DownloadStatusMap == null)
                {
                    _DownloadStatusMap = new Dictionary<Android.App.DownloadStatus, DataAccess.Models.DownloadStatus>();
                    _DownloadStatusMap.Add(Android.App.DownloadStatus.Pending, DataAccess.Models.DownloadStatus.Pending);
                    _DownloadStatusMap.Add(Android.App.DownloadStatus.Failed, DataAccess.Models.DownloadStatus.Failed);                    
                    _DownloadStatusMap.Add(Android.App.DownloadStatus.Paused, DataAccess.Models.DownloadStatus.Paused);
                    _DownloadStatusMap.Add(Android.App.DownloadStatus.Running, DataAccess.Models.DownloadStatus.Running);
                    _DownloadStatusMap.Add(Android.App.DownloadStatus.Successful, DataAccess.Models.DownloadStatus.Completed);
                }
                return _DownloadStatusMap;
            }
        }        

        /// <summary>
        /// Only two reasons produce text: InsufficientSpace traces and returns a message, and
        /// DeviceNotFound returns a message without tracing. Every other listed code is traced and
        /// yields an empty string, as does any unlisted code, so callers should treat empty as
        /// "nothing to show". The referenceId is used only in the trace.
        /// </summary>
        public static string GetErrorMessage(int reason,long referenceId)
        {
            var result = string.Empty;

            switch (reason)
            {
                case (int)Android.App.DownloadError.CannotResume:
                    Mvx.Trace(MvxTraceLevel.Diagnostic, "error ({0}) in downloading file with ReferenceId :{1}", DownloadError.CannotResume.ToString(), referenceId);
                    break;
                case (int)Android.App.DownloadError.FileAlreadyExists:
                    Mvx.Trace(MvxTraceLevel.Diagnostic, "error ({0}) in downloading file with ReferenceId :{1}", DownloadError.FileAlreadyExists.ToString(), referenceId);
                    break;
                case (int)Android.App.DownloadError.FileError:
                    Mvx.Trace(MvxTraceLevel.Diagnostic, "error ({0}) in downloading file with ReferenceId :{1}", DownloadError.FileError.ToString(), referenceId);
                    break;
                case (int)Android.App.DownloadError.InsufficientSpace:
                    Mvx.Trace(MvxTraceLevel.Diagnostic, "error ({0}) in downloading file with ReferenceId :{1}", DownloadError.InsufficientSpace.ToString(), referenceId);
                    result = "عدم وجود فضای کافی";
                    break;
                case (int)Android.App.DownloadError.TooManyRedirects:
                    Mvx.Trace(MvxTraceLevel.Diagnostic, "error ({0}) in downloading file with ReferenceId :{1}", DownloadError.TooManyRedirects.ToString(), referenceId);
                    break;
                case (int)Android.App.DownloadError.UnhandledHttpCode:
                    Mvx.Trace(MvxTraceLevel.Diagnostic, "error ({0}) in downloading file with ReferenceId :{1}", DownloadError.UnhandledHttpCode.ToString(), referenceId);
                    break;
                case (int)Android.App.DownloadError.HttpDataError:
                    Mvx.Trace(MvxTraceLevel.Diagnostic, "error ({0}) in downloading file with ReferenceId :{1}", DownloadError.HttpDataError.ToString(), referenceId);
                    break;
                case (int)Android.App.DownloadError.Unknown:
                    Mvx.Trace(MvxTraceLevel.Diagnostic, "error ({0}) in downloading file with ReferenceId :{1}", DownloadError.Unknown.ToString(), referenceId);
                    break;
                // Unlike the other cases, this one writes no trace.
                case (int)Android.App.DownloadError.DeviceNotFound:
                    result = "عدم دسترسی به حافظه جانبی";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns the raw system status column for the download, or -1 when the manager has no row
        /// for the id, for example after it has been removed.
        /// </summary>
        public static int GetDownloadStatus(long refId)
        {
            // Filtering by the single id means the cursor holds at most one row.
            var query = new Android.App.DownloadManager.Query();
            query.SetFilterById(new[] { refId });
            ICursor cursor = SystemDownloadManager.InvokeQuery(query);

            // MoveToFirst is false when the manager has no row for the id.
            if( cursor.MoveToFirst())
            {
                int columnIndex = cursor.GetColumnIndex(Android.App.DownloadManager.ColumnStatus);
                int statusFlag = cursor.GetInt(columnIndex);
                // The cursor is closed on both paths before returning.
                cursor.Close();

                return statusFlag;
            }

            cursor.Close();
            return -1;
        }

        public static void TryToRemoveDownlaod(long refId)
        {
            try
            {
                // Asks the system manager to drop the download. Any exception is logged as a
                // warning and swallowed, so callers carry on whether or not the removal took
                // effect.
                SystemDownloadManager.Remove(new[] { refId });
            }
            catch (Exception)
            {
                Mvx.TaggedWarning("Brimelor", "an exception masked while trying to remove download in the android download manager : ");
            }
        }
    }
}
