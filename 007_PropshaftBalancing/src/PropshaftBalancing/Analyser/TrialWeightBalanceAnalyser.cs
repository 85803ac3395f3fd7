/*
 * Balance analyser with no printing and no device or data handling: SetupDevice and DataReady do
 * nothing, and PrintResult is null. It takes the same constructor arguments as BaseBalanceAnalyser
 * and passes them straight through.
 */
using Velbebex.Devices;
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Printing;
using PropshaftBalancing.WeightPlacement;
using BrivaVik.Signals;
using System;

namespace PropshaftBalancing.Analyser
{
    public class TrialWeightBalanceAnalyser : BaseBalanceAnalyser
    {
        public TrialWeightBalanceAnalyser(Action<Action> synchronousInvoker, IBalanceUIControl balanceUI, IBalanceConfig config, IWeightPlacement weightPlacement) : base(synchronousInvoker, balanceUI, config, weightPlacement)
        {
        }

        public override bool HasPrintData => false;

        public override bool PrintingSupported => false;

        public override IBalancingPrintResult PrintResult => null;

        public override void SetupDevice(IConverter converter)
        {
        }

        protected override void DataReady(SignalF vibration, SignalF vibration2, SignalF strobe)
        {
        }
    }
}
