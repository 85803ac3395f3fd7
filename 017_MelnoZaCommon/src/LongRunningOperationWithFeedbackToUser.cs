using System;
using System.Threading;
using System.Windows.Forms;

namespace MelnoZa.Common
{
    /// <summary>
    /// Will run the given Action and return the exception that occurred (if any) while still allowing
    /// the UI thread to process by displaying an IndicatorForm via which the user may cancel the operation.
    /// </summary>
    /// <remarks>The LongRunningOperation event and LongRunningOperationFunction are both called from a 
    /// separate thread which enables the UI thread to continue processing but, because of this, neither
    /// may modify any UI elements except via a Delegate and InvokeRequired.
    /// Also, the controlToDisableForDurationOfOperation control is set 'Enabled' back to the original value
    /// and not just 'true' when the method returns.</remarks>
    public class LongRunningOperationWithFeedbackToUser
    {
        private readonly Action longRunningOperationFunction;

        private bool oldControlToDisableEnabledSetting;
        private bool userCanceled;
        private Thread thread;
        private EventHandler longRunningOperationEvent;
        private readonly Control controlToDisableForDurationOfOperation;
        private readonly Form formToCenterMessageOn;
        private readonly string messageToDisplayDuringOperation;

        /// <summary>
        /// Execute the passed Action in a new thread while still allowing the UI thread to pump based
        /// on the propertied passed in.
        /// </summary>
        /// <param name="formToCenterMessageOn">The form whose center to display the 'Cancel' dialog window</param>
        /// <param name="longRunningOperationFunction">The Action to execute. The framework <strong>may</strong> execute this Action on a different thread so the Action
        /// <strong>may not</strong> modify any UI elements without checking InvokeRequired and using Delegates if InvokeRequired is true.</param>
        /// <param name="messageToDisplayDuringOperation">The message to display to the user that explains 
        /// what the application is waiting for.</param>
        /// <param name="controlToDisableForDurationOfOperation">An underlying control that can be disabled
        /// while the operation is blocking - e.g. grid or chart canvas.</param>
        public LongRunningOperationWithFeedbackToUser(Form formToCenterMessageOn, string messageToDisplayDuringOperation, Action longRunningOperationFunction = null, Control controlToDisableForDurationOfOperation = null)
        {
            this.longRunningOperationFunction = longRunningOperationFunction;
            this.messageToDisplayDuringOperation = messageToDisplayDuringOperation ?? string.Empty;

            this.controlToDisableForDurationOfOperation = controlToDisableForDurationOfOperation;

            this.formToCenterMessageOn = formToCenterMessageOn ?? throw new ArgumentNullException("formToCenterMessageOn");
        }

        /// <summary>
        /// Used to add additional operations to be executed by the underlying <see cref="Action"/>
        /// </summary>
        /// <remarks>The event handlers should not expect to be called by the main UI thread so should do the
        /// recommended InvokeRequired stuff should they interact with any UI elements.</remarks>
        public event EventHandler LongRunningOperation
        {
            add { longRunningOperationEvent += value; }
            remove { longRunningOperationEvent -= value; }
        }

        /// <summary>
        /// The Control to be disabled; may be null. The framework will hold
        /// on to the control's current 'Enabled' property and set it back to this value
        /// upon completion.
        /// </summary>
        public Control ControlToDisableForDurationOfOperation { get { return controlToDisableForDurationOfOperation; } }

        public Form FormToCenterMessageOn { get { return formToCenterMessageOn; } }

        public string MessageToDisplayDuringOperation { get { return messageToDisplayDuringOperation; } }

        /// <summary>
        /// Shows a modal indicator and blocks until the worker ends. Cancel aborts the worker, and
        /// the target control's Enabled state is restored even when showing the form fails.
        /// </summary>
        public LongRunningOperationResult Start()
        {
            // Setup object state:
            Exception exceptionOccurred = null;
            userCanceled = false;

            try
            {
                using (var indicatorForm = new IndicatorForm())
                {
                    // Define the operation that will run on a thread separate to 
                    // the form's main event loop.
                    ThreadStart operation = delegate
                    {
                        try
                        {
                            longRunningOperationEvent?.Invoke(this, EventArgs.Empty);
                            longRunningOperationFunction?.Invoke();
                        }
                        catch (ThreadAbortException abort)
                        {
                            exceptionOccurred = abort;
                            // Cancels the re-throw of the abort so the finally block below can
                            // still close the form.
                            Thread.ResetAbort();
                        }
                        catch (Exception e)
                        {
                            exceptionOccurred = e;
                        }
                        finally
                        {
                            // Invoke marshals Close onto the UI thread. This requires the form's
                            // handle to exist, which is why the thread starts only once the form
                            // is shown.
                            indicatorForm.Invoke(new MethodInvoker(indicatorForm.Close));
                        }
                    };

                    // Define handler to start thread after form is loaded:
                    EventHandler formShown = delegate
                    {
                        // Starts the worker only once the form is shown, so the Invoke in the
                        // worker's finally has a live handle.
                        thread.Start();
                    };

                    // Configure thread and form:
                    thread = new Thread(operation);
                    indicatorForm.CenterWithin(FormToCenterMessageOn);
                    indicatorForm.Height = 150;
                    indicatorForm.Style = ProgressBarStyle.Marquee;
                    indicatorForm.Message = MessageToDisplayDuringOperation;
                    // The form stays open on cancel and is closed by the worker's finally once the
                    // abort lands.
                    indicatorForm.CloseOnCancel = false;
                    indicatorForm.Cancel += UserCanceled;
                    indicatorForm.Shown += formShown;

                    // Perform operation:
                    StartOperation();
                    indicatorForm.ShowDialog(FormToCenterMessageOn);
                }
            }
            finally
            {
                // Cleared so that a cancel arriving after completion cannot reach this thread.
                thread = null;
                EndOperation();
            }

            // Create and return result:
            return new LongRunningOperationResult(exceptionOccurred, userCanceled);
        }

        private void UserCanceled(object sender, EventArgs e)
        {
            userCanceled = true;
            // Thread.Abort applies on .NET Framework only. The abort shows up in the worker as
            // ThreadAbortException, which the worker records and then resets.
            thread.Abort();
        }

        private void EndOperation()
        {
            if (ControlToDisableForDurationOfOperation != null)
            {
                // The saved value, not simply true, is restored, so a control that started
                // disabled stays disabled.
                ControlToDisableForDurationOfOperation.Enabled = oldControlToDisableEnabledSetting;
            }
        }

        private void StartOperation()
        {
            if (ControlToDisableForDurationOfOperation != null)
            {
                // Old setting should be set before setting the control's enabled to false:
                oldControlToDisableEnabledSetting = ControlToDisableForDurationOfOperation.Enabled;
                ControlToDisableForDurationOfOperation.Enabled = false;
            }
        }
    }
}
