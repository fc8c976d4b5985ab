/*
 * Returns true for every AudioTrackState except Loading, the exact negation of
 * AudioTrackStateToBusyValueConverter.
 */
namespace Syberex.Core.Converters
{
    using System;
    using System.Globalization;
    using MvvmCross.Platform.Converters;
    using PModels;

    public class TrackStatusToBooleanValueConverter : MvxValueConverter<AudioTrackState, bool>
    {
        protected override bool Convert(AudioTrackState value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != AudioTrackState.Loading;
        }
    }
}
