/*
 * Declares P/Invoke entry points into the native ps4000a library for setting up and starting the
 * signal generator. Each call takes the open device's DriverHandle and returns the driver's status
 * code, which the caller must check, because nothing here throws on a failed status. The library
 * is loaded on the first call, so a missing library only shows up then, as a DllNotFoundException.
 */
using System.Runtime.InteropServices;
using Velbebex.Common.DalDefinitions;
using Velbebex.Drivers;

namespace Velbebex.GarraRio.Reactive.SignalGenerator
{
    /// <summary>
    /// The ps4000a driver's signal-generator calls, which 015's bindings (<see cref="Velbebex.Drivers.PS4000A"/>)
    /// do not declare; the parameters are those of the tree's ps4000 bindings of the same calls. Volts go as
    /// microvolts.
    /// </summary>
    internal static class SignalGeneratorDriver
    {
        /// <summary>
        /// The library name has no extension, so the platform's usual library naming and search
        /// rules find the file.
        /// </summary>
        private const string Driver = "ps4000a";

        [DllImport(Driver, EntryPoint = "ps4000aSetSigGenBuiltIn")]
        public static extern StandardDriverStatusCode SetSigGenBuiltIn(DriverHandle handle, int offsetVoltage, uint pkToPk, short waveType,
            float startFrequency, float stopFrequency, float increment, double dwellTime, short sweepType, short whiteNoise, uint shots,
            uint sweeps, short triggerType, short triggerSource, short extInThreshold);

        /// <summary>
        /// The waveform array is passed together with an explicit sample count. The count is not
        /// taken from the array, so the two must agree.
        /// </summary>
        [DllImport(Driver, EntryPoint = "ps4000aSetSigGenArbitrary")]
        public static extern StandardDriverStatusCode SetSigGenArbitrary(DriverHandle handle, int offsetVoltage, uint pkToPk,
            uint startDeltaPhase, uint stopDeltaPhase, uint deltaPhaseIncrement, uint dwellCount, short[] arbitraryWaveform,
            int arbitraryWaveformSize, short sweepType, short whiteNoise, short indexMode, uint shots, uint sweeps, short triggerType,
            short triggerSource, short extInThreshold);

        /// <summary>
        /// Returns the converted value through the out parameter. The value is only meaningful when
        /// the status code reports success.
        /// </summary>
        [DllImport(Driver, EntryPoint = "ps4000aSigGenFrequencyToPhase")]
        public static extern StandardDriverStatusCode SigGenFrequencyToPhase(DriverHandle handle, double frequency, short indexMode,
            uint bufferLength, out uint phase);

        [DllImport(Driver, EntryPoint = "ps4000aSigGenSoftwareControl")]
        public static extern StandardDriverStatusCode SigGenSoftwareControl(DriverHandle handle, short state);
    }
}
