/*
 * Checks FrequencyMask's CSV import, its save and load through a stream, and conversion of its
 * points to another frequency unit. Import reads the units from the column headers, and errors in
 * the data surface as distinct exception types.
 */
using System.IO;
using System.Linq;
using System.Text;
using BrivaVik.Units;
using NoiseVibrationHarshness.FrequencyMasks;
using NoiseVibrationHarshness.FrequencyMasks.Exceptions;
using Velbebex.Automotive;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// Frequency masks on the FFT graph: a mask is imported from a CSV file, kept with the graph's saved state
    /// and shown in the graph's frequency unit.
    /// </summary>
    public class FrequencyMaskTests
    {
        private static Stream Csv(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        [Fact]
        public void ImportedMaskIsSavedAndLoadedBackAndShownInRpm()
        {
            // The header names the units in parentheses, Hz for frequency and g for the limit,
            // followed by two points.
            FrequencyMask imported = FrequencyMask.ImportCsvData(Csv("Frequency (Hz),Limit (g)\r\n10,0.5\r\n20,0.8\r\n"));

            var saved = new MemoryStream();
            imported.Save(saved);
            FrequencyMask loaded = FrequencyMask.Load(saved);

            Assert.True(loaded.Visible);
            // IsType requires exactly FrequencyBase, the unit the Hz column was read as.
            Assert.IsType<FrequencyBase>(loaded.OriginalFrequencyUnits);
            Assert.Equal(imported.YLimitValueUnits.GetType(), loaded.YLimitValueUnits.GetType());
            Assert.Equal(new[] { 10.0, 20.0 }, loaded.MaskPoints.Select(p => p.FrequencyValue));
            Assert.Equal(new[] { 0.5, 0.8 }, loaded.MaskPoints.Select(p => p.LimitYValue));
            // The stored points stay in Hz; conversion gives 10 Hz × 60 = 600 rpm and 20 Hz × 60 =
            // 1200 rpm.
            Assert.Equal(new[] { 600.0, 1200.0 },
                loaded.GetMaskPointsInPreferredFrequencyUnits(FrequencyRpm.Instance).Value.Select(p => p.FrequencyValue));
        }

        [Fact]
        public void ImportRejectsRepeatedFrequencyAndUnidentifiedLimitColumn()
        {
            // Two rows at 10 Hz make the frequency column repeat a value.
            Assert.Throws<FrequencyMaskImportFrequencyValueDuplicatedException>(
                () => FrequencyMask.ImportCsvData(Csv("Frequency (Hz),Limit (g)\r\n10,0.5\r\n10,0.8\r\n")));
            // "Level" carries no unit in parentheses, so the limit column cannot be identified.
            Assert.Throws<FrequencyMaskImportColumnIdentificationException>(
                () => FrequencyMask.ImportCsvData(Csv("Frequency (Hz),Level\r\n10,0.5\r\n20,0.8\r\n")));
        }
    }
}
