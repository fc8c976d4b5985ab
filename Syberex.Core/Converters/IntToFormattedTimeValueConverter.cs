/*
 * Formats a millisecond count as a clock-style duration for display, leaving out the hour field
 * when it is zero.
 */
namespace Syberex.Core.Converters
{
    using System;
    using System.Globalization;
    using MvvmCross.Platform.Converters;

    public class IntToFormattedTimeValueConverter : MvxValueConverter<int, string>
    {
        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            var timeSpan = TimeSpan.FromMilliseconds(value);

            // Example: 75,000 ms gives "01:15", while 3,725,000 ms has Hours equal to 1 and gives
            // "01:02:05".
            return timeSpan.Hours > 0 ?
                timeSpan.ToString(@"hh\:mm\:ss") :
                timeSpan.ToString(@"mm\:ss");

        }
    }
}
