/*
 * Lazily reads a named block header, a length-prefixed string followed by an Int64 size, at the
 * position the stream had at construction, which is the layout BinaryWriterNamedDataBlockWriter
 * writes. Reading BlockName, DataSize or DataStreamPosition parses the header once, caches it and
 * restores the stream position, so these getters leave the stream where it was. The two Seek
 * methods then move the shared BaseStream to the start of the content or just past the block.
 */
using System.IO;

namespace MelnoZa.Common
{
    public class BinaryReaderNamedDataBlockReader
    {
        public BinaryReaderNamedDataBlockReader(BinaryReader reader)
        {
            Reader = reader;
            // Captured here, so the reader must be positioned at the block's name when this object
            // is created.
            m_NameFilePosition = reader.BaseStream.Position;
        }

        // block position and content
        private readonly long m_NameFilePosition;
        private bool m_DataSizePositionLoaded;
        private string m_DataName;      // name of block
        private long m_DataSize;        // byte length of block content
        private long m_DataPosition;    // where data content starts in parent file

        public BinaryReader Reader { get; private set; }

        public string BlockName
        {
            get
            {
                LoadDataSizePosition();
                return m_DataName;
            }
        }
        public long DataSize
        {
            get
            {
                LoadDataSizePosition();
                return m_DataSize;
            }
        }
        public long DataStreamPosition
        {
            get
            {
                LoadDataSizePosition();
                return m_DataPosition;
            }
        }

        #region move to positions in stream

        public void SeekToDataInStream()
        {
            Reader.BaseStream.Position = DataStreamPosition;
        }
        public void SeekToNextByteAfterBlockInStream()
        {
            Reader.BaseStream.Position = AfterBlockStreamPosition;
        }

        #endregion

        /// <summary>
        /// Example: a header at 100 with a 5-character ASCII name takes 6 bytes for the string and
        /// 8 for the size, so the content starts at 114, and with a DataSize of 40 the next block
        /// starts at 154.
        /// </summary>
        public long AfterBlockStreamPosition => DataStreamPosition + DataSize;

        #region Load positions

        private void LoadDataSizePosition()
        {
            if (m_DataSizePositionLoaded)
            {
                return;
            }
            long originalStreamPosition = Reader.BaseStream.Position;
            try
            {
                Reader.BaseStream.Position = m_NameFilePosition;
                m_DataName = Reader.ReadString();
                m_DataSize = Reader.ReadInt64();
                m_DataPosition = Reader.BaseStream.Position;
                // Set only after all reads succeed; if a read throws, the next access tries again.
                m_DataSizePositionLoaded = true;
            }
            finally
            {
                Reader.BaseStream.Position = originalStreamPosition;
            }
        }

        #endregion
    }
}
