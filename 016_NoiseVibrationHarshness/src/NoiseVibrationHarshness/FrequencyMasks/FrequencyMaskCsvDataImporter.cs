using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.Linq;
using QuavoRix.CsvSupport.CsvReader;
using MelnoZa.Common.Properties;
using NoiseVibrationHarshness.FrequencyMasks.Exceptions;
using Velbebex.Automotive.DSP;
using static Velbebex.Automotive.DSP.Decibel;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.FrequencyMasks
{
    /// <summary>
    /// Keeps state from the most recent import in its fields, so a single instance must not run two
    /// imports at the same time.
    /// </summary>
    public class FrequencyMaskCsvDataImporter
    {
        private Stream? _stream;

        private int _frequencyColumnIndex;
        private int _limitColumnIndex;

        private UnitBase? _frequencyUnitBase;
        private UnitBase? _limitUnitBase;

        /// <summary>
        /// Initializes new instance of <see cref="FrequencyMaskCsvDataImporter"/>.
        /// </summary>
        public FrequencyMaskCsvDataImporter()
        {
            // Sets the column indices to -1 and the units to null, which is the "not identified"
            // state the header checks rely on.
            Reset();
        }

        /// <summary>
        /// Index of frequency column.
        /// </summary>
        public int FrequencyColumnIndex
        {
            get => _frequencyColumnIndex;
            private set => _frequencyColumnIndex = value;
        }
        /// <summary>
        /// Index of limit column.
        /// </summary>
        public int LimitColumnIndex
        {
            get => _limitColumnIndex;
            private set => _limitColumnIndex = value;
        }

        /// <summary>
        /// <see cref="Unit"/> of frequency column.
        /// </summary>
        public UnitBase FrequencyColumnUnits
        {
            get => _frequencyUnitBase!;
            private set => _frequencyUnitBase = value;
        }

        /// <summary>
        /// <see cref="Unit"/> of limit column.
        /// </summary>
        public UnitBase LimitColumnUnits
        {
            get => _limitUnitBase!;
            private set => _limitUnitBase = value;
        }

        /// <summary>
        /// Imports <see cref="FrequencyMask"/> from specified CSV <paramref name="stream"/>.
        /// </summary>
        /// <param name="stream"><see cref="Stream"/> with the data of the frequency mask. Can not be null.</param>
        /// <returns> <see cref="FrequencyMask"/> from CSV.</returns>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyMaskImportCsvFormattingException">Thrown when the frequency mask data defined in the CSV file are not in valid CSV format.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.MaskMustHaveAtLeastTwoMaskPointsException">Thrown when the imported and parsed mask does not have at least 2 <see cref="MaskPoint"/>s.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyMaskImportHeaderReadingException">Thrown when the frequency mask is missing header. Header line is the first line of the CSV and defines column titles. These are used to define what <see cref="Unit"/> is used in the particular column.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyColumnSpecifiesInappropriateUnitsException">Thrown when the frequency column's header defines incorrect <see cref="Unit"/> type.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyMaskImportValueParsingException">Thrown when the frequency mask has any corrupted piece of data.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyValueIsLessThanZeroException">Thrown when the value in the frequency column is below 0 Hz.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyMaskImportFrequencyValueDuplicatedException">Thrown when two rows of values contains the same frequency value.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyMaskImportMissingValueException">Thrown when the row within importing CSV file does not contain the same amount of value columns as defined in header row.</exception>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyMaskImportColumnIdentificationException">Columns of frequency and limit data has not been successfully identified. Head row must contain columns with word 'Frequency' and 'Limit'.</exception>
        public FrequencyMask Import(Stream stream)
        {
            // Clears anything left over from a previous import, so an earlier header can never
            // supply the columns or units.
            Reset();

            _stream = stream;

            // The last argument presumably makes the reader treat the first line as a header;
            // ReadHeader reads that line before any data.
            var reader = new CsvReader(_stream, ',', '"', true, true);

            // The header must be read first because ReadData depends on the column indices it
            // sets.
            ReadHeader(reader);
            var points = ReadData(reader);

            return new FrequencyMask(
                points,
                FrequencyColumnUnits,
                LimitColumnUnits);
        }

        private void Reset()
        {
            _stream = null;

            FrequencyColumnIndex = -1;
            LimitColumnIndex = -1;

            // The properties do not accept null by their declared types, but the backing fields
            // are nullable; this null is the "unknown" state that
            // IdentifyUnitsOfFrequencyAndLimitColumns tests for.
            FrequencyColumnUnits = null;
            LimitColumnUnits = null;
        }

        private ImmutableArray<MaskPoint> ReadData(CsvReader reader)
        {
            var points = new List<MaskPoint>();

            while (reader.ReadLine(out var values))
            {
                // check reader state
                if (reader.LastError != null)
                {
                    throw new FrequencyMaskImportCsvFormattingException(
                        Resources.FftLineGraphFrequencyMaskCsvFileFormatError,
                        reader);
                }

                // get values as strings for cleaner read operations
                var stringValues = values.Select(v => v.Text.Trim()).ToArray();

                // due to usage of csv reader with containment of headers
                // even empty lines must be read explicitly in order not to
                // raise exception
                if (stringValues.Sum(s => s.Length) == 0)
                {
                    // A row whose cells are all blank after trimming is skipped, so it does not
                    // count toward the two-point minimum.
                    continue;
                }

                // Zero-based, as the reader reports it; the exceptions add 1 when they build their
                // messages.
                var rowIndex = values[0].RowIndex;
                // check whether all columns are represented within the line
                if (FrequencyColumnIndex >= values.Count || LimitColumnIndex >= values.Count)
                {
                    throw new FrequencyMaskImportMissingValueException(
                        Resources.FftLineGraphFrequencyMaskCsvValueMissing,
                        rowIndex);
                }

                // parse the frequency value
                var frequencyValue = ParseDouble(
                    values[FrequencyColumnIndex]
                    , stringValues[FrequencyColumnIndex]);

                // parse the limit value
                var limitValue = ParseDouble(
                    values[LimitColumnIndex]
                    , stringValues[LimitColumnIndex]);

                // Checked after both values parse, so a row whose text fails to parse reports a
                // parse error rather than a negative-frequency error. Zero is allowed.
                if (frequencyValue < 0)
                {
                    throw new FrequencyValueIsLessThanZeroException(
                        Resources.FftLineGraphFrequencyMaskFrequencyValueLessThanZero,
                        rowIndex);
                }

                // create point
                var point = new MaskPoint(frequencyValue, limitValue);

                // add the point
                points.Add(point);
            }

            // check mask point count
            if (points.Count < 2)
            {
                throw new MaskMustHaveAtLeastTwoMaskPointsException(
                    Resources.FftLineGraphFrequencyMaskAtLeastTwoDataRowsRequired);
            }

            // order ascending by frequency
            var sorted = points.OrderBy(p => p.FrequencyValue).ToArray();
            // verify that frequency values are not duplicated
            // here the array must be ascending
            VerifyUniqueFrequencyValues(sorted);

            return sorted.ToImmutableArray();
        }

        private static double ParseDouble(CsvValue csvValue, string stringValue)
        {
            // The invariant culture makes "." the decimal mark and "," the thousands separator.
            // For example, "1,500" parses as 1500, and inside a comma-separated file such a value
            // has to be quoted.
            var fail = !double.TryParse(
                stringValue,
                NumberStyles.AllowLeadingWhite
                | NumberStyles.AllowTrailingWhite
                | NumberStyles.AllowLeadingSign
                | NumberStyles.AllowDecimalPoint
                | NumberStyles.AllowThousands
                | NumberStyles.AllowExponent
                , CultureInfo.InvariantCulture
                , out var result);

            if (fail)
            {
                throw new FrequencyMaskImportValueParsingException(
                    Resources.FftLineGraphFrequencyMaskValueParsingFailure,
                    csvValue);
            }

            return result;
        }

        /// <summary>
        /// Verifies that sorted array does not contain same values.
        /// </summary>
        /// <param name="sorted">Sorted array where values have value.</param>
        /// <exception cref="NoiseVibrationHarshness.FrequencyMasks.Exceptions.FrequencyMaskImportFrequencyValueDuplicatedException"><paramref name="sorted"/> contains same value.</exception>
        private void VerifyUniqueFrequencyValues(MaskPoint[] sorted)
        {
            // check corectness of frequency values
            //  - there must not be values with same frequency value
            for (int i = 1; i < sorted.Length; i++)
            {
                var p = sorted[i - 1];
                var n = sorted[i];

                // Exact double equality, so 1.0 and 1.00 count as duplicates but values that
                // differ only in the last bit do not.
                if (p.FrequencyValue == n.FrequencyValue)
                {
                    // Reports the column, not the row, because sorting has already discarded the
                    // original row order.
                    throw new FrequencyMaskImportFrequencyValueDuplicatedException(
                        Resources.FftLineGraphFrequencyMaskFrequencyValuesDuplicated,
                        FrequencyColumnIndex);
                }
            }
        }

        private void ReadHeader(CsvReader reader)
        {
            if (!reader.ReadLine(out var headerValues) || reader.LastError != null)
            {
                throw new FrequencyMaskImportHeaderReadingException(
                    Resources.FftLineGraphFrequencyMaskHeaderError);
            }

            var stringValues = ConvertToTrimmedString(headerValues);

            // Must come before unit detection, which reads the headers at the indices found here.
            IdentifyFrequencyAndLimitColumns(stringValues);

            if (!IdentifyUnitsOfFrequencyAndLimitColumns(stringValues))
            {
                throw new FrequencyMaskImportColumnIdentificationException(
                    Resources.FftLineGraphFrequencyMaskColumnIdentificationError);
            }
        }

        private static List<string> ConvertToTrimmedString(List<CsvValue> values)
        {
            var list = new List<string>(values.Count);
            foreach (var value in values)
            {
                var text = value.Text;

                // Padding brackets with spaces and wrapping the whole text in spaces lets the
                // token search match whole words. For example, "Frequency [Hz]" becomes "
                // Frequency [ Hz ] ", which contains " HZ " once upper-cased.
                text = text.Replace("(", " ( ");
                text = text.Replace(")", " ) ");
                text = text.Replace("[", " [ ");
                text = text.Replace("]", " ] ");
                text = text.Replace("{", " { ");
                text = text.Replace("}", " } ");

                text = " " + text + " ";

                // Collapses runs of spaces to one, so every token is separated by exactly one
                // space, as the " X " patterns expect.
                while (text.Contains("  "))
                {
                    text = text.Replace("  ", " ");
                }

                list.Add(text);
            }

            return list;
        }

        private static UnitBase? ConvertToUnits(string content)
        {
            var upperCaseContent = content.ToUpperInvariant();
            
            if (upperCaseContent.Contains(" HZ ") || upperCaseContent.Contains(" HERTZ "))
                return FrequencyBase.Instance;
            if (upperCaseContent.Contains(" RPM "))
                return FrequencyRpm.Instance;
            if (upperCaseContent.Contains(" CPM "))
                return FrequencyCpm.Instance;
            if (upperCaseContent.Contains(" G "))
                return GForceBase.Instance;
            if (upperCaseContent.Contains(" DBG "))
                return GForceDecibelBase.Instance;
            if (upperCaseContent.Contains(" M/S² ") || upperCaseContent.Contains(" M/S2 "))
                return SiAccelerationBase.Instance;

            // Weighted decibel forms are tested before plain " DB ", so "dB(A)" maps to the
            // A-weighted unit instead of SPL.
            if (upperCaseContent.Contains(" DB ( A ) ") || upperCaseContent.Contains(" DBA "))
                return DecibelABase.Instance;
            if (upperCaseContent.Contains(" DB ( B ) ") || upperCaseContent.Contains(" DBB "))
                return DecibelBBase.Instance;
            if (upperCaseContent.Contains(" DB ( C ) ") || upperCaseContent.Contains(" DBC "))
                return DecibelCBase.Instance;
            if (upperCaseContent.Contains(" DB ") || upperCaseContent.Contains(" DBSPL "))
                return DecibelSplBase.Instance;

            return null;
        }

        private static bool IsValidFrequencyUnit(UnitBase unit)
        {
            return unit is FrequencyBase || unit is FrequencyRpm || unit is FrequencyCpm;
        }

        private static bool IsValidLimitUnit(UnitBase unit)
        {
            return unit is GForceBase || unit is GForceDecibelBase || unit is SiAccelerationBase ||
                unit is DecibelABase || unit is DecibelBBase || unit is DecibelCBase || unit is DecibelSplBase;
        }

        private void IdentifyFrequencyAndLimitColumns(List<string> values)
        {
            // Column names take priority. When no column is named Frequency or Limit, the first
            // header whose unit fits is used instead. If neither is found, the index stays -1.
            FrequencyColumnIndex = values.FindIndex(f => f.ToUpperInvariant().Contains(" FREQUENCY "));
            LimitColumnIndex = values.FindIndex(f => f.ToUpperInvariant().Contains(" LIMIT "));

            if (FrequencyColumnIndex < 0)
                FrequencyColumnIndex = values.FindIndex(f => IsValidFrequencyUnit(ConvertToUnits(f)));
            if (LimitColumnIndex < 0)
                LimitColumnIndex = values.FindIndex(f => IsValidLimitUnit(ConvertToUnits(f)));
        }

        private bool IdentifyUnitsOfFrequencyAndLimitColumns(List<string> values)
        {
            if (FrequencyColumnIndex >= 0)
            {
                var frequencyUnits = ConvertToUnits(values[FrequencyColumnIndex]);
                // A frequency header with no recognised unit defaults to hertz, but a recognised
                // non-frequency unit is an error.
                if (frequencyUnits != null && !IsValidFrequencyUnit(frequencyUnits))
                {
                    throw new FrequencyColumnSpecifiesInappropriateUnitsException(
                        Resources.FftLineGraphFrequencyMaskInappropriateColumnUnits,
                        FrequencyColumnIndex);
                }
                else
                    FrequencyColumnUnits = frequencyUnits ?? FrequencyBase.Instance;
            }

            if (LimitColumnIndex >= 0)
            {
                // Unlike the frequency column, the limit column gets no default and its unit is
                // not checked against IsValidLimitUnit, so a frequency unit is accepted here.
                LimitColumnUnits = ConvertToUnits(values[LimitColumnIndex]);
            }

            // Both units stay null when their column was not found, so this is false whenever
            // either column is missing.
            return FrequencyColumnUnits != null && LimitColumnUnits != null;
        }
    }
}
