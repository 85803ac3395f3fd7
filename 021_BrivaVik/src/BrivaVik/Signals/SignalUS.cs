/*
 * Holds a signal as unsigned 16-bit sample codes, where a code's real value is y.Offset + code ×
 * y.Scale and sample positions come from the inherited x offset and scale. Constructors from the
 * other signal types either move codes into 0..65535 while keeping real values, or rescale so the
 * source's real range spans all codes. Each operator clones its left operand and runs the matching
 * in-place method on the copy. Cached min and max codes back RangeY; they are trusted only while
 * updated is true, and methods that change samples clear that flag. Save writes a header, the base
 * data and gzip-compressed codes, which Load reads back.
 */
using System;
using BrivaVik.Data.Files;
using QuavoRix;
using System.Runtime.Serialization;
using System.Drawing;
using System.IO;
using BrivaVik.Ranges;
using ICSharpCode.SharpZipLib.GZip;

namespace BrivaVik.Signals
{
	[Serializable]
    	public class SignalUS : Signal1, ISerializable
        {

		#region Members
		/// <summary>
		/// Raw codes, not real values; every assignment to data in this class also sets the
		/// inherited dataArray, so both refer to the same array.
		/// </summary>
		protected ushort[] data;
		/// <summary>
		/// Extreme codes seen by the last scan; they are valid only while updated is true, and
		/// RangeY turns them into real values.
		/// </summary>
		protected ushort max;
		protected ushort min;
		#endregion

		#region Operators
        	/// <summary>
        	/// Invert negates y offset and y scale, so offset + code × scale becomes its negative
        	/// while the codes and the cached min and max stay unchanged.
        	/// </summary>
        	public static SignalUS operator -(SignalUS s)
            	{
                	SignalUS c = s.Clone();
			c.Invert();
			return c;
		}
        	public static SignalUS operator ~(SignalUS s)
            	{
                	SignalUS c = s.Clone();
			c.Invert();
			return c;
		}
        	public static SignalUS operator +(SignalUS s0, SignalUS s1)
            	{
                	SignalUS c = s0.Clone();
			c.Add(s1);
			return c;
        	}
        	/// <summary>
        	/// Only y.Offset moves, so the codes and the cached range stay valid; for example,
        	/// adding 1.5 raises every real value by 1.5.
        	/// </summary>
        	public static SignalUS operator +(SignalUS s, double offset)
            	{
                	SignalUS c = s.Clone();
			c.Add(offset);
			return c;
		}
        	public static SignalUS operator -(SignalUS s0, SignalUS s1)
            	{
                	SignalUS c = s0.Clone();
            		c.Subtract(s1);
            		return c;
		}
        	public static SignalUS operator &(SignalUS s0, SignalUS s1)
            	{
                	SignalUS c = s0.Clone();
			c.Concatenate(s1);
			return c;
		}
        	public static SignalUS operator *(SignalUS s, double scale)
            	{
                	SignalUS c = s.Clone();
			c.Scale(scale);
			return c;
		}
        	/// <summary>
        	/// Divides by multiplying y.Scale by 1/scale; a scale of 0 gives an infinite y.Scale,
        	/// which Draw rejects with an exception.
        	/// </summary>
        	public static SignalUS operator /(SignalUS s, double scale)
            	{
                	SignalUS c = s.Clone();
			c.Scale(1 / scale);
			return c;
		}
        	public static SignalUS operator >>(SignalUS s, int i)
            	{
                	SignalUS c = s.Clone();
			c.Shift(i);
			return c;
		}
        	/// <summary>
        	/// Passes the negated count to Shift, so s &lt;&lt; 3 gives the same result as s
        	/// &gt;&gt; -3.
        	/// </summary>
        	public static SignalUS operator <<(SignalUS s, int i)
            	{
                	SignalUS c = s.Clone();
			c.Shift(-i);
			return c;
		}

        	/// <summary>
        	/// SignalSB and SignalB are converted through SignalS, which holds their samples exactly.
        	/// </summary>
        	public static explicit operator SignalUS(SignalSB s)
            	{
			return Convert(s);
		}
        	public static explicit operator SignalUS(SignalB s)
            	{
			return Convert(s);
		}
        	public static explicit operator SignalUS(SignalS s)
            	{
			return Convert(s);
		}
        	public static explicit operator SignalUS(SignalI s)
            	{
			return Convert(s);
		}
        	public static explicit operator SignalUS(SignalF s)
            	{
			return Convert(s);
		}
        	public static explicit operator SignalUS(SignalD s)
            	{
			return Convert(s);
		}
		#endregion
	

		#region Statics
        	/// <summary>
        	/// The type checks run in order; SignalSB and SignalB go through SignalS.Convert first,
        	/// a SignalUS is returned as the same instance rather than a copy, and any other type
        	/// throws.
        	/// </summary>
        	public static SignalUS Convert(Signal s)
            	{
                	if (s == null) throw new ArgumentNullException("s");
			if (s is SignalSB || s is SignalB) return new SignalUS(SignalS.Convert(s));
			if (s is SignalS) return new SignalUS((SignalS)s);
			if (s is SignalUS) return (SignalUS)s;
			if (s is SignalI) return new SignalUS((SignalI)s);
			if (s is SignalF) return new SignalUS((SignalF)s);
			if (s is SignalD) return new SignalUS((SignalD)s);
			throw new Exception(s.GetType().Name+" is not convertible to "+typeof(SignalB).Name+"!!!");
		}

		public static double Average(SignalUS s)
		{
			// The average is taken over raw codes 0 to Length-1 and then mapped once to a real
			// value, e.g. an average code of 5 with scale 0.5 and offset 1 gives 3.5.
			return ArrayTools.Average(s.Data,0,s.Data.Length-1)*s.y.Scale+s.y.Offset;
		}

		public static double Average(SignalUS s, RangeD range)
		{
			// The range ends are turned into sample indices by ConvertX before the codes are
			// averaged.
			return ArrayTools.Average(s.Data, s.ConvertX(range.Low),
			s.ConvertX(range.High))*s.y.Scale+s.y.Offset;
		}

		public static double Average(SignalUS s, double start, double end)
		{
			return ArrayTools.Average(s.Data, s.ConvertX(start),
			s.ConvertX(end))*s.y.Scale+s.y.Offset;
		}
		
		public static SignalUS Concatenate(params SignalUS[] l)
		{
			if (l == null) throw new ArgumentNullException("l");
			if (l.Length < 1) throw new ArgumentException("Atleast one signal expected","l");
			// A single argument is returned as it is, not cloned.
			if (l.Length == 1) return l[0];

			bool equalScales = true;
			// Comparing each neighbouring pair is enough, because equality carries along the
			// chain.
			for (int i = 1; i < l.Length; i++)
			{
				if (l[i-1].x.Scale != l[i].x.Scale)
				{
					equalScales = false;
					break;
				}
				if (l[i-1].y.Scale != l[i].y.Scale || l[i-1].y.Offset != l[i].y.Offset)
				{
					equalScales = false;
					break;
				}
			}

			if (equalScales)
			{
				// When the scales and offsets match, the raw codes of all signals mean the same
				// thing and can be appended directly onto a clone of the first signal.
				SignalUS StmpY = l[0].Clone();
				for (int i = 1; i < l.Length; i++)
				{
					StmpY.Concatenate(l[i]);
				}
				return StmpY;
			}
			else
			{
				// Otherwise each signal is widened to SignalD and joined as real values;
				// converting back re-quantises over the combined real range.
				SignalD c = SignalD.Convert(l[0]);
				for (int i = 1; i < l.Length; i++)
				{
					c.Concatenate(SignalD.Convert(l[i]));
				}
				return Convert(c);
			}
		}
		#endregion


        	#region Constructors
        	public SignalUS() {}
		
		public SignalUS(SignalUS s) : this(s, true) {}

        	/// <summary>
        	/// With copyData false, only the base settings are copied and data stays null, which
        	/// gives the empty shell that cloneEmpty returns.
        	/// </summary>
        	protected SignalUS(SignalUS s, bool copyData) : base(s)
        	{
            		if (copyData)
			{
                		dataArray = data = s.data == null ? null : (ushort[])s.data.Clone();
                		max = s.max;
				min = s.min;
			}
			else
			{
                		updated = false;
			}
		}
        	
		public SignalUS(SignalS s) : base(s)
        	{
            		// Short codes from -32768 to 32767 are moved up by 32768 into 0..65535, and
            		// the offset drops by 32768 scale steps to match; with offset 0 and scale 1,
            		// the short -32768 becomes code 0 with offset -32768, which is still real
            		// -32768.
            		y.Offset = s.OffsetY - 32768*s.ScaleY;
			dataArray = data = new ushort[s.Data.Length];

			for (int i = 0; i < s.Data.Length; i++)
			{
				data[i] = (ushort)(s.Data[i]+32768);
			}
			updated = false;
		}

        	public SignalUS(SignalI s) : base(s)
        	{
            		// Only the top 16 bits of each int survive, so one new code step covers 65536
            		// old ones and the scale grows by that factor.
            		y.Scale = s.ScaleY*65536;
            		y.Offset = s.OffsetY - 32768*y.Scale;
			dataArray = data = new ushort[s.Data.Length];

			for (int i = 0; i < s.Data.Length; i++)
			{
				// The arithmetic shift gives -32768..32767, and adding 32768 moves that into code
				// range; for example, int 65536 becomes code 32769.
				data[i] = (ushort)((s.Data[i] >> 16) + 32768);
			}
			updated = false;
		}

        	public SignalUS(SignalF s) : base(s)
        	{
            		// The offset and scale are set so the real range spans the whole code range.
            		RangeD r = s.RangeY;
			y.Offset = r.Low;
			y.Scale = r.Length / 65535;
			dataArray = data = new ushort[s.Data.Length];

			for (int i = 0; i < s.Data.Length; i++)
			{
				// ConvertY rounds to the nearest code; for a real range of 0..1, the value 0.5
				// gives 32767.5, and Math.Round takes it to the even code 32768.
				data[i] = ConvertY(s.GetValue(i));
			}

			updated = false;
		}
		
		public SignalUS(SignalD s) : base(s)
        	{
            		RangeD r = s.RangeY;
			y.Offset = r.Low;
			y.Scale = r.Length / 65535;
			// A source with null data leaves data null, though the y mapping is still set from its
			// range.
			if (s.Data != null)
			{
				dataArray = data = new ushort[s.Data.Length];

				for (int i = 0; i < s.Data.Length; i++)
				{
					data[i] = ConvertY(s.GetValue(i));
				}
			}

			updated = false;
		}

        	public SignalUS(int numPoints) : this()
        	{
            		dataArray = data = new ushort[numPoints];
		}

        	public SignalUS(int numPoints, double scaleX, double scaleY) : this(numPoints)
        	{
			x.Scale = scaleX;
			y.Scale = scaleY;
		}

        	/// <summary>
        	/// The sample step divides the whole range by the point count, e.g. a range of 0..10
        	/// with 100 points gives 0.1.
        	/// </summary>
        	public SignalUS(int numPoints, RangeD RangeX, double scaleY) : this(numPoints)
        	{
			x.Offset = RangeX.Low;
			x.Scale = RangeX.Length / numPoints;
			y.Scale = scaleY;
		}

        	public SignalUS(int numSamples, double scaleX, double scaleY, ushort[] data) : this (numSamples)
        	{
            		x.Scale = scaleX;
			y.Scale = scaleY;

			// data[0] seeds min and max, so an empty array throws before any copying.
			min = max = data[0];

            		for (int i = 0; i < numSamples; i++)
			{
                		this.data[i] = data[i];

                		max = Math.Max(max, data[i]);
				min = Math.Min(min, data[i]);
			}
		}

        	public SignalUS(double offsetX, double scaleX, double offsetY, double scaleY, ushort[] data)
        	{
            		x.Offset = offsetX;
			x.Scale = scaleX;

			y.Offset = offsetY;
			y.Scale = scaleY;

			// The caller's array is kept by reference rather than copied, and min and max are not
			// computed here.
			dataArray = this.data = data;
		}

        	public SignalUS(BinaryReader br) : this()
        	{
            		Load(br);
		}
		
        	/// <summary>
        	/// Copies indices from start up to, but not including, end, so end-start samples are
        	/// taken, with the source's axis settings.
        	/// </summary>
        	public SignalUS(SignalUS s, int start, int end) : this()
        	{
            		if (s == null)
			{
				throw new ArgumentNullException("s");
			}
            		if (start < 0)
			{
                		throw new ArgumentOutOfRangeException("start", "Must be >=0");
			}
            		if (end > s.data.Length)
			{
				throw new ArgumentOutOfRangeException("end", "Must be <= signal size");
			}

            		x.Offset = s.x.Offset;
			x.Scale = s.x.Scale;

			y.Offset = s.y.Offset;
			y.Scale = s.y.Scale;

			int l = end-start;

			dataArray = data = new ushort[l];
            		Array.Copy(s.data, start, data, 0, l);
		}

        	/// <summary>
        	/// this(s, false) copies the base settings, so x.Scale below is the source's own step.
        	/// </summary>
        	public SignalUS(SignalUS s, double start, double end) : this(s, false)
        	{
            		if (s == null)
			{
                		throw new ArgumentNullException("s");
			}
	
            		x.Offset = start;

            		// Positions are turned into indices and truncated; for offset 0 and step 0.01,
            		// start 0.5 and end 1.0 give indices 50 and 100, so 50 samples are copied.
            		int si = (int)((start - s.x.Offset) / x.Scale);
			int ei = (int)((end - s.x.Offset) / x.Scale);

			if (si < 0) throw new ArgumentOutOfRangeException("start");

			if (ei > s.data.Length)
			{
				throw new ArgumentOutOfRangeException("end");
			}
			
            		int l = ei - si;
            		dataArray = data = new ushort[l];

			max = min = s.data[si];

			int j = 0;
			// If copying runs out of bounds, the exception is caught and updated stays false, so
			// RangeY rescans the array later.
			try {
            		for (int i = si; i < ei; i++, j++)
					{
                		data[j] = s.data[i];
						max = Math.Max(max, data[j]);
						min = Math.Min(min, data[j]);
					}
					updated = true;
					}
			catch (IndexOutOfRangeException)
			{}
		}
		
        	/// <summary>
        	/// Reads the three entries written under the same names by GetObjectData.
        	/// </summary>
        	protected SignalUS(SerializationInfo info, StreamingContext context) : base(info, context)
        	{
            		dataArray = data = (ushort[])info.GetValue("data", typeof(ushort[]));
            		max = info.GetUInt16("max");
			min = info.GetUInt16("min");
		}
		#endregion

		#region Properties
		public override RangeD RangeY
        	{
            		get {
                            // The cache is filled lazily here, so callers never need to call
                            // Update first.
                            if (!updated) Update();

                            return ConvertY(new RangeUS(min, max));
                            }
		}

        	public RangeD TotalRangeY
        	{
            		get {
                            // The real values of codes 0 and 65535, which bound every value this
                            // signal can hold.
                            return ConvertY(new RangeUS(ushort.MinValue, ushort.MaxValue));
                            }
		}

		public ushort[] Data
		{
			set {
                if (value == null) throw new ArgumentNullException();
				// The array is kept by reference, and the cached range is marked stale.
				dataArray = data = value;
				updated = false;
				}
			get { return data; }
		}
		#endregion

		#region Handle Data
        	public SignalUS Clone()
        	{
			return (SignalUS)clone();
		}
		
        	public SignalUS CloneEmpty()
        	{
			return (SignalUS)cloneEmpty();
		}

        	public override void Update()
        	{
            		// With null or empty data, min and max keep their old values but the cache is
            		// still marked fresh.
            		if (data != null)
            		{
                		if (data.Length != 0)
				{
                    			min = max = data[0];
                    
                    			for (int i = 1; i < data.Length; i++)
                    			{
                        			max = Math.Max(max, data[i]);
						min = Math.Min(min, data[i]);
                    			}
                		}
			}
            		updated = true;
		}
		
        	public override void Resize(int newSize)
        	{
            		// Done before resizing so the resize acts on the plain array; growing pads
            		// with code 0 and the cached range is marked stale.
            		UnwrapC();
            		Array.Resize(ref data, newSize);
			dataArray = data;
			updated = false;
		}
		#endregion

		#region Convertions
		public double ConvertY(ushort s)
        	{
			return y.Offset+s*y.Scale;
		}

        	public ushort ConvertY(double d)
        	{
			// Example: offset 10, scale 0.5 and d = 11.3 give (1.3 / 0.5) = 2.6, which rounds to
			// code 3 and maps back to 11.5.
			return (ushort)Math.Round((d-y.Offset)/y.Scale);
		}

        	public RangeD ConvertY(RangeUS s)
        	{
			return y.Offset+s*y.Scale;
		}

        	public RangeUS ConvertY(RangeD d)
        	{
			return RangeUS.Round((d-y.Offset)/y.Scale);
		}

		public override RangeD GetRangeY(RangeD rangeX)
		{
			return GetRangeY(rangeX.Low, rangeX.High);
		}

		public override RangeD GetRangeY(double start, double end)
		{
			int si =  ConvertX(start);
			int ei = ConvertX(end);
			// When the start index lies after the end index, the span wraps around: the range from
			// si to the last sample is joined with the range from 0 to ei.
			if (si > ei) return y.Offset+ArrayTools.Range(data, si, data.Length-1).Union(ArrayTools.Range(data, 0, ei))*y.Scale;
			else return y.Offset+ArrayTools.Range(data, si, ei)*y.Scale;
		}
		#endregion
		
		#region Interfaces
        	public override double GetValue(int x)
        	{
			return ConvertY(data[x]);
		}
		
		#region Draw
		public override void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods drawType)
        	{
            		#region Precheck
            		if (data != null)
			{
                		if (data.Length != 0)
				{
                    			// The precheck returns early when the signal lies outside the
                    			// requested x range, the clip columns or the requested y range.
                    			if (!updated) Update();
                    			if (!rangeX.Intersects(RangeX)) return;
                    			RangeD clipX = rangeX.Intersection(RangeX);
                    			RangeI clipXI = new RangeI(ConvertX(clipX.Low), ConvertX(clipX.High));
                    			// Maps the clipped x range onto pixel columns by its share of
                    			// rangeX across the canvas width.
                    			RangeI clipXCl = new RangeI((int)(canvas.Left+(clipX.Low-rangeX.Low)/rangeX.Length*(canvas.Right-canvas.Left)),
                            			(int)(canvas.Left+(clipX.High-rangeX.Low)/rangeX.Length*(canvas.Right-canvas.Left)));
                    			RangeI clipI = new RangeI(clip.Left, clip.Right);

                    			if (!clipXCl.Intersects(clipI)) return;
                    			clipI = clipXCl.Intersection(clipI);

                    			if (!rangeY.Intersects(RangeY)) return;
                    			rangeY.Intersection(RangeY);
            			#endregion
                    			// Top minus Bottom is negative in screen coordinates, so larger
                    			// values are drawn higher up.
                    			double pixelsPerUnitY = (canvas.Top - canvas.Bottom) / rangeY.Length;
                    			double baseY = canvas.Bottom - rangeY.Low * pixelsPerUnitY;
                    			double scalePx = y.Scale * pixelsPerUnitY;
                    			// Folds both mappings together so that pixel = offsetPx + code ×
                    			// scalePx; with Top 0, Bottom 100, rangeY 0..10, offset 0 and
                    			// scale 0.1, code 50 gives 100 - 50 = pixel 50.
                    			double offsetPx = baseY + y.Offset * pixelsPerUnitY;

                    			if (double.IsNaN(scalePx) || double.IsInfinity(scalePx))
                    			{
                        			throw new BrivaVikException("Vertical scale of the signal can not be drawn!!!");
                    			}
                    			if (double.IsNaN(offsetPx) || double.IsInfinity(offsetPx))
                    			{
                        			throw new BrivaVikException("Vertical offset of the signal can not be drawn!!!");
                    			}

                    			// When there are more samples than pixel columns, several samples
                    			// fall in each column; for example, a range of 10 at step 0.01 on
                    			// 200 columns gives ratio 5 samples per column.
                    			if (rangeX.Length / x.Scale > canvas.Width)
                    			{
                        			double ratio = rangeX.Length / x.Scale / canvas.Width;
                        			double first = (rangeX.Low - x.Offset) / x.Scale;
                        			int oldx, currx, newy, prevy;
						switch (drawType)
						{
						#region BestQuallity MinMax
						case DrawingMethods.BestQuallity:
                            				// В четките линии за 1 пиксел попадат повече от една точки:

							currx = Math.Min(Math.Max(0, (int)(first + Math.Max(0, clipI.Low-canvas.Left)*ratio)), data.Length-1);
							for (int I = Math.Max(0, clipI.Low-canvas.Left); I <= clipI.High-canvas.Left; I++)
							{
								oldx = currx;
								currx = Math.Min(Math.Max(0, (int)(first + (I+1)*ratio)), data.Length-1);

								// The smallest and largest codes in this column's samples are
								// mapped to their pixel rows.
								RangeD temp = offsetPx + ArrayTools.Range(data, oldx, currx)*scalePx;
								newy = (int)temp.Low;
								prevy = (int)temp.High;

								// ... и затова изчертаваме линия през тях
								if (prevy - newy < 2 && prevy - newy > -1)
									g.DrawLine(pen,
											   canvas.Left+I,
											   newy,
											   canvas.Left+I+1,
											   newy);
								else
									g.DrawLine(pen,
											   canvas.Left+I,
											   newy,
											   canvas.Left+I,
											   prevy);
							}
							break;
						#endregion
						#region BestPerformance Average
						case DrawingMethods.BestPerformance:
							int p0 = Math.Max(0, clipI.Low-canvas.Left);
							// Each column covers the samples between its half-column borders, (px
							// - 0.5) and (px + 0.5) times ratio past first.
							currx = Math.Min(Math.Max(0, (int)(first + (p0 + 0.5) * ratio)), data.Length-1);

							// Изчертаване на пикселите:
							prevy = (int)(offsetPx + ArrayTools.Average(data, Math.Min(Math.Max(0, (int)(first + p0 * ratio)), currx), currx) * scalePx);
							for (int px = p0 + 1; px <= clipI.High-canvas.Left; px++)
							{
								oldx = Math.Min(currx, data.Length-1);
								currx = Math.Min(Math.Max(0, (int)(first + (px + 0.5) * ratio)), data.Length-1);
								// Each column's average code is joined to the previous column by a
								// line, so the result is one polyline.
								newy = (int)(offsetPx + ArrayTools.Average(data, oldx, currx) * scalePx);
								g.DrawLine(pen, canvas.Left+px-1, prevy, canvas.Left+px, newy);
								prevy = newy;
							}
							break;
						#endregion
						}
                    			}
                    			else
                    			{
                        			double pixelsPerSample = canvas.Width/rangeX.Length;
                        			float samplePixelSize = (float)(pixelsPerSample*x.Scale);
                        			int start = (int)(canvas.Left+Math.Round((ConvertX(clipXI.Low)-rangeX.Low)*pixelsPerSample));
                        			
                        			// Steps back one sample when the first visible one starts
                        			// right of the canvas edge, so the line comes in from the
                        			// left; High is raised by one, capped at the last index, for
                        			// the same effect on the right.
                        			if (start > canvas.Left && clipXI.Low > 0)
                            			{
                                			clipXI.Low--;
                                			start = (int)(canvas.Left+Math.Round((ConvertX(clipXI.Low)-rangeX.Low)*pixelsPerSample));
                            			}
                        			clipXI.High = Math.Min(data.Length - 1, clipXI.High + 1);

                        			int x1, x2;
						x2 = start;
						int y2 = (int)(offsetPx + data[clipXI.Low] * scalePx);
                        			// The first pass draws from the start point to itself, because
                        			// x2 and y2 were seeded with sample clipXI.Low.
                        			for (int i = 0; i < clipXI.Length + 1; i++)
						{
							x1 = x2;
							x2 = start + (int)(i*samplePixelSize);

							int y1 = y2;
							y2 = (int)(offsetPx + data[clipXI.Low+i] * scalePx);

							g.DrawLine(pen, x1, y1, x2, y2);
						}
					}
				}
			}
		}
		#endregion
		
        	public override void Invert()
        	{
            		y.Offset = -y.Offset;
			y.Scale = -y.Scale;
		}
		
        	public override void Concatenate(Signal s)
        	{
            		if (s is SignalUS)
			{
                		Concatenate((SignalUS)s);
			}
			else
			{
                		throw new NotSupportedException();
			}
		}
        	public void Concatenate(SignalUS s)
        	{
            		// Equal x scale, y offset and y scale are required, so the appended codes mean
            		// the same real values.
            		if (s.x.Scale != x.Scale)
            		{
                		throw new ArgumentException("Signals must have equal scales !!!", "s");
            		}
            		if (s.y.Offset != y.Offset)
            		{
                		throw new ArgumentException("Signals must have equal offsets !!!", "s");
            		}
			if (s.y.Scale != y.Scale)
			{
                		throw new ArgumentException("Signals must have equal offsets !!!", "s");
			}

            		if (s.Data == null || s.Data.Length == 0) return;
			int elemsAlrady = data.Length;
            		Array.Resize(ref data, data.Length + s.data.Length);
			dataArray = data;
	
            		Array.Copy(s.data, 0, data, elemsAlrady, s.data.Length);

            		// The cached min and max are merged only when both caches are fresh; otherwise
            		// the range is left to be rescanned.
            		if (updated && s.updated)
			{
                		if (s.min < min)
				{
                    			min = s.min;
				}
                		if (s.max > max)
				{
                    			max = s.max;
				}
			}
			else
			{
                		updated = false;
			}
            		OnChanged(this, null);
        	}
        	/// <summary>
        	/// Raw codes are combined directly, which is correct only when both signals share the
        	/// same y scale; the offsets are summed and the cached range is marked stale.
        	/// </summary>
        	public void Add(SignalUS s)
        	{
			ArrayTools.AddI(data, s.data);
			// Example: codes 3 and 4 with offsets 1 and 2 and scale 1 give real values 4 and 6,
			// and the result, code 7 with offset 3, is real 10.
			y.Offset += s.y.Offset;
			updated = false;
		}
        	public override void Add(double offset)
        	{
			// Only the offset changes, so the codes and cached range stay valid and updated is
			// left as it was.
			y.Offset += offset;
		}
        	public void Subtract(SignalUS s)
        	{
			if (s.y.Scale != y.Scale)
			{
                		throw new ArgumentException("Signals must have equal scales !!!", "s");
			}
			// Real a − real b equals (offset a − offset b) + (code a − code b) × scale, which is
			// why the scales must match.
			ArrayTools.SubtractI(data, s.data);
			y.Offset -= s.y.Offset;
			updated = false;
		}
		
        	public override void Scale(double scale)
        	{
			// Codes are untouched, so the cached min and max stay valid.
			y.Scale *= scale;
		}
		public override void Stretch(double scale, double center)
		{
			throw new NotSupportedException();
		}
		

        	public SignalUS Resample(int numSamples)
        	{
            		if (numSamples < 1)
            		{
                		throw new ArgumentOutOfRangeException();
            		}
            		// The new step keeps the total span; for example, 1000 samples at 0.01
            		// resampled to 100 samples gives a step of 0.1.
            		SignalUS d = new SignalUS(numSamples, x.Scale * data.Length / numSamples, y.Scale);
            		d.x.Offset = x.Offset;
            		d.y.Offset = y.Offset;
            		if (numSamples != data.Length)
            		{
                		if (numSamples < data.Length)
                		{
                    			float ratio = (float)(data.Length) / (float)(numSamples);

                    			// When shrinking, each output sample averages a window of about
                    			// ratio input samples centred on i × ratio; the first output only
                    			// gets the right half of its window.
                    			d.data[0] = ArrayTools.Average(data, 0, (int)(ratio / 2f));
                    			d.min = d.max = d.data[0];
                    
                    			for (int i = 1; i < numSamples; i++)
                    			{
                        			d.data[i] = ArrayTools.Average(data, (int)((i - 0.5f) * ratio), (int)((i + 0.5f) * ratio));

                        			d.max = Math.Max(d.max, d.data[i]);
						d.min = Math.Min(d.min, d.data[i]);
					}
				}
				else
				{
		        		#region Optimised
                    			// When growing, the values are interpolated between neighbours, so
                    			// they stay within the old min and max, which can be copied over.
                    			d.min = min;
                    			d.max = max;
                    			float ratio = (float)(numSamples)/(float)(data.Length-1);
					int start, end = 0;
                    			for (int i = 0; i < data.Length - 1; i++)
                    			{
						start = end;
						end = (int)(ratio*(i+1));
                        			for (int j = start; j <= end && j < numSamples; j++)
                        			{
                            				// Linear interpolation between samples i and i+1; for
                            				// the values 10 and 20 with ratio 2, j = start gives
                            				// 10 and j = start+1 gives 10 + 10 × 1 / 2 = 15.
                            				d.data[j] = (ushort)(data[i]+(data[i+1]-data[i])*(j-start)/ratio);
				    			}
                    			}
					
					#endregion
				}
			}
			else
			{
				Array.Copy(data, d.data, numSamples);
				d.updated = false;
			}
			return d;
		}
        	
		public override void ExtendLeft(int numSamples, double value)
		{
			ExtendLeft(numSamples, (short)ConvertY(value));
		}

		public void ExtendLeft(int numSamples, short value)
        	{
			            // Only a null signal can be extended on the left; any existing data throws
			            // NotSupportedException.
			            if (data == null)
			{
				data = new ushort[numSamples];
				// A new array is already all zeros, so filling is needed only for a nonzero code.
				if (value != 0) ArrayTools.SetValue(data, (ushort)value);
			}
            		else
			{
                		throw new NotSupportedException();
			}
			dataArray = data;
			// The offset moves back by the added samples, so the new samples come before the old x
			// origin.
			x.Offset -= numSamples*x.Scale;
			updated = false;
		}

        	public override void ExtendRight(int numSamples, double value)
        	{
			ExtendRight(numSamples, ConvertY(value));
		}

		public void ExtendRight(int numSamples, ushort value)
        	{
            		if (data == null)
			{
				data = new ushort[numSamples];
				if (value != 0) ArrayTools.SetValue(data, value);
			}
            		else
			{				
				// Samples are appended on the right, so x.Offset needs no change.
				ArrayTools.ExtendRight(ref data, numSamples, value);
			}
			dataArray = data;
			updated = false;
		}

        	public override void TruncateLeft(int numSamples)
        	{
            		ArrayTools.TruncateLeft<ushort>(ref data, numSamples);
			dataArray = data;
			// The offset moves forward so the remaining samples keep their x positions; with
			// offset 0 and step 0.5, dropping 4 samples gives an offset of 2.
			x.Offset += numSamples*x.Scale;
			updated = false;
		}
        	public override void TruncateRight(int numSamples)
        	{
            		ArrayTools.TruncateRight<ushort>(ref data, numSamples);
			dataArray = data;
			updated = false;
		}
		#endregion
		
        	public override string ToString()
        	{
            		string s = GetType().ToString();
            		if (data == null)
            		{
                		s += " is not initialized!!!";
            		}
            		else if (data.Length == 0)
            		{
                		s += " is empty.";
            		}
            		else
            		{
                		// The sample count comes from Data.Length, and reading RangeY runs Update
                		// first if the cache is stale.
                		s += " is from "+x.Unit.ToString(ConvertX(0))
                		   +" to "+ x.Unit.ToString(ConvertX(Data.Length-1))
                		   +" to "+ Data.Length.ToString()
                		   +" samples and from "+ y.Unit.ToString(RangeY.Low)
                		   +" to "+ y.Unit.ToString(RangeY.High) +".";
			}
            		return s;
		}

		#region Internal Clone
        	protected override Signal clone()
        	{
			return new SignalUS(this);
		}
        	protected override Signal cloneEmpty()
        	{
			return new SignalUS(this, false);
		}
        	protected override Signal cloneEmpty(int capacity)
        	{
			// Going through the Data setter gives a zeroed array of the requested size and marks
			// the range stale.
			return new SignalUS(this, false) {Data = new ushort[capacity]};
		}
        	protected override Signal resample(int numSamples)
        	{
			return Resample(numSamples);
		}
		#endregion


		#region Load / Save
        	public override void Save(BinaryWriter bw)
        	{
			#region Version 1.0
			save_1_0(bw);
			#endregion
		}

			#region Version 1.0
		protected void save_1_0(BinaryWriter bw)
		{
			// Layout: tag string, version bytes 1 and 3, base data, sample count (0 when there is
			// no data), compressed flag, then the byte length of the gzip block followed by the
			// block itself.
			bw.Write("SignalUS");
			bw.Write((byte)1);
			bw.Write((byte)3);

			SaveData(bw);

			if (data != null && data.Length > 0)
			{
				bw.Write(data.Length);

				bool c = true;
				bw.Write(c);

				if (c)
				{
					using (MemoryStream ms = new MemoryStream())
					{
						using (GZipOutputStream gzos = new GZipOutputStream(ms))
						{
							// With IsStreamOwner false, disposing the writers finishes the gzip
							// stream without closing ms, so ms.Length and WriteTo still work and
							// include the gzip trailer.
							gzos.IsStreamOwner = false;
							using (BinaryWriter w = new BinaryWriter(gzos))
							{
								for (int i = 0; i < data.Length; i++)
								{
								    // BinaryWriter writes each code as two little-endian bytes,
								    // which is the order Load puts back together.
								    w.Write(data[i]);
								}
							}
						}
					    bw.Write((int)(ms.Length));
						ms.WriteTo(bw.BaseStream);
					}
				}
				else
				{
				    for (int i = 0; i < data.Length; i++)
				    {
				        bw.Write(data[i]);
				    }
				}
			}
			else
			{
			    // A count of 0 stands for null or empty data; loading then keeps data as it was.
			    bw.Write(0);
			}
		}
		#endregion

        	public void Load(BinaryReader br)
        	{
			long start = br.BaseStream.Position;
			br.PeekChar();
			// The tag must match the one save_1_0 writes; only major version 1 is accepted, and
			// the minor version is passed on.
			if (br.ReadString() != "SignalUS")
			{
				throw new Exception("'"+GetType().Name + "' encountered wrong subject header!");
			}
			byte major = br.ReadByte();
			byte minor = br.ReadByte();

			switch (major)
			{
				case 1:
					LoadVersion1(br, minor);
					break;
				default:
					throw new BrivaVikFileVersionException("'" + GetType().Name + "' encountered an unsupported file version " + major + "." + minor + "!!!");
			}
		}

			#region Version 1.0
		protected void LoadVersion1(BinaryReader br, byte minorVer)
		{
			try
			{
				LoadData(br);
				int dataLength = br.ReadInt32();
				// A count of zero or less returns early and leaves data unchanged.
				if (dataLength <= 0) return;

				bool c = br.ReadBoolean();
				// The checked multiply throws on overflow instead of wrapping, and the catch below
				// turns that into the version exception.
				int rawLength = checked(dataLength * 2);
				byte[] raw;
				if (c)
				{
					// The stored block length says how many gzip bytes to read, and exactly 2 ×
					// count bytes are then decompressed from them.
					byte[] compressed = ReadBlock(br.BaseStream, br.ReadInt32());
					using (GZipInputStream gzis = new GZipInputStream(new MemoryStream(compressed)))
					{
					    raw = ReadBlock(gzis, rawLength);
					}
					compressed = null;
				}
				else
				{
				    raw = ReadBlock(br.BaseStream, rawLength);
				}
				ushort[] values = new ushort[dataLength];
				for (int i = 0; i < dataLength; i++)
				{
				    // Low byte first; for example, the bytes 0x34 and 0x12 give 0x1234, which is
				    // 4660.
				    values[i] = (ushort)(raw[2 * i] | (raw[2 * i + 1] << 8));
				}
				dataArray = data = values;
				updated = false;
			}
				catch (Exception)
			{
                // Any failure while loading, such as a truncated stream or bad gzip data, reaches
                // the caller as this exception, reported under the minor version.
                throw new BrivaVikFileVersionException("'" + GetType().Name + "' encountered an unsupported minor file version " + minorVer + "!!!");
			}
		}

		private static byte[] ReadBlock(Stream s, int count)
		{
			// Read can return fewer bytes than asked for, so the loop keeps reading in chunks of
			// up to 81920 bytes until count bytes are collected, and throws if the stream ends
			// first.
			if (count < 0) throw new InvalidDataException();
			using (MemoryStream ms = new MemoryStream())
			{
				byte[] buffer = new byte[81920];
				while (ms.Length < count)
				{
					int n = s.Read(buffer, 0, (int)Math.Min(buffer.Length, count - ms.Length));
					if (n <= 0) throw new EndOfStreamException();
					ms.Write(buffer, 0, n);
				}
				return ms.ToArray();
			}
		}
		#endregion
		#endregion

		#region ISerializable Members
        	void ISerializable.GetObjectData(SerializationInfo a, StreamingContext b)
        	{
			// The base values are written first, then the three entries the serialization
			// constructor reads by name.
			GetObjectData(a, b);
			a.AddValue("data", data);
			a.AddValue("max", max);
			a.AddValue("min", min);
		}
		#endregion
	}
}
