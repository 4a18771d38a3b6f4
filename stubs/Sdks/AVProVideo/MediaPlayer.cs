// Stand-in for RenderHeads AVPro Video (video playback): MediaPlayer with its Events, Control, Info and Player, and
// the DisplayUGUI graphic. There is no decoder and nothing is drawn: opening a clip loads it from its path or URL
// (file or HTTP) on a background task and reads its length from the MP4 header ('moov'/'mvhd'); a clip whose length
// cannot be read takes AVPRO_DURATION_MS (environment variable) when it is set, and fails otherwise. Playback advances
// the clip's time by the engine's unscaled frame time in MediaPlayer.Update, and the events (MetaDataReady,
// ReadyToPlay, Started, FirstFrameReady, FinishedPlaying, Closing, Error) are sent from there, on the main thread.
// MediaPlayer.CloseVideo raises Closing for an open clip; Control.CloseVideo closes it without an event.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode
    {
        None,
        LoadFailed,
        DecodeFailed
    }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            MetaDataReady,
            ReadyToPlay,
            Started,
            FirstFrameReady,
            FinishedPlaying,
            Closing,
            Error
        }
    }

    /// <summary>
    /// This interface has fewer members than AVPro Video's control interface, which also covers
    /// audio volume, muting and playback rate. Code calling those members will not build against
    /// this stub.
    /// </summary>
    public interface IMediaControl
    {
        bool CanPlay();
        bool IsPlaying();
        bool IsPaused();
        bool IsBuffering();
        void Play();
        void Pause();
        void Stop();
        void Rewind();
        void Seek(float timeMs);
        float GetCurrentTimeMs();
        void SetLooping(bool looping);
        void CloseVideo();
    }

    public interface IMediaInfo
    {
        float GetDurationMs();
    }

    public interface IMediaPlayer
    {
        void Render();
    }

    public class MediaPlayer : MonoBehaviour
    {
        /// <summary>
        /// Only one location exists in this stub. AVPro Video's enum also has locations relative to
        /// folders such as StreamingAssets or the persistent data folder, and those cannot be named
        /// here.
        /// </summary>
        public enum FileLocation
        {
            AbsolutePathOrURL
        }

        private MediaPlayerEvent _events;
        private Playback _playback;

        public MediaPlayerEvent Events
        {
            get { return _events ?? (_events = new MediaPlayerEvent()); }
        }

        public IMediaControl Control
        {
            get { return Current; }
        }

        public IMediaInfo Info
        {
            get { return Current; }
        }

        public IMediaPlayer Player
        {
            get { return Current; }
        }

        private Playback Current
        {
            get { return _playback ?? (_playback = new Playback()); }
        }

        // An open clip is closed first (raising Closing), as a player holds one clip at a time.
        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            CloseVideo();
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogError("[MediaPlayer] no path to open");
                return false;
            }
            Debug.Log("[MediaPlayer] opening " + path);
            Current.Open(path, autoPlay);
            return true;
        }

        public void Play()
        {
            Current.Play();
        }

        public void CloseVideo()
        {
            if (!Current.IsOpen)
            {
                return;
            }
            Current.CloseVideo();
            Raise(MediaPlayerEvent.EventType.Closing, ErrorCode.None);
        }

        private void Update()
        {
            var playback = Current;
            if (playback.IsOpen)
            {
                playback.Advance(this, Time.unscaledDeltaTime * 1000f);
            }
        }

        private void OnDestroy()
        {
            CloseVideo();
        }

        internal void Raise(MediaPlayerEvent.EventType type, ErrorCode error)
        {
            Events.Invoke(this, type, error);
        }
    }

    /// <summary>
    /// The body is empty in this stub, so the graphic shows nothing and has no link to a player. In
    /// AVPro Video, this component draws the player's video texture on a uGUI canvas.
    /// </summary>
    public class DisplayUGUI : MaskableGraphic
    {
    }

    // One clip's state: loading, then playing by the frame time until its end.
    internal sealed class Playback : IMediaControl, IMediaInfo, IMediaPlayer
    {
        private Task<float> _loading;
        private string _path;
        private bool _autoPlay;
        private bool _ready;
        private bool _playing;
        private bool _paused;
        private bool _looping;
        private bool _started;
        private bool _firstFrame;
        private float _timeMs;
        private float _durationMs;
        private int _clip;

        public bool IsOpen
        {
            get { return _path != null; }
        }

        public void Open(string path, bool autoPlay)
        {
            CloseVideo();
            _clip++;
            _path = path;
            _autoPlay = autoPlay;
            _loading = Task.Run(() => ClipLength.Read(path));
        }

        // Called each frame by the MediaPlayer; the events go out through it.
        public void Advance(MediaPlayer owner, float deltaMs)
        {
            if (_loading != null)
            {
                if (!_loading.IsCompleted)
                {
                    return;
                }
                var loading = _loading;
                _loading = null;
                var opened = _clip;
                if (loading.IsFaulted)
                {
                    // The clip stays open, unplayable, until it is closed.
                    var error = loading.Exception.GetBaseException();
                    Debug.LogError("[MediaPlayer] cannot open " + _path + ": " + error.Message);
                    owner.Raise(MediaPlayerEvent.EventType.Error,
                        error is InvalidDataException ? ErrorCode.DecodeFailed : ErrorCode.LoadFailed);
                    return;
                }
                _durationMs = loading.Result;
                _ready = true;
                owner.Raise(MediaPlayerEvent.EventType.MetaDataReady, ErrorCode.None);
                if (_clip != opened)
                {
                    return;
                }
                owner.Raise(MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
                if (_clip != opened)
                {
                    return;
                }
                if (_autoPlay)
                {
                    Play();
                }
                return;
            }
            if (!_playing)
            {
                return;
            }
            var clip = _clip;
            if (!_started)
            {
                _started = true;
                owner.Raise(MediaPlayerEvent.EventType.Started, ErrorCode.None);
                if (_clip != clip || !_playing)
                {
                    return;
                }
            }
            _timeMs += deltaMs;
            if (!_firstFrame)
            {
                _firstFrame = true;
                owner.Raise(MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None);
                if (_clip != clip || !_playing)
                {
                    return;
                }
            }
            if (_timeMs < _durationMs)
            {
                return;
            }
            if (_looping && _durationMs > 0f)
            {
                _timeMs %= _durationMs;
                return;
            }
            _timeMs = _durationMs;
            _playing = false;
            owner.Raise(MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
        }

        public bool CanPlay()
        {
            return _ready;
        }

        public bool IsPlaying()
        {
            return _playing;
        }

        public bool IsPaused()
        {
            return _paused;
        }

        public bool IsBuffering()
        {
            return _loading != null;
        }

        public bool IsFinished()
        {
            return _ready && !_playing && _timeMs >= _durationMs;
        }

        public void Play()
        {
            if (!_ready)
            {
                // Asked before the clip is ready: it starts once it is.
                _autoPlay = _path != null;
                return;
            }
            if (IsFinished())
            {
                _timeMs = 0f;
            }
            _playing = true;
            _paused = false;
        }

        public void Pause()
        {
            if (_playing)
            {
                _playing = false;
                _paused = true;
            }
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _autoPlay = false;
        }

        public void Rewind()
        {
            Seek(0f);
        }

        public void Seek(float timeMs)
        {
            if (_ready)
            {
                _timeMs = Mathf.Clamp(timeMs, 0f, _durationMs);
            }
        }

        public float GetCurrentTimeMs()
        {
            return _timeMs;
        }

        public void SetLooping(bool looping)
        {
            _looping = looping;
        }

        public float GetDurationMs()
        {
            return _durationMs;
        }

        // Drawing does nothing here.
        public void Render()
        {
        }

        public void CloseVideo()
        {
            _clip++;
            _path = null;
            _loading = null;
            _ready = _playing = _paused = _started = _firstFrame = false;
            _autoPlay = false;
            _timeMs = _durationMs = 0f;
        }
    }

    // Reads a clip's length in ms from its MP4 header, from a local file or over HTTP.
    internal static class ClipLength
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public static float Read(string path)
        {
            Uri uri;
            if (Uri.TryCreate(path, UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
            {
                using (var response = Http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new IOException("HTTP " + (int)response.StatusCode + " for " + path);
                    }
                    using (var stream = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult())
                    {
                        return FromStream(stream);
                    }
                }
            }
            var file = uri != null && uri.IsFile ? uri.LocalPath : path;
            using (var stream = File.OpenRead(file))
            {
                return FromStream(stream);
            }
        }

        private static float FromStream(Stream stream)
        {
            float ms;
            if (TryMovieLength(stream, out ms))
            {
                return ms;
            }
            var setting = Environment.GetEnvironmentVariable("AVPRO_DURATION_MS");
            if (!string.IsNullOrEmpty(setting) && float.TryParse(setting, System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out ms) && ms >= 0f)
            {
                return ms;
            }
            throw new InvalidDataException("no MP4 movie header");
        }

        // Walks the top-level boxes to 'moov', then its children to 'mvhd' (timescale and duration).
        private static bool TryMovieLength(Stream stream, out float ms)
        {
            ms = 0f;
            var header = new byte[16];
            while (ReadFully(stream, header, 8))
            {
                long size = BigEndian(header, 0, 4);
                var type = Encoding.ASCII.GetString(header, 4, 4);
                int headerSize = 8;
                if (size == 1)
                {
                    if (!ReadFully(stream, header, 8))
                    {
                        return false;
                    }
                    size = BigEndian(header, 0, 8);
                    headerSize = 16;
                }
                if (type == "moov")
                {
                    if (size == 0 || size - headerSize > 64 * 1024 * 1024)
                    {
                        return false;
                    }
                    var body = new byte[size - headerSize];
                    return ReadFully(stream, body, body.Length) && TryMovieHeader(body, out ms);
                }
                if (size == 0 || size < headerSize || !Skip(stream, size - headerSize))
                {
                    return false;
                }
            }
            return false;
        }

        private static bool TryMovieHeader(byte[] moov, out float ms)
        {
            ms = 0f;
            var at = 0;
            while (at + 8 <= moov.Length)
            {
                long size = BigEndian(moov, at, 4);
                var type = Encoding.ASCII.GetString(moov, at + 4, 4);
                if (type == "mvhd")
                {
                    var version = moov[at + 8];
                    var field = at + 12 + (version == 1 ? 16 : 8);
                    var durationBytes = version == 1 ? 8 : 4;
                    if (field + 4 + durationBytes > moov.Length)
                    {
                        return false;
                    }
                    long timescale = BigEndian(moov, field, 4);
                    long duration = BigEndian(moov, field + 4, durationBytes);
                    if (timescale <= 0)
                    {
                        return false;
                    }
                    ms = (float)(duration * 1000.0 / timescale);
                    return true;
                }
                if (size < 8)
                {
                    return false;
                }
                at += (int)size;
            }
            return false;
        }

        private static long BigEndian(byte[] bytes, int at, int count)
        {
            long value = 0;
            for (var i = 0; i < count; i++)
            {
                value = (value << 8) | bytes[at + i];
            }
            return value;
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            var read = 0;
            while (read < count)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        private static bool Skip(Stream stream, long count)
        {
            if (stream.CanSeek)
            {
                if (stream.Position + count > stream.Length)
                {
                    return false;
                }
                stream.Seek(count, SeekOrigin.Current);
                return true;
            }
            var buffer = new byte[81920];
            while (count > 0)
            {
                var n = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
                if (n <= 0)
                {
                    return false;
                }
                count -= n;
            }
            return true;
        }
    }
}
