/*
 * Builds small signals by hand, mostly ramps and short, byte or float arrays with chosen X and Y
 * scales and offsets, and checks what the signal containers do with them: arithmetic, cutting by
 * index or X position, resampling, conversion between sample types, binary save and load, CSV and
 * delimited-text export, and drawing. Where the sample type changes, the tests compare physical
 * values (OffsetY + raw * ScaleY, read through GetValue) rather than raw data, because a
 * conversion may change the raw numbers and the scale together. Some tests call
 * MelnoZa.Bootstrap.RegisterTypes before they use the signals. The export tests write to temporary
 * files and delete them in a finally block.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using Xunit;

namespace BrivaVik.Tests
{
	/// <summary> Signal containers: arithmetic, sub-signals, resampling, save/load and CSV export. </summary>
	public class SignalTests
	{
		/// <summary>
		/// Sample i holds the value i, so a value read back also names its index; the units are set
		/// so that a save and load can be checked to keep them.
		/// </summary>
		private static SignalF Ramp(int n, double scaleX)
		{
			var data = new float[n];
			for (int i = 0; i < n; i++) data[i] = i;
			return new SignalF(data) { ScaleX = scaleX, UnitX = StaticUnits.Time, UnitY = StaticUnits.Current };
		}

		[Fact]
		public void Arithmetic_AddsScalesAndOffsetsSampleBySample()
		{
			SignalF a = Ramp(8, 0.001);
			SignalF b = new SignalF(new float[] { 1, 1, 1, 1, 2, 2, 2, 2 }) { ScaleX = 0.001 };

			SignalF sum = a + b;
			SignalF scaled = a * 2.0;
			SignalF shifted = a + 0.5;
			SignalF diff = a - a;

			// At index 4 the ramp holds 4 and b holds 2, so the sum is 6.
			Assert.Equal(new float[] { 1, 2, 3, 4, 6, 7, 8, 9 }, sum.Data);
			Assert.Equal(new float[] { 0, 2, 4, 6, 8, 10, 12, 14 }, scaled.Data);
			Assert.Equal(new float[] { 0.5f, 1.5f, 2.5f, 3.5f, 4.5f, 5.5f, 6.5f, 7.5f }, shifted.Data);
			Assert.All(diff.Data, v => Assert.Equal(0f, v));
			// The operands are left as they were.
			Assert.Equal(7f, a.Data[7]);
		}

		[Fact]
		public void Stretch_MovesValuesRelativeToTheCentre()
		{
			SignalF a = Ramp(5, 1);
			// With both arguments 2, each value v becomes 2 + 2 * (v - 2): 0 gives -2 and 4 gives
			// 6.
			a.Stretch(2, 2);
			Assert.Equal(new float[] { -2, 0, 2, 4, 6 }, a.Data);
		}

		[Fact]
		public void SubSignal_ByIndexAndByTime_KeepsTheSamplesAndTheAxis()
		{
			SignalF a = Ramp(10, 0.5);
			a.OffsetX = 1.0;

			// Sample i sits at X = 1 + 0.5 * i, so indices 2 to 6 and X 2.0 to 4.0 select the same
			// four samples; both ends are exclusive.
			var byIndex = new SignalF(a, 2, 6);
			var byTime = new SignalF(a, 2.0, 4.0);

			Assert.Equal(new float[] { 2, 3, 4, 5 }, byIndex.Data);
			Assert.Equal(new float[] { 2, 3, 4, 5 }, byTime.Data);
			Assert.Equal(2.0, byTime.OffsetX);
			Assert.Equal(0.5, byTime.ScaleX);
			Assert.Same(StaticUnits.Time, byTime.UnitX);
			// An end index of 11 is past the ten samples and throws, while the next test shows
			// that an end of 10 is accepted.
			Assert.Throws<ArgumentOutOfRangeException>(() => new SignalF(a, 2, 11));

			// Any signal type: converted to float, then cut by X position.
			Signal scope = new SignalS(new short[] { 0, 10, 20, 30, 40 }) { ScaleX = 1, ScaleY = 0.5 };
			// The raw values scale by 0.5 to 0, 5, 10, 15, 20; X 1.0 to 3.0 keeps the samples at X
			// 1 and 2, giving 5 and 10, averaged to 7.5.
			var fromShort = new SignalF(scope, 1.0, 3.0);
			Assert.Equal(new float[] { 5, 10 }, fromShort.Data);
			Assert.Equal(7.5, fromShort.Average(new RangeD(1.0, 2.0)), 6);
			Assert.Equal(new RangeD(5, 10), fromShort.Range(new RangeD(1.0, 2.0)));
		}

		[Fact]
		public void SubSignal_ByIndexToTheEnd_KeepsTheLastSample()
		{
			SignalF a = Ramp(10, 0.5);

			Assert.Equal(new float[] { 7, 8, 9 }, new SignalF(a, 7, 10).Data);
		}

		[Fact]
		public void Resample_AveragesWhenShrinking_InterpolatesWhenGrowing()
		{
			SignalF a = Ramp(8, 1);

			SignalF down = a.Resample(4);
			SignalF up = new SignalF(new float[] { 0, 2, 4, 6 }) { ScaleX = 1 }.Resample(8);

			// The input spans 7 X units over 8 samples; spread over 4 output samples, that is 7 /
			// 4 = 1.75 per sample.
			Assert.Equal(4, down.Data.Length);
			Assert.Equal(7.0 / 4, down.ScaleX, 9);
			// Each output sample averages its window of two input samples and the first of the next.
			Assert.Equal(new float[] { 1, 3, 5, 6.5f }, down.Data);
			// Only the first seven upsampled values are compared: 0 to 6 rise by 1, halfway
			// between the input steps of 2.
			Assert.Equal(new float[] { 0, 1, 2, 3, 4, 5, 6 }, new ArraySegment<float>(up.Data, 0, 7));
			Assert.Throws<ArgumentOutOfRangeException>(() => a.Resample(0));
		}

		[Fact]
		public void Resample_ShortAndByteSignalsToFewerSamples_AveragesOverTheSameAxis()
		{
			MelnoZa.Bootstrap.RegisterTypes();
			var s = new SignalS(Enumerable.Range(0, 100).Select(i => (short)i).ToArray()) { ScaleX = 1, OffsetX = 5, ScaleY = 0.5, OffsetY = 1 };
			// The arguments are offset X, scale X, offset Y, scale Y and data, as the values
			// asserted across these tests bear out, so b describes the same axis as s.
			var b = new SignalB(5, 1, 1, 0.5, Enumerable.Range(0, 100).Select(i => (byte)i).ToArray());

			foreach (Signal1 r in new Signal1[] { s.Resample(10), b.Resample(10) })
			{
				Assert.Equal(10, r.Length);
				Assert.Equal(50, r is SignalS ? ((SignalS)r).Data[5] : ((SignalB)r).Data[5]);
				// The same X span and the same values.
				Assert.Equal(10, r.ScaleX);
				Assert.Equal(5, r.OffsetX);
				// Output index 5 holds raw 50, which gives 1 + 50 * 0.5 = 26, and sits at X = 5 +
				// 5 * 10 = 55.
				Assert.Equal(26, r.GetValue(5));
			}
		}

		[Fact]
		public void Resample_ToTheSameCount_GivesACopy()
		{
			var s = new SignalS(new short[] { 3, -7, 5 }) { ScaleX = 0.5, ScaleY = 0.1, OffsetY = 1 };
			var b = new SignalB(3, 1, 1, new byte[] { 3, 200, 5 });
			var f = new SignalF(new float[] { 3, -7, 5 });

			// Resampling to the sample count the signal already has must give back the same raw
			// data and values for each sample type.
			SignalS rs = s.Resample(3);
			Assert.Equal(s.Data, rs.Data);
			Assert.Equal(s.GetValue(1), rs.GetValue(1));
			Assert.Equal(b.Data, b.Resample(3).Data);
			Assert.Equal(f.Data, f.Resample(3).Data);
		}

		[Fact]
		public void SlidingAverage_AveragesTheWholeWindowAroundEachSample()
		{
			float[] a = { 1, 2, 3, 4, 5, 6 };

			// A window of one sample leaves every value unchanged.
			Assert.Equal(a, ArrayTools.SlidingAverage(a, 1));
			// The window is cut at both ends: (1 + 2) / 2 first, (5 + 6) / 2 last.
			Assert.Equal(new float[] { 1.5f, 2, 3, 4, 5, 5.5f }, ArrayTools.SlidingAverage(a, 3));
		}

		[Fact]
		public void SignalF_FromUnsignedShort_KeepsTheValues()
		{
			// Enough samples for the conversion's lookup table, and every raw code once.
			var raw = new ushort[1 << 17];
			// The cast to ushort wraps, so the second half of the array repeats the codes 0 to
			// 65535.
			for (int i = 0; i < raw.Length; i++) raw[i] = (ushort)i;

			SignalF f = SignalF.Convert(new SignalUS(0, 1, 2, 0.5, raw));

			for (int i = 0; i < raw.Length; i++)
				Assert.Equal(2 + raw[i] * 0.5f, f.Data[i]);
		}

		[Fact]
		public void SignalS_FromUnsignedShort_KeepsTheValues()
		{
			var raw = new ushort[] { 0, 20, 0x8000, 65535 };

			SignalS s = SignalS.Convert(new SignalUS(0, 1, 2, 0.5, raw));

			for (int i = 0; i < raw.Length; i++)
				Assert.Equal(2 + raw[i] * 0.5, s.OffsetY + s.Data[i] * s.ScaleY, 9);
		}

		[Fact]
		public void Concatenate_ShortSignalsWithDifferentYOffsets_KeepsEachValue()
		{
			MelnoZa.Bootstrap.RegisterTypes();
			var a = new SignalS(new short[] { 100, 200 }) { ScaleX = 1, ScaleY = 0.01 };
			var b = new SignalS(new short[] { 100, 200 }) { ScaleX = 1, ScaleY = 0.01, OffsetY = 1 };

			SignalS c = SignalS.Concatenate(a, b);

			// a holds 1.0 and 2.0; b, with OffsetY 1, holds 2.0 and 3.0, and the joined signal
			// must keep both offsets' values.
			Assert.Equal(new[] { 1.0, 2.0, 2.0, 3.0 }, Enumerable.Range(0, 4).Select(i => Math.Round(c.GetValue(i), 3)));
		}

		[Fact]
		public void Concatenate_ByteSignalsWithDifferentYScales_KeepsEachValue()
		{
			MelnoZa.Bootstrap.RegisterTypes();
			var a = new SignalB(0, 1, 0, 1, new byte[] { 10, 20 });
			var b = new SignalB(0, 1, 0, 2, new byte[] { 10, 20 });

			SignalB c = SignalB.Concatenate(a, b);

			// b's ScaleY of 2 doubles its raw values to 20 and 40.
			Assert.Equal(new[] { 10.0, 20.0, 20.0, 40.0 }, Enumerable.Range(0, 4).Select(i => Math.Round(c.GetValue(i))));
		}

		[Fact]
		public void Add_SignalsWithYOffsets_SumsTheValues()
		{
			MelnoZa.Bootstrap.RegisterTypes();
			var a = new SignalS(new short[] { 100, 200 }) { ScaleY = 0.01, OffsetY = 1 };
			var b = new SignalS(new short[] { 10, 20 }) { ScaleY = 0.01, OffsetY = 2 };
			Assert.Equal(new RangeD(2, 3), a.RangeY);

			SignalS sum = a + b;

			// a is 2.0 and 3.0, b is 2.1 and 2.2, so the sums are 4.1 and 5.2.
			Assert.Equal(new[] { 4.1, 5.2 }, Enumerable.Range(0, 2).Select(i => Math.Round(sum.GetValue(i), 6)));
			Assert.Equal(new RangeD(4.1, 5.2), new RangeD(Math.Round(sum.RangeY.Low, 6), Math.Round(sum.RangeY.High, 6)));
			Assert.Equal(5.0, (new SignalI(new[] { 1 }) { OffsetY = 1 } + new SignalI(new[] { 2 }) { OffsetY = 1 }).GetValue(0));
			// The ushort signals hold 1 + 1 = 2 and 2 + 1 = 3, which add to 5.
			Assert.Equal(5.0, (new SignalUS(0, 1, 1, 1, new ushort[] { 1 }) + new SignalUS(0, 1, 2, 1, new ushort[] { 1 })).GetValue(0));
		}

		[Fact]
		public void Subtract_SignalsWithYOffsets_SubtractsTheValues()
		{
			var a = new SignalS(new short[] { 100, 200 }) { ScaleY = 0.01, OffsetY = 1 };
			var b = new SignalS(new short[] { 10, 20 }) { ScaleY = 0.01, OffsetY = 2 };

			SignalS diff = a - b;

			// 2.0 - 2.1 = -0.1 and 3.0 - 2.2 = 0.8.
			Assert.Equal(new[] { -0.1, 0.8 }, Enumerable.Range(0, 2).Select(i => Math.Round(diff.GetValue(i), 6)));
			// Short signals with different Y scales are not subtracted: the call throws
			// NotImplementedException.
			Assert.Throws<NotImplementedException>(() => a - new SignalS(new short[] { 10, 20 }) { ScaleY = 0.02 });
			Assert.Equal(3.0, (new SignalI(new[] { 5 }) { OffsetY = 1 } - new SignalI(new[] { 2 }) { OffsetY = 1 }).GetValue(0));
			// (1 + 5) - (2 + 2) = 2; with different Y scales, the next line throws
			// ArgumentException instead.
			Assert.Equal(2.0, (new SignalUS(0, 1, 1, 1, new ushort[] { 5 }) - new SignalUS(0, 1, 2, 1, new ushort[] { 2 })).GetValue(0));
			Assert.Throws<ArgumentException>(() => new SignalUS(0, 1, 0, 1, new ushort[] { 5 }) - new SignalUS(0, 1, 0, 2, new ushort[] { 2 }));
		}

		[Fact]
		public void SignalB_FromShort_KeepsTheValuesToTheTopByte()
		{
			var s = new SignalS(new short[] { -1000, 0, 1000, 32767 }) { ScaleY = 0.5, OffsetY = 3 };

			var b = new SignalB(s);

			// Only the top byte survives: -1000 shifted right by 8 is -4, so -4 * 256 * 0.5 =
			// -512; 1000 gives 3 * 256 * 0.5 = 384; 32767 gives 127 * 256 * 0.5 = 16256.
			Assert.Equal(new[] { 3 - 512.0, 3, 3 + 384, 3 + 16256 }, Enumerable.Range(0, 4).Select(b.GetValue));
		}

		[Fact]
		public void SignalB_FromInt_KeepsNegativeValues()
		{
			var s = new SignalI(new[] { -0x01000000, 0, 0x7F000000 }) { ScaleY = 1.0 / 0x01000000 };

			var b = new SignalB(s);

			// The top byte of -0x01000000 is -1, so the sign is kept; 0x7F000000 gives 127.
			Assert.Equal(new[] { -1.0, 0, 127 }, Enumerable.Range(0, 3).Select(b.GetValue));
		}

		[Fact]
		public void SignalS_FromInt_KeepsLargeValuesToTheTop16Bits()
		{
			var s = new SignalI(new[] { -0x40000000, 0, 0x7FFF0000 }) { ScaleY = 1.0 / 0x10000 };

			// 0x7FFF0000 keeps its top 16 bits, 0x7FFF, which scales by 1 / 0x10000 to 32767;
			// -0x40000000 gives -16384.
			Assert.Equal(new[] { -16384.0, 0, 32767 }, Enumerable.Range(0, 3).Select(new SignalS(s).GetValue));
		}

		[Fact]
		public void SignalSB_CastFromByteAndUnsignedShort_KeepsTheValues()
		{
			var b = (SignalSB)new SignalB(0, 1, 3, 0.5, new byte[] { 0, 128, 255 });
			var us = (SignalSB)new SignalUS(0, 1, 2, 0.5, new ushort[] { 0, 0x8000, 0xFF00 });

			Assert.Equal(new[] { 3.0, 67, 130.5 }, Enumerable.Range(0, 3).Select(b.GetValue));
			// 3 + 255 * 0.5 = 130.5; 2 + 0x8000 * 0.5 = 16386 and 2 + 0xFF00 * 0.5 = 32642.
			Assert.Equal(new[] { 2.0, 16386, 32642 }, Enumerable.Range(0, 3).Select(us.GetValue));
		}

		[Fact]
		public void SignalUS_CastFromSignedByteAndByte_KeepsTheValues()
		{
			var sb = (SignalUS)new SignalSB(0, 1, 3, 0.5, new sbyte[] { -128, 0, 127 });
			var b = (SignalUS)new SignalB(0, 1, 3, 0.5, new byte[] { 0, 128, 255 });

			// 3 + (-128) * 0.5 = -61 and 3 + 127 * 0.5 = 66.5.
			Assert.Equal(new[] { -61.0, 3, 66.5 }, Enumerable.Range(0, 3).Select(sb.GetValue));
			Assert.Equal(new[] { 3.0, 67, 130.5 }, Enumerable.Range(0, 3).Select(b.GetValue));
		}

		[Fact]
		public void Signal2F_CloneAndCloneEmpty_GiveSignal2F()
		{
			var s = new Signal2F(2, 3, 0.5, 0.25, new float[,] { { 1, 2, 3 }, { 4, 5, 6 } });

			Assert.Equal(6f, s.Clone().Data[1, 2]);
			// The fourth constructor argument is the Y scale, and an empty clone keeps it.
			Assert.Equal(0.25, s.CloneEmpty().ScaleY);
		}

		[Fact]
		public void SaveAndLoad_BinaryWithGZip_GivesTheSameSignal()
		{
			SignalF f = Ramp(1000, 0.0001);
			f.OffsetX = -0.05;
			f.Text = "battery current";
			var d = new SignalD(new double[] { 1.5, -2.25, 3e-9, 4e6 }) { ScaleX = 0.25, UnitX = StaticUnits.Time, UnitY = StaticUnits.Temperature };
			var scope = new SignalS(new short[] { -32768, -1, 0, 1, 32767, 1200 }) { ScaleX = 1e-6, ScaleY = 0.0005, OffsetY = 0.1, UnitX = StaticUnits.Time };

			var ms = new MemoryStream();
			var bw = new BinaryWriter(ms);
			// Three signals of different types go into one stream back to back and must be read in
			// the same order.
			f.Save(bw);
			d.Save(bw);
			scope.Save(bw);
			bw.Flush();
			long written = ms.Length;
			ms.Position = 0;
			var br = new BinaryReader(ms);
			var f2 = new SignalF(br);
			var d2 = new SignalD(br);
			var scope2 = new SignalS(br);

			// 1000 ramp samples compress well below their 4000 raw bytes.
			Assert.True(written < 2000, "written " + written);
			Assert.Equal(f.Data, f2.Data);
			Assert.Equal(f.OffsetX, f2.OffsetX);
			Assert.Equal(f.ScaleX, f2.ScaleX);
			Assert.Equal("battery current", f2.Text);
			Assert.Same(StaticUnits.Time, f2.UnitX);
			Assert.Same(StaticUnits.Current, f2.UnitY);
			Assert.Equal(d.Data, d2.Data);
			Assert.Same(StaticUnits.Temperature, d2.UnitY);
			Assert.Equal(scope.Data, scope2.Data);
			Assert.Equal(0.0005, scope2.ScaleY);
			Assert.Equal(0.1, scope2.OffsetY);
			// The stream is fully consumed, so each reader took exactly the bytes its signal
			// wrote.
			Assert.Equal(ms.Length, ms.Position);
		}

		[Fact]
		public void SaveAndLoad_EmptySignalFirst_LeavesTheNextSignalReadable()
		{
			var ms = new MemoryStream();
			var bw = new BinaryWriter(ms);
			new SignalS(new short[0]).Save(bw);
			new SignalS(new short[] { 7, 8 }).Save(bw);
			bw.Flush();
			ms.Position = 0;
			var br = new BinaryReader(ms);

			Assert.Empty(new SignalS(br).Data);
			// The empty signal is read back, and the second signal must start right after it.
			Assert.Equal(new short[] { 7, 8 }, new SignalS(br).Data);
		}

		[Fact]
		public void SaveAndLoad_SignedByteSignal_GivesTheSameSignal()
		{
			var sb = new SignalSB(0, 0.5, 1, 2, new sbyte[] { -3, 0, 4, 9 });
			var ms = new MemoryStream();
			var bw = new BinaryWriter(ms);
			sb.Save(bw);
			bw.Flush();
			ms.Position = 0;

			// A default instance is filled by Load from the stream, rather than being built from
			// the reader.
			var loaded = new SignalSB();
			loaded.Load(new BinaryReader(ms));

			Assert.Equal(sb.Data, loaded.Data);
			Assert.Equal(2.0, loaded.ScaleY);
			Assert.Equal(1.0, loaded.OffsetY);
		}

		[Fact]
		public void Load_TruncatedCompressedData_Throws()
		{
			var ms = new MemoryStream();
			var bw = new BinaryWriter(ms);
			Ramp(1000, 1).Save(bw);
			bw.Flush();
			// The last 100 bytes of the compressed data are cut off.
			var cut = new MemoryStream(ms.ToArray(), 0, (int)ms.Length - 100);

			// Any exception type is accepted, but its message must say that the signal could not
			// be loaded.
			var ex = Assert.ThrowsAny<Exception>(() => new SignalF(new BinaryReader(cut)));
			Assert.Contains("could not be loaded", ex.Message);
		}

		[Fact]
		public void CsvExport_WritesTitlesAndOneRowPerSample()
		{
			var s = new SignalS(new short[] { 10, 20, -5 }) { ScaleX = 0.5, OffsetX = 2, ScaleY = 0.1, OffsetY = 1 };
			string file = Path.GetTempFileName();
			try
			{
				SignalExport.ToCSV(file, "Time", "Volts", s);
				string[] lines = File.ReadAllLines(file);

				// One header line plus one line for each of the three samples.
				Assert.Equal(4, lines.Length);
				Assert.Equal("\"Time\",\"Volts\"", lines[0]);
				Assert.Equal(new[] { 2.0, 2.0 }, Parse(lines[1]));
				Assert.Equal(new[] { 2.5, 3.0 }, Parse(lines[2]));
				// X = 2 + 0.5 * i and value = 1 + 0.1 * raw: -5 at index 2 gives X 3.0 and value
				// 0.5.
				Assert.Equal(new[] { 3.0, 0.5 }, Parse(lines[3]));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void Draw_FullMethod_FillsTheCanvasColumns()
		{
			var data = new double[1000];
			for (int i = 0; i < data.Length; i++) data[i] = Math.Sin(i / 30.0);
			var s = new SignalD(data) { ScaleX = 0.001 };
			var canvas = new Rectangle(20, 10, 200, 100);
			using (var bmp = new Bitmap(300, 200))
			using (var g = Graphics.FromImage(bmp))
			{
				// The canvas covers columns 20 to 219, and the whole X range of the signal is
				// mapped onto it.
				s.Draw(g, canvas, s.RangeX, new RangeD(-1.2, 1.2), canvas, Pens.Black, DrawingMethods.full);
				Func<int, bool> drawn = x => Enumerable.Range(0, bmp.Height).Any(y => bmp.GetPixel(x, y).A > 0);

				// Column 19, just left of the canvas, stays empty, while both edge columns of the
				// canvas hold ink.
				Assert.False(drawn(canvas.Left - 1));
				Assert.True(drawn(canvas.Left));
				Assert.True(drawn(canvas.Right - 1));
			}
		}

		[Fact]
		public void Draw_ZoomedRangeWithMoreSamplesThanPixels_DrawsOnlyTheVisibleSamples()
		{
			MelnoZa.Bootstrap.RegisterTypes();
			// 0 for the first half, 100 for the second; the view shows the second half only.
			var data = new short[1000];
			for (int i = 500; i < data.Length; i++) data[i] = 100;
			Signal1[] signals =
			{
				new SignalS(data) { ScaleX = 1 },
				new SignalB(0, 1, 0, 1, data.Select(v => (byte)v).ToArray()),
				new SignalSB(0, 1, 0, 1, data.Select(v => (sbyte)v).ToArray()),
				new SignalF(data.Select(v => (float)v).ToArray()) { ScaleX = 1 },
			};
			var canvas = new Rectangle(0, 0, 100, 100);
			foreach (Signal1 s in signals)
				foreach (DrawingMethods method in new[] { DrawingMethods.MinMax, DrawingMethods.Average })
					using (var bmp = new Bitmap(100, 100))
					using (var g = Graphics.FromImage(bmp))
					{
						// Over the Y span of 120 units on 100 rows, 100 falls about row 8 and 0
						// about row 92, so only the upper half should hold ink.
						s.Draw(g, canvas, new RangeD(500, 999), new RangeD(-10, 110), canvas, Pens.Black, method);
						// Every column shows 100 (near the top), none shows 0 (near the bottom).
						Assert.True(Enumerable.Range(0, 50).Any(y => bmp.GetPixel(10, y).A > 0), s.GetType().Name + " " + method);
						Assert.False(Enumerable.Range(50, 50).Any(y => bmp.GetPixel(10, y).A > 0), s.GetType().Name + " " + method);
					}
		}

		[Fact]
		public void DelimitedTextExport_SeparatesTimeAndValue()
		{
			// The program's text export: one signal, tab separated.
			var s = new SignalS(new short[] { 10, 20 }) { ScaleX = 1, OffsetX = 2 };
			string file = Path.GetTempFileName();
			try
			{
				SignalExport.ToDelimitedTextFile(file, '\t', new Signal1[] { s });
				string[] lines = File.ReadAllLines(file);

				// X = 2 + i with ScaleX 1; the raw 10 and 20 come out unscaled.
				Assert.Equal(new[] { "2", "10" }, lines[1].Split('\t'));
				Assert.Equal(new[] { "3", "20" }, lines[2].Split('\t'));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void DelimitedTextExport_TwoSignals_PutsOneHeaderCellOverEachDataCell()
		{
			var a = new SignalS(new short[] { 1, 2 }) { ScaleX = 1, Text = "a" };
			var b = new SignalS(new short[] { 3, 4 }) { ScaleX = 1, Text = "b" };
			string file = Path.GetTempFileName();
			try
			{
				SignalExport.ToDelimitedTextFile(file, '\t', a, b);
				string[] lines = File.ReadAllLines(file);

				// Each signal gets its own quoted "time" column next to its value column, which is
				// headed with its Text.
				Assert.Equal(new[] { "\"time\"", "\"a\"", "\"time\"", "\"b\"" }, lines[0].Split('\t'));
				Assert.Equal(new[] { "0", "1", "0", "3" }, lines[1].Split('\t'));
			}
			finally
			{
				File.Delete(file);
			}
		}

		private static double[] Parse(string line)
		{
			string[] parts = line.Split(',');
			// Values are rounded to 9 decimals so that small floating-point remainders from the
			// 0.1 scale still compare equal to the expected numbers.
			return new[] { Math.Round(double.Parse(parts[0]), 9), Math.Round(double.Parse(parts[1]), 9) };
		}
	}
}
