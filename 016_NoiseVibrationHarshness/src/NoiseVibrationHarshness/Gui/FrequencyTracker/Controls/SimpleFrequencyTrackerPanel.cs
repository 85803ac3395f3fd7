using System;
using System.ComponentModel;
using System.Windows.Forms;
using BrivaVik.Ranges;
using static NoiseVibrationHarshness.VibrationAnalyser;
using NoiseVibrationHarshness.AnalyserUnit;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls
{
    /// <summary>
    /// Simplified tracker panel for frequency specific analysis.
    /// </summary>
    internal abstract class SimpleFrequencyTrackerPanel : TrackerItemBase
    {
        private Request _lastRequest;
        private VibrationAnalyserAllChannelResults _lastResult;

        // disposing stuff
        private IContainer components = null;

        private readonly object _locker = new object();

        //--------------------------------------------------------
        //

        /// <summary>
        /// Ctor.
        /// </summary>
        protected SimpleFrequencyTrackerPanel()
        {
            InitializeComponent();
            // needed if not shown within frm ...
            HandleCreated += new EventHandler(OnHandleCreated);
        }

        //--------------------------------------------------------
        // public

        /// <summary>
        /// Displays the given analyser result.
        /// </summary>
        /// <param name="results">the result to display</param>
        protected abstract void ShowResults(VibrationAnalyserAllChannelResults results);

        /// <summary>
        /// The latest results delivered to the panel.
        /// </summary>
        protected VibrationAnalyserAllChannelResults LatestResults
        {
            get { return _lastResult; }
            set { _lastResult = value; }
        }

        /// <summary>
        /// Forgets the latest results.
        /// </summary>
        public override void Reset()
        {
            LatestResults = null;
        }

        //--------------------------------------------------------
        // protected

        /// <summary>
        /// Creates a new request for data. 
        /// </summary>
        /// <param name="scope">range in which we are interested</param>
        /// <param name="unitsPerPixel">the number of slices per scope available (e.g. <see cref="Width"/>)</param>
        /// <param name="skipIfNotAvailable">if set to <b>true</b> the <paramref name="request"/> operation
        /// is cancelled if there is no suitable data available</param>
        /// <param name="request">the action to perform the request with</param>
        /// <returns><b>true</b> if the request was issued, else <b>false</b></returns>
        public override bool RequestData(BrivaVik.Ranges.RangeD scope, float unitsPerPixel, bool skipIfNotAvailable, RequestDataDelegate request)
        {
            if (_lastRequest != null)
            {
                // A pending request blocks optional requests; mandatory ones cancel it and replace
                // it.
                if (skipIfNotAvailable)
                    return false;
                else
                    _lastRequest.Cancel();
            }

            if (skipIfNotAvailable)
            {
                // get data for the latest <unitsPerPixle> -- this way block analysis can take adavntage
                // of old cached results (if block analysis is buffered)
                double max = Math.Min(unitsPerPixel, scope.High);
                double min = scope.High - max;
                _lastRequest = new Request(new RangeD(min, min + max));
            }
            else
            {
                _lastRequest = new Request(scope);
                // Shows the busy state only for full requests; the skip path is a quick refresh.
                Initialize();
            }

            // The callback may run on any thread; DeliverResults handles the marshalling.
            request(_lastRequest, new DataResultDelegate(DeliverResults));
            return true;
        }

        /// <summary>
        /// Call this function with the result of a request made by <see cref="RequestData"/>.
        /// </summary>
        /// <param name="results">the request's result</param>
        /// <param name="request">the request the result belongs to</param>
        public void DeliverResults(VibrationAnalyserAllChannelResults results, Request request)
        {
            // Serialises delivery against other threads; the same lock is taken again when the
            // marshalled call runs on the UI thread, so the first pass must not hold it while
            // waiting for the invoke to finish.
            lock (_locker)
            {
                if (IsHandleCreated && InvokeRequired)
                {
                    // Asynchronous marshal so a worker thread never blocks on the UI thread while
                    // it holds the lock; the re-entered call takes the branch below on the UI
                    // thread.
                    BeginInvoke(new System.Windows.Forms.MethodInvoker(() => { DeliverResults(results, request); } ));
                    return;
                }
                try
                {
                    LatestResults = results;
                    // Reached only when the handle does not exist yet: the result is kept and
                    // drawn later by OnHandleCreated, but nothing touches controls from a foreign
                    // thread.
                    if (InvokeRequired)
                        return;

                    // Stale or aborted requests still store their data but do not repaint or
                    // change ranges.
                    if (request == null || request.Cancelled)
                        return;

                    ShowResults(results);

                    // Ranges are adopted only once after being marked dirty, so later results do
                    // not override a view the user has since zoomed or panned.
                    if (IsDirty)
                    {
                        RangeD horRange, verRange;
                        TryGetRanges(out horRange, out verRange);
                        // Empty or zero-length ranges would collapse the axis, so they are
                        // ignored.
                        if (horRange != null && horRange.Length > 0)
                            ViewRange = horRange;
                        if (verRange != null && verRange.Length > 0)
                            ZoomRange = verRange;
                        IsDirty = false;
                    }
                    Refresh();
                }
                finally
                {
                    // Clears the pending request when this result belongs to it, even after an
                    // early return or an exception in ShowResults, so IsCalculationComplete reports
                    // true and the next RequestData is not skipped.
                    if (ReferenceEquals(request, _lastRequest))
                        _lastRequest = null;
                    Initialize();
                }
            }
        }

        /// <summary>
        /// Aborts any ongoing request if the panel becomes invisible.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible)
            {
                // Cancelling keeps the request as pending until its result is delivered.
                if (_lastRequest != null)
                    _lastRequest.Cancel();
            }
        }

        /// <summary>
        /// Returns <b>true</b> if no request is pending.
        /// </summary>
        protected override bool IsCalculationComplete()
        {
            return _lastRequest == null;
        }


        //--------------------------------------------------------
        // privates

        private void OnHandleCreated(object sender, EventArgs e)
        {
            // Replays results that arrived before the handle existed, such as when the panel is
            // not hosted in a form.
            if(LatestResults != null)
                ShowResults(LatestResults);
        }

        private void Initialize()
        {
            // Marshals off-thread callers once a handle exists; without a handle and off the UI
            // thread the busy panel is not refreshed.
            if(IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(RefreshBusyPanel));
                return;
            }

            if(!InvokeRequired)
            {
                RefreshBusyPanel();
            }
        }

        //-----------------------------------------------------------------------
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimpleFrequencyTrackerPanel));
            this.SuspendLayout();
            // 
            // SimpleFrequencyTrackerPanel
            // 
            this.DoubleBuffered = true;
            this.Name = "SimpleFrequencyTrackerPanel";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }

        #endregion
    }
}
