/*
 * Loads an audio file into the control, shows its channel count, sample rate, duration and file
 * name, plays or stops it, and can pass the loaded samples on as a signal through
 * NewSignalUpdateEvent. The control always holds one player object in _currentAudioPlayer. It is a
 * null instance when idle and a new real instance for each playback, and ChangeToNullPlayer puts
 * the idle one back and resets the Play caption. _currentAudioData is replaced only when a file
 * loads without throwing, and Play and the toggle button stay disabled until the first successful
 * load.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.VibrationSettings;
using Velbebex;
using Velbebex.Common;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.Gui
{
    public partial class SoundControl : UserControl
    {
        private INAudio _currentAudioPlayer;
        private IVibrationSettings _vibrationSettings;
        private bool _soundActive;
        private INAudioData _currentAudioData;
        private Action<Signal, int> _newSignalUpdateEvent;

        /// <summary>
        /// Chains to the private constructor so the designer layout exists before any control is
        /// touched; the listener added here is removed again in the Disposed handler.
        /// </summary>
        public SoundControl(IVibrationSettings vibrationSettings) : this()
        {
            _currentAudioPlayer = SimpleIoC.Current.Resolve<INAudioManager>().CreateNullInstance;
            // Placeholder data so _currentAudioData is never null before a file is loaded;
            // OnPushToTrim_Click checks for zero-length data before using it.
            _currentAudioData = _currentAudioPlayer.CreateSignalFromFile(string.Empty);
            _btnToggle.Enabled = buttonPlay.Enabled = false;
            _vibrationSettings = vibrationSettings;
            vibrationSettings.AddFunctionGeneratorListener(OnFunctionGeneratorStateChanged);
            Disposed += SoundControl_Disposed;
        }

        private SoundControl()
        {
            InitializeComponent();
        }

        public event Action<Signal, int> NewSignalUpdateEvent
        {
            add { _newSignalUpdateEvent += value; }
            remove { _newSignalUpdateEvent -= value; }
        }

        /// <summary>
        /// Wraps the raw samples in a signal whose x step is one sample period, so x runs in
        /// seconds: at 44100 Hz each step is about 22.7 microseconds.
        /// </summary>
        private static SignalS CreateSignalS(INAudioData audioData)
        {
            var signal = new SignalS(audioData.Data.Length)
            {
                Data = audioData.Data,
                ScaleX = 1.0 / audioData.SampleRate,
                OffsetX = 0.0
            };
            signal.Invalidate();
            return signal;
        }

        private void UnsubscribeEvents()
        {
            _vibrationSettings.RemoveFunctionGeneratorListener(OnFunctionGeneratorStateChanged);
            _currentAudioPlayer.Stop();
            _textBoxAudioNoChannels.Text = string.Empty;
            _textBoxAudioSampleRate.Text = string.Empty;
            _textBoxAudioNumberOfSamples.Text = string.Empty;
        }

        private void OnFunctionGeneratorStateChanged(FunctionGeneratorState functionGeneratorState)
        {
            _soundActive = functionGeneratorState.Active && !functionGeneratorState.Muted;
        }

        /// <summary>
        /// The filename only feeds the display; the data must already be in _currentAudioData.
        /// Duration is built from the minutes and seconds parts of TotalTime: 75 s gives "1m15s",
        /// 60 s gives "1m0s", and anything under one second leaves the box empty.
        /// </summary>
        private void LoadFile(string filename)
        {
            _textBoxAudioNoChannels.Text = _currentAudioData.Channels.ToString();
            _textBoxAudioSampleRate.Text = _currentAudioData.SampleRate.ToString();
            _textBoxAudioNumberOfSamples.Text = string.Empty;
            if (_currentAudioData.TotalTime.TotalMinutes >= 1)
            {
                _textBoxAudioNumberOfSamples.Text += _currentAudioData.TotalTime.Minutes + "m";
            }

            if (_currentAudioData.TotalTime.TotalSeconds >= 1)
            {
                _textBoxAudioNumberOfSamples.Text += _currentAudioData.TotalTime.Seconds + "s";
            }

            _textBoxFilename.Text = Path.GetFileName(filename);
            _btnToggle.Enabled = buttonPlay.Enabled = true;
        }

        private void buttonLoad_Click(object sender, EventArgs e)
        {
            var openFileDialog = new OpenFileDialog()
            {
                Title = Resources.SoundLoadWaveFileTitle,
                Filter = "Audio Files|*.wav;*.mp3"
            };
            if (openFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            try
            {
                var file = openFileDialog.FileName;

                // Old playback is stopped and the idle player restored before the data is swapped,
                // so the Play caption matches the state.
                _currentAudioPlayer.Stop();
                ChangeToNullPlayer();
                // If this throws, the assignment and LoadFile are skipped, so the previous data
                // and text boxes stay as they were.
                _currentAudioData = SimpleIoC.Current.Resolve<INAudioManager>().CreateInstance.CreateSignalFromFile(file);

                LoadFile(file);
            }
            catch (FileLoadException ex)
            {
                var message = Resources.SoundLoadFileError + ex;
                MessageBox.Show(message, Resources.SoundFileLoadException);
                Tracer.WriteLine(TraceLevel.Info, message, true);
            }
            catch (Exception ex)
            {
                Tracer.WriteException("Unable to load audio file.", ex, true);
                MessageBox.Show(Resources.SoundInvalidWaveHeader, Resources.SoundLoadInvalidFileError);
            }
        }

        private void buttonPlay_Click(object sender, EventArgs e)
        {
            // The type of the held player stands for the play state: a real player means this
            // click is a stop request.
            if (_currentAudioPlayer is MelnoZa.Common.Audio.NAudio)
            {
                _currentAudioPlayer.Stop();
                ChangeToNullPlayer();
                return;
            }

            _currentAudioPlayer = SimpleIoC.Current.Resolve<INAudioManager>().CreateInstance;
            // ChangeToNullPlayer is handed to PlayAudio as its callback; on a false return it is
            // called here directly and an error is shown.
            var success = _currentAudioPlayer.PlayAudio(_currentAudioData, ChangeToNullPlayer);
            if (success)
            {
                buttonPlay.Text = Resources.SoundStopText;
                return;
            }

            ChangeToNullPlayer();
            MessageBox.Show(Resources.SoundPlayErrorMessage, Resources.AudioPlaybackProblem, MessageBoxButtons.OK);
        }

        private void ChangeToNullPlayer()
        {
            _currentAudioPlayer = SimpleIoC.Current.Resolve<INAudioManager>().CreateNullInstance;
            buttonPlay.Text = Resources.SoundPlayText;
        }

        private void RefreshEventSignal(SignalS audioSignal, int sampleRate)
        {
            _newSignalUpdateEvent?.Invoke(audioSignal, sampleRate);
        }

        /// <summary>
        /// Sends the whole loaded recording, not a slice, to subscribers together with its sample
        /// rate.
        /// </summary>
        private void OnPushToTrim_Click(object sender, EventArgs e)
        {
            if (_currentAudioData.Data.Length == 0)
            {
                MessageBox.Show("Unable to create the signal");
                return;
            }

            var frameSignal = CreateSignalS(_currentAudioData);
            RefreshEventSignal(frameSignal, _currentAudioData.SampleRate);
        }

        /// <summary>
        /// Removes the settings listener, stops any playback and clears the info boxes.
        /// </summary>
        private void SoundControl_Disposed(object sender, EventArgs e)
        {
            UnsubscribeEvents();
        }
    }
}
