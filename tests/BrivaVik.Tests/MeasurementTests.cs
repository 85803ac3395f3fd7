using System;
using System.Linq;
using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using Xunit;

namespace BrivaVik.Tests
{
	/// <summary> Measurements on signals made here: crossings, turning points, pulse width, histogram, square wave. </summary>
	public class MeasurementTests
	{
		public MeasurementTests()
		{
			MelnoZa.Bootstrap.RegisterTypes();
		}

		/// <summary> amplitude * sin(2 pi f t) sampled every dt seconds. </summary>
		private static SignalF Sine(int n, double dt, double f, double amplitude)
		{
			var data = new float[n];
			for (int i = 0; i < n; i++) data[i] = (float)(amplitude * Math.Sin(2 * Math.PI * f * i * dt));
			return new SignalF(data) { ScaleX = dt, UnitX = StaticUnits.Time };
		}

		/// <summary> A square wave between 0 and high volts (raw counts of 1 mV) with the given period and high time in samples. </summary>
		private static SignalS Square(int n, int period, int highSamples, short high)
		{
			var data = new short[n];
			for (int i = 0; i < n; i++) data[i] = (short)((i % period) < highSamples ? high : 0);
			return new SignalS(data) { ScaleX = 0.001, ScaleY = 0.001, UnitX = StaticUnits.Time };
		}

		[Fact]
		public void Crossings_FindsRisingFallingAndBothAtTheirTimes()
		{
			// 5 Hz for one second at 1 kHz: rising through 0.5 shortly after each period start.
			SignalF s = Sine(1000, 0.001, 5, 1.0);

			double[] rising = Crossings.Find(s, 0.5, CrossingTypes.Positive);
			double[] falling = Crossings.Find(s, 0.5, CrossingTypes.Negative);
			double[] both = Crossings.Find(s, 0.5, CrossingTypes.Both);

			Assert.Equal(5, rising.Length);
			Assert.Equal(5, falling.Length);
			Assert.Equal(10, both.Length);
			// sin(2 pi 5 t) = 0.5 at t = 1/60 s; the first sample above it is at 17 ms.
			Assert.Equal(0.017, rising[0], 9);
			Assert.Equal(0.217, rising[1], 9);
			Assert.True(falling[0] > rising[0] && falling[0] < 0.1);
		}

		[Fact]
		public void Crossings_WithThresholds_IgnoreNoiseInsideTheBand()
		{
			// Rises through 1.0, wobbles around it inside a 0.2 band, then rises clear: one crossing.
			var data = new double[] { 0, 0, 1.05, 0.95, 1.05, 0.95, 2, 2 };
			Signal d = new SignalD(data) { ScaleX = 1 };
			Signal f = SignalF.Convert(d);

			Assert.Equal(new[] { 2.0 }, Crossings.Find(d, 1.0, 0.0, 0.2, CrossingTypes.Positive));
			Assert.Equal(new[] { 2.0 }, Crossings.Find(f, 1.0, 0.0, 0.2, CrossingTypes.Positive));
		}

		[Fact]
		public void TurningPoints_FindTheExtremesAndAlternateMaximaAndMinima()
		{
			SignalF s = Sine(2000, 0.001, 2, 3.0);

			PointD max = TurningPoints.FindMaximum(s);
			PointD min = TurningPoints.FindMinimum(s);
			TurningPoint[] turns = TurningPoints.FindMinAndMax(s);

			Assert.Equal(3.0, max.Y, 3);
			Assert.Equal(0.125, max.X, 3);
			Assert.Equal(-3.0, min.Y, 3);
			Assert.Equal(0.375, min.X, 3);
			Assert.True(turns.Length >= 3, "turning points " + turns.Length);
			for (int i = 1; i < turns.Length; i++)
				Assert.NotEqual(turns[i - 1].Type, turns[i].Type);
			TurningPoint firstMax = turns.First(t => t.Type == TurningPointType.Maximum);
			Assert.InRange(firstMax.X, 0.09, 0.16);
		}

		[Fact]
		public void TurningPoints_FindMinAndMax_SignalShorterThanTheSlopeSpan_GivesNone()
		{
			SignalF s = Sine(20, 0.001, 25, 1.0);

			Assert.Empty(TurningPoints.FindMinAndMax(s));
		}

		[Fact]
		public void TurningPoints_FindMaximumOfRanges_GivesTheLargestHighBound()
		{
			var ranges = new System.Collections.Generic.List<IRange<int>> { new Range<int>(1, 5), new Range<int>(-3, 9), new Range<int>(2, 4) };

			TurningPoints.FindMaximum(ranges, out int max, out int index);

			Assert.Equal(9, max);
			Assert.Equal(1, index);
		}

		[Fact]
		public void PulseWidth_MeasuresTheHighTimeOfEachCompleteCycle()
		{
			// Period 20 ms, high for 5 ms.
			SignalS s = Square(200, 20, 5, 5000);

			XYSignalD widths = new PulseWidth(PulseWidth.PulseWidthMode.HighPulseWidth).Run(s);
			XYSignalD lows = new PulseWidth(PulseWidth.PulseWidthMode.LowPulseWidth).Run(s);
			XYSignalD firstTwo = new PulseWidth(PulseWidth.PulseWidthMode.HighPulseWidth, 2).Run(s);

			// The signal starts high, so the partial first pulse is not measured.
			Assert.Equal(9, widths.DataLength);
			Assert.All(widths.Data.Take(widths.DataLength), p => Assert.Equal(0.005, p.Y, 9));
			Assert.Equal(0.020, widths.Data[0].X, 9);
			Assert.Same(StaticUnits.Time, widths.UnitY);
			Assert.All(lows.Data.Take(lows.DataLength), p => Assert.Equal(0.015, p.Y, 9));
			Assert.Equal(2, firstTwo.DataLength);
		}

		[Fact]
		public void Histogram_CountsSamplesPerBin()
		{
			var s = new SignalF(new float[] { 0.1f, 0.2f, 1.5f, 1.6f, 1.7f, 3.9f }) { ScaleX = 1 };

			var h = (SignalI)Histogram.Calculate(s, new RangeD(0, 4), 4, Histogram.CalculationModes.EquidistantValue, Histogram.OutputScaling.RawCounts);

			Assert.Equal(new[] { 2, 3, 0, 1 }, h.Data);
			// Bins are centred on values (edges at +-0.5 of a unit), so the width is (4 + 1) / 4.
			Assert.Equal(1.25, h.ScaleX, 9);
			Assert.Equal(0.0, h.OffsetX, 9);
		}

		[Fact]
		public void Histogram_SampleAtTheTopOfAWideRange_FallsInTheLastBin()
		{
			var data = new float[101];
			for (int i = 0; i <= 100; i++) data[i] = i;

			var h = (SignalI)Histogram.Calculate(new SignalF(data) { ScaleX = 1 }, new RangeD(0, 100), 10, Histogram.CalculationModes.Normal);

			// Bins are 10.1 wide: 0..10 in the first, 91..100 in the last.
			Assert.Equal(new[] { 11, 10, 10, 10, 10, 10, 10, 10, 10, 10 }, h.Data);
		}

		[Fact]
		public void JobsThatNeedAHiddenConstant_FailWithTheResourceMessage()
		{
			// Duty cycles are labelled Percentage, and the square-wave levels are read through a
			// SignalI range: both units' constants are held in the resources this source lacks.
			SignalS s = Square(400, 40, 20, 5000);

			Assert.Throws<Converters.HiddenValueException>(() => new PulseWidth(PulseWidth.PulseWidthMode.HighDutyCycle).Run(s));
			var ex = Assert.Throws<Converters.HiddenValueException>(() => SquareWave.GetRange(s));
			Assert.Contains("resource this source does not include", ex.Message);
		}
	}
}
