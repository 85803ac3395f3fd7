/*
 * Wraps a stream so that extra work runs around its disposal. Every read, write, seek and length
 * call goes straight to the wrapped stream, and only Dispose adds behavior. It calls the before
 * action, disposes the wrapped stream, then calls the after action, which sees any error from that
 * disposal and may choose to swallow it.
 */
using System;
using System.IO;

namespace QuavoRix.Streams
{
    /// <summary>
    /// Passes everything through to the wrapped stream and, when disposed, runs actions before
    /// and after disposing it, so that whatever the stream depends on is released with it.
    /// </summary>
    public class DisposeActionStream : Stream
    {
        private readonly Stream _baseStream;
        private readonly DisposeAction _beforeDispose;
        private readonly DisposeAction _afterDispose;
        private bool _disposed;

        public DisposeActionStream(Stream baseStream, DisposeAction beforeDispose, DisposeAction afterDispose)
        {
            _baseStream = baseStream ?? throw new ArgumentNullException(nameof(baseStream));
            _beforeDispose = beforeDispose;
            _afterDispose = afterDispose;
        }

        public override bool CanRead => _baseStream.CanRead;
        public override bool CanSeek => _baseStream.CanSeek;
        public override bool CanWrite => _baseStream.CanWrite;
        public override long Length => _baseStream.Length;

        public override long Position
        {
            get => _baseStream.Position;
            set => _baseStream.Position = value;
        }

        public override void Flush() => _baseStream.Flush();
        public override int Read(byte[] buffer, int offset, int count) => _baseStream.Read(buffer, offset, count);
        public override long Seek(long offset, SeekOrigin origin) => _baseStream.Seek(offset, origin);
        public override void SetLength(long value) => _baseStream.SetLength(value);
        public override void Write(byte[] buffer, int offset, int count) => _baseStream.Write(buffer, offset, count);

        protected override void Dispose(bool disposing)
        {
            // The flag makes a second Dispose skip both actions and the wrapped stream. It is set
            // before any action runs, so an action that disposes this stream again does not start
            // over.
            if (disposing && !_disposed)
            {
                _disposed = true;
                var ignoreError = false;
                // The before action always receives a null exception, and any ignoreError it sets
                // is dropped by the reset below.
                _beforeDispose?.Invoke(this, null, ref ignoreError);

                Exception exception = null;
                try
                {
                    _baseStream.Dispose();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }

                ignoreError = false;
                _afterDispose?.Invoke(this, exception, ref ignoreError);

                // The error is rethrown only if the after action left ignoreError false.
                if (exception != null && !ignoreError)
                    throw exception;
            }
            base.Dispose(disposing);
        }
    }
}
