/*
 * Collects error text and routes it to the trace log, standard error, a message box, an
 * application exit and a rethrow, as chosen by ReportActions flags. ErrorMessageDetails bundles
 * the optional texts, and every ReportError overload ends in the extension method that takes an
 * exception and separate texts. That method settles Auto, fills each missing text from an
 * ErrorMessageException, then from the exception message, then from an empty string, and runs the
 * outputs in a fixed order. Assign SuppressGraphicalUserInterface and ApplicationExitAction before
 * reporting, since they steer Auto, the message box and exiting.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using MelnoZa.Common.ErrorMessageHandling;
using MelnoZa.Common.Exceptions;

using Exception = System.Exception;
using Velbebex.Common;

namespace MelnoZa.Common.ErrorMessageHandling
{
    /// <summary>
    /// a pre-bundled class to allow you to pass custom message details through ReportError.
    /// </summary>
    public class ErrorMessageDetails
    {
        /// <summary>
        /// A null text here is filled in later by ReportError from the exception, if there is one.
        /// </summary>
        private readonly string m_messageForDisplayToUser;
        private readonly string m_messageForTraceFile;
        private readonly string m_messageForCommandLine;
        private readonly string m_messageBoxTitle;
        private readonly MessageBoxIcon? m_messageBoxIcon;

        /// <summary>
        /// a pre-bundled class to allow you to pass custom message details through ReportError.
        /// NOTE: unlike most of MelnoZa, we are using the more modern and generic String.Format placeholders,
        /// e.g. "Error {0} occured at ... {1} ... {2}!"
        /// </summary>
        /// <param name="messageForDisplayToUser"></param>
        /// <param name="messageForTraceFile"></param>
        /// <param name="messageForCommandLine"></param>
        /// <param name="messageBoxTitle"></param>
        /// <param name="messageBoxIcon"></param>
        public ErrorMessageDetails(string messageForDisplayToUser = null, string messageForTraceFile = null, string messageForCommandLine = null, string messageBoxTitle = null, MessageBoxIcon? messageBoxIcon = null)
        {
            // Each output keeps its own text; any left null is later filled from the exception by
            // ReportError.
            m_messageForDisplayToUser = messageForDisplayToUser;
            m_messageForTraceFile = messageForTraceFile;
            m_messageForCommandLine = messageForCommandLine;
            m_messageBoxTitle = messageBoxTitle;
            m_messageBoxIcon = messageBoxIcon;
        }

        /// <summary>
        /// a pre-bundled class to allow you to pass custom message details through ReportError.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="messageBoxTitle"></param>
        /// <param name="messageBoxIcon"></param>
        public ErrorMessageDetails(string message = null, string messageBoxTitle = null, MessageBoxIcon? messageBoxIcon = null)
        {
            // One text serves all three outputs; for example, "Disk full" is shown, traced and
            // printed unchanged.
            m_messageForDisplayToUser = m_messageForTraceFile = m_messageForCommandLine = message;
            m_messageBoxTitle = messageBoxTitle;
            m_messageBoxIcon = messageBoxIcon;
        }

        public string MessageForDisplayToUser => m_messageForDisplayToUser;
        public string MessageForTraceFile => m_messageForTraceFile;
        public string MessageForCommandLine => m_messageForCommandLine;
        public string MessageBoxTitle => m_messageBoxTitle;
        public MessageBoxIcon? MessageBoxIcon => m_messageBoxIcon;
    }

    /// <summary>
    /// Class to help with exception handling and reporting of errors.
    /// 
    /// <remarks>
    /// <para>
    /// This class is in no way thread safe - do not attempt to call ReportError from multiple threads at the same time!
    /// </para>
    /// <para>
    /// If the messages are displayed in a MessageBox then these will be blocked until the box is closed.
    /// </para>
    /// </remarks>
    /// </summary>
    public static class ErrorMessageHandler
    {
        /// <summary>
        /// Read by Auto resolution, by the message box step and by the conditional exit.
        /// </summary>
        private static bool m_suppressGraphicalUserInterface;
        /// <summary>
        /// Called with the resolved exit code when an exit flag applies. If it is null, such a
        /// report throws.
        /// </summary>
        private static Action<CommandLineExitCode> m_applicationExitAction;

        /// <summary>
        /// Use this to set (or read) whether we are running in command line only mode or otherwise
        /// without a GUI. When set, ReportError in Auto mode reports on the command line instead
        /// of showing a message box.
        /// </summary>
        public static bool SuppressGraphicalUserInterface
        {
            get { return m_suppressGraphicalUserInterface; }
            set { m_suppressGraphicalUserInterface = value; }
        }

        /// <summary>
        /// Use to specify how an 'Exit Application' action defined in the ReportActions enumeration
        /// should perform. If this is not set i.e. if the getter returns null and you attempt to use
        /// it then ReportError will throw an exception.
        /// </summary>
        public static Action<CommandLineExitCode> ApplicationExitAction
        {
            get { return m_applicationExitAction; }
            set { m_applicationExitAction = value; }
        }


        public static void ReportError(ReportActions actions, ErrorMessageDetails errorMessageDetails, CommandLineExitCode? exitCode = null)
        {
            // Casting null to Exception selects the exception overload, which handles a missing
            // exception as an error with no exception text.
            ReportError( (Exception)null, actions, errorMessageDetails,  exitCode);
        }

        /// <summary>
        /// Reports an error without an exception.
        /// </summary>
        /// <param name="actions"></param>
        /// <param name="messageForDisplayToUser"></param>
        /// <param name="messageForTraceFile"></param>
        /// <param name="messageForCommandLine"></param>
        /// <param name="messageBoxTitle"></param>
        /// <param name="messageBoxIcon"></param>
        /// <param name="exitCode"></param>
        public static void ReportError(ReportActions actions, string messageForDisplayToUser = null, string messageForTraceFile = null, string messageForCommandLine = null, string messageBoxTitle = null, MessageBoxIcon? messageBoxIcon = null, CommandLineExitCode? exitCode = null)
        {
            // Forwards with a null exception, so any text left null ends up empty.
            ReportError((Exception)null, actions, messageForDisplayToUser, messageForTraceFile,  messageForCommandLine, messageBoxTitle, messageBoxIcon, exitCode);
        }


        //
        // As above but with 'pre bundled messages' forms of calls.
        //
        public static void ReportError(this Exception exception, ReportActions actions, ErrorMessageDetails errorMessageDetails, CommandLineExitCode? exitCode = null)
        {
            // A null details object gives all-null texts, so every output falls back to the
            // exception's message.
            ReportError(exception, actions, errorMessageDetails?.MessageForDisplayToUser, errorMessageDetails?.MessageForTraceFile,  errorMessageDetails?.MessageForCommandLine, errorMessageDetails?.MessageBoxTitle, errorMessageDetails?.MessageBoxIcon, exitCode);
        }

        /// <summary>
        /// Extension method, so a catch block can call ex.ReportError(actions).
        /// </summary>
        public static void ReportError(this Exception exception, ReportActions actions, string messageForDisplayToUser = null, string messageForTraceFile = null, string messageForCommandLine = null, string messageBoxTitle = null, MessageBoxIcon? messageBoxIcon = null, CommandLineExitCode? exitCode = null)
        {
            // Auto discards any explicit ShowMessageBox or ReportOnCommandLine and sets exactly
            // one. For example, Auto|ShowMessageBox with suppression on becomes
            // Auto|ReportOnCommandLine.
            if (actions.HasFlag(ReportActions.Auto))
            {
                actions &= ~ReportActions.ShowMessageBox;
                actions &= ~ReportActions.ReportOnCommandLine;
                if (SuppressGraphicalUserInterface)
                {
                    actions |= ReportActions.ReportOnCommandLine;
                }
                else
                {
                    actions |= ReportActions.ShowMessageBox;
                }
            }

            // The texts are copied so the arguments stay as passed; messageBoxTitle and
            // messageBoxIcon are instead defaulted in place below.
            var finalMessageForDisplayToUser = messageForDisplayToUser;
            var finalMessageForCommandLine = messageForCommandLine;
            var finalMessageForTraceFile = messageForTraceFile;
            var finalExitCode = exitCode;

            // Explicit arguments win; only null ones are taken from the ErrorMessageException. Its
            // user-facing text also fills the command-line text, because the exception carries no
            // separate one.
            if (exception is ErrorMessageException ex)
            {
                if ( finalMessageForCommandLine == null )
                    finalMessageForCommandLine = ex.MessageForDisplayToUser;
                if ( finalMessageForDisplayToUser == null )
                    finalMessageForDisplayToUser = ex.MessageForDisplayToUser;
                if ( finalMessageForTraceFile == null )
                    finalMessageForTraceFile = ex.MessageForTraceFile;
                if ( !finalExitCode.HasValue )
                {
                    finalExitCode = ex.ExitCode;
                }
            }

            // Second fallback: the exception's Message, or an empty string when there is no
            // exception, so every text is non-null from here on.
            if ( finalMessageForCommandLine == null )
                finalMessageForCommandLine = exception?.Message ?? string.Empty;
            if (finalMessageForDisplayToUser == null)
                finalMessageForDisplayToUser = exception?.Message ?? string.Empty;
            if (finalMessageForTraceFile == null)
                finalMessageForTraceFile = exception?.Message ?? string.Empty;

            // Exit code order is the argument, then ErrorMessageException.ExitCode, then
            // GeneralError.
            CommandLineExitCode localExitCode = finalExitCode ?? CommandLineExitCode.GeneralError;


            if (actions.HasFlag(ReportActions.WriteToTracer))
            {
                // Without an exception only the text is traced; with one, the exception is passed
                // to WriteException along with the text.
                if (exception == null)
                    Tracer.WriteLine(TraceLevel.Error, finalMessageForTraceFile, true);
                else
                    Tracer.WriteException(TraceLevel.Error, finalMessageForTraceFile, exception, true);
            }



            if (actions.HasFlag(ReportActions.ReportOnCommandLine))
            {
                Console.Error.WriteLine( finalMessageForCommandLine );
            }


            // Suppression blocks the box even when ShowMessageBox was passed explicitly.
            // MessageBox.Show blocks this thread until the user closes the box.
            if (actions.HasFlag(ReportActions.ShowMessageBox) && !SuppressGraphicalUserInterface)
            {
                // The title defaults to Application.ProductName and the icon to Error.
                if (messageBoxTitle == null)
                    messageBoxTitle = Application.ProductName;
                if (!messageBoxIcon.HasValue)
                    messageBoxIcon = MessageBoxIcon.Error;
                MessageBox.Show( finalMessageForDisplayToUser, messageBoxTitle, MessageBoxButtons.OK, messageBoxIcon.Value);
            }


            // && binds tighter than ||, so ExitApplication always exits, while
            // ExitApplicationIfGuiErrorDisplayIsSuppressed exits only with suppression on.
            if ( actions.HasFlag( ReportActions.ExitApplication ) || actions.HasFlag( ReportActions.ExitApplicationIfGuiErrorDisplayIsSuppressed ) && SuppressGraphicalUserInterface )
            {
                // This check comes after tracing, printing and the box, so those outputs have
                // already happened when this exception is raised.
                if ( ApplicationExitAction == null )
                    throw new Exception( "The ApplicationExitAction property must be assigned to enable this feature." );

                // If the exit action returns, execution continues to the rethrow step.
                ApplicationExitAction( localExitCode );
            }

            // ThrowException has no effect when no exception was supplied.
            if ( actions.HasFlag( ReportActions.ThrowException ) && exception != null )
                throw exception;
        }
    }
}
