/*
 * Appends named file payloads to the end of a stream and then writes a trailer that
 * AppendedFileDataReader can parse back. The constructor uses the reader to detect an earlier
 * trailer and truncates the stream back to its original length, so writing again replaces appended
 * data rather than stacking it. AppendFile may be called repeatedly before FinishWriting, which
 * writes the entry index, the original length, the index position, the ASCII format string, the
 * optional MD5 string and finally that string's position as the last eight bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MelnoZa.Common
{
    public class AppendedFileDataWriter
    {
        /// <summary>
        /// Length of the content that precedes all appended data; written into the trailer so a
        /// later reader or writer can find or truncate back to it.
        /// </summary>
        private readonly long m_OriginalFileLength;
        /// <summary>
        /// Set by FinishWriting; once the trailer follows the payloads, AppendFile refuses further
        /// entries.
        /// </summary>
        private bool m_WritingFinished;

        private readonly Stream m_Stream;
        public Stream Stream => m_Stream;

        public AppendedFileDataWriter(Stream stream)
        {
            m_Stream = stream;

            var afdReader = new AppendedFileDataReader(stream);
            if (afdReader.StreamIsInAppendedDataFormat)
            {
                // SetLength discards the old payloads and trailer so new entries start right after
                // the original content; this needs a writable, seekable stream.
                m_OriginalFileLength = afdReader.OriginalFileLength;

                // strip off existing appended data
                Stream.SetLength(m_OriginalFileLength);
            }
            else
            {
                // Without a valid trailer, the whole current content counts as the original file.
                m_OriginalFileLength = Stream.Length;
            }

            m_EmbeddedFilePositions.Clear();
        }


        #region embedded files

        /// <summary>
        /// Keys are upper-cased, so names that differ only in case collide, matching the reader's
        /// upper-cased lookups.
        /// </summary>
        private readonly Dictionary<string, FileByteRange> m_EmbeddedFilePositions = 
            new Dictionary<string, FileByteRange>();

        public bool FileAlreadyAppended(string filename)
        {
            return m_EmbeddedFilePositions.ContainsKey(filename.ToUpperInvariant());
        }
        /// <summary>
        /// Rewinds fileData to 0, so it must be seekable, and copies all of it onto the end.
        /// Example: with a 1000-byte original and a 250-byte payload, the entry records start 1000
        /// and length 250.
        /// </summary>
        public void AppendFile(string filename, Stream fileData)
        {
            if (FileAlreadyAppended(filename))
            {
                throw new Exception("Appended files must each have unique filenames.");
            }
            if (m_WritingFinished)
            {
                throw new Exception("Writing file is complete - no more files can be appended.");
            }

            // copy the stream data to the output file
            long startPositionInOutputFile = Stream.Length;
            Stream.Position = startPositionInOutputFile;
            fileData.Position = 0;
            fileData.CopyTo(Stream);
            // Measured from the output position after the copy, so the length is what was actually
            // written.
            long fileLengthWritten = Stream.Position - startPositionInOutputFile;

            // store the position of the requested file
            FileByteRange pos = new FileByteRange(
                startPositionInOutputFile, fileLengthWritten);
            m_EmbeddedFilePositions[filename.ToUpperInvariant()] = pos;
        }
        /// <summary>
        /// The order of writes matters, because the reader works backwards from the last eight
        /// bytes to find the hash, the format string and then the two pointers before it.
        /// </summary>
        public string FinishWriting(FinishWritingOptions options)
        {
            m_WritingFinished = true;

            long posInFileForEmbeddedFiles = Stream.Length;
            Stream.Position = posInFileForEmbeddedFiles;

            using (var bWriter = new BinaryWriter(Stream, Encoding.UTF8, leaveOpen: true))
            {
                // write the embedded file details
                WriteLocationsOfEmbeddeFilesAndTheirLengths(bWriter);

                // write the original file length
                bWriter.Write(m_OriginalFileLength);

                // write the pointer that indicates where the embedded file locations start
                bWriter.Write(posInFileForEmbeddedFiles);

                // Flushes buffered bytes before a second ASCII writer writes to the same stream,
                // so the bytes stay in order.
                bWriter.Flush();

                // write fmt string
                WriteTheAppendeddataFormatString();

                // write the md5 hash of the final file
                string md5Hash = string.Empty;
                // The hash covers every byte written so far, including the format string, but not
                // the hash string or the final pointer; without the option, an empty string is
                // written in its place.
                if (options == FinishWritingOptions.WriteMd5Hash)
                {
                    // finalise and store hash
                    bWriter.Flush();
                    Stream.Position = 0;
                    // BitConverter yields dash-separated pairs such as "AB-CD"; removing the
                    // dashes and lower-casing gives 32 lowercase hex characters.
                    md5Hash = BitConverter.ToString(MD5.Create().
                        ComputeHash(Stream)).Replace("-", string.Empty).ToLowerInvariant();
                    // ComputeHash reads to the end; repositioning there makes the hash string
                    // append rather than overwrite.
                    Stream.Position = Stream.Length;
                }
                bWriter.Flush();
                // This offset becomes the last eight bytes; the format string ends exactly here,
                // so the reader subtracts the string's length to check it.
                long positionOfMd5Hash = Stream.Position;
                bWriter.Write(md5Hash);
                bWriter.Write(positionOfMd5Hash);
                bWriter.Flush();

                return md5Hash;
            }
        }

        /// <summary>
        /// Writes the Int32 count, then for each entry its length-prefixed UTF-8 name (upper-cased
        /// as stored), an Int64 start and an Int64 length.
        /// </summary>
        private void WriteLocationsOfEmbeddeFilesAndTheirLengths(BinaryWriter bWriter)
        {
            // write the number of embedded files
            bWriter.Write(m_EmbeddedFilePositions.Count);
            // write the filenames of the embedded files
            foreach (var filename in m_EmbeddedFilePositions)
            {
                bWriter.Write(filename.Key);
                bWriter.Write(filename.Value.StartPosition);
                bWriter.Write(filename.Value.Length);
            }
        }

        /// <summary>
        /// An ASCII BinaryWriter writes one byte per character, so the byte count equals the
        /// string's Length, which the reader's offset arithmetic relies on.
        /// </summary>
        private void WriteTheAppendeddataFormatString()
        {
            using (var bWriter = new BinaryWriter(Stream, Encoding.ASCII, leaveOpen: true))
            {
                // write the "appended file data" format string as ASCII data
                for (int i = 0; i < AppendedFileDataReader.AppendedFileDataFormatString.Length; i++)
                {
                    char ch = AppendedFileDataReader.AppendedFileDataFormatString[i];
                    bWriter.Write(ch);
                }
                bWriter.Flush();
            }
        }

        #endregion
    }
}
