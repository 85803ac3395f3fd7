/*
 * Defines the analysis exceptions and the processing steps for a captured cranking event. Each
 * step's Run reads the BatteryTestAnalyser, including the args and the results that earlier steps
 * exposed on it (Signals, CrankingTimes, InitialVoltage, ChargingVoltage, ExtraVoltages), and
 * keeps its own results in properties for later steps. SignalsInitialProcessor must come first: it
 * validates, orients, zeroes and filters the signals. CrankingTimesProcessor then finds the Start
 * and Stop times from which the resistance, crossing-point and extra-voltage steps cut their
 * windows. Several steps return quietly when an input they need is null, leaving their results
 * unset.
 */
using System;
using MelnoZa.Common;
using BrivaVik;
using BrivaVik.Filters;
using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using Velbebex.Common;
using BatteryTest.Analyser.ExtendedDrop;
using BatteryTest.Interfaces;

namespace BatteryTest.Analyser
{
	/// <summary>
	/// Thrown by SignalsInitialProcessor when the voltage and current together span less than 5
	/// along X.
	/// </summary>
	public class NotEnoughDataException : UserStopException
	{
	}

	/// <summary>
	/// Thrown by CrankingTimesProcessor when the current peak falls less than 0.5 before the end of
	/// the voltage slope signal.
	/// </summary>
	public class NoCrankingTimesException : UserException
	{
	}

	/// <summary>
	/// Thrown when the voltage spans less than 2 and the zeroed current spans less than 10, meaning
	/// both signals are nearly flat.
	/// </summary>
	public class CheckConnectionsException : UserStopException
	{
	}

	public class VoltageNullException : UserException
	{
	}

	public class CurrentNullException : UserException
	{
	}

	public class SignalsInitialProcessor : IProcessingStep
	{
		public SignalF BatteryCurrent
		{
			get;
			set;
		}

		public SignalF BatteryCurrentLLP
		{
			get;
			set;
		}

		public SignalF BatteryCurrentLP
		{
			get;
			set;
		}

		public SignalF BatteryVoltage
		{
			get;
			set;
		}

		public SignalF BatteryVoltageLP
		{
			get;
			set;
		}

		/// <summary>
		/// Produces five filtered or zeroed float signals. Voltage and current are kept raw,
		/// BatteryVoltageLP and BatteryCurrentLP use a cutoff of 100, and BatteryCurrentLLP uses a
		/// cutoff of 3. Every later step reads these properties.
		/// </summary>
		public void Run(BatteryTestAnalyser analyzer)
		{
			if (analyzer.Args.BatteryVoltage == null)
			{
				throw new VoltageNullException();
			}
			if (analyzer.Args.BatteryCurrent == null)
			{
				throw new CurrentNullException();
			}
			// Inverts the signal in place on the args object, so anything that later reads
			// analyzer.Args.BatteryVoltage sees the corrected polarity.
			if (analyzer.Args.BatteryVoltage.RangeY.Low < -5)
			{
				analyzer.Args.BatteryVoltage.Invert();
			}
			// Inverts current whose Y-range midpoint is below -40. For example, a range of -400 to
			// 0 has a midpoint of -200 and gets inverted.
			if ((analyzer.Args.BatteryCurrent.RangeY.Low + analyzer.Args.BatteryCurrent.RangeY.High) / 2 < -40)
			{
				analyzer.Args.BatteryCurrent.Invert();
			}
			// The conversion comes after the inversions so that the float copies carry the
			// corrected polarity.
			this.BatteryVoltage = SignalF.Convert(analyzer.Args.BatteryVoltage);
			this.BatteryCurrent = SignalF.Convert(analyzer.Args.BatteryCurrent);
			if (this.BatteryVoltage.RangeX.Union(this.BatteryCurrent.RangeX).Length < 5)
			{
				throw new NotEnoughDataException();
			}
			// Averages the current over X from 0 to 1 and subtracts that offset from every sample,
			// so the first second averages zero. For example, a resting reading of 2.5 shifts the
			// whole trace down by 2.5.
			SignalF firstSecond = new SignalF(this.BatteryCurrent, 0, 1);
			float bias = ArrayTools.Average(firstSecond.Data);
			for (int i = 0; i < this.BatteryCurrent.Data.Length; i++)
			{
				this.BatteryCurrent.Data[i] = this.BatteryCurrent.Data[i] - bias;
			}
			// Data was changed in place, and Invalidate is called before RangeY is read again on
			// the next line.
			this.BatteryCurrent.Invalidate();
			if (this.BatteryVoltage.RangeY.Length < 2 && this.BatteryCurrent.RangeY.Length < 10)
			{
				throw new CheckConnectionsException();
			}
			// Both filters take their sample rate from the args voltage signal's ScaleX, and the
			// current is filtered with that same rate.
			FilterF lowPass = FilterF.LowPass(100, 1 / analyzer.Args.BatteryVoltage.ScaleX);
			FilterF slowLowPass = FilterF.LowPass(3, 1 / analyzer.Args.BatteryVoltage.ScaleX);
			// The delay lines are reset between runs so that filter state from one signal does not
			// carry into the next.
			lowPass.ClearDelayLine(this.BatteryCurrent.Data[0]);
			slowLowPass.ClearDelayLine(this.BatteryCurrent.Data[0]);
			this.BatteryVoltageLP = lowPass.Run(this.BatteryVoltage);
			lowPass.ClearDelayLine(this.BatteryCurrent.Data[0]);
			slowLowPass.ClearDelayLine(this.BatteryCurrent.Data[0]);
			this.BatteryCurrentLP = lowPass.Run(this.BatteryCurrent);
			this.BatteryCurrentLLP = slowLowPass.Run(this.BatteryCurrent);
		}
	}

	public class CrankingTimesProcessor : IProcessingStep
	{
		public Time Start
		{
			get;
			set;
		}

		public Time Stop
		{
			get;
			set;
		}

		public void Run(BatteryTestAnalyser analyzer)
		{
			if (analyzer.Signals.BatteryVoltage == null || analyzer.Signals.BatteryCurrentLP == null)
			{
				return;
			}
			// Slope of the unfiltered voltage, searched below for the end of cranking.
			Signal voltageSlope = new DeriveFilter(0.006).Run(analyzer.Signals.BatteryVoltage);
			// Start is the X of the largest filtered current over the whole record, which is the
			// inrush peak.
			this.Start = new Time(TurningPoints.FindMaximum(analyzer.Signals.BatteryCurrentLP, analyzer.Signals.BatteryCurrentLP.RangeX.Low, analyzer.Signals.BatteryCurrentLP.RangeX.High).X);
			// At least 0.5 must remain after Start within the slope signal's X range. For example,
			// with the range ending at 4.2, a Start at 3.8 gives 4.3, which exceeds 4.2, so Start
			// is cleared and the step throws.
			if (this.Start.Value + 0.5 > voltageSlope.RangeX.High)
			{
				this.Start = null;
				throw new NoCrankingTimesException();
			}
			// Stop is the X of the steepest voltage rise from 0.1 after Start to the end of the
			// record.
			this.Stop = new Time(TurningPoints.FindMaximum(voltageSlope, this.Start.Value + 0.1, voltageSlope.RangeX.High).X);
		}
	}

	public class MotorResistanceProcessor : IValueStep, IStepReport, IProcessingStep, IResultStep
	{
		public MotorResistanceProcessor()
		{
			// Error stays true unless Run gets through to the end.
			this.Error = true;
		}

		public TestResult Result
		{
			get;
			private set;
		}

		public bool Error
		{
			get;
			private set;
		}

		public double Value
		{
			get;
			private set;
		}

		public string Description => Properties.Resources.CaptionResistance;

		public string StringValue => new EngineeringNumber(Convert.ToSingle(this.Value), EngineeringUnit.Ohms).ToString(2);

		public ResultSection Section => ResultSection.Motor;

		public void Run(BatteryTestAnalyser analyzer)
		{
			if (analyzer.Signals.BatteryVoltageLP == null || analyzer.Signals.BatteryCurrentLP == null || analyzer.CrankingTimes.Start == null)
			{
				return;
			}
			// Sample-by-sample division of the filtered voltage by the filtered current.
			SignalF resistance = analyzer.Signals.BatteryVoltageLP / analyzer.Signals.BatteryCurrentLP;
			// Takes the lowest ratio in the 0.2 after Start. Pass requires a value strictly
			// between 0.001 and 0.02, and Fail applies below 0.0005 or above 0.06. Anything else
			// is Warn: both 0.025 and 0.0008 warn, 0.07 fails, and exactly 0.001 warns.
			this.Value = SignalF.Range(resistance, analyzer.CrankingTimes.Start.Value, analyzer.CrankingTimes.Start.Value + 0.2).Low;
			if (this.Value > 0.001 && this.Value < 0.02)
			{
				this.Result = TestResult.Pass;
			}
			else if (this.Value < 0.0005 || this.Value > 0.06)
			{
				this.Result = TestResult.Fail;
			}
			else
			{
				this.Result = TestResult.Warn;
			}
			this.Error = false;
		}
	}

	public class CrossingPointProcessor : IProcessingStep
	{
		public double[] ChargingVoltageCrossings
		{
			get;
			set;
		}

		public Time FullyCharging
		{
			get;
			set;
		}

		public double[] InitialVoltageCrossings
		{
			get;
			set;
		}

		public void Run(BatteryTestAnalyser analyzer)
		{
			// Relies on InitialVoltage and ChargingVoltage having produced values without error.
			if (analyzer.CrankingTimes.Start == null || analyzer.Signals.BatteryVoltageLP == null || analyzer.InitialVoltage.Error || analyzer.ChargingVoltage.Error)
			{
				return;
			}
			if (analyzer.Signals.BatteryVoltageLP != null && analyzer.CrankingTimes.Start != null)
			{
				// Finds upward crossings of the initial-voltage level from Start to the end of the
				// record. Only the first crossing is kept, so the array ends up with at most one
				// element.
				this.InitialVoltageCrossings = Crossings.Find(analyzer.Signals.BatteryVoltageLP, new RangeD(analyzer.CrankingTimes.Start.Value, analyzer.Signals.BatteryVoltageLP.RangeX.High), analyzer.InitialVoltage.Value, CrossingTypes.Positive);
				if (this.InitialVoltageCrossings.Length > 1)
				{
					this.InitialVoltageCrossings = new double[]
					{
						this.InitialVoltageCrossings[0]
					};
				}
				this.ChargingVoltageCrossings = Crossings.Find(analyzer.Signals.BatteryVoltageLP, new RangeD(analyzer.CrankingTimes.Start.Value, analyzer.Signals.BatteryVoltageLP.RangeX.High), analyzer.ChargingVoltage.Value, CrossingTypes.Positive);
				if (this.ChargingVoltageCrossings.Length > 1)
				{
					this.ChargingVoltageCrossings = new double[]
					{
						this.ChargingVoltageCrossings[0]
					};
				}
			}
			// When the charging level is never crossed, FullyCharging is left unset.
			if (this.ChargingVoltageCrossings.Length > 0)
			{
				this.FullyCharging = new Time(this.ChargingVoltageCrossings[0]);
			}
		}
	}
}

namespace BatteryTest.Analyser.ExtendedDrop
{
	public class ExtraVoltagesProcessor : IProcessingStep
	{
		public SignalF[] ExtraVoltage
		{
			get;
			set;
		}

		public SignalF[] ExtraVoltageLP
		{
			get;
			set;
		}

		public SignalF BatteryVoltageDuringCrankingLP
		{
			get;
			set;
		}

		public SignalF BatteryCurrentDuringCrankingLP
		{
			get;
			set;
		}


		public SignalF StarterMotorPositiveDuringCranking
		{
			get;
			set;
		}

		public SignalF GroundPathVoltage
		{
			get;
			set;
		}

		/// <summary>
		/// Relies on the signals and the cranking Start and Stop having been set by the earlier
		/// steps. It reads them without null checks.
		/// </summary>
		public void Run(BatteryTestAnalyser analyzer)
		{
			FilterF Filter = FilterF.LowPass(100, 1 / analyzer.Args.BatteryVoltage.ScaleX);
			// All or nothing: a single null element discards every extra signal and replaces the
			// args array with an empty one too.
			this.ExtraVoltage = Array.Empty<SignalF>();
			if (analyzer.Args.ExtraVoltage != null)
			{
				bool NotExtraVoltageNull = true;
				for (int j = 0; j < analyzer.Args.ExtraVoltage.Length; j++)
				{
					if (analyzer.Args.ExtraVoltage[j] == null)
					{
						NotExtraVoltageNull = false;
						break;
					}
				}
				if (NotExtraVoltageNull)
				{
					this.ExtraVoltage = new SignalF[analyzer.Args.ExtraVoltage.Length];
				}
				else
				{
					this.ExtraVoltage = Array.Empty<SignalF>();
					analyzer.Args.ExtraVoltage = Array.Empty<Signal>();
				}
			}
			for (int i = 0; i < this.ExtraVoltage.Length; i++)
			{
				this.ExtraVoltage[i] = SignalF.Convert(analyzer.Args.ExtraVoltage[i]);
			}
			this.ExtraVoltageLP = new SignalF[this.ExtraVoltage.Length];
			for (int j = 0; j < this.ExtraVoltage.Length; j++)
			{
				if (this.ExtraVoltage[j] != null)
				{
					Filter.ClearDelayLine(this.ExtraVoltage[j].Data[0]);
					this.ExtraVoltageLP[j] = Filter.Run(this.ExtraVoltage[j]);
				}
			}
			// Only exactly two extra signals are used. The first is taken as the starter-motor
			// positive and the second as the ground path, and all four signals are then cut to the
			// Start..Stop window.
			if (this.ExtraVoltageLP.Length == 2 && this.ExtraVoltageLP[0] != null && this.ExtraVoltageLP[1] != null)
			{
				SignalF starterMotorPositive = this.ExtraVoltageLP[0];
				SignalF groundPath = this.ExtraVoltageLP[1];
				this.BatteryVoltageDuringCrankingLP = new SignalF(analyzer.Signals.BatteryVoltageLP, analyzer.CrankingTimes.Start.Value, analyzer.CrankingTimes.Stop.Value);
				this.BatteryCurrentDuringCrankingLP = new SignalF(analyzer.Signals.BatteryCurrentLP, analyzer.CrankingTimes.Start.Value, analyzer.CrankingTimes.Stop.Value);
				this.StarterMotorPositiveDuringCranking = new SignalF(starterMotorPositive, analyzer.CrankingTimes.Start.Value, analyzer.CrankingTimes.Stop.Value);
				this.GroundPathVoltage = new SignalF(groundPath, analyzer.CrankingTimes.Start.Value, analyzer.CrankingTimes.Stop.Value);
			}
		}
	}

	public class GroundPathMaxVoltageDropProcessor : IValueStep, IStepReport, IProcessingStep
	{

		public GroundPathMaxVoltageDropProcessor()
		{
			this.Error = true;
		}

		public bool Error
		{
			get;
			private set;
		}

		public string Description => Properties.Resources.StartTestVDropGndPath.Trim();

		public ResultSection Section => ResultSection.ExtendedDrop;

		public string StringValue => new EngineeringNumber(Convert.ToSingle(this.Value), EngineeringUnit.Volts).ToString(0);

		public double Value { get; private set; }

		/// <summary>
		/// The value is the highest ground-path voltage during cranking. It needs
		/// GroundPathVoltage, which is set only when there are exactly two extra signals.
		/// </summary>
		public void Run(BatteryTestAnalyser analyzer)
		{
			this.Value = analyzer.ExtraVoltages.GroundPathVoltage.RangeY.High;
			this.Error = false;
		}
	}
}
