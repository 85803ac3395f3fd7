/*
 * Holds a sampled signal whose samples are low/high pairs of shorts, kept in an array that can act
 * as a circular buffer: the live samples start at dataStart, span sampleCount entries, and may
 * wrap past the array end. Raw shorts become physical values through y.Offset + raw * y.Scale. The
 * cached raw extremes min and max are trusted only while updated is true; RangeY and Draw call
 * Update first when it is not. Every method that replaces the array also assigns dataArray, so the
 * base class and this class keep working on the same array.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using BrivaVik.Ranges;


namespace BrivaVik.Signals
{
	[Serializable]
	public class SignalRS : Signal1, IEnumerable<RangeS>, ISerializable
	{
		#region Protected fields

		/// <summary>
		/// Raw samples; every assignment is mirrored into dataArray so that both fields keep
		/// referring to one array.
		/// </summary>
		protected RangeS[] data;
		/// <summary>
		/// Raw extremes of all High and Low values, in short units and not scaled; they are valid
		/// only while updated is true.
		/// </summary>
		protected short max;
		protected short min;

		#endregion


		#region Public Operators

		public static explicit operator SignalRS(SignalSB s) => Convert(s);
		public static explicit operator SignalRS(SignalB s) => Convert(s);
		public static explicit operator SignalRS(SignalS s) => Convert(s);
		public static explicit operator SignalRS(SignalUS s) => Convert(s);
		public static explicit operator SignalRS(SignalI s) => Convert(s);
		public static explicit operator SignalRS(SignalF s) => Convert(s);
		public static explicit operator SignalRS(SignalD s) => Convert(s);
		/// <summary>
		/// Every explicit operator above goes through here, so a cast returns the same instance
		/// when the argument already is a SignalRS and throws for anything else.
		/// </summary>
		public static SignalRS Convert(Signal s)
		{
			if (s == null)
				throw new ArgumentNullException(nameof(s));
			if (s is SignalRS r)
				return r;
			throw new Exception("Cannot convert " + s.GetType().Name + " to " + typeof(SignalRS).Name);
		}

		#endregion


		#region Public Behavior

		public SignalRS()
		{
		}
		/// <summary>
		/// The array is adopted by reference rather than copied, and Invalidate marks the cached
		/// extremes as stale.
		/// </summary>
		public SignalRS(RangeS[] data) : this()
		{
			dataArray = this.data = data;
			Invalidate();
		}
		public SignalRS(RangeS[] data, double scaleX, double scaleY) : this(data)
		{
			x.Scale = scaleX;
			y.Scale = scaleY;
		}
		public SignalRS(SignalRS s) : this(s, true)
		{
		}
		/// <summary>
		/// With copyData false the axis state comes from the base constructor, but data is left
		/// unassigned for the caller to fill.
		/// </summary>
		protected SignalRS(SignalRS s, bool copyData) : base(s)
		{
			if (copyData)
			{
				// The array is cloned so that later writes to one signal do not reach the other,
				// and the cached extremes come along with it.
				dataArray = data = (RangeS[])s.data.Clone();
				max = s.max;
				min = s.min;
			}
			else
				Invalidate();
		}
		public SignalRS(int numSamples) : this()
		{
			dataArray = data = new RangeS[numSamples];
		}
		public SignalRS(int numSamples, double scaleX, double scaleY) : this(numSamples)
		{
			x.Scale = scaleX;
			y.Scale = scaleY;
		}
		/// <summary>
		/// The x scale spreads RangeX over numPoints samples; for example, a RangeX of 0..10 with
		/// 100 points gives offset 0 and scale 0.1.
		/// </summary>
		public SignalRS(int numPoints, RangeD RangeX, double scaleY) : this(numPoints)
		{
			x.Offset = RangeX.Low;
			x.Scale = RangeX.Length / numPoints;
			y.Scale = scaleY;
		}
		/// <summary>
		/// Only the first numSamples entries of data are copied, and data[0] seeds the extremes, so
		/// data must hold at least numSamples items and must not be empty.
		/// </summary>
		public SignalRS(int numSamples, double scaleX, double scaleY, RangeS[] data) : this(numSamples)
		{
			x.Scale = scaleX;
			y.Scale = scaleY;
			min = data[0].Low;
			max = data[0].High;
			for (int i = 0; i < numSamples; i += 1)
			{
				this.data[i] = data[i];
				max = Math.Max(max, data[i].High);
				min = Math.Min(min, data[i].Low);
			}
		}
		public SignalRS(BinaryReader br) : this()
		{
			Load(br);
		}
		/// <summary>
		/// The end index is exclusive: start 2 and end 5 copy the samples at 2, 3 and 4.
		/// </summary>
		public SignalRS(SignalRS s, int start, int end) : this()
		{
			if (s == null)
				throw new ArgumentNullException(nameof(s));
			if (start < 0)
				throw new ArgumentOutOfRangeException(nameof(start), "Start must be greater then 1.");
			if (end > s.data.Length)
				throw new ArgumentOutOfRangeException(nameof(end), "End is out of range");
			x.Offset = s.x.Offset;
			x.Scale = s.x.Scale;
			y.Offset = s.y.Offset;
			y.Scale = s.y.Scale;
			int len = end - start;
			dataArray = data = new RangeS[len];
			Array.Copy(s.data, start, data, 0, len);
		}
		/// <summary>
		/// The x scale comes from s through the base constructor; the positions are measured
		/// against s.x.Offset and truncated. Example: offset 0, scale 0.5, start 1.0 and end 3.0
		/// give indexes 2 to 6, so 4 samples are copied.
		/// </summary>
		public SignalRS(SignalRS s, double start, double end) : this(s, false)
		{
			if (s == null)
				throw new ArgumentNullException(nameof(s));
			x.Offset = start;
			int offsetIndex = (int)((start - s.x.Offset) / x.Scale);
			int endIndex = (int)((end - s.x.Offset) / x.Scale);
			if (offsetIndex < 0)
				throw new ArgumentOutOfRangeException(nameof(start));
			// The end index is exclusive, so an end exactly at the sample count is allowed.
			if (endIndex > s.data.Length)
				throw new ArgumentOutOfRangeException(nameof(end));
			int l = endIndex - offsetIndex;
			dataArray = data = new RangeS[l];
			max = s.data[offsetIndex].High;
			min = s.data[offsetIndex].Low;
			int i = 0;
			// If an index goes out of range, the copy stops where it is and updated is not set to
			// true.
			try
			{
				for (int j = offsetIndex; j < endIndex; j += 1)
				{
					data[i] = s.data[j];
					max = Math.Max(max, data[i].High);
					min = Math.Min(min, data[i].Low);
					i += 1;
				}
				updated = true;
			}
			catch (IndexOutOfRangeException)
			{ }
		}
		/// <summary>
		/// Reads the same three names that GetObjectData writes, so the two must stay in step.
		/// </summary>
		protected SignalRS(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			dataArray = data = (RangeS[])info.GetValue(nameof(data), typeof(RangeS[]));
			max = info.GetInt16(nameof(max));
			min = info.GetInt16(nameof(min));
		}


		#endregion


		#region Public Properties

		/// <summary>
		/// A negative y.Scale reverses the order. With offset 0, scale -2, min -3 and max 5, the
		/// result is -10..6 instead of 6..-10.
		/// </summary>
		public override RangeD RangeY
		{
			get
			{
				if (!updated) Update();
				if (y.Scale > 0)
					return new RangeD(ConvertY(min), ConvertY(max));
				else
					return new RangeD(ConvertY(max), ConvertY(min));
			}
		}
		public Ranges.RangeS[] Data
		{
			get => data;
			// The new array is adopted by reference, and Invalidate forces a rescan of the
			// extremes.
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				dataArray = data = value;
				Invalidate();
			}
		}

		#endregion


		#region Public Methods


		public new SignalRS Clone() => (SignalRS)clone();
		public new SignalRS CloneEmpty() => (SignalRS)cloneEmpty();
		/// <summary>
		/// Seeds the extremes from the first live sample and then scans the rest. When the buffer
		/// is wrapped, it scans the tail and then the head: with Length 8, dataStart 6 and count 5
		/// it visits 7, then 0, 1 and 2. With null data or a count of zero, the old values remain
		/// but updated is still set.
		/// </summary>
		public override void Update()
		{
			if (data != null)
				if (sampleCount > 0)
				{
					min = data[dataStart].Low;
					max = data[dataStart].High;
					if (IsWrapped)
					{
						for (int i = dataStart + 1; i < data.Length; i++)
						{
							min = Math.Min(min, data[i].Low);
							max = Math.Max(max, data[i].High);
						}
						int last = dataStart + sampleCount - data.Length;
						for (int i = 0; i < last; i++)
						{
							min = Math.Min(min, data[i].Low);
							max = Math.Max(max, data[i].High);
						}
					}
					else
						for (int i = dataStart + sampleCount, ii = dataStart + 1; ii < i; ii++)
						{
							min = Math.Min(min, data[ii].Low);
							max = Math.Max(max, data[ii].High);
						}
				}
			updated = true;
		}
		/// <summary>
		/// Array.Resize keeps the leading elements and drops the ones at the end when it shrinks,
		/// so the outcome depends on the layout UnwrapC leaves behind.
		/// </summary>
		public override void Resize(int newSize)
		{
			UnwrapC();
			Array.Resize(ref data, newSize);
			dataArray = data;
		}
		public double ConvertY(short s) => y.Offset + s * y.Scale;
		public RangeD ConvertY(RangeS r) => y.Offset + r * y.Scale;
		/// <summary>
		/// Rounds to the nearest raw step. With offset 1 and scale 0.5, the value 2.3 gives 1.3 /
		/// 0.5 = 2.6, which becomes 3.
		/// </summary>
		public short ConvertY(double d) => (short)Math.Round((d - y.Offset) / y.Scale);
		public RangeS ConvertY(RangeD r) => RangeS.Round((r - y.Offset) / y.Scale);
		/// <summary>
		/// A wrapped buffer is split into two index ranges, from the start index to the array end
		/// and from 0 to the end index, and their raw ranges are merged before scaling.
		/// </summary>
		public override RangeD GetRangeY(RangeD rangeX)
		{
			if (IsWrapped)
			{
				RangeS r1 = ArrayTools.Range(data, ConvertX(rangeX.Low), data.Length - 1);
				RangeS r2 = ArrayTools.Range(data, 0, ConvertX(rangeX.High));
				return y.Offset + r1.Union(r2, false) * y.Scale;
			}
			else
				return y.Offset + ArrayTools.Range(data, ConvertX(rangeX.Low), ConvertX(rangeX.High)) * y.Scale;
		}
		public override RangeD GetRangeY(double start, double end) => y.Offset + ArrayTools.Range(data, ConvertX(start), ConvertX(end)) * y.Scale;
		/// <summary>
		/// The midpoint is summed as int and then divided with truncation: Low 3 and High 6 give 4.
		/// </summary>
		public override double GetValue(int x) => ConvertY((short)((data[x].Low + data[x].High) / 2));
		public override void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods drawingMethod)
		{
			if (sampleCount > 0)
			{
				if (data == null || data.Length == 0)
					throw new BrivaVikException("Cannot draw signal, no data has been assigned");
				if (!updated)
					Update();
				if (!rangeX.Intersects(RangeX))
					return;
				RangeD range = rangeX.Intersection(RangeX);
				// signalSamples are the sample indexes of the visible x span, and canvasSamples
				// are the pixel columns that the same span covers.
				RangeI signalSamples = RangeI.Round((range - x.Offset) / x.Scale);
				RangeI canvasSamples = RangeI.Round(canvas.Left + (range - rangeX.Low) / rangeX.Length * (canvas.Right - canvas.Left));
				RangeI clipSamples = new RangeI(clip.Left, clip.Right);
				if (!canvasSamples.Intersects(clipSamples))
					return;
				clipSamples = canvasSamples.Intersection(clipSamples);
				if (!rangeY.Intersects(RangeY))
					return;
				rangeY.Intersection(RangeY);
				// The factor is negative because screen y grows downward, so rangeY.Low lands on
				// canvas.Bottom. With Top 0, Bottom 100 and rangeY 0..50 the factor is -2, so 25
				// maps to pixel 50.
				double yfactor = (canvas.Top - canvas.Bottom) / rangeY.Length;
				double yOrigin = canvas.Bottom - rangeY.Low * yfactor;
				// These fold the raw-to-physical and physical-to-pixel mappings into one step:
				// pixel = yOffset + raw * yScale.
				double yScale = y.Scale * yfactor;
				double yOffset = yOrigin + y.Offset * yfactor;
				if (Double.IsNaN(yScale) || Double.IsInfinity(yScale))
					throw new BrivaVikException("Invalid vertical scale");
				if (Double.IsNaN(yOffset) || Double.IsInfinity(yOffset))
					throw new BrivaVikException("Invalid vertical offset");
				int y1, y2;
				// When samples are at least as many as pixels, each pixel column draws the whole
				// low-to-high span of the samples it covers.
				if (signalSamples.Length >= canvasSamples.Length)
				{
					// Draw each sample min to max
					switch (drawingMethod)
					{
					case DrawingMethods.LowHigh:
						// xstep is the number of samples per pixel column; offset moves
						// column-based positions into buffer indexes starting at dataStart.
						float xstep = (float)signalSamples.Length / (clipSamples.Length + 1);
						// signalSample corresponding to clipSamples.Low
						int offset = dataStart + signalSamples.Low - (int)Math.Round(canvasSamples.Low * xstep);
						y1 = offset + (int)Math.Round(clipSamples.Low * xstep);
						// The index is wrapped once past the array end to follow the circular
						// buffer.
						if (y1 >= data.Length)
							y1 -= data.Length;
						for (int i = clipSamples.Low; i <= clipSamples.High; i += 1)
						{
							y2 = y1;
							y1 = offset + (int)Math.Round((i + 1) * xstep);
							RangeS yrange;
							if (y1 >= data.Length)
								y1 -= data.Length;
							// An end index below the start index means the span crosses the wrap
							// point, so the tail and head ranges are merged.
							if (y1 < y2)
							{
								RangeS r1 = ArrayTools.Range(data, y2, data.Length - 1);
								yrange = r1.Union(ArrayTools.Range(data, 0, y1), false);
							}
							else
								yrange = ArrayTools.Range(data, y2, y1);
							RangeI ypixels = RangeI.Round(yOffset + yrange * yScale);
							// Draw the vertical line representing this pixel
							if (ypixels.High - ypixels.Low < 2 && ypixels.High - ypixels.Low > -1)
								g.DrawLine(pen, i, ypixels.Low, i + 1, ypixels.Low);
							else
								g.DrawLine(pen, i, ypixels.Low, i, ypixels.High);
						}
						break;
					default:
						throw new BrivaVikException("Drawing method not supported");
					}
				}
				else
				{
					// In the polyline path the data is indexed directly from signalSamples.Low,
					// with no dataStart added.
					UnwrapC();
					// Draw each pixel as a line from previous sample to current sample
					double xPixelPerSample = canvas.Width / rangeX.Length;
					float xscale = (float)(xPixelPerSample * x.Scale);
					int xoffset = canvas.Left + (int)Math.Round((ConvertX(signalSamples.Low) - rangeX.Low) * xPixelPerSample);
					// The polyline is extended by one sample on each side, capped at the first and
					// last sample, so that it enters and leaves the visible area.
					if (xoffset > canvas.Left && signalSamples.Low > 0)
					{
						signalSamples.Low -= 1;
						xoffset = canvas.Left + (int)Math.Round((ConvertX(signalSamples.Low) - rangeX.Low) * xPixelPerSample);
					}
					signalSamples.High = Math.Min(sampleCount - 1, signalSamples.High + 1);
					// yScale is halved because each point uses Low + High, so the sum times half
					// the scale gives the midpoint.
					yScale /= 2;
					int intX = xoffset;
					int intY = (int)(yOffset + (data[signalSamples.Low].Low + data[signalSamples.Low].High) * yScale);
					Point[] pointArray = new Point[(int)signalSamples.Length + 1];
					pointArray[0] = new Point(intX, intY);
					for (int i = 1; i < (int)signalSamples.Length + 1; i += 1)
					{
						intX = xoffset + (int)(i * xscale);
						intY = (int)(yOffset + (data[signalSamples.Low + i].Low + data[signalSamples.Low + i].High) * yScale);
						pointArray[i] = new Point(intX, intY);
					}
					g.DrawLines(pen, pointArray);
				}
			}
		}
		public override double Average() => throw new NotImplementedException();
		/// <summary>
		/// GetIndexC returns one or two index ranges. With two, each average is weighted by its
		/// range length: an average of 2 over length 3 and 6 over length 1 gives (6 + 6) / 4 = 3.
		/// </summary>
		public override double Average(RangeD rangeX)
		{
			RangeI[] ranges = GetIndexC(rangeX);
			if (ranges.Length == 1)
				return y.Offset + ArrayTools.Average(data, ranges[0].Low, ranges[0].High) * y.Scale;
			else
			{
				double average1 = ArrayTools.Average(data, ranges[0].Low, ranges[0].High);
				double average2 = ArrayTools.Average(data, ranges[1].Low, ranges[1].High);
				return y.Offset + (average1 * ranges[0].Length + average2 * ranges[1].Length) / (ranges[0].Length + ranges[1].Length) * y.Scale;
			}
		}
		/// <summary>
		/// Negating both offset and scale turns every converted value v into -v, while the raw data
		/// stays unchanged.
		/// </summary>
		public override void Invert()
		{
			y.Offset = -y.Offset;
			y.Scale = -y.Scale;
		}
		public override void Concatenate(Signal s)
		{
			if (s is SignalRS r)
				Concatenate(r);
			else
				throw new NotImplementedException();
		}
		/// <summary>
		/// The x scale, y offset and y scale must match; the x offset is not checked. The result is
		/// an unwrapped array holding the own live samples in order and then those of s. With
		/// Length 6, dataStart 4 and count 4, the own samples are copied from 4, 5, 0 and 1.
		/// </summary>
		public void Concatenate(SignalRS s)
		{
			if (s.x.Scale != x.Scale)
				throw new ArgumentException("Cannot concatenate because the signals have different x scales.", nameof(s));
			if (s.y.Offset != y.Offset)
				throw new ArgumentException("Cannot concatenate because the signals have different y offsets.", nameof(s));
			if (s.y.Scale != y.Scale)
				throw new ArgumentException("Cannot concatenate because the signals have different y scales.", nameof(s));
			// An empty or missing source leaves this signal unchanged and skips Invalidate.
			if (s.data == null || s.data.Length == 0)
				return;
			if (data == null)
			{
				// With no data of its own, the signal copies the source array along with its
				// dataStart and sampleCount, so any wrap layout is kept.
				dataArray = data = new RangeS[s.data.Length];
				Array.Copy(s.data, data, s.data.Length);
				dataStart = s.dataStart;
				sampleCount = s.sampleCount;
			}
			else
			{
				RangeS[] dataTemp = new RangeS[sampleCount + s.sampleCount];
				int end = 0;
				if (IsWrapped)
				{
					end = data.Length - dataStart;
					Array.Copy(data, dataStart, dataTemp, 0, end);
					Array.Copy(data, 0, dataTemp, end, sampleCount - end);
				}
				else
					Array.Copy(data, dataStart, dataTemp, 0, sampleCount);
				end = sampleCount;
				if (s.IsWrapped)
				{
					int e = s.data.Length - s.dataStart;
					Array.Copy(s.data, s.dataStart, dataTemp, end, e);
					Array.Copy(s.data, 0, dataTemp, end + e, s.sampleCount - e);
				}
				else
					Array.Copy(s.data, s.dataStart, dataTemp, end, s.sampleCount);
				data = dataTemp;
				dataArray = data;
				dataStart = 0;
				sampleCount = dataTemp.Length;
			}
			Invalidate();
		}
		public void Add(SignalRS s) => throw new NotImplementedException();
		public void Subtract(SignalRS s) => throw new NotImplementedException();
		public override void Scale(double scale) => y.Scale *= scale;
		public override void Stretch(double scale, double center) => throw new NotImplementedException();
		public override void ExtendLeft(int numSamples, double value) => ExtendLeft(numSamples, new RangeD(value, value));
		public void ExtendLeft(int numSamples, RangeD value) => ExtendLeft(numSamples, ConvertY(value));
		/// <summary>
		/// The x offset moves back by numSamples steps so that existing samples keep their x
		/// positions: offset 10, scale 0.5 and 4 samples give 8.
		/// </summary>
		public void ExtendLeft(int numSamples, RangeS value)
		{
			if (data == null)
			{
				data = new RangeS[numSamples];
				ArrayTools.SetValue(data, value);
			}
			else
				ArrayTools.ExtendLeft(ref data, numSamples, value);
			dataArray = data;
			x.Offset -= numSamples * x.Scale;
			Invalidate();
		}
		public override void ExtendRight(int numSamples, double value) => ExtendRight(numSamples, new RangeD(value, value));
		public void ExtendRight(int numSamples, RangeD value) => ExtendRight(numSamples, ConvertY(value));
		/// <summary>
		/// Appending on the right does not change any existing x position, so the offset stays.
		/// </summary>
		public void ExtendRight(int numSamples, RangeS value)
		{
			if (data == null)
			{
				data = new RangeS[numSamples];
				ArrayTools.SetValue(data, value);
			}
			else
				ArrayTools.ExtendRight(ref data, numSamples, value);
			dataArray = data;
			Invalidate();
		}
		/// <summary>
		/// The x offset moves forward so that the remaining samples keep their x positions.
		/// </summary>
		public override void TruncateLeft(int numSamples)
		{

			ArrayTools.TruncateLeft(ref data, numSamples);
			dataArray = data;
			x.Offset += numSamples * x.Scale;
			Invalidate();
		}
		public override void TruncateRight(int numSamples)
		{
			ArrayTools.TruncateRight(ref data, numSamples);
			dataArray = data;
			Invalidate();
		}
		/// <summary>
		/// Reading RangeY may call Update as a side effect.
		/// </summary>
		public override string ToString() => GetType() + ":\n"
				+ "(X)Range: [" + x.Unit.ToString(RangeX.Low) + ", " + x.Unit.ToString(RangeX.High) + "], "
				+ "Samples: [" + sampleCount + "/" + data.Length + "]\n"
				+ "(Y)Range: [" + y.Unit.ToString(RangeY.Low) + ", " + y.Unit.ToString(RangeY.High) + "]";
		#region ICloneable

		protected override Signal clone() => new SignalRS(this, true);
		protected override Signal cloneEmpty() => new SignalRS(this, false);
		/// <summary>
		/// Goes through the Data setter, so the signal gets a fresh array of capacity default
		/// entries and is invalidated.
		/// </summary>
		protected override Signal cloneEmpty(int capacity) => new SignalRS(this, false) { Data = new Ranges.RangeS[capacity] };

		#endregion

		#region Algorithms

		protected override Signal resample(int numSamples) => Resample(numSamples);

		#endregion

		#region Save/Load

		public override void Save(BinaryWriter bw) => throw new NotImplementedException();
		public void Load(BinaryReader br) => throw new NotImplementedException();

		#endregion

		#region IEnumerable

		/// <summary>
		/// A wrapped buffer yields the tail from dataStart and then the head up to (dataStart +
		/// sampleCount) % Length; otherwise it yields one contiguous run.
		/// </summary>
		IEnumerator<RangeS> IEnumerable<RangeS>.GetEnumerator()
		{
			if (IsWrapped)
			{
				for (int i = dataStart; i < dataArray.Length; i += 1)
					yield return data[i];
				int end = (dataStart + sampleCount) % dataArray.Length;
				for (int i = 0; i < end; i += 1)
					yield return data[i];
			}
			else
			{
				for (int i = dataStart; i < dataStart + sampleCount; i += 1)
					yield return data[i];
			}
		}
		/// <summary>
		/// Both bounds of each index range are inclusive, and the two ranges of a wrapped span are
		/// yielded in order.
		/// </summary>
		public IEnumerator<RangeS> DataInRange(RangeD rangeX)
		{
			RangeI[] indexes = GetIndexC(rangeX);
			if (indexes.Length == 1)
			{
				for (int i = indexes[0].Low; i <= indexes[0].High; i += 1)
					yield return data[i];
			}
			else
			{
				for (int i = indexes[0].Low; i <= indexes[0].High; i += 1)
					yield return data[i];
				for (int i = indexes[1].Low; i <= indexes[1].High; i += 1)
					yield return data[i];
			}
		}
		#endregion

		#region ISerializable

		/// <summary>
		/// Base fields are written first, then the three fields under the names the deserializing
		/// constructor reads.
		/// </summary>
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			GetObjectData(info, context);
			info.AddValue(nameof(data), data);
			info.AddValue(nameof(max), max);
			info.AddValue(nameof(min), min);
		}

		#endregion

		#endregion
	}
}
