using System;
using Velbebex.Common.DalDefinitions;

namespace Velbebex
{
    /// <summary>
    /// Exception thrown when an error occurs.
    /// </summary>
    public class ConverterException : Exception
    {
        /// <summary>
        /// Create an instance of <see cref="ConverterException"/>.
        /// </summary>
        public ConverterException(string str) : base(str)
        {
        }
    }

    public class ConverterWithStatusException : ConverterException
    {
        public readonly StandardDriverStatusCode Status;

        public ConverterWithStatusException(string str, StandardDriverStatusCode status) : base(str)
        {
            Status = status;
        }
    }

    /// <summary>
    /// Thrown when the driver encounters an error.
    /// </summary>
    public class ConverterDriverException : ConverterException
    {
        public ConverterDriverException(string str) : base(str)
        {
        }
    }

    /// <summary>
    /// Thrown when the driver DLL is not found.
    /// </summary>
    public class ConverterDriverNotFoundException : ConverterDriverException
    {
        /// <summary>
        /// Create an instance of <see cref="ConverterDriverNotFoundException"/>.
        /// </summary>
        public ConverterDriverNotFoundException() : base("Converter driver not found.")
        {
        }
    }

    /// <summary>
    ///     An unspecified driver error occurred.
    /// </summary>
    public class ConverterDriverErrorException : ConverterDriverException
    {
        public ConverterDriverErrorException(string str) : base(str)
        {
        }
    }

    /// <summary>
    /// Thrown when the driver has the wrong version.
    /// </summary>
    public class ConverterDriverVersionException : ConverterDriverException
    {
        /// <summary>
        /// Create an instance of <see cref="ConverterDriverVersionException"/>.
        /// </summary>
        public ConverterDriverVersionException() : base("Converter driver version error.")
        {
        }

        /// <summary>
        /// Create an instance of <see cref="ConverterDriverVersionException"/>.
        /// </summary>
        /// <param name="str">A message, describing the situation.</param>
        public ConverterDriverVersionException(string str) : base(str)
        {
        }
    }

    /// <summary>
    /// Thrown when a requested converter is not found.
    /// </summary>
    public class ConverterNotFoundException : ConverterException
    {
        /// <summary>
        /// Create an instance of <see cref="ConverterNotFoundException"/>.
        /// </summary>
        public ConverterNotFoundException() : base("Converter not found.")
        {
        }
    }

    /// <summary>
    /// Thrown when a converter is disconnected.
    /// </summary>
    public class ConverterDisconnectedException : ConverterException
    {
        /// <summary>
        /// Create an instance of <see cref="ConverterDisconnectedException"/>.
        /// </summary>
        public ConverterDisconnectedException() : base("Converter has been disconnected.")
        {
        }
    }

    /// <summary>
    /// Thrown when a converter is in USE.
    /// </summary>
    public class ConverterBusyException : ConverterException
    {
        /// <summary>
        /// Create an instance of <see cref="ConverterBusyException"/>.
        /// </summary>
        public ConverterBusyException() : base("Converter is busy")
        {
        }
    }

    /// <summary>
    /// Thrown when a converter has no data.
    /// </summary>
    public class ConverterHasNoDataException : ConverterException
    {
        /// <summary>
        /// Create an instance of <see cref="ConverterHasNoDataException"/>.
        /// </summary>
        public ConverterHasNoDataException() : base("Converter has no data")
        {

        }
    }
}
