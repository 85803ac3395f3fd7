/*
 * Shows vibration spectra against order, in either an engine-speed (RPM) mode or a road-speed
 * mode, and marks where each enabled vibration source falls on that axis. The mode is set once in
 * the constructor. SetVibrationController then picks the reference vibration for that mode, which
 * must be found before ShowResults draws anything. SetVibrationSettings must also be called before
 * results arrive, because ShowResults reads each channel's calibration value from those settings.
 * The view, zoom and persisted state are all delegated to the single embedded FftLineGraph.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Vibrations;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using global::Velbebex.Automotive;
using global::Velbebex.Automotive.DSP;
using static global::Velbebex.Automotive.DSP.Order;
using global::Velbebex.Automotive.DSP.Resample;
using NoiseVibrationHarshness.Gui.FrequencyTracker.Controls;
using NVH =
    NoiseVibrationHarshness.AnalyserUnit.VibrationAnalyserResultsHelpers;

/// <summary>
/// Marker positions are computed by evaluating every vibration at the fixed engine speed and road
/// speed below and dividing by the reference vibration's value at the same point.
/// </summary>
internal class FrequencyOrderTrace : SimpleFrequencyTrackerPanel
{
    // A 1000 rpm value producing the correct evaluation in the vibration to be in order 1.
    private const int FIXED_MOTOR_REV = 1000;
    // 100 kph/mphs. A value producing the correct evaluation in the vibration to be in order 1.
    private const int FIXED_ROAD_SPEED = 100;
    /// <summary>
    /// Order unit, applied to the graph in the constructor and again on every ShowResults call.
    /// </summary>
    private readonly UnitBase _xAxisDisplayUnit;
    private VibrationController _vibrationController;
    /// <summary>
    /// Reference vibration whose value defines order 1. It stays null until a controller is set and
    /// a matching vibration of order 1 exists, and while null ShowResults draws nothing.
    /// </summary>
    private Vibration _baseVibration;
    private bool _displayRoadSpeedOrderChart;
    private IVibrationSettings _vibrationSettings;
    /// <summary>
    /// Only stored and returned through SelectionRange. It is never passed to the graph.
    /// </summary>
    private RangeD _maxMinAccelRange;
    private RangeD _maxMinMicRange;
    private IContainer _components;
    private FftLineGraph _fftLineGraphUpper;

    public FrequencyOrderTrace(bool useRoadSpeedChart)
    {
        _xAxisDisplayUnit = OrderBase.Instance;
        // The graph field is created inside InitializeComponent, so that call must come before any
        // use of _fftLineGraphUpper.
        InitializeComponent();
        _fftLineGraphUpper.XAxisDisplayUnit = _xAxisDisplayUnit;
        _fftLineGraphUpper.RemoveChannels(3);
        _fftLineGraphUpper.CreateChannel(3);
        // Because the field starts false, passing false skips RoadSpeedChanged. Passing true calls
        // it, but with no controller set yet it only clears the reference. The reference is
        // actually found in SetVibrationController.
        DisplayRoadSpeedOrderChart = useRoadSpeedChart;
    }

    /// <summary>
    /// Maps onto the graph's accelerometer display range.
    /// </summary>
    public override RangeD ViewRange
    {
        get
        {
            return _fftLineGraphUpper.CurrentAccelDisplayRange;
        }
        set
        {
            _fftLineGraphUpper.CurrentAccelDisplayRange = value;
        }
    }

    /// <summary>
    /// Maps onto the graph's microphone display range.
    /// </summary>
    public override RangeD ZoomRange
    {
        get
        {
            return _fftLineGraphUpper.CurrentMicDisplayRange;
        }
        set
        {
            _fftLineGraphUpper.CurrentMicDisplayRange = value;
        }
    }

    public override RangeD SelectionRange
    {
        get
        {
            return _maxMinAccelRange;
        }

        set
        {
            _maxMinAccelRange = value;
        }
    }

    public override RangeD FrequencyRange
    {
        get
        {
            return _maxMinMicRange;
        }

        set
        {
            _maxMinMicRange = value;
        }
    }

    public override string UsageStatsTrackableName
    {
        get
        {
            return (_displayRoadSpeedOrderChart == false) ? @"RPM Order" : @"Road Speed";
        }
    }

    public override string Title
    {
        get
        {
            return (_displayRoadSpeedOrderChart == false) ? @"RpmOrder" : @"RoadSpeedOrder";
        }
    }

    private bool DisplayRoadSpeedOrderChart
    {
        set
        {
            // Repeating the same mode does not rescan the vibrations.
            if (_displayRoadSpeedOrderChart == value)
            {
                return;
            }

            _displayRoadSpeedOrderChart = value;
            RoadSpeedChanged();
        }
    }


    /// <summary>
    /// Prints the order display.
    /// </summary>
    /// <param name="g">
    /// The graphics to print to.
    /// </param>
    /// <param name="bounds">
    /// The bounds of the print area.
    /// </param>
    public override void Print(Graphics g, Rectangle bounds)
    {
        _fftLineGraphUpper.Print(g, bounds);
    }

    /// <summary>
    /// Sets the vibration controller.
    /// </summary>
    /// <param name="vibrationController">
    /// The vibration controller.
    /// </param>
    public void SetVibrationController(VibrationController vibrationController)
    {
        _vibrationController = vibrationController;
        // Reselects the reference vibration from the new controller for the current mode.
        RoadSpeedChanged();
    }

    public override void Reset()
    {
        _fftLineGraphUpper.Reset();
        base.Reset();
    }

    public override bool TryGetRanges(out RangeD maxMinAccelRange, out RangeD maxMinMicRange)
    {
        maxMinAccelRange = _fftLineGraphUpper.GetMaxMinAccelRange();
        maxMinMicRange = _fftLineGraphUpper.GetMaxMinMicRange();

        // Reports success when at least one of the two ranges exists, so a caller may still
        // receive one null range.
        return maxMinAccelRange != null || maxMinMicRange != null;
    }

    public void SaveState(XmlWriter writer)
    {
        _fftLineGraphUpper.SaveXml(writer);
    }

    public void LoadState(XmlNode nodeElement)
    {
        _fftLineGraphUpper.LoadXml(nodeElement);
    }

    public void SetVibrationSettings(IVibrationSettings vibrationSettings)
    {
        _vibrationSettings = vibrationSettings;
    }

    protected override void ShowResults(VibrationAnalyserAllChannelResults results)
    {
        if(results == null)
        {
            return;
        }
        
        if(_baseVibration != null)
        {
            _fftLineGraphUpper.ActivateBoundBoxes = !_vibrationController.NoVehicleSelected;

            _fftLineGraphUpper.XAxisDisplayUnit = _xAxisDisplayUnit;

            // The results are materialised once because they are walked here and searched again
            // below for the gear.
            var fftRes = results.FftResultsForCurrentDisplayMode.ToList();
            foreach(var item in fftRes)
            {
                if(item != null)
                {
                    // In road-speed mode the road-speed-normalised spectrum is used, otherwise the
                    // RPM-normalised one.
                    var fftChannel = _displayRoadSpeedOrderChart
                        ? item.NormalizedRoadSpeedDisplay
                        : item.NormalizedRpmDisplay;
                    // The gaps between sections are filled with cosine interpolation, and the
                    // channel index is mapped to a hardware box index so that box's calibration
                    // value can scale the data.
                    var fftChannelFilled = fftChannel.FillSections(
                        CosineResample.InterpolatePoint);

                    var nvhConfigIndex = NVH.ConvertVibrationResultsChannelIndexToBoxIndex(
                        _vibrationSettings, item.ChannelIndex);

                    double calVal =
                        _vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[nvhConfigIndex].
                            CalibrationValue;
                    fftChannelFilled = UnitsConverter.Scale(item.UnitBase, new SoundPressureWeightings(), fftChannelFilled, calVal);
                        
                    _fftLineGraphUpper.SetData(fftChannelFilled, item.ChannelIndex, item.UnitBase);
                    // Each channel overwrites the X range, so the last non-null channel sets it.
                    _fftLineGraphUpper.RangeX = fftChannelFilled.RangeX.Clone();
                }
            }

            _fftLineGraphUpper.ClearBoundBoxMarkers();
            // The gear used for every marker comes from the first non-null channel result.
            var harmRes = fftRes.FirstOrDefault(x => x != null);

            if(harmRes == null)
            {
                return;
            }

            double value = _baseVibration.Calculate(FIXED_MOTOR_REV, FIXED_ROAD_SPEED, harmRes.Gear);
            // A zero reference value would mean dividing by zero, so no markers are drawn. For
            // example, a reference value of 50 and a vibration value of 100 place that marker at
            // order 2.
            if(value != 0)
            {
                foreach(var vil in _vibrationController.EnabledVibrations())
                {
                    // Propshaft and wheel vibrations are marked only in road-speed mode, and every
                    // other kind only in RPM mode.
                    if(vil is PropshaftVibration || vil is WheelVibration)
                    {
                        if(_displayRoadSpeedOrderChart == false)
                            continue;
                    }
                    else
                    {
                        if(_displayRoadSpeedOrderChart)
                            continue;
                    }

                    double xAxis = vil.Calculate(FIXED_MOTOR_REV, FIXED_ROAD_SPEED, harmRes.Gear);
                    _fftLineGraphUpper.CreateBoundBoxMarker(xAxis / value, vil.Tag, vil);
                }
            }
        }
    }

    private void RoadSpeedChanged()
    {
        _baseVibration = null;
        if(_vibrationController == null)
        {
            return;
        }

        foreach(var item in _vibrationController.AllVibrations())
        {
            // Because && binds tighter than ||, this reads as (road mode and a wheel vibration) or
            // (RPM mode and an engine-speed vibration).
            if(_displayRoadSpeedOrderChart
                && item is WheelVibration
                || _displayRoadSpeedOrderChart == false
                && item is EngineSpeedVibration)
            {
                // Only the first matching vibration with order exactly 1 becomes the reference. If
                // there is none, the reference stays null.
                if(item.Order == 1f)
                {
                    _baseVibration = item;
                    return;
                }
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if(disposing)
        {
            if(_components != null)
            {
                _components.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Starts the graph with bound boxes off (ShowResults turns them on when a vehicle is
    /// selected), zooming off, an accelerometer display range of 0 to 0.5 and an X range of 0 to 1.
    /// </summary>
    private void InitializeComponent()
    {
        BrivaVik.Ranges.RangeD _currentChan1GraphRange = new BrivaVik.Ranges.RangeD();
        BrivaVik.Ranges.RangeD _currentChan2GraphRange = new BrivaVik.Ranges.RangeD();
		
		this._fftLineGraphUpper = new NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph.FftLineGraph(false);
		this.SuspendLayout();
		
		//
		// FftLineGraphUpper.
		//	
		this._fftLineGraphUpper.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this._fftLineGraphUpper.ActivateBoundBoxes = false;
		this._fftLineGraphUpper.HarmonicTrailActive = true;
		this._fftLineGraphUpper.AllowVirtualChannels = false;
		this._fftLineGraphUpper.AllowZooming = false;
		_currentChan1GraphRange.High = 0.5D;
		_currentChan1GraphRange.Length = 0.5D;
		_currentChan1GraphRange.Low = 0D;
		this._fftLineGraphUpper.CurrentAccelDisplayRange = _currentChan1GraphRange;
		this._fftLineGraphUpper.Dock = System.Windows.Forms.DockStyle.Fill;
		this._fftLineGraphUpper.DrawColoredFillRectangle = false;
		this._fftLineGraphUpper.DrawLine = true;
		this._fftLineGraphUpper.Location = new System.Drawing.Point(0, 0);
		this._fftLineGraphUpper.Name = "_fftLineGraphUpper";
		_currentChan2GraphRange.High = 1D;
		_currentChan2GraphRange.Length = 1D;
		_currentChan2GraphRange.Low = 0D;
		this._fftLineGraphUpper.RangeX = _currentChan2GraphRange;
		this._fftLineGraphUpper.Size = new System.Drawing.Size(751, 503);
		this._fftLineGraphUpper.TabIndex = 5;
		this._fftLineGraphUpper.Text = MelnoZa.Common.Properties.Resources.OrderSpectrumTrace_InitializeComponent_Order_Tracking;
		this._fftLineGraphUpper.Title = MelnoZa.Common.Properties.Resources.OrderSpectrumTrace_InitializeComponent_Order_Tracking;
		this._fftLineGraphUpper.UpdateAllowed = true;
		this._fftLineGraphUpper.XAxisTitle = MelnoZa.Common.Properties.Resources.OrderSpectrumTrace_InitializeComponent_Order_;
		this._fftLineGraphUpper.YAxisTitle = null;



		this.AutoScaleDimensions = new SizeF(6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		base.Controls.Add(this._fftLineGraphUpper);
		base.Name = "OrderSpectrumTrace";
		base.Size = new Size(751, 503);
		base.ResumeLayout(false);
    }
}
