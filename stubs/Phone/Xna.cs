// Stand-in for the phone: XNA's microphone and speaker. The microphone hears the raw 16-bit mono
// PCM at 16 kHz in the file PHONE_MICROPHONE (silence past its end or without it); the speaker
// appends what it plays to the file PHONE_SPEAKER.
using System;
using System.IO;

namespace Microsoft.Xna.Framework
{
    public static class FrameworkDispatcher
    {
        public static void Update() => Audio.Microphone.Default.Update();
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public enum MicrophoneState { Started, Stopped }

    public enum SoundState { Playing, Paused, Stopped }

    public enum AudioChannels { Mono = 1, Stereo = 2 }

    public sealed class Microphone
    {
        private byte[] heard = Array.Empty<byte>();
        private int given;
        private int raised;
        private DateTime started;

        public static Microphone Default { get; } = new Microphone();
        public int SampleRate => 16000;
        public TimeSpan BufferDuration { get; set; } = TimeSpan.FromSeconds(1);
        public MicrophoneState State { get; private set; } = MicrophoneState.Stopped;
        public event EventHandler<EventArgs> BufferReady;

        public int GetSampleSizeInBytes(TimeSpan duration) => (int)(duration.Ticks * SampleRate / TimeSpan.TicksPerSecond) * 2;

        public void Start()
        {
            var path = Environment.GetEnvironmentVariable("PHONE_MICROPHONE");
            heard = string.IsNullOrEmpty(path) ? Array.Empty<byte>() : File.ReadAllBytes(path);
            given = raised = 0;
            started = DateTime.UtcNow;
            State = MicrophoneState.Started;
        }

        public void Stop() => State = MicrophoneState.Stopped;

        // Copies the next block of what was heard.
        public int GetData(byte[] buffer)
        {
            Array.Clear(buffer);
            var count = Math.Min(buffer.Length, heard.Length - given);
            if (count > 0) Array.Copy(heard, given, buffer, 0, count);
            given += buffer.Length;
            return buffer.Length;
        }

        // A block is ready each time a BufferDuration has passed since Start.
        internal void Update()
        {
            while (State == MicrophoneState.Started && DateTime.UtcNow - started >= BufferDuration * (raised + 1))
            {
                raised++;
                BufferReady?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public sealed class SoundEffect
    {
        private readonly byte[] pcm;

        public SoundEffect(byte[] buffer, int sampleRate, AudioChannels channels)
        {
            if (buffer == null || buffer.Length == 0) throw new ArgumentException("The buffer is empty.", nameof(buffer));
            pcm = buffer;
            Duration = TimeSpan.FromTicks(buffer.Length * TimeSpan.TicksPerSecond / (2L * sampleRate * (int)channels));
        }

        public TimeSpan Duration { get; }

        public SoundEffectInstance CreateInstance() => new SoundEffectInstance(pcm, Duration);
    }

    // Playing from Play until the clip's duration has passed, or Stop.
    public sealed class SoundEffectInstance
    {
        private readonly byte[] pcm;
        private readonly TimeSpan duration;
        private DateTime until;

        internal SoundEffectInstance(byte[] pcm, TimeSpan duration) { this.pcm = pcm; this.duration = duration; }

        public SoundState State => DateTime.UtcNow < until ? SoundState.Playing : SoundState.Stopped;

        public void Play()
        {
            if (State == SoundState.Playing) return;
            var path = Environment.GetEnvironmentVariable("PHONE_SPEAKER");
            if (!string.IsNullOrEmpty(path))
                using (var speaker = new FileStream(path, FileMode.Append)) speaker.Write(pcm);
            until = DateTime.UtcNow + duration;
        }

        public void Stop() => until = DateTime.MinValue;
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public static class MediaPlayer
    {
        // No other music plays on this phone.
        public static bool GameHasControl => true;
    }
}
