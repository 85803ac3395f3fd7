/*
 * Runs a strobe-based two-plane propshaft balance. Each data block, together with the tacho
 * signal, yields a front and a rear imbalance vector. These are shown live and, while a step is
 * running within the RPM range, collected until the configured capture count is reached. The
 * averages then finish the current step, whose callbacks turn them into calibration, correction
 * and verification figures. A calibration config installs one trial-weight step; any other config
 * installs five steps in order: baseline, front trial, rear trial, verification and free run.
 * Front vectors go through WeightCalculator and WeightPlacement, rear ones through
 * _strobeWeightCalculator and RearWeightPlacement.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PropshaftBalancing.Analyser.Common;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using BrivaVik.Signals;
using PropshaftBalancing;
using PropshaftBalancing.Analyser.Strobe;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing.WeightPlacement;
using PropshaftBalancing.Properties;

internal class StrobeDualPlaneBalancer : StrobeBalanceAnalyser, IExtendedBalanceAnalyser
{
    /// <summary>
    /// Rear-plane captures, filled in lockstep with the base class Captures list so both always
    /// hold the same number of entries. Both lists are cleared together once averaging is done.
    /// </summary>
    private readonly List<Vector> _capturesReceivedRear = new List<Vector>();
    private readonly BalanceMessageWriter _balanceMessageDisplay;
    private readonly StrobeWeightCalculator _strobeWeightCalculator;

    /// <summary>
    /// Rear-plane markers for the phase display, keyed by vector type, mirroring the front
    /// CurrentPhasePoints.
    /// </summary>
    private Dictionary<BalancingVectorType, BalancingVector> _currentPhasePoints2;

    /// <summary>
    /// Holds the rear average of the most recently completed capture run, whichever step it belongs
    /// to. DataReady overwrites it each time a run completes, so each finish callback reads it as
    /// the rear result of its own run.
    /// </summary>
    private Vector _roughBalanceStageTwoResultRear;
    /// <summary>
    /// Snapshot of the rear verification average, taken in FinalPhaseFinished. FreeRunFinished
    /// compares it with the free-run average, which by then has replaced
    /// _roughBalanceStageTwoResultRear.
    /// </summary>
    private Vector _roughBalanceStageThreeResultRear;

    private double _roughBalanceStageTwoTrialAngleRear;
    private string _roughBalanceStageTwoTrialWeightTextFront;
    /// <summary>
    /// Set in the front trial step and read in the rear trial step to decide whether to show the
    /// no-balance-required message for the front plane.
    /// </summary>
    private bool _roughSecondStageSmallImbalance;

    /// <summary>
    /// Front correction vector: the inverted baseline scaled by the calibrated front calculator.
    /// The rear trial step reuses it for the front markers and the front calibration vector.
    /// </summary>
    private Vector _imbalanceVectorFront;
    private Vector _trialVectorFront;
    private Vector _trialVectorRear;

    public StrobeDualPlaneBalancer(Action<Action> invoke,
                                   IBalanceUIControl balanceUI,
                                   IBalanceConfig config,
                                   IWeightPlacement weightPlacement,
                                   IWeightPlacement weightPlacement2)
        : base(invoke, balanceUI, config, weightPlacement)
    {
        RearWeightPlacement = weightPlacement2;
        CurrentPhasePoints2 = new Dictionary<BalancingVectorType, BalancingVector>();
        WeightPlacementPoints2 = new List<WeightPlacementPoint>();


        Display = new BalanceMessageWriter(balanceUI, PropshaftBalancing.Properties.Resources.DualBalanceProcedureFront);
        _balanceMessageDisplay = new BalanceMessageWriter(balanceUI, PropshaftBalancing.Properties.Resources.DualBalanceProcedureRear);

        // The explicit cast in the first argument throws InvalidCastException if config is not an
        // IStrobeBalanceConfig.
        _strobeWeightCalculator = new StrobeWeightCalculator((IStrobeBalanceConfig)config, (Config as IStrobeBalanceConfig).LightPhaseOffset);

        // Clears any steps already in the controller so that only the steps added below exist.
        StepController.Clear();

        if (config is CalibrateConfig)
        {
            CalibrateSetupSteps();
        }
        else
        {
            BalanceSetupSteps();
        }
    }

    public Dictionary<BalancingVectorType, BalancingVector> CurrentPhasePoints2
    {
        get { return _currentPhasePoints2; }
        set
        {
            // For a Dictionary, Equals is reference equality, so assigning the same instance
            // raises no notification. Edits made elsewhere through the indexer or Remove never
            // pass through this setter.
            if (Equals(value, _currentPhasePoints2))
                return;
            _currentPhasePoints2 = value;
            OnPropertyChanged("CurrentPhasePoints2");
        }
    }

    /// <summary>
    /// The points live in RearWeightPlacement. The setter stores nothing; it only raises the change
    /// notification so bindings read the getter again.
    /// </summary>
    public List<WeightPlacementPoint> WeightPlacementPoints2
    {
        get { return RearWeightPlacement.Weights; }
        set { OnPropertyChanged("WeightPlacementPoints2"); }
    }

    protected IWeightPlacement RearWeightPlacement { get; private set; }

    protected override void DataReady(SignalF currentData, SignalF currentData2, SignalF tacho)
    {
        // Both planes use the same tacho signal. If either plane yields no vector, nothing is
        // captured for either, which keeps the front and rear capture lists paired.
        Vector pointVectorMag = ComputeImbalance(currentData, tacho);
        Vector pointVectorMag2 = ComputeImbalance(currentData2, tacho);

        if (pointVectorMag == null || pointVectorMag2 == null)
        {
            CurrentRPM = 0;
            FFTSignal = null;
            CurrentPhasePoints.Remove(BalancingVectorType.Realtime);
            CurrentPhasePoints2.Remove(BalancingVectorType.Realtime);
            return;
        }

        CurrentPhasePoints[BalancingVectorType.Realtime] = new BalancingVector(BalancingVectorType.Realtime,
                                                                               WeightCalculator.Transform(
                                                                                   pointVectorMag), false, null);
        CurrentPhasePoints2[BalancingVectorType.Realtime] = new BalancingVector(BalancingVectorType.Realtime,
                                                                                _strobeWeightCalculator.Transform(
                                                                                    pointVectorMag2), false, null);

        // Captures are taken only while a step has set Running and the RPM is in range. The count
        // guard stops extra captures; with NumberOfCaptures of zero it never passes, so the
        // division below is not reached.
        if (Running && WithinRPMRange && (Captures.Count < Config.NumberOfCaptures))
        {
            Captures.Add(pointVectorMag);
            _capturesReceivedRear.Add(pointVectorMag2);

            // Integer percentage: with NumberOfCaptures of 20, seven captures give 700/20 = 35. It
            // reaches 100 exactly on the last allowed capture.
            PercentageComplete = Captures.Count*100/Config.NumberOfCaptures;

            if (PercentageComplete >= 100)
            {
                Running = false;

                // Both planes are averaged with the same 0.05 argument. AverageVector carries the
                // front result of whichever step is running.
                AverageVector = StrobeResultAverager.CalculatePhaseAndMagnitudeStatistic(Captures, 0.05);
                _roughBalanceStageTwoResultRear = StrobeResultAverager.CalculatePhaseAndMagnitudeStatistic(_capturesReceivedRear, 0.05);

                Tracer.WriteLine(TraceLevel.Info,string.Format("{0} Front - {1} Rear - {2}",StepController.CurrentStep.Description,AverageVector,_roughBalanceStageTwoResultRear), true);

                // Clearing both lists before FinishStep lets the next step start with empty
                // captures.
                Captures.Clear();
                _capturesReceivedRear.Clear();

                StepController.FinishStep();
            }
        }
    }

    private void CalibrateSetupSteps()
    {
        StepController.Add(new BalancingStep(SynchronousInvoker)
        {
            Description = Resources.ButtonWeightCalibration,
            InitialiseStep = CalibrateAddTrial,
            RunStep = CalibrateAddTrialCapture,
            FinishedStep = CalibrateAddTrialFinished,
        }
            );
    }

    private void BalanceSetupSteps()
    {
        StepController.Add(new BalancingStep(SynchronousInvoker)
        {
            Description = Resources.ButtonBaselineCalibration,
            InitialiseStep = RoughStage1Capture,
            RunStep = RoughStage1Run,
            FinishedStep = RoughStage1Finished,
            ClearResult = RoughStage1ClearResults
        }
            );

        StepController.Add(new BalancingStep(SynchronousInvoker)
        {
            Description = Resources.ButtonWeightCalibration + " 1" ,
            InitialiseStep = RoughStage2AddTrial,
            RunStep = RoughStage2AddTrialCapture,
            FinishedStep = RoughStage2AddTrialFinished,
            ClearResult = RoughStage2ClearResult
        }
            );

        StepController.Add(new BalancingStep(SynchronousInvoker)
        {
            Description = Resources.ButtonWeightCalibration + " 2",
            InitialiseStep = RoughStage3AddTrial,
            RunStep = RoughStage3AddTrialCapture,
            FinishedStep = RoughStage3AddTrialFinished,
            ClearResult = RoughStage3ClearResult
        }
            );

        StepController.Add(new BalancingStep(SynchronousInvoker)
        {
            Description = Resources.ButtonVerification,
            RunStep = FinalPhaseCapture,
            FinishedStep = FinalPhaseFinished,
            ClearResult = FinalPhaseClearResult
        }
            );

        StepController.Add(new BalancingStep(SynchronousInvoker)
        {
            Description = Resources.ButtonFreeRun,
            RunStep = FreeRunRun,
            FinishedStep = FreeRunFinished,
            ClearResult = FreeRunClearResults
        }
            );
    }

    private void CalibrateAddTrial()
    {
        // Calibration places the trial at angle 0, but keeps the angle WeightPlacement returns for
        // use in the finish callback.
        TrialAngle = WeightPlacement.SetTrialAngle(0);
        Display.ShowCalibrationStop(WeightPlacement.GetTrialWeightText());
    }

    private void CalibrateAddTrialCapture()
    {

        Display.ShowWeightCalibration();

        PercentageComplete = 0;
        Running = true;

    }

    private bool CalibrateAddTrialFinished()
    {
        // Passes a zero-magnitude baseline, so the phase offset and scale come from the trial-run
        // average and TrialAngle alone.
        WeightCalculator.CalculatePhaseOffsetAndScaledFactor(Vector.PolarVector(0, 0), AverageVector, TrialAngle);

        (Config as CalibrateConfig).Complete();

        return true;
    }

    private void RoughStage1Capture()
    {
        Display.ShowSetupInstructions(WeightPlacement);
    }

    private void RoughStage1Run()
    {
        Display.ShowBaseLineCalibration();

        PercentageComplete = 0;
        Running = true;
    }

    private bool RoughStage1Finished()
    {
        // The front baseline average becomes OriginalImbalance, from which every later step
        // derives its results. The rear marker also plots this front average, through the rear
        // calculator.
        OriginalImbalance = AverageVector;

        CurrentPhasePoints[BalancingVectorType.OriginalImbalance] = new BalancingVector(BalancingVectorType.OriginalImbalance,
                                                                                        WeightCalculator.Transform(
                                                                                            OriginalImbalance),
                                                                                        false, null);

        CurrentPhasePoints2[BalancingVectorType.OriginalImbalance] =
            new BalancingVector(BalancingVectorType.OriginalImbalance, _strobeWeightCalculator.Transform(OriginalImbalance),
                                false, null);

        return true;
    }

    private void RoughStage1ClearResults()
    {
        // Resets both weight placements and drops the baseline markers of both planes so the
        // sequence can start over.
        PrintDataAvailable = false;
        WeightPlacement.Reset();
        RearWeightPlacement.Reset();

        CurrentPhasePoints.Remove(BalancingVectorType.OriginalImbalance);
        CurrentPhasePoints2.Remove(BalancingVectorType.OriginalImbalance);
    }

    private void RoughStage2AddTrial()
    {
        // The front trial goes at the phase of the baseline as seen through the front calculator.
        // SetTrialAngle returns the angle to use, which is kept in TrialAngle for the finish step.
        TrialAngle = WeightPlacement.SetTrialAngle(WeightCalculator.TransformScaled(OriginalImbalance).Phase);

        Display.ShowCalibrationStop(WeightPlacement.GetTrialWeightText());
    }

    private void RoughStage2AddTrialCapture()
    {
        Display.ShowWeightCalibration();

        PercentageComplete = 0;
        Running = true;
    }

    private bool RoughStage2AddTrialFinished()
    {
        // Calibrates the front calculator from the baseline, the trial-run average and the trial
        // angle. The transforms below depend on this call happening first.
        WeightCalculator.CalculatePhaseOffsetAndScaledFactor(OriginalImbalance, AverageVector, TrialAngle);

        // Inverting the baseline before scaling gives the correction that would cancel it.
        _imbalanceVectorFront = WeightCalculator.TransformScaled(OriginalImbalance.Invert());

        Tracer.WriteLine(TraceLevel.Info, "Imbalance vector Calculated = " + _imbalanceVectorFront, true);

        _trialVectorFront = WeightCalculator.Transform(WeightCalculator.TrialVector);
        _trialVectorRear = WeightCalculator.Transform(AverageVector);

        // The removal text must be read before RemoveTrial clears the trial. It is kept for the
        // rear step's no-balance-required message.
        _roughBalanceStageTwoTrialWeightTextFront = WeightPlacement.GetRemoveTrialWeightText();

        WeightPlacement.RemoveTrial();

        _roughSecondStageSmallImbalance = _imbalanceVectorFront.Magnitude < Config.InbalanceLowThresh;

        // A correction judged too high ends the step with false and makes data printable, instead
        // of prompting to remove the trial weight.
        if (WeightPlacement.IsFinalImbalanceTooHigh(_imbalanceVectorFront.Magnitude))
        {
            Display.ShowInitialImbalance(WeightPlacement.FormatImbalance(_imbalanceVectorFront.Magnitude));

            PrintDataAvailable = true;
            return false;
        }

        Display.ShowRemoveWeightsPrompt(_roughBalanceStageTwoTrialWeightTextFront,
                                        WeightPlacement.FormatImbalance(_imbalanceVectorFront.Magnitude),
                                        WeightPlacement.WeightPlacementDescription);
        return true;
    }

    /// <summary>
    /// Clears only front markers; the baseline markers stay for the steps that follow.
    /// </summary>
    private void RoughStage2ClearResult()
    {
        PrintDataAvailable = false;

        CurrentPhasePoints.Remove(BalancingVectorType.TrialVector);
        CurrentPhasePoints.Remove(BalancingVectorType.TrialVectorPlusBaseline);
        CurrentPhasePoints.Remove(BalancingVectorType.IdealCalibrationWeight);
    }

    private void RoughStage3AddTrial()
    {
        // The rear trial angle is taken from the baseline phase as seen through the rear
        // calculator. The returned angle is kept for the rear calibration in the finish step.
        _roughBalanceStageTwoTrialAngleRear = RearWeightPlacement.SetTrialAngle(_strobeWeightCalculator.TransformScaled(OriginalImbalance).Phase);
        _balanceMessageDisplay.ShowCalibrationStop(RearWeightPlacement.GetTrialWeightText());
    }

    private void RoughStage3AddTrialCapture()
    {

        _balanceMessageDisplay.ShowWeightCalibration();
        PercentageComplete = 0;
        Running = true;
    }

    private bool RoughStage3AddTrialFinished()
    {
        // During this step DataReady has left the rear trial-run average in
        // _roughBalanceStageTwoResultRear. It is compared with OriginalImbalance and the rear
        // trial angle to calibrate the rear calculator.
        _strobeWeightCalculator.CalculatePhaseOffsetAndScaledFactor(OriginalImbalance, _roughBalanceStageTwoResultRear,
                                                      _roughBalanceStageTwoTrialAngleRear);

        Vector imbalanceVectorRear = _strobeWeightCalculator.TransformScaled(OriginalImbalance.Invert());

        Tracer.WriteLine(TraceLevel.Info, "Imbalance vector Calculated = " + imbalanceVectorRear, true);

        if (_roughSecondStageSmallImbalance)
            Display.ShowNoBalanceRequired(WeightPlacement.FormatImbalance(_imbalanceVectorFront.Magnitude), WeightPlacement.FormatImbalanceNoScale(Config.InbalanceLowThresh),_roughBalanceStageTwoTrialWeightTextFront, WeightPlacement.WeightPlacementDescription);

        // The front results are applied here, after the rear trial. The front calibration vector
        // and markers use the correction saved in the front step, and the OriginalImbalance marker
        // now shows the imbalance that correction cancels.
        WeightPlacement.SetCalibrationVector(_imbalanceVectorFront);

        CurrentPhasePoints[BalancingVectorType.OriginalImbalance] = new BalancingVector(BalancingVectorType.OriginalImbalance, _imbalanceVectorFront.Invert(), true, WeightPlacement.FormatImbalance(_imbalanceVectorFront.Magnitude));
        CurrentPhasePoints[BalancingVectorType.IdealCalibrationWeight] = new BalancingVector(BalancingVectorType.IdealCalibrationWeight, _imbalanceVectorFront, true, WeightPlacement.FormatImbalance(_imbalanceVectorFront.Magnitude));


        // As for the front plane, the rear removal text is read before RemoveTrial.
        string removeTrialTextRear = RearWeightPlacement.GetRemoveTrialWeightText();
        RearWeightPlacement.RemoveTrial();

        RearWeightPlacement.SetCalibrationVector(imbalanceVectorRear);

        CurrentPhasePoints2[BalancingVectorType.OriginalImbalance] = new BalancingVector(BalancingVectorType.OriginalImbalance, imbalanceVectorRear.Invert(), true,
                                                                            WeightPlacement.FormatImbalance(
                                                                                imbalanceVectorRear.Magnitude));
        CurrentPhasePoints2[BalancingVectorType.IdealCalibrationWeight] = new BalancingVector(BalancingVectorType.IdealCalibrationWeight, imbalanceVectorRear, true,
                                                                                   WeightPlacement.FormatImbalance(
                                                                                       imbalanceVectorRear.Magnitude));


        // A rear correction over the upper limit ends the step with false. Otherwise the rear
        // removal prompt is shown, preceded by the no-balance-required message when the rear
        // correction counts as too low.
        if (WeightPlacement.IsFinalImbalanceTooHigh(imbalanceVectorRear.Magnitude))
        {
            _balanceMessageDisplay.ShowInitialImbalance(WeightPlacement.FormatImbalance(imbalanceVectorRear.Magnitude));

            PrintDataAvailable = true;
            return false;
        }

        if (WeightPlacement.IsFinalImbalanceTooLow(imbalanceVectorRear.Magnitude))
            _balanceMessageDisplay.ShowNoBalanceRequired(RearWeightPlacement.FormatImbalance(imbalanceVectorRear.Magnitude),
                                                                       RearWeightPlacement.FormatImbalanceNoScale(
                                                                           Config.InbalanceLowThresh),
                                                                       removeTrialTextRear,
                                                                       RearWeightPlacement.WeightPlacementDescription);

        _balanceMessageDisplay.ShowRemoveWeightsPrompt(removeTrialTextRear, RearWeightPlacement.FormatImbalance(imbalanceVectorRear.Magnitude), RearWeightPlacement.WeightPlacementDescription);

        return true;
    }

    private void RoughStage3ClearResult()
    {
        PrintDataAvailable = false;

        CurrentPhasePoints2.Remove(BalancingVectorType.TrialVector);
        CurrentPhasePoints2.Remove(BalancingVectorType.TrialVectorPlusBaseline);
        CurrentPhasePoints2.Remove(BalancingVectorType.IdealCalibrationWeight);
    }

    private void FinalPhaseCapture()
    {
        Display.ShowAccelerateEngine();

        PercentageComplete = 0;
        Running = true;
    }

    private bool FinalPhaseFinished()
    {
        // FinalImbalance keeps the front verification average for the free-run comparison. The
        // rear average is copied because the next completed run overwrites
        // _roughBalanceStageTwoResultRear.
        FinalImbalance = AverageVector;
        _roughBalanceStageThreeResultRear = _roughBalanceStageTwoResultRear;

        CurrentPhasePoints[BalancingVectorType.FinalImbalance] = new BalancingVector(BalancingVectorType.FinalImbalance,
                                                                                     WeightCalculator.Transform(
                                                                                         AverageVector), false, null);
        CurrentPhasePoints2[BalancingVectorType.FinalImbalance] =
            new BalancingVector(BalancingVectorType.FinalImbalance, _strobeWeightCalculator.Transform(_roughBalanceStageTwoResultRear),
                                false, null);

        // These scaled magnitudes are the weights that each plane's placement tests against its
        // threshold below.
        double imbalanceMagFront = WeightCalculator.TransformScaled(AverageVector).Magnitude;
        double imbalanceMagRear = _strobeWeightCalculator.TransformScaled(_roughBalanceStageTwoResultRear).Magnitude;

        Tracer.WriteLine(TraceLevel.Info, String.Format("Final front Offset Found to be {0}. Weight {1}",AverageVector,imbalanceMagFront), true);
        Tracer.WriteLine(TraceLevel.Info, String.Format("Final rear Offset Found to be {0}. Weight {1}", _roughBalanceStageTwoResultRear, imbalanceMagRear), true);

        // The step passes only when both planes are below the threshold.
        if (WeightPlacement.IsFinalImbalanceTooLow(imbalanceMagFront) && RearWeightPlacement.IsFinalImbalanceTooLow(imbalanceMagRear))
        {
            Display.ShowBelowMinimumWeight(WeightPlacement.FormatImbalance(imbalanceMagFront),
                                           WeightPlacement.FormatImbalanceNoScale(
                                               Config.InbalanceLowThresh));
            Display.ShowBelowMinimumWeight(RearWeightPlacement.FormatImbalance(imbalanceMagRear),
                                           RearWeightPlacement.FormatImbalanceNoScale(
                                               Config.InbalanceLowThresh));

            Tracer.WriteLine(TraceLevel.Info, Resources.MessageBellowThreshold, true);

            PrintDataAvailable = true;
            return true;
        }

        // Reached when the combined test fails. Both planes' magnitudes are then reported and the
        // step returns false.
        Tracer.WriteLine(TraceLevel.Info, Resources.MessageAboveRequiredThreshold, true);

        Display.ShowVerificationFailed(WeightPlacement.FormatImbalance(imbalanceMagFront));
        Display.ShowVerificationFailed(WeightPlacement.FormatImbalance(imbalanceMagRear));

        return false;
    }

    private void FinalPhaseClearResult()
    {
        PrintDataAvailable = false;

        CurrentPhasePoints.Remove(BalancingVectorType.FinalImbalance);
        CurrentPhasePoints2.Remove(BalancingVectorType.FinalImbalance);
    }

    private void FreeRunRun()
    {
        Display.ShowAccelerateEngineOnly();

        PercentageComplete = 0;
        Running = true;
    }

    private bool FreeRunFinished()
    {
        // v and vRear are the free-run results; v2 and vRear2 are the verification results.
        Vector v = WeightCalculator.TransformScaled(AverageVector);
        // Both rear vectors are scaled with _strobeWeightCalculator, as are the rear markers
        // below.
        Vector vRear = _strobeWeightCalculator.TransformScaled(_roughBalanceStageTwoResultRear);

        Vector v2 = WeightCalculator.TransformScaled(FinalImbalance);
        Vector vRear2 = _strobeWeightCalculator.TransformScaled(_roughBalanceStageThreeResultRear);

        //Calculate amount weight reduced by
        double reductionWeightFront = v2.Magnitude - v.Magnitude;
        // Each reduction is the verification magnitude minus the free-run magnitude. Verification
        // 12 and free run 9 give 3, a drop; a free run of 14 gives -2.
        double reductionWeightRear = vRear2.Magnitude - vRear.Magnitude;

        Tracer.WriteLine(TraceLevel.Info, "Free Run Front Weight found to be " + v,true);
        Tracer.WriteLine(TraceLevel.Info, "Reduced by "+ reductionWeightFront, true);

        Tracer.WriteLine(TraceLevel.Info, "Free Run Rear Weight found to be " + vRear, true);
        Tracer.WriteLine(TraceLevel.Info, "Reduced by " + reductionWeightRear, true);

        CurrentPhasePoints[BalancingVectorType.FreeRun] = new BalancingVector(BalancingVectorType.FreeRun,
                                                                              WeightCalculator.Transform(
                                                                                  AverageVector), false,
                                                                              null);
        CurrentPhasePoints2[BalancingVectorType.FreeRun] = new BalancingVector(BalancingVectorType.FreeRun,
                                                                              _strobeWeightCalculator.Transform(
                                                                                  _roughBalanceStageTwoResultRear), false,
                                                                              null);

        // The display gets the absolute reduction plus a flag set when the reduction is negative,
        // that is, when the free-run imbalance exceeded the verification one. So -2 is shown as 2
        // with the flag true.
        Display.ShowFinalImbalance(String.Empty,
                                   WeightPlacement.FormatImbalance(Math.Abs(reductionWeightFront)),
                                   reductionWeightFront < 0);

        Display.ShowFinalImbalance(String.Empty,
                                   RearWeightPlacement.FormatImbalance(Math.Abs(reductionWeightRear)),
                                   reductionWeightRear < 0);

        return true;
    }

    private void FreeRunClearResults()
    {
        // Removing keys that are absent does no harm, since Dictionary.Remove then just returns
        // false.
        CurrentPhasePoints.Remove(BalancingVectorType.FreeRun);
        CurrentPhasePoints2.Remove(BalancingVectorType.FreeRun);
    }

}
