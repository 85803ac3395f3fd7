/*
 * Builds playable sounds either from a file on disk or from a named WAVE resource, each exposing
 * Play, Stop and a PlaybackCompleted event. File sounds wrap a WPF MediaPlayer whose calls are all
 * dispatched to the main thread through the resolved ISynchronizer, with completion reported on a
 * background thread. Resource sounds load the resource bytes into a SoundPlayer and, because
 * SoundPlayer raises no end event, start a one-shot timer sized to the clip length read from the
 * WAVE header. In both kinds, Stop also raises PlaybackCompleted, so listeners hear of a manual
 * stop as well as a natural end.
 */
using System;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading;
using System.Timers;
using System.Windows.Media;
using Velbebex.Common.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.Resources;

namespace ConverterSupport
{
    internal sealed class SoundFactory : ISoundFactory
    {
        public ISound CreateFromFile(string filename)
        {
            return new MediaFileSound(filename);
        }

        public ISound CreateFromResource(string resourceName)
        {
            return new ResourceSound(resourceName);
        }
    }

    /// <summary>
    ///     Simple WAVE sound implementation using SoundPlayer.
    /// </summary>
    internal sealed class ResourceSound : ISound
    {
        private const String fmtMagic = "fmt ";
        private const String dataMagic = "data";

        private readonly SoundPlayer player;
        private readonly Localizer localizer;
        private readonly System.Timers.Timer timer;
        private Action playbackCompleted;

        public ResourceSound(string resourceName)
        {
            localizer = VelbebexIoC.Default.Resolve<Localizer>();
            player = new SoundPlayer();
            // If the resource is missing or not a byte array, the object stays usable but has no
            // stream and no timer; the null checks on timer in Play, Stop and Dispose cover that
            // case.
            if (!(localizer.GetObject(resourceName) is byte[] bytes))
                return;
            var duration = WavDuration(bytes);
            timer = new System.Timers.Timer(duration);
            timer.AutoReset = false;
            timer.Elapsed += this.TimerExpired;
            // Load runs inside the using block, before the memory stream is disposed.
            using (var stream = new MemoryStream(bytes))
            {
                player.Stream = stream;
                player.Load();
            }
        }
        /// <summary>
        /// Raised by System.Timers.Timer on a thread pool thread once the computed clip length has
        /// passed after Play.
        /// </summary>
        private void TimerExpired(object sender, ElapsedEventArgs _)
        {
            // Copying to a local means a concurrent unsubscribe cannot clear the field between the
            // null check and the call.
            var callback = playbackCompleted;
            callback?.Invoke();
        }

        /// <summary>
        /// Returns the clip length in whole milliseconds, rounded up. The offsets after "fmt " skip
        /// its 4-byte size field: +6 is channels, +8 sample rate, +18 bits per sample. After "data"
        /// the position is the data size field. Example: 2 channels, 44100 Hz, 16 bits gives 176400
        /// bytes per second, so 352800 data bytes give 2.0 s, which is 2000 ms.
        /// </summary>
        static int WavDuration(byte[] sound)
        {
            const int BitsPerByte = 8;

            var position = Id(sound, ResourceSound.fmtMagic);
            var channels = BitConverter.ToInt16(sound, position + 6);
            var sampleRate = BitConverter.ToInt32(sound, position + 8);
            var bitsPerSample = BitConverter.ToInt16(sound, position + 18);
            position = Id(sound, ResourceSound.dataMagic);
            var size = BitConverter.ToInt32(sound, position);
            Func<int, int, int, int> bytesPerSecond = (ch, sr, bps) => (ch * sr * bps) / BitsPerByte;
            return (int)Math.Ceiling((double)size / (double)bytesPerSecond(channels, sampleRate, bitsPerSample) * 1_000.0);
        }

        /// <summary>
        /// Linear byte-by-byte search for the ASCII id; throws when the id never occurs.
        /// </summary>
        private static int Id(byte[] sound, string name)
        {
            var position = 0;
            // Find id string
            while (position < sound.Length)
            {
                // Return the index just after the id, where the chunk size field starts.
                if (name.Select((c, i) => sound[position + i] == c).All(match => match))
                    return position + name.Length;
                position++;
            }
            throw new Exception($"Sound resource file is corrupt: can't locate {name}");
        }

        public void Play()
        {
            this.player.Play();
            timer?.Start();
        }

        public void Stop()
        {
            this.player.Stop();
            timer?.Stop();
            var callback = playbackCompleted;
            callback?.Invoke();
        }

        public event Action PlaybackCompleted
        {
            add
            {
                Action oldValue, newValue;
                // Lock-free update: if another thread replaced the delegate after it was read,
                // CompareExchange returns that newer value and the loop retries with it.
                do
                {
                    oldValue = this.playbackCompleted;
                    newValue = (Action)Delegate.Combine(oldValue, value);
                }
                while (oldValue != Interlocked.CompareExchange(ref this.playbackCompleted, newValue, oldValue));
            }

            remove
            {
                Action oldValue, newValue;
                do
                {
                    oldValue = this.playbackCompleted;
                    newValue = (Action)Delegate.Remove(oldValue, value);
                }
                while (oldValue != Interlocked.CompareExchange(ref this.playbackCompleted, newValue, oldValue));
            }
        }

        public void Dispose()
        {
            this.player.Dispose();
            if (timer != null)
            {
                timer.Elapsed -= this.TimerExpired;
                timer.Dispose();
            }
        }
    }

    internal sealed class MediaFileSound : ISound
    {
        private readonly MediaPlayer player;
        private readonly ISynchronizer synchronizer;
        private Action playbackCompleted;

        /// <summary>
        /// Throws FileNotFoundException before any main-thread work, then creates the MediaPlayer
        /// on the main thread and blocks on Result until it exists.
        /// </summary>
        public MediaFileSound(string filename)
        {
            synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
            if (!File.Exists(filename))
                throw new FileNotFoundException();
            player = synchronizer.InvokeOnMainThreadAsync(() =>
            {
                MediaPlayer player = new MediaPlayer();
                Uri uri = new Uri(filename);
                player.Open(uri);
                player.MediaEnded += this.MediaEnded;
                // A failed load or playback is reported through the same handler, so subscribers
                // get PlaybackCompleted instead of a separate error.
                player.MediaFailed += this.MediaEnded;
                return player;

            }).Result;
        }

        private void MediaEnded(object sender, EventArgs e)
        {
            this.ReportPlaybackCompleted();
        }

        public void Play()
        {
            this.synchronizer.InvokeOnMainThread(this.PlayCore);
        }

        public void Stop()
        {
            this.synchronizer.InvokeOnMainThread(this.StopCore);
        }

        private void ReportPlaybackCompleted()
        {
            // Subscribers run in the background, not on the main thread that raised MediaEnded or
            // ran StopCore.
            this.synchronizer.InvokeInBackground(this.ReportPlaybackCompletedCore);
        }

        public event Action PlaybackCompleted
        {
            add
            {
                Action oldValue, newValue;
                do
                {
                    oldValue = this.playbackCompleted;
                    newValue = (Action)Delegate.Combine(oldValue, value);
                }
                while (oldValue != Interlocked.CompareExchange(ref this.playbackCompleted, newValue, oldValue));
            }

            remove
            {
                Action oldValue, newValue;
                do
                {
                    oldValue = this.playbackCompleted;
                    newValue = (Action)Delegate.Remove(oldValue, value);
                }
                while (oldValue != Interlocked.CompareExchange(ref this.playbackCompleted, newValue, oldValue));
            }
        }

        public void Dispose()
        {
            // Stopping first reports completion to subscribers before the handlers are detached
            // and the player is closed on the main thread.
            this.Stop();
            this.synchronizer.InvokeOnMainThread(this.DisposeCore);
        }

        #region Core implementation.
        // These methods access the MediaPlayer and run on the thread
        // their respective counterparts dispatch them to.

        private void PlayCore()
        {
            this.player.Play();
        }

        private void StopCore()
        {
            this.player.Stop();
            this.ReportPlaybackCompleted();
        }

        private void ReportPlaybackCompletedCore()
        {
            if(this.playbackCompleted == null)
                return;
            this.playbackCompleted();
        }

        private void DisposeCore()
        {
            this.player.MediaEnded -= this.MediaEnded;
            this.player.MediaFailed -= this.MediaEnded;
            this.player.Close();
        }

        #endregion
    }
}
