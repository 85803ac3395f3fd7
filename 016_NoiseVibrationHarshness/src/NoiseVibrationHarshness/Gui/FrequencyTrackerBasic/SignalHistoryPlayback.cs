/*
 * Drives time-based playback of a SignalHistory. Each position change goes through ScrollData,
 * which stores CurrentSelection and m_Time and then raises SignalHistoryPlaybackUpdateEvent.
 * Playing runs on its own thread, which steps m_Time by PlaybackInterval every 250 ms until the
 * range ends or StopPlayback signals m_Kill. Forward playback also plays the enabled microphone
 * channels through SignalHistorySoundPlayer, which resamples, mixes and scales them to 16-bit
 * samples. SetSignalHistory must be called before any navigation. SignalHistoryPlaybackEventArgs
 * can also save and load a selection as two doubles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using QuavoRix;
using NoiseVibrationHarshness.SignalHistory;
using NoiseVibrationHarshness.VibrationSettings;
using Velbebex;
using BrivaVik.Signals;
using AdvancedOptions = NoiseVibrationHarshness.VibrationSettings.AdvancedOptions;
using HC = MelnoZa.Common.Interfaces;

namespace NoiseVibrationHarshness.Gui.FrequencyTrackerBasic
{
    public class SignalHistoryPlayback
	{
        /// <summary>
        /// Serves as both the time-axis step and the wall-clock tick length in seconds, so playback
        /// moves 0.25 time units every 250 ms. Seek multiplies its argument by this value.
        /// </summary>
        public const double PlaybackInterval = 0.25;

        private AdvancedOptions m_AdvancedOptions;
        /// <summary>
        /// Signalled by StopPlayback to end the loop at its next wait. Because it is manual-reset,
        /// it stays set until ThreadThis resets it before starting a new thread.
        /// </summary>
        private readonly ManualResetEvent m_Kill = new ManualResetEvent(false);
        private SignalHistory.SignalHistory m_SignalHistory;
        /// <summary>
        /// Written by the playback thread and read by
        /// IfPlayingForwardsThenStopAndImmediatelyPlayAgain on the caller's thread, which is why it
        /// is volatile.
        /// </summary>
        private volatile bool m_PlaybackForward = true;

        private double m_Time;
        private Thread m_Thread;

	    private bool m_IsFunctionGeneratorAudible;
	    private IVibrationSettings settings;

		/// <summary>
		/// Starts with a silent sound player and subscribes OnFunctionGeneratorUpdate to function
		/// generator changes in the settings.
		/// </summary>
		public SignalHistoryPlayback([NotNull] IVibrationSettings vibrationSettings)
		{
		    settings = vibrationSettings;
            m_SoundPlayer = new NullSignalHistorySoundPlayer();
		    vibrationSettings.AddFunctionGeneratorListener(
		       OnFunctionGeneratorUpdate);
		}

		public event EventHandler<SignalHistoryPlaybackEventArgs> SignalHistoryPlaybackUpdateEvent;

		/// <summary>
		/// Becomes false once the thread finishes on its own, even though m_Thread is only cleared
		/// by the next StopPlayback.
		/// </summary>
		public bool Playing => m_Thread != null && m_Thread.IsAlive;

        public SignalHistoryPlaybackEventArgs CurrentSelection { get; private set; }

        #region ISignalHistoryPlayback Members

		public void Rewind()
		{
			StopPlayback();
			// Stops any playback and jumps to the first time in the history.
			m_Time = m_SignalHistory.RangeX.Low;
			ScrollData(m_Time);
		}

		public void FastForwardToEnd()
		{
			StopPlayback();
			// Places the window so that it ends at the last sample: RangeX.High 10 with ScanTime 2
			// gives time 8. Unlike the end of PlaybackForwards, this result is not floored at
			// zero.
			m_Time = m_SignalHistory.RangeX.High - m_AdvancedOptions.ScanTime;
			ScrollData(m_Time);
		}
		

        /// <summary>
        /// Moves by value playback steps, so 4 shifts by 1.0 and -2 by -0.5. A target at or past
        /// RangeX.High, or below RangeX.Low, is silently ignored. Playback is not stopped, so a
        /// running thread keeps stepping from the new m_Time.
        /// </summary>
        public void Seek(double value)
		{
			double delta = value * PlaybackInterval;

		    double endTime = m_Time + delta;
		    if (endTime >= m_SignalHistory.RangeX.High || endTime < m_SignalHistory.RangeX.Low)
		    {
		        return;
		    }

            ScrollData(m_Time + delta);
		}

        /// <summary>
        /// Every position change passes through here. The selection and m_Time are set before the
        /// event fires, so handlers see a matching CurrentSelection. During playback, handlers run
        /// on the playback thread.
        /// </summary>
        public void ScrollData(double time, double duration)
        {
            CurrentSelection = new SignalHistoryPlaybackEventArgs(time, duration);
            m_Time = time;
            SignalHistoryPlaybackUpdateEvent?.Invoke(this, CurrentSelection);
        }

        public void ScrollData(double time)
        {
            ScrollData(time, m_AdvancedOptions.ScanTime);
        }

        public void ThreadedPlayBackwards()
		{
            ThreadThis(PlaybackBackwards);
		}

		public void ThreadedPlayForward()
		{
            ThreadThis(PlaybackForwards);
		}
        
		/// <summary>
		/// Blocks until the playback thread notices the kill signal and returns. That happens at
		/// its next wait, so it takes at most one interval plus the time of any handler that is
		/// running.
		/// </summary>
		public void StopPlayback()
		{
			m_Kill.Set();
			m_Thread?.Join();
			m_Thread = null;
		}

        /// <summary>
        /// Restarts only when playback is forward and still running. The restart fetches a new
        /// signal section and builds a new sound player from the current m_Time.
        /// </summary>
        public void IfPlayingForwardsThenStopAndImmediatelyPlayAgain()
        {
            if (!m_PlaybackForward)
            {
                return;
            }

            if (!Playing)
            {
                return;
            }

            StopPlayback();
            ThreadedPlayForward();
        }

        public void ClearCurrentSelection()
        {
            CurrentSelection = null;
        }

        #endregion

        /// <summary>
        /// Must be called before navigation or playback, because those methods dereference both
        /// fields.
        /// </summary>
        internal void SetSignalHistory(SignalHistory.SignalHistory signalHistory, AdvancedOptions advancedOptions)
		{
			m_SignalHistory = signalHistory;
			m_AdvancedOptions = advancedOptions;
		}

        /// <summary>
        /// Stopping first keeps at most one playback thread alive. The reset must come after the
        /// stop, because StopPlayback leaves m_Kill signalled.
        /// </summary>
        private void ThreadThis(ThreadStart threadStart)
		{
			StopPlayback();
            m_Kill.Reset();
            m_Thread = new Thread(threadStart) {Name = "Playback Thread"};
	        m_Thread.Start();
		}

        #region Sound

        private ISignalHistorySoundPlayer m_SoundPlayer;

	    private void OnFunctionGeneratorUpdate(FunctionGeneratorState functionTestElement)
	    {
	        // The generator counts as audible when it is active and not muted.
	        m_IsFunctionGeneratorAudible = functionTestElement.Active && !functionTestElement.Muted;
        }
        #endregion

		private void PlaybackForwards()
		{
            // Returns without playing if there is no history, or if its signal list has no
            // non-null entry.
            if (m_SignalHistory == null || m_SignalHistory.Signal == null ||
                m_SignalHistory.Signal.NotNull().FirstOrDefault() == null)
		    {
		        return;
		    }

			bool killed = false;

			double sampleX = m_SignalHistory.RangeX.High;
			double duration;
			double sectionStart;
		    // Fetches the signals from m_Time to the end. The length is clamped at zero when
		    // m_Time is already past the end.
		    SignalF[] signals = m_SignalHistory.SubSignalSectionAtTime(m_Time, Math.Max(sampleX - m_Time, 0), false, out duration, out sectionStart);
			if (signals == null || signals.Length == 0)
			{
				return;
			}

		    var micSignals = signals.ToArray();
            m_PlaybackForward = true;

		    // Keeps only the enabled microphone channels by using each enabled index into the
		    // returned section, so every such index must fall within that array.
		    var enabledSignals = m_SignalHistory.GetEnabledMicChannelIndexes()
		        .Select(a => micSignals[a])
		        .ToList();

		    if (enabledSignals.Count > 0)
		    {
		        // The player starts its audio in its constructor, so sound begins just before the
		        // first ScrollData.
		        m_SoundPlayer = new SignalHistorySoundPlayer(enabledSignals,
		            m_SignalHistory.SampleRate,
		            m_SignalHistory.PeakTotalMicrophoneIntensity());
            }
		    else
		    {
		        m_SoundPlayer = new NullSignalHistorySoundPlayer();
		    }
            // The finally disposes the player and stops its audio whether the loop runs to the
            // end, is killed, or a handler throws.
            try
            {
                while (m_Time < sampleX)
                {
                    int tick = Environment.TickCount;

                    ScrollData(m_Time, m_AdvancedOptions.ScanTime);

                    // Waits out the rest of the 250 ms tick after the time spent in ScrollData:
                    // handlers taking 40 ms leave a 210 ms wait, and 300 ms leaves 0. A true
                    // result means StopPlayback fired.
                    killed = m_Kill.WaitOne((int)Math.Max(0, (PlaybackInterval * 1000) - (Environment.TickCount - tick)), false);

                    if (killed)
                    {
                        break;
                    }

                    // Clamped so the last step lands exactly on the end. From 9.9 with an end of
                    // 10, m_Time becomes 10, and the loop then exits without showing that
                    // position.
                    m_Time = Math.Min(m_Time + PlaybackInterval, sampleX);
                }

            }
            finally
		    {
                m_SoundPlayer.Dispose();
            }

            // After a natural finish, the view jumps to the final ScanTime window, floored at 0:
            // end 10 with ScanTime 2 gives 8, and end 1 with ScanTime 2 gives 0. A killed run
            // keeps its position.
            if (!killed)
			{
				double tMin = m_SignalHistory.RangeX.High - m_AdvancedOptions.ScanTime;
				m_Time = Math.Max(tMin, 0);
				ScrollData(m_Time);
			}
		}

		private void PlaybackBackwards()
		{
            // Plays back without sound, showing each position and then stepping back 0.25 while
            // m_Time is at or above RangeX.Low.
            m_PlaybackForward = false;

			double time = m_SignalHistory.RangeX.Low;

			while (m_Time >= time)
			{
                int tick = Environment.TickCount;

				ScrollData(m_Time, m_AdvancedOptions.ScanTime);
                
                if (m_Kill.WaitOne((int)Math.Max(0, (PlaybackInterval * 1000) - (Environment.TickCount - tick)), false))
                {
                    break;
                }

			    m_Time -= PlaybackInterval;
			}
		}
    }

    /// <summary>
    /// Holds an unchanging playback window, given as a start Time and a Duration on the history's
    /// time axis.
    /// </summary>
    public class SignalHistoryPlaybackEventArgs : EventArgs
	{
		private readonly double duration;
		private readonly double time;

		public SignalHistoryPlaybackEventArgs(double time, double duration)
		{
			this.time = time;
			this.duration = duration;
		}

		public double Duration => duration;

	    public double Time => time;

	    /// <summary>
	    /// Writes Duration and then Time. A null selection is stored as two NaNs so that Load can
	    /// recognise it.
	    /// </summary>
	    public static void Save(BinaryWriter writer, SignalHistoryPlaybackEventArgs e)
		{
			if (e == null)
			{
				writer.Write(double.NaN);
				writer.Write(double.NaN);
				return;
			}
			writer.Write(e.Duration);
			writer.Write(e.Time);
		}

		/// <summary>
		/// Reads in the same order Save writes. It returns null for the NaN marker, or when the
		/// stream ends before both values have been read.
		/// </summary>
		public static SignalHistoryPlaybackEventArgs Load(BinaryReader reader)
		{
			try
			{
				double duration = reader.ReadDouble();
				double time = reader.ReadDouble();

				if (double.IsNaN(duration) || double.IsNaN(time))
				{
					return null;
				}

				return new SignalHistoryPlaybackEventArgs(time, duration);
			}
			catch (EndOfStreamException)
			{
				return null;
			}
		}
	}

    /// <summary>
    /// Owns one audio instance, which starts playing when the player is constructed and is released
    /// when it is disposed.
    /// </summary>
    public class SignalHistorySoundPlayer : ISignalHistorySoundPlayer, IDisposable
    {
        /// <summary>
        /// The full-scale 16-bit value, 32767, that a mixed value equal to the peak intensity maps
        /// to.
        /// </summary>
        private const short AMPLITUDE = Int16.MaxValue;

        private readonly HC.INAudio _iNaudio;

        public SignalHistorySoundPlayer(List<SignalF> signals,
            int playbackSampleRate, double prefilteredPeakIntensity)
        {
            // An empty or null list gets a null audio instance, so Dispose still has something to
            // release.
            if (signals == null || signals.Count == 0)
            {
                _iNaudio = SimpleIoC.Current.Resolve<HC.INAudioManager>().CreateNullInstance;
                return;
            }

            var audio = ResampleSignals(signals, playbackSampleRate, prefilteredPeakIntensity);
            _iNaudio = SimpleIoC.Current.Resolve<HC.INAudioManager>().CreateInstance;
            _iNaudio.PlayAudio(audio, audio.Length, playbackSampleRate);
        }

        /// <summary>
        /// Acts as a backstop. Dispose suppresses it once the player has been released explicitly.
        /// </summary>
        ~SignalHistorySoundPlayer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Resamples every signal to the length of the longest one, and sums them, returning the result.
        /// </summary>
        private static short[] ResampleSignals(List<SignalF> signals, int sampleRate, double maxIntensity)
        {
            // The output length covers the longest signal in time, since Data.Length*ScaleX is its
            // duration. For example, 1000 samples at ScaleX 0.001 last 1 s, which at 44100 Hz
            // gives 44100 output samples.
            int destSignalLength = (int)Math.Ceiling(signals.Max(a => a.Data.Length * a.ScaleX) * sampleRate);
            var result = new float[destSignalLength];

            foreach (var signal in signals)
            {
                if (signal == null || signal.Data == null)
                {
                    continue;
                }

                var data = signal.Data;
                // Gives how many source samples to advance per output sample. With ScaleX 0.001 at
                // 44100 Hz this is about 0.0227, so each source sample spans about 44 output
                // samples.
                var soundSignalTimePerSample = 1 / signal.ScaleX / sampleRate;
                var sampleCount = data.Length;

                for (int i = 0; i < destSignalLength; i++)
                {
                    var pos = i * soundSignalTimePerSample;

                    // Interpolates linearly between neighbouring source samples: pos 2.3 takes 0.7
                    // of sample 2 and 0.3 of sample 3. Indices past the end read as 0, so shorter
                    // signals are padded with silence in the mix.
                    double floor = Math.Floor(pos);
                    var right = pos - floor;
                    var left = 1 - right;

                    var first = (int)floor;
                    var last = first + 1;

                    var a = first >= 0 && first < sampleCount ? data[first] : 0;
                    var b = last >= 0 && last < sampleCount ? data[last] : 0;

                    var interpolate = a * left + b * right;

                    result[i] += (float)interpolate;
                }
            }

            // Scales so that a mixed value equal to maxIntensity becomes 32767. With maxIntensity
            // 2, a value of 1 gives 16383.5, which Math.Round's default to-even rounding turns
            // into 16384.
            double untruncateScale = AMPLITUDE / maxIntensity;
            var finalResult = new short[destSignalLength];

            for (int i = 0; i < destSignalLength; i++)
            {
                double dd = result[i] * untruncateScale;
                finalResult[i] = (short)Math.Round(dd);
            }

            return finalResult;
        }

        private bool disposed;

        /// <summary>
        /// The flag makes repeated Dispose calls and the finalizer release the audio instance only
        /// once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            _iNaudio?.Dispose();
        }
    }
}
