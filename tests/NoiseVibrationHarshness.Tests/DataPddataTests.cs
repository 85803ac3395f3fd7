using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelnoZa.Common;
using NoiseVibrationHarshness.SignalHistory;
using TorleLia.BrivaVik.Core.Units;
using Xunit;
using History = NoiseVibrationHarshness.SignalHistory.SignalHistory;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// File ▸ Save and File ▸ Open of a recording: the signal history is written into the .pddata body and
    /// read back by the plug-in's file loader.
    /// </summary>
    public class DataPddataTests
    {
        [Fact(Skip = "Loading reads BrivaVik Signal.LoadOne, which compares the stream's first byte with ArrayCache.GetInt32(28), a hidden value (BUILD.md decision 1)")]
        public void RecordingSavedToPddataIsLoadedBack()
        {
            var manager = DataExportTests.Record(out var settings, out _, out var tach);
            var history = (History)manager.SignalHistory;
            var file = new MemoryStream();
            var embedded = new Dictionary<string, byte[]>();
            History.Save(history, new BinaryWriter(file), embedded);

            file.Position = 0;
            var loaded = new FileLoader(settings, new BinaryReader(file), 11, settings.CreateNvhFileVersion(new Version(4, 11)))
                .LoadSignalHistory(tach, RoadSpeedUnits.Kph, new AppendedFileDataReader(new MemoryStream()));

            Assert.Equal(history.RangeX.High, loaded.RangeX.High, 3);
            Assert.Equal(history.Rpm.Select(p => p.Y), loaded.Rpm.Select(p => p.Y));
            Assert.Equal(history.Signal.Count(s => s != null), loaded.Signal.Count(s => s != null));
        }
    }
}
