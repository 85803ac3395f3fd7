/*
 * Loads a WAV file into SoundControl through its open dialog and checks the description fields and
 * the signal it hands on, and checks a zero-length frequency sweep. A WinForms timer finds the
 * modal open dialog and fills it, because clicking Load does not return while that dialog is
 * shown. The signal reaches the test through NewSignalUpdateEvent when Add is clicked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BrivaVik.Signals;
using NAudio.Wave;
using NoiseVibrationHarshness.Gui;
using Xunit;
using Settings = NoiseVibrationHarshness.VibrationSettings.VibrationSettings;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// Load Audio File: a WAV file chosen in the open dialog is described (channels, rate, length) and handed
    /// to the analysis as a signal. (Play needs NAudio's WaveOut, i.e. winmm, which Mono lacks.)
    /// </summary>
    public class DataAudioFileTests
    {
        /// <summary>
        /// Yields each child and then its own descendants, depth first.
        /// </summary>
        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        [Fact]
        public void WavFileChosenInTheDialogIsLoadedAndHandedOnAsASignal()
        {
            // Registers NAudioManager for INAudioManager only when nothing is registered yet, so
            // an existing registration from another test is kept.
            if (!Velbebex.SimpleIoC.Current.CanResolve<MelnoZa.Common.Interfaces.INAudioManager>())
                Velbebex.SimpleIoC.RegisterSingleton<MelnoZa.Common.Interfaces.INAudioManager, MelnoZa.Common.Audio.NAudioManager>();
            var wav = Path.Combine(Path.GetTempPath(), "nvh-audio-" + Guid.NewGuid().ToString("N") + ".wav");
            // Writes 12000 mono 16-bit samples at 8000 Hz: 1.5 seconds of a 50 Hz sine at half
            // amplitude.
            using (var writer = new WaveFileWriter(wav, new WaveFormat(8000, 16, 1)))
                for (int i = 0; i < 12000; i++)
                    writer.WriteSample((float)(0.5 * Math.Sin(2 * Math.PI * 50 * i / 8000.0)));

            using (var form = new Form())
            {
                // The control is placed on a shown form so its buttons can be clicked.
                var sound = new SoundControl(new Settings(new AftermarketFeatures()));
                form.Controls.Add(sound);
                form.Show();
                Signal handed = null;
                int rate = 0;
                sound.NewSignalUpdateEvent += (signal, sampleRate) => { handed = signal; rate = sampleRate; };

                // The user picks the file in the open dialog (Mono's managed file dialog).
                var timer = new Timer { Interval = 200 };
                // Each 200 ms tick looks for a visible modal form with an Open button and does
                // nothing until one appears; it runs on the UI thread while the Load click is
                // blocked.
                timer.Tick += (o, e) =>
                {
                    // The "&" mnemonic marker is removed, so a caption of "&Open" still matches.
                    Button Open(Form f) => All(f).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Open");
                    var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && Open(f) != null);
                    if (dialog == null) return;
                    timer.Stop();
                    // The path goes into the first editable (DropDown style) combo box of the
                    // dialog.
                    All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = wav;
                    Open(dialog).PerformClick();
                };
                timer.Start();
                // Blocks until the open dialog closes after Open is clicked.
                All(sound).OfType<Button>().Single(b => b.Name == "buttonLoad").PerformClick();
                timer.Dispose();

                // 12000 samples at 8000 Hz last 1.5 seconds, but the length box shows "1s", so the
                // length is displayed in whole seconds without rounding up.
                Assert.Equal(new[] { Path.GetFileName(wav), "1", "8000", "1s" },
                    new[] { "textBoxFilename", "textBoxAudioNoChannels", "textBoxAudioSampleRate", "textBoxAudioNumberOfSamples" }
                        .Select(n => All(sound).Single(c => c.Name == n).Text));

                // Add raises NewSignalUpdateEvent, filling handed and rate.
                All(sound).OfType<Button>().Single(b => b.Name == "buttonAdd").PerformClick();
                Assert.Equal(8000, rate);
                Assert.Equal(12000, handed.Length);
                // The signal's x range ends at 12000 / 8000 = 1.5, so its x axis is in seconds.
                Assert.Equal(1.5, handed.RangeX.High, 2);
            }
        }

        /// <summary>The function generator swept to a frequency over no time goes straight to that frequency.</summary>
        [Fact]
        public void FunctionGeneratorSweepOverNoTimeEndsAtItsTarget()
        {
            using (var generator = new NoiseVibrationHarshness.Gui.FunctionGenerator.FunctionGenerator(null))
            {
                // With a zero duration the first update lands on the 300 Hz target and ends the
                // sweep.
                generator.StartSweepFromCurrentFrequency(300, TimeSpan.Zero);
                generator.UpdateFrequencyForSweep();
                Assert.Equal(300f, generator.FrequencyInHz);
                Assert.False(generator.PerformingSweep);
            }
        }
    }
}
