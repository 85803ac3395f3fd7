using System;
using System.IO;

namespace MelnoZa.Common
{
    /// <summary>
    /// Writes a block as a name, an Int64 size, then the data. The size is written as 0 at first
    /// and filled in by End, so the stream must be seekable. Each instance writes one block.
    /// </summary>
    public class BinaryWriterNamedDataBlockWriter
    {
        private bool m_StartCalled;
        private bool m_EndCalled;
        public BinaryWriterNamedDataBlockWriter(BinaryWriter writer, string dataBlockName)
        {
            Writer = writer;
            DataBlockName = dataBlockName;
        }

        public BinaryWriter Writer { get; private set; }
        public string DataBlockName { get; private set; }

        public long NameFilePosition { get; private set; }
        public long DataSizePosition { get; private set; }
        public long DataPosition { get; private set; }
        public long FirstByteAfterDataPosition { get; private set; }

        #region Start and End

        public void Start()
        {
            if (m_StartCalled)
            {
                throw new Exception("Start must be called once only");
            }

            // record where the name of the block is placed in the stream
            NameFilePosition = Writer.BaseStream.Position;

            // write the name
            Writer.Write(DataBlockName);

            // this IS where the length will be written
            DataSizePosition = Writer.BaseStream.Position;

            // write zero as a placeholder for the length of the data block
            Writer.Write((Int64)0);

            // record where the data block starts
            DataPosition = Writer.BaseStream.Position;

            m_StartCalled = true;
        }
        public void End()
        {
            if (!m_StartCalled)
            {
                throw new Exception("Start must be called first");
            }
            if (m_EndCalled)
            {
                throw new Exception("End must be called once only");
            }

            FirstByteAfterDataPosition = Writer.BaseStream.Position;

            // go back to the data size position
            Writer.BaseStream.Position = DataSizePosition;

            // write the size of the data block
            long numberOfBytesWritten = FirstByteAfterDataPosition - DataPosition;
            Writer.Write(numberOfBytesWritten);

            // move back to data end position
            Writer.BaseStream.Position = FirstByteAfterDataPosition;

            m_EndCalled = true;
        }
        public void WriteEmptyBlock()
        {
            Start();
            End();
        }

        #endregion
    }
}
