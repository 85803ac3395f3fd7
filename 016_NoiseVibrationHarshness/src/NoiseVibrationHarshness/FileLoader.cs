/*
 * Keeps the reader, minor version and settings for one .pddata body. At load time it adds the tach
 * controller, road speed units and appended data reader, and passes them all to
 * SignalHistory.LoadV3.
 */
using System.IO;
using BrivaVik.Units;
using MelnoZa.Common;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VibrationSettings;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// Reads the signal history of a version 3 or 4 .pddata body (written by <see cref="SignalHistoryWriter"/>).
    /// </summary>
    internal class FileLoader
    {
        private readonly IVibrationSettings _vibrationSettings;
        private readonly BinaryReader _reader;
        private readonly int _minor;
        private readonly NvhFileVersion _fileVersion;

        public FileLoader(IVibrationSettings vibrationSettings, BinaryReader reader, int minor, NvhFileVersion fileVersion)
        {
            _vibrationSettings = vibrationSettings;
            _reader = reader;
            _minor = minor;
            _fileVersion = fileVersion;
        }

        public SignalHistory.SignalHistory LoadSignalHistory(ITachController tachController, UnitBase roadSpeedUnits,
            AppendedFileDataReader appendedFileDataReader)
        {
            // Both version 3 and 4 bodies go through LoadV3. Reading continues from the reader's
            // current position, so everything before the signal history must already have been
            // read.
            return SignalHistory.SignalHistory.LoadV3(_reader, _minor, _vibrationSettings, tachController, roadSpeedUnits,
                appendedFileDataReader);
        }
    }
}
