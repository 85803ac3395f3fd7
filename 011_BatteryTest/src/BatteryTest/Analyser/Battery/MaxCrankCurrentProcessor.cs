/*
 * Reports the peak cranking current as the high end of the low-pass current signal's Y range,
 * formatted in amps to three digits. Below 50 fails. Strictly between 300 and 1000 passes.
 * Anything else warns.
 */
using System;
using Velbebex.Common;
using BrivaVik.Signals;
using BatteryTest.Interfaces;

namespace BatteryTest.Analyser.Battery
{
	public class MaxCrankCurrentProcessor : IValueStep, IStepReport, IProcessingStep, IResultStep
	{
		private TestResult _result;
		private bool _error;
		private double _value;



		public MaxCrankCurrentProcessor()
		{
			Error = true;
		}



		public TestResult Result
		{
			get => _result;
			private set => _result = value;
		}

		public bool Error
		{
			get => _error;
			private set => _error = value;
		}

        public string Description => Properties.Resources.CaptionMaxCurrent;

		public double Value
		{
			get => _value;
			private set => _value = value;
		}

		public string StringValue
		{
			get {
				EngineeringNumber num = new EngineeringNumber(Convert.ToSingle(Value), EngineeringUnit.Amps);
				return num.ToString(3);
			}
		}

		public ResultSection Section {
			get { return ResultSection.Battery; }
		}

		public void Run(BatteryTestAnalyser analyzer)
		{
			// Returning here leaves Error true and Result at its default, Pass, because Pass is
			// the enum's first member.
			if (analyzer.Signals.BatteryCurrentLP == null)
				return;

			Value = analyzer.Signals.BatteryCurrentLP.RangeY.High;

			// The pass band excludes both ends: 300 and 1000 each give Warn, and 49.9 gives Fail.
			if (Value < 50)
				Result = TestResult.Fail;
			else if (Value > 300 && Value < 1000)
				Result = TestResult.Pass;
			else
				Result = TestResult.Warn;

			Error = false;
		}
	}
}
