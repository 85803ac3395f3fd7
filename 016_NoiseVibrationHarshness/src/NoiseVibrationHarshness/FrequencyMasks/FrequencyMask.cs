using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.FrequencyMasks
{
    /// <summary>
    /// Represents the frequency mask. This is a maximum value limit a frequency component must not exceed (usually specified in dB).
    /// </summary>
    public class FrequencyMask
    {
        /// <summary>
        /// Written first by Save and compared first by Load; a stream that starts with any other
        /// string loads as null. Changing this value makes every previously saved mask unreadable.
        /// </summary>
        private const string CsvImportSignature = "2021-02-22";
        /// <summary>
        /// Holds a combination of <see cref="Unit"/> type and array of <see cref="MaskPoint"/>s scaled in relation to <see cref="Unit"/> type.
        /// </summary>
        private readonly ImmutableDictionary<System.Type, ImmutableArray<MaskPoint>> _maskPointsInFrequencyUnits;
        /// <summary>
        /// Holds the original list of <see cref="MaskPoint"/>s.
        /// </summary>
        private readonly ImmutableArray<MaskPoint> _maskPoints;
        /// <summary>
        /// <see cref="Unit"/> type in which the frequency values within <see cref="MaskPoint"/>s in <see cref="_maskPoints"/> were specified.
        /// </summary>
        private readonly UnitBase _originalFrequencyUnits;
        /// <summary>
        /// <see cref="Unit"/> type in which the <see cref="MaskPoint.LimitYValue"/> was specified.
        /// </summary>
        private readonly UnitBase _yLimitValueUnits;

        /// <summary>
        /// Initializes new instance of <see cref="FrequencyMask"/>. Do not use directly. Use <see cref="FrequencyMaskCsvDataImporter"/> to import custom <see cref="FrequencyMask"/>.
        /// </summary>
        /// <param name="maskPoints">List of <see cref="MaskPoint"/>s.</param>
        /// <param name="frequencyUnits"><see cref="Unit"/> type in which the frequency values within <see cref="MaskPoint"/> were specified.</param>
        /// <param name="yLimitValueUnits"><see cref="Unit"/> type in which the limit Y value was specified.</param>
        public FrequencyMask(ImmutableArray<MaskPoint> maskPoints, UnitBase frequencyUnits, UnitBase yLimitValueUnits)
        {
            // The points are kept exactly as given; the importer hands them over sorted ascending
            // by frequency with no duplicates, but this constructor does not check that.
            _maskPoints = maskPoints;
            _originalFrequencyUnits = frequencyUnits;
            _yLimitValueUnits = yLimitValueUnits;

            // Must run after the fields above are set, because it reads MaskPoints and
            // OriginalFrequencyUnits through their properties.
            _maskPointsInFrequencyUnits = BuildMaskPointsDictionary();
        }

        /// <summary>
        /// Initializes new instance of <see cref="FrequencyMask"/>. Do not use directly. Use <see cref="FrequencyMaskCsvDataImporter"/> to import custom <see cref="FrequencyMask"/>.
        /// </summary>
        /// <param name="maskPoints">List of <see cref="MaskPoint"/>s.</param>
        /// <param name="frequencyUnits"><see cref="Unit"/> type in which the frequency values within <see cref="MaskPoint"/> were specified.</param>
        /// <param name="yLimitValueUnits"><see cref="Unit"/> type in which the limit Y value was specified.</param>
        public FrequencyMask(IEnumerable<MaskPoint> maskPoints, UnitBase frequencyUnits, UnitBase yLimitValueUnits)
            : this(maskPoints.ToImmutableArray(), frequencyUnits, yLimitValueUnits)
        {
        }

        /// <summary>
        /// Imports the <see cref="FrequencyMask"/> from the specified CSV <paramref name="stream"/>.
        /// </summary>
        /// <param name="stream"> Stream of the CSV with the mask.</param>
        /// <returns> <see cref="FrequencyMask"/> from the CSV.</returns>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyMaskImportCsvFormattingException">Thrown when the frequency mask data defined in the CSV file are not in valid CSV format.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.MaskMustHaveAtLeastTwoMaskPointsException">Thrown when the imported and parsed mask does not have at least 2 <see cref="MaskPoint"/>s.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyMaskImportHeaderReadingException">Thrown when the frequency mask is missing header. Header line is the first line of the CSV and defines column titles. These are used to define what <see cref="Unit"/> is used in the particular column.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyColumnSpecifiesInappropriateUnitsException">Thrown when the frequency column's header defines incorrect <see cref="Unit"/> type.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyMaskImportValueParsingException">Thrown when the frequency mask has any corrupted piece of data.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyValueIsLessThanZeroException">Thrown when the value in the frequency column is below 0 Hz.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyMaskImportFrequencyValueDuplicatedException">Thrown when two rows of values contains the same frequency value.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyMaskImportMissingValueException">Thrown when the row within importing CSV file does not contain the same amount of value columns as defined in header row.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyMaskImportColumnIdentificationException">Columns of frequency and limit data has not been successfully identified. Head row must contain columns with word 'Frequency' and 'Limit'.</exception>
        public static FrequencyMask ImportCsvData(Stream stream)
        {
            FrequencyMaskCsvDataImporter importer = new FrequencyMaskCsvDataImporter();
            FrequencyMask imported = importer.Import(stream);
            // Imported masks start visible; a mask built with either constructor starts hidden
            // because the bool defaults to false.
            imported.Visible = true;

            return imported;
        }

        /// <summary>
        /// Loads the <see cref="FrequencyMask"/> from specified stream.
        /// </summary>
        /// <param name="stream"> Stream of serialized <see cref="FrequencyMask"/>.</param>
        /// <returns> <see cref="FrequencyMask"/> from the stream.</returns>
        public static FrequencyMask Load(Stream stream)
        {
            // Stays null when the signature does not match, so callers must handle a null result
            // even though the return type is not marked nullable.
            FrequencyMask? mask = null;

            // Reading always starts at the beginning of the stream, so the stream must be seekable
            // and hold a single mask at offset zero.
            stream.Position = 0;
            // The final true leaves the stream open when the reader is disposed, so the caller
            // keeps ownership of it.
            using (BinaryReader reader = new BinaryReader(stream, new System.Text.UTF8Encoding(), true))
            {
                var signature = reader.ReadString();
                if (signature == CsvImportSignature)
                {
                    // The reads must follow the exact order Save writes: signature, visibility,
                    // frequency units, limit units, points.
                    var visible = reader.ReadBoolean();
                    var originalFreqUnits = reader.ReadUnitBase();
                    var yLimitUnits = reader.ReadUnitBase();
                    mask = new FrequencyMask(reader.ReadMaskPoints(), originalFreqUnits, yLimitUnits)
                    {
                        Visible = visible
                    };
                }
            }

            return mask;
        }

        /// <summary>
        /// Gets the <see cref="MaskPoints"/> in the specifed <see cref="Unit"/>.
        /// </summary>
        /// <param name="units"> <see cref="Unit"/> for <see cref="MaskPoint"/> frequency.</param>
        /// <returns> <see cref="MaskPoint"/>s or <see langword="null"/> when the conversion fails.</returns>
        public ImmutableArray<MaskPoint>? GetMaskPointsInPreferredFrequencyUnits(UnitBase units)
        {
            // The lookup is by the exact runtime type, so a subclass of a supported unit finds
            // nothing and the method returns null.
            if (_maskPointsInFrequencyUnits.TryGetValue(units.GetType()!, out var translatedPoints))
                return translatedPoints;

            return null;
        }

        public void Save(Stream stream)
        {
            // Writing starts at offset zero and overwrites; bytes beyond the new end are not
            // truncated, so a longer older payload leaves trailing data.
            stream.Position = 0;
            // The final true leaves the stream open when the writer is disposed.
            using (BinaryWriter writer = new BinaryWriter(stream, new System.Text.UTF8Encoding(), true))
            {
                // The field order here is the file format and must match Load step for step.
                writer.Write(CsvImportSignature);
                writer.Write(Visible);
                writer.Write(OriginalFrequencyUnits);
                writer.Write(YLimitValueUnits);
                writer.Write(MaskPoints);
            }            
        }

        /// <summary>
        /// Builds the dictionary of the same <see cref="MaskPoints"/> scaled for each supported <see cref="Unit"/> type.
        /// </summary>
        private ImmutableDictionary<System.Type, ImmutableArray<MaskPoint>> BuildMaskPointsDictionary()
        {
            var dictionary = new Dictionary<System.Type, ImmutableArray<MaskPoint>>();

            // The entry for the original unit reuses the stored array without copying; the other
            // entries are derived from it.
            var originalUnitsType = this.OriginalFrequencyUnits.GetType()!;

            dictionary[originalUnitsType] = this.MaskPoints;

            var secondsFreqUnitType = typeof(FrequencyBase);
            var rpmFreqUnitType = typeof(FrequencyRpm);
            var cpmFreqUnitType = typeof(FrequencyCpm);

            // RPM and CPM share one scale, so both keys get the same array. For example, 2 Hz
            // becomes 120 in either unit, and 120 RPM becomes 2 Hz.
            if (originalUnitsType == secondsFreqUnitType)
            {
                // scale frequency values in seconds to both rpm and cpm
                var rpmAndCpm = ConvertSecondsToRpmOrCpm(this.MaskPoints);

                dictionary[rpmFreqUnitType] = rpmAndCpm;
                dictionary[cpmFreqUnitType] = rpmAndCpm;
            }
            else if (originalUnitsType == rpmFreqUnitType)
            {
                dictionary[cpmFreqUnitType] = this.MaskPoints;

                var secondsFreqUnits = ConvertRpmOrCpmToSeconds(this.MaskPoints);
                dictionary[secondsFreqUnitType] = secondsFreqUnits;
            }
            else if (originalUnitsType == cpmFreqUnitType)
            {
                dictionary[rpmFreqUnitType] = this.MaskPoints;

                var secondsFreqUnits = ConvertRpmOrCpmToSeconds(this.MaskPoints);
                dictionary[secondsFreqUnitType] = secondsFreqUnits;
            }

            // For any other original unit, the dictionary holds only that unit, and lookups for
            // the other frequency units return null.
            return ImmutableDictionary.ToImmutableDictionary(dictionary);
        }

        private static ImmutableArray<MaskPoint> ConvertSecondsToRpmOrCpm(ImmutableArray<MaskPoint> points)
        {
            // Converts cycles per second to per minute. For example, 1.5 Hz becomes 90.
            return points.Select(p => new MaskPoint(p.FrequencyValue * 60.0, p.LimitYValue)).ToImmutableArray();
        }

        private static ImmutableArray<MaskPoint> ConvertRpmOrCpmToSeconds(ImmutableArray<MaskPoint> points)
        {
            // Converts per minute to per second. For example, 90 RPM becomes 1.5 Hz.
            return points.Select(p => new MaskPoint(p.FrequencyValue / 60.0, p.LimitYValue)).ToImmutableArray();
        }

        public bool Visible { get; set; }

        /// <summary>
        /// All <see cref="MaskPoints"/>.
        /// </summary>
        public ImmutableArray<MaskPoint> MaskPoints => _maskPoints;
        /// <summary>
        /// Original <see cref="Unit"/> of frequency values.
        /// </summary>
        public UnitBase OriginalFrequencyUnits => _originalFrequencyUnits;
        /// <summary>
        /// <see cref="Unit"/> of <see cref="MaskPoint.LimitYValue"/>.
        /// </summary>
        public UnitBase YLimitValueUnits => _yLimitValueUnits;
    }
}
