/*
 * Tracks a running high and low value for each of 12 slots, one reading at a time through
 * CheckAndUpdate, and reports the largest high across all slots. ResetMemory returns every slot to
 * the range 0 to 0.01.
 */
using Velbebex.Common;
using BrivaVik.Ranges;
using System;
using System.Diagnostics;

namespace CylinderBalance
{
	public class MinMaxRecorder
	{
		private readonly RangeTracker[] trackers;

		public double MaxValue
		{
			get
			{
				// The result starts at 0, so it is never below 0 even when every high is negative.
				double max = 0.0;
				for (int i = 0; i < this.trackers.Length; i++)
				{
					RangeTracker tracker = this.trackers[i];
					max = Math.Max(max, tracker.Range.High);
				}
				return max;
			}
		}

		public MinMaxRecorder() : this(12)
		{
			this.ResetMemory();
		}

		private MinMaxRecorder(int count)
		{
			this.trackers = new RangeTracker[count];
		}

		public void ResetMemory()
		{
			Tracer.WriteLine(TraceLevel.Info, "MinMax Recorder Initialize", true);
			for (int i = 0; i < this.trackers.Length; i++)
			{
				this.trackers[i] = new RangeTracker(0.0, 0.01f);
			}
		}

		public RangeD CheckAndUpdate(int index, double range)
		{
			// The index must be 0 to 11; any other index throws from the array access.
			return this.trackers[index].Update(range);
		}

		private readonly struct RangeTracker
		{
			private readonly RangeD range;

			public RangeTracker(double low, double high)
			{
				this.range = new RangeD(low, high);
			}

			internal RangeD Range
			{
				get
				{
					return this.range;
				}
			}

			public RangeD Update(double value)
			{
				Range.High = value > Range.High ? value : Range.High;
				// A low of exactly 0.0 counts as unset, so the next reading becomes the low. A
				// fresh slot fed 0.5 and then 0.3 ends at low 0.3, high 0.5.
				Range.Low = Range.Low == 0.0 ? value : (value < Range.Low ? value : Range.Low);
				return Range;
			}
		}
	}
}
