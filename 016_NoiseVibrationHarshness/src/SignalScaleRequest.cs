/*
 * Bundles a target unit, a sound-pressure weighting, a signal and a reference magnitude, and hands
 * all four to UnitsConverter.Scale when Convert is called.
 */
using Velbebex.Automotive.DSP;
using BrivaVik.Signals;
using BrivaVik.Units;
using System;

internal class SignalScaleRequest
{
    private BrivaVik.Units.SIUnitBase _SIUnit;

    /// <summary>
    /// This is the only property that can be set after construction. Convert reads it at call time,
    /// so changing it changes the next result.
    /// </summary>
    public BrivaVik.Units.SIUnitBase Unit
    {
        get { return _SIUnit; }
        set { _SIUnit = value; }
    }
    private SoundPressureWeightings _weighting;

    public SoundPressureWeightings Weightings
    {
        get { return _weighting; }
        private set { _weighting = value; }
    }
    private BrivaVik.Signals.SignalF _data;
    public BrivaVik.Signals.SignalF Signal
    {
        get { return _data; }
        private set { _data = value; }
    }
    private double _referenceMagnitude;

    /// <summary>
    /// Returns the reference magnitude given to the constructor.
    /// </summary>
    public double Scale
    {
        get { return _referenceMagnitude; }
        private set { _referenceMagnitude = value; }
    }

    internal SignalScaleRequest(BrivaVik.Units.SIUnitBase targetUnit, SoundPressureWeightings weighting, BrivaVik.Signals.SignalF data, double referenceMagnitude)
    {
        this.Unit = targetUnit;
        this.Weightings = weighting;
        this.Signal = data;
        this.Scale = referenceMagnitude;
    }

    public BrivaVik.Signals.SignalF Convert()
    {
        return Velbebex.Automotive.DSP.UnitsConverter.Scale(Unit, Weightings, Signal, Scale);
    }
}
