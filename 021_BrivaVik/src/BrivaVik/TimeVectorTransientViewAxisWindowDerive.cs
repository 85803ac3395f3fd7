/*
 * Provides numeric helpers for sampled data: period estimation over sorted time stamps, transient
 * detection in short-sample signals, a display axis with an auto-scale event, window shapes,
 * rectification and a smoothed derivative. In TimeVector, PeriodDiffSum scores a trial period by
 * how far a regular grid of ticks lies from nearby stamps. Periodize or PeriodRemoveItems then
 * builds the grid and snaps its points onto close samples. Transient search walks Signals.SignalS
 * data, grows each run of large sample-to-sample steps and turns indices into X values with
 * ScaleX. Window.Create picks a window subclass, and Apply multiplies data by ToArray(count),
 * while some subclasses hand float data to an IWindows service resolved from Velbebex.SimpleIoC.
 * DeriveFilter converts a signal to float, derives a sample width from its time span, calls
 * Derive.Run and rescales by ScaleX.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Windows.Forms;
using Converters;

namespace BrivaVik {
	#pragma warning disable
	
public class TimeVector {
	#pragma warning restore

	protected const double periodMaxError = 0.15;
	protected const double maxError = 0.3;
	/// <summary>
	/// Private copy of the time stamps made by the array constructor, so later edits to the
	/// caller's array do not show here.
	/// </summary>
	protected double[] data;
	protected BrivaVik.Units.Time unit;

	/// <summary>
	/// Tries candidate steps taken from the sorted list of gaps, starting at sortedSteps.Length -
	/// ArrayCache.GetInt32(0) and moving by ArrayCache.GetInt32(0) toward the lower bound.
	/// ArrayTools.Find maps each sorted value back to its position in the unsorted gaps. A fraction
	/// of the step (step / ArrayCache.GetDouble(1)) is tested before the whole step. The first
	/// trial period whose mean deviation, relative to that period, is under
	/// ArrayCache.GetDouble(11) goes to PeriodRemoveItems. Returns null when no candidate passes.
	/// </summary>
	public static double[] Period(double[] aIn) {
		// The clone keeps the caller's array unchanged; a is replaced only by a successful
		// PeriodRemoveItems result.
		double[] a = (double[])aIn.Clone();
		double[] steps = ArrayTools.Diff(a);
		// Sorting a copy leaves steps in input order, which Find needs to turn a sorted gap back
		// into an index into a.
		double[] sortedSteps = (double[])steps.Clone();
		Array.Sort(sortedSteps);
		for (int i = sortedSteps.Length - ArrayCache.GetInt32(0); i >= ArrayCache.GetInt32(1); i -= ArrayCache.GetInt32(0)) {
			double step = sortedSteps[i];
			int stepIndex = ArrayTools.Find(steps, step);
			// Dividing the mean gap by the trial period makes the threshold relative: a mean gap
			// of 0.2 on a period of 4 gives 0.05, which is then compared with
			// ArrayCache.GetDouble(11).
			if (Math.Abs(PeriodDiffSum(a, stepIndex, step / ArrayCache.GetDouble(1))) / (step / ArrayCache.GetDouble(1)) < ArrayCache.GetDouble(11)) {
				a = PeriodRemoveItems(a, stepIndex, step / ArrayCache.GetDouble(1));
				return a;
			}
			if (PeriodDiffSum(a, stepIndex, step) / step < ArrayCache.GetDouble(11)) {
				a = PeriodRemoveItems(a, stepIndex, step);
				return a;
			}
		}
		return null;
	}

	/// <summary>
	/// Brute-force search over start index i and end index j, both bounded through
	/// ArrayCache.GetInt32(25). Each trial period a[j] - a[i] is scored with the count-tick
	/// PeriodDiffSum, and the pair with the smallest sum is kept. The winning start and period seed
	/// Periodize, which builds the returned tick list. a must hold enough entries for every j and
	/// for every tick that PeriodDiffSum probes, or indexing throws.
	/// </summary>
	public static double[] PeriodTest(double[] a, Ranges.RangeD periodLimits, double maxChange) {
		int count = ArrayCache.GetInt32(25);
		int start = ArrayCache.GetInt32(1);
		int end = ArrayCache.GetInt32(0);
		// The initial pair is the baseline a candidate must beat strictly, so on a tie the earlier
		// pair is kept.
		double minSum = PeriodDiffSum(a, start, a[end] - a[start], count);
		for (int i = ArrayCache.GetInt32(1); i < ArrayCache.GetInt32(25); i += ArrayCache.GetInt32(0)) {
			for (int j = i + ArrayCache.GetInt32(0); j < i + ArrayCache.GetInt32(25); j += ArrayCache.GetInt32(0)) {
				double sum = PeriodDiffSum(a, i, a[j] - a[i], count);
				if (sum < minSum) {
					minSum = sum;
					start = i;
					end = j;
				}
			}
		}
		return Periodize(a, start, a[end] - a[start], periodLimits, maxChange);
	}

	/// <summary>
	/// Runs the same search on points whose X is the time. The PointD PeriodDiffSum divides each
	/// gap term by that point's Y. The cost is then multiplied by how far the trial period lies
	/// from ArrayCache.GetDouble(12), relative to that value, which favours periods near it.
	/// Instead of a tick list it returns only two X values, the chosen start and the chosen end.
	/// </summary>
	public static double[] PeriodTest(PointD[] a, Ranges.RangeD periodLimits, double maxChange) {
		int count = ArrayCache.GetInt32(25);
		int start = ArrayCache.GetInt32(1);
		int end = ArrayCache.GetInt32(0);
		double minCost = PeriodDiffSum(a, start, a[end].X - a[start].X, count);
		double[,] matrix = new double[ArrayCache.GetInt32(25), ArrayCache.GetInt32(25)];
		string matrixText = "";
		for (int i = ArrayCache.GetInt32(5); i < ArrayCache.GetInt32(26); i += ArrayCache.GetInt32(0)) {
			matrixText += ResourceTable.GetValue(10802);
			for (int j = i + ArrayCache.GetInt32(0); j < i + ArrayCache.GetInt32(25); j += ArrayCache.GetInt32(0)) {
				// If PeriodDiffSum gives 2 and the trial period is 1.5 times
				// ArrayCache.GetDouble(12), the factor is |0.5| and the cost is 1; a period equal
				// to that value costs zero.
				double cost = PeriodDiffSum(a, i, a[j].X - a[i].X, count) * Math.Abs((a[j].X - a[i].X - ArrayCache.GetDouble(12)) / ArrayCache.GetDouble(12));
				matrix[i - ArrayCache.GetInt32(5), j - i] = cost;
				if (cost < minCost) {
					minCost = cost;
					start = i;
					end = j;
				}
				matrixText = matrixText + ResourceTable.GetValue(10796) + matrix[i - ArrayCache.GetInt32(5), j - i].ToString();
			}
		}
		double[] results = new double[ArrayCache.GetInt32(2)];
		results[ArrayCache.GetInt32(1)] = a[start].X;
		results[ArrayCache.GetInt32(0)] = a[end].X;
		return results;
	}

	/// <summary>
	/// Walks a from start with a running tick and period, emitting a new tick when the predicted
	/// tick + currentPeriod is overtaken by a sample or falls inside the current sample pair. A
	/// prediction snaps onto a nearby sample when the gap, relative to the current period, is under
	/// maxChange. The period is then re-derived from the new tick, so the grid follows slow drift.
	/// At most one tick is added per loop step.
	/// </summary>
	public static double[] Periodize(double[] a, int start, double period, Ranges.RangeD periodLimits, double maxChange) {
		double tick = a[start];
		double currentPeriod = period;
		List<double> list = new List<double>();
		list.Add(tick);
		int lastIndex = a.Length - ArrayCache.GetInt32(0);
		for (int i = start; i < lastIndex; i += ArrayCache.GetInt32(0)) {
			double next = tick + currentPeriod;
			// The sample is already past the prediction: snap forward to it if close enough,
			// otherwise keep the prediction. With tick 10, period 2, a[i] = 12.1 and maxChange
			// 0.1, the check is (12.1 - 12) / 2 = 0.05, so the tick becomes 12.1 and the period
			// becomes 2.1.
			if (a[i] > next) {
				if ((a[i] - next) / currentPeriod < maxChange) {
					next = a[i];
				}
				currentPeriod = next - tick;
				tick = next;
				list.Add(tick);
			}
			else if (a[i] <= next && next < a[i + ArrayCache.GetInt32(0)]) {
				if (next - a[i] < a[i + ArrayCache.GetInt32(0)] - next) {
					if ((next - a[i]) / currentPeriod < maxChange) {
						next = a[i];
					}
				}
				else if ((a[i + ArrayCache.GetInt32(0)] - next) / currentPeriod < maxChange) {
					next = a[i + ArrayCache.GetInt32(0)];
				}
				currentPeriod = next - tick;
				tick = next;
				list.Add(tick);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Lays count ticks spaced by period from a[start] and moves j forward to the first sample past
	/// each tick. It adds the smaller of Math.Pow(gap, ArrayCache.GetDouble(1)) for that sample and
	/// for the one before it. j only moves forward, so the whole scan is linear. a must extend past
	/// the last tick, or the inner while runs off the end.
	/// </summary>
	protected static double PeriodDiffSum(double[] a, int start, double period, int count) {
		int j = start;
		double sum = ArrayCache.GetDouble(0);
		for (int i = ArrayCache.GetInt32(1); i < count; i += ArrayCache.GetInt32(0)) {
			double tick = a[start] + i * period;
			while (a[j] <= tick) {
				j += ArrayCache.GetInt32(0);
			}
			sum += Math.Min(Math.Pow(a[j] - tick, ArrayCache.GetDouble(1)), Math.Pow(a[j - ArrayCache.GetInt32(0)] - tick, ArrayCache.GetDouble(1)));
		}
		return sum;
	}

	/// <summary>
	/// Runs the same walk on X values, but each gap term is divided by that point's Y before the
	/// minimum is taken. With positive Y, a larger Y makes matching that point cheaper.
	/// </summary>
	protected static double PeriodDiffSum(PointD[] a, int start, double period, int count) {
		int j = start;
		double sum = ArrayCache.GetDouble(0);
		for (int i = ArrayCache.GetInt32(1); i < count; i += ArrayCache.GetInt32(0)) {
			double tick = a[start].X + i * period;
			while (a[j].X <= tick) {
				j += ArrayCache.GetInt32(0);
			}
			sum += Math.Min(Math.Pow(a[j].X - tick, ArrayCache.GetDouble(1)) / a[j].Y, Math.Pow(a[j - ArrayCache.GetInt32(0)].X - tick, ArrayCache.GetDouble(1)) / a[j - ArrayCache.GetInt32(0)].Y);
		}
		return sum;
	}

	/// <summary>
	/// Rewinds from a[index] by whole steps of diff while the tick stays above
	/// a[ArrayCache.GetInt32(1)], then walks the sample pairs. Whenever the tick lies before the
	/// second sample of a pair, it adds the distance to the nearer sample and advances the tick by
	/// diff. Returns the sum divided by count, which starts at ArrayCache.GetInt32(1) and grows per
	/// matched tick. diff must be positive, or the rewind loop never ends.
	/// </summary>
	protected static double PeriodDiffSum(double[] a, int index, double diff) {
		double tick = a[index];
		while (tick - diff > a[ArrayCache.GetInt32(1)]) {
			tick -= diff;
		}
		int count = ArrayCache.GetInt32(1);
		double sum = ArrayCache.GetDouble(0);
		for (int i = ArrayCache.GetInt32(1); i < a.Length - ArrayCache.GetInt32(0); i += ArrayCache.GetInt32(0)) {
			if (tick < a[i + ArrayCache.GetInt32(0)]) {
				// A tick at 2.1 between samples 2 and 3 adds 0.1, and equal distances add the
				// distance to the earlier sample.
				if (tick - a[i] > a[i + ArrayCache.GetInt32(0)] - tick) {
					sum += a[i + ArrayCache.GetInt32(0)] - tick;
				}
				else {
					sum += tick - a[i];
				}
				count += ArrayCache.GetInt32(0);
				tick += diff;
			}
		}
		return sum / count;
	}

	/// <summary>
	/// Builds a regular grid of step period through a[index] and covering the span of a. It then
	/// snaps grid points onto the nearer sample of a bracketing pair when that sample is within
	/// ArrayCache.GetDouble(13) periods. A forward pass fills slots from indexSlot upward and a
	/// backward pass fills them downward. If the backward pass stops above the bottom, the filled
	/// part is shifted down, and the array length stays as allocated.
	/// </summary>
	protected static double[] PeriodRemoveItems(double[] a, int index, double period) {
		double firstT = a[ArrayCache.GetInt32(1)];
		double lastT = a[a.Length - ArrayCache.GetInt32(0)];
		double startT = a[index];
		int indexSlot = ArrayCache.GetInt32(1);
		// Counting whole periods back from a[index] fixes which slot of newT holds a[index], so
		// the backward pass has room below it.
		while (startT - period > a[ArrayCache.GetInt32(1)]) {
			startT -= period;
			indexSlot += ArrayCache.GetInt32(0);
		}
		// Slot count is the truncated number of periods from the rewound start to the last sample,
		// plus ArrayCache.GetInt32(0): start 0.4, last 10 and period 2 give (int)4.8 = 4 before
		// the addition.
		int length = (int)((a[a.Length - ArrayCache.GetInt32(0)] - startT) / period) + ArrayCache.GetInt32(0);
		double[] newT = new double[length];
		newT[indexSlot] = a[index];
		int j = index;
		int slot = indexSlot;
		while (slot < newT.Length) {
			// Stops once the next grid point would pass the last j.
			if (slot > ArrayCache.GetInt32(1) && newT[slot - ArrayCache.GetInt32(0)] + period > lastT) {
				break;
			}
			// A slot equal to ArrayCache.GetDouble(0) is seeded from the previous slot plus one
			// period, while the slot at indexSlot already holds a[index] and is kept.
			if (newT[slot] == ArrayCache.GetDouble(0)) {
				newT[slot] = newT[slot - ArrayCache.GetInt32(0)] + period;
			}
			// j carries over between slots because grid points only increase, so each sample pair
			// is inspected at most once in this pass.
			while (j + ArrayCache.GetInt32(0) < a.Length && (a[j] > newT[slot] || newT[slot] > a[j + ArrayCache.GetInt32(0)])) {
				j += ArrayCache.GetInt32(0);
			}
			// Running out of bracketing pairs ends the forward pass and leaves later slots as they
			// are.
			if (j + ArrayCache.GetInt32(0) >= a.Length) {
				break;
			}
			// Snaps only to the nearer sample of the pair, and only within
			// ArrayCache.GetDouble(13) times period; equal distances go to the later sample.
			if (newT[slot] - a[j] < a[j + ArrayCache.GetInt32(0)] - newT[slot]) {
				if (newT[slot] - a[j] < ArrayCache.GetDouble(13) * period) {
					newT[slot] = a[j];
				}
			}
			else if (a[j + ArrayCache.GetInt32(0)] - newT[slot] < ArrayCache.GetDouble(13) * period) {
				newT[slot] = a[j + ArrayCache.GetInt32(0)];
			}
			slot += ArrayCache.GetInt32(0);
		}
		// The backward pass restarts at a[index]'s slot and mirrors the forward one, seeding from
		// the following slot minus period and moving j back.
		j = index;
		slot = indexSlot;
		while (slot >= ArrayCache.GetInt32(1)) {
			// Stops once the previous grid point would fall before the first j.
			if (newT[slot + ArrayCache.GetInt32(0)] - period < firstT) {
				break;
			}
			if (newT[slot] == ArrayCache.GetDouble(0)) {
				newT[slot] = newT[slot + ArrayCache.GetInt32(0)] - period;
			}
			while (j >= ArrayCache.GetInt32(1) && (a[j] > newT[slot] || newT[slot] > a[j + ArrayCache.GetInt32(0)])) {
				j -= ArrayCache.GetInt32(0);
			}
			if (j < ArrayCache.GetInt32(1)) {
				break;
			}
			if (newT[slot] - a[j] < a[j + ArrayCache.GetInt32(0)] - newT[slot]) {
				if (newT[slot] - a[j] < ArrayCache.GetDouble(13) * period) {
					newT[slot] = a[j];
				}
			}
			else if (a[j + ArrayCache.GetInt32(0)] - newT[slot] < ArrayCache.GetDouble(13) * period) {
				newT[slot] = a[j + ArrayCache.GetInt32(0)];
			}
			slot -= ArrayCache.GetInt32(0);
		}
		// slot marks where the backward pass stopped; the entries above it are moved down by that
		// many positions so the grid starts at the front of newT.
		if (slot > ArrayCache.GetInt32(1)) {
			slot += ArrayCache.GetInt32(0);
			j = slot;
			while (j < newT.Length) {
				newT[j - slot] = newT[j];
				j += ArrayCache.GetInt32(0);
			}
		}
		return newT;
	}

	public TimeVector() {
		unit = new BrivaVik.Units.Time();
	}

	/// <summary>
	/// Chains to the default constructor so unit is set, then clones data; a null data throws on
	/// Clone.
	/// </summary>
	public TimeVector(double[] data)
		: this() {
		this.data = (double[])data.Clone();
	}
}

	#pragma warning disable
	
/// <summary>
/// One detected jump: the start and end X of the run and its extreme sample scaled by ScaleY.
/// Instances sort by start through CompareTo.
/// </summary>
public class Transient : IComparable {
	#pragma warning restore

	public double start;
	public double end;
	public double amplitude;

	/// <summary>
	/// Converts minDiff from Y units to raw sample units by dividing by ScaleY and casting to
	/// short, which truncates: 0.5 with ScaleY 0.01 becomes 50.
	/// </summary>
	public static List<Transient> findTransients(Signals.SignalS s, float minDiff) {
		return findTransients(s, (short)(minDiff / s.ScaleY));
	}

	/// <summary>
	/// Scans consecutive samples. When a step's absolute size exceeds minDiff, it opens a transient
	/// at the X of the earlier sample and fixes its direction from the sign of that first step. The
	/// run keeps growing while each step still exceeds minDiff in either direction, tracking the
	/// maximum for a rising run or the minimum for a falling one. end is the X of the index where
	/// the run stopped, or of the array end.
	/// </summary>
	public static List<Transient> findTransients(Signals.SignalS s, short minDiff) {
		List<Transient> list = new List<Transient>();
		for (int i = ArrayCache.GetInt32(0); i < s.Data.Length; i += ArrayCache.GetInt32(0)) {
			if (Math.Abs(s.Data[i] - s.Data[i - ArrayCache.GetInt32(0)]) > minDiff) {
				Transient ts = new Transient();
				ts.start = s.OffsetX + s.ScaleX * (i - ArrayCache.GetInt32(0));
				bool rising = s.Data[i] - s.Data[i - ArrayCache.GetInt32(0)] > minDiff;
				int extreme = s.Data[i];
				while (i < s.Data.Length && Math.Abs(s.Data[i] - s.Data[i - ArrayCache.GetInt32(0)]) > minDiff) {
					if (rising) {
						extreme = Math.Max(extreme, s.Data[i]);
						i += ArrayCache.GetInt32(0);
					}
					else {
						extreme = Math.Min(extreme, s.Data[i]);
						i += ArrayCache.GetInt32(0);
					}
				}
				ts.amplitude = extreme * s.ScaleY;
				ts.end = s.OffsetX + s.ScaleX * i;
				list.Add(ts);
			}
		}
		return list;
	}

	public static List<Transient> findTransients(Signals.SignalS s, float minDiff, int maxCount) {
		return findTransients(s, (short)(minDiff / s.ScaleY), maxCount);
	}

	/// <summary>
	/// Same scan as the unbounded overload, but it returns as soon as the list reaches maxCount; a
	/// maxCount of 1 or less still returns after the first transient found.
	/// </summary>
	public static List<Transient> findTransients(Signals.SignalS s, short minDiff, int maxCount) {
		List<Transient> list = new List<Transient>();
		for (int i = ArrayCache.GetInt32(0); i < s.Data.Length; i += ArrayCache.GetInt32(0)) {
			if (Math.Abs(s.Data[i] - s.Data[i - ArrayCache.GetInt32(0)]) > minDiff) {
				Transient ts = new Transient();
				ts.start = s.OffsetX + s.ScaleX * (i - ArrayCache.GetInt32(0));
				bool rising = s.Data[i] - s.Data[i - ArrayCache.GetInt32(0)] > minDiff;
				int extreme = s.Data[i];
				while (i < s.Data.Length && Math.Abs(s.Data[i] - s.Data[i - ArrayCache.GetInt32(0)]) > minDiff) {
					if (rising) {
						extreme = Math.Max(extreme, s.Data[i]);
						i += ArrayCache.GetInt32(0);
					}
					else {
						extreme = Math.Min(extreme, s.Data[i]);
						i += ArrayCache.GetInt32(0);
					}
				}
				ts.amplitude = extreme * s.ScaleY;
				ts.end = s.OffsetX + s.ScaleX * i;
				list.Add(ts);
				if (list.Count >= maxCount) {
					return list;
				}
			}
		}
		return list;
	}

	public static List<Transient> findPosTransients(Signals.SignalS s, float minDiff) {
		return findPosTransients(s, (short)(minDiff / s.ScaleY));
	}

	/// <summary>
	/// Only upward steps larger than minDiff open and extend a run, and amplitude is the largest
	/// sample in the run times ScaleY.
	/// </summary>
	public static List<Transient> findPosTransients(Signals.SignalS s, short minDiff) {
		List<Transient> list = new List<Transient>();
		for (int i = ArrayCache.GetInt32(0); i < s.Data.Length; i += ArrayCache.GetInt32(0)) {
			if (s.Data[i] - s.Data[i - ArrayCache.GetInt32(0)] > minDiff) {
				Transient ts = new Transient();
				ts.start = s.OffsetX + s.ScaleX * (i - ArrayCache.GetInt32(0));
				int extreme = s.Data[i];
				while (i < s.Data.Length && s.Data[i] - s.Data[i - ArrayCache.GetInt32(0)] > minDiff) {
					extreme = Math.Max(extreme, s.Data[i]);
					i += ArrayCache.GetInt32(0);
				}
				ts.amplitude = s.ScaleY * extreme;
				ts.end = s.OffsetX + s.ScaleX * i;
				list.Add(ts);
			}
		}
		return list;
	}

	public static List<Transient> findPosTransients(Signals.SignalS s, float minDiff, int maxCount) {
		return findPosTransients(s, (short)(minDiff / s.ScaleY), maxCount);
	}

	public static List<Transient> findPosTransients(Signals.SignalS s, short minDiff, int maxCount) {
		List<Transient> list = new List<Transient>();
		for (int i = ArrayCache.GetInt32(0); i < s.Data.Length; i += ArrayCache.GetInt32(0)) {
			if (s.Data[i] - s.Data[i - ArrayCache.GetInt32(0)] > minDiff) {
				Transient ts = new Transient();
				ts.start = s.OffsetX + s.ScaleX * (i - ArrayCache.GetInt32(0));
				int extreme = s.Data[i];
				while (i < s.Data.Length && s.Data[i] - s.Data[i - ArrayCache.GetInt32(0)] > minDiff) {
					extreme = Math.Max(extreme, s.Data[i]);
					i += ArrayCache.GetInt32(0);
				}
				ts.amplitude = s.ScaleY * extreme;
				ts.end = s.OffsetX + s.ScaleX * i;
				list.Add(ts);
				if (list.Count >= maxCount) {
					return list;
				}
			}
		}
		return list;
	}

	public static List<Transient> findNegTransients(Signals.SignalS s, float minDiff) {
		return findNegTransients(s, (short)(minDiff / s.ScaleY));
	}

	/// <summary>
	/// Opens and extends a run while the signed step is below minDiff, so a negative threshold such
	/// as -50 selects drops of more than 50 raw units. start and end here are ScaleX times the
	/// sample index, with no offset added.
	/// </summary>
	public static List<Transient> findNegTransients(Signals.SignalS s, short minDiff) {
		List<Transient> list = new List<Transient>();
		for (int i = ArrayCache.GetInt32(0); i < s.Data.Length; i += ArrayCache.GetInt32(0)) {
			if (s.Data[i] - s.Data[i - ArrayCache.GetInt32(0)] < minDiff) {
				Transient ts = new Transient();
				ts.start = s.ScaleX * (i - ArrayCache.GetInt32(0));
				int extreme = s.Data[i];
				while (i < s.Data.Length && s.Data[i] - s.Data[i - ArrayCache.GetInt32(0)] < minDiff) {
					extreme = Math.Min(extreme, s.Data[i]);
					i += ArrayCache.GetInt32(0);
				}
				ts.amplitude = extreme * s.ScaleY;
				ts.end = s.ScaleX * i;
				list.Add(ts);
			}
		}
		return list;
	}

	public static List<Transient> findNegTransients(Signals.SignalS s, float minDiff, int maxCount) {
		return findNegTransients(s, (short)(minDiff / s.ScaleY), maxCount);
	}

	public static List<Transient> findNegTransients(Signals.SignalS s, short minDiff, int maxCount) {
		List<Transient> list = new List<Transient>();
		for (int i = ArrayCache.GetInt32(0); i < s.Data.Length; i += ArrayCache.GetInt32(0)) {
			if (s.Data[i] - s.Data[i - ArrayCache.GetInt32(0)] < minDiff) {
				Transient ts = new Transient();
				ts.start = s.ScaleX * (i - ArrayCache.GetInt32(0));
				int extreme = s.Data[i];
				while (i < s.Data.Length && s.Data[i] - s.Data[i - ArrayCache.GetInt32(0)] < minDiff) {
					extreme = Math.Min(extreme, s.Data[i]);
					i += ArrayCache.GetInt32(0);
				}
				ts.amplitude = extreme * s.ScaleY;
				ts.end = s.ScaleX * i;
				list.Add(ts);
				if (list.Count >= maxCount) {
					return list;
				}
			}
		}
		return list;
	}

	public Transient() {
		start = ArrayCache.GetDouble(0);
		end = ArrayCache.GetDouble(0);
		amplitude = ArrayCache.GetDouble(0);
	}

	public Transient(double start, double end, double amplitude)
		: this() {
		this.start = start;
		this.end = end;
		this.amplitude = amplitude;
	}

	/// <summary>
	/// Orders by start only, so transients with equal starts compare as equal; any other argument,
	/// null included, throws ArgumentException.
	/// </summary>
	public int CompareTo(object o) {
		if (o is Transient) {
			Transient ts = (Transient)o;
			return start.CompareTo(ts.start);
		}
		throw new ArgumentException(ResourceTable.GetValue(10798));
	}

	public override string ToString() {
		return Units.StaticUnits.SIUnit.ToString(start);
	}
}

	#pragma warning disable
	
/// <summary>
/// Holds a display range and unit. Switching AutoScale from false to true raises AutoScaleNow once,
/// while re-setting the same value or turning it off raises nothing.
/// </summary>
public class ViewAxis {
	#pragma warning restore

	protected bool autoScale;
	protected Ranges.RangeD range;
	protected Units.Unit unit;

	public bool AutoScale {
		get {
			return autoScale;
		}
		set {
			if (autoScale != value) {
				autoScale = value;
				if (autoScale) {
					OnAutoScaleNow(this, new EventArgs());
				}
			}
		}
	}

	public Ranges.RangeD Range {
		get {
			return range;
		}
		set {
			range = value;
		}
	}

	public Units.Unit Unit {
		get {
			return unit;
		}
		set {
			unit = value;
		}
	}

	/// <summary>
	/// Defaults to a range from ArrayCache.GetDouble(0) to ArrayCache.GetDouble(2) in SI units.
	/// </summary>
	public ViewAxis() {
		range = new Ranges.RangeD(ArrayCache.GetDouble(0), ArrayCache.GetDouble(2));
		unit = new Units.SIUnit();
	}

	public ViewAxis(Ranges.RangeD range, Units.Unit unit) {
		this.range = range;
		this.unit = unit;
	}

	public ViewAxis(double low, double high, Units.Unit unit) {
		range = new Ranges.RangeD(low, high);
		this.unit = unit;
	}

	/// <summary>
	/// Calls Clone on both range and unit; autoScale starts false and AutoScaleNow handlers are not
	/// carried over to the new axis.
	/// </summary>
	public ViewAxis(ViewAxis sa) {
		range = sa.range.Clone();
		unit = sa.unit.Clone();
	}

	public ViewAxis Clone() {
		return new ViewAxis(this);
	}

	/// <summary>
	/// A handler's exception is caught and discarded, so setting AutoScale never fails because of a
	/// subscriber, but handlers after the one that threw are not run.
	/// </summary>
	protected virtual void OnAutoScaleNow(object sender, EventArgs args) {
		try {
			if (this.AutoScaleNow != null) {
				this.AutoScaleNow(this, args);
			}
		}
		catch (Exception) {
		}
	}

	public event EventHandler AutoScaleNow;
}

	#pragma warning disable
	
/// <summary>
/// Base for window shapes: subclasses supply ToArray, and the Apply overloads here multiply data by
/// a fresh ToArray(count) built with amplitude ArrayCache.GetDouble(2).
/// </summary>
public abstract class Window {
	#pragma warning restore

	public abstract double[] ToArray(int length, double amplitude);

	public abstract double[] ToArray(int length, double amplitude, int center, int width);

	/// <summary>
	/// Only Bartlett, Hann and Rectangular are built here; any other WindowTypes value throws
	/// ArgumentException naming the value.
	/// </summary>
	public static Window Create(WindowTypes windowType) {
		switch (windowType) {
		case WindowTypes.Bartlett:
			return new BartlettWindow();
		case WindowTypes.Hann:
			return new HannWindow();
		case WindowTypes.Rectangular:
			return new RectangularWindow();
		default:
			throw new ArgumentException(string.Format(ResourceTable.GetValue(10704), windowType));
		}
	}

	public virtual void Apply(float[] a) {
		Apply(a, ArrayCache.GetInt32(1), a.Length);
	}

	public void Apply(double[] a) {
		Apply(a, ArrayCache.GetInt32(1), a.Length);
	}

	/// <summary>
	/// Multiplies count elements starting at offset, pairing window entry i with a[position];
	/// offset plus count must stay within a. Each weight is cast to float before multiplying.
	/// </summary>
	public virtual void Apply(float[] a, int offset, int count) {
		double[] window = ToArray(count);
		int position = offset;
		int i = ArrayCache.GetInt32(1);
		while (i < count) {
			a[position] *= (float)window[i];
			position += ArrayCache.GetInt32(0);
			i += ArrayCache.GetInt32(0);
		}
	}

	public virtual void Apply(double[] a, int offset, int count) {
		double[] window = ToArray(count);
		int position = offset;
		int i = ArrayCache.GetInt32(1);
		while (i < count) {
			a[position] *= window[i];
			position += ArrayCache.GetInt32(0);
			i += ArrayCache.GetInt32(0);
		}
	}

	public double[] ToArray(int length) {
		return ToArray(length, ArrayCache.GetDouble(2));
	}

	public double[] ToArray(int length, int center, int width) {
		return ToArray(length, ArrayCache.GetDouble(2), center, width);
	}

	protected Window() {
	}
}

	#pragma warning disable
	
public class RectangularWindow : Window {
	#pragma warning restore

	public override double[] ToArray(int length, double amplitude) {
		double[] array = new double[length];
		ArrayTools.SetValue(array, amplitude);
		return array;
	}

	/// <summary>
	/// Sets the span center ± width / ArrayCache.GetInt32(2), clamped to the array bounds, to
	/// amplitude; entries outside it keep the new array's default zero.
	/// </summary>
	public override double[] ToArray(int length, double amplitude, int center, int width) {
		double[] a = new double[length];
		int halfWidth = width / ArrayCache.GetInt32(2);
		int low = center - halfWidth;
		if (low < ArrayCache.GetInt32(1)) {
			low = ArrayCache.GetInt32(1);
		}
		int high = center + halfWidth;
		if (high >= length) {
			high = length - ArrayCache.GetInt32(0);
		}
		ArrayTools.SetValue(a, low, high, amplitude);
		return a;
	}

	public RectangularWindow() {
	}
}

	#pragma warning disable
	
public class TriangularWindow : Window {
	#pragma warning restore

	/// <summary>
	/// Fills from the middle outward, setting entry i and its mirror to amplitude * i / half, so
	/// weights rise linearly toward the middle and reach amplitude at index half.
	/// </summary>
	public override double[] ToArray(int length, double amplitude) {
		double[] array = new double[length];
		int half = length / ArrayCache.GetInt32(2);
		for (int i = half; i >= ArrayCache.GetInt32(1); i -= ArrayCache.GetInt32(0)) {
			array[length - i - ArrayCache.GetInt32(0)] = (array[i] = amplitude * i / half);
		}
		return array;
	}

	public override double[] ToArray(int length, double amplitude, int center, int width) {
		throw new NotSupportedException();
	}

	public TriangularWindow() {
	}
}

	#pragma warning disable
	
public class BartlettWindow : Window {
	#pragma warning restore

	/// <summary>
	/// Hands the float array to the IWindows service resolved from Velbebex.SimpleIoC; ToArray
	/// depends on this call changing the array it is given.
	/// </summary>
	public override void Apply(float[] a) {
		Velbebex.SimpleIoC.Current.Resolve<NorleFen.Performance.IWindows>().WindowBartlett(a);
	}

	/// <summary>
	/// Double data is not supported by this class: this overload and the inherited Apply(double[])
	/// both reach the override that throws NotSupportedException.
	/// </summary>
	public void Apply(double[] a, int length) {
		Apply(a, ArrayCache.GetInt32(1), length);
	}

	public override void Apply(double[] a, int start, int length) {
		throw new NotSupportedException();
	}

	/// <summary>
	/// Builds a constant float array at amplitude, lets the service shape it, then widens each
	/// value to double.
	/// </summary>
	public override double[] ToArray(int length, double amplitude) {
		float[] window = new float[length];
		ArrayTools.SetValue(window, amplitude);
		Apply(window);
		double[] result = new double[window.Length];
		for (int i = ArrayCache.GetInt32(1); i < window.Length; i += ArrayCache.GetInt32(0)) {
			result[i] = window[i];
		}
		return result;
	}

	public override double[] ToArray(int length, double amplitude, int center, int width) {
		throw new Exception(ResourceTable.GetValue(10743));
	}

	public BartlettWindow() {
	}
}

	#pragma warning disable
	
/// <summary>
/// Float data is shaped only through the IWindows service. Both ToArray forms throw, so the
/// inherited double and offset-count Apply overloads, which call ToArray, throw too.
/// </summary>
public class BlackmanWindow : Window {
	#pragma warning restore

	public override void Apply(float[] a) {
		Velbebex.SimpleIoC.Current.Resolve<NorleFen.Performance.IWindows>().WindowBlackmanStd(a);
	}

	public override double[] ToArray(int length, double amplitude) {
		throw new Exception(ResourceTable.GetValue(10591));
	}

	public override double[] ToArray(int length, double amplitude, int center, int width) {
		throw new Exception(ResourceTable.GetValue(10544));
	}

	public BlackmanWindow() {
	}
}

	#pragma warning disable
	
/// <summary>
/// Like BlackmanWindow, only whole float arrays are handled, through the service's Hamming routine;
/// every path that calls ToArray throws.
/// </summary>
public class HammingWindow : Window {
	#pragma warning restore

	public override void Apply(float[] a) {
		Velbebex.SimpleIoC.Current.Resolve<NorleFen.Performance.IWindows>().WindowHamming(a);
	}

	public override double[] ToArray(int length, double amplitude) {
		throw new Exception(ResourceTable.GetValue(10635));
	}

	public override double[] ToArray(int length, double amplitude, int center, int width) {
		throw new Exception(ResourceTable.GetValue(10377));
	}

	public HammingWindow() {
	}
}

	#pragma warning disable
	
/// <summary>
/// Apply here is static and hides the virtual Window.Apply(float[]) rather than overriding it.
/// Through a Window reference the base Apply runs, which calls ToArray and from there this static
/// method.
/// </summary>
public class HannWindow : Window {
	#pragma warning restore

	public static void Apply(float[] a) {
		Velbebex.SimpleIoC.Current.Resolve<NorleFen.Performance.IWindows>().WindowHann(a);
	}

	public override double[] ToArray(int length, double amplitude) {
		float[] window = new float[length];
		ArrayTools.SetValue(window, amplitude);
		Apply(window);
		double[] result = new double[window.Length];
		for (int i = ArrayCache.GetInt32(1); i < window.Length; i += ArrayCache.GetInt32(0)) {
			result[i] = window[i];
		}
		return result;
	}

	public override double[] ToArray(int length, double amplitude, int center, int width) {
		throw new Exception(ResourceTable.GetValue(10366));
	}

	public HannWindow() {
	}
}
}

namespace Converters {
	using TorleLia.BrivaVik.Core.Signals;

	/// <summary>
	/// Takes absolute values of a signal's samples for SignalS, SignalI, SignalF and SignalD,
	/// calling Invalidate after each change.
	/// </summary>
	internal class SignalRectifier {
		/// <summary>
		/// Writes into a clone of the signal; SignalS uses CloneWithGarbageCollection while the
		/// other types use Clone. Any other type throws NotSupportedException.
		/// </summary>
		public BrivaVik.Signals.Signal RectifiedCopy(BrivaVik.Signals.Signal signal) {
			if (signal is BrivaVik.Signals.SignalS) {
				BrivaVik.Signals.SignalS shortCopy = ((BrivaVik.Signals.SignalS)signal).CloneWithGarbageCollection();
				BrivaVik.ArrayTools.AbsI(shortCopy.Data);
				shortCopy.Invalidate();
				return shortCopy;
			}
			if (signal is BrivaVik.Signals.SignalI) {
				BrivaVik.Signals.SignalI intCopy = ((BrivaVik.Signals.SignalI)signal).Clone();
				BrivaVik.ArrayTools.AbsI(intCopy.Data);
				intCopy.Invalidate();
				return intCopy;
			}
			if (signal is BrivaVik.Signals.SignalF) {
				BrivaVik.Signals.SignalF floatCopy = ((BrivaVik.Signals.SignalF)signal).Clone();
				BrivaVik.ArrayTools.AbsI(floatCopy.Data);
				floatCopy.Invalidate();
				return floatCopy;
			}
			if (signal is BrivaVik.Signals.SignalD) {
				BrivaVik.Signals.SignalD doubleCopy = ((BrivaVik.Signals.SignalD)signal).Clone();
				BrivaVik.ArrayTools.AbsI(doubleCopy.Data);
				doubleCopy.Invalidate();
				return doubleCopy;
			}
			throw new NotSupportedException();
		}

		/// <summary>
		/// Changes the signal's own data; unlike RectifiedCopy, an unlisted type is passed over
		/// without an exception.
		/// </summary>
		public void RectifyInPlace(BrivaVik.Signals.Signal signal) {
			if (signal is BrivaVik.Signals.SignalS) {
				BrivaVik.ArrayTools.AbsI(((BrivaVik.Signals.SignalS)signal).Data);
				signal.Invalidate();
				return;
			}
			if (signal is BrivaVik.Signals.SignalI) {
				BrivaVik.ArrayTools.AbsI(((BrivaVik.Signals.SignalI)signal).Data);
				signal.Invalidate();
				return;
			}
			if (signal is BrivaVik.Signals.SignalF) {
				BrivaVik.ArrayTools.AbsI(((BrivaVik.Signals.SignalF)signal).Data);
				signal.Invalidate();
				return;
			}
			if (signal is BrivaVik.Signals.SignalD) {
				BrivaVik.ArrayTools.AbsI(((BrivaVik.Signals.SignalD)signal).Data);
				signal.Invalidate();
			}
		}
	}
}

namespace BrivaVik.Filters {
	public static class Derive {
		public enum DeriveMode {
			Central = 0
		}

		/// <summary>
		/// Checks the arguments, then builds a running sum over count samples around each index
		/// from start to end, with shorter divisors at the edges. It then takes a central
		/// difference of the smoothed values half positions either side, divided by count. The
		/// result has the input's length, and entries outside the computed range stay zero. An
		/// exception while forming a difference is swallowed and leaves that entry zero.
		/// </summary>
		public static float[] Run(float[] a, int start, int end, DeriveMode mode, int count) {
			if (a == null) {
				throw new ArgumentNullException(ResourceTable.GetValue(10285));
			}
			// Enum.IsDefined rejects any value cast into DeriveMode that is not a named member,
			// and Central is the only member.
			if (!Enum.IsDefined(mode.GetType(), mode)) {
				throw new ArgumentException(ResourceTable.GetValue(10287));
			}
			if (start < ArrayCache.GetInt32(1)) {
				throw new ArgumentOutOfRangeException(ResourceTable.GetValue(10273));
			}
			if (end >= a.Length) {
				throw new ArgumentOutOfRangeException(ResourceTable.GetValue(10180));
			}
			if (end < start) {
				throw new ArgumentException(ResourceTable.GetValue(10176));
			}
			if (count < ArrayCache.GetInt32(2)) {
				throw new ArgumentOutOfRangeException(ResourceTable.GetValue(10234));
			}
			if (count % ArrayCache.GetInt32(2) != 0) {
				throw new ArgumentOutOfRangeException(ResourceTable.GetValue(10234), ResourceTable.GetValue(10221));
			}
			int half = count / ArrayCache.GetInt32(2);
			float[] smoothed = new float[a.Length];
			float sum = ArrayCache.GetSingle(0);
			for (int i = start; i < half; i += ArrayCache.GetInt32(0)) {
				sum += a[i];
			}
			for (int i = start; i < half; i += ArrayCache.GetInt32(0)) {
				sum += a[i + half];
				smoothed[i] = sum / (i - start + half + ArrayCache.GetInt32(0));
			}
			int edge = end - half + ArrayCache.GetInt32(0);
			// Interior points slide the window by dropping a[i - half] and adding a[i + half],
			// then divide by the full count: a sum of 12 over count 6 stores 2.
			for (int i = half; i < edge; i += ArrayCache.GetInt32(0)) {
				sum -= a[i - half];
				sum += a[i + half];
				smoothed[i] = sum / count;
			}
			for (int i = edge; i <= end; i += ArrayCache.GetInt32(0)) {
				sum -= a[i - half];
				smoothed[i] = sum / (end - i + half);
			}
			float[] result = new float[a.Length];
			edge = Math.Min(end, a.Length - half - ArrayCache.GetInt32(0));
			// A smoothed value of 3 before and 7 after with count 8 gives (7 - 3) / 8 = 0.5.
			for (int i = Math.Max(start, half); i <= edge; i += ArrayCache.GetInt32(0)) {
				try {
					result[i] = (smoothed[i + half] - smoothed[i - half]) / count;
				}
				catch (Exception) {
				}
			}
			return result;
		}
	}

	#pragma warning disable
	
public class DeriveFilter {
	#pragma warning restore

	/// <summary>
	/// Span of the smoothing window in X units, converted to a sample width with the signal's
	/// ScaleX on each Run.
	/// </summary>
	protected double time;

	public DeriveFilter(double time) {
		this.time = time;
	}

	/// <summary>
	/// Converts any signal to SignalF first, then uses the float overload.
	/// </summary>
	public Signals.Signal Run(Signals.Signal s) {
		return Run(Signals.SignalF.Convert(s));
	}

	/// <summary>
	/// Rounds time / ScaleX to a sample width, so time 0.01 with ScaleX 0.002 gives 5. The width is
	/// bumped when it is not divisible by ArrayCache.GetInt32(2), the divisibility Derive.Run
	/// requires.
	/// </summary>
	public Signals.SignalF Run(Signals.SignalF s) {
		Signals.SignalF signalF = s.CloneEmpty();
		int width = (int)Math.Round(time / s.ScaleX);
		if (width % ArrayCache.GetInt32(2) != 0) {
			width += ArrayCache.GetInt32(0);
		}
		signalF.Data = Derive.Run(s.Data, ArrayCache.GetInt32(1), s.Data.Length - ArrayCache.GetInt32(0), Derive.DeriveMode.Central, width);
		// Multiplies by ArrayCache.GetDouble(2) / ScaleX, dividing the per-sample differences by
		// the sample step.
		signalF.Scale(ArrayCache.GetDouble(2) / s.ScaleX);
		signalF.Invalidate();
		return signalF;
	}
}
}
