/*
 * Turns an audio track state into a busy flag for bindings: true only while the state is Loading,
 * false for every other state.
 */
namespace Syberex.Core.Converters
{
    using System;
    using System.Globalization;
    using MvvmCross.Platform.Converters;
    using PModels;

    public class AudioTrackStateToBusyValueConverter : MvxValueConverter<AudioTrackState, bool>
    {
        protected override bool Convert(AudioTrackState value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == AudioTrackState.Loading;
        }
    }
}
