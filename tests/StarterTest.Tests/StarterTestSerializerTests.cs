using System.IO;
using StarterTest.Analyser;
using Xunit;

namespace StarterTest.Tests
{
    /// <summary>
    /// The plug-in's own file stream (StarterTestSerializer, written by StarterTestForm.SaveToBinaryWriter).
    /// Reading a whole file back needs Signal.LoadOne, which reads the hidden ArrayCache.GetInt32(28)
    /// (a value held in a resource this source does not include), so only the part of Load before the signals is tested here.
    /// </summary>
    public class StarterTestSerializerTests
    {
        [Fact]
        public void SavedTest_StartsWithTheNameTheHostOpensItBy()
        {
            var args = new StarterTestArgs();
            var good = Cranking.GoodCrank();
            args.SetSignals(good.voltage, good.current);
            args.EventLog.Add("Analysis Result: OK");
            var stream = new MemoryStream();
            StarterTestSerializer.Save(new BinaryWriter(stream), args);

            stream.Position = 0;
            var reader = new BinaryReader(stream);
            // MainForm.LoadPDData picks the plug-in whose Descriptor.Name equals the file's first string.
            Assert.Equal(new StarterTestPluginDescriptor().Name, reader.ReadString());
            Assert.Equal(new[] { StarterTestSerializer.FormatVersion, StarterTestSerializer.Revision },
                new[] { reader.ReadInt32(), reader.ReadInt32() });
            Assert.Equal(args.CaptureTime.ToBinary(), reader.ReadInt64());
            Assert.Equal(1, reader.ReadInt32());
            Assert.Equal("Analysis Result: OK", reader.ReadString());
            Assert.Equal(typeof(BrivaVik.Signals.SignalF).ToString(), reader.ReadString());
        }

        [Theory]
        [InlineData("CylinderBalance", 1, 0)] // another plug-in's file
        [InlineData("StarterTest", 2, 0)]     // a newer format
        [InlineData("StarterTest", 1, 1)]     // a newer revision
        public void Load_RefusesOtherStreamsAndNewerVersions(string streamId, int major, int minor)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(streamId);
            writer.Write(major);
            writer.Write(minor);
            writer.Write(0L);
            writer.Write(0);
            stream.Position = 0;

            var error = Assert.Throws<System.Exception>(() => StarterTestSerializer.Load(new BinaryReader(stream)));
            Assert.Contains(streamId == "StarterTest" ? $"{major}" : "StarterTest", error.Message);
        }
    }
}
