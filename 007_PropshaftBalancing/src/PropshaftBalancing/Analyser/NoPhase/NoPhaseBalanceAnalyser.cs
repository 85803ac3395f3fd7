/*
 * Runs a phase-free propshaft balance in six steps: a baseline run, three runs with a trial weight
 * at 0°, 120° and 240°, a verification run and a free run. Each step is a BalancingStep whose
 * callbacks live in the nested StepActions and TrialContext classes. Every acquired block reaches
 * DataReady, which finds the shaft frequency on the strobe spectrum and reads the vibration
 * magnitude at that bin. While a step is running at a steady speed inside the RPM window,
 * DataReady collects these readings until Config.NumberOfCaptures is reached, averages them with
 * outlier rejection into magnitudeResult and finishes the step. The step callbacks then read that
 * shared field: the third trial turns the four averages into the original imbalance and a scaling
 * factor through ThreePointCalibration, and the last two steps compare scaled readings against the
 * thresholds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PropshaftBalancing.Analyser.Common;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using PropshaftBalancing.Device;
using BrivaVik;
using BrivaVik.Signals;
using PropshaftBalancing.Printing;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Properties;
using PropshaftBalancing.WeightPlacement;

namespace PropshaftBalancing.Analyser.NoPhase
{
    public class NoPhaseBalanceAnalyser : BaseBalanceAnalyser
    {
        /// <summary>
        /// Transform size given to the real FFT in Analyse (2^18 points).
        /// </summary>
        private const int MinimumFFTSize = 262144;

        /// <summary>
        /// Set once the third trial or the verification step has produced a result; the baseline,
        /// trial and verification clear callbacks reset it.
        /// </summary>
        public override bool HasPrintData
        {
            get { return hasNoPhaseResult; }
        }

        public override bool PrintingSupported { get { return true; } }

        public override IBalancingPrintResult PrintResult
        {
            get
            {
                // Returns null until a result exists. With no verification or free-run result, the
                // original imbalance is reported as the final one, and only then can
                // NoBalanceRequired be true, when IsFinalImbalanceTooLow accepts its magnitude.
                if (!HasPrintData)
                    return null;
                //calcuate result vector

                var finalvector = FinalImbalanceVector ?? OriginalImbalance;
                return new BalancingPrintResult
                {
                    OriginalImbalanceVector = OriginalImbalance,
                    FinalImbalanceVector = finalvector,
                    InbalanceHighThresh = Config.InbalanceHighThresh,
                    WeightPlacementDescription = WeightPlacement.WeightPlacementDescription,
                    InbalanceLowThresh = Config.InbalanceLowThresh,
                    WeightPlacement = WeightPlacement,
                    Passed = WeightPlacement.IsFinalImbalanceTooLow(finalvector.Magnitude),
                    NoBalanceRequired = FinalImbalanceVector == null && WeightPlacement.IsFinalImbalanceTooLow(finalvector.Magnitude)
                };
            }
        }

        protected override bool WithinRPMRange
        {
            get
            {
                // Open interval centred on DesiredRPM: with DesiredRPM 1500 and DesiredRPMRange
                // 200, 1401 to 1599 pass while 1400 and 1600 fail.
                if (expectedRPM > Config.DesiredRPM - Config.DesiredRPMRange / 2 && expectedRPM < Config.DesiredRPM + Config.DesiredRPMRange / 2)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Number of trial-weight steps; it sizes altUnitMagnitudes and divides the full turn into
        /// the 120° calibration angle.
        /// </summary>
        private const int TrialCount = 3;
        /// <summary>
        /// Peak magnitudes of accepted blocks for the step in progress; emptied once they are
        /// averaged.
        /// </summary>
        private readonly List<double> results = new List<double>();
        private readonly BalanceMessageWriter messageWriter;

        /// <summary>
        /// Averaged magnitude of each trial run, indexed by trial number and read together after
        /// the third trial.
        /// </summary>
        private readonly double[] altUnitMagnitudes = new double[TrialCount];

        /// <summary>
        /// Averaged result of the most recently completed run; each FinishedStep callback reads it.
        /// </summary>
        private double magnitudeResult;
        private double firstImbalanceVibrationResult;
        /// <summary>
        /// Stays 1 during the baseline and trials so raw magnitudes are recorded. The third trial
        /// sets it from CalcMagnitude, so later readings are expressed in the units of
        /// Config.TrialWeight.
        /// </summary>
        private double scalingFactor;

        /// <summary>
        /// Shaft speed in RPM from the validator's trigger frequency; WithinRPMRange tests it.
        /// </summary>
        private int expectedRPM;
        private bool hasNoPhaseResult;
        /// <summary>
        /// Imbalance computed after the third trial. It is null before calibration and after the
        /// baseline or trial clear callbacks run.
        /// </summary>
        private Vector OriginalImbalance;

        /// <summary>
        /// Final imbalance set by verification and overwritten by the free run.
        /// </summary>
        private Vector FinalImbalanceVector;
        /// <summary>
        /// When true, DataReady publishes a realtime point for each analysed block; the baseline
        /// and trial runs switch it off.
        /// </summary>
        private bool shouldShowFinal;

        /// <summary>
        /// Registers the steps as the strobe analyser does: baseline, three trial-weight runs at 0,
        /// +120° and -120°, verification and free run. The trial steps carry their number in the
        /// description, since the step list finds a step by its description.
        /// </summary>
        public NoPhaseBalanceAnalyser(Action<Action> synchronousInvoker, IBalanceUIControl balanceUI, IBalanceConfig config, IWeightPlacement weightPlacement)
            : base(synchronousInvoker, balanceUI, config, weightPlacement)
        {
            messageWriter = new BalanceMessageWriter(balanceUI);
            scalingFactor = 1;
            var actions = new StepActions { analyser = this, placement = weightPlacement };
            // The angle is 2π/3 radians, that is 120°.
            var context = new CalibrationContext { calibration = new ThreePointCalibration(2.0 * Math.PI / TrialCount), actions = actions };

            // Removes any previously registered steps, so this analyser's six steps are the only
            // ones.
            StepController.Clear();
            StepController.Add(new BalancingStep(SynchronousInvoker)
            {
                Description = Resources.ButtonBaselineCalibration,
                InitialiseStep = actions.PromptWeightPlacement,
                RunStep = actions.StartCalibration,
                FinishedStep = actions.CaptureReference,
                ClearResult = actions.ResetWeightPlacement
            });

            // Trial i places its weight at i × 120°, giving 0°, 120° and 240°. The last equals
            // -120°, the angle ThreePointCalibration pairs with the third reading.
            for (int i = 0; i < TrialCount; i++)
            {
                var trial = new TrialContext { trialIndex = i, context = context };
                // Descriptions end in 1, 2 and 3; every trial shares the ClearCalibration
                // callback.
                StepController.Add(new BalancingStep(SynchronousInvoker)
                {
                    Description = Resources.ButtonWeightCalibration + " " + (i + 1),
                    InitialiseStep = trial.ApplyTrialWeight,
                    RunStep = trial.StartTrial,
                    FinishedStep = trial.RecordTrial,
                    ClearResult = actions.ClearCalibration
                });
            }

            StepController.Add(new BalancingStep(SynchronousInvoker)
            {
                Description = Resources.ButtonVerification,
                InitialiseStep = actions.EnableRealtime,
                RunStep = actions.BeginFinalCheck,
                FinishedStep = actions.EvaluateFinalImbalance,
                ClearResult = actions.ClearFinalImbalance
            });

            StepController.Add(new BalancingStep(SynchronousInvoker)
            {
                Description = Resources.ButtonFreeRun,
                InitialiseStep = actions.ResumeRealtime,
                RunStep = actions.ShowFinalImbalance,
                FinishedStep = actions.EvaluateFreeRun,
                ClearResult = actions.ClearFreeRun
            });
        }

        /// <summary>
        /// Checks that the period changes are all within a certain tolerance along a signal.
        /// </summary>
        /// <param name="trigger">the strobe signal to act on/</param>
        public static bool CheckRpmIsSteady(Signal1 trigger, float scale = 10)
        {
            // Crossing positions of the strobe signal, as sample indexes.
            var crossingPoints = new CrossingPointCalculator(SignalF.Convert(trigger).Data).CrossingPointsAbsolute();

            if (crossingPoints == null || crossingPoints.Length == 0) return false;
            
            var periods = new List<int>();
            // Each period spans two crossings (index i back to i−2), so n crossings give n−2
            // periods.
            for (var i = 2; i < crossingPoints.Length; i++)
            {
                periods.Add(crossingPoints[i] - crossingPoints[i - 2]);
            }
            // Fewer than four periods, which means fewer than six crossings, counts as unsteady.
            if (periods.Count < 4)
                return false;

            periods.Sort();

            var medianPeriod = periods[periods.Count / 2];
            // Consistency check: the signal length divided by the median period must match half
            // the crossing count within 3. Example: 10000 samples, a median of 1000 and 20
            // crossings give 10 against 10, which passes.
            if (medianPeriod == 0 || Math.Abs(trigger.Length/ medianPeriod - crossingPoints.Length / 2) > 3)
                return false;

            // The short and long periods are taken a few places in from each end of the sorted
            // list, so single outliers do not set the spread.
            var smallPeriod = periods[Math.Min(3, periods.Count / 3)];
            var largePeriod = periods[periods.Count - 3];

            // Equals 1/(small·ScaleX) − 1/(large·ScaleX), the spread between the highest and
            // lowest frequencies.
            var allowedVariation = Math.Abs((largePeriod - smallPeriod) / (largePeriod * smallPeriod * trigger.ScaleX));

            // Half the frequency resolution of a record of Length samples: 1/(2·Length·ScaleX).
            var limit = 1/ (trigger.ScaleX * 2 * trigger.Length);

            // The speed is steady when the frequency spread is under scale (default 10) times that
            // half resolution.
            return allowedVariation < scale * limit;
        }

        public static int GetBinOfInterest(SignalF magnitude)
        {
            // Number of bins spanning 10 units on the spectrum's x axis; the search starts this
            // far in, so the lowest bins cannot be chosen.
            var offset = (int)(10.0 / magnitude.ScaleX);
            var length = magnitude.Length;

            float max;

            // Resolves ILevels from the IoC container on every call and returns the index of the
            // largest magnitude; the out value is discarded.
            return
                Velbebex.SimpleIoC.Current.Resolve<NorleFen.Performance.ILevels>().MaxIndex(offset, length - offset,
                    magnitude.Data, out max);
        }

        public override void SetupDevice(Velbebex.Devices.IConverter converter)
        {
            NoPhaseInitialisation.SetupDevice(converter);
        }

        public double Analyse(SignalF vibration, SignalF strobe)
        {
            try
            {
                // The transform object is disposed at the end of each call.
                using (var fft = new BrivaVik.RDFTF(MinimumFFTSize))
                {
                    var windowVibration = Window.Create(WindowTypes.Rectangular);
                    windowVibration.Apply(strobe.Data);

                    var strobeFFT = fft.Forward(strobe);
                    windowVibration.Apply(vibration.Data);
                    var vibrationFFT = fft.Forward(vibration);

                    // Both spectra are reduced to magnitudes using the bin count that spans 100
                    // units of the x axis.
                    var magnitude = ZignalF.Magnitude(vibrationFFT, (int)(100.0 /vibrationFFT.ScaleX));
                    var magnitudeStrobe = ZignalF.Magnitude(strobeFFT, (int)(100.0 / strobeFFT.ScaleX));
                    // The bin is chosen on the strobe spectrum and the vibration magnitude is read
                    // at that same bin, so the reading is the vibration at the rotation frequency.
                    var peakBin = GetBinOfInterest(magnitudeStrobe);

                    var peakMagnitude = magnitude.Data[peakBin];
                    // FFTSignal keeps the vibration spectrum in decibels relative to that peak.
                    FFTSignal = BrivaVik.FFT.ToDecibel(magnitude, magnitude.Data[peakBin]);
                    return peakMagnitude;
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteException(TraceLevel.Warning, "Exception in NPBAnaly.Analyse", ex, true);
            }
            // Any failure returns -1, which DataReady rejects by requiring a non-negative
            // magnitude.
            return -1;
        }

        protected override void DataReady(SignalF vibration, SignalF vibration2, SignalF strobe)
        {
            // Cleared first, so no spectrum from an earlier block remains when this block is not
            // analysed.
            FFTSignal = null;
            bool isIEPE;

            var iepeCapableDeviceSeries = Controller.Converter as Velbebex.Devices.IDeviceSeriesSupportsIEPE;
            // A device counts as IEPE only when it exposes at least one IEPE channel index.
            isIEPE = iepeCapableDeviceSeries != null && iepeCapableDeviceSeries.IEPEChannelIndexes.Length > 0;

            var validator = new BalancingValidator(strobe, vibration, isIEPE);

            // this value is very approximate as it doesn't account for variable speed during block capture and might be inaccurate at 
            // very low speed. However it serves the purpose of moving the needle on the UI when the value is wrong 
            // and for user feedback for data where results fall between the 5 rpm steps.
            CurrentRPM = (int)(validator.ApproximateTriggerFrequency() * 60);
            // Unlike CurrentRPM, this value feeds the capture gate through WithinRPMRange.
            expectedRPM = (int)(validator.TriggerFrequency() * 60);

            VibrationSignalValid = validator.ValidateAccelerometer();
            strobe.Invalidate();

            BalancingVector realtimeVector = null;
            // Blocks with an invalid accelerometer signal or a strobe span under 4.15236096
            // x-units are not analysed, which also removes the realtime point below.
            if (VibrationSignalValid && strobe.RangeX.Length >= 4.15236096)
            {
                var magnitude = Analyse(vibration.Clone(), strobe.Clone());

                // A realtime point is produced only during verification and the free run, scaled
                // and converted like the stored results.
                if (shouldShowFinal)
                {
                    realtimeVector = new BalancingVector(BalancingVectorType.Realtime, ConvertToWeight(magnitude * scalingFactor), false, null);
                }

                // Readings are collected only while a step is running, the speed is in the window
                // and CheckRpmIsSteady passes.
                if (Running && WithinRPMRange && CheckRpmIsSteady(strobe))
                {
                    if (magnitude >= 0 && results.Count < Config.NumberOfCaptures)
                    {
                        results.Add(magnitude);

                        Console.Out.WriteLine("RPM: {0}, magnitude: {1}", expectedRPM, magnitude);
                        // Integer percentage: with NumberOfCaptures 8, three readings give 37.
                        PercentageComplete = results.Count*100/Config.NumberOfCaptures;
                        if (PercentageComplete >= 100)
                        {
                            // Running is cleared before averaging so no later block adds readings.
                            // The averager drops readings until all lie within 0.05 of the mean,
                            // the list is emptied for the next step, and FinishStep hands control
                            // back to the step list.
                            Running = false;
                            magnitudeResult =
                                NoPhaseResultAverager.CalculatePhaseAndMagnitudeStatistic(results, 0.05);
                            Tracer.WriteLine(TraceLevel.Info, StepController.CurrentStep.Description + " - " + magnitudeResult, true);
                            results.Clear();
                            StepController.FinishStep();
                        }

                    }
                }
            }
            // The realtime entry is replaced or removed on every block, so a point never outlives
            // the block that made it.
            if (realtimeVector != null)
            {
                CurrentPhasePoints[BalancingVectorType.Realtime] = realtimeVector;
            }
            else
            {
                CurrentPhasePoints.Remove(BalancingVectorType.Realtime);
            }
        }

        /// <summary>
        /// Before calibration the value is returned unchanged; afterwards it is divided by 20 times
        /// the original imbalance magnitude. Example: 2.0 with an original magnitude of 0.5 gives
        /// 2.0 / 10 = 0.2.
        /// </summary>
        private PhaselessVector ConvertToWeight(double corotatingWeight)
        {
            if (OriginalImbalance != null)
            {
                var corotatingWeightPolarNormalised = corotatingWeight / (OriginalImbalance.Magnitude * 4 * 5);
                return new PhaselessVector(corotatingWeightPolarNormalised);
            }
            return new PhaselessVector(corotatingWeight);
        }

        /// <summary>
        /// Callbacks for the baseline, verification and free-run steps, plus the clear callback
        /// shared by all trials; they read and write the analyser's private fields.
        /// </summary>
        private sealed class StepActions
        {
            public NoPhaseBalanceAnalyser analyser;
            public PropshaftBalancing.WeightPlacement.IWeightPlacement placement;
            public Action completion;

            internal void PromptWeightPlacement()
            {
                analyser.messageWriter.ShowSetupInstructions(analyser.WeightPlacement);
            }

            internal void StartCalibration()
            {
                // Scaling is reset to 1 so the baseline average is stored as a raw magnitude.
                analyser.scalingFactor = 1;
                analyser.shouldShowFinal = false;
                analyser.messageWriter.ShowBaseLineCalibration();
                analyser.PercentageComplete = 0;
                analyser.Running = true;
            }

            internal bool CaptureReference()
            {
                // Keeps the baseline average for CalcMagnitude after the third trial and always
                // returns true.
                analyser.firstImbalanceVibrationResult = analyser.magnitudeResult;
                return true;
            }

            internal void ResetWeightPlacement()
            {
                // Full reset used when the baseline is cleared: placement state, the result flag
                // and both imbalance vectors.
                analyser.WeightPlacement.Reset();
                analyser.hasNoPhaseResult = false;
                analyser.FinalImbalanceVector = analyser.OriginalImbalance = null;
            }

            internal void ClearCalibration()
            {
                analyser.CurrentPhasePoints.Remove(BalancingVectorType.OriginalImbalance);
                analyser.CurrentPhasePoints.Remove(BalancingVectorType.IdealCalibrationWeight);
                // Also drops the calibration vector that the third trial gave the placement.
                placement.SetCalibrationVector(null);
                analyser.hasNoPhaseResult = false;
                analyser.FinalImbalanceVector = analyser.OriginalImbalance = null;
            }

            internal void EnableRealtime()
            {
                analyser.shouldShowFinal = true;
            }

            internal void BeginFinalCheck()
            {
                // Turns the realtime display on, resets progress and starts capture; DataReady
                // finishes the step after NumberOfCaptures readings.
                analyser.shouldShowFinal = true;
                analyser.messageWriter.ShowAccelerateEngine();
                analyser.PercentageComplete = 0;
                analyser.Running = true;
            }

            internal bool EvaluateFinalImbalance()
            {
                analyser.hasNoPhaseResult = true;
                // Scaled by the factor from the third trial, so it is in trial-weight units.
                analyser.FinalImbalanceVector = new PhaselessVector(analyser.magnitudeResult * analyser.scalingFactor);
                var originalImbalanceMagnitude = analyser.FinalImbalanceVector.Magnitude;

                Tracer.WriteLine(TraceLevel.Info,
                    string.Format("Final Imbalance Found to be {0} ({1})", analyser.WeightPlacement.FormatWeight(analyser.FinalImbalanceVector.Magnitude), analyser.WeightPlacement.FormatImbalance(analyser.FinalImbalanceVector.Magnitude)), true);

                analyser.CurrentPhasePoints[BalancingVectorType.FinalImbalance] =
                    new BalancingVector(BalancingVectorType.FinalImbalance, analyser.ConvertToWeight(originalImbalanceMagnitude), false, null);

                // Returns true when IsFinalImbalanceTooLow accepts the scaled final magnitude, and
                // false, with a verification-failed message, otherwise.
                if (analyser.WeightPlacement.IsFinalImbalanceTooLow(originalImbalanceMagnitude))
                {
                    analyser.messageWriter.ShowBelowMinimumWeight(
                        analyser.WeightPlacement.FormatImbalance(originalImbalanceMagnitude),
                        analyser.WeightPlacement.FormatImbalanceNoScale(analyser.Config.InbalanceLowThresh));
                    Tracer.WriteLine(TraceLevel.Info, PropshaftBalancing.Properties.Resources.MessageBellowThreshold, true);
                    return true;
                }
                else
                {
                    Tracer.WriteLine(TraceLevel.Info, PropshaftBalancing.Properties.Resources.MessageAboveRequiredThreshold, true);
                    analyser.messageWriter.ShowVerificationFailed(analyser.WeightPlacement.FormatImbalance(originalImbalanceMagnitude));
                    return false;
                }
            }

            internal void ClearFinalImbalance()
            {
                analyser.CurrentPhasePoints.Remove(BalancingVectorType.FinalImbalance);
                analyser.hasNoPhaseResult = false;
                analyser.FinalImbalanceVector = null;
            }

            internal void ResumeRealtime()
            {
                analyser.shouldShowFinal = true;
            }

            internal void ShowFinalImbalance()
            {
                // Reads FinalImbalanceVector, so it needs the verification step to have set it.
                analyser.CurrentPhasePoints[BalancingVectorType.FinalImbalance] =
                    new BalancingVector(BalancingVectorType.FinalImbalance, analyser.ConvertToWeight(analyser.FinalImbalanceVector.Magnitude), false, null);
                analyser.shouldShowFinal = true;
                analyser.messageWriter.ShowAccelerateEngineOnly();
                analyser.PercentageComplete = 0;
                analyser.Running = true;
            }

            internal bool EvaluateFreeRun()
            {
                var freeRunMagnitude = analyser.magnitudeResult * analyser.scalingFactor;
                analyser.CurrentPhasePoints[BalancingVectorType.FreeRun] =
                    new BalancingVector(BalancingVectorType.FreeRun, analyser.ConvertToWeight(freeRunMagnitude), false, null);
                // Replaces the verification value, so PrintResult reports the free-run imbalance.
                analyser.FinalImbalanceVector = new PhaselessVector(freeRunMagnitude);
                // Uses OriginalImbalance from the third trial. A negative reduction means the
                // imbalance grew, and that is passed as the last argument. Example: original 3.0
                // and free run 3.5 give -0.5, shown as 0.5 with the flag set.
                var reduction = analyser.OriginalImbalance.Magnitude - freeRunMagnitude;
                Tracer.WriteLine(TraceLevel.Info, "Free Run Weight found to be " + freeRunMagnitude, true);
                Tracer.WriteLine(TraceLevel.Info, "Reduced by " + reduction, true);
                analyser.messageWriter.ShowFinalImbalance(
                    analyser.WeightPlacement.FormatImbalance(freeRunMagnitude),
                    analyser.WeightPlacement.FormatImbalance(Math.Abs(reduction)),
                    reduction < 0);
                return true;
            }

            internal void ClearFreeRun()
            {
                analyser.CurrentPhasePoints.Remove(BalancingVectorType.FreeRun);
            }
        }

        private sealed class CalibrationContext
        {
            public ThreePointCalibration calibration;
            public StepActions actions;
        }

        /// <summary>
        /// One instance per trial; trialIndex selects the weight angle and the slot in
        /// altUnitMagnitudes.
        /// </summary>
        private sealed class TrialContext
        {
            public int trialIndex;
            public CalibrationContext context;

            internal void ApplyTrialWeight()
            {
                var analyser = context.actions.analyser;
                analyser.WeightPlacement.SetTrialAngle(trialIndex * context.calibration.Angle);
                analyser.messageWriter.ShowCalibrationStop(analyser.WeightPlacement.GetTrialWeightText());
            }

            internal void StartTrial()
            {
                var analyser = context.actions.analyser;
                analyser.shouldShowFinal = false;
                analyser.scalingFactor = 1;
                // Applies the same angle as ApplyTrialWeight again before capture starts.
                analyser.WeightPlacement.SetTrialAngle(trialIndex * context.calibration.Angle);
                analyser.messageWriter.ShowWeightCalibration();
                analyser.PercentageComplete = 0;
                analyser.Running = true;
            }

            internal bool RecordTrial()
            {
                var analyser = context.actions.analyser;
                analyser.altUnitMagnitudes[trialIndex] = analyser.magnitudeResult;
                Tracer.WriteLine(TraceLevel.Info, string.Format("Trial {0}: {1}", trialIndex, analyser.magnitudeResult), true);

                // The removal text is read before RemoveTrial is called and kept for the prompts
                // below.
                var trialWeightText = analyser.WeightPlacement.GetRemoveTrialWeightText();
                analyser.WeightPlacement.RemoveTrial();

                // Only the last trial (index 2) has all four averages that the calibration needs.
                if (trialIndex == 2)
                {
                    try
                    {
                        // The baseline is passed first, then the trials at 0, +120° and -120°;
                        // scalingFactor is written through the out argument.
                        analyser.OriginalImbalance = context.calibration.CalcMagnitude(
                            analyser.firstImbalanceVibrationResult,
                            analyser.altUnitMagnitudes[0],
                            analyser.altUnitMagnitudes[1],
                            analyser.altUnitMagnitudes[2],
                            analyser.Config.TrialWeight,
                            out analyser.scalingFactor);

                        Tracer.WriteLine(TraceLevel.Info, "Imbalance vector Calculated = " + analyser.OriginalImbalance, true);
                        Tracer.WriteLine(TraceLevel.Info, $"Scaled factor calculated at {analyser.scalingFactor}", true);
                        // The placement receives the inverted imbalance, the correction to apply.
                        analyser.WeightPlacement.SetCalibrationVector(analyser.OriginalImbalance.Invert());
                        analyser.CurrentPhasePoints[BalancingVectorType.OriginalImbalance] = new BalancingVector(BalancingVectorType.OriginalImbalance, analyser.OriginalImbalance, true, analyser.WeightPlacement.FormatImbalance(analyser.OriginalImbalance.Magnitude));
                        analyser.CurrentPhasePoints[BalancingVectorType.IdealCalibrationWeight] = new BalancingVector(BalancingVectorType.IdealCalibrationWeight, analyser.OriginalImbalance.Invert(), true, analyser.WeightPlacement.FormatImbalance(analyser.OriginalImbalance.Magnitude));

                        // When IsFinalImbalanceTooHigh accepts the magnitude, a message is shown
                        // and the step returns false; the result flag is still set, so the result
                        // can be printed.
                        if (analyser.WeightPlacement.IsFinalImbalanceTooHigh(analyser.OriginalImbalance.Magnitude))
                        {
                            analyser.messageWriter.ShowInitialImbalance(
                                analyser.WeightPlacement.FormatImbalance(analyser.OriginalImbalance.Magnitude));
                            analyser.hasNoPhaseResult = true;
                            return false;
                        }
                        // When IsFinalImbalanceTooLow accepts it, a no-balance-required message is
                        // shown, and execution continues to the remove-weights prompt.
                        if (analyser.WeightPlacement.IsFinalImbalanceTooLow(analyser.OriginalImbalance.Magnitude))
                        {
                            analyser.messageWriter.ShowNoBalanceRequired(
                                analyser.WeightPlacement.FormatImbalance(analyser.OriginalImbalance.Magnitude),
                                analyser.WeightPlacement.FormatImbalanceNoScale(analyser.Config.InbalanceLowThresh),
                                trialWeightText,
                                analyser.WeightPlacement.WeightPlacementDescription);

                            analyser.hasNoPhaseResult = true;
                        }

                        analyser.messageWriter.ShowRemoveWeightsPrompt(trialWeightText, analyser.WeightPlacement.FormatImbalance(analyser.OriginalImbalance.Magnitude), analyser.WeightPlacement.WeightPlacementDescription);

                        analyser.hasNoPhaseResult = true;

                    }
                    catch (ArithmeticException)
                    {
                        // CalcMagnitude throws ArithmeticException when the baseline exceeds all
                        // three trials or no amplitude estimate survives its filters; the user is
                        // told and the step returns false.
                        analyser.messageWriter.ShowResourceMessageBox();
                        Trace.WriteLine("Imbalance vector Not Calculated - Suggest rerun ");
                        return false;
                    }

                }

                // Trials 1 and 2 always return true.
                return true;
            }
        }
    }
}
