/*
 * Computes per-cylinder balance figures from a captured engine signal, either a crank-sensor
 * signal or a battery ripple signal, as chosen at construction. Analyze validates its arguments
 * and may read trigger times from a second channel. It then reduces engine speed to alternating
 * minimum and maximum turning points, repairs missed or extra points, splits each cycle's
 * minimum-to-maximum rises among cylinders, and normalises and curve-maps the per-cylinder
 * averages. Between calls an instance keeps _estimatedRpm, which sets the next ripple analysis's
 * point spacing and filter cut-off. It also keeps _virtualTriggers, cycle start times reused until
 * ResetVirtualTriggers clears them. The static _detectionDepth and Persistence.CylinderPattern are
 * shared more widely.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Automotive;
using Velbebex.Automotive.CrankSensor;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using Velbebex.Common.Dsp;
using CylinderBalance;
using CylinderBalance.Properties;
using MelnoZa.Common;
using BrivaVik;
using BrivaVik.Filters;
using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

/// <summary>
/// Holds the input kind and the cylinder count fixed per instance; the count given to the
/// constructor, not the one in the analysis arguments, sizes every per-cylinder array and every
/// turning-point cycle below.
/// </summary>
internal sealed class CylinderAnalyzer
{
    /// <summary>
    /// Recursion depth of the trigger detection search.
    /// </summary>
    private static int _detectionDepth;

    /// <summary>
    /// Estimated engine speed, used until a measured value is available.
    /// </summary>
    private double _estimatedRpm = 900;

    /// <summary>
    /// The input signal type.
    /// </summary>
    private readonly InputSignal _inputSignalType;

    /// <summary>
    /// The cylinder count.
    /// </summary>
    private readonly int _cylinderCount;

    /// <summary>
    /// Virtual triggers
    /// </summary>
    private List<double> _virtualTriggers;

    /// <summary>
    /// Initialises a new instance of the <see cref="CylinderAnalyzer"/> class.
    /// </summary>
    /// <param name="idc">The IDC.</param>
    public CylinderAnalyzer(InputSignal idc, int cylinderCount)
    {
        // The signal kind selects the branch Analyze takes; cylinderCount is not checked here,
        // while Analyze checks only args.CylinderCount against 1 to 12.
        _inputSignalType = idc;
        _cylinderCount = cylinderCount;
    }

    /// <summary>
    /// Forces recalculation of virtual triggers
    /// </summary>
    public void ResetVirtualTriggers()
    {
        // With the list null, the next analysis without trigger events calls the overload that
        // takes cycle starts from the turning points themselves and stores them afresh; Analyze
        // also calls this when the engine-speed trace cannot be trimmed.
        _virtualTriggers = null;
    }

    /// <summary>
    /// Analyzes the signal for cylinder balance values.
    /// </summary>
    /// <param name="args">Arguments required for analysis</param>
    public CylinderBalanceAnalyzeResult Analyze(CylinderBalanceAnalyzeArgs args)
    {
        // Argument problems are reported inside the returned result rather than thrown, so callers
        // must inspect its Exception property.
        if (args.Signal == null)
        {
            return new CylinderBalanceAnalyzeResult(new ArgumentNullException("args"));
        }
        // Accepts 1 to 12 inclusive; 0 or 13 yields a result carrying ArgumentOutOfRangeException.
        if (args.CylinderCount < 1 || args.CylinderCount > 12)
        {
            return new CylinderBalanceAnalyzeResult(new ArgumentOutOfRangeException("args"));
        }
        
        CylinderBalanceAnalyzeResult results = new CylinderBalanceAnalyzeResult();
        // Anything that escapes the inner handlers, such as the RPM cross-check failure below, is
        // logged here and rethrown, so Analyze can both report errors in the result and throw.
        try
        {
            results.Signal = args.Signal;
            results.Trigger = args.Trigger;
            results.TriggerType = args.TriggerType;
            results.CylinderCount = args.CylinderCount;
            try
            {
                // GetTriggers returns null for TriggerTypes.None, leaving TriggerEvents null; a
                // failed extraction is logged and analysis goes on without trigger events, falling
                // back to cycle starts taken from the turning points.
                results.TriggerEvents = GetTriggers(results.Trigger, results.TriggerType);
            }
            catch (NoTriggerFoundException ex)
            {
                // A missing trigger becomes only a Warning, so the ripple branch still continues;
                // any other failure is stored in Exception, which makes the ripple branch return
                // right after HandleRippleDetection.
                results.Warning = string.Format("{0} trigger not found on Channel B", ex.TriggerTypes);
                Tracer.WriteException(TraceLevel.Error, "Error:" + results.Warning, ex, true);
            }
            catch (Exception ex)
            {
                Tracer.WriteException(TraceLevel.Error, "Error:", ex, true);
                results.Exception = ex;
            }

            // Crank-sensor branch: the raw signal is converted to engine speed by the filter, and
            // all per-cylinder work happens in CalculateForCrankSensor.
            if (_inputSignalType == InputSignal.CrankSensor)
            {
                // FilteredSignal in this branch is the unfiltered input converted to SignalF.
                results.FilteredSignal = SignalF.Convert(results.Signal);
                CrankSignalToEngSpeedFilter converter = new CrankSignalToEngSpeedFilter();
                results.RawEngineSpeed = converter.Run(args.Signal);
                // A null conversion ends analysis with an exception before any RPM is recorded.
                if (results.RawEngineSpeed == null)
                {
                    results.Exception = new Exception(Resources.ExceptionMessageCouldNotConvertCrankSignal);
                    return results;
                }
                // The assignment inside the condition records converter.Rpm in the result before
                // the 300 to 6100 RPM check; an implausible value returns without setting
                // Exception or Warning.
                if (!AnalysisHelpers.IsPlausibleRpm(results.Rpm = converter.Rpm))
                {
                    return results;
                }

                try
                {
                    CalculateForCrankSensor(results, converter, _cylinderCount, args.FireOrder);
                }
                catch (Exception ex)
                {
                    Tracer.WriteException(TraceLevel.Error, "Error:", ex, true);
                    results.Exception = ex;
                    return results;
                }
            }
            else if (_inputSignalType == InputSignal.BatteryAcRipple)
            {

                try
                {
                    // HandleRippleDetection may set results.Exception itself (signal too short,
                    // amplitude too low, ripple too weak, too noisy) and still return normally; an
                    // exception it throws is stored only if none was set already.
                    HandleRippleDetection(results);
                }
                catch (Exception ex)
                {
                    Tracer.WriteException(TraceLevel.Error, "Error:", ex, true);
                    if (results.Exception == null)
                    {
                        results.Exception = ex;
                    }
                }

                // Everything below needs a usable EngineSpeed, so any recorded error stops the
                // branch here.
                if (results.Exception != null)
                {
                    return results;
                }
                //Set boundardies for possible engine speeds
                BrivaVik.Ranges.RangeD[] smallestRange = FindContiguousRanges(results.EngineSpeed);
                // FindContiguousRanges returns the stretches RangeFinder.InRange reports for an
                // RPM band; with more than one stretch only the longest is kept, and a single
                // stretch leaves the trace unchanged.
                if (smallestRange.Length > 1)
                {
                    ArrayTools.SortI(smallestRange, RangeD.Comparisons.ByLengthDescending);
                    // The longest stretch must span more than 2 units on the X axis, which
                    // HandleRippleDetection sets to time; otherwise the variations are reported as
                    // too large and the virtual triggers are cleared.
                    if (smallestRange[0].Length > 2)
                    {
                        try
                        {
                            // A failure cutting out the stretch clears the virtual triggers and
                            // returns with neither Exception nor Warning set.
                            SignalF signal = new SignalF(results.EngineSpeed, smallestRange[0].Low,
                                smallestRange[0].High);
                            results.EngineSpeed = signal;
                        }
                        catch (Exception e)
                        {
                            Tracer.WriteException(TraceLevel.Error, "Error:", e, true);
                            ResetVirtualTriggers();
                            Tracer.WriteLine(TraceLevel.Info, "Exception = " + e, true);
                            return results;
                        }
                    }
                    else
                    {
                        ResetVirtualTriggers();
                        results.Exception = new Exception(Resources.ExceptionMessageVariationsTooBig);
                        return results;
                    }
                }

                // CorrelateEngineSpeedSignal overwrites EngineSpeed's data with its
                // cross-correlation against a short symmetric kernel before turning points are
                // picked.
                CorrelateEngineSpeedSignal(results.EngineSpeed);
                TurningPoint[] idcTurningPoints = null;
                try
                {
                    // _estimatedRpm (900 on the first call, then the previous measured RPM) sets
                    // the peak spacing used when picking turning points.
                    idcTurningPoints = PreprocessEngineSpeedSignal(results.EngineSpeed, _estimatedRpm);
                }
                catch (Exception e)
                {
                    Tracer.WriteException(TraceLevel.Error, "Error:", e, true);
                    if (idcTurningPoints != null)
                    {
                        results.Times = AnalysisHelpers.GetRisingTimes(idcTurningPoints);
                    }
                    results.Exception = e;
                    return results;
                }

                //Get base Engine Speed
                if (results.TriggerEvents != null)
                {
                    // Turning points alternate, so half their count approximates the number of
                    // firing events; events per second times 120 divided by the cylinder count
                    // gives RPM. Example: 101 points spanning 1.6 s on 4 cylinders gives 50.5 /
                    // 1.6 × 120 / 4 ≈ 947 RPM.
                    double rpm = idcTurningPoints.Length/2.0 /
                                 (idcTurningPoints[idcTurningPoints.Length - 1].X - idcTurningPoints[0].X) * 120 /
                                 _cylinderCount;
                    // The trigger-derived RPM is the mean of 60 / interval over consecutive
                    // trigger times; triggers at 0, 0.1 and 0.3 s give (600 + 300) / 2 = 450.
                    double re = AnalysisHelpers.AverageRpmFromPeriods(results.TriggerEvents);
                    // If the two estimates differ by more than 50 RPM the exception reaches the
                    // outer catch and Analyze throws instead of returning a result; when they
                    // agree, the trigger value is used.
                    if (Math.Abs(rpm - re) > 50)
                    {
                        throw new Exception(Resources.RpmError);
                    }
                    results.Rpm = re;
                    Tracer.WriteLine(TraceLevel.Info, "RPM = " + re, true);
                }
                else
                {
                    // Without triggers only whole minimum-maximum pairs are counted: with 41
                    // points sc is 20 and the span runs from point 0 to point 40, so exactly sc
                    // pairs fall in the measured time.
                    int sc = (idcTurningPoints.Length - 1)/2;
                    results.Rpm = sc/
                                  (idcTurningPoints[2 * sc].X - idcTurningPoints[0].X) * 120 /
                                  _cylinderCount;
                }

                // Stored before the plausibility check, so even an out-of-range value becomes the
                // next call's spacing and filter estimate.
                _estimatedRpm = results.Rpm;

                // Outside 300 to 6100 RPM the result returns with a Warning but no per-cylinder
                // data.
                if (!AnalysisHelpers.IsPlausibleRpm(results.Rpm))
                {
                    results.Warning = Resources.CaptionRpmOutOfRange;
                    return results;
                }

                results.Times = AnalysisHelpers.GetRisingTimes(idcTurningPoints);

                // Compares the time spanned by every run of 2 × cylinder-count points; a spread
                // above 50 % of the mean span is treated as poor data.
                if (AnalysisHelpers.IsIrregularFiring(idcTurningPoints, _cylinderCount))
                {
                    results.Exception = new Exception(Resources.ExceptionMessagePoorData);
                    return results;
                }

                // One engine cycle is 2 × cylinderCount turning points, one minimum-maximum pair
                // per cylinder; 6 cylinders and 100 points give 8 cycles, and fewer points than
                // one cycle give 0 and an error.
                var cycleCount = results.CycleCount = idcTurningPoints.Length/(_cylinderCount*2);
                if (cycleCount <= 0)
                {
                    results.Exception = new Exception("cycleCount==0");
                    return results;
                }

                double[][] separatedEvents;
                if (results.TriggerEvents != null)
                {
                    // With a fire order, the per-trigger overload maps slot j to cylinder
                    // args.FireOrder[j]. For petrol injector triggers the start index is shifted
                    // by cylinderCount / 2 points, which is 2 for 4 cylinders, one minimum-maximum
                    // pair. Without a fire order, the cycle-count overload fills cylinders in
                    // detection order.
                    separatedEvents = args.FireOrder != null
                        ? SeparateCylinderContributions(idcTurningPoints,
                            results.TriggerEvents, args.FireOrder, args.TriggerType==TriggerTypes.PetrolInjector?_cylinderCount/2:0)
                        : SeparateCylinderContributions(cycleCount, idcTurningPoints,
                            results.TriggerEvents);
                }
                else
                {
                    // The first trigger-less run derives cycle starts and stores them in
                    // _virtualTriggers; later runs line up against the stored starts, and that
                    // overload then replaces them with the new ones.
                    if (_virtualTriggers == null)
                    {
                        separatedEvents = SeparateCylinderContributions(cycleCount, idcTurningPoints);
                    }
                    else
                    {
                        separatedEvents = SeparateCylinderContributions(cycleCount, idcTurningPoints, _virtualTriggers, args.FireOrder);
                    }
                }

                //Fireorder normalisation.
                float[] events = new float[_cylinderCount + 1];
                // Per-cylinder averages fill the first _cylinderCount slots; the extra last slot
                // is set below and takes part in normalisation.
                for (int i = 0; i < _cylinderCount; i++)
                {
                    events[i] = (float) ArrayTools.Average(separatedEvents[i]);
                }

                var overallMinimum = ArrayTools.Min(events);
                // The extra slot becomes -minimum when the smallest average is positive and 0
                // otherwise: a minimum of 0.3 gives -0.3, a minimum of -0.2 gives 0.
                events[_cylinderCount] = Math.Min(0, -overallMinimum);
                // NormaliseFireOrder drops the extra slot, rotates the averages to match the
                // stored cylinder pattern and appends a 0, so in this branch the extra slot
                // reaching Scale is always 0.
                events = NormaliseFireOrder(events);
                // Scale replaces events with curve-mapped values clamped to 0 to 1, one per
                // cylinder, and returns the per-event values with the gain and offset applied but
                // no curve.
                var separatedEventsNormalised = Scale(ref events, separatedEvents);
                results.Cylinder = ConstructResults(separatedEventsNormalised, events);

                for (int i = 0; i < _cylinderCount; i++)
                {

                    // VariationMaxValue ends as the largest upper bound of any cylinder's event
                    // range.
                    results.VariationMaxValue = Math.Max(results.Cylinder[i].Variation.High,
                        results.VariationMaxValue);
                    AnalysisHelpers.ComputeMisfireCount(ref results.Cylinder[i]);
                    results.TotalMisfireCount += results.Cylinder[i].MisfireCount;
                    // Each cylinder's event signal is offset on X by i / cylinderCount, for
                    // example 0.25 for the second of 4 cylinders.
                    AnalysisHelpers.SetCylinderSignal(ref results.Cylinder[i], i/(double) _cylinderCount);
                }
            }
        }
        catch (Exception e)
        {
            Tracer.WriteException(TraceLevel.Error, "Error:Analyze", e, true);
            throw;
        }
        // The index of the lowest average is combined with the result's existing
        // CylinderMaxMisfireIndex as (existing + lowest + 1) mod cylinderCount, so with an
        // existing 0, lowest 2 and 4 cylinders the stored index is 3.
        int cylinderMaxMisfireIndex = AnalysisHelpers.FindLowestCylinder(results.Cylinder);
        results.CylinderMaxMisfireIndex = (results.CylinderMaxMisfireIndex + cylinderMaxMisfireIndex + 1)
                                          %_cylinderCount;

        double[] average = new double[_cylinderCount];
        for (int i = 0; i < average.Length; i++)
        {
            average[i] = results.Cylinder[i].Average;
        }
        // A copy of the current virtual triggers, or null when none have been derived.
        results.VirtualTriggers = _virtualTriggers?.ToArray();
        // CoeffSignal is filled on every call that reaches this point, independent of the analysed
        // data.
        AnalysisHelpers.BuildCoefficientSignal(results);
        return results;
    }

    /// <summary>
    /// Returns the rank of each value in ascending order.
    /// </summary>
    /// <param name="events">The values to rank.</param>
    public byte[] ComputeRanks(float[] events)
    {
        // Ranks come from a sorted copy: each value gets the index of the last equal entry, so
        // ties share the highest rank. [0.5, 0.2, 0.5] sorts to [0.2, 0.5, 0.5] and ranks as [2,
        // 0, 2]. The byte result holds ranks up to 255.
        byte[] result = new byte[events.Length];
        float[] copy = new float[events.Length];
        Array.Copy(events,copy,events.Length);
        Array.Sort(copy);
        for (var i = 0; i < events.Length; i++)
            for (var j = 0; j < events.Length; j++)
                if (events[i] == copy[j])
                {
                    result[i] = (byte) j; 
                }
        return result;
    }

    /// <summary>
    /// Rotates left: result[i] = data[(i + rotateBy) mod n], so [a, b, c] rotated by 1 becomes [b,
    /// c, a]. rotateBy must lie in 0 to n - 1, otherwise the first read fails and the exception is
    /// logged and rethrown.
    /// </summary>
    private static float[] PerformCircularRotation(float[] data, int rotateBy)
    {
        float[] result = new float[data.Length];
        try
        {
            int pos = rotateBy;
            for (var i = 0; i < result.Length; i++)
            {
                result[i] = data[pos++];
                if (pos > result.Length - 1)
                {
                    pos = 0;
                }
            }
        }
        catch (Exception ex)
        {
            Tracer.WriteException(TraceLevel.Error, "Error:Analyze: RA Error: ", ex, true);
            throw;
        }
        return result;
    }

    /// <summary>
    /// Starting from the turning point nearest x, it steps forward one point per recursion until
    /// the next point is higher, and returns that index, the minimum before a rise. The last index
    /// is returned as is. Each call bumps the static _detectionDepth, so callers reset it; passing
    /// recursionLimit resets it and throws.
    /// </summary>
    private static int GetNextDetection(TurningPoint[] turningPoints, double x, int recursionLimit)
    {
        _detectionDepth++;
       
        int index= AnalysisHelpers.NearestTurningPointIndex(turningPoints, x);

        if (_detectionDepth > recursionLimit)
        {
            _detectionDepth = 0;
            throw new Exception("Stack Depth to high");
        }
        if (index < turningPoints.Length-1 )
        {
            if ((turningPoints[index+1].Y - turningPoints[index].Y) > 0)
                return index;
            else
                return GetNextDetection(turningPoints,turningPoints[index+1].X, recursionLimit);
        }
        else
            return index;
    }

    /// <summary>
    /// Turns the second channel into event times, one branch per trigger type; None returns null
    /// without error.
    /// </summary>
    private double[] GetTriggers(SignalS signal, TriggerTypes triggerType)
    {
        if (triggerType == TriggerTypes.None)
        {
            return null;
        }
        double[]result=null;

        switch (triggerType)
        {
            // Keeps the crossing times of teeth whose index is 0.
            case TriggerTypes.InductiveCrankSensor:
                CrankSignalInfo info = CrankSignal.GetInfo(signal);
                List<double> tmp = new List<double>();
                for (int i = 0; i < info.ToothIndex.Length; i++)
                {
                    if (info.ToothIndex[i] == 0)
                    {
                        tmp.Add(info.CrossingTime[i]);
                    }
                }
                result = tmp.ToArray();
                break;
            case TriggerTypes.InductiveClamp:
                result = InductiveIgnitionSignal.GetEvents(signal);
                break;
            case TriggerTypes.CapacitiveClamp:
                // An inverted capacitive signal is inverted on the passed object itself before
                // events are read.
                if (CapacitiveIgnitionSignal.IsInverted(signal))
                {
                    signal.Invert();
                }
                result = CapacitiveIgnitionSignal.GetEvents(signal);
                break;
            case TriggerTypes.CommonRailDiesel:
                  result = DieselInjectorCurrentClamp.GetEvents(signal);
                break;
            case TriggerTypes.PetrolInjector:
                result = PetrolInjectorVoltage.GetEvents(signal, _cylinderCount);
                break;
            // PiezoClamp yields no events, so it always ends in NoTriggerFoundException, as does
            // any branch whose extractor returns null.
            case TriggerTypes.PiezoClamp:
                break;
        }

        if (result == null)
        {
            throw new NoTriggerFoundException(triggerType);
        }
   
        return result;
    }

    /// <summary>
    /// Rotates events left one step at a time until their largest value sits at the index holding
    /// the largest rank in the stored pattern. The first rotation happens before the first check,
    /// so aligned input goes round all n steps back to itself. Example: pattern largest at 2,
    /// events [0.9, 0.1, 0.2, 0.3] become [0.1, 0.2, 0.3, 0.9], then [0.2, 0.3, 0.9, 0.1], and
    /// stop. With no match in n + 1 steps the input returns rotated by one.
    /// </summary>
    private float[] HwaNormalisation(float[] events, byte[] firstOrder)
    {

        int patternLargestIndex = 0;
        byte[] ranks = ComputeRanks(events);

        int largestIndex = 0;
        for (int i = 0; i < events.Length; i++)
            if (firstOrder[i] == events.Length-1)
            {
                patternLargestIndex = i;
            }

        for (int i = 0; i < events.Length; i++)
            if (ranks[i] == events.Length-1)
            {
                largestIndex = i;
            }

        for (int i = 0; i < events.Length+1; i++)
        {
            events = PerformCircularRotation(events, 1);
            ranks = ComputeRanks(events);

            for (int j = 0; j < events.Length; j++)
            {
                if (ranks[j] == events.Length - 1)
                {
                    largestIndex = j;
                }
            }

            if (patternLargestIndex == largestIndex)
            {
                break;
            }
         }
        return events;
    }

    /// <summary>
    /// Works on all but the last slot. The stored pattern is recomputed only when its length
    /// differs from the cylinder count, so the ranking from the first analysis at a given count
    /// keeps steering rotation in later ones. A 0 slot is appended for Scale.
    /// </summary>
    private float[] NormaliseFireOrder(float[] firstOrder)
    {
        var events = new float[firstOrder.Length - 1];
        for (int k = 0; k < firstOrder.Length - 1; k++)
            events[k] = firstOrder[k];
        if (Persistence.CylinderPattern.Length != events.Length)
        {
            Persistence.CylinderPattern = ComputeRanks(events);
        }
        events = HwaNormalisation(events, Persistence.CylinderPattern);
        Array.Resize(ref events, events.Length + 1);
        return events;
    }

    private void CalculateForCrankSensor(CylinderBalanceAnalyzeResult results, CrankSignalToEngSpeedFilter converter, int cylinderCount, int[] fireOrder)
    {
        // The low-pass cut-off is the firing frequency, RPM / 120 × cylinders (900 RPM on 4
        // cylinders gives 30 Hz), at the sample rate 1 / ScaleX of the raw engine speed.
        FilterF correlationFilter = FilterF.LowPass(((results.Rpm/120d)*cylinderCount), 1 / (double)results.RawEngineSpeed.ScaleX);
        SignalF correlatable = SignalF.Convert(results.RawEngineSpeed);
        correlationFilter.ClearDelayLine(correlatable.Data[0]);
        results.EngineSpeed = correlationFilter.Run(correlatable);
        int[] triggers = new int[results.EngineSpeed.Length];
        for (int j = 0; j < converter.Info.ToothIndex.Length; j++)
        {
            if (converter.Info.ToothIndex[j] == 0)
            {
                int pos = results.EngineSpeed.ConvertX(converter.Info.CrossingTime[j]);
                triggers[pos] = 1;
            }
        }
     
        // Uses the default 1000 RPM for peak spacing rather than _estimatedRpm, and this branch
        // never updates _estimatedRpm.
        var idcTurnigPoint = PreprocessEngineSpeedSignal(results.EngineSpeed);
        results.Times = AnalysisHelpers.GetRisingTimes(idcTurnigPoint);
        int cycleCount = idcTurnigPoint.Length / (cylinderCount * 2);
        double[][] separatedEvents;
        if (results.TriggerEvents != null)
        {
            // The offset is always 0 here; the cycle-count overload with trigger times ignores the
            // fire order.
            separatedEvents = fireOrder!=null?SeparateCylinderContributions(idcTurnigPoint, results.TriggerEvents, fireOrder, 0):
                SeparateCylinderContributions(cycleCount, idcTurnigPoint, results.TriggerEvents);
        }
        else
        {
            if (_virtualTriggers == null)
            {
                separatedEvents = SeparateCylinderContributions(cycleCount, idcTurnigPoint);
            }
            else
            {
                separatedEvents = SeparateCylinderContributions(cycleCount, idcTurnigPoint, _virtualTriggers, fireOrder);
            }
        }
        // Same averaging and extra slot as the ripple branch but without NormaliseFireOrder: the
        // extra slot keeps its min(0, -minimum) value into Scale, and no rotation is applied.
        float[] events = new float[_cylinderCount+1];

        for (int i = 0; i < _cylinderCount; i++)
        {
            events[i] = (float)ArrayTools.Average(separatedEvents[i]);
        }
        var overallMinimum = ArrayTools.Min(events);
        events[_cylinderCount] = Math.Min(0, -overallMinimum);

        double[][] normalised = Scale(ref events, separatedEvents);
        results.Cylinder = ConstructResults(normalised, events);

        for (int i = 0; i < _cylinderCount; i++)
        {
            results.VariationMaxValue = Math.Max(results.Cylinder[i].Variation.High, results.VariationMaxValue);
            AnalysisHelpers.ComputeMisfireCount(ref results.Cylinder[i]);
            results.TotalMisfireCount += results.Cylinder[i].MisfireCount;
            AnalysisHelpers.SetCylinderSignal(ref results.Cylinder[i], i / (double)_cylinderCount);
        }
    }

    /// <summary>
    /// Builds an RPM band from the trace's mean and its ratio r of standard deviation to mean. More
    /// than 4 cylinders gives ±15r, exactly 4 gives −30r to +20r, and fewer gives ±20 %. With mean
    /// 900 and standard deviation 18, r is 0.02, so 6 cylinders give 630 to 1170 and 4 cylinders
    /// 360 to 1260.
    /// </summary>
    private RangeD[] FindContiguousRanges(SignalF es)
    {
        var av = SignalF.Average(es);
        var ds = Velbebex.Automotive.DSP.StatsClass.CalculateSD(es.Data, 0, es.Length);
        var r = ds / av;

        RangeD range;
        if (_cylinderCount > 4)
        {
            
            var f = r * 15;
            range = new RangeD((av * (1 - f)), (av * (1 + f)));
        }
        else if (_cylinderCount == 4)
        {
            range = new RangeD((av * (1 - r * 30)), (av * (1 + r * 20)));
        }
        else
        {
            range = new RangeD ((av * 0.8),av*1.2);
        }
       
        return RangeFinder.InRange(es, range);
    }

    /// <summary>
    /// minRpm sets the peak spacing in GetTurningPoints; the default 1000 applies to the crank
    /// branch.
    /// </summary>
    private TurningPoint[] PreprocessEngineSpeedSignal(SignalF es, double minRpm = 1000)
    {
        TurningPoint[] turningPoints = GetTurningPoints(es, minRpm);
        // GetTurningPoints emits maximum-minimum pairs, so its output starts with a maximum and
        // ends with a minimum. Dropping both leaves minimum, maximum, …, maximum: each even index
        // is a minimum and the next odd index the maximum of the same event, which the separation
        // methods index by.
        if (turningPoints[0].Type == TurningPointType.Maximum)
        {
            ArrayTools.TruncateLeft(ref turningPoints,1);
        }
        if (turningPoints[turningPoints.Length-1].Type == TurningPointType.Minimum)
        {
            ArrayTools.TruncateRight(ref turningPoints, 1);
        }
 
        // Both repair passes insert or remove points in minimum-maximum pairs, so the alternation
        // survives; FillMissedTriggers walks forward and RemoveBadTriggers backward.
        turningPoints= FillMissedTriggers(turningPoints,es);
        turningPoints = RemoveBadTriggers(turningPoints, es);
        return turningPoints;
    }

    /// <summary>
    /// Estimates the dominant period over at most the first 2 s. A period under 0.02 s (120 /
    /// period above 6000) is taken as one firing interval and multiplied by the cylinder count:
    /// 0.01 s on 4 cylinders becomes 0.04 s.
    /// </summary>
    private double GetCorrelationSeed(SignalF es)
    {
        double start = es.RangeX.Low;
        double end = Math.Min(es.RangeX.High, es.RangeX.Low + 2.0);
        double period = AnalysisHelpers.EstimatePeriod(es, start, end);
        if ((120/period) >6000)
            period *= _cylinderCount;
        return period;
    }

    /// <summary>
    /// Kernel length is one sixth of a firing interval in samples: a 0.1333 s seed on 4 cylinders
    /// gives 0.0333 s per cylinder and 0.00556 s per sixth, which is 5 samples at ScaleX 0.001.
    /// Fewer than 4 samples is raised to 4.
    /// </summary>
    private void CorrelateEngineSpeedSignal(SignalF es)
    {
        //Get seed for correlation filter;
        int pointsForAutoCorrelation =
            (int)( GetCorrelationSeed(es) /_cylinderCount/6/ es.ScaleX);
        pointsForAutoCorrelation = pointsForAutoCorrelation <= 3 ? 4: pointsForAutoCorrelation;

        float[] triangleKernel = new float[pointsForAutoCorrelation];
        int ek = triangleKernel.Length / 2;
        // The first half holds sin(y)·y for y = πi / ek and is mirrored into the second half; the
        // middle sample of an odd length stays 0. Length 4 gives [0, 1.571, 1.571, 0].
        for (int i = 0; i < ek; i++)
        {
            double y = Math.PI * i / ek;
            triangleKernel[i] = triangleKernel[triangleKernel.Length - i - 1] =
                (float)(Math.Sin(y) * y);
        }

        var result = Correlation.CrossCorrelation(triangleKernel, es.Data, triangleKernel.Length);
        // The caller's signal object is modified, so the result's EngineSpeed now holds the
        // correlated data.
        es.Data = result;
    }

    /// <summary>
    /// Variation is the min-to-max range of each cylinder's scaled events; Average is the
    /// curve-mapped value from Scale.
    /// </summary>
    private Cylinder[] ConstructResults(double[][] separatedEventsNormalised, float[] events)
    {
        Cylinder[] results = new Cylinder[_cylinderCount];
        for (int i = 0; i < _cylinderCount; i++)
        {
            results[i].Events = separatedEventsNormalised[i];
            results[i].Average = events[i];
            results[i].Variation = (RangeF)ArrayTools.Range(separatedEventsNormalised[i]);
        }
        return results;
    }

    /// <summary>
    /// Relies on the minimum-maximum alternation from PreprocessEngineSpeedSignal. Cycle k starts
    /// at index k × 2 × cylinders, and cylinder i uses points base + 2i and base + 2i + 1, so for 4
    /// cylinders, cycle 1 and cylinder 2 use points 12 and 13. Each cycle's first point time
    /// becomes a virtual trigger, replacing _virtualTriggers.
    /// </summary>
    private double[][] SeparateCylinderContributions(int cycleCount, TurningPoint[] turningPointsClassified)
    {
        var rawSignalAverage = new double[_cylinderCount][];
        for (int i = 0; i < _cylinderCount; i++)
        {
            rawSignalAverage[i] = new double[cycleCount];
        }
        var trigTime = new List<double>();
        for (int k = 0; k < cycleCount; k++)
        {
            int cycleBase = k*_cylinderCount*2;
            trigTime.Add(turningPointsClassified[cycleBase].X);
            for (int i = 0; i < _cylinderCount; i++)
            {
                int maxIndex = cycleBase + i*2 + 1;
                int minIndex = cycleBase + i*2;
                double diff = (turningPointsClassified[maxIndex].Y - turningPointsClassified[minIndex].Y);
                rawSignalAverage[i][k] = diff;
            }
        }
        _virtualTriggers = trigTime;
        return rawSignalAverage;
    }

    /// <summary>
    /// Realigns cycles to previously stored starts, covering cycleCount - 1 cycles.
    /// FindTriggerOffset gives the turning-point index nearest the first stored start after the
    /// second turning point, and every cycle begins that many points later. When a fire order is
    /// given, slot i is written to cylinder fireOrder[i], which must then be a 0-based permutation
    /// below the cylinder count.
    /// </summary>
    private double[][] SeparateCylinderContributions(int cycleCount,TurningPoint[] turningPointsClassified, List<double> triggers,int [] fireOrder)
    {
        var rawSignalAverage = new double[_cylinderCount][];
        for (int i = 0; i < _cylinderCount; i++)
        {
            rawSignalAverage[i] = new double[cycleCount-1];
        }

        int adjustForMissedTrigger=triggers.Count==0?
            0:
            AnalysisHelpers.FindTriggerOffset(turningPointsClassified, triggers);
        // An offset of 1 is treated as 0; with no stored starts the offset is 0 as well.
        adjustForMissedTrigger = adjustForMissedTrigger == 1 ? 0 : adjustForMissedTrigger;
        // triggers is the _virtualTriggers list itself, so clearing and refilling it here replaces
        // the stored starts with this run's cycle starts.
        triggers.Clear();
        for (int k = 0; k < cycleCount-1; k++)
        {
            int cycleBase = k*_cylinderCount*2 + adjustForMissedTrigger;
            if (turningPointsClassified.Length > cycleBase)
            {
                triggers.Add(turningPointsClassified[cycleBase].X);
                for (int i = 0; i < _cylinderCount; i++)
                {
                    int maxIndex = cycleBase + i*2 + 1;
                    int minIndex = cycleBase + i*2;
                    // Pairs running past the end of the points are skipped, leaving those entries
                    // 0.
                    if (maxIndex < turningPointsClassified.Length && minIndex < turningPointsClassified.Length)
                    {
                        double diff = turningPointsClassified[maxIndex].Y - turningPointsClassified[minIndex].Y;
                        rawSignalAverage[fireOrder==null?i:fireOrder[i]][k] = diff;
                    }
                }
            }
        }
        return rawSignalAverage;
    }

    /// <summary>
    /// Each trigger starts one cycle; pairs step by two indices, minimum then maximum, and take absolute
    /// differences. A trigger outside the turning points is passed on to the caller; any other error
    /// stops processing and leaves the remaining cycles zero.
    /// </summary>
    private double[][] SeparateCylinderContributions(int cycleCount,TurningPoint[] turningPointsClassified, double[] triggers)
    {
        var rawSignalAverage = new double[_cylinderCount][];
        for (int i = 0; i < _cylinderCount; i++)
        {
            rawSignalAverage[i] = new double[cycleCount];
        }
        try
        {
            for (int i = 0; i < triggers.Length; i++)
            {
                double trigger = triggers[i];
                if (!AnalysisHelpers.GetTurningPointRange(turningPointsClassified).Includes(trigger))
                {
                    throw new ExceptionTimeTriggerMismatch();
                }
                // Depth is reset before each search, and the limit passed is the cylinder count,
                // so a rise must be found before the depth passes that count.
                _detectionDepth = 0;
                int cyleBase = GetNextDetection(turningPointsClassified, trigger, _cylinderCount);
                for (int j = 0; j < _cylinderCount; j++)
                {
                    // The detected index is a minimum, so cylinder j takes the minimum at base +
                    // 2j and the maximum after it; a base of 5 gives points 7 and 8 for cylinder
                    // 1. Absolute values make every difference non-negative.
                    int minIndex = cyleBase + j*2;
                    int maxIndex = cyleBase + j*2 + 1;
                    double diff = Math.Abs(turningPointsClassified[maxIndex].Y - turningPointsClassified[minIndex].Y);
                    rawSignalAverage[j][i] = diff;
                }
            }
        }
        catch (ExceptionTimeTriggerMismatch ex)
        {
            Tracer.WriteException(TraceLevel.Error, "Error:",ex, true);
            throw;
        }
        catch (Exception ex)
        {
            Tracer.WriteException(TraceLevel.Error, "Error:SeparateCylinderContributions(int,TurningPoint,double [])", ex, true);
        }
        return rawSignalAverage;
    }

    /// <summary>
    /// One cycle per trigger, skipping the first and last trigger. Entries land in slot i of arrays
    /// of triggers.Length - 1, and slot 0 is copied from slot 1 afterwards. For 5 triggers, slots 1
    /// to 3 come from triggers 1 to 3, and slot 0 repeats slot 1.
    /// </summary>
    private double[][] SeparateCylinderContributions(TurningPoint[] turningPointsClassified, double[] triggers,
        int[] firstOrder, int offset)
    {
        var rawSignalAverage = new double[_cylinderCount][];
        for (int i = 0; i < _cylinderCount; i++)
        {
            rawSignalAverage[i] = new double[triggers.Length - 1];
        }
        try
        {
            for (int i = 1; i < triggers.Length - 1; i++)
            {
                double trigger = triggers[i];
                if (!AnalysisHelpers.GetTurningPointRange(turningPointsClassified).Includes(trigger))
                {
                    throw new ExceptionTimeTriggerMismatch();
                }
                // offset moves the start by whole points after detection; depth is reset after the
                // search, so the first search starts from the static counter's current value.
                int cyleBase = GetNextDetection(turningPointsClassified, trigger, _cylinderCount)+offset;
                _detectionDepth = 0;
                for (int j = 0; j < _cylinderCount; j++)
                {
                    int minIndex = cyleBase + j*2;
                    int maxIndex = cyleBase + j*2 + 1;
                    double diff = turningPointsClassified[maxIndex].Y - turningPointsClassified[minIndex].Y;
                    // A falling pair is logged and counted as 0 rather than as a negative
                    // contribution.
                    if (diff < 0)
                    {
                        Tracer.WriteLine(TraceLevel.Info, "Negative Event [" + trigger + "]=" + diff, true);
                        diff = 0;
                    }
                    // Slot j is written to cylinder firstOrder[j].
                    int pos = firstOrder[j];
                    rawSignalAverage[pos][i] = diff;
                }
            }
        }
        catch (ExceptionTimeTriggerMismatch ex)
        {
            Tracer.WriteException(TraceLevel.Error, "Error:Signal And trigger don't match",ex, true);
            throw;
        }
        catch (Exception ex)
        {
            // Any other failure is logged and leaves the unfilled slots at 0.
            Tracer.WriteException(TraceLevel.Error, "Error:SeparateCylinderContributions(TurningPoint,double [],int [])", ex, true);
        }
        // Fills slot 0 from slot 1 only when it is exactly 0.
        foreach(double [] ev in rawSignalAverage)
        {
            if(ev[0]==0)
                ev[0] = ev[1];
        }
        return rawSignalAverage;
    }

    /// <summary>
    /// Expects events of length cylinderCount + 1; the extra slot is still present during
    /// NormaliseI and NormaliseScale, so it can affect low and the gain.
    /// </summary>
    private double[][] Scale(ref float[] events, double[][] separatedEvents)
    {
        float low;
        float high;
        ArrayTools.NormaliseI(events, 0, 1f, out low, out high);

        //agressively normalize results  
        float amplification;

        AnalysisHelpers.NormaliseScale(events, high, out amplification);
        // Dropping the extra slot here means it never receives the gain and offset that the
        // averages and every per-event array get next.
        Array.Resize(ref events, _cylinderCount);
        ArrayTools.AddI(ArrayTools.MultiplyI(events, amplification), low);

        double[][] scaled = new double[_cylinderCount][];
        for (int i = 0; i < _cylinderCount; i++)
        {
            scaled[i] = ArrayTools.AddI(ArrayTools.Multiply(separatedEvents[i], amplification), low);
        }
        var adjusted = new float[events.Length];
        for (int i = 0; i < events.Length; i++)
        {
            // Only the averages go through the polynomial in CurveCoefficients, then are clamped:
            // under 0.05 becomes 0 and over 1 becomes 1, so 0.03 → 0, 0.6 → 0.6, 1.2 → 1.
            var result = (float)ProcessingFunctions.EvaluatePolynomial(events[i], CurveCoefficients.Coefficients,
             CurveCoefficients.Coefficients.Length - 1);

            adjusted[i] = result < 0.05 ? 0 : result;
            adjusted[i] = adjusted[i]>1?1:adjusted[i];
        }
        events = adjusted;
        return scaled;
    }

    /// <summary>
    /// Turns a battery ripple capture into an engine-speed trace: ripple peak times are found,
    /// their spacing is inverted into a rate, resampled evenly and low-passed. Validation failures
    /// set Exception and return early; weak ripple and excess noise set Exception but processing
    /// continues, and the later one overwrites the earlier one.
    /// </summary>
    private void HandleRippleDetection(CylinderBalanceAnalyzeResult siganlAnalysisResult)
    {
        // Captures shorter than 0.5 on the X axis, or spanning less than 0.1 on the Y axis, are
        // rejected before any processing.
        if (siganlAnalysisResult.Signal.RangeX.Length < 0.5)
        {
            siganlAnalysisResult.Exception = new Exception(Resources.ExceptionMessageSignalShorter);
            return;
        }
        if (siganlAnalysisResult.Signal.RangeY.Length < 0.1) //Problems with some Acc signals.
        {
            siganlAnalysisResult.Exception = new Exception(Resources.ExceptionMessageAmplitudeLow);
            return;
        }

        SignalF x = SignalF.Convert(siganlAnalysisResult.Signal);
        // When the first 0.1 of the capture averages above 0.49, the first 0.5 is cut off.
        if (Signal.Average(
            x,
            new RangeD(x.RangeX.Low, x.RangeX.Low + 0.1)) > 0.49)
        {
            x.TruncateLeft(0.5);
        }
        // 1500 is used when the spectrum search throws; FindRippleFrequency also fills Spectrum,
        // RippleAmplitude, NoiseFloor and NoiseFactor on the result.
        double rippleFrequency = 1500;
        try
        {
            PointD ripple = AnalysisHelpers.FindRippleFrequency(siganlAnalysisResult,x);
            rippleFrequency = ripple.X;

        }
        catch (Exception ex)
        {
            Tracer.WriteException(TraceLevel.Error, "Error: Could not get ripple frequency, using default.", ex, true);
        }
        #region noise level warning
        // Ripple below 500 µV marks the result, which makes Analyze stop once this method returns,
        // but the method still runs to the end.
        if (siganlAnalysisResult.RippleAmplitude == null || siganlAnalysisResult.RippleAmplitude.Value < 500E-6)
        {
            siganlAnalysisResult.Exception = new RippleDetectionException(Resources.ExceptionMessageNoDetectRipple);
        }
        #endregion

        #region filter
        try
        {
            // Replaces the stored Signal with the smoothed copy; if smoothing fails, the original
            // stays and processing continues with the unsmoothed x.
            x = AnalysisHelpers.SmoothTransients(x, rippleFrequency, siganlAnalysisResult.RippleAmplitude.Value);
            siganlAnalysisResult.Signal = SignalS.Convert(x);
        }
        catch (Exception ex)
        {
            Tracer.WriteException(TraceLevel.Error, "Error:Could not filter transients.", ex, true);
        }
        #endregion
        #region noise checks
        // A noise factor above 0.5, a noise floor more than half the ripple amplitude, marks the
        // result as noisy.
        if (siganlAnalysisResult.NoiseFactor != null && siganlAnalysisResult.NoiseFactor.Value > 0.5)
        {
            siganlAnalysisResult.Exception = new NoiseLevelException(Resources.ExceptionMessageSignalNoisy);
        }
        #endregion
        // Low-pass at the ripple frequency, with the sample rate 1 / ScaleX of the smoothed
        // signal.
        FilterFD filter= FilterFD.LowPass(rippleFrequency, 1/x.ScaleX);
        filter.ClearDelayLine(x.Data[0]);
        
        SignalF filtered=filter.Run(x);
        // FilteredSignal keeps this output; the amplitude check that follows reads Signal, the
        // smoothed copy, not the filtered one.
        siganlAnalysisResult.FilteredSignal = filtered;
        //Analyse the filtered result.
        if (siganlAnalysisResult.Signal.RangeY.Length < 0.1) //Problems with some Acc signals.
        {
            // Some diesel sinals have noise filling the channel cmpletely ,conditiones will filter plasement
            siganlAnalysisResult.Exception = new Exception(string.Format(Resources.MessagePartCouldNotDetectSignal,"Signal.RangeY.Length<100E-3"));
            return;
        }

        //Perfomr a saw toothed input  to a square wave , period to calculate engine speed from.
        var turningPoints = Velbebex.Automotive.SharedFunctions.FilterAcRippleToPeaks(filtered, 0.2 / rippleFrequency);
        // FilterAcRippleToPeaks gets 0.2 / rippleFrequency, a fifth of a ripple period, as its
        // argument. The maxima times are then corrected with a tolerated deviation of 0.18 from
        // the median spacing, and fewer than 20 peaks throws from CorrectTimes.
        double[] chrono = AnalysisHelpers.CorrectTimesWithAveraging(TurningPoints.FindMaxima(turningPoints, 0d),0.18);
        siganlAnalysisResult.RippleTimes = new double[chrono.Length];
        for (int i = 0; i < chrono.Length;i++)
        {
            siganlAnalysisResult.RippleTimes[i] = chrono[i];
        }
        // ComputeFilteredIntervals turns the times into smoothed intervals; their reciprocals
        // averaged over 6 give a peak rate per interval, so intervals of 0.001 give 1000.
        double[] deltaArray = AnalysisHelpers.ComputeFilteredIntervals(chrono);
        double[] rpmData= ArrayTools.SlidingAverage(ArrayTools.DivideI(1, deltaArray),6);

        // The rates are paired with peak times into an uneven XY trace one shorter than the rate
        // array, then converted to an evenly spaced signal with rippleFrequency as the argument.
        XYSignalD excitation = new XYSignalD(rpmData.Length - 1)
        {
            DataLength = rpmData.Length - 1
        };
        for (int i = 0; i < excitation.DataLength; i++)
        {
            excitation.Data[i].X = chrono[i];
            excitation.Data[i].Y = rpmData[i];
        }
        excitation.Invalidate();

        float minDistance = (float)rippleFrequency;
        SignalD sdd = excitation.ConvertToSignalD(minDistance);
        siganlAnalysisResult.RawEngineSpeed = SignalS.Convert(sdd);

        //low-pass filter freq data.
        float localEnginespeedPrediction = Convert.ToInt32(_estimatedRpm);
        // The cut-off is half the firing frequency estimated from _estimatedRpm rounded to an
        // integer: 900 RPM on 4 cylinders gives 4 × 900 / 120 / 2 = 15, and rippleFrequency is
        // given as the sample rate.
        var frequencyFilter= FilterD.LowPass((_cylinderCount * localEnginespeedPrediction / 120f / 2f), minDistance);
        frequencyFilter.ClearDelayLine(sdd.Data[0]);
        siganlAnalysisResult.EngineSpeed=SignalF.Convert(frequencyFilter.Run(sdd));
        siganlAnalysisResult.EngineSpeed.UnitX = StaticUnits.Time;
    }


    /// <summary>
    /// span is 60 / (minRpm × cylinders) seconds in samples: 60 / (1000 × 4) = 0.015 s, or 30
    /// samples at ScaleX 0.0005. A sample's peakiness is the product of its rises over the samples
    /// span before and after, clipped at 0. It is positive only where the sample exceeds both, and
    /// the first and last span samples stay 0.
    /// </summary>
    private TurningPoint[] GetTurningPoints(SignalF sc,double minRpm=1000)
    {
        int span = (int)Math.Round(60d / (minRpm * _cylinderCount) / sc.ScaleX);
        SignalF peakiness = sc.CloneEmpty();
        peakiness.Data = new float[sc.Data.Length];
        for (int i = span; i < sc.Data.Length - span; i++)
        {
            float rise = sc.Data[i] - sc.Data[i - span];
            float fall = sc.Data[i] - sc.Data[i + span];
            if (rise < 0)
            {
                rise = 0;
            }
            if (fall < 0)
            {
                fall = 0;
            }
            peakiness.Data[i] = rise * fall;
        }

        // Maxima of peakiness give the peak times. Each minimum is not searched for but placed
        // midway between consecutive peaks, with its value read from the signal. The last peak
        // gets no pair and is dropped, so m peaks yield 2(m - 1) points.
        PointD[] maxima = TurningPoints.FindMaxima(peakiness, 0d);
        var turningPoints = new List<TurningPoint>();
        for (int i = 0; i < maxima.Length - 1; i++)
        {
            turningPoints.Add(new TurningPoint(maxima[i].X, sc.GetValue(maxima[i].X), TurningPointType.Maximum));
            double midpoint = (maxima[i].X + maxima[i + 1].X) / 2;
            turningPoints.Add(new TurningPoint(midpoint, sc.GetValue(midpoint), TurningPointType.Minimum));
        }

        return turningPoints.ToArray();
    }

    /// <summary>
    /// An attempt to detect missing maximums and find out whats going wrong.
    /// </summary>
    private TurningPoint[] FillMissedTriggers(TurningPoint[] tyres,SignalF signal)
    {
        // Walks the maxima forward, comparing the spacing to the next one, two and three maxima
        // against a running median of recent spacings. It repairs at most one pattern per maximum
        // by inserting, moving or removing points in pairs, and re-reads each new value from
        // signal.
        List<TurningPoint> result = new List<TurningPoint>();
        result.AddRange(tyres);

        // The median window holds cylinderCount + 1 spacings, seeded with distances between points
        // two apart, which alternate between minimum and maximum spacings; this needs at least
        // cylinderCount + 3 points.
        int delta = _cylinderCount + 1;
        var messQueue = new Queue<double>(delta);

        for (int x = 0; x < delta; x++)
        {
            messQueue.Enqueue(result[2+x].X-result[x].X);
        }

        // Stops six points before the end because the checks read up to i + 6; limit is recomputed
        // whenever the count changes.
        int limit = result.Count - 6;
        for (int i = 2; i < limit; i++)
        {
            if (result[i].Type == TurningPointType.Maximum)
            {
                double b=(result[i].X-result[i-2].X);
                messQueue.Enqueue(b);
                if (messQueue.Count > delta)
                {
                    messQueue.Dequeue();
                }
                double median = ArrayTools.Median(messQueue.ToArray());
                double rate1 = (result[i+2].X - result[i].X) / median;
                double rate2 = (result[i+4].X - result[i].X) / median;
                double rate3 =  (result[i + 6].X - result[i].X) / median;
                // If the next maximum is more than 1.85 medians away, one was missed: a maximum
                // goes at the midpoint and a minimum between it and the current one. With the next
                // maximum 0.06 later, the new maximum lands 0.03 after i and the minimum 0.015
                // after i.
                if (rate1 > 1.85)
                {
                    result.Insert(i + 1,
                        new TurningPoint((result[i].X + result[i + 2].X)/2,
                            signal.GetValue((result[i].X + result[i + 2].X)/2),
                            TurningPointType.Maximum));
                    result.Insert(i+1, new TurningPoint((result[i].X + result[i + 1].X) / 2, signal.GetValue((result[i].X + result[i + 1].X) / 2), TurningPointType.Minimum));
                    limit = result.Count-6;
                }
                else if ( Math.Abs(rate2 - 1) < Math.Abs(rate1 - 1) && (Math.Abs(rate2 - 1) < 0.1))
                {
                    // When the maximum two ahead is within 10 % of one median and fits better than
                    // the next one, the next maximum and its following minimum are removed, and
                    // the remaining minimum moves to the new midpoint.
                    result.RemoveAt(i + 2);
                    result.RemoveAt(i + 2);
                    double newTime = ((result[i].X + result[i + 2].X)/2);
                    result[i + 1] = new TurningPoint (newTime, signal.GetValue(newTime), TurningPointType.Minimum);
                    limit = result.Count - 6;
                }
                else if ((rate2 - rate1) > 1.85)
                {   
                  // For a gap after the next maximum: above 2.8 medians a maximum goes one median
                  // after it, otherwise at the midpoint of the gap. A minimum is inserted before
                  // the new maximum, and the minimum after it is recentred.
                  if ((rate2 - rate1) > 2.8)
                  {
                        double triggerTime = result[i + 2].X+median;
                        result.Insert(i+3, new TurningPoint(triggerTime, signal.GetValue(triggerTime), TurningPointType.Maximum));
                        triggerTime = (result[i + 2].X + result[i + 3].X) / 2;
                        result.Insert(i + 3, new TurningPoint(triggerTime, signal.GetValue(triggerTime), TurningPointType.Minimum));
                        triggerTime = (result[i + 4].X + result[i + 6].X) / 2;
                        result[i + 5] = new TurningPoint(triggerTime, signal.GetValue(triggerTime), TurningPointType.Minimum);
                  }
                    else
                  {
                        double triggerTime = ((result[i + 2].X + result[i + 4].X)/2);
                        result.Insert(i+3, new TurningPoint(triggerTime, signal.GetValue(triggerTime), TurningPointType.Maximum));
                        triggerTime = (result[i + 2].X + result[i + 3].X) / 2;
                        result.Insert(i + 3, new TurningPoint(triggerTime, signal.GetValue(triggerTime), TurningPointType.Minimum));
                        triggerTime = (result[i + 4].X + result[i + 6].X) / 2;
                        result[i + 5] = new TurningPoint(triggerTime, signal.GetValue(triggerTime), TurningPointType.Minimum);  
                    }
                    limit = result.Count - 6;
                }
                else if (result[i].Y > result[i + 1].Y &&
                         (rate1 < 0.9 && (result[i + 4].X - result[i - 1].X) / median / 3 > 0.8 && ((result[i + 4].X - result[i + 2].X) / (result[i + 2].X - result[i].X)) > 1.5))
                {
                    // If the next maximum comes early and the one after is far, it is moved to the
                    // midpoint of i and i + 4, and the minimum before it is recentred; the count
                    // is unchanged.
                    double triggerTime = (result[i].X+result[i + 4].X)/2;
                    result[i + 2] = new TurningPoint(triggerTime, signal.GetValue(triggerTime), TurningPointType.Maximum);
                    triggerTime = (result[i].X + result[i + 2].X) / 2;
                    result[i + 1] = new TurningPoint(triggerTime, signal.GetValue(triggerTime), TurningPointType.Minimum);
                }
                else if (result[i + 2].X - result[i].X < median * 0.6 && (Math.Abs(rate2 - 1)) < 0.1)
                {
                    // If the next maximum is closer than 0.6 median while the one after fits, that
                    // minimum and the early maximum are removed.
                    result.RemoveAt(i + 1);
                    result.RemoveAt(i + 1);
                    limit = result.Count - 6;
                }
                else if (Math.Round(rate3) == 2 && Math.Round(rate2) == 1 && Math.Round(rate1) == 1 )
                {
                    // Rounded spacings of 1, 1 and 2 medians mean one spare maximum among the next
                    // two. The one that leaves the better fit stays, the other is removed with its
                    // minimum, and the remaining minimum is recentred.
                    if (Math.Abs(rate2-1)<Math.Abs(rate1-1))
                    {
                        result.RemoveAt(i + 2);
                        result.RemoveAt(i + 2);
                        double triggerTime = (result[i].X + result[i + 2].X) / 2;
                        result[i + 1] = new TurningPoint(triggerTime, signal.GetValue(triggerTime), TurningPointType.Minimum);
                        limit = result.Count - 6;
                    }
                    else
                    {
                        result.RemoveAt(i + 4);
                        result.RemoveAt(i + 4);
                        double triggerTime = (result[i + 2].X + result[i + 4].X) / 2;
                        result[i + 3] = new TurningPoint(triggerTime, signal.GetValue(triggerTime), TurningPointType.Minimum);
                        limit = result.Count - 6;
                    }
                }
            }
        }
        
        tyres=result.ToArray();

        return tyres;
    }

    private TurningPoint[] RemoveBadTriggers(TurningPoint[] tyres, SignalF signal)
    {
        // Walks maxima backward from near the end, predicting the previous maximum one median
        // earlier. It removes pairs, inserts a missed pair, or drops the worse of two candidates.
        // The median window of 2 × cylinders + 1 spacings is seeded with the average spacing of
        // the last points.
        List<TurningPoint> result = new List<TurningPoint>();
        result.AddRange(tyres);

        int delta = 2*_cylinderCount+1;
        var messQueue = new Queue<double>(delta);

        int st = tyres.Length - delta * 2;
        // Average pair spacing over the tail: with 4 cylinders delta is 9, and for 100 points st
        // is 82, so the span from point 81 to 99 is multiplied by 2 and divided by 18. This needs
        // at least 2 × delta + 1 points.
        double s = (tyres[tyres.Length - 1].X - tyres[st - 1].X) * 2 / (tyres.Length - st);
       
        for (int x = 0; x < delta; x++)
        {
            messQueue.Enqueue(s);
        }

        // Runs from Count - 4 down to 5, so at the start of each step the reads from i - 4 to i +
        // 2 are within the list.
        for (int i = result.Count - 4; i > 4; i--)
        {
            if (result[i].Type == TurningPointType.Maximum)
            {
                double b = (result[i + 2].X - result[i].X);
                messQueue.Enqueue(b);
                if (messQueue.Count > delta)
                {
                    messQueue.Dequeue();
                }
                double median = ArrayTools.Median(messQueue.ToArray());
                double tempTime = result[i].X - median;

                // Steps back in pairs while the minimum before j is nearer the predicted time than
                // j itself. d is one less than the number of pairs stepped, and when it is 2 or 3
                // that many pairs are removed starting at i - 2d.
                int j = i;
                while (Math.Abs(result[j - 1].X - tempTime) < Math.Abs(result[j].X - tempTime))
                    j = j - 2;
                int d = (i - j) / 2 - 1;

                if (d > 1 && d < 4)
                    for (int k = 0; k < d; k++)
                    {
                        if (i - d * 2 > 0)
                        {
                            result.RemoveAt(i - d * 2);
                            result.RemoveAt(i - d * 2);
                        }
                    }
                else
                {
                    double rate0 = (result[i - 4].X - result[i].X) / median;
                    double rate1 = (result[i - 2].X - result[i].X) / median;
                    // If the previous maximum is closer than 0.6 median, the middle pair is
                    // removed when the maximum before it sits within 20 % of one median from i.
                    if (result[i].X - result[i - 2].X < 0.6 * median)
                    {
                        // deal with case where there are 3 tiggers together
                        if (i >= 4 && Math.Abs(result[i].X - result[i - 4].X - median) / median < 0.2)
                        {
                            result.RemoveAt(i - 2);
                            result.RemoveAt(i - 2);
                        }

                        else if (i < 4)
                        {
                            result.RemoveAt(i - 2);
                            result.RemoveAt(i - 2);
                        }
                    }
                    else
                    {
                        // For a gap over 1.7 medians, a maximum at the midpoint and a minimum
                        // before it are inserted. The minimum after the new maximum is recentred
                        // between it and the old maximum, which is now at i + 2.
                        if (result[i].X - result[i - 2].X > 1.7 * median)
                        {
                            double triggerTime = (result[i - 2].X + result[i].X) / 2;
                            result.Insert(i - 1, new TurningPoint(triggerTime, signal.GetValue(triggerTime), TurningPointType.Maximum));
                            triggerTime = (result[i - 2].X + result[i - 1].X) / 2;
                            result.Insert(i - 1, new TurningPoint(triggerTime, signal.GetValue(triggerTime), TurningPointType.Minimum));
                            triggerTime = (result[i].X + result[i + 2].X) / 2;
                            result[i + 1] = new TurningPoint(triggerTime, signal.GetValue(triggerTime), TurningPointType.Minimum);
                        }
                        else
                        {
                            // If the maximum four back rounds to one median earlier, one of the
                            // two in between is spare. Of the maxima two and four back, the one
                            // whose distance from i is further from one median is removed with its
                            // minimum.
                            if (Math.Round(rate0) == -1)
                            {
                                if (Math.Abs(rate0 + 1) < Math.Abs(rate1 + 1))
                                {
                                    result.RemoveAt(i - 2);
                                    result.RemoveAt(i - 2);
                                }
                                else
                                {
                                    result.RemoveAt(i - 4);
                                    result.RemoveAt(i - 4);
                                }
                            }
                        }
                    }
                    
                }
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Stateless helpers; every result is either returned or written into the objects passed in.
    /// </summary>
    private static class AnalysisHelpers
    {
        public static void BuildCoefficientSignal(CylinderBalanceAnalyzeResult results)
        {
            // 1000 samples at 0.001 spacing cover 0 to 0.999 with the same polynomial Scale
            // applies to the averages.
            results.CoeffSignal = new SignalF(1000) { ScaleX = 0.001 };
            for (int i = 0; i < 1000; i++)
            {
                results.CoeffSignal.Data[i] = (float)ProcessingFunctions.EvaluatePolynomial(i * 0.001, CurveCoefficients.Coefficients,
                    CurveCoefficients.Coefficients.Length - 1);
            }
            results.CoeffSignal.Invalidate();
        }

        /// <summary>
        /// Needs at least two times; a single time gives 0 / 0, which is NaN.
        /// </summary>
        public static double AverageRpmFromPeriods(double[] ev)
        {
            double avgSet = 0;
            for (int ji = 0; ji < ev.Length - 1; ji++)
            {
                double test = 1 / (ev[ji + 1] - ev[ji]);
                test *= 60;
                avgSet += test;
            }
            return avgSet / (ev.Length - 1);
        }

        /// <summary>
        /// Assumes the points are in time order.
        /// </summary>
        public static RangeD GetTurningPointRange(TurningPoint[] time)
        {
            return new RangeD(time[0].X, time[time.Length - 1].X);
        }

        /// <summary>
        /// Linear scan; the first of equally close points wins, and an empty array gives -1.
        /// </summary>
        public static int NearestTurningPointIndex(TurningPoint[] time, double timeTrigger)
        {
            int pos = -1;


            double difference = double.MaxValue;
            for (int i = 0; i < time.Length; i++)
            {
                var diff = Math.Abs(time[i].X - timeTrigger);
                if (diff < difference)
                {
                    difference = diff;
                    pos = i;
                }
            }
            return pos;
        }

        /// <summary>
        /// Receives times and differences them first. Pass one caps each interval at the previous,
        /// already capped, one when it exceeds 1.5 times it, so [10, 10, 25, 10] becomes [10, 10,
        /// 10, 10]. Pass two replaces interior intervals above mean × standard deviation, both
        /// taken from the uncapped intervals, with a value interpolated halfway between the
        /// neighbours.
        /// </summary>
        public static double[] ComputeFilteredIntervals(double[] deltas)
        {
            var diff = ArrayTools.Diff(deltas);
            var av = ArrayTools.Average(diff);
            double sd = Velbebex.Automotive.DSP.StatsClass.CalculateSD(Velbebex.Common.Dsp.CommonFilteringOpertions.ConvertDataToFloat(diff), 0, diff.Length);

            for (int i = 1; i < diff.Length; i++)
            {
                if (diff[i] > diff[i - 1] * 1.5)
                {
                    diff[i] = diff[i - 1];
                }
            }

            for (int i = 1; i < diff.Length - 1; i++)
            {
                if (diff[i] > av * sd)
                {
                    diff[i] = Velbebex.Automotive.DSP.Resample.LinearResample.InterpolatePoint(diff[i - 1], diff[i + 1], 0.5);
                }
            }

            return diff;
        }

        /// <summary>
        /// Slides a window of 2 × pick points and compares the longest and shortest spans. (max -
        /// min) / mean × 100 above 50 flags irregular firing, so spans of 0.12 and 0.2 give 0.08 /
        /// 0.16 × 100 = 50 and are not flagged. Needs at least 2 × pick + 1 points.
        /// </summary>
        public static bool IsIrregularFiring(TurningPoint[] turningPoints, int pick)
        {
            double min = turningPoints[pick * 2].X - turningPoints[0].X;
            double max = min;
            for (int i = pick * 2; i < turningPoints.Length; i++)
            {
                double test = turningPoints[i].X - turningPoints[i - pick * 2].X;
                if (test < min)
                {
                    min = test;
                }
                else
                    if (test > max)
                    {
                        max = test;
                    }
            }
            double ratio = (max - min) / ((max + min) / 2) * 100;
            return ratio > 50;
        }

        /// <summary>
        /// Transforms the start of the signal at a power-of-two length near 0.1 / ScaleX and
        /// averages the spectrum into 50-wide bins, stored as Spectrum. The ripple is the largest
        /// bin between 700 and 10000, and its amplitude is the sum of the five bins around it. The
        /// noise floor is the larger peak of two bands, two thirds of it to 100 below and 100 above
        /// to twice it less 100. For 1500, these bands are 1000–1400 and 1600–2900.
        /// </summary>
        public static PointD FindRippleFrequency(CylinderBalanceAnalyzeResult args, SignalF s)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }
            if (s.Data == null)
            {
                throw new ArgumentException("Data");
            }
            int x = FFT.GetNearestPow2((int)(0.1/s.ScaleX));
            RDFTF ft = new RDFTF(x);
            SignalF signalTemp = new SignalF(s, 0, x);
            signalTemp = ft.Run(signalTemp);
            float[] data = new float[(int)(signalTemp.RangeX.Length/50)];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = SignalF.Average(signalTemp, new RangeD(i*50, (i + 1)*50));
            }
            signalTemp.ScaleX = 50;
            signalTemp.Data = data;
            signalTemp.Invalidate();
            args.Spectrum = signalTemp;
            PointD max = TurningPoints.FindMaximum(signalTemp, 700, 10000);
            max.Y = ArrayTools.Sum(signalTemp.Data, (int) Math.Round(max.X/signalTemp.ScaleX - 2),
                (int) Math.Round(max.X/signalTemp.ScaleX + 2));
            args.RippleAmplitude = new Voltage(max.Y);
            args.NoiseFloor =
                new Voltage(Math.Max(
                    TurningPoints.FindMaximum(signalTemp, max.X*2/3, max.X - 2*signalTemp.ScaleX).Y,
                    TurningPoints.FindMaximum(signalTemp, max.X + 2*signalTemp.ScaleX, (max.X - signalTemp.ScaleX)*2).Y));
            // NoiseFactor is the noise floor divided by the ripple amplitude.
            args.NoiseFactor = new Percentage(args.NoiseFloor.Value/args.RippleAmplitude.Value);
            return max;
        }

        /// <summary>
        /// Autocorrelates the window and removes its mean, then truncates or extends it to a
        /// power-of-two length of at least 2048. It returns 1 / the strongest frequency between 5
        /// and min(100, spectrum end), so a peak at 30 gives 0.0333.
        /// </summary>
        public static double EstimatePeriod(SignalF s, double left, double right)
        {
            SignalF xe = new SignalF(s, left, right); //the correlation only applies to AC signals
            xe = Correlation.AutoCorrelation(xe);
            xe -= SignalF.Average(xe);

            int i = FFT.GetNearestPow2(xe.Data.Length);
            if (i < 2048)
            {
                i = 2048;
            }
            RDFTF f = new RDFTF(i);

            if (i <xe.Data.Length)
            {
                xe.TruncateRight(xe.Data.Length - i);
            }
            else if (i > xe.Data.Length)
            {
                xe.ExtendRight(i - xe.Data.Length);
            }
            xe = f.Run(xe);
            double ripple = TurningPoints.FindMaximum(xe, 5, Math.Min(100, xe.RangeX.High)).X;

            return 1 / (ripple);
        }

        /// <summary>
        /// Times of maxima only, in list order.
        /// </summary>
        public static double[] GetRisingTimes(TurningPoint[] turningPoints)
        {
            var times = new List<double>();
            for (int i = 0; i < turningPoints.Length; i++)
            {
                if (turningPoints[i].Type == TurningPointType.Maximum)
                {
                    times.Add(turningPoints[i].X);
                }
            }
            return times.ToArray();
        }

        /// <summary>
        /// Works on a clone. The threshold is frequency × amplitude × ScaleX × 1000, so 1500, 0.002
        /// and 1e-5 give 0.03. A sample whose step from its predecessor exceeds it becomes the mean
        /// of its neighbours. The pass runs in order, so a repaired sample is the predecessor in
        /// the next test; the first and last samples are never replaced.
        /// </summary>
        public static SignalF SmoothTransients(SignalF raw, double frequency, double amplitude)
        {
            SignalF filter = raw.Clone();

            int length = filter.Length - 2;
            double ripple = frequency * amplitude / (1d / filter.ScaleX) * 1000;
            for (int i = 0; i < length; i++)
            {
                if (Math.Abs(filter.Data[i + 1] - filter.Data[i]) > ripple)
                {
                    filter.Data[i + 1] = (filter.Data[i] + filter.Data[i + 2])/2;
                }
            }
            filter.Invalidate();
            return filter;
        }

        /// <summary>
        /// Takes the first time at or after the second turning point and returns the index of the
        /// turning point nearest it, comparing distances rounded to 3 decimals; no such time gives
        /// 0. Needs at least two turning points.
        /// </summary>
        public static int FindTriggerOffset(IEnumerable<TurningPoint> rawTrigger, IEnumerable<double> times)
        {
            double[] tarray = Velbebex.Automotive.SharedFunctions.ExtractTimes(rawTrigger);
            double t1 = tarray[1];
            double[] s = TimesFrom(times, t1);
            if (s.Length == 0) // Is a bad value filtered by noise using main EngineSpeed
            {
                return 0;
            }
            double trigger = s[0];
            Tracer.WriteLine(TraceLevel.Info, string.Format("Trigger Time = {0}", trigger), true);
            return FindNearest(trigger, tarray, 3).Value;
        }

        /// <summary>
        /// Checks the min and max of events multiplied by high. Outside 0.8 to 1.2, events are
        /// renormalised in place and the gain comes from that call; otherwise the gain is high and
        /// events are left untouched.
        /// </summary>
        public static void NormaliseScale(float[] events, float high, out float amplification)
        {
            float min;
            float max;
            Velbebex.Automotive.DSP.StatsClass.MinMax(events, out min,out max, 0);
            float testMax = max*high;
            float testMin = min*high;
            if (testMax > 1.2f || testMin < 0.8f)
            {
                float low;
                ArrayTools.NormaliseI(events, 0f, 1f, out low, out amplification);
            }
            else
            {
                amplification = high;
            }
        }

        /// <summary>
        /// Inclusive bounds: 300 and 6100 both pass.
        /// </summary>
        public static bool IsPlausibleRpm(double rpm)
        {
            return (rpm >= 300) && (rpm <= 6100);
        }

        /// <summary>
        /// Index of the smallest Average, the first one on ties; needs a non-empty array.
        /// </summary>
        public static int FindLowestCylinder(Cylinder[] result)
        {
            float min = result[0].Average;
            int pick = 0;

            for (int i = 1; i < result.Length; i++)
            {
                if (result[i].Average < min)
                {
                    min = result[i].Average;
                    pick = i;
                }
            }

            return pick;
        }

        /// <summary>
        /// Events below half the cylinder's Average count as misfires: an average of 0.6 gives a
        /// threshold of 0.3, so [0.5, 0.2, 0.4, 0.1] yields 2 misfires and a factor of 0.5. An
        /// empty event array gives NaN for the factor.
        /// </summary>
        public static void ComputeMisfireCount(ref Cylinder results)
        {
            int misfireCount = 0;
            float averageMisfire = 0.5f * results.Average;
            for (int i = 0; i < results.Events.Length; i++)
            {
                if (results.Events[i] < averageMisfire)
                {
                    misfireCount++;
                }
            }
            results.MisfireCount = misfireCount;
            results.MisfireFactor = (float)misfireCount / (float)results.Events.Length;
        }

        /// <summary>
        /// Copies the events into a float signal shifted on X by delay, with unit X and percentage
        /// Y.
        /// </summary>
        public static void SetCylinderSignal(ref Cylinder cylinder, double delay)
        {
            float[] temp = new float[cylinder.Events.Length];
            for (int i = 0; i < temp.Length; i++)
            {
                temp[i] = (float)cylinder.Events[i];
            }
            SignalF outsig = new SignalF(temp);
            outsig.OffsetX += delay;
            outsig.UnitX = StaticUnits.Unit;
            outsig.UnitY = StaticUnits.Percentage;
            cylinder.Signal = outsig;
        }

        /// <summary>
        /// Keeps only the X of each maximum before correction.
        /// </summary>
        public static double[] CorrectTimesWithAveraging(PointD[] maxima, double max)
        {
            double[] result = new double[maxima.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = maxima[i].X;
            }
            return CorrectTimes(result, max);
        }

        /// <summary>
        /// Corrects a sequence of peak times by inserting missing and removing spurious peaks.
        /// </summary>
        /// <param name="times">The peak times.</param>
        /// <param name="fraction">The tolerated relative deviation from the median interval.</param>
        private static double[] CorrectTimes(double[] times, double fraction)
        {
            // Rejects fewer than 20 times. Pass one drops any time closer than min to the last
            // kept one, where min is 0.75 × the sorted interval at index (int)(0.75 n) - 5; 39
            // intervals give index 24. Pass two needs at least 12 survivors to seed its median
            // window.
            if (times.Length < 20)
            {
                throw new ArgumentException(Resources.ExceptionMessageNotEnoughData, "times");
            }
            double[] diffs = (double[])ArrayTools.Diff(times).Clone();
            Array.Sort(diffs);
            var min = diffs[(int)(diffs.Length * 0.75) - 5] * 0.75;

            var result = new List<double>
            {
                times[0]
            };

            for (int i = 1; i < times.Length; i++)
            {
                if ((times[i] - result[result.Count - 1]) > min)
                {
                    result.Add(times[i]);
                }
            }

            // The window starts with the first 11 intervals and then slides at 12, each step
            // adding the interval ending at i.
            var mess = new Queue<double>(12);

            for (int x = 1; x < 12; x++)
            {
                mess.Enqueue(result[x] - result[x - 1]);
            }

            int limit = result.Count - 2;
            for (int i = 1; i < limit; i++)
            {
                double deltaTime = result[i] - result[i - 1];
                if (mess.Count == 12)
                {
                    mess.Dequeue();
                }
                mess.Enqueue(deltaTime);

                double median = ArrayTools.Median(mess.ToArray());
                double delta0 = result[i + 1] - result[i];
                double delta1 = result[i + 2] - result[i];

                double delta0Ratio = Math.Abs((delta0 / median) - 1);

                // When the next interval is off the median by more than fraction, these cases are
                // tried in order. If two intervals span about 2 medians, the next time moves to
                // their midpoint; if the next interval exceeds 1.9 medians, a time is inserted one
                // median later. If two intervals span about 3 medians, they are split into thirds.
                // If they span 2 medians within twice fraction, the next time is set one median
                // ahead; otherwise times are removed.
                if (delta0Ratio > fraction)// test for ordinal distortion
                {
                    // With median 0.01, times at i, i + 0.004 and i + 0.02 move the middle one to
                    // i + 0.01.
                    if (Math.Abs((delta1/median/2)-1) <fraction)
                    {
                        result[i + 1] = result[i] + (delta1 / 2);
                    }
                    else
                    {
                        if (delta0/median > 1.9)
                        {
                            result.Insert(i + 1, result[i] + median);
                        }
                        else
                        {
                            if (Math.Abs((delta1 / median / 3) - 1) < fraction * 0.9 &&
                                Math.Abs((median / median) - 1) < 0.1 && Math.Abs((delta1/delta0/2)-1)>fraction)
                            {
                                result[i + 1] = result[i] + delta1 / 3;
                                result.Insert(i + 2, result[i] + 2 * delta1 / 3);
                            }
                            else
                            {
                                if (Math.Abs((delta1 / median / 2) - 1) < fraction * 2 && Math.Abs((delta1 / delta0 / 2) - 1) > fraction)
                                {
                                    result[i + 1] = result[i] + median;
                                }
                                else
                                {
                                    // Removal stops when the next interval is within fraction of
                                    // the median, when the next two intervals are roughly equal,
                                    // or when fewer than four points remain from i; i then skips
                                    // one extra place.
                                    if (delta0Ratio > fraction) // bad distortion
                                    {
                                        // Remove all trigger points up until sequence is back to normal.
                                        do
                                        {
                                            result.RemoveAt(i + 1);
                                            if (i + 3 >= result.Count)
                                            {
                                                break;
                                            }
                                            delta0 = result[i + 2] - result[i + 1];
                                            delta1 = result[i + 3] - result[i + 1];
                                            delta0Ratio = Math.Abs((delta0/median) - 1);
                                        } while (delta0Ratio > fraction && Math.Abs((delta1/delta0/2)-1)>fraction);
                                        limit = result.Count - 2;
                                        i++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Sorted so that any inserted time out of sequence ends up in order.
            result.Sort();
            return result.ToArray();
        }

        /// <summary>
        /// Keeps the input order and includes times equal to timeFrom.
        /// </summary>
        private static double[] TimesFrom(IEnumerable<double> times, double timeFrom)
        {
            var toReturn = new List<double>();

            foreach (double d in times)
            {
                if (d >= timeFrom)
                {
                    toReturn.Add(d);
                }
            }

            return toReturn.ToArray();
        }

        /// <summary>
        /// Distances are rounded to sf decimal places before comparing, so with sf 3, differences
        /// of 0.0004 and 0.0001 both round to 0 and the earlier index wins; returns the rounded
        /// distance and its index.
        /// </summary>
        private static KeyValuePair<double, int> FindNearest(double timeTrigger, double[] timeRef, int sf)
        {
            int pos = 0;
            double minDiff = Math.Round(Math.Abs(timeRef[0] - timeTrigger), sf);
            double[] diff = new double[timeRef.Length];
            for (int i = 1; i < timeRef.Length; i++)
            {
                double currentDiff = Math.Round(Math.Abs(timeRef[i] - timeTrigger), sf);
                diff[i] = currentDiff;
                if (currentDiff < minDiff)
                {
                    minDiff = currentDiff;
                    pos = i;
                }
            }
            return new KeyValuePair<double, int>(minDiff, pos);
        }
    }
}
