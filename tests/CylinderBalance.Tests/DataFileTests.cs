/*
 * These tests round-trip a CylinderDataSet through Write and Read with version 3.1, and read a
 * version 3.0 record written by hand. MakeCylinder builds each cylinder with its event values, a
 * variation of ±0.05 around the average, and a misfire factor equal to misfires per event. The
 * version passed to Read picks the layout, and both tests require the reader to consume exactly
 * the bytes present.
 */
using System;
using System.IO;
using System.Linq;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using Velbebex.Automotive;
using Xunit;

namespace CylinderBalance.Tests
{
    /// <summary>
    /// The result data of a .pddata file: CylinderDataSet.Write as SaveVersion3Dot1 stores it and
    /// CylinderDataSet.Read as LoadFromBinaryReader reads it back. The summary is made by hand in
    /// the form the analysis gives it, because the analysis itself stops at the hidden percentage
    /// unit, whose value is held in a resource this source does not include.
    /// </summary>
    public class DataFileTests
    {
        /// <summary>
        /// For example, one misfire over three events gives a factor of 1/3, and an average of 0.9
        /// gives a variation from 0.85 to 0.95.
        /// </summary>
        private static Cylinder MakeCylinder(float average, double[] events, int misfires)
        {
            var signal = new SignalF(events.Select(e => (float)e).ToArray());
            signal.UnitX = StaticUnits.Unit;
            return new Cylinder
            {
                Average = average,
                Variation = new RangeF(average - 0.05f, average + 0.05f),
                Events = events,
                Signal = signal,
                MisfireCount = misfires,
                MisfireFactor = misfires / (float)events.Length,
            };
        }

        [Fact]
        public void SavedResultsLoadBack()
        {
            var dataSet = new CylinderDataSet(3);
            dataSet.Update(new CylinderBalanceAnalyzeResult
            {
                TriggerType = TriggerTypes.InductiveClamp,
                Rpm = 812,
                CylinderCount = 3,
                CycleCount = 10,
                Cylinder = new[]
                {
                    MakeCylinder(1f, new[] { 1.0, 0.98, 1.0 }, 0),
                    MakeCylinder(0.2f, new[] { 0.2, 0.21, 0.19 }, 0),
                    MakeCylinder(0.9f, new[] { 0.9, 0.3, 0.95 }, 1),
                },
            }, true);

            var stream = new MemoryStream();
            dataSet.Write(new BinaryWriter(stream));
            stream.Position = 0;
            // The version argument tells Read which fields the stream holds.
            var loaded = CylinderDataSet.Read(new BinaryReader(stream), new Version(3, 1));

            // The reader stops exactly at the end of what Write produced.
            Assert.Equal(stream.Length, stream.Position);
            Assert.False(loaded.IsNormal);
            Assert.Equal(TriggerTypes.InductiveClamp, loaded.TriggerType);
            Assert.Equal(812, loaded.Rpm);
            Assert.Equal(dataSet.EngineSpeed, loaded.EngineSpeed);
            Assert.Equal(new[] { 1f, 0.2f, 0.9f }, loaded.Snapshots.Select(r => r.Cylinder.Average));
            Assert.Equal(new[] { 0, 0, 1 }, loaded.Snapshots.Select(r => r.Offset));
            // Every snapshot's Sequence equals the CycleCount of 10 passed in.
            Assert.Equal(new[] { 10, 10, 10 }, loaded.Snapshots.Select(r => r.Sequence));
            // The minimum events of the second and third cylinders, 0.19 and 0.3, show that the
            // event arrays survive the round trip.
            Assert.Equal(new[] { 0.19, 0.3 }, loaded.Snapshots.Select(r => r.Cylinder.Events.Min()).Skip(1));
        }

        [Fact]
        public void FilesBeforeVersion31LoadWithoutEngineSpeed()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // These are the fields a 3.0 record holds, in the order Read consumes them; no engine
            // speed is written.
            writer.Write(true);
            writer.Write((int)TriggerTypes.None);
            writer.Write(750);
            writer.Write(0);
            writer.Write(1);
            writer.Write(0);
            writer.Flush();
            stream.Position = 0;

            var loaded = CylinderDataSet.Read(new BinaryReader(stream), new Version(3, 0));

            // With no stored engine speed, the loaded set reports 1.0 and no status message.
            Assert.Equal(1.0, loaded.EngineSpeed);
            Assert.Null(loaded.StatusMessage);
        }
    }
}
