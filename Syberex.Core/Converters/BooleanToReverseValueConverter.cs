/*
 * Inverts a bound boolean so a view can bind to the opposite of a flag: true becomes false and
 * false becomes true.
 */
namespace Syberex.Core.Converters
{
    using System;
    using System.Globalization;
    using MvvmCross.Platform.Converters;

    public class BooleanToReverseValueConverter : MvxValueConverter<bool, bool>
    {
        protected override bool Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return !value;
        }
    }
}
