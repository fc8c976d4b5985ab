// Stand-in for Android.Media and the device's audio: the media player reads the file or address it
// is given, takes its length from the MPEG audio frames in it, and plays in real time, by the
// clock; audio focus is always granted.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;

namespace Android.Media
{
    public enum Stream
    {
        Music = 3
    }

    public enum AudioFocus
    {
        Gain = 1,
        Loss = -1,
        LossTransient = -2,
        LossTransientCanDuck = -3
    }

    public enum AudioFocusRequest
    {
        Failed = 0,
        Granted = 1
    }

    public class AudioManager : Java.Lang.Object
    {
        public interface IOnAudioFocusChangeListener
        {
            void OnAudioFocusChange(AudioFocus focusChange);
        }

        /// <summary>
        /// Always granted here, and the listener is never called; on Android the request can fail
        /// and focus changes reach the listener.
        /// </summary>
        public AudioFocusRequest RequestAudioFocus(IOnAudioFocusChangeListener listener, Stream streamType, AudioFocus durationHint) => AudioFocusRequest.Granted;

        public AudioFocusRequest AbandonAudioFocus(IOnAudioFocusChangeListener listener) => AudioFocusRequest.Granted;
    }

    public class MediaPlayer : Java.Lang.Object
    {
        private static readonly HttpClient Http = new HttpClient();
        private byte[] _data;
        private int _position;
        private DateTime? _startedAt;
        private Timer _completionTimer;

        public class ErrorEventArgs : EventArgs
        {
            public MediaError What { get; set; }
        }

        public event EventHandler Prepared;
        public event EventHandler Completion;
        public event EventHandler<ErrorEventArgs> Error;

        public int Duration { get; private set; }
        public bool IsPlaying => _startedAt != null;
        public int CurrentPosition => Math.Min(Duration, _position + (_startedAt == null ? 0 : (int)(DateTime.Now - _startedAt.Value).TotalMilliseconds));

        /// <summary>
        /// Stream type, wake mode and volume are ignored in this stub; on Android they take effect.
        /// </summary>
        public void SetAudioStreamType(Stream streamType)
        {
        }

        public void SetWakeMode(Context context, Android.OS.WakeLockFlags mode)
        {
        }

        public void SetVolume(float left, float right)
        {
        }

        /// <summary>
        /// The whole file or response is read into memory before playing, unlike Android's player,
        /// which streams; an http address may be sent to the server named by ZAKERAN_SERVER
        /// instead, with the original host kept in the Host header.
        /// </summary>
        public async Task SetDataSourceAsync(Context context, Android.Net.Uri uri)
        {
            var text = uri.ToString();
            if (uri.Scheme == "http" || uri.Scheme == "https")
            {
                var address = new Uri(text);
                var server = System.Environment.GetEnvironmentVariable("ZAKERAN_SERVER");
                var request = new HttpRequestMessage(HttpMethod.Get, string.IsNullOrEmpty(server) ? address : new Uri(new Uri(server), address.PathAndQuery));
                request.Headers.Host = address.Authority;
                using (var response = await Http.SendAsync(request))
                {
                    response.EnsureSuccessStatusCode();
                    _data = await response.Content.ReadAsByteArrayAsync();
                }
            }
            else
                _data = File.ReadAllBytes(uri.Scheme == "file" ? uri.Path : text);
        }

        public void PrepareAsync()
        {
            var looper = Android.OS.Looper.MyLooper() ?? Android.OS.Looper.MainLooper;
            Task.Run(() =>
            {
                try
                {
                    Duration = DurationOf(_data);
                    looper.Post(() => Prepared?.Invoke(this, EventArgs.Empty));
                }
                catch (Exception)
                {
                    looper.Post(() => Error?.Invoke(this, new ErrorEventArgs { What = MediaError.Unknown }));
                }
            });
        }

        public void Start()
        {
            if (_startedAt != null)
                return;
            _startedAt = DateTime.Now;
            var looper = Android.OS.Looper.MyLooper() ?? Android.OS.Looper.MainLooper;
            _completionTimer?.Dispose();
            _completionTimer = new Timer(_ => looper.Post(() =>
            {
                if (IsPlaying && CurrentPosition >= Duration)
                {
                    Pause();
                    Completion?.Invoke(this, EventArgs.Empty);
                }
            }), null, 100, 100);
        }

        public void Pause()
        {
            _position = CurrentPosition;
            _startedAt = null;
            _completionTimer?.Dispose();
        }

        /// <summary>
        /// Stop is just a pause here, so Start works again at once; on Android a stopped player
        /// must be prepared again before it can start.
        /// </summary>
        public void Stop() => Pause();

        public void SeekTo(int msec)
        {
            var playing = IsPlaying;
            _position = Math.Max(0, Math.Min(Duration, msec));
            _startedAt = playing ? DateTime.Now : (DateTime?)null;
        }

        public void Release()
        {
            Pause();
            _data = null;
        }

        /// <summary>The play time, in milliseconds, of the MPEG-1 layer III frames in the data.</summary>
        public static int DurationOf(byte[] data)
        {
            int[] bitrates = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
            int[] sampleRates = { 44100, 48000, 32000 };
            long frames = 0;
            var sampleRate = 44100;
            for (var i = 0; i + 4 <= data.Length;)
            {
                if (data[i] != 0xFF || (data[i + 1] & 0xFE) != 0xFA)
                    throw new InvalidDataException("not an MPEG audio stream");
                var bitrate = bitrates[data[i + 2] >> 4] * 1000;
                sampleRate = sampleRates[(data[i + 2] >> 2) & 3];
                var padding = (data[i + 2] >> 1) & 1;
                i += 144 * bitrate / sampleRate + padding;
                frames++;
            }
            return (int)(frames * 1152 * 1000 / sampleRate);
        }
    }

    public enum MediaError
    {
        Unknown = 1
    }
}
