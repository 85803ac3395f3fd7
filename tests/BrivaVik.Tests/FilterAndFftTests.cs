/*
 * Runs FilterF low-pass, high-pass and band-stop filters and the real FFT classes over synthetic
 * sine tones of known frequency and amplitude, so every expected delay, peak bin and RMS level can
 * be worked out by hand. Tone builds the inputs and Rms measures the outputs after the filter
 * start-up. xUnit creates a new instance for each test, so the constructor's registration runs
 * before every test body.
 */
using System;
using System.Linq;
using BrivaVik.Filters;
using BrivaVik.Signals;
using BrivaVik.Units;
using Xunit;

namespace BrivaVik.Tests
{
	/// <summary> FIR filters and real FFTs over the maths services the program registers. </summary>
	public class FilterAndFftTests
	{
		public FilterAndFftTests()
		{
			MelnoZa.Bootstrap.RegisterTypes();
		}

		/// <summary>
		/// Sample i is amplitude·sin(2π·f·i·dt); with f = 10 and dt = 0.001 one period spans 100
		/// samples.
		/// </summary>
		private static float[] Tone(int n, double dt, double f, double amplitude)
		{
			var data = new float[n];
			for (int i = 0; i < n; i++) data[i] = (float)(amplitude * Math.Sin(2 * Math.PI * f * i * dt));
			return data;
		}

		/// <summary>
		/// Skips the first samples so the filter start-up is not measured; LINQ Average throws if
		/// nothing is left.
		/// </summary>
		private static double Rms(float[] a, int from)
		{
			return Math.Sqrt(a.Skip(from).Select(v => (double)v * v).Average());
		}

		[Fact]
		public void LowPass_KeepsTheSlowToneAndRemovesTheFastOne()
		{
			const double dt = 0.001;
			float[] slow = Tone(2000, dt, 10, 1.0);
			float[] fast = Tone(2000, dt, 300, 1.0);
			var mixed = new SignalF(slow.Zip(fast, (a, b) => a + b).ToArray()) { ScaleX = dt, UnitX = StaticUnits.Time };

			FilterF lowPass = FilterF.LowPass(50, 1 / dt);
			SignalF filtered = lowPass.Run(mixed);

			Assert.Equal(mixed.Data.Length, filtered.Data.Length);
			// 1000 Hz / 50 Hz / 2 = 10 taps: the X origin moves back by half of them.
			Assert.Equal(-0.005, filtered.OffsetX, 9);
			// After the filter has settled only the 10 Hz tone (RMS 0.707) is left.
			Assert.InRange(Rms(filtered.Data, 100), 0.6, 0.78);
			// Sample 100 + i is compared with slow[95 + i], because the output lags by the 5
			// samples that match the −0.005 s offset.
			var residual = filtered.Data.Skip(100).Select((v, i) => v - slow[i + 100 - 5]).ToArray();
			Assert.True(Rms(residual, 0) < 0.15, "residual " + Rms(residual, 0));
		}

		[Fact]
		public void HighPassAndBandStop_RejectTheToneOutsideTheirPassBand()
		{
			const double dt = 0.001;
			var slow = new SignalF(Tone(2000, dt, 5, 1.0)) { ScaleX = dt };
			var hum = new SignalF(Tone(2000, dt, 100, 1.0)) { ScaleX = dt };

			// Taking the cutoffs as fractions of the 1 kHz rate, 0.15 is 150 Hz, far above the 5
			// Hz tone, and 0.08..0.12 spans 80..120 Hz around the 100 Hz hum.
			SignalF slowThroughHighPass = FilterF.HighPass(0.15, 29).Run(slow);
			SignalF humThroughBandStop = FilterF.BandStop(new Ranges.RangeD(0.08, 0.12), 101).Run(hum);

			Assert.True(Rms(slowThroughHighPass.Data, 100) < 0.1, "high pass " + Rms(slowThroughHighPass.Data, 100));
			Assert.True(Rms(humThroughBandStop.Data, 200) < 0.1, "band stop " + Rms(humThroughBandStop.Data, 200));
			// 0.6 of the sample rate lies above half of it, so construction is refused.
			Assert.Throws<ArgumentOutOfRangeException>(() => FilterF.LowPass(0.6, 11));
		}

		[Fact]
		public void Fft_SineShowsHalfItsAmplitudeAtItsFrequency()
		{
			const int n = 1024;
			const double dt = 0.001;
			// Bin spacing is 1 / (1024 · 0.001) ≈ 0.977 Hz, so 125 Hz lands exactly on bin 128
			// with no leakage, and amplitude 4 should peak at 2.
			var s = new SignalF(Tone(n, dt, 125, 4.0)) { ScaleX = dt, UnitX = StaticUnits.Time, UnitY = StaticUnits.Current };

			SignalF spectrum;
			using (var fft = new RDFTF(n))
				spectrum = fft.Run(s);

			int peak = Array.IndexOf(spectrum.Data, spectrum.Data.Max());
			Assert.Equal(n / 2, spectrum.Data.Length);
			Assert.Same(StaticUnits.Frequency, spectrum.UnitX);
			Assert.Equal(1.0 / (n * dt), spectrum.ScaleX, 9);
			Assert.Equal(125.0, peak * spectrum.ScaleX, 6);
			Assert.Equal(2.0, spectrum.Data[peak], 3);
		}

		[Fact]
		public void Fft_InRpm_ScalesTheFrequencyAxis()
		{
			// 256 samples at 10 ms give 0.390625 Hz bins. 12.5 Hz is bin 32, which is 12.5 · 60 =
			// 750 rpm.
			var s = new SignalF(Tone(256, 0.01, 12.5, 1.0)) { ScaleX = 0.01, UnitX = StaticUnits.Time };

			SignalF spectrum = new RDFTF(256).Run(s, FrequencyRpm.Instance);

			int peak = Array.IndexOf(spectrum.Data, spectrum.Data.Max());
			Assert.Same(FrequencyRpm.Instance, spectrum.UnitX);
			Assert.Equal(750.0, peak * spectrum.ScaleX, 6);
		}

		[Fact]
		public void Fft_ForwardThenInverse_GivesTheSignalBack()
		{
			// Three sine cycles over 64 samples plus a step of 0, 0.25, 0.5, 0.75, 1.0 that
			// repeats every five samples, so the round trip also covers DC and non-sinusoidal
			// content.
			float[] x = Tone(64, 1, 3.0 / 64, 1.0).Select((v, i) => v + 0.25f * (i % 5)).ToArray();
			var s = new SignalF(x) { ScaleX = 1 };
			var fft = new RDFTF(64);

			ZignalF z = fft.Forward(s);
			SignalF back = fft.Inverse(z);

			Assert.Equal(64 / 2 + 2, z.Data.Length);
			Assert.Equal(1.0 / 64, z.ScaleX, 12);
			for (int i = 0; i < x.Length; i++)
				Assert.Equal(x[i], back.Data[i], 4);
		}

		[Fact]
		public void DoubleFft_InverseOfTheForwardSpectrum_KeepsTheSampleSpacing()
		{
			var s = new SignalF(Tone(64, 0.001, 125, 1.0)) { ScaleX = 0.001 };

			// The double inverse must recover the 1 ms spacing from the float spectrum's 15.625 Hz
			// bin step.
			ZignalD spectrum = ZignalD.Convert(new RDFTF(64).Forward(s));
			SignalD back = new RDFTD(64).Inverse(spectrum);

			Assert.Equal(64, back.Data.Length);
			Assert.Equal(0.001, back.ScaleX, 12);
		}

		[Fact]
		public void SlidingFft_WindowLongerThanItsNearestPowerOfTwo_ShowsTheTone()
		{
			// A 0.3 s window at 1 kHz holds 300 samples, whose nearest power of two is 256.
			var s = new SignalF(Tone(2000, 0.001, 125, 1.0)) { ScaleX = 0.001, UnitX = StaticUnits.Time };

			// A 0.1 s step over 2 s of data gives the 20 rows checked below, and row 10 lies
			// mid-signal.
			Signal2F rows = new SlidingRDFTF(WindowTypes.Hann, 0.3, 0.1).Run(s, StaticUnits.Frequency);

			int peak = Enumerable.Range(0, rows.Data.GetLength(1)).OrderByDescending(j => rows.Data[10, j]).First();
			Assert.Equal(20, rows.Data.GetLength(0));
			Assert.Equal(125.0, peak * rows.ScaleY, 6);
		}

		[Fact]
		public void DoubleFft_AndNearestPowerOfTwo()
		{
			var d = new SignalD(Tone(512, 0.002, 62.5, 1.0).Select(v => (double)v).ToArray()) { ScaleX = 0.002, UnitX = StaticUnits.Time };

			SignalD spectrum = new RDFTD(512).Run(d);

			int peak = Array.IndexOf(spectrum.Data, spectrum.Data.Max());
			Assert.Equal(62.5, peak * spectrum.ScaleX, 6);
			// Rounds to the nearest power, not the next one up: 600 is 88 from 512 but 424 from
			// 1024.
			Assert.Equal(1024, FFT.GetNearestPow2(1000));
			Assert.Equal(2048, FFT.GetNearestPow2(2000));
			Assert.Equal(512, FFT.GetNearestPow2(600));
			Assert.Throws<ArgumentException>(() => new RDFTF(1000));
		}

		[Fact]
		public void Fft_FinalizerOfATransformWhoseConstructorThrew_DoesNotThrow()
		{
			// A length of 1000 makes the constructor throw before pSpec is set; the runtime still
			// finalizes that object, and an exception there ends the process.
			foreach (Type type in new[] { typeof(RDFTD), typeof(RDFTF) })
			{
				// Creates the object without running any constructor, leaving every field at its
				// default.
				object halfBuilt = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
				try
				{
					// Finalize is protected, hence reflection. An exception inside it arrives as a
					// TargetInvocationException and fails the test.
					type.GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(halfBuilt, null);
				}
				finally
				{
					// Keeps the GC from finalizing this object again later in the run.
					GC.SuppressFinalize(halfBuilt);
				}
			}
		}

		[Fact]
		public void ToDecibel_IsZeroAtTheReference()
		{
			var s = new SignalF(new float[] { 1, 10, 0.1f, 2 });

			// Each value is 20·log10(v / 2): 1 gives −6.0206, 10 gives 13.9794, 0.1 gives −26.0206
			// and 2 gives 0.
			SignalF db = FFT.ToDecibel(s, 2);

			Assert.Equal(new[] { -6.0206, 13.9794, -26.0206, 0.0 }, db.Data.Select(v => Math.Round((double)v, 4)).ToArray());
		}
	}
}
