/*
 * Turns a cranking-voltage capture, and optionally a pressure-sensor capture on a second channel,
 * into per-cylinder compression figures. Analyze runs one long pipeline that writes every
 * intermediate signal and range into the CompressionTestResult it is given, and later steps read
 * what earlier ones wrote: FilterResult must run before FilteredSignal is used, and the cranking
 * range must be set before ValidEventsRange is narrowed. The helpers decimate and low-pass filter
 * the channels, find troughs and clean up their spacing, detect a repeating pattern in the event
 * data, and compute a sensor-volume compensation ratio. Several failure cases stop the run by
 * throwing, and any fields already written stay in place.
 */
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Linq;
using Velbebex.Common;
using TorleLia.BrivaVik.Core.Signals;
using BrivaVik;
using BrivaVik.Filters;
using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using CylinderCompression.Properties;
using Time = BrivaVik.Units.Time;
using Voltage = BrivaVik.Units.Voltage;

namespace CylinderCompression.Analyser
{
	/// <summary>
	/// Holds only static methods and no fields, so all state passes through the arguments and
	/// result objects.
	/// </summary>
	public class CompressionTestAnalyser
	{
		/// <summary>
		/// Throws when channel A is missing, the cylinder count is outside 2 to 12, the filtered
		/// peak stays under 5 V, fewer than 12 turning points are found, RPM exceeds 500, less than
		/// one engine cycle of events remains, or the pressure sensor is requested without channel
		/// B.
		/// </summary>
		public static void Analyze(CompressionTestArguments arguments, ref CompressionTestResult result)
		{
			// CheckInputSignal can invert arguments.ChannelA in place, so the caller's signal is
			// changed and the copy made next already carries the inversion.
			CheckInputSignal(arguments);

			Tracer.WriteLine(TraceLevel.Info, "Analyze: Creating result.", true);

			// Not necessary to keep all data for all operations
			// 0.25 means that roughly we keep about a quarter of a second
			result.ChannelA = arguments.ChannelA.CloneWithGarbageCollection();	// This trims it to make it smaller in memory, as not much is left in the buffer after this
			if (arguments.ChannelB!=null)
			{
				result.ChannelB = arguments.ChannelB.CloneWithGarbageCollection();	// This trims it to make it smaller in memory, as not much is left in the buffer after this
			}
			
			// Both channels are trimmed with the same argument, so they are cut alike before the
			// pressure step reads channel B.
			result.ChannelA.TruncateLeft(0.25);
			if (result.ChannelB != null)
				result.ChannelB.TruncateLeft(0.25);

			Tracer.WriteLine(TraceLevel.Info, "Analyze: inputSignal==InputSignal.BatteryVoltage.", true);

			// A sample interval under 0.1 ms triggers decimation; for example, an interval of 1e-5
			// s gives a factor of 10 and leaves a 1e-4 s interval.
			const double defaultDecimateIfScaleBelowThis = 1.0/10000;

			// Reduce the frequency
			DecimateIfScaleBelow(result, defaultDecimateIfScaleBelowThis);

			// Low pass cut off depends on the number of cylinders
			double lowPassCutOffFrequency = arguments.CylinderCount * 1.5;

			// The main cut-off scales with the cylinder count, e.g. 4 cylinders give 6 Hz, while
			// the less filtered copy uses 50 Hz and the battery-drain copy uses 1 Hz.
			FilterResult(result, lowPassCutOffFrequency, 50.0, 1.0);

			// Give an error if the voltage is too low
			Tracer.WriteLine(TraceLevel.Info, "Analyze: Checking voltage.", true);
			// RangeY.High is the highest filtered value, so this rejects a capture that never
			// reaches 5 V anywhere, not only during cranking.
			if (result.FilteredSignal.RangeY.High < 5.0)
			{
				Tracer.WriteLine(TraceLevel.Info, String.Format("Warning:{0}", "Analyze: Voltage is too low!"), true);
                throw new ArgumentOutOfRangeException("result", "Voltage too low");
			}
			Tracer.WriteLine(TraceLevel.Info, "Analyze: Voltage OK.", true);

			// The deepest point of the filtered voltage; its time bounds the idle window and can
			// become the start of cranking.
			var minimums = TurningPoints.FindMinimum(result.FilteredSignal);

			var msg = string.Format("Analyze: Minimum voltage is {0} at {1}.", new Voltage(minimums.Y), new Time(minimums.X));
			Tracer.WriteLine(TraceLevel.Info, msg, true);

			Tracer.WriteLine(TraceLevel.Info, "Analyze: Calculating rate of change.", true);
			// dV/dt
			const double derivCutOff = 0.1;
			var derivFilter = new DeriveFilter(derivCutOff);
			// resultDvDt is the rate of change of the filtered voltage; its minimum marks the
			// steepest fall and its maxima the sharpest rises used to find the end of cranking.
			SignalF resultDvDt = derivFilter.Run(result.FilteredSignal);
			var dvdtMinima = TurningPoints.FindMinimum(resultDvDt);
			msg = string.Format("Analyze: Minimum rate of change {0}/s at {1}.", new Voltage(dvdtMinima.Y), new Time(dvdtMinima.X));
			Tracer.WriteLine(TraceLevel.Info, msg, true);

			var dvdtMaximum = TurningPoints.FindMaximum(resultDvDt);
			msg = string.Format("Analyze: Maximum rate of change {0}/s at {1}.", new Voltage(dvdtMaximum.Y), new Time(dvdtMaximum.X));
			Tracer.WriteLine(TraceLevel.Info, msg, true);
			var dvdtMaxima = TurningPoints.FindMaxima(resultDvDt, 4);
			// Sorting by Y descending makes the end-of-cranking loop meet the largest rises first.
			Array.Sort(dvdtMaxima, PointD.Comparisons.ByYDescending);
			msg = String.Format("Analyze: Other significant maxima of rate of change are {0}.", ArrayTools.ToString(dvdtMaxima));
			Tracer.WriteLine(TraceLevel.Info, msg, true);

			// Make the assumption that there was an initial quiet period, and the signal builds up after the crank starts
			var startOfCrank = result.FilteredSignal.RangeX.Low;
			double idleBatteryVoltage, noise;
			
			// If the minimum lies more than 0.1 s after the start, idle is averaged from the start
			// to 0.1 s before the minimum, e.g. start 0 and minimum at 1.3 s give the window 0 to
			// 1.2 s; otherwise only the first 0.1 s is used. noise is the Length of the signal's
			// Range over the same window.
			if (minimums.X > result.FilteredSignal.RangeX.Low + 0.1)
			{
				var r = new RangeD(result.FilteredSignal.RangeX.Low, minimums.X - 0.1);
				idleBatteryVoltage = result.FilteredSignal.Average(r);
				noise = result.FilteredSignal.Range(r).Length;
			}
			else
			{
				var r = new RangeD(startOfCrank, startOfCrank + 0.1);
				idleBatteryVoltage = result.FilteredSignal.Average(r);
				noise = result.FilteredSignal.Range(r).Length;
			}

			msg = String.Format("Analyze: Calculation idle voltage to {0}, noise {1}.", new Voltage(idleBatteryVoltage), new Voltage(noise));
			Tracer.WriteLine(TraceLevel.Info, msg, true);

			// Cranking is taken as the voltage sitting at least 0.6 V under idle, e.g. an idle of
			// 12.6 V gives a threshold of 12.0 V.
			double crankingThresholdVoltage = idleBatteryVoltage - 0.6;
			msg = String.Format("Analyze: Setting cranking threshold to {0}.", new Voltage(crankingThresholdVoltage));
			Tracer.WriteLine(TraceLevel.Info, msg, true);

            // These defaults, the whole filtered span, stand when no stretch falls below the
            // threshold.
            double endOfCrank = result.FilteredSignal.RangeX.High;
			// This matches the band of values from negative infinity to crankingThresholdVoltage
			var belowThreshold = new RangeD(double.NegativeInfinity, crankingThresholdVoltage);
            // Find the biggest block of signal that stays below the cranking threshold voltage
			RangeD[] crankingRanges = RangeFinder.InRange(result.FilteredSignal, belowThreshold);
            // After the sort the longest below-threshold stretch is first and supplies the
            // cranking range.
            Array.Sort(crankingRanges, RangeD.Comparisons.ByLengthDescending);
            if (crankingRanges.Length > 0)
			{
				// First element is longest in range
				startOfCrank = crankingRanges[0].Low;
                endOfCrank = crankingRanges[0].High;

				Tracer.WriteLine(TraceLevel.Info, "Analyze: Finding start of cranking.", true);
                // When the stretch starts within 0.5 s of the steepest fall, the start is snapped
                // to that fall, or to the global minimum if it lies within 0.1 s after it; e.g. a
                // fall at 1.00 s and a minimum at 1.05 s give 1.05 s, while a minimum at 1.20 s
                // gives 1.00 s.
                if (Math.Abs(startOfCrank - dvdtMinima.X)<0.5)
                {
                    startOfCrank=new RangeD(dvdtMinima.X, dvdtMinima.X + 0.1).Includes(minimums.X) ? minimums.X : dvdtMinima.X;
                }

				Tracer.WriteLine(TraceLevel.Info, "Analyze: Finding end of cranking.", true);
                // Maxima within 0.5 s after the start are skipped, and the first one past that
                // always ends the loop: a rise above 6 V/s, or one within 0.5 s of the signal end
                // or where the voltage is already above the threshold, sets the end there; any
                // other keeps the end of the stretch.
                foreach (PointD dvdtMax in dvdtMaxima)
                {
                    if (dvdtMax.X<startOfCrank + 0.5)
                        continue;

                    if (dvdtMax.Y > 6)
                    {
                        endOfCrank = dvdtMax.X;
                        break;
                    }
                    else if (result.FilteredSignal.RangeX.High - dvdtMax.X < 0.5 ||
                            result.FilteredSignal.GetValue(dvdtMax.X) > crankingThresholdVoltage)
                    {
                        // Point is within half a second of the end, or the voltage is above the cranking threshold
                        endOfCrank = dvdtMax.X;
                        break;
                    }
                    else
                    {
                        break;
                    }
               }

				var msg2b = String.Format("Analyze: Cranking stopped at {0}.", new Time(endOfCrank));
				Tracer.WriteLine(TraceLevel.Info, msg2b, true);
			}

            result.CrankingRange = new RangeD(startOfCrank, endOfCrank);
			msg = String.Format("Analyze: Cranking is done for {0} between {1} and {2}.", new Time(result.CrankingRange.Length), new Time(result.CrankingRange.Low), new Time(result.CrankingRange.High));
			Tracer.WriteLine(TraceLevel.Info, msg, true);

			// ValidEventsRange starts as the cranking range; FindValidEventsRange then sets both
			// of its ends from the start of cranking and the last trough before the end.
			result.ValidEventsRange = result.CrankingRange.Clone();
			FindValidEventsRange(result, startOfCrank, endOfCrank);

			#region Slow battery voltage
			Tracer.WriteLine(TraceLevel.Info, "Analyze: Creating truncated signal.", true);
			result.TruncatedSignal = result.FilteredSignal.Clone();
			// TruncatedSignal is the filtered voltage cut to the valid events range and is the
			// input for the 1 Hz low-pass below.
			result.TruncatedSignal.Truncate(result.ValidEventsRange);

			// The purpose of this signal, is to calculate the dVdt of a hypothetical noiseless DC line
			var batteryFilter = FilterFD.LowPass(1, (1 / result.TruncatedSignal.ScaleX));    // Work out the sample frequency, and set the filter below that
			// When a filter is returned, SlowBatteryDrop from FilterResult is replaced by this
			// version over the truncated span; otherwise the earlier full-length one stays.
			if (batteryFilter != null)
			{
				batteryFilter.ClearDelayLine(result.TruncatedSignal.Data[0]);
				result.SlowBatteryDrop = batteryFilter.Run(result.TruncatedSignal);
			}

			// The slow-DC adjustment of the lower bound only runs when the slow signal covers the
			// whole valid events range.
			if (result.SlowBatteryDrop.RangeX.Includes(result.ValidEventsRange))
			{
				// Calculate the maximum point, this is when the battery recharge starts to kick in
				Tracer.WriteLine(TraceLevel.Info, "Analyze: Calculating maximum of slow DC", true);
				var maximums = TurningPoints.FindMaximum(result.SlowBatteryDrop, result.ValidEventsRange.Low, result.ValidEventsRange.High);
				var maximumTime = maximums.X;
				Tracer.WriteLine(TraceLevel.Info, "Analyze: DC maximum is at {0}", StaticUnits.Time.ToString(maximumTime), true);

				// Calculate the rate of change of the battery recharge
				Tracer.WriteLine(TraceLevel.Info, "Analyze: Calculating rate of change of slow DC.", true);
				var slowDvdt = derivFilter.Run(result.SlowBatteryDrop);
				result.SlowDVdt = slowDvdt;
				// lessThanZeroRange is the part of the cranking range where the slow derivative
				// has data; the overall, before-peak and after-peak averages are all taken inside
				// it, split at the slow maximum.
				var lessThanZeroRange = result.CrankingRange.Intersection(slowDvdt.RangeX);
				var averageDvDt = slowDvdt.Average(lessThanZeroRange);
				msg = string.Format("Analyze: Average change of slow DC is {0}/s.", new Voltage(averageDvDt));
				Tracer.WriteLine(TraceLevel.Info, msg, true);
				var averageBeforePeak = slowDvdt.Average(new RangeD(lessThanZeroRange.Low, maximumTime));
				Tracer.WriteLine(TraceLevel.Info, String.Format("Analyze: Average change of slow DC before maximum is {0}/s.", new Voltage(averageBeforePeak)), true);
				var averageAfterPeak = slowDvdt.Average(new RangeD(maximumTime, lessThanZeroRange.High));
				Tracer.WriteLine(TraceLevel.Info, String.Format("Analyze: Average change of slow DC after maximum is {0}/s.", new Voltage(averageAfterPeak)), true);

				// If there is an increase of more than 1V/s before the maximum, then the measurement has probably been affected
				if ((averageBeforePeak >= 1) && averageDvDt<=0 && maximumTime < result.SlowBatteryDrop.RangeX.High && (result.SlowBatteryDrop.RangeX.High - maximumTime > 0.1))    
				{
					// Reached when the slow DC rose at 1 V/s or more before its peak, had no
					// positive average over the whole range, and peaked more than 0.1 s before its
					// end. The stretch below 1 V/s that contains the peak sets Low: its start if
					// later than the current Low, else the peak time; e.g. Low 0.5 s and stretch
					// 0.8 to 3 s give 0.8 s. If no stretch contains the peak, Low is unchanged.
					var slowRanges = RangeFinder.InRange(result.SlowDVdt, new RangeD(double.NegativeInfinity, 1));
					if (slowRanges.Length > 0)
					{
						for (int n = 0; n < slowRanges.Length; n++)
						{
							if (slowRanges[n].Includes(maximumTime))
							{
								result.ValidEventsRange.Low = slowRanges[n].Low > result.ValidEventsRange.Low ? slowRanges[n].Low : maximumTime;
								break;
							}
						}
					}
					else
					{
						result.ValidEventsRange.Low = maximumTime;	// let's just use the maximum
					}
				}
				else 
				{
					// Otherwise Low moves to the start of the longest stretch where the slow
					// derivative is below 1 V/s, but only when that start is after the start of
					// cranking.
					var slowBand = new RangeD(double.NegativeInfinity, 1);
					var slowRanges = RangeFinder.InRange(result.SlowDVdt, slowBand);
					// Set the lower bound to the start of the longest range
					if (slowRanges.Length > 0)
					{
						Array.Sort(slowRanges, RangeD.Comparisons.ByLengthDescending);
						if (slowRanges[0].Low > startOfCrank)
							result.ValidEventsRange.Low = slowRanges[0].Low;
					}
				}
			}
			msg = string.Format("Analyze: ValidEventsRange set to {0} - {1}", StaticUnits.Time.ToString(result.ValidEventsRange.Low), StaticUnits.Time.ToString(result.ValidEventsRange.High));
			Tracer.WriteLine(TraceLevel.Info, msg, true);
			#endregion

			#region Compression signal
			Tracer.WriteLine(TraceLevel.Info, "Analyze: Creating compression signal.", true);
			// The compression signal exists only where the filtered signal, the slow drop and the
			// valid events range overlap; subtracting the slow drop removes the slow sag and
			// leaves the faster ripple.
			var compressionRange = result.FilteredSignal.RangeX.Intersection(result.SlowBatteryDrop.RangeX).Intersection(result.ValidEventsRange);
			result.CompressionSignal = result.FilteredSignal.Clone();
			result.CompressionSignal.Truncate(compressionRange);
			result.CompressionSignal.Subtract(result.SlowBatteryDrop);
			msg = String.Format("Analyze: Compression signal is {0}", result.CompressionSignal);
			Tracer.WriteLine(TraceLevel.Info, msg, true);
			#endregion

			#region Turning points
			Tracer.WriteLine(TraceLevel.Info, "Analyze: Filter to peaks.", true);
			// The second argument shrinks as the cut-off grows, e.g. 0.1 / 6 Hz for 4 cylinders.
			var valleySignal = Velbebex.Automotive.SharedFunctions.FilterAcRippleToPeaks(result.CompressionSignal, 0.1 / lowPassCutOffFrequency);
			valleySignal.Truncate(result.ValidEventsRange);


			// Every maximum of the peak signal is stored below as a Minimum-type point, valued
			// from the compression signal after it is inverted.
			PointD[] valleys = TurningPoints.FindMaxima(valleySignal, 0.0);
			Tracer.WriteLine(TraceLevel.Info, String.Format("Analyze: Found {0} peaks from {1} to {2}.", valleys.Length, new Time(valleys[0].X), new Time(valleys[valleys.Length - 1].X)), true);
			// From here on CompressionSignal stays inverted, and both the values in list and
			// FilterEventTimes read it that way.
			result.CompressionSignal.Invert();
			var list = new List<TurningPoint>();
			for (int n = 0; n < valleys.Length; n++)
			{
				double timeOfMin = valleys[n].X;
				TurningPoint e = new TurningPoint(timeOfMin, result.CompressionSignal.GetValue(timeOfMin), TurningPointType.Minimum);
				list.Add(e);
			}
			msg = String.Format("Analyze: Found {0} turning points from {1} to {2}.", list.Count, new Time(list[0].X), new Time(list[list.Count - 1].X));
			Tracer.WriteLine(TraceLevel.Info, msg, true);

			#region Filter
			// Before we do zero crossing, filter out local spikes that confuse it
			FilterEventTimes(list, result.CompressionSignal);
			#endregion
			// FilterEventTimes replaces the contents of list with alternating points, each Maximum
			// before its Minimum, so it must run before the times are taken; Times then holds only
			// the Minimum times.
			result.Times = FilterTurningPoints(list.ToArray());

			Tracer.WriteLine(TraceLevel.Info, String.Format("Analyze: Found {0} times.", result.Times.Length), true);

			result.TurningPoints = list.ToArray();

			Tracer.WriteLine(TraceLevel.Info, "Analyze: Calc RPM.", true);
			// Each difference is one event interval. RPM is 120 divided by the mean interval and
			// the cylinder count, e.g. 4 cylinders and 0.15 s give 200 rpm; above 500 the run
			// stops.
			var cylDiffs = ArrayTools.Diff(result.Times);     // Calculates a diff array of time value
			result.AverageCylinderTime = cylDiffs.Average();
			result.Rpm = 120.0 / result.AverageCylinderTime / arguments.CylinderCount;
			if (result.Rpm > 500)
                throw new RPMTooHighException();

			msg = String.Format("Analyze: RPM={0:0}", result.Rpm);
			Tracer.WriteLine(TraceLevel.Info, msg, true);

			#region Calculate cylinder event data
			msg = String.Format("Analyze: Creating event data for {0} times.", result.Times.Length);
			Tracer.WriteLine(TraceLevel.Info, msg, true);
			// The first and last times are left out, so event n uses Times[n + 1]; cycleCount uses
			// integer division, e.g. 22 times and 4 cylinders give 20 events and 5 cycles.
			var eventData = new CylinderEvent[result.Times.Length - 2];
			int cycleCount = result.CycleCount = eventData.Length / arguments.CylinderCount;
			msg = String.Format("Analyze: Event data will cover {0} engine cycles.", cycleCount);
			Tracer.WriteLine(TraceLevel.Info, msg, true);

			if (cycleCount < 1)
				throw new InvalidOperationException("Not enough data.");

			for (int n = 0; n < eventData.Length; n++)
			{
				int timeIndex = n + 1;
				eventData[n].Time = new Time(result.Times[timeIndex]);
				// list holds pairs, so list[2 * timeIndex] is the Maximum before the Minimum at
				// Times[timeIndex], which sits at list[2 * timeIndex + 1]; the window extends 10
				// ms past both. A negative Minimum-minus-Maximum difference is used directly;
				// otherwise the peak-to-peak of the 50 Hz signal over that window is used.
				var peakStart = list[2 * timeIndex].X - 0.01;
				var peakEnd = list[2 * timeIndex + 1].X + 0.01;
				var pairDifference = list[2 * timeIndex + 1].Y - list[2 * timeIndex].Y;
				if (pairDifference < 0)
				{
					eventData[n].VoltageDiff = new Voltage(pairDifference);
				}
				else
				{
					var cloneRange = result.SlightlyLessFiltered.Clone();
					cloneRange.Truncate(peakStart, peakEnd);
					eventData[n].VoltageDiff = new Voltage(cloneRange.RangeY.High - cloneRange.RangeY.Low);// Using less filtered data over the peak range
				}
				Tracer.WriteLine(TraceLevel.Info, String.Format("Analyze: eventData[{0}].Time = {1} eventData[{0}].VoltageDiff = {2} ({3},{4})",n,
					eventData[n].Time,
					eventData[n].VoltageDiff,
					new Time(result.TurningPoints[2 * timeIndex - 1].X), 
					new Time(result.TurningPoints[2 * timeIndex].X)),
					true);
			}
			// Returns the lag in events at which the event differences repeat, or 0 when no
			// pattern qualifies.
			result.IndicatedCylinderCount = GetIndicatedCylinderCount(eventData);
			msg = String.Format("Analyze: Indicated cylinder count is {0}", result.IndicatedCylinderCount);
			Tracer.WriteLine(TraceLevel.Info, msg, true);
			#endregion
			#endregion

			Tracer.WriteLine(TraceLevel.Info, "Analyze: Separating cylinders.", true);
			// Without the pressure sensor refTime stays at time 0, so PressureEventIndex is only
			// set if an event lies within 0.05 s of 0.
			var refTime = new PointD(0,0);
			if (arguments.UsePressureSensor)
			{
				Tracer.WriteLine(TraceLevel.Info, "Analyze: Using pressure sensor.", true);

				if (result.ChannelB == null)
				{
					Tracer.WriteLine(TraceLevel.Info, "Error:Analyze: Signal on channel B is null.", true);
					throw new ArgumentNullException("result", "No pressure sensor signal");
				}
				const double pressureSensorLowPassFilterCutOff = 100.0;
				// The pressure filter takes its sampling rate from channel A's interval.
				var lowPassFilterPressureSensor = FilterFD.LowPass(pressureSensorLowPassFilterCutOff, 1 / result.ChannelA.ScaleX);
				if (lowPassFilterPressureSensor != null)
				{
					result.PressureSignal = SignalF.Convert(result.ChannelB);
					lowPassFilterPressureSensor.ClearDelayLine(result.PressureSignal.Data[0]);
					result.PressureSignal = lowPassFilterPressureSensor.Run(result.PressureSignal);
				}
				// Rescale from voltage to pressure
				if (ReferenceEquals(result.PressureSignal.UnitY, StaticUnits.Voltage))
				{
					Tracer.WriteLine(TraceLevel.Info, "Analyze: Rescaling pressure signal.", true);
					// The values are multiplied by a fixed factor and relabelled as pressure only
					// when UnitY is the very StaticUnits.Voltage instance.
					result.PressureSignal.Scale(689475.729);
					result.PressureSignal.UnitY = StaticUnits.Pressure;
				}
				// The reference time is the highest pressure between 40% and 90% of the capture,
				// e.g. 2 s to 4.5 s for a 5 s capture.
				refTime = TurningPoints.FindMaximum(result.PressureSignal,
					result.PressureSignal.RangeX.Low + result.PressureSignal.RangeX.Length * 0.4,
					result.PressureSignal.RangeX.Low + result.PressureSignal.RangeX.Length * 0.9);
			}

			result.Cylinder = new CylinderResult[arguments.CylinderCount];
			for (int n = 0; n < arguments.CylinderCount; n++)
				result.Cylinder[n].Events = new CylinderEvent[cycleCount];
			// Events are dealt out in turn: event m * CylinderCount + n goes to cylinder n in
			// cycle m, and events past the last whole cycle are dropped. The last event within
			// 0.05 s of the reference time decides PressureEventIndex.
			for (int m = 0; m < cycleCount; m++)
			{
				for (int n = 0; n < arguments.CylinderCount; n++)
				{
					CylinderEvent newEvent = eventData[m * arguments.CylinderCount + n];
					if (Math.Abs(newEvent.Time.Value - refTime.X) < 0.05)
					{
						result.PressureEventIndex = n;
					}
					result.Cylinder[n].Events[m] = newEvent;
				}
			}
			if (result.PressureEventIndex < 0)
			{
				Tracer.WriteLine(TraceLevel.Warning, "Could not detect WPS cylinder", true);
			}

			Tracer.WriteLine(TraceLevel.Info, "Analyze: Calculating average for each cylinder", true);
			var absoluteCylinderValue = new double[arguments.CylinderCount];
			var tempCylinderRel = new double[cycleCount];
			// Each cylinder's value is 0.6 times the mean plus 0.4 times the median of its
			// VoltageDiff over all cycles; the scratch array is fully overwritten for each
			// cylinder.
			for (int cylinderEventNumber = 0; cylinderEventNumber < arguments.CylinderCount; cylinderEventNumber++)
			{
				for (int engineCycleCounter = 0; engineCycleCounter < tempCylinderRel.Length; engineCycleCounter++)
					tempCylinderRel[engineCycleCounter] = result.Cylinder[cylinderEventNumber].Events[engineCycleCounter].VoltageDiff.Value;
				var tempMedian = ArrayTools.Median(tempCylinderRel);
				var tempMean = tempCylinderRel.Average();
				// Weighted mean of mean and median
				absoluteCylinderValue[cylinderEventNumber] = 0.6 * tempMean + 0.4 * tempMedian;
			}
			// Sort to weight against idle misses, otherwise the values will change as the idle misses cause other values
			// to get higher
			var absHi = ArrayTools.Sort<double>(absoluteCylinderValue, CompareSorter);
			// The normalising average starts at index 1, leaving out the single largest value,
			// with (int)(Length * 0.7) as the other argument, e.g. 2 for 4 cylinders.
			var absLargestButAFew = ArrayTools.Average(absHi, 1, (int)(absHi.Length * 0.7));
			ArrayTools.MultiplyI(absoluteCylinderValue, 1.0 / absLargestButAFew);
			result.RelativeCylinderValues = new double[arguments.CylinderCount];
			for (int n = 0; n < arguments.CylinderCount; n++)
			{
				// Dividing by that average puts typical cylinders near 1; the clamp keeps each
				// value between 0.01 and 1.
				result.RelativeCylinderValues[n] = Math.Max(0.01, Math.Min(absoluteCylinderValue[n], 1.0));	// Make sure it's BELOW 1!
			}
			if (arguments.UsePressureSensor)
			{
				var absoluteSignal = SignalF.Convert(result.PressureSignal); //Creates a copy, sort of. Required so we don't destroy the original that may be needed later
				// Only the second half of the pressure capture is kept, and its highest value
				// becomes the peak pressure.
				absoluteSignal.Truncate(absoluteSignal.RangeX.Low + absoluteSignal.RangeX.Length * 0.5, absoluteSignal.RangeX.High);
				absoluteSignal.Invalidate();
				var maxPressureinSignal = absoluteSignal.RangeY.High;
				if (arguments.CompensateForSensor)
				{
					// Reads displacement, compression ratio and sensor volume from
					// result.Arguments, not from the arguments parameter.
					var ratio = CompressionTestAnalyser.GetCompensationRatio(result.Arguments.CylinderDisplacement, result.Arguments.CompressionRatio, result.Arguments.SensorVolume);
					if (result.PressureEventIndex >= 0)
					{
						// The sensor cylinder's relative value is raised by the ratio and a
						// further 5%, capped at 1, while the measured peak is raised by the ratio
						// alone.
						result.RelativeCylinderValues[result.PressureEventIndex] = Math.Min(1, result.RelativeCylinderValues[result.PressureEventIndex] * (ratio * 1.05));
					}
					maxPressureinSignal *= ratio;
				}

				// The divider maps the sensor cylinder's relative value to the peak pressure, e.g.
				// peak 1,000,000 and relative 0.8 give 1,250,000, so a cylinder at 0.9 gets
				// 1,125,000; with no sensor cylinder the peak itself is the divider.
				var divider = maxPressureinSignal / (result.PressureEventIndex>=0 ? result.RelativeCylinderValues[result.PressureEventIndex] : 1);
				result.AbsoluteCylinderValues = new double[arguments.CylinderCount];
				for (int n = 0; n < arguments.CylinderCount; n++)
				{
					result.AbsoluteCylinderValues[n] = result.RelativeCylinderValues[n] * divider;
				}
				Tracer.WriteLine(TraceLevel.Info, "Analyze: result.AbsoluteCylinderValue = {0}", ArrayTools.ToString(result.AbsoluteCylinderValues), true);
				// Corrects every second cylinder by the fudge factor
				if (arguments.FudgeFactor != 1.0f)
				{
					// Starts at index 1 when the first value is larger than the second, else at 0,
					// and scales every second value from there; e.g. [10, 8, 10, 8] scales indices
					// 1 and 3. Two values always exist because the cylinder count is checked to be
					// at least 2.
					for (int n = result.AbsoluteCylinderValues[0] > result.AbsoluteCylinderValues[1] ? 1 : 0; n < result.AbsoluteCylinderValues.Length; n += 2)
					{
						result.AbsoluteCylinderValues[n] *= arguments.FudgeFactor;
					}
				}
			}
			Tracer.WriteLine(TraceLevel.Info, "Analyze: Done.", true);
		}

		/// <summary>
		/// engCDCV is displacement divided by (ratio - 1), and the result is how much the sensor
		/// volume enlarges it; e.g. displacement 500, ratio 10 and sensor volume 5 give 55.56 and
		/// then 1.09.
		/// </summary>
		public static double GetCompensationRatio(double cylDisplacement, double compRatio, double sensorVol)
		{
			var engCDCV = cylDisplacement / (compRatio - 1.0);  //Equation to calculate effective cylinder displacement TDC volume
			return (engCDCV + sensorVol) / engCDCV;
		}

		/// <summary>
		/// Pulls both ends 0.05 s inward, e.g. a start of 1.00 s and a last trough at 3.81 s give
		/// 1.05 s to 3.76 s.
		/// </summary>
		static void FindValidEventsRange(CompressionTestResult result, double startOfCrank, double endOfCrank)
		{
			double min, max;
			FindValidRange(result, startOfCrank, endOfCrank, out min, out max);
			result.ValidEventsRange.Low = min + 0.05;
			result.ValidEventsRange.High = max - 0.05;
		}

		/// <summary>
		/// min is the start of cranking unchanged; max is the last trough of the filtered signal in
		/// the final 0.5 s of cranking, or the end of cranking when that window has none.
		/// </summary>
		static void FindValidRange(CompressionTestResult result, double startOfCrank, double endOfCrank, out double min, out double max)
		{
			min = startOfCrank;
			Tracer.WriteLine(TraceLevel.Info, "Analyze: First trough is at {0}", StaticUnits.Time.ToString(min), true);
			var minimas = TurningPoints.FindMinima(result.FilteredSignal, endOfCrank - 0.5, endOfCrank);
			max = endOfCrank;
			if (minimas.Length > 0)
			{
				max = minimas[minimas.Length - 1].X;
			}
			Tracer.WriteLine(TraceLevel.Info, "Analyze: Last trough is at {0}", StaticUnits.Time.ToString(max), true);
		}

		/// <summary>
		/// Checks the input signals and the cylinder count
		/// </summary>
		/// <param name="arguments"></param>
		private static void CheckInputSignal(CompressionTestArguments arguments)
		{
			if (arguments.ChannelA == null)
				throw new ArgumentNullException("ChannelA");
			if (arguments.ChannelA.Data == null)
				throw new ArgumentNullException("Data");
			// The inversion acts on the caller's own ChannelA, and only when its RangeY exists.
			if (arguments.ChannelA.RangeY != null)
			{
				// Invert the signal if it has been captured upside down
				if (arguments.ChannelA.RangeY.Low < -7.0)
					arguments.ChannelA.Invert();
			}
			// Problems with channel B are only traced here; a missing channel B stops the run
			// later only if the pressure sensor is used.
			if (arguments.ChannelB == null)
				Tracer.WriteLine(TraceLevel.Info, "Warning:Analyze: ChannelB is null", true);
			else if (arguments.ChannelB.Data == null)
				Tracer.WriteLine(TraceLevel.Info, "Error:Analyze: ChannelB.Data is null", true);
			// The lower bound of 2 is what lets the fudge-factor loop in Analyze read the first
			// two values.
			if (arguments.CylinderCount < 2 || arguments.CylinderCount > 12)
				throw new ArgumentOutOfRangeException("arguments.CylinderCount");
		}

		/// <summary>
		/// Low pass filters the raw signal data into the filtered, slightly less filtered and slow battery drop signals
		/// </summary>
		/// <param name="result"></param>
		/// <param name="lowPassCutOff"></param>
		/// <param name="slightlyLessCutOff"></param>
		/// <param name="batteryDrainCutOff"></param>
		private static void FilterResult(CompressionTestResult result, double lowPassCutOff, double slightlyLessCutOff, double batteryDrainCutOff)
		{
			Tracer.WriteLine(TraceLevel.Info, "Analyze: Low pass filtering voltage.", true);

			// One sampling rate from channel A serves both raw-signal filters; the battery filter
			// uses the filtered signal's own interval.
			double samplingFrequency = 1 / result.ChannelA.ScaleX;
			var lowPassFilter = FilterFD.LowPass(lowPassCutOff, samplingFrequency);
			if (lowPassFilter != null)
			{
				result.FilteredSignal = SignalF.Convert(result.ChannelA);
				// The delay line is seeded with a first sample value before Run.
				lowPassFilter.ClearDelayLine(result.FilteredSignal.Data[0]);
				result.FilteredSignal = lowPassFilter.Run(result.FilteredSignal);
			}

			var distinctlyLessFilter = FilterFD.LowPass(slightlyLessCutOff, samplingFrequency);
			if (distinctlyLessFilter != null)
			{
				result.SlightlyLessFiltered = SignalF.Convert(result.ChannelA);
				distinctlyLessFilter.ClearDelayLine(result.FilteredSignal.Data[0]);
				result.SlightlyLessFiltered = distinctlyLessFilter.Run(result.SlightlyLessFiltered);
			}

			// Low pass the signal to get the underlying slow DC battery rundown signal
			var batteryDrainFilter = FilterFD.LowPass(batteryDrainCutOff, 1 / result.FilteredSignal.ScaleX);
			if (batteryDrainFilter != null)
			{
				batteryDrainFilter.ClearDelayLine(result.FilteredSignal.Data[0]);
				// The 1 Hz battery signal is derived from the already filtered voltage, not from
				// channel A.
				result.SlowBatteryDrop = batteryDrainFilter.Run(result.FilteredSignal);
			}
		}

		/// <summary>
		/// Decimates the signals if the sample interval is below the given value
		/// </summary>
		/// <param name="result"></param>
		/// <param name="decimateIfBelowThis"></param>
		static void DecimateIfScaleBelow(CompressionTestResult result, double decimateIfBelowThis)
		{
			if (result.ChannelA.ScaleX < decimateIfBelowThis)
			{
				// The factor is truncated, e.g. an interval of 3e-5 s gives 3.33, so 3, leaving
				// 9e-5 s, which is still under the threshold.
				int decimateFactor = (int)(decimateIfBelowThis / result.ChannelA.ScaleX);
				Tracer.WriteLine(TraceLevel.Info, String.Format("Analyze: Decimating data by a factor of {0}", decimateFactor), true);
				result.ChannelA = DecimateIt(result.ChannelA, decimateFactor);
				if (result.ChannelB != null)
				{
					result.ChannelB= DecimateIt(result.ChannelB, decimateFactor);
				}
			}
		}

		/// <summary>
		/// Keeps every factor-th sample with no averaging; the output length uses integer division,
		/// e.g. 1003 samples by 10 give 100 samples taken from indices 0 to 990.
		/// </summary>
		static SignalS DecimateIt(SignalS input, int decimateFactor)
		{
			// Make a signal that is the correct size in one hit
			SignalS output = (SignalS)input.CloneEmpty(input.Length / decimateFactor);
			// The sample interval grows by the same factor so sample times keep their spacing in
			// seconds.
			output.ScaleX = output.ScaleX * decimateFactor;
			int resultLength = output.Length;
			int idx1 = 0, idx2 = 0;
			while (idx1 < resultLength)
			{
				output.Data[idx1] = input.Data[idx2];
				idx1++;
				idx2 += decimateFactor;
			}
			output.Invalidate();
			return output;
		}

		/// <summary>
		/// Scores each lag n from 0 up to at most 11 by the sum of squared VoltageDiff differences
		/// between events n apart; lag 0 always scores 0. The best lag counts only if its score is
		/// under half the mean over the slice from index 1; an even lag whose half also qualifies
		/// is halved, e.g. 8 becomes 4, and lags above half the event count or below 3 give 0.
		/// </summary>
		static int GetIndicatedCylinderCount(CylinderEvent[] eventData)
		{
			var countPeriodicSimilarities = new double[Math.Min(eventData.Length, 12)];
			for (int n = 0; n < countPeriodicSimilarities.Length; n++)
			{
				for (int m = 0; m < eventData.Length - n; m++)
				{
					countPeriodicSimilarities[n] += Math.Pow(eventData[m].VoltageDiff.Value - eventData[m + n].VoltageDiff.Value, 2.0);
				}
			}
			var mean = ArrayTools.Average(countPeriodicSimilarities, 1, countPeriodicSimilarities.Length - 2);
			ArrayTools.Min(countPeriodicSimilarities, 1, countPeriodicSimilarities.Length - 2, out var indexWithMinimumDifference);
			if (countPeriodicSimilarities[indexWithMinimumDifference] < mean * 0.5)
			{
				if (indexWithMinimumDifference % 2==0 && countPeriodicSimilarities[indexWithMinimumDifference/2] < mean * 0.5)
				{
					indexWithMinimumDifference = indexWithMinimumDifference / 2;
				}
				if (indexWithMinimumDifference > eventData.Length / 2)
					indexWithMinimumDifference = 0;
			}
			else
			{
				indexWithMinimumDifference = 0;
			}
			if (indexWithMinimumDifference < 3)
				indexWithMinimumDifference = 0;
			return indexWithMinimumDifference;
		}

		/// <summary>
		/// Filters the event times and makes sure we get a peak of a valley
		/// </summary>
		/// <param name="turningPoints"></param>
		/// <param name="signal"></param>
		private static void FilterEventTimes(List<TurningPoint> turningPoints, SignalF signal)
		{
			// Fewer than 12 points raise ArgumentException.
			if (turningPoints.Count < 12)
				throw new ArgumentException(Resources.ExceptionMessageNotEnoughData, "turningPoints");
			// If first index is a peak
			int index = (turningPoints[0].Type == TurningPointType.Maximum ? 1 : 0);
			var peaksOnly = new List<TurningPoint>(new TurningPoint[] { turningPoints[index] });
			// Note index is already set to the first
			for (index=index+1; index < turningPoints.Count; index++)
			{
				var tp = turningPoints[index];
				if (tp.Type == TurningPointType.Minimum)
				{
					var lastPoint = peaksOnly[peaksOnly.Count-1];
					// Skip points that are too close to the last one
					if (tp.X - lastPoint.X > 0.01)
						peaksOnly.Add(tp);
				}
			}
			// The queue is seeded with the first five spacings and then holds at most six, so the
			// median tracks the most recent spacings.
			var peaksOrValleys = new Queue<double>(6);
			for (int n = 1; n < 6; n++)
			{
				peaksOrValleys.Enqueue(peaksOnly[n].X - peaksOnly[n - 1].X);
			}
			// The bound is read again on each pass, so the removals and inserts below change how
			// far the loop runs.
			for (int index2 = 1; index2 < peaksOnly.Count-2; index2++)
			{
				var debug = String.Format("FilterEventTimes(): {0} at {1}, next {2} at {3}",
					peaksOnly[index2].Type,
					new Time(peaksOnly[index2].X),
					peaksOnly[index2+1].Type,
					new Time(peaksOnly[index2 + 1].X));
				Tracer.WriteLine(TraceLevel.Info, debug, true);
				var delta = peaksOnly[index2].X - peaksOnly[index2 - 1].X;
				if (peaksOrValleys.Count == 6)
					peaksOrValleys.Dequeue();
				peaksOrValleys.Enqueue(delta);
				var meanPeakTimes = ArrayTools.Median(peaksOrValleys.ToArray());
				var nextDelta = peaksOnly[index2 + 1].X - peaksOnly[index2].X;
				// Both errors are relative to the median spacing, e.g. a median of 0.15 s and a
				// next gap of 0.16 s give 0.067, and a gap of 0.30 s to the point after gives 1.0.
				var lastToNextError = Math.Abs(nextDelta / meanPeakTimes - 1.0);
				var lastToAfterNextDelta = peaksOnly[index2+2].X - peaksOnly[index2].X;
				var lastToAfterNextError = Math.Abs(lastToAfterNextDelta / meanPeakTimes - 1.0);
				// When both the next point and the one after lie within 13% of one period from the
				// current point, they stand for one event, and the one farther from the median is
				// removed.
				if (lastToNextError < 0.13 && lastToAfterNextError < 0.13)
				{
					if (lastToNextError > lastToAfterNextError)
						peaksOnly.RemoveAt(index2 + 1);
					else
						peaksOnly.RemoveAt(index2 + 2);
				}
				const double maxError = 0.13;   // Time step can differ between cylinders by 13%
				if (lastToNextError > maxError)
				{
					var debug2 = String.Format("FilterEventTimes(): avgLastToNextError>maxError at {0}->{1}.",
						new Time(peaksOnly[index2].X),
						new Time(peaksOnly[index2 + 1].X));
					Tracer.WriteLine(TraceLevel.Info, debug2, true);
					try {
						// If the point two ahead is at most one period away or within 13% of it,
						// the next point is extra and removed. If the next gap exceeds 1.45
						// periods, a Minimum is inserted, at the real minimum between them when
						// that lies within half a period of the expected time, else at the
						// expected time with value 0. If the point two ahead is about three
						// periods away, and not about twice the next gap, the next point moves to
						// one third of that gap and a new one is inserted at two thirds.
						if (lastToAfterNextDelta <= meanPeakTimes || lastToAfterNextError < maxError)
						{
							peaksOnly.RemoveAt(index2 + 1);
						}
						else if (nextDelta / meanPeakTimes > 1.45)
						{
							var pm = TurningPoints.FindMinimum(signal, new RangeD(peaksOnly[index2].X, peaksOnly[index2 + 1].X));
							// Is it the missing minima close to lastsearch
							if (Math.Abs(peaksOnly[index2].X + meanPeakTimes - pm.X) / meanPeakTimes < 0.5)
								peaksOnly.Insert(index2 + 1, new TurningPoint(pm.X, pm.Y, TurningPointType.Minimum));
							else
							{
								peaksOnly.Insert(index2 + 1, new TurningPoint(peaksOnly[index2].X + meanPeakTimes, 0, TurningPointType.Minimum));
							}
							var debug3 = String.Format("FilterEventTimes(): Adding max ({0}) at {1}.",
												signal.UnitY.Create(peaksOnly[index2 + 1].Y),
												new Time(peaksOnly[index2 + 1].X));
							Tracer.WriteLine(TraceLevel.Info, debug3, true);
						}
						else if (Math.Abs(lastToAfterNextDelta/meanPeakTimes/3-1)<0.117
							&& Math.Abs(meanPeakTimes/meanPeakTimes-1)<0.1
							&& Math.Abs(lastToAfterNextDelta / nextDelta/2-1)>0.13)
						{
							peaksOnly[index2 + 1] = new TurningPoint(peaksOnly[index2].X + lastToAfterNextDelta / 3, peaksOnly[index2 + 1].Y, peaksOnly[index2 + 1].Type);
							var newSeparation = peaksOnly[index2].X + (lastToAfterNextDelta * 2.0) / 3.0;
							peaksOnly.Insert(index2 + 2, new TurningPoint(newSeparation, signal.GetValue(newSeparation), TurningPointType.Minimum));
						}
					}
					catch (Exception exception)
					{
						Tracer.WriteException(TraceLevel.Error, "Error: Analyze: Exception:", exception, true);
						throw;
					}
				}
			}
			turningPoints.Clear();
			// Rebuilds the list as pairs between consecutive kept minima, a Maximum followed by
			// the later Minimum, so the first kept minimum opens no pair of its own.
			for (int n = 1; n < peaksOnly.Count; n++)
			{
				var step = (peaksOnly[n].X - peaksOnly[n - 1].X) / 4.0;
				var valA = TurningPoints.FindMaximum(signal, peaksOnly[n - 1].X, peaksOnly[n].X);
				var tpA = new TurningPoint(valA.X, valA.Y, TurningPointType.Maximum);
				double x = (peaksOnly[n - 1].X + peaksOnly[n].X) / 2;
				var tpB = new TurningPoint(x, signal.GetValue(x), TurningPointType.Maximum);
				// step is a quarter of the gap, so dividing by step and then by 4 gives the
				// distance between the true maximum and the midpoint as a fraction of the gap;
				// when the Percentage reports more than 10, the midpoint point is used instead.
				var valerr = new Percentage(signal.UnitX.Create(Math.Abs(tpA.X - tpB.X)).Value / step / 4.0);
				turningPoints.Add(valerr.ValueInPercent > 10 ? tpB : tpA);
				turningPoints.Add(new TurningPoint(peaksOnly[n].X, signal.GetValue(peaksOnly[n].X), TurningPointType.Minimum));
			}
		}

		/// <summary>
		/// Returns the times of the minimum turning points
		/// </summary>
		/// <param name="valleyAndPeaks"></param>
		/// <returns></returns>
		static double[] FilterTurningPoints(TurningPoint[] valleyAndPeaks)
		{
			var r = new List<double>();
			for (int n = 0; n < valleyAndPeaks.Length; n++)
			{
				if (valleyAndPeaks[n].Type == TurningPointType.Minimum)
				{
					r.Add(valleyAndPeaks[n].X);
				}
			}
			return r.ToArray();
		}

		/// <summary>
		/// Reversed comparison, so ArrayTools.Sort orders the largest value first.
		/// </summary>
		static int CompareSorter(double lhs, double rhs)
		{
			return rhs.CompareTo(lhs);
		}
	}
}
