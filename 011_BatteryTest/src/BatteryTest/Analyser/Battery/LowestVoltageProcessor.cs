/*
 * Finds the lowest battery voltage from the low-pass voltage signal and grades it. With a crank
 * start, it takes the Y of TurningPoints.FindMinimum within 0.1 either side of that start. Without
 * one, it takes the lowest of 30 block averages over the trace. The value grades Fail below 7.0,
 * Warn from 7.0 up to 8.0, and Pass from 8.0 up.
 */
using System;
using System.Collections.Generic;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Measurements;
using BrivaVik.Signals;
using BrivaVik.Units;
using BatteryTest.Interfaces;

namespace BatteryTest.Analyser.Battery
{
	public class LowestVoltageProcessor : IValueStep, IStepReport, IProcessingStep, IResultStep
	{
		private bool _error;
		private double _value;
		private TestResult _result;



		public LowestVoltageProcessor()
		{
			// Stays in error until Run finishes, which also covers the case where the low-pass
			// signal is missing.
			Error = true;
		}



		public bool Error
		{
			get => _error;
			private set => _error = value;
		}

		public string Description => Properties.Resources.CaptionLowestVoltage;

        public double Value
		{
			get => _value;
			private set =>_value = value;
		}

		public string StringValue 
		{ 
			get => new EngineeringNumber(Convert.ToSingle(Value), EngineeringUnit.Volts).ToString(2);
        }

		public ResultSection Section => ResultSection.Battery;

		public TestResult Result
		{
			get => _result;
			private set => _result = value;
		}


		public void Run(BatteryTestAnalyser analyzer)
		{
            if (analyzer.Signals.BatteryVoltageLP == null)
                return;
            if (analyzer.CrankingTimes.Start == null)
            {
                // With no crank start, the trace is cut into 30 equal blocks and the lowest block
                // average is taken; leftover samples past 30 × blockLength are ignored. A trace shorter than
                // 30 samples gives blockLength = 0 and a 0/0 average.
                const int PARTS = 30;
                int i = 0;
                // With 3015 samples, 3015 / 30 = 100.5 floors to 100. The blocks then cover
                // indices 0 to 2999.
                int blockLength = (int)Math.Floor(analyzer.Signals.BatteryVoltageLP.Length / (double)PARTS);
                List<double> blockAverages = new List<double>(PARTS);

                for(int j = 0; j < PARTS; j++)
				{
					double sum = 0;

					for(int k = 0; k < blockLength; k++) {
						// i is never reset between blocks, so each block continues from where the
						// previous block stopped.
						sum += analyzer.Signals.BatteryVoltageLP.Data[i++];
					}

                    blockAverages.Add(sum / blockLength);
				}

                Value = ArrayTools.Min(blockAverages.ToArray());
            }
            else
                Value = TurningPoints.FindMinimum(analyzer.Signals.BatteryVoltageLP, analyzer.CrankingTimes.Start.Value - 0.1, analyzer.CrankingTimes.Start.Value + 0.1).Y;

            // Traced thresholds: 6.9 gives Fail, 7.5 gives Warn, and 8.0 gives Pass.
            Result = TestResult.Pass;
			if (Value < 7.0)
				Result = TestResult.Fail;
			else if (Value < 8.0)
				Result = TestResult.Warn;

			Error = false;
		}
	}
}
