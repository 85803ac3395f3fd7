using System;
using System.IO;

using System.Drawing;

using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;

using System.Runtime.Serialization;

using BrivaVik.Ranges;

namespace BrivaVik.Signals
{
	/// <summary>
	/// Summary description for SignalF.
	/// </summary>
	[Serializable]
	public partial class SignalF : Signal1, ISerializable, ICompressibleSave
	{
		protected float[] data;
		protected float max;
		protected float min;

		#region Operators
		/// <summary>
		/// Returns a copy of s with the signs of all data units changed to their reverse
		/// </summary>
		public static SignalF operator - (SignalF s)
		{
			SignalF r = s.Clone();
			r.Invert();
			return r;
		}

		/// <summary>
		/// Returns a copy of s with the signs of all data units changed to their reverse
		/// </summary>
		public static SignalF operator ~ (SignalF s)
		{
			SignalF r = s.Clone();
			r.Invert();
			return r;
		}

		/// <summary>
		/// Returns the addition of two signals
		/// </summary>
		public static SignalF operator + (SignalF s0, SignalF s1)
		{
			SignalF s = s0.Clone();
			s.Add(s1);
			return s;
		}

		/// <summary>
		/// Returns the subtraction of two signals
		/// </summary>
		public static SignalF operator - (SignalF s0, SignalF s1)
		{
			SignalF s = s0.Clone();
			s.Subtract(s1);
			return s;
		}


		/// <summary>
		/// Adds two signals by concatenating (adding) their data arrays
		/// </summary>
		public static SignalF operator & (SignalF s0, SignalF s1)
		{
			SignalF s = s0.Clone();
			s.Concatenate(s1);
			return s;
		}

		/// <summary>
		/// Performs sample by sample multiplication of the two signals.
		/// </summary>
		public static SignalF operator * (SignalF s0, SignalF s1)
		{
			return Multiply(s0, s1);
		}

		/// <summary>
		/// Performs sample by sample division of the two signals.
		/// </summary>
		public static SignalF operator / (SignalF s0, SignalF s1)
		{
			return Divide(s0, s1);
		}

		/// <summary>
		/// Shifts the signal to right (in the time domain, backwards in time, indices will be increased)
		/// </summary>
		/// <param name="s">the function to be shifted </param> 
		/// <param name="i">number of samples to be shifted</param> 
		/// <remarks>The shift here does not mean circular shift in the DSP sense, it only displaces the signal along the X 
		/// axis by the specified number, samples on the left hand side will be lost and an equal number of new samples having
		/// the value zero will be appended to the right hand side.
		/// To perform a true, lossless, circular shift use the CircularShift() function.</remarks> 
		public static SignalF operator >> (SignalF s, int i)
		{
			SignalF r = s.Clone();
			r.Shift(i);
			return r;
		}

		/// <summary>
		/// Shifts the signal to left (in the time domain, forward in time, indices will be reduced)
		/// </summary>
		/// <param name="s">the function to be shifted</param> 
		/// <param name="i">number of samples to be shifted</param> 
		/// <remarks>The shift here does not mean circular shift in the DSP sense, it only displaces the signal along the X 
		/// axis by the specified number, samples on the left hand side will be lost and an equal number of new samples having
		/// the value zero will be appended to the right hand side.
		/// To perform a true, lossless, circular shift use the CircularShift() function.</remarks> 
		public static SignalF operator << (SignalF s, int i)
		{
			SignalF r = s.Clone();
			r.Shift(-i);
			return r;
		}

		/// <summary>
		/// Adds a differential to the samples of the Signal
		/// </summary>
		public static SignalF operator + (SignalF s, double d)
		{
			return Add(s, (float)d);
		}

		/// <summary>
		/// Adds a differential to the samples of the Signal
		/// </summary>
		public static SignalF operator + (double d, SignalF s)
		{
			return Add(s, (float)d);
		}

		/// <summary>
		/// Subtracts a differential from the samples of the Signal
		/// </summary>
		public static SignalF operator - (SignalF s, double d)
		{
			return Subtract(s, (float)d);
		}

		/// <summary>
		/// Subtracts a differential from the samples of the Signal
		/// </summary>
		public static SignalF operator - (double d, SignalF s)
		{
			return Subtract((float)d, s);
		}

		/// <summary>
		/// Scales the Signal up by the specified factor
		/// </summary>
		public static SignalF operator * (SignalF s, double d)
		{
			SignalF r = s.Clone();
			r.Scale(d);
			return r;
		}

		/// <summary>
		/// Scales the Signal down by the specified factor
		/// </summary>
		public static SignalF operator / (SignalF s, double d)
		{
			SignalF r = s.Clone();
			r.Scale(1.0 / d);
			return r;
		}

		/// <summary>
		/// Adds a differential to the samples of the Signal
		/// </summary>
		public static SignalF operator + (SignalF s, float f)
		{
			return Add(s, f);
		}

		/// <summary>
		/// Adds a differential to the samples of the Signal
		/// </summary>
		public static SignalF operator + (float f, SignalF s)
		{
			return Add(s, f);
		}

		/// <summary>
		/// Subtracts a differential from the samples of the Signal
		/// </summary>
		public static SignalF operator - (SignalF s, float f)
		{
			return Subtract(s, f);
		}

		/// <summary>
		/// Subtracts a differential from the samples of the Signal
		/// </summary>
		public static SignalF operator - (float f, SignalF s)
		{
			return Subtract(f, s);
		}

		/// <summary>
		/// Scales the Signal up by the specified factor
		/// </summary>
		public static SignalF operator * (SignalF s, float f)
		{
			SignalF r = s.Clone();
			r.Scale(f);
			return r;
		}

		/// <summary>
		/// Scales the Signal down by the specified factor
		/// </summary>
		public static SignalF operator / (SignalF s, float f)
		{
			SignalF r = s.Clone();
			r.Scale(1F / f);
			return r;
		}
		#endregion Operators

		#region Type Conversion
		public static explicit operator SignalF(SignalSB s)
		{
			return Convert(s);
		}
		public static explicit operator SignalF(SignalB s)
		{
			return Convert(s);
		}
		public static explicit operator SignalF(SignalS s)
		{
			return Convert(s);
		}
		public static explicit operator SignalF(SignalUS s)
		{
			return Convert(s);
		}
		public static explicit operator SignalF(SignalI s)
		{
			return Convert(s);
		}
		public static explicit operator SignalF(SignalD s)
		{
			return Convert(s);
		}

		public static SignalF Convert(Signal s)
		{
			if(s == null)
				return null;
			if(s is SignalSB)
				return new SignalF((SignalSB)s);
			if(s is SignalB)
				return new SignalF((SignalB)s);
			if(s is SignalS)
				return new SignalF((SignalS)s);
			if(s is SignalUS)
				return new SignalF((SignalUS)s);
			if(s is SignalI)
				return new SignalF((SignalI)s);
			if(s is SignalF)
				return (SignalF)s;
			if(s is SignalD)
				return new SignalF((SignalD)s);
			
			throw new System.Exception("Can't convert object of type " +
									   s.GetType().Name + " to " + typeof(SignalF).Name);
		}

		/// <summary>
		/// Adds a differential to the samples of the Signal
		/// </summary>
		public static SignalF Add(SignalF s, float f)
		{
			SignalF r = new SignalF(s, false);
			r.data = new float[s.data.Length];

			for(int i=0; i < r.data.Length; i++)
				r.data[i] = s.data[i] + f;

			return r;
		}

		/// <summary>
		/// Subtracts a differential from the samples of the Signal
		/// </summary>
		public static SignalF Subtract(float f, SignalF s)
		{
			SignalF r = new SignalF(s, false);
			r.data = new float[s.data.Length];

			for(int i=0; i < r.data.Length; i++)
				r.data[i] = f - s.data[i];

			return r;
		}

		/// <summary>
		/// Subtracts a differential from the samples of the Signal
		/// </summary>
		public static SignalF Subtract(SignalF s, float f)
		{
			SignalF r = new SignalF(s, false);
			r.data = new float[s.data.Length];

			for(int i=0; i < r.data.Length; i++)
				r.data[i] = s.data[i] - f;

			return r;
		}

		/// <summary>
		/// Returns the product of two signals
		/// </summary>
		public static SignalF Multiply(SignalF s0, SignalF s1)
		{
			SignalF r = new SignalF(s0, false);
			r.Data = ArrayTools.Multiply(s0.data, s1.data);
			return r;
		}

		/// <summary>
		/// Returns the division of two signals
		/// </summary>
		public static SignalF Divide(SignalF s0, SignalF s1)
		{
			SignalF r = new SignalF(s0, false);

			r.Data = ArrayTools.Divide(s0.data, s1.data);
			r.UnitY = (s0.UnitY.Create(1.0) / s1.UnitY.Create(1.0)).Base;

			return r;
		}

		/// <summary>
		/// Returns the average of the signal between the first sample and the last
		/// </summary>
		public static float Average(SignalF s)
		{
			return ArrayTools.Average(s.Data, 0, s.Data.Length - 1);
		}

		/// <summary>
		/// Returns the average of the signal between the first sample and the last
		/// </summary>
		public static float Average(SignalF s, RangeD range)
		{
			return ArrayTools.Average(s.Data, s.ConvertX(range.Low), s.ConvertX(range.High));
		}

		/// <summary>
		/// Returns the average of the signal between the first sample and the last
		/// </summary>
		public static float Average(SignalF s, double start, double end)
		{
			return ArrayTools.Average(s.Data, s.ConvertX(start), s.ConvertX(end));
		}

		/// <summary>
		/// Returns the range of the signal between the first sample and the last
		/// </summary>
		public static RangeD Range(SignalF s, RangeD rangeX)
		{
			return (RangeD)ArrayTools.Range(s.Data, s.ConvertX(rangeX.Low), s.ConvertX(rangeX.High));
		}

		/// <summary>
		/// Returns the range of the signal between the first sample and the last
		/// </summary>
		public static RangeD Range(SignalF s, double start, double end)
		{
			return (RangeD)ArrayTools.Range(s.Data, s.ConvertX(start), s.ConvertX(end));
		}

		/// <summary>
		/// Returns the average of the signal within rangeX (the instance form of Average(SignalF, RangeD))
		/// </summary>
		public override double Average(RangeD rangeX)
		{
			return Average(this, rangeX);
		}

		/// <summary>
		/// Returns the range of the signal within rangeX (the instance form of Range(SignalF, RangeD))
		/// </summary>
		public RangeD Range(RangeD rangeX)
		{
			return Range(this, rangeX);
		}

		public static SignalF Concatenate(SignalF a, SignalF b)
		{
			return Concatenate(new SignalF[2] {a, b});
		}

		public static SignalF Concatenate(SignalF[] l)
		{
			if(l == null)
				throw new ArgumentNullException("l");
			if(l.Length < 1)
				throw new ArgumentException("At least one signal is required for concatenation", "l");
			if(l.Length == 1)
				return l[0];

			SignalF s = l[0].Clone();
			for(int i=1; i<l.Length; i++)
				s.Concatenate(l[i]);

			return s;
		}
		#endregion Type Conversion

		#region Construction & Initialisation
		public SignalF() {} 

		/// <param name="data">Data will be assigned (not copied) so that the user will have acces to the ssame array.</param>
		/// <remarks>If a copy of the data is required, create the object empty and then copy the values into the Data array.</remarks>
		public SignalF(float[] data) : this()
		{
			dataArray = this.data = data;
			updated = false;
		}

		public SignalF(SignalF s) : this(s, true) 
		{
		}

		public SignalF(float[] data, SignalS signal) : base(signal)
		{
			dataArray = this.data = data;
			min = (float)signal.RangeY.Low;
			max = (float)signal.RangeY.High;
			sampleCount = data.Length;
			updated = true;
		}

		protected SignalF(SignalF s, bool copyData) : base(s)
		{
			if(copyData)
			{
				data = new float[s.data.Length];

				System.Array.Copy(s.data, data, s.data.Length);

				dataArray = data;

				max = s.max;
				min = s.min;

				return;
			}

			updated = false;
		}

		public SignalF(SignalSB s) : base(s)
		{
			if(s.Data != null)
			{
				dataArray = data = new float[s.Data.Length];

				float offset = (float)s.OffsetY;
				float scale = (float)s.ScaleY;

				for(int i=0; i < s.Data.Length; i++)
					data[i] = offset + s.Data[i] * scale;

				min = (float)s.RangeY.Low;
				max = (float)s.RangeY.High;
				updated = true;
			}
		}

		public SignalF(SignalB s) : base(s)
		{
			if(s.Data != null)
			{
				dataArray = data = new float[s.Data.Length];

				float offset = (float)s.OffsetY;
				float scale = (float)s.ScaleY;

				for(int i=0; i < s.Data.Length; i++)
					data[i] = offset + s.Data[i] * scale;

				min = (float)s.RangeY.Low;
				max = (float)s.RangeY.High;
				updated = true;
			}
		}

		public SignalF(SignalS s) : base(s)
		{
			if(s.Data != null)
			{
				float offset = (float)s.OffsetY;
				float scale = (float)s.ScaleY;
				dataArray = data = System.Array.ConvertAll(s.Data, new Converter<short, float>(v => v * scale + offset));

				min = (float)s.RangeY.Low;
				max = (float)s.RangeY.High;
				sampleCount = s.Length;
				updated = true;
			}
		}

		public SignalF(SignalUS s) : base(s)
		{
			if(s.Data != null)
			{
				dataArray = data = new float[s.Data.Length];

				float offset = (float)s.OffsetY;
				float scale = (float)s.ScaleY;

				if(s.Data.Length >> 1 > ushort.MaxValue)
				{
					float[] pTable = new float[ushort.MaxValue + 1];
					for(int i=0; i <= ushort.MaxValue; i++)
						pTable[i] = offset + i * scale;

					for(int i=0; i < s.Data.Length; i++)
						data[i] = pTable[s.Data[i]];
				}
                else
                {
					for(int i=0; i < s.Data.Length; i++)
						data[i] = offset + s.Data[i] * scale;
                }

				min = (float)s.RangeY.Low;
				max = (float)s.RangeY.High;
				updated = true;
			}
		}

		public SignalF(SignalI s) : base(s)
		{
			if(s.Data != null)
			{
				dataArray = data = new float[s.Data.Length];

				double offset = s.OffsetY;
				double scale = s.ScaleY;

				for(int i=0; i < s.Data.Length; i++)
					data[i] = (float)(offset + s.Data[i] * scale);
			}

			RangeD r = s.RangeY;
			min = (float)r.Low;
			max = (float)r.High;
			updated = true;
		}

		public SignalF(SignalD s) : base(s)
		{
			if(s.Data != null)
			{
				dataArray = data = new float[s.Data.Length];

				for(int i=0; i < s.Data.Length; i++)
					data[i] = (float)s.Data[i];
			}

			RangeD r = s.RangeY;
			min = (float)r.Low;
			max = (float)r.High;
			updated = true;
		}

		public SignalF(int numPoints) : this()
		{
			dataArray = data = new float[numPoints];
		}

		public SignalF(int numPoints, double scaleX) : this(numPoints)
		{
			x.Scale = scaleX;
		}

		public SignalF(int numPoints, RangeD RangeX) : this(numPoints)
		{
			x.Offset = RangeX.Low;
			x.Scale = RangeX.Length / numPoints;
		}

		public SignalF(int numPoints, double scaleX, float[] data) : this(numPoints)
		{
			x.Scale = scaleX;
			min = max = data[0];

			for(int i=0; i < data.Length; i++)
				this.data[i] = data[i];
		}
		#endregion Construction & Initialisation

		#region File I/O
		public SignalF(BinaryReader br)
        {
			Load(br);
        }
		#endregion File I/O

		#region Other Methods & Functions
		/// <remarks>start and end are array indices starting at 0!</remarks>
		/// <exception cref="ArgumentNullException"></exception>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		public SignalF(SignalF s, int start, int end) : base(s)
		{
			if(s == null)
				throw new System.ArgumentNullException("s");
			if(start < 0)
				throw new System.ArgumentOutOfRangeException("start", "start must be greater than 0");;
			if(end > s.data.Length)
				throw new System.ArgumentOutOfRangeException("end", "end exceeds the length of the data array, which is " + s.data.Length.ToString());
			
			x.Offset = s.x.Offset;
			x.Scale = s.x.Scale;
			y.Offset = s.y.Offset;
			y.Scale = s.y.Scale;

			int length = end - start;
			dataArray = data = new float[length];

			System.Array.Copy(s.data, start, data, 0, length);
		}

		/// <summary>
		/// Sub-signal of a signal of any type, converted to float first.
		/// </summary>
		/// <remarks>start and end are positions on the X axis starting at 0!</remarks>
		public SignalF(Signal s, double start, double end) : this(Convert(s), start, end)
		{
		}

		/// <remarks>start and end are positions on the X axis starting at 0!</remarks>
		/// <exception cref="ArgumentNullException"></exception>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		public SignalF(SignalF s, double start, double end) : base(s)
		{
			if(s == null)
				throw new System.ArgumentNullException("s");

			x.Offset = start;
			x.Scale = s.x.Scale;

			int start_index = (int)System.Math.Round((start - s.x.Offset) / x.Scale);
			int end_index = (int)System.Math.Round((end - s.x.Offset) / x.Scale);

			if(start_index < 0)
				throw new System.ArgumentOutOfRangeException("start < RangeX.Low");
			if(end_index >= s.data.Length)
				throw new System.ArgumentOutOfRangeException("end > RangeX.High");

			dataArray = data = new float[end_index - start_index];

			max = min = s.data[start_index];

			try
			{
				for(int i = start_index, j = 0; i < end_index; i++, j++)
				{
					data[j] = s.data[i];

					max = System.Math.Max(max, data[j]);
					min = System.Math.Min(min, data[j]);
				}
			}
			catch(System.IndexOutOfRangeException)
			{
			}
		}
		#endregion Other Methods & Functions

		#region Serialization
		protected SignalF(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{
			dataArray = data = (float[])info.GetValue("Data", typeof(float[]));

			max = info.GetSingle("Max");
			min = info.GetSingle("Min");
		}

		#endregion Serialization

		#region Properties

		public override double OffsetY
		{
			set
			{
				throw new NotSupportedException();
			}
			get
			{
				return 0.0;
			}
		}

		public override double ScaleY
		{
			set
			{
				throw new NotSupportedException();
			}
			get
			{
				return 1.0;
			}
		}

		public override RangeD RangeY
		{
			get
			{
				if(!updated)
					Update();

				return new RangeD(min, max);
			}
		}

		/// <summary>
		/// Gets or sets the data array of the Signal
		/// </summary>
		public float[] Data
		{
			set
			{
				if(value == null)
					throw new System.ArgumentNullException();

				dataArray = data = value;
				updated = false;
			}
			get
			{
				return data;
			}
		}
		#endregion Properties

		#region ISerializable Members

		/// <summary>For serialization purposes</summary>
		/// <param name="a">Serialization</param>
		/// <param name="b">StreamingContext</param>
		void System.Runtime.Serialization.ISerializable.GetObjectData(SerializationInfo a,StreamingContext b)
		{
			GetObjectData(a, b);

			a.AddValue("Data", data);
			a.AddValue("Max", max);
			a.AddValue("Min", min);
		}
		#endregion

		
		#region Member Actions

		/// <summary>
		/// Returns a deep copy of self.
		/// </summary>
		public new SignalF Clone()
		{
			return (SignalF)clone();
		}
		
		/// <summary>
		/// Creates a new instance of this type that has the same time and value scales (x and y properties)
		/// but contains no data. The returned object should be considered an empty shell that can be
		/// used as the return value of functions that require Signal1 or any of it's derrivatives as
		/// return value.
		/// User defined members will be copied as is, e.g. a deep copy.
		/// </summary>
		public new SignalF CloneEmpty()
		{
			return (SignalF)cloneEmpty();
		}

		public override void Update()
		{
			// Update min & max
			if(data != null && data.Length > 0)
			{
				RangeF r = ArrayTools.Range(data);
				min = r.Low;
				max = r.High;
			}

			updated = true;
		}

		/// <summary>
		/// Changes the size of the data array while preserving its contents.
		/// </summary>
		public override void Resize(int newSize)
		{
			UnwrapC();

			System.Array.Resize(ref data, newSize);

			dataArray = data;
		}

		/// <summary>
		/// Returns the corresponding X range in doubling points, given a range in terms of X units
		/// </summary>
		public RangeD ConvertX(RangeI x)
		{
			return new RangeD(ConvertX(x.Low), ConvertX(x.High));
		}

		/// <summary>
		/// Returns the corresponding range in terms of X units of the signal
		/// </summary>
		public RangeI ConvertX(RangeD x)
		{
			return new RangeI(ConvertX(x.Low), ConvertX(x.High));
		}

		/// <summary>
		/// Returns the range of Y within the range of X specified
		/// </summary>
		/// <param name="rangeX">in terms of Time for example, etc</param>
		public override RangeD GetRangeY(RangeD rangeX)
		{
			return (RangeD)ArrayTools.Range(data, ConvertX(rangeX.Low), ConvertX(rangeX.High));
		}

		/// <summary>
		/// Returns the range of Y within the range of X specified
		/// </summary>
		public override RangeD GetRangeY(double start, double end)
		{
			return (RangeD)ArrayTools.Range(data, ConvertX(start), ConvertX(end));
		}

		public override double GetValue(int x)
		{
			return data[x];
		}

		/// <summary>
		/// Draws the visible part of the signal onto the canvas.
		/// </summary>
		public override void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods method)
		{
			if(data == null || data.Length == 0)
				return;

			if(!updated)
				Update();

			if(!rangeX.Intersects(RangeX))
				return;

			RangeD visibleX = rangeX.Intersection(RangeX);
			RangeI indices = new RangeI(ConvertX(visibleX.Low), ConvertX(visibleX.High));
			RangeI pixels = new RangeI((int)(canvas.Left + (visibleX.Low - rangeX.Low) / rangeX.Length * (canvas.Right - canvas.Left)),
									   (int)(canvas.Left + (visibleX.High - rangeX.Low) / rangeX.Length * (canvas.Right - canvas.Left)));
			RangeI clipX = new RangeI(clip.Left, clip.Right);

			if(!pixels.Intersects(clipX))
				return;
			clipX = pixels.Intersection(clipX);

			if(!rangeY.Intersects(RangeY))
				return;

			float scaleY = (float)((canvas.Top - canvas.Bottom) / rangeY.Length);
			float offsetY = (float)(canvas.Bottom - rangeY.Low * scaleY);

			if(float.IsNaN(scaleY) || float.IsInfinity(scaleY))
				throw new BrivaVikException("The vertical scale of the drawing is not a finite number");
			if(float.IsNaN(offsetY) || float.IsInfinity(offsetY))
				throw new BrivaVikException("The vertical offset of the drawing is not a finite number");

			if(data.Length > canvas.Width)
			{
				// Samples of the visible X range per pixel, counted from the sample at the canvas' left
				// edge.
				float samplesPerPixel = (float)(rangeX.Length / x.Scale / canvas.Width);
				float first = (float)((rangeX.Low - x.Offset) / x.Scale);
				RangeI limitsY = new RangeI(canvas.Top, canvas.Bottom);

				if(method == DrawingMethods.MinMax)
				{
					int end = Math.Min(Math.Max(0, (int)(first + Math.Max(0, clipX.Low - canvas.Left) * samplesPerPixel)), data.Length - 1);

					for(int p = Math.Max(0, clipX.Low - canvas.Left); p <= clipX.High - canvas.Left; p++)
					{
						int start = end;
						end = Math.Min(Math.Max(0, (int)(first + (p + 1) * samplesPerPixel)), data.Length - 1);

						RangeF r = offsetY + ArrayTools.Range(data, start, end) * scaleY;
						int top = limitsY.Limit((int)r.Low);
						int bottom = limitsY.Limit((int)r.High);

						if(bottom - top < 2 && bottom - top > -1)
							g.DrawLine(pen, canvas.Left + p, top, canvas.Left + p + 1, top);
						else
							g.DrawLine(pen, canvas.Left + p, top, canvas.Left + p, bottom);
					}
					return;
				}

				if(method == DrawingMethods.Average)
				{
					int end = Math.Min(Math.Max(0, (int)(first + samplesPerPixel / 2f)), data.Length - 1);
					int curY = (int)(offsetY + ArrayTools.Average(data, Math.Min(Math.Max(0, (int)first), end), end) * scaleY);

					for(int p = 1; p <= canvas.Width; p++)
					{
						int start = Math.Min(end, data.Length - 1);
						end = Math.Min(Math.Max(0, (int)(first + (p + 0.5f) * samplesPerPixel)), data.Length - 1);

						int prevY = curY;
						curY = (int)(offsetY + ArrayTools.Average(data, start, end) * scaleY);

						g.DrawLine(pen, canvas.Left + p - 1, prevY, canvas.Left + p, curY);
					}
					return;
				}

				throw new BrivaVikException("The drawing method is not supported");
			}

			double pixelsPerUnit = canvas.Width / rangeX.Length;
			float step = (float)(pixelsPerUnit * x.Scale);
			int left = canvas.Left + (int)Math.Round((ConvertX(indices.Low) - rangeX.Low) * pixelsPerUnit);

			if(left > canvas.Left && indices.Low > 0)
			{
				indices.Low = indices.Low - 1;
				left = canvas.Left + (int)Math.Round((ConvertX(indices.Low) - rangeX.Low) * pixelsPerUnit);
			}

			indices.High = Math.Min(data.Length - 1, indices.High + 1);

			int x1 = left;
			int y1 = (int)(offsetY + data[indices.Low] * scaleY);

			for(int i = 1; i < (int)indices.Length + 1; i++)
			{
				int x0 = x1;
				x1 = left + (int)(i * step);
				int y0 = y1;
				y1 = (int)(offsetY + data[indices.Low + i] * scaleY);

				g.DrawLine(pen, x0, y0, x1, y1);
			}
		}

		/// <summary>
		/// Inverts all data units.
		/// </summary>
		public override void Invert()
		{
			float s = max;
			max = -min;
			min = -s;

			ArrayTools.InvertI(data);
		}

		/// <summary>
		/// Concatenates the given signal to self, e.g. the data of the given signal will be added to self
		/// </summary>
		public void Concatenate(SignalF s)
		{
			if(s.x.Scale != x.Scale)
				throw new System.ArgumentException("Related signals must have the same sampling interval to have a consistent X axis", "s");

			if(s.Data == null || s.Data.Length == 0)
				return;

			int i = data.Length;

			System.Array.Resize(ref data, data.Length + s.data.Length);
			dataArray = data;

			System.Array.Copy(s.data, 0, data, i, s.data.Length);

			updated = false;
		}

		/// <summary>
		/// Adds the data array of the given signal to that of self
		/// </summary>
		public void Add(SignalF s)
		{
			ArrayTools.AddI(data, s.data);
			updated = false;
		}

		/// <summary>
		/// Subtracts the data array of the given signal from that of self
		/// </summary>
		public void Subtract(SignalF s)
		{
			if(x.Scale != s.x.Scale)
				throw new System.ArgumentException("Related signals must have the same sampling interval to have a consistent X axis", "s");

			RangeI r = s.ConvertX(RangeX);

			if(r.Low < s.dataStart || r.High > s.dataStart + s.sampleCount)
				throw new System.ArgumentException("Related signals must have overlapping X axis range", "s");

			ArrayTools.SubtractI(data, 0, s.data, r.Low, data.Length);
			updated = false;
		}

		/// <summary>
		/// Multiplies the data array of self by a constant value.
		/// </summary>
		public override void Scale(double scale)
		{
			ArrayTools.MultiplyI(data, (float)scale);
			updated = false;
		}

		/// <summary>
		/// Stretches the values relative to center: each sample moves to center + (sample - center)
		/// * scale. Same as Scale(double) if center == 0.
		/// </summary>
		public override void Stretch(double scale, double center)
		{
			for (int i = 0; i < data.Length; i++) data[i] = (float)(center + (data[i] - center) * scale);
			updated = false;
		}

		/// <summary>
		/// Sets the number of points where all points will be equally spaced in the new range.
		/// </summary>
		public SignalF Resample(int numSamples)
		{
			if(numSamples < 1)
				throw new ArgumentOutOfRangeException();

			SignalF s = new SignalF(numSamples);

			double window = (double)data.Length / (double)numSamples;
			s.x.Scale = RangeX.Length / numSamples;

			s.Data = new float[numSamples];

			if(numSamples != data.Length)
			{
				if(numSamples < data.Length)
				{
					s.data[0] = ArrayTools.Average(data, 0, (int)(window / 2));
					s.min = s.max = s.data[0];

					for(int i=0; i < numSamples; i++)
						s.data[i] = ArrayTools.Average(data, (int)(i * window), Math.Min(data.Length - 1, (int)((i + 1) * window)));
				}
				else
				{
					int start = 0;

					// Linear interpolation: input sample i + 1 lands on output sample (i + 1) / window,
					// and the output samples between are spaced window input samples apart.
					for(int i=0; i < data.Length - 1; i++)
					{
						int prev = start;
						start = (int)((i + 1) / window);

						for(int j=prev; j <= start && j < numSamples; j++)
							s.data[j] = (float)(data[i] + (data[i+1] - data[i]) * (j - prev) * window);
					}
				}
			}
			else return Clone();

			return s;
		}

		public override void ExtendLeft(int numSamples, double value)
		{
			ExtendLeft(numSamples, (float)value);
		}

		public void ExtendLeft(int numSamples, float value)
		{
			if(data == null)
			{
				data = new float[numSamples];
				if(value != 0)
					ArrayTools.SetValue(data, value);
			}
			else
				ArrayTools.ExtendLeft(ref data, numSamples, value);

			dataArray = data;
			x.Offset -= numSamples * x.Scale;
			updated = false;
		}

		public override void ExtendRight(int numSamples, double value)
		{
			ExtendRight(numSamples, (float)value);
		}

		public void ExtendRight(int numSamples, float value)
		{
			if(data == null)
			{
				data = new float[numSamples];
				if(value != 0)
					ArrayTools.SetValue(data, value);
			}
			else
				ArrayTools.ExtendRight(ref data, numSamples, value);
			
			dataArray = data;
			updated = false;
		}

		public override void TruncateLeft(int numSamples)
		{
			ArrayTools.TruncateLeft(ref data, numSamples);
			dataArray = data;
			x.Offset += numSamples * x.Scale;
			updated = false;
		}

		public override void TruncateRight(int numSamples)
		{
			ArrayTools.TruncateRight(ref data, numSamples);
			dataArray = data;
			updated = false;
		}
		#endregion Member Actions

		#region Protected Methods

		protected override Signal clone()
		{
			return new SignalF(this, true);
		}
		
		protected override Signal cloneEmpty()
		{
			return new SignalF(this, false);
		}

		protected override Signal cloneEmpty(int capacity)
		{
			SignalF s = new SignalF(this, false);
			s.Data = new float[capacity];
			return s;
		}

		protected override Signal resample(int numSamples)
		{
			return Resample(numSamples);
		}
		#endregion Protected Methods
		#region Save & Load

		public override void Save(BinaryWriter bw)
		{
			bool useCompression = true;

			save_1_0(bw, useCompression);
		}

		protected void save_1_0(BinaryWriter bw, bool useCompression)
		{
			bw.Write(GetType().ToString());

			bw.Write((byte)1); // Major version
			bw.Write((byte)0); // Minor version

			// Save base class
			SaveData(bw);

			// Save data
			if(data != null && data.Length > 0)
			{
				bw.Write(data.Length);

				bw.Write(useCompression);

				if(useCompression)
				{
					using(MemoryStream ms = new MemoryStream())
					{
						using(GZipOutputStream gzOut = new GZipOutputStream(ms))
						{
							gzOut.IsStreamOwner = false;

							using(BinaryWriter bwtmp = new BinaryWriter(gzOut))
							{
								for(int i=0; i < data.Length; i++)
									bwtmp.Write(data[i]);
							}

							bw.Write((int)ms.Length);
							ms.WriteTo(bw.BaseStream);
						}
					}
				}
				else
				{
					for(int i=0; i < data.Length; i++)
						bw.Write(data[i]);
				}
			}
			else
				bw.Write(0);
		}

		public void Load(BinaryReader br)
		{
			string s = br.ReadString();

			if(s != GetType().ToString())
				throw new System.Exception("This file contains an unsupported version of object " + GetType() + " to read! Could not load object.");

			byte majVer = br.ReadByte();
			byte minVer = br.ReadByte();

			if(majVer == 1)
			{
				LoadVersion1(br, minVer);
			}
			else
				throw new System.Exception("This file contains an unsupported version of object " + GetType().Name + " to read! Could not load object.");
		}

		protected void LoadVersion1(BinaryReader br, byte minorVer)
		{
			byte[] buffer = null;

			try
			{
				// Load base class
				LoadData(br);

				int dataLength = br.ReadInt32();

				if(dataLength < 0 || dataLength > int.MaxValue / sizeof(float))
					throw new BrivaVik.Data.Files.BrivaVikFileErrorException("Invalid data length " + dataLength);

				if(dataLength > 0)
				{
					int bytesToRead = dataLength * 4;

					if(br.ReadBoolean())
					{
						int m = br.ReadInt32();

						Stream bs = br.BaseStream;
						if(m < 0 || (bs.CanSeek && m > bs.Length - bs.Position))
							throw new BrivaVik.Data.Files.BrivaVikFileErrorException("Invalid compressed data length " + m);

						buffer = new byte[16384];
						long filePos = br.BaseStream.Position;

						using(GZipInputStream gz = new GZipInputStream(br.BaseStream))
						{
							gz.IsStreamOwner = false;

							int dataRead = 0;
							int bytesRead = 0;
							float[] values = new float[Math.Min(dataLength, buffer.Length / sizeof(float))];

							while(dataRead < bytesToRead)
							{
								int count = Math.Min(buffer.Length, bytesToRead - dataRead);

								if((bytesRead = gz.Read(buffer, 0, count)) == 0)
									throw new BrivaVik.Data.Files.BrivaVikFileErrorException("More data was expected but end of stream was reached. Read " + buffer.Length + " of " + bytesRead + " bytes");

								int needed = (dataRead + bytesRead + sizeof(float) - 1) / sizeof(float);
								if(needed > values.Length)
									System.Array.Resize(ref values, (int)Math.Min((long)dataLength, Math.Max((long)values.Length * 2, (long)needed)));

								Buffer.BlockCopy(buffer, 0, values, dataRead, bytesRead);
								dataRead += bytesRead;
							}

							dataArray = data = values;
						}

						br.BaseStream.Position = filePos + m;
					}
					else
					{
						buffer = new byte[16384];
						Stream s = br.BaseStream;

						if(s.CanSeek && bytesToRead > s.Length - s.Position)
							throw new BrivaVik.Data.Files.BrivaVikFileErrorException("More data was expected than the stream contains");

						dataArray = data = new float[dataLength];

						int bytesRead = 0;
						int remaining = bytesToRead % buffer.Length;

						int bytesToReadM = bytesToRead - remaining;
						int bytesReadM = 0;

						for(int i = 0; i < bytesToReadM; i += buffer.Length)
						{
							bytesRead = s.Read(buffer, 0, buffer.Length);

							bytesReadM += bytesRead;

							Buffer.BlockCopy(buffer, 0, data, i, bytesRead);

							if(bytesRead < buffer.Length)
								throw new BrivaVik.Data.Files.BrivaVikFileErrorException("More data was expected but end of stream was reached. Read " + buffer.Length + " of " + bytesRead + " bytes");
						}

						if(bytesReadM >= bytesToRead)
							return;

						int left = bytesToRead - bytesReadM;

						bytesRead = s.Read(buffer, 0, left);
						bytesReadM += bytesRead;

						Buffer.BlockCopy(buffer, 0, data, bytesToReadM, left);

						if(bytesRead >= left)
							return;

						throw new BrivaVik.Data.Files.BrivaVikFileErrorException("More data was expected but end of stream was reached. Read " + buffer.Length + " of " + bytesRead + " bytes");
					}
				}
				else
					dataArray = data = new float[0];
			}
			catch(Exception)
			{
				throw new System.Exception("The signal object \"" + this.GetType() + "\" could not be loaded. ");
			}
		}
		#endregion Save & Load 

		#region ICompressibleSave Members

		public void SaveData(System.IO.BinaryWriter bw, bool useCompression)
		{
			save_1_0(bw, useCompression);
		}

		#endregion
	}
}
