/*
 * Puts a percent sign in front of an integer for display, so 42 becomes "%42"; the culture
 * argument is not used.
 */
namespace Syberex.Core.Converters
{
    using System;
    using System.Globalization;
    using MvvmCross.Platform.Converters;

    public class PercentageToPresentableValueConverter: MvxValueConverter<int,string>
    {
        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            return $"%{value.ToString()}";
        }
    }
}
