/*
 * Turns a DownloadStatus into a fixed display label for bindings, with one hard-coded label for
 * each enum member that the switch handles.
 */
namespace Syberex.Core.Converters
{
    using System;
    using System.Globalization;
    using MvvmCross.Platform.Converters;
    using Syberex.DataAccess.Models;

    public class DownloadStatusToTextValueConverter : MvxValueConverter<DownloadStatus, string>
    {
        protected override string Convert(DownloadStatus value, Type targetType, object parameter, CultureInfo culture)
        {
            // This empty value is never returned: each handled case overwrites it, and the default
            // case throws.
            var buildString = string.Empty;

            switch (value)
            {
                case DownloadStatus.Completed:
                    buildString = "دانلود شده";
                    break;
                case DownloadStatus.Failed:
                    buildString = "خطا";
                    break;
                case DownloadStatus.Indeterminate:
                    buildString = "نامشخص";
                    break;
                case DownloadStatus.NotDownloaded:
                    buildString = "دانلود نشده";
                    break;
                case DownloadStatus.Paused:
                    buildString = "متوقف";
                    break;
                case DownloadStatus.Pending:
                    buildString = "انتظار";
                    break;
                case DownloadStatus.Running:
                    buildString = "در حال دانلود";
                    break;
                // A value outside the listed cases, such as an integer cast to the enum or a
                // member added later, throws ArgumentException instead of producing a blank label,
                // so every new status needs its own case here.
                default:
                    throw new ArgumentException("DownloadStatus");
            }

            return buildString;
        }
    }
}
