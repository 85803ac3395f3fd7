/*
 * Turns vibration analyser results into the report and table structures used by the diagram GUI.
 * Aggregate builds at most two ReportContexts, one from acceleration channels and one from
 * sound-pressure channels, each holding one chosen result set per known vibration ID. CreateTables
 * then pairs each of those result sets with its context's unit, keeps only the types validType
 * accepts, and groups them by type and then by ID. Separately, CreateDetailedTable builds a
 * DataTable for a single vibration type from one results object, with one row per vibration and
 * one amplitude column per channel title. Every member is static and none shares state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Properties;
using Velbebex.Automotive.DSP;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.Diagram.ViewModels;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.Gui.Diagram
{
    public class VibrationAggregation
    {
        /// <summary>
        /// One formatted reading of one vibration on one channel. Value and Frequency are already
        /// display strings produced by NumericFormatter.
        /// </summary>
        struct VibrationEntry
        {
            public Vibration Vibration;
            public string ChannelTitle;
            public string Value;
            public string Frequency;
        }
        
        internal static IEnumerable<ReportContext> Aggregate(IEnumerable<IVibrationAnalyserAllChannelResults> fftResults)
        {
            // Materialised once because CreateReportContext enumerates it twice, once per channel
            // kind.
            IVibrationAnalyserAllChannelResults[] vibrationAnalyserResultsArray = IEnumerableTools.NotNull(fftResults).ToArray();

            var analyserResultGroups = new List<ReportContext>();
            // Acceleration is built first, so the list is in the order acceleration then sound. A
            // kind with nothing to report is left out, and the list is empty when neither has
            // anything.
            ReportContext accelerationResultGroup = CreateReportContext(vibrationAnalyserResultsArray, true);
            if (accelerationResultGroup != null) analyserResultGroups.Add(accelerationResultGroup);
            ReportContext soundResultGroup = CreateReportContext(vibrationAnalyserResultsArray, false);
            if (soundResultGroup != null) analyserResultGroups.Add(soundResultGroup);
            return analyserResultGroups;
        }

        internal static DetailedTableData CreateDetailedTable(VibrationType tableType,
                                                              VibrationAnalyserAllChannelResults primaryAnalyserResults)
        {
            var referenceResults = primaryAnalyserResults.FftResultsForCurrentDisplayMode.ToArray();
            // ToArray fixes the groups so the table builder and the key selection below see the
            // same order. That order is the order in which each vibration first appears across
            // channels; nothing here sorts them.
            var tableRowSensorsGroupedByVibration = GroupEntriesByVibration(referenceResults, tableType).ToArray();
            DataTable detailedTable = CreateDataTable(tableRowSensorsGroupedByVibration);
            Vibration[] vibrationsSortedByOrdinal = tableRowSensorsGroupedByVibration
                                                    .Select(x => x.Key).ToArray();
            return new DetailedTableData(detailedTable, tableType, vibrationsSortedByOrdinal);
        }

        internal static IEnumerable<VibrationTable> CreateTables(IEnumerable<ReportContext> analyserResultGroup)
        {
            // Each result set is paired with the unit of the context it came from.
            // CreateSensorVibration yields null for types validType rejects, and NotNull is then
            // applied to the sequence.
            var vibrations = analyserResultGroup
                             .SelectMany(x => x.ResultSets,
                                         (context, result) => CreateSensorVibration(context, result))
                             .NotNull()
                             .GroupBy(x => x.VibrationResultSet.ID.Type)
                             .ToArray();
            var results = new List<VibrationTable>();
            foreach (var vibration in vibrations)
            {
                var rows = new List<VibrationRow>();
                // Within one type, rows are split by full ID. If the same ID came from both the
                // acceleration and the sound context, the row holds two sensor values, each with
                // its own unit.
                foreach (var row in vibration.GroupBy(x => x.VibrationResultSet.ID))
                {
                    var sensorValueRows = row.Select(x =>
                                                         new SensorValueRow(x.VibrationResultSet.Name,
                                                                            x.VibrationResultSet.ScaledAmplitude,
                                                                            x.Unit));
                    // Every member of this group has an equal ID, so the first one's Tag labels
                    // the row.
                    string valueType = row.First().VibrationResultSet.ID.Tag;
                    rows.Add(new VibrationRow(valueType, sensorValueRows));
                }

                results.Add(new VibrationTable(vibration.Key, rows));
            }

            return results;
        }

        private static ReportContext CreateReportContext(IEnumerable<IVibrationAnalyserAllChannelResults> fftResults,
                                                         bool useAcceleration)
        {
            // A channel whose unit is neither acceleration nor sound pressure falls into neither
            // context.
            var matchingResultsArray = fftResults
                                       .Where(x => useAcceleration
                                                       ? AccelerationUnitConverter.IsAcceleration(x.UnitBase)
                                                       : x.UnitBase.IsSoundPressure())
                                       .ToArray();
            VibrationResultSet[] vibrationResults = matchingResultsArray
                                                    .SelectMany(x => x.ReportResults)
                                                    .Where(x => x.ID.Known)
                                                    .ToArray();
            // Returning null lets Aggregate omit this channel kind entirely.
            if (vibrationResults.Length == 0) return null;

            // Duplicate IDs reported by several channels collapse to one entry, picked by
            // ElementAtMax over ScaledAmplitude.
            var vibrationResultSets = vibrationResults
                                      .GroupBy(x => x.ID)
                                      .Select(x => x.ElementAtMax(y => y.ScaledAmplitude))
                                      .ToArray();
            // The context's unit comes from the first matching channel only; the units of the
            // other matching channels are not consulted.
            BrivaVik.Units.SIUnitBase unitBase = matchingResultsArray.FirstOrDefault()?.UnitBase;

            return null != unitBase ? new ReportContext(vibrationResultSets, unitBase) : null;
        }

        private static SensorVibration CreateSensorVibration(ReportContext context, VibrationResultSet resultSet)
        {
            return validType(resultSet.ID.Type) ? new SensorVibration(context.Unit, resultSet) : null;
        }

        /// <summary>
        /// Only these five types reach CreateTables. Any other type, such as AxleVibration or the
        /// pulley types, is dropped there.
        /// </summary>
        private static bool validType(VibrationType tableType)
        {
            switch (tableType)
            {
                case VibrationType.EngineSpeed:
                case VibrationType.FrontWheelVibration:
                case VibrationType.RearWheelVibration:
                case VibrationType.WheelVibration:
                case VibrationType.PropshaftVibration:
                {
                    return true;
                }
                default:
                {
                    return false;
                }
            }
        }

        private static IEnumerable<IGrouping<Vibration, VibrationEntry>> GroupEntriesByVibration(IEnumerable<IVibrationAnalyserAllChannelResults> primaryResults,
                                                                                               VibrationType type)
        {
            // Each result of the requested type becomes an entry whose frequency is formatted in
            // its channel's frequency unit and whose amplitude is formatted in its channel's unit
            // base. Entries are then grouped by vibration ID across channels.
            return IEnumerableTools.NotNull(primaryResults)
                                   .SelectMany(primaryResult =>
                                                   primaryResult.ReportResults.Where(x => x.ID.Type == type)
                                                                .Select(x => new VibrationEntry
                                                                             {
                                                                                 Vibration = x.ID,
                                                                                 Frequency = NumericFormatter.FormatValue(
                                                                                     primaryResult.FrequencyUnit.Create(x.Freq)),
                                                                                 ChannelTitle = primaryResult.ListViewTitle,
                                                                                 Value = NumericFormatter.FormatValue(
                                                                                     primaryResult.UnitBase.Create(x.ScaledAmplitude)),
                                                                             }))
                                   .GroupBy(x => x.Vibration);
        }

        /// <summary>
        /// Column names are collected as a side effect of building the row values, so the columns
        /// can only be created after that pass has run. ToList forces the pass to complete first.
        /// </summary>
        private static DataTable CreateDataTable(ICollection<IGrouping<Vibration, VibrationEntry>> tableRows)
        {
            var vibrationDataTable = new DataTable();
            var frequencyDictionaryColumnNames = new List<string>{ Resources.Vibration, Resources.Frequency };
            var tableRowsColumnValues = tableRows.Select(
                vibrationRows => CreateRowValues(frequencyDictionaryColumnNames,
                                                 vibrationRows))
                                       .ToList();

            // Distinct collapses a channel title that several rows added; each amplitude is placed
            // under the column named by its own channel title.
            DataColumn[] dataTableColumns = frequencyDictionaryColumnNames.Distinct()
                                                                        .Select(x => new DataColumn(x))
                                                                        .ToArray();
            vibrationDataTable.Columns.AddRange(dataTableColumns);
            int rowIndex = 0;
            foreach (IGrouping<Vibration, VibrationEntry> vibrationRows in tableRows)
            {
                // tableRowsColumnValues was built from tableRows in the same order, so rowIndex
                // pairs each group with its own value list.
                List<string> tableRowValues = tableRowsColumnValues[rowIndex++];
                DataRow dataTableRow = vibrationDataTable.NewRow();
                // Columns 0 and 1 are the Vibration and Frequency headers added first. For a group
                // with entries on channels A and B, the values are [tag, freq, vA, vB], and vA
                // lands under column A.
                dataTableRow[0] = tableRowValues[0];
                dataTableRow[1] = tableRowValues[1];
                int valueIndex = 2;
                // A second entry in the same group with the same channel title writes to the same
                // column and overwrites the first.
                foreach (VibrationEntry entry in vibrationRows) dataTableRow[entry.ChannelTitle] = tableRowValues[valueIndex++];
                vibrationDataTable.Rows.Add(dataTableRow);
            }

            return vibrationDataTable;
        }

        /// <summary>
        /// Builds one row's values and, as a side effect, appends each entry's channel title to
        /// tableHeaders. Only the first entry contributes the tag and the frequency, so the row
        /// shows the first channel's frequency, and later channels add amplitudes only.
        /// </summary>
        private static List<string> CreateRowValues(List<string> tableHeaders,
                                                    IEnumerable<VibrationEntry> tableRows)
        {
            var result = new List<string>();
            bool first = true;
            foreach (VibrationEntry x in tableRows)
            {
                if (first)
                {
                    result.Add(x.Vibration.Tag);
                    result.Add(x.Frequency);
                }

                tableHeaders.Add(x.ChannelTitle);
                result.Add(x.Value);
                first = false;
            }

            return result;
        }
    }
}
