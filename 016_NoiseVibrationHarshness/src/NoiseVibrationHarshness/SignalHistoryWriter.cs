using System;
using System.Collections.Generic;
using System.IO;
using NoiseVibrationHarshness.SignalHistory;
using NoiseVibrationHarshness.VehicleDetails;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// Writes a recording to a .pddata stream in the layout <see cref="VibrationAnalyser.LoadVersionManager"/> reads:
    /// plug-in name, major and minor version, the XML settings (version 4), the signal history, the powertrain
    /// and current gear, the pulley values and the view state.
    /// </summary>
    internal class SignalHistoryWriter
    {
        /// <summary>
        /// Version 4 (XML settings ahead of the version 3 body), minor 11 (engine position and pulley values
        /// inside the powertrain).
        /// </summary>
        public static readonly Version FormatVersion = new Version(4, 11);

        private readonly BinaryWriter _writer;
        private readonly string _name;

        public SignalHistoryWriter(BinaryWriter writer, string name)
        {
            _writer = writer;
            _name = name;
        }

        public void Save(ISignalHistorySavable signalHistory, FrequencyTrackerUserInterface signalView, IPowertrain powertrain, int currentGear,
            string settingsXml, Dictionary<string, byte[]> filesToEmbed)
        {
            _writer.Write(_name);
            _writer.Write(FormatVersion.Major);
            _writer.Write(FormatVersion.Minor);
            _writer.Write(settingsXml);
            SignalHistory.SignalHistory.Save(signalHistory, _writer, filesToEmbed);
            powertrain.WriteBinary(_writer);
            _writer.Write(currentGear);
            powertrain.Engine.PulleyValues.WriteBinary(_writer);
            signalView.SaveState(_writer, filesToEmbed);
        }
    }
}
