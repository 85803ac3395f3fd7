/*
 * Public contract for a balance analyser: device controller, config, step controller, live signals
 * with their validity flags, run progress and printable results, plus change notification and
 * disposal. BaseBalanceAnalyser implements it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MelnoZa.Common.Capture;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Printing;
using PropshaftBalancing.WeightPlacement;
using BrivaVik.Signals;

namespace PropshaftBalancing.Analyser.Common
{
    public interface IBalanceAnalyser : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// BaseBalanceAnalyser's setter detaches and stops the previous controller before starting
        /// the new one.
        /// </summary>
        BaseDeviceController Controller { get; set; }

        bool HasPrintData { get; }

        bool PrintingSupported { get; }

        IBalancingPrintResult PrintResult { get; }

        IBalanceConfig Config { get; }

        StepController StepController { get; }

        bool Running { get; set; }

        int CurrentRPM { get; }

        int PercentageComplete { get; }

        bool StrobeSignalValid { get; }

        bool VibrationSignalValid { get; }

        Dictionary<BalancingVectorType, BalancingVector> CurrentPhasePoints { get; set; }

        List<WeightPlacementPoint> WeightPlacementPoints { get; set; }

        SignalF VibrationSignal { get; set; }

        SignalF StrobeSignal { get; set; }

        SignalF FFTSignal { get; set; }

        /// <summary>
        /// Get-only, but the returned list is mutable, and BaseBalanceAnalyser runs each action on
        /// every data batch.
        /// </summary>
        List<Action> RefreshMethods { get; }

        void SetupDevice(Velbebex.Devices.IConverter converter);

        void Reset();
    }
}
