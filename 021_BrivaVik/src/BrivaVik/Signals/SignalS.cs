using System;
using BrivaVik.Data.Files;
using System.Runtime.Serialization;
using System.IO;

using System.Windows.Forms;
using System.Drawing;
using NorleFen.Performance;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;
using BrivaVik.Ranges;

using System.Xml.Serialization;

using Velbebex;

namespace BrivaVik.Signals
{
	/// <summary>
	/// Represents a 16 bit signed digital signal.
	/// </summary>
	[Serializable]
	public class SignalS : Signal1, ISerializable, ICompressibleSave
	{
        protected short[] data = null;
        protected short max, min;
        public static SignalS operator -(SignalS s)
        {
            // Unary minus and complement both return an inverted copy; the operand is not changed.
            var q = s.Clone();
            q.Invert();
            return q;
        }
        public static SignalS operator ~(SignalS s)
        {
            var q = s.Clone();
            q.Invert();
            return q;
        }
        public static SignalS operator +(SignalS s0, SignalS s1)
        {
            var q = s0.Clone();
            q.Add(s1);
            return q;
        }
        public static SignalS operator +(SignalS s, double offset)
        {
            var q = s.Clone();
            q.Add(offset);
            return q;
        }
        public static SignalS operator -(SignalS s0, SignalS s1)
        {
            var q = s0.Clone();
            q.Subtract(s1);
            return q;
        }
        public static SignalS operator &(SignalS s0, SignalS s1)
        {
            var q = s0.Clone();
            q.Concatenate(s1);
            return q;
        }
        public static SignalS operator *(SignalS s, double scale)
        {
            var q = s.Clone();
            q.Scale(scale);
            return q;
        }
        public static SignalS operator /(SignalS s, double scale)
        {
            var q = s.Clone();
            // Dividing by zero gives an infinite scale.
            q.Scale(1.0 / scale);
            return q;
        }

        public static SignalS operator >>(SignalS s, int i)
        {
            var si = s.Clone();
            si.Shift(i);
            return si;
        }
        public static SignalS operator <<(SignalS s, int i)
        {
            var si = s.Clone();
            // A left shift is a shift by the negated count.
            si.Shift(-i);
            return si;
        }

        public static explicit operator SignalS(SignalSB s) => Convert(s);
        public static explicit operator SignalS(SignalB s) => Convert(s);
        public static explicit operator SignalS (SignalUS s) => Convert(s);
        public static explicit operator SignalS(SignalI s) => Convert(s);
        public static explicit operator SignalS(SignalF s) => Convert(s);
        public static explicit operator SignalS(SignalD s) => Convert(s);

        public static SignalS Convert(Signal s)
        {
            if (s == null) throw new ArgumentNullException(nameof(s));

            if (s is SignalSB) return new SignalS((SignalSB)s);
            if (s is SignalB) return new SignalS((SignalB)s);
            // A SignalS is returned as is, not copied, so the result shares data with the
            // argument.
            if (s is SignalS) return (SignalS)s;
            if (s is SignalUS) return new SignalS((SignalUS)s);
            if (s is SignalI) return new SignalS((SignalI)s);
            if (s is SignalF) return new SignalS((SignalF)s);
            if (s is SignalD) return new SignalS ((SignalD)s);

            throw new Exception("operator= not implemented converting from " + s.GetType().Name + " to " + typeof(SignalS).Name);
        }

        /// <summary> Static average.
        /// </summary>
        public static double Average(SignalS s)
        {
            return ArrayTools.Average(s.Data, 0, s.Data.Length - 1) * s.y.Scale + s.y.Offset;
        }
        /// <summary> Static average.
        /// </summary>
        public static double Average (SignalS s, RangeD range)
        {
            return ArrayTools.Average(s.Data, s.ConvertX(range.Low), s.ConvertX(range.High)) * s.y.Scale + s.y.Offset;
        }
        /// <summary> Static average on range x.
        /// </summary>
        public static double Average (SignalS s, double start, double end)
        {
            return ArrayTools.Average (s.Data, s.ConvertX (start), s.ConvertX (end)) * s.y.Scale + s.y.Offset;
        }
        public override double Average(RangeD rangeX) 
        {
            var indexC = GetIndexC(rangeX);
            if (indexC.Length == 1)
            {                
                return y.Offset +
                    ArrayTools.AverageAsDouble(data, indexC[0].Low, indexC[0].High)
                    * y.Scale;
            }
           
                // Two index ranges come back when the range wraps past the end of the data.
                var av1 = ArrayTools.AverageAsDouble(data, indexC[0].Low, indexC[0].High);
                var av0 = ArrayTools.AverageAsDouble(data, indexC[1].Low, indexC[1].High);
            // For a range split in two parts the averages are weighted by each part's length, so
            // the result matches a single average over all samples.
            return y.Offset + (av1 * indexC[0].Length + av0 * indexC[1].Length) / (indexC[0].Length + indexC[1].Length) * y.Scale;
            
        }
		/// <summary>
		/// Smart concatenation
		/// If scales and Y offsets are the same, the signals are concatenated directly.
		/// Otherwise they are concatenated as SignalD and converted back.
		/// </summary>
        public static SignalS Concatenate (params SignalS[] l)
		{
            if (l == null) throw new ArgumentNullException(nameof(l));
            if (l.Length < 1) throw new ArgumentException("cannot be <0", nameof(l));
            // A single signal is returned itself, not a copy.
            if (l.Length == 1) return l[0];

			bool sameScale = true;
            for (var i = 1; i < l.Length; i++)
            {
                // Any X or Y scale or Y offset mismatch sends the whole list through the SignalD
                // path.
                if (l[i - 1].x.Scale != l[i].x.Scale)
                {
                    sameScale = false;
                    break;
                }

                if (l[i - 1].y.Scale != l[i].y.Scale || l[i - 1].y.Offset != l[i].y.Offset) 
                {
                    sameScale = false;
                    break;
                }
            }

			if (sameScale) 
			{
				SignalS s = l[0].Clone();
                for (var i = 1; i < l.Length; i++) s.Concatenate(l[i]);
                return s;
			}

            // Mixed scales are joined as SignalD and then reduced, which sets a new Y scale from
            // the combined range.
            SignalD sd = SignalD.Convert (l[0]);
            for (var i = 1; i < l.Length; i++) {
                sd.Concatenate(SignalD.Convert(l[i]));
            }

			return Convert(sd);
		}

        public SignalS() { }

        public SignalS(short[] data) : this()
        {
            // The array is stored, not copied, so later changes by the caller show up in the
            // signal.
            dataArray = this.data = data;
            updated = false;
        }

		/// <summary>
		/// Contruct a new SignalS based on a data array.
		/// </summary>
		/// <param name="data">has not be initialized.</param>
		/// <param name="scaleX">X-Axis scale.</param>
		/// <param name="scaleY">Y-Axis scale.</param>
		public SignalS (short[] data, double scaleX, double scaleY) : this(data)
		{
			x.Scale = scaleX;
			y.Scale = scaleY;
		}

		/// <summary>
		/// Create a copy of a SignalS.
		/// </summary>
        public SignalS(SignalS s) : this(s, true) { }
        protected SignalS(SignalS s, bool copyData) : base(s)
        {
            if (copyData)
            {
                dataArray = data = (short[])s.data.Clone();
                this.max = s.max;
                this.min = s.min;
            }
            else
                updated = false;
        }
		/// <summary>
		/// Convert a SignalSB to a SignalS.
		/// </summary>
		/// <param name="s">has not be initialized.</param>
        public SignalS(SignalSB s) : base(s)
		{
            dataArray = data = new short[s.Data.Length];
			for (int i = 0; i < s.Data.Length; i++)
                data[i] = s.Data[i];
            updated = false;
		}

		/// <summary>
		/// Convert a SignalB to a SignalS.
		/// </summary>
		/// <param name="s">has not be initialized.</param>
        public SignalS(SignalB s) : base (s)
		{
            dataArray = data = new short[s.Data.Length];
			for (int i = 0; i < s.Data.Length; i++)
                data[i] = s.Data[i];
            updated = false;
		}

		/// <summary>
		/// Convert a SignalUS to a SignalS.
		/// </summary>
		/// <param name="s">has not be initialized.</param>
		public SignalS (SignalUS s) : base(s)
		{
			// Unsigned samples are shifted down by 0x8000 to fit a short, and the Y offset is
			// raised by the same amount in signal units, so each converted value is unchanged.
			// For example, raw 0x8000 becomes 0 and still maps to the original value.
			y.Offset += 0x8000 * y.Scale;
            dataArray = data = new short[s.Data.Length];
			for (int i = 0; i < s.Data.Length; i++)
                data[i] = (short)(s.Data[i] - 0x8000);
            updated = false;
		}
		/// <summary>
		/// Convert a SignalI to a SignalS.
		/// </summary>
		/// <param name="s">has not be initialized.</param>
        public SignalS(SignalI s) : base(s)
		{
            // The 32-bit samples are shifted right by 16 bits and the Y scale multiplied by 65536
            // to compensate, so only the top 16 bits are kept; the lowest 16 bits are lost.
            y.Scale = s.ScaleY * 65536;
            dataArray = data = new short[s.Data.Length];
			for (int i = 0; i < s.Data.Length; i++)
                data[i] = (short)(s.Data[i] >> 16);
            updated = false;
		}

		/// <summary>
		/// Convert a SignalF to a SignalS.
		/// </summary>
		/// <param name="s">has not be initialized.</param>
		public SignalS(SignalF s) : base(s)
		{
            // The scale is chosen so the largest absolute value maps to short.MaxValue; for
            // example a range of -5 to 10 gives a scale of 10 / 32767.
            double max = Math.Max(Math.Abs(s.RangeY.High), Math.Abs(s.RangeY.Low));
			y.Scale = max / short.MaxValue;
            dataArray = data = new short[s.Data.Length];
			for (int i = 0; i < s.Data.Length; i++)
                data[i] = (short)(s.Data[i] / this.ScaleY);
            updated = false;
		}

		/// <summary>
		/// Convert a SignalD to a SignalS.
		/// </summary>
		/// <param name="s">has not be initialized.</param>
		public SignalS(SignalD s) : base(s)
		{
            // As for SignalF, the largest absolute value maps to short.MaxValue; an all-zero
            // signal gives a scale of 0.
            double max = Math.Max(Math.Abs(s.RangeY.High), Math.Abs(s.RangeY.Low));
            this.y.Scale = max / short.MaxValue;
            if (s.Data != null)
            {
                dataArray =data = new short[s.Data.Length];
                for (int i = 0; i < s.Data.Length; i++)
                    data[i] = (short)(s.Data[i] / this.ScaleY);
            }
            updated = false;
		}

		/// <summary>
		/// Allocates a certain number of samples.
		/// </summary>
        public SignalS(int numSamples) : this()
        {
            dataArray = data = new short[numSamples];
        }

		/// <summary>
		/// Allocates a certain number of samples, assigning also the scales.
		/// </summary>
        public SignalS(int numSamples, double scaleX, double scaleY) : this(numSamples)
		{
			x.Scale = scaleX;
			y.Scale = scaleY;
		}

        public SignalS(int numPoints, RangeD RangeX, double scaleY) : this(numPoints)
        {
            x.Offset = RangeX.Low;
            // X scale is the range length divided by the point count; for example 0 to 10 with 100
            // points gives 0.1.
            x.Scale = RangeX.Length / numPoints;
            y.Scale = scaleY;
        }

        public SignalS(int numSamples, double scaleX, double scaleY, short[] data) : this(numSamples)
        {
            x.Scale = scaleX;
            y.Scale = scaleY;
            // data[0] seeds min and max, so data must be non-empty and at least numSamples long.
            min = max = data[0];
			for (int i = 0; i < numSamples; i++)
			{
                this.data[i] = data[i];
                max = Math.Max(max, data[i]);
                min = Math.Min(min, data[i]);
			}
        }

        public SignalS(BinaryReader br) : this() { Load(br); }

		/// <summary>
		/// Creates a copy of a part of a SignalS, given by sample indexes.
		/// </summary>
        public SignalS(SignalS s, int start, int end) : this()
        {
            if (s == null) throw new ArgumentNullException(nameof(s));
            if (start < 0) throw new ArgumentOutOfRangeException(nameof(start), "invalid start index");
            if (end > s.data.Length) throw new ArgumentOutOfRangeException(nameof(end), "invalid end index");

            this.x.Offset = s.x.Offset;
            this.x.Scale = s.x.Scale;
            this.y.Offset = s.y.Offset;
            this.y.Scale = s.y.Scale;

            int length = end - start;
            dataArray = data = new short[length];
            Array.Copy(s.data, start, data, 0, length);
        }

		/// <summary>
		/// Creates a copy of a part of a SignalS, given by X positions.
		/// </summary>
        public SignalS(SignalS s, double start, double end) : this(s, false)
        {
            if (s == null) throw new ArgumentNullException(nameof(s));

            this.x.Offset = start;

            // Indexes are computed with this signal's X scale, which is copied from the source by
            // the base constructor.
            int index0 = (int)((start - s.x.Offset) / x.Scale);
            int index1 = (int)((end - s.x.Offset) / x.Scale);
            if (index0 < 0) throw new ArgumentOutOfRangeException("start");
            if (index1 > s.data.Length) throw new ArgumentOutOfRangeException("end");

            int length = index1 - index0;
            dataArray = data = new short[length];

            max = min = s.data[index0];
            int ni = 0;
            try
            {
                for (int i = index0; i < index1; i++)
                {
                    data[ni] = s.data[i];
                    max = Math.Max(max, data[ni]);
                    min = Math.Min(min, data[ni]);
                    ni++;
                }
                updated = true;
            }
            catch (IndexOutOfRangeException) { }
        }
        protected SignalS(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            dataArray = data = (short[]) info.GetValue("data", typeof(short[]));
            max = info.GetInt16("max");
            min = info.GetInt16("min");
        }
		#region Properties
		/// <summary>
		/// Continuously updated range on the Y/signal value.
		/// </summary>
        public override RangeD RangeY
		{
			get 
			{
                if (!updated)
                    Update ();
				return ConvertY (new RangeS (min, max));
			}
		}

		/// <summary>
		/// Theoreticall range on the Y/signal value.
		/// </summary>
        public RangeD TotalRangeY
		{
			get
			{
                return ConvertY(new RangeS(short.MinValue, short.MaxValue));
			}
		}

		/// <summary>
		/// Gets or sets the internal 16bit data.
		/// </summary>
        public short[] Data {
			set 
			{
				if (value == null) throw new ArgumentNullException();
                dataArray = data = value;
                updated = false;
			}
			get { return data; } 
		}

		#endregion
		#region operations
		/// <summary>
		/// Creates a new SignalS with the same parameters and data.
		/// </summary>
		/// <returns>clone of this signal.</returns>
        public SignalS Clone() { return (SignalS)clone(); }

		/// <summary>
		/// Creates a new SignalS with the same parameters and no data.
		/// </summary>
		/// <returns>empty SignalS.</returns>
        public SignalS CloneEmpty() { return (SignalS)cloneEmpty(); }

		/// <summary>
		/// Updates internal information.
		/// Should be called after every data change.
		/// </summary>
		public override void Update()
		{
            // For null or empty data min and max are left as they were, yet the signal is still
            // marked updated.
            if (data != null && data.Length != 0)
                SimpleIoC.Current.Resolve<ILevels>().MinMax(data, out min, out max);
            updated = true;
		}

		/// <summary>
		/// Resizes the internal array to a new size.
		/// </summary>
        public override void Resize(int newSize)
        {
            // UnwrapC may change the sample count, so it is saved first and restored after the
            // resize.
            int m = sampleCount;
            UnwrapC();
            Array.Resize(ref data, newSize);
            dataArray = data;
            sampleCount = m;
        }
        #endregion
        #region utils
        /// <summary>
        /// Converts short to Y/signal values.
        /// Useful for speeding up cycles.
        /// </summary>
        /// <param name="s">value.</param>
        /// <returns>converted value.</returns>
        public double ConvertY (short s)
		{
			return y.Offset + s * y.Scale;
		}

		/// <summary>
		/// Converts from Y/signal value to local S value.
		/// </summary>
		/// <param name="d">value to convert.</param>
		/// <returns>converted value.</returns>
        public short ConvertY (double d) 
		{
            // The result is rounded to the nearest step and then cast; values outside the short
            // range are not clamped.
            return (short)Math.Round((d - y.Offset)/y.Scale);
		}

		/// <summary>
		/// Converts short to Y/signal values.
		/// Useful for speeding up cycles.
		/// </summary>
		/// <param name="s">value to convert.</param>
		/// <returns>converted value.</returns>
        public RangeD ConvertY (RangeS s)
		{
			return y.Offset + s * y.Scale;
		}

		/// <summary>
		/// Converts from Y/signal value to local B value.
		/// </summary>
		/// <param name="d">value to convert.</param>
		/// <returns>converted value.</returns>
        public RangeS ConvertY (RangeD d)
		{
            return RangeS.Round((d - y.Offset) / y.Scale);
        }

        /// <summary>
        /// Range on the Y/signal value for a certain range on the X/time.
        /// </summary>
        public override RangeD GetRangeY(RangeD rangeX)
        {
            return GetRangeY(rangeX.Low, rangeX.High);
        }

        /// <summary>
        /// Range on the Y/signal value for a certain range on the X/time.
        /// </summary>
        public override RangeD GetRangeY (double start, double end)
		{
            int low = ConvertX(start);
            int high = ConvertX(end);

            // Low above high means the range wraps past the end, so the Y range is the union of
            // the tail and head segments.
            if (low > high)
                return y.Offset + 
                    ArrayTools.Range (data, low, data.Length - 1).Union(ArrayTools.Range (data, 0, high), false) * 
                    y.Scale;
            return y.Offset + ArrayTools.Range (data, low, high) * y.Scale;
		}
		#endregion

        public override double GetValue(int x)
        {
            return ConvertY(data[x]);
        }

		#region Drawing
		/// <summary>
		/// Renders the siganl onto a .NET Graphics.
		/// </summary>
		/// <param name="g"></param>
        public override void Draw (Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY,
            Rectangle clip, Pen pen, DrawingMethods drawType)
		{
            if (data == null || data.Length == 0) return;
			if (!updated) Update ();
            
            if (!rangeX.Intersects(RangeX))
                return;

            RangeD rangeXi = rangeX.Intersection(RangeX);

			// compute indexes to be plotted
            var rangeI = new RangeI(ConvertX(rangeXi.Low), ConvertX(rangeXi.High));

			// compute clipping on index and pixel
            var rangeP = new RangeI(
                (int)(canvas.Left + (rangeXi.Low - rangeX.Low) / rangeX.Length * (canvas.Right - canvas.Left)),
                (int)(canvas.Left + (rangeXi.High - rangeX.Low) / rangeX.Length * (canvas.Right - canvas.Left)));
            var clipH = new RangeI(clip.Left, clip.Right);
            if (!rangeP.Intersects(clipH))
                return;
            clipH = rangeP.Intersection(clipH);
            
            if (!rangeY.Intersects(RangeY))
                return;
            rangeY.Intersection(RangeY);

            // instead of ((V - low) * (bottom - top) / (high - low) + top), do ((V * k1) + k0) = same 
            // everything with double fractional pixel resolution, except the final result  

            double k0 = (canvas.Top - canvas.Bottom) / rangeY.Length;
            double k1 = canvas.Bottom - rangeY.Low * k0;

            double k2 = y.Scale * k0;
            double k3 = k1 + y.Offset * k0;

            // A zero-length Y range or invalid scale makes these factors infinite or NaN, which
            // would give unusable pixel coordinates.
            if (double.IsNaN(k2) || double.IsInfinity(k2))
                throw new BrivaVikException("invalid value of scale");
            if (double.IsNaN(k3) || double.IsInfinity(k3))
                throw new BrivaVikException("invalid value of scale");

			// With more samples than pixels, each pixel column covers k samples and draws either
			// their min-max span or a running average.
			if (data.Length > canvas.Width) // number of samples > number of pixels
			{
				
				// factor: samples of the visible X range per pixel, counted from the sample at the
				// canvas' left edge
				float k = (float)(rangeX.Length / x.Scale / canvas.Width);
				float first = (float)((rangeX.Low - x.Offset) / x.Scale);
				
				// max o min
				int ns0, ns1, ni = 0, nip, nfp, nfi;

				#region MaxMin drawing
				if (drawType == DrawingMethods.MinMax)
				{
                    nfi = (int)(first + Math.Max(0, clipH.Low - canvas.Left) * k);
                    nfi = Math.Min(Math.Max(0, nfi), data.Length - 1);
                    for (int p = Math.Max(0, clipH.Low - canvas.Left); p <= clipH.High - canvas.Left; p++) 
					{
                        ni = nfi;
                        nfi = (int)(first + (p + 1) * k);
                        nfi = Math.Min(Math.Max(0, nfi), data.Length - 1);
                        RangeD vr = k3 + ArrayTools.Range(data, ni, nfi) * k2;
						nip = (int) vr.Low;
						nfp = (int) vr.High;

						//Draw it
						if (nfp - nip < 2 && nfp - nip > -1)
							g.DrawLine (pen, canvas.Left + p, nip, canvas.Left + p + 1, nip);
						else
							g.DrawLine (pen, canvas.Left + p, nip, canvas.Left + p, nfp);
					}
				}
				#endregion

				#region Average drawing
				if (drawType == DrawingMethods.Average)
				{
					// The first average covers half a pixel's samples; later windows are centred
					// by the 1.5 offset.
					nfi = Math.Min(Math.Max(0, (int) (first + k / 2)), data.Length - 1);
                    nfp = (int)(k3 + ArrayTools.Average(data, Math.Min(Math.Max(0, (int) first), nfi), nfi) * k2);
					
                    for (int p = 1; p <= canvas.Width; p++)
                    {
                        ni = Math.Min(nfi, data.Length - 1);
						nfi = (int) (first + (p + 1.5) * k);
                        nfi = Math.Min(Math.Max(0, nfi), data.Length - 1);
						ns0 = nfp;
                        nfp = (int)(k3 + ArrayTools.Average(data, ni, nfi) * k2);
                        g.DrawLine(pen, canvas.Left + p - 1, ns0, canvas.Left + p, nfp);
					}
                }
                #endregion
            }
            else
            {
                double scale = canvas.Width / rangeX.Length;
                float cx = (float)(scale * x.Scale);
                int start = canvas.Left + (int)System.Math.Round((ConvertX(rangeI.Low) - rangeX.Low) * scale);
                // One sample before the visible range is included so the line enters from the left
                // edge instead of starting inside the canvas.
                if (start > canvas.Left && rangeI.Low > 0) 
                {
                    rangeI.Low--;
                    start = canvas.Left + (int)System.Math.Round((ConvertX(rangeI.Low) - rangeX.Low) * scale);
                }

                // One sample past the range is included, capped at the last index, so the line
                // reaches the right edge.
                rangeI.High = Math.Min(data.Length - 1, rangeI.High + 1);

                int xn = start, val; int xo, valPrev;

                val = (int)(k3 + data[rangeI.Low] * k2);
               
                for (int i = 1; i < rangeI.Length + 1; i++)
				{
                    xo = xn;
                    xn = start + (int)(i * cx);
                    valPrev = val;
                    val = (int)(k3 + data[rangeI.Low + i] * k2);

                    g.DrawLine(pen, xo, valPrev, xn, val);
				}
			}
		}

		#endregion

		#region scale/resample
        /// <summary>
        /// Inversion only negates the Y offset and scale; the stored samples are unchanged.
        /// </summary>
        public override void Invert()
        {
            y.Offset = -y.Offset;
            y.Scale = -y.Scale;
        }
		/// <summary>
		/// Concatenetas the internal data with the data of other signal.
		/// Conditions: the X-axis scales and Y offsets must be equal.
		/// </summary>
		/// <param name="s">signal to concatenate.</param>
		public override void Concatenate(Signal s)
		{
			if (s is SignalS) this.Concatenate((SignalS)s);
			else throw new NotImplementedException ();
		}

		/// <summary>
		/// Concatenetas the internal data with the data of other signal.
		/// Conditions: the X-axis scales and Y offsets must be equal.
		/// </summary>
		/// <param name="s">signal to concatenate.</param>
        public void Concatenate(SignalS s)
		{
            // Concatenation needs identical X scale, Y offset and Y scale, because the raw shorts
            // are appended without rescaling.
            if (s.x.Scale != x.Scale) throw new ArgumentException("X scales are not equal!", "s");
            if (s.y.Offset != y.Offset) throw new ArgumentException("Y offsets are not equal!", "s");
            if (s.y.Scale != y.Scale) throw new ArgumentException("Y scales are not equal!", "s");
            if (s.Data == null || s.Data.Length == 0) return;

            int oldLength = data.Length;
            Array.Resize(ref data, data.Length + s.data.Length);
            dataArray = data;
            Array.Copy(s.data, 0, data, oldLength, s.data.Length);

            // The cached min and max are merged only if both are current; otherwise a later Update
            // recomputes them.
            if (updated && s.updated)
            {
                if (s.min < min) min = s.min;
                if (s.max > max) max = s.max;
            }
            else updated = false;
            OnChanged(this, null);
        }

		/// <summary>
		/// Simple addition of a same-sized signal.
		/// </summary>
		/// <param name="s">signal to add.</param>
        public void Add(SignalS s)
		{
			// Samples are added raw, so only the Y scales must match; the offsets are summed.
			if (y.Scale == s.y.Scale) { ArrayTools.AddI (data, s.data); y.Offset += s.y.Offset; updated = false; }
			else throw new NotImplementedException ();
		}

		/// <summary>
		/// Simple addition of a same-sized signal.
		/// </summary>
		/// <param name="offset">offset to add.</param>
		public override void Add(double offset) 
		{
			// Adding a constant only moves the Y offset; the samples stay the same.
			y.Offset += offset;
        }

		/// <summary>
		/// Simple subtraction of a same-sized signal.
		/// </summary>
		/// <param name="s">signal to subtract.</param>
        public void Subtract(SignalS s) 
		{
			// As for Add, samples are subtracted raw, so the Y scales must match; the offsets are subtracted.
			if (y.Scale == s.y.Scale) { ArrayTools.SubtractI (data, s.data); y.Offset -= s.y.Offset; updated = false; }
			else throw new NotImplementedException ();
		}

		/// <summary>
		/// Rescales the signal on the Y axis.
		/// An increment on the existing scale of <paramref name="scale"/> is done.
		/// </summary>
        public override void Scale (double scale)
		{
			// Scaling multiplies the Y scale only; the stored samples are unchanged.
			this.y.Scale *= scale;
		}

        /// <summary>
        /// Strecthes two ranges relative to center.
        /// Same as Scale(double) if center == 0.
        /// </summary>
        public override void Stretch(double scale, double center)
        {
            throw new NotImplementedException();
        }

		/// <summary>
		/// Resizes a signal to a different X resolution.
		/// </summary>
		/// <param name="numSamples">new number of samples.</param>
		/// <returns></returns>
        public SignalS Resample (int numSamples)
		{
			if (numSamples < 1)
				throw new ArgumentOutOfRangeException ();

            SignalS r = new SignalS(numSamples, x.Scale * data.Length / numSamples, y.Scale);
            r.x.Offset = x.Offset;
            r.y.Offset = y.Offset;

			// With an equal count, the result is a copy of this signal.
			if (numSamples == data.Length)
				return Clone();
			if (numSamples < data.Length) 
			{
				float k = data.Length / (float) numSamples;
                // The result is set from windows of three output sample spacings around each output
                // sample, cut at the ends of the data.
                r.data[0] = ArrayTools.Average(data, 0, (int)(k / 2));

				r.min = r.max = r.data[0];
				for (int i=0; i<numSamples; i++)
				{
                    r.data[i] = ArrayTools.Average(data, Math.Max(0, (int)((i - 1.5) * k)), Math.Min(data.Length - 1, (int)((i + 1.5) * k)));

                    r.max = Math.Max(r.max, r.data[i]);
                    r.min = Math.Min(r.min, r.data[i]);
				}
			}
			else 
			{
				r.min = this.min;
				r.max = this.max;

				// Upsampling interpolates linearly between neighbouring samples; k is output
				// samples per input interval.
				float k = numSamples / (float) (data.Length - 1);
				int xn = 0, xo;
				for (int i=0; i<data.Length - 1; i++)
				{
					xo = xn;
					xn = (int) (k * (i + 1));
					for (int u = xo; u <= xn && u < numSamples; u++)
                        r.data[u] = (short)(data[i] + (data[i + 1] - data[i]) * (u - xo) / k);
				}
			}
			return r;
		}
		#endregion

		#region data edit

        public override void ExtendLeft(int numSamples, double value)
        {
            ExtendLeft(numSamples, ConvertY(value));
        }
        public void ExtendLeft (int numSamples, short value)
        {
            if (data == null) 
            {
                data = new short[numSamples];
                if (value != 0)
                    ArrayTools.SetValue(data, value);
            }
            else ArrayTools.ExtendLeft(ref data, numSamples, value);

            dataArray = data;
            // Prepending samples moves the X origin back by the added duration so existing samples
            // keep their X positions.
            x.Offset -= numSamples * x.Scale;
            updated = false;
        }

        public override void ExtendRight(int numSamples, double value)
        {
            ExtendRight(numSamples, ConvertY(value));
        }
        public void ExtendRight (int numSamples, short value)
        {
            if (data == null) 
            {
                data = new short[numSamples];
                if (value != 0)
                    ArrayTools.SetValue(data, value);
            }
            else ArrayTools.ExtendRight(ref data, numSamples, value);

            dataArray = data;
            updated = false;
        }
        public override void TruncateLeft (int numSamples)
        {
            ArrayTools.TruncateLeft(ref data, numSamples);
            dataArray = data;
            // Dropping samples at the start moves the X origin forward by the removed duration.
            x.Offset += numSamples * x.Scale;
            updated = false;
        }
        public override void TruncateRight (int numSamples)
        {
            ArrayTools.TruncateRight(ref data, numSamples);
            dataArray = data;
            updated = false;
        }
		#endregion

        #region formating, i/o
        /// <summary>
        /// Returns a short textual description of this signal.
        /// </summary>
        public override string ToString()
        {
            string s = GetType().ToString ();
            if (data == null) s += " (empty)";
            else if (data.Length == 0) s += " (data length is 0)";
            else s += " (X range "
                + x.Unit.ToString (ConvertX(0)) + " to "
                + x.Unit.ToString (ConvertX (Data.Length - 1))
                + " to " + Data.Length
                + ", Y range " + y.Unit.ToString (RangeY.Low)
                + " to " + y.Unit.ToString (RangeY.High)
                + ")";
            return s;
        }

        /// <summary>
        /// Saves internal data. 1.3 can be loaded.
        /// </summary>
        /// <param name="bw">BinaryWriter to save on.</param>
        /// <param name="useCompression">Save the data serialized using extra compression.</param>
        public void SaveData (BinaryWriter bw, bool useCompression)
        {
            // The compression argument is not passed on; this always writes uncompressed data.
            save_1_3(bw, false);
        }

        protected override Signal clone()
        {
            return new SignalS(this, true);
        }

        protected override Signal cloneEmpty()
        {
            return new SignalS(this, false);
        }

        protected override Signal cloneEmpty(int capacity)
        {
            return new SignalS(this, false) {Data = new short[capacity]};
        }

        protected override Signal resample(int numSamples)
        {
            return Resample(numSamples);
        }

        #endregion

		#region binary serializing
		/// <summary>
		/// Saves this signal to a binary file, compressing the data.
		/// </summary>
		/// <param name="bw">BinaryWriter to save on.</param>
        public override void Save(BinaryWriter bw)
		{
            save_1_3(bw, true);
        }

        protected void save_1_3 (BinaryWriter bw, bool useCompression)
        {
            bw.Write("BrivaVik.Signals.SignalS");
            bw.Write((byte)1);
            bw.Write((byte)3);

            SaveData(bw);

            if (data != null && data.Length > 0)
            {
                // The sample count is written before the compression flag, the order LoadVersion1
                // reads them back; a null or empty array writes a count of zero and no flag.
                bw.Write(data.Length);
                bw.Write(useCompression);
                if (useCompression)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (GZipOutputStream os = new GZipOutputStream(ms))
                        {
                            // The memory stream must outlive the gzip stream, because its length
                            // and bytes are written out after the compressor has been flushed.
                            os.IsStreamOwner = false;
                            using (BinaryWriter bwg = new BinaryWriter(os))
                            {
                                for (int i = 0; i < data.Length; i++)
                                    bwg.Write(data[i]);
                            }
                            // The compressed byte count comes before the payload so the loader can
                            // skip to the end of the packet whatever the decompressor consumed.
                            bw.Write((int)ms.Length);
                            ms.WriteTo(bw.BaseStream);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < data.Length; i++)
                        bw.Write(data[i]);
                }
            }
            else bw.Write(0);
        }
        public void Load (BinaryReader br)
        {
            // check for the 1.0 format header
            long p = br.BaseStream.Position;
            // The leading string is read only to detect the 1.0 header, then the position is
            // restored so each loader reads its own header.
            string s = br.ReadString();
            br.BaseStream.Position = p;

            if (s == "brivavik.wav") 
            {
                load_1_0(br);
                return; // no version information for 1.0
            }

            if (br.ReadString() != "BrivaVik.Signals.SignalS")
                throw new Exception ("Invalid file format loading " + GetType () + ".");

            byte major = br.ReadByte();
            byte minor = br.ReadByte();

            if (major == 1)
            {
                LoadVersion1(br, minor);
                return;
            }
            throw new BrivaVikFileVersionException("SignalS v" + major + "." + minor + " loading error: version not supported");
        }
        protected void load_1_0 (BinaryReader br)
        {    
            if (br.ReadString() != "brivavik.wav")
                throw new Exception("SignalS loading error");
            try
            {
                int packet = br.ReadInt32();
                int dataLength = br.ReadInt32();
                br.ReadInt16(); // bit resolution
                x.Scale = br.ReadSingle();
                y.Scale = br.ReadSingle();
                text = br.ReadString();
                // The 1.0 header is checked against the remaining stream length before allocation;
                // a long multiply avoids overflow.
                if ((long)dataLength * 2 > br.BaseStream.Length - br.BaseStream.Position)
                    throw new Exception("SignalS loading error");
                dataArray = data = new short[dataLength];
                data[0] = br.ReadInt16();
                min = max = data[0];

                int i = 1;
                for (; i < dataLength; i++) data[i] = br.ReadInt16();
                // Samples past dataLength up to the packet count are read and discarded so the
                // stream ends past the whole packet.
                for (; i < packet; i++) br.ReadInt16();
            }
            catch (Exception)
            {
                throw new Exception("SignalS loading error");
            }
        }

        protected void LoadVersion1(BinaryReader br, byte minorVer)
        {
            try
            {
                if (minorVer > 1)
                    LoadData(br);
                else
                {
                    text = br.ReadString();
                    x.Offset = br.ReadSingle();
                    y.Offset = br.ReadSingle();
                    x.Scale = br.ReadSingle();
                    y.Scale = br.ReadSingle(); 
                }

                int dataLength = br.ReadInt32();
                // Capping at int.MaxValue / 2 keeps the byte count dataLength * 2 within an int.
                if (dataLength < 0 || dataLength > int.MaxValue / 2)
                    throw new BrivaVikFileErrorException("Signal load error: invalid sample count " + dataLength + ".");

                // file version (implicit) 1.3+
                bool useCompression = dataLength > 0 && minorVer > 2 && br.ReadBoolean();
                // When compression is off the whole sample block must already be in the stream,
                // two bytes per sample, so a bad count fails here before the array is allocated.
                if (!useCompression && (long)dataLength * 2 > br.BaseStream.Length - br.BaseStream.Position)
                    throw new BrivaVikFileErrorException("Signal load error: sample count " + dataLength + " exceeds the available data.");

                dataArray = data = new short[dataLength];

                if (dataLength > 0)
                {
                    int dataBytes = dataLength * 2;
                    if (useCompression)
                    {
                        // file version (implicit) 1.3+
                        int packetSize = br.ReadInt32();
                        if (packetSize < 0 || packetSize > br.BaseStream.Length - br.BaseStream.Position)
                            throw new BrivaVikFileErrorException("Signal load error: invalid packet size " + packetSize + ".");
                        var buffer = new byte[2048];
                        var pb = br.BaseStream.Position;
                        using (GZipInputStream g = new GZipInputStream(br.BaseStream))
                        {
                            // The input stream must stay open after the gzip reader is disposed,
                            // because the caller keeps reading from the same BinaryReader.
                            g.IsStreamOwner = false;

                            int i = 0;
                            int bytesRead = 0;
                            int totalRead = 0;

                            while (i < dataBytes)
                            {
                                bytesRead = g.Read(buffer, 0, Math.Min(buffer.Length, dataBytes - i));
                                if (bytesRead == 0) 
                                    throw new BrivaVikFileErrorException("Signal load error: expected " + buffer.Length + " bytes, got " + bytesRead + ".");
                                totalRead += bytesRead;
                                // Bytes go straight into the short array, so the sample byte order
                                // is the platform's, matching what BinaryWriter.Write(short)
                                // produced.
                                Buffer.BlockCopy(buffer, 0, data, i, bytesRead);
                                i += bytesRead;
                            }
                        }
                        // The gzip reader may buffer past the compressed block, so the position is
                        // reset from the saved start plus the recorded packet size to land exactly
                        // on the next field.
                        br.BaseStream.Position = pb + packetSize;
                    }
                    else
                    {
                        var buffer = new byte[2048];

                        Stream s = br.BaseStream;
                        int si = 0;
                        int totalRead = 0;
                        // Raw data is read in whole 2048-byte blocks first, then the remainder;
                        // for example 3000 samples make 6000 bytes, which is two full blocks
                        // (4096) plus a 1904-byte tail.
                        int readMax = dataBytes - (dataBytes % buffer.Length);

                        while (si < readMax)
                        {
                            int bytesRead = s.Read(buffer, 0, buffer.Length);
                            totalRead += bytesRead;
                            Buffer.BlockCopy(buffer, 0, data, si, bytesRead);
                            if (bytesRead < buffer.Length)
                                throw new BrivaVikFileErrorException("Signal load error: expected " + buffer.Length + " bytes, got " + bytesRead + ".");

                            si += buffer.Length;
                        }
                        if (totalRead < dataBytes)
                        {
                            int rest = dataBytes - totalRead;
                            int bytesRead = s.Read(buffer, 0, rest);
                            totalRead += bytesRead;
                            Buffer.BlockCopy(buffer, 0, data, si, rest);

                            if (bytesRead < rest)
                                throw new BrivaVikFileErrorException("Signal load error: expected " + buffer.Length + " bytes, got " + bytesRead + ".");
                        }
                    }
                }
            }
            catch (Exception) 
            {
                // Any failure while reading, including the format errors thrown above, surfaces as
                // a version exception.
                throw new BrivaVikFileVersionException("SignalS v1." + minorVer + " loading error: version not supported");
            }
        }
        #endregion

        #region ISerializable Members

        void ISerializable.GetObjectData(SerializationInfo a, StreamingContext b)
        {
            // The base state is written first; the constructor reads these keys after the base
            // constructor restores its part.
            GetObjectData(a, b);
            a.AddValue("data", data);
            a.AddValue("max", max);
            a.AddValue("min", min);
        }
        #endregion
    }
}
