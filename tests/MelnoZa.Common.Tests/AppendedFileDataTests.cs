/*
 * These tests write a plain payload, append two named files with AppendedFileDataWriter and finish
 * with or without an MD5, then read the stream back with AppendedFileDataReader. They check format
 * detection, the original payload length, and the embedded names and contents. They also check
 * that the stored hash is the MD5 of every byte before it, with the hash position held as an Int64
 * in the last eight bytes. A stream with one damaged byte near the end, or a plain payload with
 * nothing appended, must not be taken for the format.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace MelnoZa.Common.Tests
{
    public class AppendedFileDataTests
    {
        private static readonly byte[] Data = Encoding.ASCII.GetBytes("plug-in data written first");

        /// <summary>
        /// Returns the same stream the writer filled, so callers can read it or copy its bytes;
        /// hash receives what FinishWriting returns.
        /// </summary>
        private static MemoryStream Written(FinishWritingOptions options, out string hash)
        {
            var stream = new MemoryStream();
            stream.Write(Data, 0, Data.Length);
            var writer = new AppendedFileDataWriter(stream);
            writer.AppendFile("stats.xml", new MemoryStream(Encoding.ASCII.GetBytes("<stats/>")));
            writer.AppendFile("notes.txt", new MemoryStream(Encoding.ASCII.GetBytes("notes")));
            hash = writer.FinishWriting(options);
            return stream;
        }

        [Fact]
        public void AppendedFiles_AreReadBack_WithTheirMd5()
        {
            var stream = Written(FinishWritingOptions.WriteMd5Hash, out string hash);

            var reader = new AppendedFileDataReader(stream);

            Assert.True(reader.StreamIsInAppendedDataFormat);
            Assert.Equal(Data.Length, reader.OriginalFileLength);
            // Names are kept upper-case and looked up without regard to case.
            Assert.Equal(new[] { "NOTES.TXT", "STATS.XML" }, reader.GetListOfEmbeddedFiles().OrderBy(n => n));
            Assert.Equal("<stats/>", Encoding.ASCII.GetString(reader.GetEmbeddedFileData("stats.xml", false).ToArray()));
            Assert.Equal("notes", Encoding.ASCII.GetString(reader.GetEmbeddedFileData("notes.txt", false).ToArray()));
            // The stored hash is the MD5 of every byte before the hash itself.
            byte[] bytes = stream.ToArray();
            // The last eight bytes give the offset where the hash starts.
            long hashPosition = BitConverter.ToInt64(bytes, bytes.Length - 8);
            // The hash string is lowercase hex with no dashes, as compared with both the writer's
            // and the reader's value.
            string md5 = BitConverter.ToString(MD5.Create().ComputeHash(bytes, 0, (int)hashPosition)).Replace("-", "").ToLowerInvariant();
            Assert.Equal(md5, hash);
            Assert.Equal(md5, reader.Md5Hash);
        }

        [Fact]
        public void ADamagedFile_IsNotTakenForAppendedData()
        {
            byte[] bytes = Written(FinishWritingOptions.DoNotWriteMd5Hash, out _).ToArray();
            // XOR with 0x7f changes one byte near the end of the stream.
            bytes[bytes.Length - 3] ^= 0x7f;

            Assert.False(new AppendedFileDataReader(new MemoryStream(bytes)).StreamIsInAppendedDataFormat);
            // The bare payload, with nothing appended, is rejected too.
            Assert.False(new AppendedFileDataReader(new MemoryStream(Data)).StreamIsInAppendedDataFormat);
        }
    }
}
