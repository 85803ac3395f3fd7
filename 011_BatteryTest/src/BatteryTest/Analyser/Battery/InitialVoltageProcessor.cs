/*
 * Computes the battery's resting voltage before cranking and reports it as a value formatted in
 * volts. When a crank start is known, Run averages the BatteryVoltage signal from its start to
 * 0.05 before the crank start. Otherwise it averages the data of a SignalF built from the whole
 * signal with arguments 0 and 1. Error is cleared only when Run reaches its end.
 */
using System;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Signals;
using BrivaVik.Units;
using BatteryTest.Interfaces;

namespace BatteryTest.Analyser.Battery
{
	public class InitialVoltageProcessor : IValueStep, IStepReport, IProcessingStep
	{
		private bool _error;
		private double _value;



		public InitialVoltageProcessor()
		{
			// Starts in error, so a Run that returns early on a missing signal leaves the step
			// marked as failed for its dependants.
			Error = true;
		}



		public bool Error 
		{ 
			get => _error; 
			private set => _error = value;  
		}

        public string Description => Properties.Resources.CaptionInitialVoltage;

        public double Value
		{
			get => _value;
            private set => _value = value;
        }

		public string StringValue 
		{ 
			get => new EngineeringNumber(Convert.ToSingle(Value), EngineeringUnit.Volts).ToString(2);
        }

        public ResultSection Section => ResultSection.Battery;



        public void Run(BatteryTestAnalyser analyzer)
		{
            if (analyzer.Signals.BatteryVoltage == null)
                return;

			// The averaging window ends 0.05 before the crank start and is clamped at 0. A start
			// of 0.03 gives an end of 0, and a start of 1.20 gives 1.15.
			if (analyzer.CrankingTimes.Start == null)
            {
                var signal = new SignalF(analyzer.Signals.BatteryVoltage, 0, 1);
                Value = ArrayTools.Average(signal.Data);
            }
            else
                Value = Signal.Average(analyzer.Signals.BatteryVoltage, analyzer.Signals.BatteryVoltage.RangeX.Low, Math.Max((analyzer.CrankingTimes.Start.Value - 0.05), 0));

            Error = false;
		}
	}
}
