/*
 * Immutable pair of a byte offset into a file and a byte count; the constructor accepts any
 * values, including negative ones, without checking them.
 */
namespace MelnoZa.Common
{
    public readonly struct FileByteRange
    {
        private readonly long _length;
        private readonly long _startPosition;

        public FileByteRange(long startPosition, long length)
        {
            _length = length;
            _startPosition = startPosition;
        }

        public long StartPosition
        {
            get { return _startPosition; }
        }

        public long Length
        {
            get { return _length; }
        }
    }
}
