/*
 * Reports the drop during cranking as the initial voltage minus the lowest voltage, formatted in
 * volts. It reads both steps from the analyser, so they must run first. If either is in error,
 * this step stays in error.
 */
using System;
using Velbebex.Common;
using BatteryTest.Interfaces;

namespace BatteryTest.Analyser.Battery
{
	public class VoltageDropProcessor : IValueStep, IStepReport, IProcessingStep
	{
		private bool _error;
		private double _value;



		public VoltageDropProcessor()
		{
			Error = true;
		}



		public bool Error
		{
			get => _error;
			private set => _error = value;
		}

		public string Description => Properties.Resources.CaptionVoltageDrop;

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
			// Reset on every Run so that a repeated run after a failed dependency keeps no earlier
			// success.
			Error = true;
			if (analyzer.InitialVoltage.Error || analyzer.LowestVoltage.Error)
				return;

			Value = analyzer.InitialVoltage.Value - analyzer.LowestVoltage.Value;

			Error = false;
		}
	}
}
