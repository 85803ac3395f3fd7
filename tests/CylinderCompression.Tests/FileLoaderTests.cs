using System;
using System.IO;
using CylinderCompression.Analyser;
using Xunit;

namespace CylinderCompression.Tests
{
    /// <summary>
    /// The plug-in's file stream (FileLoader, written by CompressionTest.SaveToBinaryWriter). Reading
    /// the saved channels back needs Signal.LoadOne, which reads the hidden ArrayCache.GetInt32(28)
    /// (a value held in a resource this source does not include), so only the part of Load before the signals is tested here.
    /// </summary>
    public class FileLoaderTests
    {
        [Fact]
        public void SavedTest_StartsWithTheNameTheHostOpensItBy()
        {
            var arguments = new CompressionTestArguments
            {
                CylinderCount = 4,
                ChannelA = Cranking.Voltage(1.0, 1.0, 0.0, new[] { 1.0, 1.0, 0.4, 1.0 }, 250),
            };
            var stream = new MemoryStream();
            FileLoader.Save(new BinaryWriter(stream), arguments);

            stream.Position = 0;
            var reader = new BinaryReader(stream);
            // MainForm.LoadPDData picks the plug-in whose Descriptor.Name equals the file's first string.
            Assert.Equal(new CompressionTestPluginDescriptor().Name, reader.ReadString());
            Assert.Equal(new[] { 1, 5 }, new[] { reader.ReadInt32(), reader.ReadInt32() });
        }

        [Theory]
        [InlineData("StarterTest", 1, "Could not load CompressionTest from stream")]  // another plug-in's file
        [InlineData("CompressionTest", 2, "File version 2.0 is not supported")]        // a newer format
        public void Load_RefusesOtherStreamsAndNewerVersions(string streamId, int major, string message)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(streamId);
            writer.Write(major);
            writer.Write(0);
            stream.Position = 0;

            var error = Assert.Throws<Exception>(() => FileLoader.Load(new BinaryReader(stream), null, false));
            Assert.Equal(message, error.Message);
        }
    }
}
