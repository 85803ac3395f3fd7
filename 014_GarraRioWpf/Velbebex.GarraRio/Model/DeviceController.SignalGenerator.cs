using System;
using System.Linq;
using Velbebex.Common.DalDefinitions;
using Velbebex.GarraRio.Reactive.SignalGenerator;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// The signal generator of the device: <see cref="ApplySignalGenerator"/> sends the scope's generator
    /// settings, <see cref="TriggerSignalGenerator"/> is its manual trigger.
    /// </summary>
    public sealed partial class DeviceController
    {
        /// <summary>
        /// Sends the generator's settings to the device: its built-in wave, or the arbitrary waveform played at
        /// its frequency; a generator turned off gives 0 V. Does nothing without a device.
        /// </summary>
        /// <exception cref="ConverterDriverErrorException">The device refused the settings.</exception>
        public void ApplySignalGenerator()
        {
            var device = Device;
            if (device == null)
                return;
            var settings = ScopeModel.SignalGenerator;
            var microvolts = settings.Enabled ? settings.Amplitude * 1e6 : 0;
            var offset = (int)Math.Round(settings.Enabled ? settings.Offset * 1e6 : 0);
            var pkToPk = (uint)Math.Round(Math.Max(0, microvolts));
            var shots = (uint)Math.Max(0, settings.CyclesPerTrigger);
            var triggerType = (short)settings.TriggerType;
            var triggerSource = (short)settings.TriggerSource;
            var threshold = (short)Math.Round(settings.ExtTriggerThreshold * 1000);

            if (settings.Enabled && settings.WaveType == SignalGeneratorWaveType.Arbitrary)
            {
                var samples = settings.ArbitraryWaveform.Select(sample => (short)Math.Round(sample * short.MaxValue)).ToArray();
                Check(device, SignalGeneratorDriver.SigGenFrequencyToPhase(device.Handle, settings.Frequency, 0, (uint)samples.Length, out uint phase));
                Check(device, SignalGeneratorDriver.SetSigGenArbitrary(device.Handle, offset, pkToPk, phase, phase, 0, 0, samples, samples.Length,
                    0, 0, 0, shots, 0, triggerType, triggerSource, threshold));
            }
            else
            {
                var wave = settings.Enabled ? settings.WaveType : SignalGeneratorWaveType.DcVoltage;
                var frequency = (float)settings.Frequency;
                Check(device, SignalGeneratorDriver.SetSigGenBuiltIn(device.Handle, offset, pkToPk, (short)wave, frequency, frequency, 0, 0, 0, 0,
                    shots, 0, triggerType, triggerSource, threshold));
            }
        }

        /// <summary>
        /// The manual trigger: starts the output of a generator triggered on an edge; opens (true) or closes a
        /// gated one's gate.
        /// </summary>
        public void TriggerSignalGenerator(bool state)
        {
            var device = Device ?? throw new InvalidOperationException("No scope device is connected.");
            Check(device, SignalGeneratorDriver.SigGenSoftwareControl(device.Handle, (short)(state ? 1 : 0)));
        }
    }
}
