/*
 * Holds a sampled signal as signed 8-bit raw samples, where a sample's physical value is y.Offset
 * + raw * y.Scale and its X position comes from the x scale and offset. Constructors and Convert
 * requantize other signal types into this form. The operators work on clones, so their operands
 * stay unchanged. Cached raw min and max back RangeY and are recomputed by Update whenever the
 * updated flag is false; the Data setter, Concatenate, the extend and truncate methods and most
 * converting constructors clear that flag. Draw folds the Y mapping into one screen scale and
 * offset, and Save/Load use a versioned binary layout with a GZip-compressed sample block.
 */
using System;
using BrivaVik.Data.Files;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using ICSharpCode.SharpZipLib.GZip;

using BrivaVik.Ranges;

namespace BrivaVik.Signals
{
	[Serializable]
	public class SignalSB : Signal1, ISerializable
	{
		/// <summary>
		/// Raw samples. The base field dataArray must point to the same array, so every place that
		/// replaces data also assigns dataArray.
		/// </summary>
		protected sbyte[] data;
		/// <summary>
		/// Raw extremes, valid only while updated is true; RangeY turns them into physical values.
		/// </summary>
		protected sbyte max, min;

		/// <summary>
		/// Unary minus and ~ both call Invert, which negates scale and offset and leaves the raw
		/// samples untouched.
		/// </summary>
		public static SignalSB operator -(SignalSB s) { SignalSB c = s.Clone(); c.Invert(); return c; }
		public static SignalSB operator ~(SignalSB s) { SignalSB c = s.Clone(); c.Invert(); return c; }
		public static SignalSB operator +(SignalSB s0, SignalSB s1) { SignalSB c = s0.Clone(); c.Add(s1); return c; }
		public static SignalSB operator +(SignalSB s, double offset) { SignalSB c = s.Clone(); c.Add(offset); return c; }
		public static SignalSB operator -(SignalSB s0, SignalSB s1) { SignalSB c = s0.Clone(); c.Subtract(s1); return c; }
		public static SignalSB operator &(SignalSB s0, SignalSB s1) { SignalSB c = s0.Clone(); c.Concatenate(s1); return c; }
		public static SignalSB operator *(SignalSB s, double scale) { SignalSB c = s.Clone(); c.Scale(scale); return c; }
		public static SignalSB operator /(SignalSB s, double scale) { SignalSB c = s.Clone(); c.Scale(1.0/scale); return c; }
		/// <summary>
		/// Shift receives i for &gt;&gt; and -i for &lt;&lt;, applied to a clone.
		/// </summary>
		public static SignalSB operator >>(SignalSB s, int i) { SignalSB c = s.Clone(); c.Shift(i); return c; }
		public static SignalSB operator <<(SignalSB s, int i) { SignalSB c = s.Clone(); c.Shift(-i); return c; }
		public static explicit operator SignalSB(SignalB s) { return Convert(s); }
		public static explicit operator SignalSB(SignalS s) { return Convert(s); }
		public static explicit operator SignalSB(SignalUS s) { return Convert(s); }
		public static explicit operator SignalSB(SignalI s) { return Convert(s); }
		public static explicit operator SignalSB(SignalF s) { return Convert(s); }
		public static explicit operator SignalSB(SignalD s) { return Convert(s); }
		/// <summary>
		/// Dispatches on the runtime type, and a SignalSB input yields a deep copy rather than the
		/// same instance. SignalUS goes through SignalS first because this class has no constructor
		/// taking SignalUS directly.
		/// </summary>
		public static SignalSB Convert(Signal s)
		{
			if (s == null) throw new ArgumentNullException("Signal argument is null");
			if (s is SignalSB) return new SignalSB(s as SignalSB);
			if (s is SignalB) return new SignalSB(s as SignalB);
			if (s is SignalS) return new SignalSB(s as SignalS);
			if (s is SignalUS) return new SignalSB(new SignalS(s as SignalUS));
			if (s is SignalI) return new SignalSB(s as SignalI);
			if (s is SignalF) return new SignalSB(s as SignalF);
			if (s is SignalD) return new SignalSB(s as SignalD);
			throw new Exception("Signal type " + s.GetType().Name + " cannot be converted to " + typeof(SignalSB).Name);
		}

		/// <summary>
		/// Because the raw-to-physical mapping is linear, averaging raw values and then applying
		/// scale and offset gives the physical average. Example: raw 10 and 20 with scale 0.5 and
		/// offset 1 average to 15, giving 8.5.
		/// </summary>
		public static double Average(SignalSB s)
		{
			return ArrayTools.Average(s.Data, 0, s.Data.Length - 1) * s.y.Scale + s.y.Offset;
		}
		/// <summary>
		/// ConvertX turns the range ends into sample indices before averaging.
		/// </summary>
		public static double Average(SignalSB s, RangeD range)
		{
			return ArrayTools.Average(s.Data, s.ConvertX(range.Low), s.ConvertX(range.High)) * s.y.Scale + s.y.Offset;
		}
		public static double Average(SignalSB s, double start, double end)
		{
			return ArrayTools.Average(s.Data, s.ConvertX(start), s.ConvertX(end)) * s.y.Scale + s.y.Offset;
		}

		/// <summary>
		/// A single-element list is returned as that same instance, not a copy. The fast path needs
		/// every neighbouring pair to share x scale, y scale and y offset.
		/// </summary>
		public static SignalSB Concatenate(params SignalSB[] l)
		{
			if (l == null) throw new ArgumentNullException("l");
			if (l.Length < 1) throw new ArgumentException("Empty signal list", "l");
			if (l.Length == 1) return l[0];
			bool convert = false;
			for (int i = 1; i < l.Length; ++i)
			{
				if (l[i - 1].x.Scale != l[i].x.Scale) { convert = true; break; }
				if (l[i - 1].y.Scale != l[i].y.Scale || l[i - 1].y.Offset != l[i].y.Offset) { convert = true; break; }
			}
			if (!convert)
			{
				SignalSB c = l[0].Clone();
				for (int i = 1; i < l.Length; ++i) c.Concatenate(l[i]);
				return c;
			}
			else
			{
				// With differing scales or offsets, the signals are joined as doubles and then
				// requantized. The combined result gets a new y.Scale based on its overall peak magnitude.
				SignalD r = SignalD.Convert(l[0]);
				for (int i = 1; i < l.Length; ++i) r.Concatenate(SignalD.Convert(l[i]));
				return SignalSB.Convert(r);
			}
		}

		public SignalSB() { }
		public SignalSB(SignalSB s) : this(s, true) { }
		/// <summary>
		/// With copyData false, the data array stays unassigned and updated is false; cloneEmpty
		/// uses this form.
		/// </summary>
		protected SignalSB(SignalSB s, bool copyData) : base(s)
		{
			if (copyData)
			{
				dataArray = data = (sbyte[])s.data.Clone();
				max = s.max;
				min = s.min;
			}
			else
			{
				updated = false;
			}
		}
		public SignalSB(SignalB s) : base(s)
		{
			// Each byte is moved down by 128 onto an sbyte, and the Y offset raised by 128 scale
			// steps so the physical values stay the same. For example, raw 0 is stored as -128.
			y.Offset = s.OffsetY + 128 * s.ScaleY;
			dataArray = data = new sbyte[s.Data.Length];
			for (int i = 0; i < s.Data.Length; ++i)
			{
				data[i] = (sbyte)(s.Data[i] - 128);
			}
			updated = false;
		}
		/// <summary>
		/// Keeps the top 8 bits by an arithmetic shift and multiplies the scale by 256, so each
		/// value keeps its magnitude up to truncation. Example: raw 1000 &gt;&gt; 8 = 3, which maps
		/// back to 768 steps of the old scale.
		/// </summary>
		public SignalSB(SignalS s) : base(s)
		{
			y.Scale = s.ScaleY * (1 << 8);
			dataArray = data = new sbyte[s.Data.Length];
			for (int i = 0; i < s.Data.Length; ++i)
			{
				data[i] = (sbyte)(s.Data[i] >> 8);
			}
			updated = false;
		}
		/// <summary>
		/// Same idea for 32-bit input: the top byte is kept and the scale grows by 2^24. Example:
		/// 0x12345678 &gt;&gt; 24 = 18.
		/// </summary>
		public SignalSB(SignalI s) : base(s)
		{
			y.Scale = s.ScaleY * (1 << 24);
			dataArray = data = new sbyte[s.Data.Length];
			for (int i = 0; i < s.Data.Length; ++i)
			{
				data[i] = (sbyte)(s.Data[i] >> 24);
			}
			updated = false;
		}
		/// <summary>
		/// The scale is chosen so the largest magnitude of the source range maps to 127, with zero
		/// offset. Example: range -5..10 gives scale 10/127, and a sample of -5 becomes -63.5,
		/// which the cast truncates toward zero to -63.
		/// </summary>
		public SignalSB(SignalF s) : base(s)
		{
			double max = Math.Max(Math.Abs(s.RangeY.High), Math.Abs(s.RangeY.Low));
			y.Scale = max / sbyte.MaxValue;
			y.Offset = 0;
			dataArray = data = new sbyte[s.Data.Length];
			for (int i = 0; i < s.Data.Length; ++i)
			{
				data[i] = (sbyte)(s.Data[i] / ScaleY);
			}
			updated = false;
		}
		/// <summary>
		/// Like the SignalF case, but it reads physical values through GetValue, and a null source
		/// array leaves data unassigned.
		/// </summary>
		public SignalSB(SignalD s) : base(s)
		{
			double max = Math.Max(Math.Abs(s.RangeY.High), Math.Abs(s.RangeY.Low));
			y.Scale = max / sbyte.MaxValue;
			y.Offset = 0;
			if (s.Data != null)
			{
				dataArray = data = new sbyte[s.Data.Length];
				for (int i = 0; i < s.Data.Length; ++i)
				{
					data[i] = (sbyte)(s.GetValue(i) / ScaleY);
				}
			}
			updated = false;
		}
		/// <summary>
		/// Samples start as zero, and min and max stay at their default of zero.
		/// </summary>
		public SignalSB(int numPoints)
			: this()
		{
			dataArray = data = new sbyte[numPoints];
		}
		public SignalSB(int numPoints, double scaleX, double scaleY)
			: this(numPoints)
		{
			x.Scale = scaleX;
			y.Scale = scaleY;
		}
		/// <summary>
		/// Example: range 0..10 with 100 points gives x.Scale 0.1.
		/// </summary>
		public SignalSB(int numPoints, RangeD RangeX, double scaleY)
			: this(numPoints)
		{
			x.Offset = RangeX.Low;
			x.Scale = RangeX.Length / numPoints;
			y.Scale = scaleY;
		}
		/// <summary>
		/// Copies only the first numSamples values, so the source must hold at least that many. min
		/// and max are computed here, but updated stays false, so Update rescans on first use.
		/// </summary>
		public SignalSB(int numSamples, double scaleX, double scaleY, sbyte[] data)
			: this(numSamples)
		{
			x.Scale = scaleX;
			y.Scale = scaleY;
			min = max = data[0];
			for (int i = 0; i < numSamples; ++i)
			{
				this.data[i] = data[i];
				max = Math.Max(max, data[i]);
				min = Math.Min(min, data[i]);
			}
		}
		/// <summary>
		/// Adopts the caller's array without copying, so later changes to that array show in the
		/// signal.
		/// </summary>
		public SignalSB(double offsetX, double scaleX, double offsetY, double scaleY, sbyte[] data)
		{
			x.Offset = offsetX;
			x.Scale = scaleX;
			y.Offset = offsetY;
			y.Scale = scaleY;
			dataArray = this.data = data;
		}

		public SignalSB(BinaryReader br)
			: this()
		{
			Load(br);
		}
		/// <summary>
		/// start is inclusive and end exclusive; the axis scales and offsets are taken from s as
		/// they are.
		/// </summary>
		public SignalSB(SignalSB s, int start, int end)
			: this()
		{
			if (s == null) throw new ArgumentNullException("s");
			if (start < 0) throw new ArgumentOutOfRangeException("start must be positive", "start");
			if (end > s.data.Length) throw new ArgumentOutOfRangeException("end must be no greater than data length", "end");
			x.Offset = s.x.Offset;
			x.Scale = s.x.Scale;
			y.Offset = s.y.Offset;
			y.Scale = s.y.Scale;
			int n = end - start;
			dataArray = data = new sbyte[n];
			Array.Copy(s.data, start, data, 0, n);
		}
		/// <summary>
		/// Slices by X position. Indices come from (position - s.x.Offset) / x.Scale, and the new
		/// x.Offset is start. Example: offset 0, scale 0.01, start 0.5 and end 1.0 give indices 50
		/// to 100, so 50 samples. updated becomes true only when the copy loop finishes.
		/// </summary>
		public SignalSB(SignalSB s, double start, double end)
			: this(s, false)
		{
			if (s == null) throw new ArgumentNullException("s");
			x.Offset = start;
			int low = (int)((start - s.x.Offset) / x.Scale);
			int high = (int)((end - s.x.Offset) / x.Scale);
			if (low < 0) throw new ArgumentOutOfRangeException("start");
			if (high > s.data.Length) throw new ArgumentOutOfRangeException("end");
			int m = high - low;
			dataArray = data = new sbyte[m];
			max = min = s.data[low];
			int k = 0;
			try
			{
				for (int i = low; i < high; ++i)
				{
					data[k] = s.data[i];
					max = Math.Max(max, data[k]);
					min = Math.Min(min, data[k]);
					++k;
				}
				updated = true;
			}
			catch (System.IndexOutOfRangeException) { }
		}

		/// <summary>
		/// Reads the Data, Max and Min keys that GetObjectData writes.
		/// </summary>
		protected SignalSB(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			dataArray = data = (sbyte[])info.GetValue("Data", typeof(sbyte[]));
			max = info.GetSByte("Max");
			min = info.GetSByte("Min");
		}

		/// <summary>
		/// With a negative scale the raw max maps to the lower physical value, so the ends are
		/// swapped to keep Low &lt;= High. Example: scale -2, raw min -3 and max 4 give the range
		/// -8..6.
		/// </summary>
		public override RangeD RangeY
		{
			get
			{
				if (!updated) Update();
				if (y.Scale > 0) return new RangeD(ConvertY(min), ConvertY(max));
				return new RangeD(ConvertY(max), ConvertY(min));
			}
		}

		public sbyte[] Data
		{
			// Adopts the given array and marks the extremes stale; null is rejected.
			set
			{
				if (value == null) throw new ArgumentNullException();
				dataArray = data = value;
				updated = false;
			}
			get { return this.data; }
		}

		public SignalSB Clone() { return (SignalSB)clone(); }
		public SignalSB CloneEmpty() { return (SignalSB)cloneEmpty(); }

		/// <summary>
		/// A null or empty array keeps the old min and max but still marks them current.
		/// </summary>
		public override void Update()
		{
			if (data != null && data.Length != 0)
			{
				min = max = data[0];
				for (int i = 1; i < data.Length; ++i)
				{
					max = Math.Max(max, data[i]);
					min = Math.Min(min, data[i]);
				}
			}
			updated = true;
		}

		/// <summary>
		/// Array.Resize allocates a new array, so dataArray has to be pointed at it again.
		/// </summary>
		public override void Resize(int newSize)
		{
			this.UnwrapC();
			Array.Resize(ref data, newSize);
			this.dataArray = data;
		}

		/// <summary>
		/// Raw to physical and back; the reverse direction rounds to the nearest step. Example:
		/// offset 1, scale 0.5: raw 10 gives 6, and 6 gives 10.
		/// </summary>
		public double ConvertY(sbyte s) { return y.Offset + s * y.Scale; }
		public sbyte ConvertY(double d) { return (sbyte)Math.Round((d - y.Offset) / y.Scale); }
		public RangeD ConvertY(RangeSB s) { return y.Offset + s * y.Scale; }
		public RangeSB ConvertY(RangeD d) { return RangeSB.Round((d - y.Offset) / y.Scale); }

		public override RangeD GetRangeY(RangeD rangeX)
		{
			throw new NotImplementedException();
		}

		public override RangeD GetRangeY(double start, double end)
		{
			throw new NotImplementedException();
		}

		public override double GetValue(int x) 
		{
			return ConvertY(data[x]);
		}

		/// <summary>
		/// Gives up early when the signal has no samples or when its X range, pixel columns or Y
		/// range miss the requested view or clip. scalehere is pixels per Y unit and is negative
		/// because screen Y grows downward. Example: Top 0, Bottom 100, rangeY 0..10 give scalehere
		/// -10 and offsethere 100, so the value 10 lands at pixel 0. screenScale and screenOffset
		/// map a raw sample to a pixel in one multiply-add.
		/// </summary>
		public override void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods drawType)
		{
			if (data == null || data.Length == 0) return;
			if (!updated) Update();
			if (!rangeX.Intersects(RangeX)) return;
			RangeD rangeXD = rangeX.Intersection(RangeX);
			RangeI datarange = new RangeI(ConvertX(rangeXD.Low), ConvertX(rangeXD.High));
			RangeI canvasrange = new RangeI((int)(canvas.Left + (rangeXD.Low - rangeX.Low) / rangeX.Length * (canvas.Right - canvas.Left)), (int)(canvas.Left + (rangeXD.High - rangeX.Low) / rangeX.Length * (canvas.Right - canvas.Left)));
			RangeI clippedcanvasrange = new RangeI(clip.Left, clip.Right);
			if (!canvasrange.Intersects(clippedcanvasrange)) return;
			clippedcanvasrange = canvasrange.Intersection(clippedcanvasrange);
			
			if (!rangeY.Intersects(RangeY)) return;
			RangeD intersectedRange = rangeY.Intersection(RangeY);
			double scalehere = (canvas.Top - canvas.Bottom) / rangeY.Length;
			double offsethere = canvas.Bottom - rangeY.Low * scalehere;
			double screenScale = y.Scale * scalehere;
			if(double.IsNaN(screenScale) || double.IsInfinity(screenScale))
				throw new BrivaVikException("Invalid screen scale");
			double screenOffset = offsethere + y.Offset * scalehere;
			if(double.IsNaN(screenOffset) || double.IsInfinity(screenOffset))
				throw new BrivaVikException("Invalid screen offset");
			
			// With more samples than pixel columns, samples are reduced per column; otherwise
			// every sample becomes a line vertex.
			if ( data.Length > canvas.Width )
			{
				// incr is counted over the visible X range, from the sample at the canvas' left edge.
				float incr = (float)(rangeX.Length / x.Scale / canvas.Width);
				// Fractional sample index at the canvas' left edge.
				float first = (float)((rangeX.Low - x.Offset) / x.Scale);

				// Method1 draws, for each clipped column, a vertical span covering the raw values
				// between the previous and the current column boundary. A span of 0 or 1 pixel is
				// drawn as a short horizontal step so the column is not left blank.
				if (drawType == DrawingMethods.Method1)
				{
					// Indices are clamped to the array, so columns past either end repeat the edge
					// sample.
					int nres = Math.Min(Math.Max(0, (int)(first + Math.Max(0, clippedcanvasrange.Low - canvas.Left) * incr)), data.Length - 1);
					for (int i = Math.Max(0, clippedcanvasrange.Low - canvas.Left); i <= clippedcanvasrange.High - canvas.Left; ++i)
					{
						int actualres = nres;
						nres = Math.Min(Math.Max(0, (int)(first + (i + 1) * incr)), data.Length - 1);
						RangeD rd = (screenOffset + ArrayTools.Range(data, actualres, nres) * screenScale);
						int c1 = (int)rd.Low;
						int c2 = (int)rd.High;
						if (c2 - c1 < 2 && c2 - c1 > -1) g.DrawLine(pen, canvas.Left + i, c1, canvas.Left + i + 1, c1);
						else g.DrawLine(pen, canvas.Left + i, c1, canvas.Left + i, c2);
					}
				}
				else if (drawType == DrawingMethods.Method2)
				{
					// Method2 averages the samples centred on each column and joins neighbouring
					// columns with lines, over the full canvas width.
					int nres = Math.Min(Math.Max(0, (int)(first + incr / 2F)), data.Length - 1);
					int yPixel = (int)(screenOffset + ArrayTools.Average(data, Math.Min(Math.Max(0, (int)first), nres), nres) * screenScale);
					for (int i = 1; i <= canvas.Width; ++i)
					{
						int actualres = Math.Min(nres, data.Length - 1);
						nres = Math.Min(Math.Max(0, (int)(first + (i + 0.5F) * incr)), data.Length - 1);
						int lastYPixel = yPixel;
						yPixel = (int)(screenOffset + ArrayTools.Average(data, actualres, nres) * screenScale);
						g.DrawLine(pen, canvas.Left + i - 1, lastYPixel, canvas.Left + i, yPixel);
					}
				}
			}
			else
			{
				// sscaled is the pixel distance between neighbouring samples.
				double screenPixelsperSample = canvas.Width / rangeX.Length;
				float sscaled = (float)(screenPixelsperSample * x.Scale);
				int ocoord = canvas.Left + (int)(Math.Round((ConvertX(datarange.Low) - rangeX.Low) * screenPixelsperSample));
				// Steps back one sample so the segment that enters the view from the left edge is
				// drawn too.
				if (ocoord > canvas.Left && datarange.Low > 0)
				{
					datarange.Low--;
					ocoord = canvas.Left + (int)(Math.Round((ConvertX(datarange.Low) - rangeX.Low) * screenPixelsperSample));
				}
				// Takes one extra sample on the right, capped at the last index, so the segment
				// leaving the view is drawn.
				datarange.High = Math.Min(data.Length - 1, datarange.High + 1);
				int x1;
				int x2 = ocoord;
				int y = (int)(screenOffset + data[datarange.Low] * screenScale);
				int y1;
				for (long i = 1; i < (long)datarange.Length + 1; ++i)
				{
					x1 = x2;
					x2 = ocoord + (int)(i * sscaled);
					y1 = y;
					y = (int)(screenOffset + data[datarange.Low + i] * screenScale);
					g.DrawLine(pen, x1, y1, x2, y);
				}
			}
		}

		/// <summary>
		/// Raw samples are unchanged; negating both scale and offset flips the sign of every
		/// physical value.
		/// </summary>
		public override void Invert() { y.Offset = -y.Offset; y.Scale = -y.Scale; }

		public override void Concatenate(Signal s)
		{
			if (s is SignalSB) Concatenate(s as SignalSB);
			else throw new NotImplementedException();
		}
		/// <summary>
		/// Appends s in place. Both signals must match in x scale, y scale and y offset, and an
		/// empty s leaves the signal as it is.
		/// </summary>
		public void Concatenate(SignalSB s)
		{
			if (s.x.Scale != x.Scale) throw new ArgumentException("X-scales are different", "s");
			if (s.y.Offset != y.Offset) throw new ArgumentException("Y-offsets are different", "s");
			if (s.y.Scale != y.Scale) throw new ArgumentException("Y-scales are different", "s");
			if (s.Data == null || s.Data.Length == 0) return;
			int prev = data.Length;
			Array.Resize(ref data, data.Length + s.data.Length);
			dataArray = data;
			// After the equality checks this term is zero, so the samples of s are appended
			// unchanged.
			short offset = (short)(s.y.Offset / s.y.Scale - y.Offset / y.Scale);
			for (int i = 0; i < s.data.Length; ++i)
			{
				data[prev + i] = (sbyte)(s.data[i] + offset);
			}
			updated = false;
		}
		public void Add(SignalSB s)
		{
			throw new NotImplementedException();
		}

		public void Subtract(SignalSB s)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Only the scale changes, not the offset. Example: offset 1, scale 0.5 and factor 2 turn
		/// raw 10 from 6 into 11.
		/// </summary>
		public override void Scale(double scale)
		{
			y.Scale *= scale;
		}

		public override void Stretch(double scale, double center)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The new x.Scale keeps the total X span. When downsampling, each output sample averages a
		/// window centred on i * samplesPerSample, and the first one takes only the right
		/// half-window. Example: 1000 to 100 gives 10 per output, so output 3 averages indices 25
		/// to 35. When upsampling, values are interpolated linearly between neighbours.
		/// </summary>
		public SignalSB Resample(int numSamples)
		{
			if (numSamples < 1) throw new ArgumentOutOfRangeException();
			SignalSB result = new SignalSB(numSamples, x.Scale * data.Length / numSamples, y.Scale);
			result.x.Offset = x.Offset;
			result.y.Offset = y.Offset;
			// An equal size returns a plain copy.
			if (numSamples == data.Length) return Clone();
			if (numSamples < data.Length)
			{
				float samplesPerSample = (float)data.Length / numSamples;
				result.data[0] = ArrayTools.Average(data, 0, (int)(samplesPerSample / 2F));
				result.min = result.max = result.data[0];
				for (int i = 1; i < numSamples; ++i)
				{
					result.data[i] = ArrayTools.Average(data, (int)((i - 0.5F) * samplesPerSample), (int)((i + 0.5F) * samplesPerSample));
					result.max = Math.Max(result.max, result.data[i]);
					result.min = Math.Min(result.min, result.data[i]);
				}
			}
			else
			{
				// Interpolated values lie between their neighbours, so the source extremes carry
				// over.
				result.min = min;
				result.max = max;
				// Example: 3 samples to 9 give 4.5 outputs per gap. Gap 0 fills outputs 0..4 and
				// gap 1 fills outputs 4..8; the shared output 4 is written again by the second
				// gap.
				float samplesPerSample = (float)numSamples / (data.Length - 1);
				int k;
				int c1 = 0;
				for (int i = 0; i < data.Length - 1; ++i)
				{
					k = c1;
					c1 = (int)(samplesPerSample * (i + 1));
					for (int c = k; c <= c1 && c < numSamples; ++c)
					{
						result.data[c] = (sbyte)(data[i] + (data[i + 1] - data[i]) * (c - k) / samplesPerSample);
					}
				}

			}
			return result;
		}

		public override void ExtendLeft(int numSamples, double value)
		{
			// The physical value is quantized with ConvertY before filling.
			ExtendLeft(numSamples, (short)ConvertY(value));
		}

		/// <summary>
		/// Only works when no data exists: it creates numSamples samples set to value and moves
		/// x.Offset left by that many steps. Existing data throws.
		/// </summary>
		public void ExtendLeft(int numSamples, short value)
		{
			if (data == null) data = new sbyte[numSamples];
			else throw new NotImplementedException();
			if (value != 0) ArrayTools.SetValue(data, value);
			dataArray = data;
			updated = false;
			x.Offset -= numSamples * x.Scale;
		}

		public override void ExtendRight(int numSamples, double value)
		{
			ExtendRight(numSamples, (short)ConvertY(value));
		}

		/// <summary>
		/// Same as ExtendLeft, but the X offset stays put.
		/// </summary>
		public void ExtendRight(int numSamples, short value)
		{
			if (data == null) data = new sbyte[numSamples];
			else throw new NotImplementedException();
			if (value != 0) ArrayTools.SetValue(data, value);
			dataArray = data;
			updated = false;
		}

		public override void TruncateLeft(int numSamples)
		{
			// The array is replaced, so dataArray is reassigned and the extremes are marked stale.
			ArrayTools.TruncateLeft<sbyte>(ref data, numSamples);
			dataArray = data;
			updated = false;
		}

		public override void TruncateRight(int numSamples)
		{
			ArrayTools.TruncateRight<sbyte>(ref data, numSamples);
			dataArray = data;
			updated = false;
		}

		public override string ToString()
		{
			// Shows the X positions of the first and last samples, the sample count and the
			// physical Y range.
			return GetType() + "[\"" + x.Unit.ToString(ConvertX(0)) + "\", \"" + x.Unit.ToString(ConvertX(Data.Length - 1)) + "\", \"" + Data.Length + "\"][\"" + y.Unit.ToString(RangeY.Low) + "\", \"" + y.Unit.ToString(RangeY.High) + "\"]";
		}

		protected override Signal clone()
		{
			return new SignalSB(this, true);
		}

		protected override Signal cloneEmpty()
		{
			return new SignalSB(this, false);
		}

		protected override Signal cloneEmpty(int capacity)
		{
			// The zero-filled array goes through the Data setter, which marks the extremes stale.
			return new SignalSB(this, false) { Data = new sbyte[capacity] };
		}

		protected override Signal resample(int numSamples)
		{
			return Resample(numSamples);
		}

		public override void Save(BinaryWriter bw)
		{
			save_1_0(bw);
		}

		/// <summary>
		/// Layout: assembly-qualified type name, major 1, minor 3, base data from SaveData, then
		/// the sample count (0 when empty), a compress flag, the compressed byte length and the
		/// GZip bytes. IsStreamOwner false lets disposing the GZip stream finish its output without
		/// closing the MemoryStream, whose length is read only after that.
		/// </summary>
		protected void save_1_0(BinaryWriter bw)
		{
			bw.Write(this.GetType().AssemblyQualifiedName);
			bw.Write((sbyte)1);
			bw.Write((sbyte)3);
			SaveData(bw);
			if (data == null || data.Length == 0) bw.Write(0);
			else
			{
				bw.Write(data.Length);
				bool compress = true;
				bw.Write(compress);
				if (!compress) for (int i = 0; i < data.Length; ++i) bw.Write(data[i]);
				else 
				{
					using (MemoryStream mstr = new MemoryStream())
					{
						using (GZipOutputStream stream = new GZipOutputStream(mstr))
						{
							stream.IsStreamOwner = false;
							using (BinaryWriter dataw = new BinaryWriter(stream))
							{
								for (int i = 0; i < data.Length; ++i) dataw.Write(data[i]);
							}
						}
						bw.Write((int)mstr.Length);
						mstr.WriteTo(bw.BaseStream);
					}
				}
			}
		}

		/// <summary>
		/// Only the text before the first comma of the stored name, the full type name, is compared
		/// with this type. Only major version 1 can be read.
		/// </summary>
		public void Load(BinaryReader br)
		{
			br.PeekChar();
			if (br.ReadString().Split(',')[0] != this.GetType().FullName) throw new Exception("Type " + GetType().Name + " cannot read this data");
			byte majorVer = br.ReadByte();
			byte minorVer = br.ReadByte();
			switch (majorVer)
			{
				case 1:
					LoadVersion1(br, minorVer);
					break;
				default:
					throw new BrivaVikFileVersionException("Type " + GetType().Name + " version " + majorVer + "." + minorVer + " is no longer supported");
			}
		}

		/// <summary>
		/// When count is 0, data is left as it was. Any failure while reading is reported as an
		/// unsupported 1.x version.
		/// </summary>
		protected void LoadVersion1(BinaryReader br, byte minorVer)
		{
			try
			{
				LoadData(br);
				int count = br.ReadInt32();
				if (count > 0)
				{
					bool compress = br.ReadBoolean();
					dataArray = data = new sbyte[count];
					if (!compress)
					{
						for (int i = 0; i < count; ++i) data[i] = br.ReadSByte();
					}
					else
					{
						byte[] rawdata = new byte[br.ReadInt32()];
						br.BaseStream.Read(rawdata, 0, rawdata.Length);
						using (BinaryReader datar = new BinaryReader(new GZipInputStream(new MemoryStream(rawdata))))
						{
							for (int i = 0; i < count; ++i) data[i] = datar.ReadSByte();
						}
						rawdata = null;
					}
				}
			}
			catch (Exception)
			{
				throw new BrivaVikFileVersionException("Type " + GetType().Name + " version 1." + minorVer + " is no longer supported");
			}
		}

		#region ISerializable Members

		/// <summary>
		/// Base fields come first, then the keys the serialization constructor reads back.
		/// </summary>
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			GetObjectData(info, context);
			info.AddValue("Data", this.data);
			info.AddValue("Max", this.max);
			info.AddValue("Min", this.min);
		}

		#endregion
	}
}
