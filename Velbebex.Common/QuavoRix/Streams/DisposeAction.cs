using System;
using System.IO;

namespace QuavoRix.Streams
{
    /// <summary>
    /// Run when a DisposeActionStream is disposed. exception is the one the wrapped stream threw
    /// while being disposed (null if none); setting ignoreError stops it from being rethrown.
    /// </summary>
    public delegate void DisposeAction(Stream stream, Exception exception, ref bool ignoreError);
}
