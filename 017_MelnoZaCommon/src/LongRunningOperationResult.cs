/*
 * Holds the outcome of a background operation: the exception it raised, if any, and whether the
 * user cancelled it. Success means that neither happened.
 */
using System;

namespace MelnoZa.Common
{
    public class LongRunningOperationResult
    {
        private readonly Exception exceptionOccurred;
        private readonly bool usercancelled;

        public LongRunningOperationResult(Exception exception, bool userCancelled)
        {
            exceptionOccurred = exception;
            usercancelled = userCancelled;

            // After a user cancel, a ThreadAbortException is the expected result of cancelling, so
            // it is dropped and the result reports only the cancel.
            if (UserCancelled)
            {
                if (Exception is System.Threading.ThreadAbortException)
                {
                    exceptionOccurred = null;
                }
            }
        }

        public Exception Exception { get { return exceptionOccurred; } }

        public bool ExceptionOccurred { get { return Exception != null; } }

        public bool UserCancelled { get { return usercancelled; } }

        public bool CompletedSuccessFully { get { return (Exception == null) && !UserCancelled; } }
    }
}
