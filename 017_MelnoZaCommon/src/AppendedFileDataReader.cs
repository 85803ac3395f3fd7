using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace MelnoZa.Common
{
    /// <summary>
    /// Reads the trailer that AppendedFileDataWriter puts after the original data, and gives access
    /// to the files embedded there by name. Every position is taken from the stream's own bytes and
    /// checked against its length before use.
    /// </summary>
    public class AppendedFileDataReader
    {
        #region constants

        internal const string AppendedFileDataFormatString = "<<Velbebex appended data format March 2016>>";

        #endregion

        #region properties

        public Stream Stream { get; private set; }

        /// <summary>
        /// Set once, in the constructor; when false the hash, original length and embedded file
        /// list stay at their defaults.
        /// </summary>
        public bool StreamIsInAppendedDataFormat { get; }

        public string Md5Hash          { get; private set; } = string.Empty;
        public long   OriginalFileLength { get; private set; } = 0L;

        /// <summary>
        /// Covers the original data only, from offset 0, so callers can read the file as it was
        /// before anything was appended.
        /// </summary>
        public FileByteRange OriginalFileByteRange => new FileByteRange(0, OriginalFileLength);

        #endregion

        /// <summary>
        /// Returns an empty string both when the stream has no trailer and when it was written
        /// without a hash, so the two cases can't be told apart here.
        /// </summary>
        public static string GetMd5HashFromStream(Stream stream)
        {
            var reader = new AppendedFileDataReader(stream);
            if (reader.StreamIsInAppendedDataFormat)
            {
                return reader.Md5Hash;
            }
            else
            {
                return string.Empty;
            }
        }
        public static string GetMd5HashFromFile(string filename)
        {
            using (var fileStream = new FileStream(filename, FileMode.Open, 
                FileAccess.Read, FileShare.Read))
            {
                return GetMd5HashFromStream(fileStream);
            }
        }
        public static string GetMd5HashFromByteArray(byte[] data)
        {
            string md5Hash;
            using (var memoryStream = new MemoryStream(data, writable: false))
            {
                md5Hash = GetMd5HashFromStream(memoryStream);
            }
            return md5Hash;
        }

        #region constructors

        /// <summary>
        /// The whole trailer is parsed here, and the stream's position is put back afterwards.
        /// </summary>
        public AppendedFileDataReader(Stream stream)
        {
            Stream = stream;
            StreamIsInAppendedDataFormat = CheckForAppendedData();
        }

        #endregion

        /// <summary>
        /// After this, GetEmbeddedFileData can only return cached data, and returns null for
        /// anything not cached.
        /// </summary>
        public void SetStreamToNull()
        {
            Stream = null;
        }

        #region embedded files

        // dictionary of embedded files
        private readonly Dictionary<string, FileByteRange> m_EmbeddedFilePositionInFile =
            new Dictionary<string, FileByteRange>();
        public List<string> GetListOfEmbeddedFiles()
        {
            var result = new List<string>(m_EmbeddedFilePositionInFile.Count);
            result.AddRange(m_EmbeddedFilePositionInFile.Select(a => a.Key));
            return result;
        }
        /// <summary>
        /// Names are stored upper-cased with the invariant culture, so lookups ignore case: "a.txt"
        /// and "A.TXT" find the same entry.
        /// </summary>
        public FileByteRange? GetEmbeddedFilePositionInStream(string filename)
        {
            FileByteRange fileByteRange;

            if (m_EmbeddedFilePositionInFile.TryGetValue(filename.ToUpperInvariant(), 
                out fileByteRange))
            {
                return new FileByteRange?(fileByteRange);
            }
            return new FileByteRange?();
        }

        public bool GetEmbeddedFileExists(string filename)
        {
            return m_EmbeddedFilePositionInFile.ContainsKey(filename.ToUpperInvariant());
        }

        // cache for embedded files
        private readonly Dictionary<string, ReadOnlyCollection<Byte>> m_EmbeddedFileDataCache = new Dictionary<string, ReadOnlyCollection<Byte>>();
        public bool GetEmbeddedFileIsAlreadyLoadedIntoMemory(string filename)
        {
            return m_EmbeddedFileDataCache.ContainsKey(filename.ToUpperInvariant());
        }
        public void UnloadEmbeddedFile(string filename)
        {
            m_EmbeddedFileDataCache.Remove(filename.ToUpperInvariant());

        }
        /// <summary>
        /// Tries every file even after a failure; the result is true only if all of them loaded.
        /// </summary>
        public bool LoadAllEmbeddedFilesIntoMemory()
        {
            bool result = true;
            var listOfEmbeddedFiles = GetListOfEmbeddedFiles();
            foreach (var filename in listOfEmbeddedFiles)
            {
                bool fileLoaded = LoadEmbeddedFileIntoMemory(filename);
                result = result & fileLoaded;
            }
            return result;
        }
        public bool LoadEmbeddedFileIntoMemory(string filename)
        {
            // check if embedded file data is already loaded into memory
            if (GetEmbeddedFileIsAlreadyLoadedIntoMemory(filename))
            {
                return true;
            }

            // load embedded file into memory
            var embedFileData = GetEmbeddedFileData(filename, retainInMemoryAfterReading: true);

            // check success of read and exit if failed
            return embedFileData != null;
        }

        /// <summary>
        /// Get data for an embedded file
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="retainInMemoryAfterReading"></param>
        /// <returns>null if the file does not exist, or the data cannot be read</returns>
        public ReadOnlyCollection<Byte> GetEmbeddedFileData(string filename, bool retainInMemoryAfterReading)
        {
            // check if embedded file data is already loaded into memory
            if (GetEmbeddedFileIsAlreadyLoadedIntoMemory(filename))
            {
                return m_EmbeddedFileDataCache[filename.ToUpperInvariant()];
            }

            // get the position of the embedded file in the stream
            var embeddedFilePosition = GetEmbeddedFilePositionInStream(filename);
            if (embeddedFilePosition.HasValue)
            {
                // read all data of the requested embedded file
                long fileLength = embeddedFilePosition.Value.Length;
                // A single byte array and Read call can't hold more than int.MaxValue bytes.
                if (fileLength > Int32.MaxValue)
                {
                    return null;
                }
                if (Stream == null)
                {
                    return null;
                }
                byte[] fileData = new byte[fileLength];
                long originalStreamPosition = Stream.Position;
                try
                {
                    Stream.Position = embeddedFilePosition.Value.StartPosition;
                    Stream.Read(buffer: fileData, 
                        offset: 0, count: Convert.ToInt32(fileLength));

                    var result = new ReadOnlyCollection<byte>(fileData);

                    // cache the file data in memory
                    if(retainInMemoryAfterReading)
                    {
                        m_EmbeddedFileDataCache[filename.ToUpperInvariant()] = result;
                    }

                    return result;
                }
                finally
                {
                    Stream.Position = originalStreamPosition;
                }
            }
            return null;
        }

        #region IO

        /// <summary>
        /// Returns true if the input stream is in the Appended File Data Format
        /// </summary>
        /// <returns></returns>
        private bool CheckForAppendedData()
        {
            // record the original position of the input stream, because
            // we will be about to read and write to it, and we don't want to 
            // upset things
            long originalInputStreamPosition = Stream.Position;

            try
            {
                using (var bReader = new BinaryReader(Stream, Encoding.UTF8, leaveOpen: true))
                {
                    // check that the appended file data format string will be readable
                    // from the input stream
                    long inputStreamLength = Stream.Length;
                    // The pointer at the very end needs 8 bytes; a shorter stream can't hold it.
                    if (inputStreamLength < 8) // (long is 8 bytes)
                    {
                        return false;
                    }

                    // read the last eight bytes of the input stream, which
                    // will indicate the start position of the appended file data format string
                    Stream.Position = inputStreamLength - 8;  // last 8 bytes
                    long positionOfAppendedFileDataFormatString = bReader.ReadInt64();

                    // check that the position is valid
                    if (positionOfAppendedFileDataFormatString < 0 ||
                        positionOfAppendedFileDataFormatString >= inputStreamLength)
                    {
                        return false;
                    }

                    // check that the appended file data format string found at this position is correct
                    long positionBeforeAppendedFileDataFormatString =
                        positionOfAppendedFileDataFormatString - AppendedFileDataFormatString.Length;
                    if (!CheckForStringAtPositionInInputStream(positionBeforeAppendedFileDataFormatString))
                    {
                        return false;
                    }

                    // read the NEXT last eight bytes of the input stream (which are
                    // effectively the LAST eight bytes of the original file data)
                    long startPosOfMetadataPointersAtEndOfOriginalFile = positionBeforeAppendedFileDataFormatString - 16;
                    if (startPosOfMetadataPointersAtEndOfOriginalFile < 0)
                    {
                        return false;
                    }
                    Stream.Position = startPosOfMetadataPointersAtEndOfOriginalFile;
                    OriginalFileLength = bReader.ReadInt64();
                    long positionOfEmbeddedFiles = bReader.ReadInt64();

                    // check we can use the length of the original (embedded) file
                    if (OriginalFileLength > inputStreamLength)
                    {
                        return false;
                    }

                    Stream.Position = positionOfAppendedFileDataFormatString;
                    // read the md5 hash
                    try
                    {
                        Md5Hash = bReader.ReadString();
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                    // read the appended files
                    // check that the position is valid (long is 8 bytes, 32 bit int is 4 bytes)
                    int int32Length = 4;
                    // The table must start at or after 0 and leave room for its Int32 count before
                    // the two Int64 pointers.
                    if (positionOfEmbeddedFiles >= 0 &&
                        positionOfEmbeddedFiles + int32Length <= 
                        startPosOfMetadataPointersAtEndOfOriginalFile)
                    {
                        try
                        {
                            // read the count of appended files
                            Stream.Position = positionOfEmbeddedFiles;
                            int embeddedFilesCount = bReader.ReadInt32();

                            if (embeddedFilesCount < 0)
                            {
                                return false;
                            }
                            while (embeddedFilesCount > 0)
                            {
                                // read name of appended file
                                string embeddedFileName = bReader.ReadString();
                                // read the position of this appended file
                                long linkedFilePositionInFile = bReader.ReadInt64();
                                // read the byte count of this appended file
                                long linkedFileLength = bReader.ReadInt64();

                                if (linkedFilePositionInFile < 0 || 
                                    linkedFilePositionInFile >= inputStreamLength)
                                {
                                    return false;
                                }
                                if (linkedFileLength < 0)
                                {
                                    return false;
                                }
                                // Uses >= because an embedded file can never reach the end of the
                                // stream; the trailer always follows it.
                                if (linkedFilePositionInFile + linkedFileLength >= 
                                    inputStreamLength)
                                {
                                    return false;
                                }

                                // put it in our dictionary
                                m_EmbeddedFilePositionInFile.Add(embeddedFileName.ToUpperInvariant(), 
                                    new FileByteRange(linkedFilePositionInFile, linkedFileLength));
                                // advance counter
                                embeddedFilesCount--;
                            }
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            finally
            {
                // restore the original position of the stream
                Stream.Position = originalInputStreamPosition;
            }

            return true;
        }

        /// <summary>
        /// Checks for the existence of the specified string in the input stream
        /// at the specified position
        /// </summary>
        /// <param name="positionInInputStream"></param>
        /// <returns></returns>
        private bool CheckForStringAtPositionInInputStream(long positionInInputStream)
        {
            // check the requested position is valid
            if (positionInInputStream < 0 ||
                (positionInInputStream + AppendedFileDataFormatString.Length) >
                Stream.Length)
            {
                return false;
            }

            // ASCII decoding reads one byte per char, which keeps the check aligned with how the
            // writer wrote the string.
            using (var bReader = new BinaryReader(Stream, Encoding.ASCII, 
                leaveOpen: true))
            {
                // position the input stream for the start of the string
                Stream.Position = positionInInputStream;

                // check that each character of the expected string is present
                for (int i = 0; i < AppendedFileDataFormatString.Length; i++)
                {
                    char expectedChar = AppendedFileDataFormatString[i];
                    char readChar = bReader.ReadChar();

                    if (expectedChar != readChar)
                    {
                        return false;
                    }
                }

                return true;
            }
        }
        #endregion

        #endregion
    }
}
