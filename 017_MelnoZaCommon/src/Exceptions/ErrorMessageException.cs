/*
 * Exception that carries a command-line exit code and optional separate texts for the trace log
 * and the user, in addition to the usual message. ErrorMessageHandler.ReportError reads these
 * three values to fill any text or exit code the caller left out. Where they are null, ReportError
 * falls back to the exception's Message.
 */
using System;
using System.Runtime.Serialization;
using MelnoZa.Common.ErrorMessageHandling;

namespace MelnoZa.Common.Exceptions
{
    [Serializable]
    public class ErrorMessageException : Exception
    {
       
        /// <summary>
        /// Used by ReportError when no explicit exit code is passed.
        /// </summary>
        private readonly CommandLineExitCode m_exitCode;
        /// <summary>
        /// Null lets ReportError fall back to Message for the trace text.
        /// </summary>
        private readonly string m_messageForTraceFile;
        /// <summary>
        /// Null lets ReportError fall back to Message. ReportError also uses this text for the
        /// command line.
        /// </summary>
        private readonly string m_messageForDisplayToUser;

        /// <summary>
        /// Leaves ExitCode at the enum's zero value instead of the GeneralError parameter default,
        /// and leaves both extra texts null.
        /// </summary>
        public ErrorMessageException()
        {
        }

        /// <summary>
        /// Class to allow user to specify a custom messages, title etc.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exitCode"></param>
        /// <param name="messageForTraceFile">NOTE: unlike most of MelnoZa, we are using the more modern and generic String.Format placeholders, e.g. "Error {0} occured at ... {1} ... {2}!"</param>
        /// <param name="messageForDisplayToUser">See messageForTraceFile above.</param>
        public ErrorMessageException( string message, CommandLineExitCode exitCode = CommandLineExitCode.GeneralError, string messageForTraceFile = null, string messageForDisplayToUser = null )
            : base( message )
        {
            // Stored as given; the format placeholders in the parameter notes are not filled in
            // here.
            this.m_exitCode = exitCode;
            m_messageForTraceFile = messageForTraceFile;
            m_messageForDisplayToUser = messageForDisplayToUser;
        }

        /// <summary>
        /// Class to allow user to specify a custom messages, title etc.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="inner"></param>
        /// <param name="exitCode"></param>
        /// <param name="messageForTraceFile">NOTE: unlike most of MelnoZa, we are using the more modern and generic String.Format placeholders, e.g. "Error {0} occured at ... {1} ... {2}!"</param>
        /// <param name="messageForDisplayToUser">See messageForTraceFile above.</param>
        public ErrorMessageException( string message, Exception inner, CommandLineExitCode exitCode = CommandLineExitCode.GeneralError, string messageForTraceFile = null, string messageForDisplayToUser = null)
            : base( message, inner )
        {
            // Same as the message-only form, and also keeps inner as InnerException.
            this.m_exitCode = exitCode;
            m_messageForTraceFile = messageForTraceFile;
            m_messageForDisplayToUser = messageForDisplayToUser;
        }

        /// <summary>
        /// Class to allow user to specify a custom messages, title etc.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        /// <param name="exitCode"></param>
        /// <param name="messageForTraceFile">NOTE: unlike most of MelnoZa, we are using the more modern and generic String.Format placeholders, e.g. "Error {0} occured at ... {1} ... {2}!"</param>
        /// <param name="messageForDisplayToUser">See messageForTraceFile above.</param>
        protected ErrorMessageException(SerializationInfo info, StreamingContext context, CommandLineExitCode exitCode = CommandLineExitCode.GeneralError, string messageForTraceFile = null, string messageForDisplayToUser = null)
            : base( info, context )
        {
            // The exit code and texts come from the parameters, not from info, so only what the
            // base Exception restores is read from the stream.
            this.m_exitCode = exitCode;
            m_messageForTraceFile = messageForTraceFile;
            m_messageForDisplayToUser = messageForDisplayToUser;
        }

        public CommandLineExitCode ExitCode { get { return m_exitCode; } }

        public string MessageForTraceFile { get { return m_messageForTraceFile; } }

        public string MessageForDisplayToUser { get { return m_messageForDisplayToUser; } }
    }

}
