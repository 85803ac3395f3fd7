/*
 * Splits a requested frequency window into slices, asks for data for each slice, and gathers the
 * returned analyser results into a spectrograph chart. RequestData creates the Request objects and
 * passes each one with AddResults as its callback. AddResults collects results, pushes the sorted
 * set to the chart at intervals, and can rescale the axes through TryGetRanges and MaximumHz.
 * ResultsLock guards the shared request list, collected results, timing and window fields. Chart
 * and busy-panel updates are marshalled to the UI thread when called from another thread.
 */
using QuavoRix;
using NoiseVibrationHarshness.AnalyserUnit;
using static NoiseVibrationHarshness.VibrationAnalyser;
using Velbebex.Automotive.DSP;
using BrivaVik.Ranges;
using BrivaVik.Units;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

internal class FrequencySpectrogramControl : TrackerItemBase
{
    public FrequencySpectrogramControl()
    {
        InitializeComponent();
        // Unhooked again by UnsubscribeHelpHandler, which Dispose runs through DisposeActions.
        spectrograph1.VibrationClicked += NoiseVibrationHarshness.Help.InformationDisplayController.LoadHelpFileForGivenVibration;

        var disposeActions = new List<Action>()
        {
            //Dispose Actions
            UnsubscribeHelpHandler,
        };

        // Copied into a read-only wrapper so the set of dispose actions is fixed once construction
        // ends.
        DisposeActions = new List<Action>(disposeActions).AsReadOnly();
    }

    /// <summary>
    /// Width of the slice requested while dragging: only the top HZ_PER_PIXEL of the window is
    /// fetched.
    /// </summary>
    private const float HZ_PER_PIXEL = 10F;
    private const int MAX_DATA_PIECES = 40;
    /// <summary>
    /// Divides (window length + overlap) to give the slice count, which MAX_DATA_PIECES caps.
    /// </summary>
    private const float RESOLUTION = 0.27F;

    private readonly List<Request> requests = new List<Request>();
    private readonly object ResultsLock = new object();
    private readonly List<VibrationAnalyserAllChannelResults> tmpResults = new List<VibrationAnalyserAllChannelResults>();
    private bool isDraggingSignficantly;
    private int lastDisplay;
    private RangeD windowRequest;

    #region Overrides

    public override string UsageStatsTrackableName => "3D Frequency";

    public override string Title => "3DFrequency";
    public override RangeD SelectionRange { get => spectrograph1.FrequencyRange; set => spectrograph1.FrequencyRange = value; }
    public override RangeD ViewRange { get => spectrograph1.LeftAxisRange; set => spectrograph1.LeftAxisRange = value; }
    public override RangeD ZoomRange { get => spectrograph1.RightAxisRange; set => spectrograph1.RightAxisRange = value; }
    public override RangeD FrequencyRange { get => spectrograph1.VisibleFrequencyRange; set => spectrograph1.VisibleFrequencyRange = value; }

    public override void Print(Graphics g, Rectangle bounds)
    {
        spectrograph1.Print(g, bounds);
    }

    public void AddResults(VibrationAnalyserAllChannelResults results, Request request)
    {
        lock (ResultsLock)
            try
            {
                // Results for cancelled requests are dropped, but the finally block still removes
                // the request and refreshes the busy panel.
                if (request == null || request.Cancelled)
                    return;

                if ((results != null) && results.FftResultsForCurrentDisplayMode.Any())
                    tmpResults.Add(results);
                // Redraws when this is the last outstanding request, or when not dragging and more
                // than 250 ms have passed since the last draw.
                if (requests.Count == 1 || (!isDraggingSignficantly && System.Environment.TickCount - lastDisplay > 250))
                {
                    lastDisplay = System.Environment.TickCount;
                    tmpResults.Sort();
                    // Expected total is results held plus requests still pending, minus this one
                    // because finally removes it. For example, 3 results with 5 requests pending
                    // gives 7.
                    spectrograph1.UpdateResults(tmpResults, tmpResults.Count + requests.Count - 1,
                        windowRequest);
                    // Axes are rescaled from the data only while IsDirty is set, and the flag
                    // clears only once a usable range is found.
                    if (IsDirty)
                    {
                        if (TryGetRanges(out var hzRange, out var mgRange))
                        {
                            if (hzRange != null && hzRange.Length > 0)
                                ViewRange = hzRange;
                            if (mgRange != null && mgRange.Length > 0)
                                ZoomRange = mgRange;
                            IsDirty = false;
                        }
                    }
                    DelayedRefresh();
                }
            }
            finally
            {
                requests.Remove(request);
                DelayedInvalidate();
            }
    }

    public override void Reset()
    {
        lock (ResultsLock)
        {
            spectrograph1.ClearResults();
            tmpResults.Clear();
        }
        DelayedRefresh();
    }

    public override bool TryGetRanges(out RangeD hzRange, out RangeD mgRange)
    {
        lock (ResultsLock)
        {
            // Each range starts at the current axis low, so a peak below it yields null and leaves
            // that axis unchanged.
            hzRange = MaximumHz(false, ViewRange.Low);
            mgRange = MaximumHz(true, ZoomRange.Low);
            return hzRange != null || mgRange != null;
        }
    }

    public override bool RequestData(RangeD window, float overlap, bool dragging, RequestDataDelegate dataRequest)
    {
        lock (ResultsLock)
        {
            // During a drag, new requests are refused (returning false) until the previous batch
            // has finished.
            if (dragging && requests.Count > 0)
                return false;

            if (!dragging)
                CancelOldRequests();

            isDraggingSignficantly = dragging;
            tmpResults.Clear();
            lastDisplay = System.Environment.TickCount;

            if (dragging)
                windowRequest = new RangeD(window.High - HZ_PER_PIXEL, window.High);
            else
            {
                windowRequest = window;
                if (Math.Abs(window.Length - overlap) >= .001)
                    DelayedInvalidate();
            }

            // For example, length 500 and overlap 0.5 gives 500.5/0.27 ≈ 1853, which is capped to
            // 40. If length plus overlap is below 0.27, the count is 0 and no requests are made,
            // yet true is still returned.
            var numberToDisplay = (int)Math.Min(((windowRequest.Length + overlap) / RESOLUTION), MAX_DATA_PIECES);
            for (var x = 0; x < numberToDisplay; x++)
            {
                // Slice starts are evenly spaced over length plus overlap and shifted down by
                // overlap. For example, window 0..10, overlap 0.5 and 38 slices gives a step of
                // about 0.276, and the first slice spans -0.5..0.
                var low = windowRequest.Low + (x * ((windowRequest.Length + overlap) / numberToDisplay)) - overlap;
                var req = new Request(new RangeD(low, low + overlap));
                requests.Add(req);
                // The callback may run at once on this thread. It still works because C# lock is
                // re-entrant for the owning thread.
                dataRequest.Invoke(req, AddResults);
            }
        }
        return true;
    }

    public override void Start()
    {
    }
    #endregion

    private RangeD MaximumHz(bool acceleration, double atLeast)
    {
        // MinValue marks that no matching channel reported a finite peak.
        var maxHz = double.MinValue;
        if (tmpResults != null)
            foreach (var tmpResult in tmpResults)
                foreach (var channelResult in tmpResult.FftResultsForCurrentDisplayMode.NotNull())
                {
                    var tSpectrum = channelResult.Spectrum;
                    if (AccelerationUnitConverter.IsAcceleration(channelResult.UnitBase) != acceleration)
                    {
                        // Takes the spectrum's Y range over the selected frequency range,
                        // converted into the channel's own frequency unit.
                        var guessRange = tSpectrum.GetRangeY(
                            FrequencyUnitConverter.RpmToHz(spectrograph1.FrequencyRange, channelResult.FrequencyUnit));

                        if (maxHz < guessRange.High && !double.IsInfinity(guessRange.High))
                            maxHz = guessRange.High;
                    }
                }

        // Adds 10% headroom above the peak. For example, atLeast 0 and a peak of 2 gives 0..2.2.
        if (maxHz > atLeast && maxHz != double.MinValue)
            return new RangeD(atLeast, maxHz * 1.1);
        return null;
    }

    private void CancelOldRequests()
    {
        lock (ResultsLock)
        {
            // Cancelling marks the requests so that late AddResults calls for them discard their
            // data.
            requests.ForEach(r => r.Cancel());
            requests.Clear();
        }
    }

    private void UnsubscribeHelpHandler()
    {
        spectrograph1.VibrationClicked -= NoiseVibrationHarshness.Help.InformationDisplayController.LoadHelpFileForGivenVibration;
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);
        if (!Visible)
        {
            // Hiding the control stops outstanding work so its results are not drawn off-screen.
            CancelOldRequests();
        }
    }

    /// <summary>
    /// Calculation counts as complete once every request has been removed by AddResults or
    /// cancelled.
    /// </summary>
    protected override bool IsCalculationComplete() => (requests.Count == 0);

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        if (disposing)
        {
            foreach (var disposeAction in DisposeActions)
            {
                disposeAction?.Invoke();
            }
        }

        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.spectrograph1 = new Spectrograph();
        this.SuspendLayout();
        // 
        // spectrograph1
        // 
        this.spectrograph1.BackColor = Color.White;
        this.spectrograph1.BorderStyle = BorderStyle.FixedSingle;
        this.spectrograph1.Dock = DockStyle.Fill;
        this.spectrograph1.Location = new Point(0, 0);
        this.spectrograph1.Name = @"spectrograph1";
        this.spectrograph1.FrequencyRange = new RangeD(0, 1000);
        this.spectrograph1.LeftAxisRange = new RangeD(0, 1);
        this.spectrograph1.RightAxisRange = new RangeD(0, 1);
        this.spectrograph1.Size = new Size(671, 370);
        this.spectrograph1.TabIndex = 0;
        // 
        // SpectrogramControl
        // 
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.spectrograph1);
        this.Name = @"SpectrogramControl";
        this.Size = new Size(671, 370);
        this.ResumeLayout(false);
    }

    private IReadOnlyCollection<Action> DisposeActions { get; }

    private void DelayedRefresh()
    {
        // Without a window handle, BeginInvoke cannot be used, so the refresh runs directly on the
        // calling thread.
        if (IsHandleCreated && InvokeRequired)
            BeginInvoke(new MethodInvoker(spectrograph1.Refresh));
        else
            spectrograph1.Refresh();
    }

    private void DelayedInvalidate()
    {
        if (IsHandleCreated && InvokeRequired)
            BeginInvoke(new MethodInvoker(base.RefreshBusyPanel));
        else
            base.RefreshBusyPanel();
    }

    #endregion

    /// <summary>
    /// Assigned by InitializeComponent, which the constructor must call before subscribing to its
    /// events.
    /// </summary>
    Spectrograph spectrograph1;
}
