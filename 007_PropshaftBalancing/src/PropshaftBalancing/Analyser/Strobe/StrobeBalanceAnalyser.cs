/*
 * Turns blocks of vibration and strobe samples into an imbalance vector and drives a stepped
 * balancing procedure with it. DataReady computes a raw vector per block, with phase from the
 * position of the maximum in the averaged windows and magnitude from their mean peak-to-peak, and
 * shows it phase-corrected. While a step is running and the RPM is in range, it collects vectors
 * until the configured count, averages them into AverageVector and finishes the step. Each step's
 * run callback resets progress and sets Running, and its finish callback reads AverageVector. The
 * trial step recalibrates WeightCalculator, whose transforms give later vectors their phase
 * correction and scale.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using Velbebex.Devices;
using NorleFen.Performance;
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Device;
using PropshaftBalancing.Printing;
using PropshaftBalancing.Properties;
using PropshaftBalancing.WeightPlacement;
using BrivaVik;
using BrivaVik.Filters;
using BrivaVik.Signals;

// ReSharper disable InconsistentNaming
namespace PropshaftBalancing.Analyser.Strobe
// ReSharper restore InconsistentNaming
{
    public class StrobeBalanceAnalyser : BaseBalanceAnalyser
    {
        #region Private Fields

        private const int StrobeSamplingFrequency = 25000;
        private const double VibrationCutOffFrequency = 50;
        /// <summary>
        /// Also the total number of samples trimmed from each prepared signal, half at each end.
        /// </summary>
        private const int VibrationSamplingFrequency = 25000;

        private bool printDataAvailable;
        /// <summary>
        /// Raw, untransformed vectors gathered during the current step; cleared once they have been
        /// averaged.
        /// </summary>
        private readonly List<Vector> captures = new List<Vector>();

        #endregion

        public StrobeBalanceAnalyser(Action<Action> synchronousInvoker, IBalanceUIControl balanceUI, IBalanceConfig config, IWeightPlacement weightPlacement) : base(synchronousInvoker, balanceUI, config, weightPlacement)
        {
            Display = new BalanceMessageWriter(balanceUI);
            // Seeds the calculator with the phase offset stored in the config, so vectors are
            // rotated by a previous calibration until this session recalibrates; the casts throw
            // InvalidCastException unless the config implements IStrobeBalanceConfig.
            WeightCalculator = new StrobeWeightCalculator((IStrobeBalanceConfig)config, ((IStrobeBalanceConfig)Config).LightPhaseOffset);
            StepController.Clear();
            // A CalibrateConfig gets one calibration step; any other config gets the four-step
            // balancing sequence.
            if (config is CalibrateConfig)
                SetupCalibrationSteps();
            else
                SetupNormalSteps();
        }

        #region Properties
        public bool PrintDataAvailable
        {
            get
            {
                return printDataAvailable;
            }
            protected set
            {
                printDataAvailable = value;
            }
        }

        public override bool HasPrintData
        {
            get
            {
                return PrintDataAvailable;
            }
        }
        public override bool PrintingSupported
        {
            get
            {
                return true;
            }
        }
        public override IBalancingPrintResult PrintResult
        {
            get
            {
                // Returns null until a finish callback has set PrintDataAvailable; the vectors are
                // phase-corrected and scaled, and Passed and NoBalanceRequired both apply the
                // low-threshold test, to the final and original magnitudes respectively.
                if (!HasPrintData)
                {
                    return null;
                }

                Vector transformedFinalImbalance = WeightCalculator.TransformScaled(FinalImbalance);
                Vector transformedOriginalImbalance = WeightCalculator.TransformScaled(OriginalImbalance);

                return new BalancingPrintResult
                {
                    OriginalImbalanceVector = transformedOriginalImbalance,
                    FinalImbalanceVector = transformedFinalImbalance,
                    InbalanceHighThresh = Config.InbalanceHighThresh,
                    WeightPlacementDescription = WeightPlacement.WeightPlacementDescription,
                    InbalanceLowThresh = Config.InbalanceLowThresh,
                    WeightPlacement = WeightPlacement,
                    Passed = WeightPlacement.IsFinalImbalanceTooLow(transformedFinalImbalance.Magnitude),
                    NoBalanceRequired = WeightPlacement.IsFinalImbalanceTooLow(transformedOriginalImbalance.Magnitude),
                };
            }
        }

        internal List<Vector> Captures
        {
            get
            {
                return captures;
            }
        }

        /// <summary>
        /// Written by DataReady when a step's captures reach the target count, and read by that
        /// step's finish callback.
        /// </summary>
        internal Vector AverageVector { get; set; }

        internal BalanceMessageWriter Display { get; set; }

        /// <summary>
        /// Angle returned by the weight placement when the trial weight is placed; consumed by the
        /// calibration in the finish callbacks.
        /// </summary>
        internal double TrialAngle { get; set; }

        internal StrobeWeightCalculator WeightCalculator { get; set; }

        /// <summary>
        /// Baseline average from the first normal step; the trial angle and the correction vector
        /// are both derived from it.
        /// </summary>
        internal Vector OriginalImbalance { get; set; }

        /// <summary>
        /// Verification-step average, compared with the free-run average in the last step and used
        /// for printing.
        /// </summary>
        internal Vector FinalImbalance { get; set; }
        #endregion

        #region IBaseBalancerAnalyser
        public override void SetupDevice(IConverter converter)
        {
            StrobeInitialisation.SetupDevice(converter);
        }
        #endregion

        #region
        internal Vector ComputeImbalance(SignalF vibration, SignalF strobe)
        {
            // IEPE is assumed only when the converter supports it and reports at least one IEPE
            // channel.
            var iepeDevice = Controller.Converter as IDeviceSeriesSupportsIEPE;
            bool isIepe = iepeDevice != null && iepeDevice.IEPEChannelIndexes.Length > 0;
            var validator = new BalancingValidator(strobe, vibration, isIepe);
            // The validation result is stored on the analyser before the early return, so it also
            // reflects blocks that produce no vector.
            VibrationSignalValid = validator.ValidateAccelerometer();

            if (!VibrationSignalValid)
            {
                return null;
            }

            SignalF filteredSignal, vibration2Hz;
            // Both signals are trimmed by the same amount, so sample indexes found on the trimmed
            // strobe also index the filtered vibration.
            PrepareSignals(vibration, strobe, out filteredSignal, out vibration2Hz);

            // Crossings of the trimmed strobe set the window boundaries; the vibration is only
            // used through those windows.
            var vibrationCrossingPoints = new CrossingPointCalculator(vibration2Hz.Data).CrossingPointsAbsolute();
            var triggerPointsOfInterest = ProcessingFunctions.FindTriggerPointsOfInterest(vibrationCrossingPoints);
            if (triggerPointsOfInterest == null || triggerPointsOfInterest.Length == 0)
            {
                return null;
            }

            List<SignalWindowExtractor> results = GetSelectedRuns(vibrationCrossingPoints, triggerPointsOfInterest, filteredSignal);
            if (results.Count == 0)
            {
                return null;
            }

            // GetRPM gives the reciprocal of the median window duration: with ScaleX 0.00004 and a
            // median window of 250 samples that is 1/(250 × 0.00004) = 100, and 60 × 100 gives
            // 6000, truncated to int. GetRPM also sorts results in place, which leaves the
            // averages below unchanged.
            CurrentRPM = (int) (60.0*GetRPM(vibration2Hz.ScaleX, results));

            FFTSignal = GetFFTSignal(results);
            // Phase comes from the averaged window, while magnitude comes from the mean
            // peak-to-peak of the runs rather than from that window.
            return CalculatePhaseAngle(FFTSignal, GetPeakY(results));
        }
        #endregion

        #region Overrides

        protected override void DataReady(SignalF vibration, SignalF vibration2, SignalF strobe)
        {
            // A null result means invalid vibration, no trigger points or no usable windows; the
            // live readout is then cleared.
            Vector result = ComputeImbalance(vibration, strobe);
            if (result == null)
            {
                #region Reset and or do nothing
                CurrentRPM = 0;
                FFTSignal = null;
                CurrentPhasePoints.Remove(BalancingVectorType.Realtime);
                return;
                #endregion
            }

            // The live point is phase-corrected but not scaled, while the capture list keeps the
            // raw vector.
            CurrentPhasePoints[BalancingVectorType.Realtime] = new BalancingVector(BalancingVectorType.Realtime, WeightCalculator.Transform(result), false, null);
            // Captures accumulate only after a run callback sets Running and only for blocks
            // within the RPM range; the count check keeps the list from growing past the target.
            if (Running && WithinRPMRange && Captures.Count < Config.NumberOfCaptures)
            {
                Captures.Add(result);
                // Integer percentage: with NumberOfCaptures 8, three captures give 300/8 = 37.
                PercentageComplete = Captures.Count*100/Config.NumberOfCaptures;
                if (PercentageComplete >= 100)
                {
                    // Cleared first so that later blocks are not captured until the next run
                    // callback sets it again.
                    Running = false;

                    // Tolerance 0.05 keeps phases within 0.05 × 2π, about 0.31 rad, of their
                    // circular mean; the averager sorts and prunes the list it is given, which is
                    // cleared right after.
                    AverageVector = StrobeResultAverager.CalculatePhaseAndMagnitudeStatistic(Captures, 0.05);
                    Tracer.WriteLine(TraceLevel.Info, StepController.CurrentStep.Description + " - " + AverageVector);
                    Captures.Clear();
                    // The step's finish callback reads AverageVector, so it must be set before
                    // this call.
                    StepController.FinishStep();
                }
            }
        }

        private static void PrepareSignals(SignalF vibration, SignalF strobe, out SignalF filteredSignal, out SignalF vibration2Hz)
        {
            // The cut-off is VibrationCutOffFrequency multiplied by the strobe's ScaleX, at the
            // fixed 25000 sampling rate.
            filteredSignal = FilterF.LowPass(VibrationCutOffFrequency*strobe.ScaleX, VibrationSamplingFrequency).Run(SignalF.Convert(vibration));

            // Strip Off Filter Noise
            filteredSignal = TrimEdges(filteredSignal, VibrationSamplingFrequency);
            // The strobe is trimmed the same way as the vibration but is not filtered.
            vibration2Hz = TrimEdges(SignalF.Convert(strobe), VibrationSamplingFrequency);
        }

        private static SignalF TrimEdges(SignalF filteredSignal, int headroom)
        {
            // Drops headroom samples in total, half from each end: 60000 samples with headroom
            // 25000 keep indexes 12500 to 47499, which is 35000 samples. The input must be longer
            // than headroom for anything to remain.
            SignalF transformedSignal = (SignalF) filteredSignal.CloneEmpty(filteredSignal.Data.Length - headroom);
            Array.Copy(filteredSignal.Data, headroom/2, transformedSignal.Data, 0, transformedSignal.Data.Length);
            transformedSignal.Invalidate();
            return transformedSignal;
        }

        private static List<SignalWindowExtractor> GetSelectedRuns(int[] crossingPoints, int[] triggerPointsOfInterest, SignalF unfiltered)
        {
            List<SignalWindowExtractor> result = new List<SignalWindowExtractor>();
            int maxSignalLength = crossingPoints[1] - crossingPoints[0];
            foreach (int triggerIndex in triggerPointsOfInterest)
            {
                // A window needs the crossings on both sides of the trigger, so a trigger at the
                // first or last crossing is skipped.
                if (triggerIndex - 1 < 0 || triggerIndex + 1 >= crossingPoints.Length)
                {
                    #region No data available to substract and or add a revolution
                    continue;

                    #endregion
                }
                int dataLengthOffsetSmallerSize = (crossingPoints[triggerIndex] - crossingPoints[triggerIndex - 1])/2;
                int dataLengthOffsetRevolutionSize = crossingPoints[triggerIndex + 1] - crossingPoints[triggerIndex - 1];
                maxSignalLength = Math.Min(maxSignalLength, dataLengthOffsetRevolutionSize);

                // The window starts half the preceding crossing interval before the trigger
                // crossing and is as long as the distance from the previous to the next crossing:
                // crossings 1000, 1100 and 1200 with trigger index 1 give start 1050 and length
                // 200.
                var run = new SignalWindowExtractor(crossingPoints[triggerIndex] - dataLengthOffsetSmallerSize, dataLengthOffsetRevolutionSize);
                // Runs whose extraction returns null are dropped.
                if (run.ExtractWindow(unfiltered, StrobeSamplingFrequency) != null)
                {
                    #region Valid FFT result
                    result.Add(run);
                    #endregion
                }
            }

            // Remove the last result, the last result will be a partial data point
            if (result.Count > 0)
            {
                result.RemoveAt(result.Count - 1);
            }
            return result;
        }

        private static double GetRPM(double xscale, List<SignalWindowExtractor> results)
        {
            results.Sort((a, b) => a.WindowLength.CompareTo(b.WindowLength));
            // Median window length; for an even count, Count/2 takes the upper of the two middle
            // entries. ComputeImbalance returns early on an empty list, so there is always at
            // least one entry.
            return (1.0/(results[results.Count/2].WindowLength*xscale));
        }

        private static SignalF GetFFTSignal(List<SignalWindowExtractor> results)
        {
            // Sum and average the run's FFTs
            SignalF result = new SignalF(StrobeSamplingFrequency);

            foreach (SignalWindowExtractor runResult in results)
            {
                // Each run's last window is added into the accumulator, and the sum is then
                // divided by the run count, which the caller keeps above zero.
                float[] runFFT = runResult.LastWindow();

                float[] destination = result.Data;
                Velbebex.SimpleIoC.Current.Resolve<IMaths>().Add(runFFT, destination);
            }
            Velbebex.SimpleIoC.Current.Resolve<IMaths>().DivideByConstant(result.Data, (float)results.Count);

            return result;
        }

        private static float GetPeakY(List<SignalWindowExtractor> results)
        {
            float totalY = 0;
            foreach (SignalWindowExtractor runResult in results)
            {
                totalY += runResult.PeakToPeak;
            }
            // Zero runs give 0 instead of dividing by zero.
            return results.Count > 0 ? totalY/results.Count : 0;
        }

        private Vector CalculatePhaseAngle(SignalF signalF, double r)
        {
            // The index of the largest sample is scaled to an angle in proportion to the signal
            // length: index 250 of 1000 gives 250 × 2π/1000 = π/2.
            double angleScale = ProcessingFunctions.PI2/signalF.Length;
            int maxIndex;
            ArrayTools.Max(signalF.Data, out maxIndex);
            double correctAngle = maxIndex*angleScale;

            if (!(Config is IStrobeBalanceConfig))
                throw new InvalidOperationException("Non strobe config used in Strobe Analyser");

            return Vector.PolarVector(ProcessingFunctions.CheckAngle(correctAngle), r);
        }

        #endregion

        #region Calibration
        private void SetupCalibrationSteps()
        {
            StepController.Add(new BalancingStep(SynchronousInvoker)
            {
                Description = Resources.ButtonWeightCalibration,
                InitialiseStep = InitialiseCalibrationRunStep,
                RunStep = DoCalibrationRunStep,
                FinishedStep = FinishCalibrationRunStep
            });
        }

        private void InitialiseCalibrationRunStep()
        {
            // Calibration places the trial weight at angle 0; the angle the placement returns is
            // what the calibration later uses.
            TrialAngle = WeightPlacement.SetTrialAngle(0);
            Display.ShowCalibrationStop(WeightPlacement.GetTrialWeightText());
        }

        private void DoCalibrationRunStep()
        {
            Display.ShowWeightCalibration();
            PercentageComplete = 0;
            // Setting Running is what lets DataReady start collecting for this step, with progress
            // restarted from 0.
            Running = true;
        }

        private bool FinishCalibrationRunStep()
        {
            // A zero baseline makes the trial vector equal to the averaged capture, so the offset
            // and scale come from that capture alone; the calculator stores the new offset in the
            // config before the config is marked complete.
            WeightCalculator.CalculatePhaseOffsetAndScaledFactor(Vector.PolarVector(0, 0), AverageVector, TrialAngle);
            ((CalibrateConfig)Config).Complete();
            return true;
        }
        #endregion

        #region Normal Run

        private void SetupNormalSteps()
        {
            StepController.Add(new BalancingStep(SynchronousInvoker)
            {
                Description = Resources.ButtonBaselineCalibration,
                InitialiseStep = InitialiseOriginalFreeRunStep,
                RunStep = DoOriginalFreeRunStep,
                FinishedStep = FinishOriginalFreeRunStep,
                ClearResult = CleanOriginalFreeRun
            });

            StepController.Add(new BalancingStep(SynchronousInvoker)
            {
                Description = Resources.ButtonWeightCalibration,
                InitialiseStep = InitialiseTrialStep,
                RunStep = DoTestStep,
                FinishedStep = FinishTrialStep,
                ClearResult = CleanTrialRun
            });

            StepController.Add(new BalancingStep(SynchronousInvoker)
            {
                Description = Resources.ButtonVerification,
                RunStep = DoFreeStep,
                FinishedStep = FinishFreeStep,
                ClearResult = ClearFreeStep
            });

            StepController.Add(new BalancingStep(SynchronousInvoker)
            {
                Description = Resources.ButtonFreeRun,
                RunStep = DoFinalFreeRunStep,
                FinishedStep = FinishFreeRunStep,
                ClearResult = ClearFinalFreeStep
            });
        }

        private void InitialiseOriginalFreeRunStep()
        {
            Display.ShowSetupInstructions(WeightPlacement);
        }

        private void DoOriginalFreeRunStep()
        {
            Display.ShowBaseLineCalibration();
            PercentageComplete = 0;
            Running = true;
        }

        private bool FinishOriginalFreeRunStep()
        {
            OriginalImbalance = AverageVector;
            // The baseline point is phase-corrected only, because the scale is set later by the
            // trial step.
            CurrentPhasePoints[BalancingVectorType.OriginalImbalance] = new BalancingVector(BalancingVectorType.OriginalImbalance, WeightCalculator.Transform(OriginalImbalance), false, null);
            return true;
        }

        private void CleanOriginalFreeRun()
        {
            // Clearing the baseline also resets the weight placement and withdraws print data.
            PrintDataAvailable = false;
            WeightPlacement.Reset();
            CurrentPhasePoints.Remove(BalancingVectorType.OriginalImbalance);
        }

        private void InitialiseTrialStep()
        {
            // The trial weight angle is chosen from the phase of the transformed baseline, using
            // the offset loaded from the config.
            TrialAngle = WeightPlacement.SetTrialAngle(WeightCalculator.TransformScaled(OriginalImbalance).Phase);
            Display.ShowCalibrationStop(WeightPlacement.GetTrialWeightText());
        }

        private void DoTestStep()
        {
            Display.ShowWeightCalibration();
            PercentageComplete = 0;
            Running = true;
        }

        private bool FinishTrialStep()
        {
            // Recalibrates from the difference between the trial-weight average and the baseline,
            // so every transform after this line uses the new offset and scale.
            WeightCalculator.CalculatePhaseOffsetAndScaledFactor(OriginalImbalance, AverageVector, TrialAngle);

            // The correction is the inverted baseline, expressed in the newly calibrated, scaled
            // units.
            Vector correctionVector = WeightCalculator.TransformScaled(OriginalImbalance.Invert());
            Tracer.WriteLine(TraceLevel.Info, "Imbalance vector Calculated = " + correctionVector);

            // Read before RemoveTrial, so the text still describes the trial weight that is being
            // removed.
            string weightPlacementText = WeightPlacement.GetRemoveTrialWeightText();

            WeightPlacement.RemoveTrial();
            this.WeightPlacement.SetCalibrationVector(correctionVector);

            // The baseline point is replaced with its calibrated, scaled form, and the ideal
            // weight point is the correction itself; both are labelled with the formatted
            // magnitude.
            CurrentPhasePoints[BalancingVectorType.OriginalImbalance] = new BalancingVector(BalancingVectorType.OriginalImbalance, correctionVector.Invert(), true, this.WeightPlacement.FormatImbalance(correctionVector.Magnitude));
            CurrentPhasePoints[BalancingVectorType.IdealCalibrationWeight] = new BalancingVector(BalancingVectorType.IdealCalibrationWeight, correctionVector, true, this.WeightPlacement.FormatImbalance(correctionVector.Magnitude));

            // Above the high threshold, the step shows the imbalance, enables printing and returns
            // false. Below the low threshold, a message is shown, but the step still continues to
            // the remove-weights prompt and returns true.
            if (WeightPlacement.IsFinalImbalanceTooHigh(correctionVector.Magnitude))
            {
                Display.ShowInitialImbalance(this.WeightPlacement.FormatImbalance(correctionVector.Magnitude));
                PrintDataAvailable = true;
                return false;
            }

            if (WeightPlacement.IsFinalImbalanceTooLow(correctionVector.Magnitude))
            {
                Display.ShowNoBalanceRequired(this.WeightPlacement.FormatImbalance(correctionVector.Magnitude), this.WeightPlacement.FormatImbalanceNoScale(this.Config.InbalanceLowThresh), weightPlacementText, WeightPlacement.WeightPlacementDescription);
            }

            Display.ShowRemoveWeightsPrompt(weightPlacementText, WeightPlacement.FormatImbalance(correctionVector.Magnitude), WeightPlacement.WeightPlacementDescription);

            return true;
        }

        private void CleanTrialRun()
        {
            PrintDataAvailable = false;
            CurrentPhasePoints.Remove(BalancingVectorType.TrialVector);
            CurrentPhasePoints.Remove(BalancingVectorType.TrialVectorPlusBaseline);
            CurrentPhasePoints.Remove(BalancingVectorType.IdealCalibrationWeight);
        }

        private void DoFreeStep()
        {
            Display.ShowAccelerateEngine();
            PercentageComplete = 0;
            Running = true;
        }

        private bool FinishFreeStep()
        {
            // Stored before the threshold test, so both outcomes keep the verification average for
            // printing and for the final free run.
            FinalImbalance = AverageVector;

            CurrentPhasePoints[BalancingVectorType.FinalImbalance] = new BalancingVector(BalancingVectorType.FinalImbalance, WeightCalculator.Transform(AverageVector), false, null);

            double finalMag = WeightCalculator.TransformScaled(AverageVector).Magnitude;
            Tracer.WriteLine(TraceLevel.Info, "Final Offset Found to be " + AverageVector + ". Weight " + finalMag);
            // Below the low threshold, verification passes and printing is enabled; otherwise
            // false is returned without enabling printing.
            if (WeightPlacement.IsFinalImbalanceTooLow(finalMag))
            {
                #region Below Threshold
                Display.ShowBelowMinimumWeight(this.WeightPlacement.FormatImbalance(finalMag), this.WeightPlacement.FormatImbalanceNoScale(this.Config.InbalanceLowThresh));

                Tracer.WriteLine(TraceLevel.Info, Resources.MessageBellowThreshold);
                PrintDataAvailable = true;
                return true;
                #endregion
            }

            Tracer.WriteLine(TraceLevel.Info, Resources.MessageAboveRequiredThreshold);
            Display.ShowVerificationFailed(this.WeightPlacement.FormatImbalance(finalMag));
            return false;
        }

        private void ClearFreeStep()
        {
            PrintDataAvailable = false;
            CurrentPhasePoints.Remove(BalancingVectorType.FinalImbalance);
        }

        private void DoFinalFreeRunStep()
        {
            Display.ShowAccelerateEngineOnly();
            PercentageComplete = 0;
            Running = true;
        }

        private bool FinishFreeRunStep()
        {
            // Here preDataPoint is this step's free-run average and postDataPoint is the
            // verification average. res is the verification magnitude minus the free-run
            // magnitude, so verification 2 and free run 3 give res −1, shown as 1 with the flag
            // set.
            Vector preDataPoint = WeightCalculator.TransformScaled(AverageVector);
            Vector postDataPoint = WeightCalculator.TransformScaled(FinalImbalance);
            double res = postDataPoint.Magnitude - preDataPoint.Magnitude;
            Tracer.WriteLine(TraceLevel.Info, "Free Run Weight found to be " + preDataPoint);
            Tracer.WriteLine(TraceLevel.Info, "Reduced by " + res);

            CurrentPhasePoints[BalancingVectorType.FreeRun] = new BalancingVector(BalancingVectorType.FreeRun, WeightCalculator.Transform(AverageVector), false, null);
            Display.ShowFinalImbalance(this.WeightPlacement.FormatImbalance(postDataPoint.Magnitude), this.WeightPlacement.FormatImbalance(Math.Abs(res)), (res < 0));
            return true;
        }

        private void ClearFinalFreeStep()
        {
            CurrentPhasePoints.Remove(BalancingVectorType.FreeRun);
        }
        #endregion
    }
}
