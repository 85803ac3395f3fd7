using System;
using BrivaVik.Data.Files;
using System.IO;
using System.Drawing;
using System.Xml;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace BrivaVik.Signals
{
	/// <summary>signal represented by samples of floating point values</summary>
	[Serializable()]
	public class SignalD : Signal1, System.Runtime.Serialization.ISerializable
	{
		#region signal arithmetics
		/// <summary>returns a signal that is obtain by inverting a given signal</summary>
		public static SignalD operator -(SignalD s){ SignalD ss=s.Clone(); ss.Invert(); return ss;}
		/// <summary>returns a signal that is obtain by inverting a given signal</summary>
		public static SignalD operator ~(SignalD s){ SignalD ss=s.Clone(); ss.Invert(); return ss;}
		/// <summary>adds together signals</summary>
		public static SignalD operator +(SignalD s0,SignalD s1){ SignalD s=s0.Clone(); s.Add(s1); return s;}
		/// <summary>subtracts a signal from another</summary>
		public static SignalD operator -(SignalD s0,SignalD s1){ SignalD s=s0.Clone(); s.Subtract(s1); return s;}
		/// <summary>scales a signal</summary>
		public static SignalD operator *(SignalD s,double d){ SignalD ss=s.Clone(); ss.Scale(d); return ss;}
		/// <summary>scales a signal</summary>
		public static SignalD operator /(SignalD s,double d){ SignalD ss=s.Clone(); ss.Scale(1.0/d); return ss;}
		/// <summary>returns a right-delayed signal</summary>
		public static SignalD operator >>(SignalD s,int i){ SignalD ss=s.Clone(); ss.Shift(i); return ss;}
		/// <summary>returns a left-delayed signal</summary>
		public static SignalD operator <<(SignalD s,int i){ SignalD ss=s.Clone(); ss.Shift(-i); return ss;}
		#endregion

		#region casts
		/// <summary>casts to <see cref="SignalD"/></summary>
		public static explicit operator SignalD(SignalSB s){ return Convert(s);}
		/// <summary>casts to <see cref="SignalD"/></summary>
		public static explicit operator SignalD(SignalB s){ return Convert(s);}
		/// <summary>casts to <see cref="SignalD"/></summary>
		public static explicit operator SignalD(SignalS s){ return Convert(s);}
		/// <summary>casts to <see cref="SignalD"/></summary>
		public static explicit operator SignalD(SignalUS s){ return Convert(s);}
		/// <summary>casts to <see cref="SignalD"/></summary>
		public static explicit operator SignalD(SignalI s){ return Convert(s);}
		/// <summary>casts to <see cref="SignalD"/></summary>
		public static explicit operator SignalD(SignalF s){ return Convert(s);}
		#endregion
		#region built-in signals
		/// <summary>generates a pure tone signal</summary>
		/// <param name="type">presently only <see cref="StandardSignalTypes.Sinusoid"/> is supported</param>
		/// <param name="amplitude">signal amplitude</param>
		/// <param name="frequency">per second</param>
		/// <param name="numPoints">signal size</param>
		/// <returns></returns>
		public static SignalD Generate(StandardSignalTypes type,double amplitude,double frequency,int numPoints)
		{
			// The sample array is zero-filled by the constructor, so any later case that writes
			// only part of it leaves the rest at zero.
			SignalD ns=new SignalD(numPoints);
			ns.UnitX=StaticUnits.Time;
			ns.UnitY=StaticUnits.Voltage;
			// unit "frequency" is in cycles per second
			ns.ScaleX=1.0/frequency/numPoints;
			switch(type)
			{
					#region Sinusoid
				// The argument to Sin is i*2π/numPoints, so exactly one full period covers the
				// samples whatever the frequency is; frequency only sets ScaleX. For example
				// frequency 50 and numPoints 1000 give ScaleX 1/50/1000 = 0.00002 per sample, so
				// the 1000 samples span 0.02 time units, one cycle.
				case StandardSignalTypes.Sinusoid:
					// how many waves fit in the range
					for(int i=0;i<numPoints;i+=1)
						ns.data[i]=(amplitude*Math.Sin(i*2*Math.PI/(numPoints)));
					break;
					#endregion
				default:
					throw new ArgumentException(String.Format("unknown signal type {0}",type),"type");
			}
			return ns;
		}
		#endregion signals
		#region conversions
		/// <summary>converts any <see cref="Signal"/> to <see cref="SignalD"/></summary>
		/// <remarks>named <i>Convert</i>, since <i>ToD</i> makes no sense,
		/// and overloaded conversion operators can not be distinguished by return type,
		/// so they had to be valid operators and not a method, such as this one.</remarks>
		/// <param name="s">source signal</param>
		/// <returns></returns>
		public static SignalD Convert(Signal s)
		{
			// Returns on the first matching type, so a SignalD input is handed back as the same
			// instance and not copied; callers that mutate the result also mutate the source.
			if(s==null) throw new ArgumentNullException("s");
			if(s is SignalSB) return new SignalD((SignalSB)s);
			if(s is SignalB) return new SignalD((SignalB)s);
			if(s is SignalS) return new SignalD((SignalS)s);
			if(s is SignalUS) return new SignalD((SignalUS)s);
			if(s is SignalI) return new SignalD((SignalI)s);
			if(s is SignalF) return new SignalD((SignalF)s);
			if(s is SignalD) return (SignalD)s;
			throw new Exception("Unknown signal type "+s.GetType().Name+", can't convert it to "+typeof(SignalD).Name);
		}
		#endregion

		#region editing methods
		#region static methods
		/// <summary>return average value of the signal</summary>
		public static double Average(SignalD s)
		{
			// The last index passed is Length-1, so the range given to ArrayTools.Average is read
			// as inclusive at both ends here; an empty Data gives -1 as the end index.
			return ArrayTools.Average(s.Data,0,s.Data.Length-1); // think about it for a moment...
		}
		/// <summary>return average value of the signal in range</summary>
		public static double Average(SignalD s,RangeD range)
		{
			return ArrayTools.Average(s.Data,s.ConvertX(range.Low),s.ConvertX(range.High));
		}
		/// <summary>return average value of the signal in range</summary>
		public static double Average(SignalD s,double start,double end)
		{
			return ArrayTools.Average(s.Data,s.ConvertX(start),s.ConvertX(end));
		}
		/// <summary>return range of values of the signal in range</summary>
		public static RangeD Range(SignalD s,RangeD rangeX)
		{
			return ArrayTools.Range(s.Data,s.ConvertX(rangeX.Low),s.ConvertX(rangeX.High));
		}
		/// <summary>return range of values of the signal in range</summary>
		public static RangeD Range(SignalD s,double start,double end)
		{
			return ArrayTools.Range(s.Data,s.ConvertX(start),s.ConvertX(end));
		}
		/// <summary>concatenates a vector of signals</summary>
		/// <param name="a">first</param>
		/// <param name="b">second</param>
		/// <returns></returns>
		public static SignalD Concatenate(SignalD a,SignalD b){ return Concatenate(new SignalD[]{a,b});}
		/// <summary>concatenates a vector of signals</summary>
		/// <param name="l">vector of signals</param>
		/// <returns></returns>
		public static SignalD Concatenate(SignalD[] l)
		{
			if(l==null) throw new ArgumentNullException("l");
			if(l.Length<1) throw new ArgumentException("Array must have at least 1 element.","l");
			else if(l.Length==1) return l[0];
			SignalD s=l[0].Clone();
			for(int i=1;i<l.Length;i+=1) s.Concatenate(l[i]);
			return s;
		}
		#endregion static methods
		#region members
		/// <summary>floating point signal</summary>
		protected double[] data;
		/// <summary>maximum value found when <see cref="Update"/> was last called</summary>
		protected double max;
		/// <summary>minimum value found when <see cref="Update"/> was last called</summary>
		protected double min;
		#endregion
		#region overridden behavior
		/// <summary>unsupported, see comment in source</summary>
		public override double OffsetY
		{
			get{return 0;}
			// Offset and scale are kept at 0 and 1, so stored samples are already the final
			// values; the converting constructors fold the source offset and scale into each
			// sample for this reason.
			set{throw new NotSupportedException();}// for integer signales it went around as offset+data*scale...
		}
		/// <summary>unsupported, see comment in source</summary>
		public override double ScaleY
		{
			get{return 1;}
			set{throw new NotSupportedException();}// unused
		}
		/// <summary>extreme values observed in latest update</summary>
		public override RangeD RangeY
		{
			get
			{
				// min and max are only refreshed lazily; every method that changes data must clear
				// updated, or RangeY returns stale extremes.
				if(!updated) Update();
				return new RangeD(min,max);
			}
		}
		#endregion
		#region high level utilities
		/// <summary>floating point signal</summary>
		public double[] Data
		{
			set
			{
				if(value==null) throw new ArgumentNullException();
				// The array is stored by reference, not copied, so the caller keeps write access;
				// changes it makes later are not seen until something clears updated again.
				dataArray=data=value;
				updated=false;
			}
			get{return data;}
		}
		/// <summary>a full copy, including floating point data</summary>
		public SignalD Clone(){ return (SignalD)clone();}
		/// <summary>a full copy, not including floating point data</summary>
		public SignalD CloneEmpty(){ return (SignalD)cloneEmpty();}
		/// <summary>look through data and set the <see cref="max"/> and <see cref="min"/></summary>
		public override void Update()
		{
			// On a null or empty array min and max keep their previous values, yet updated is
			// still set, so RangeY then reports whatever was left from before.
			if(data!=null && data.Length>0)
			{
				min=max=data[0];
				for(int i=1;i<data.Length;i+=1)
				{
					max=Math.Max(max,data[i]);
					min=Math.Min(min,data[i]);
				}
			}
			updated=true;
		}
		/// <summary>resizes, the <see cref="Array.Resize{T}(ref T[], int)"/> way</summary>
		public override void Resize(int newSize)
		{
			// Resize clears updated, since growing (new slots are zero) or shrinking can change
			// the extremes that RangeY reports.
			UnwrapC();
			Array.Resize(ref data,newSize);
			dataArray=data;
			updated=false;
		}
		#endregion
		#region drawing
		/// <summary>returns range in <i>rangeX</i></summary>
		public override RangeD GetRangeY(RangeD rangeX)
		{
			return ArrayTools.Range(data,ConvertX(rangeX.Low),ConvertX(rangeX.High));
		}
		/// <summary>returns range in <i>start</i> - <i>end</i></summary>
		public override RangeD GetRangeY(double start,double end)
		{
			return ArrayTools.Range(data,ConvertX(start),ConvertX(end));
		}
		/// <summary>returns floating point value</summary>
		public override double GetValue(int x)
		{
			return data[x];
		}
		/// <summary>draws onto <i>g</i></summary>
		/// <remarks>mostly complete</remarks>
		/// <param name="g">Graphics used</param>
		/// <param name="canvas">what pixels are drawn</param>
		/// <param name="rangeX">region in the signal where plot starts and ends</param>
		/// <param name="rangeY">region in the signal where plot top and bottom are</param>
		/// <param name="clip">no drawing happens outside of this region</param>
		/// <param name="pen">line style</param>
		/// <param name="method">for each pixel, draw avg (<see cref="DrawingMethods.middle"/>) or min-max (<see cref="DrawingMethods.full"/>)</param>
		public override void Draw(Graphics g,Rectangle canvas,RangeD rangeX,RangeD rangeY,Rectangle clip,Pen pen,DrawingMethods method)
		{
			if(data==null) return;
			if(data.Length==0) return;
			// min and max must be current here because RangeY is used to decide whether anything
			// falls inside rangeY and so must be drawn.
			if(!updated) Update();
			// find where to draw in signal space, and where in pixel space
			if(!rangeX.Intersects(RangeX)) return;
			RangeD rangedX=rangeX.Intersection(RangeX);
			RangeI rangedXi=new RangeI(ConvertX(rangedX.Low),ConvertX(rangedX.High));
			RangeI rangedXp=new RangeI
				(
					(int)Math.Round(canvas.Left+(rangedX.Low-rangeX.Low)/rangeX.Length*(canvas.Right-canvas.Left)),
					(int)Math.Round(canvas.Left+(rangedX.High-rangeX.Low)/rangeX.Length*(canvas.Right-canvas.Left))
				);
			// use Clipping for that, too
			RangeI rangedXpc=new RangeI(clip.Left,clip.Right);
			if(!rangedXp.Intersects(rangedXpc)) return;
			rangedXpc=rangedXp.Intersection(rangedXpc);
			// find where to draw in the signal's floating point value space, and where in pixel space
			if(! rangeY.Intersects(RangeY)) return;
			rangeY.Intersection(RangeY);
			// Canvas Top is smaller than Bottom, so stp is negative and larger values are drawn
			// higher. For example a 100 pixel high canvas with a rangeY of length 2 gives stp -50,
			// and st puts rangeY.Low on the bottom edge.
			double stp=(canvas.Top-canvas.Bottom)/(rangeY.Length);
			double st=canvas.Bottom-rangeY.Low*stp;
			// A zero-length rangeY makes stp infinite or NaN; this throws rather than passing such
			// coordinates to DrawLine.
			if(double.IsNaN(stp) || double.IsInfinity(stp)) throw new BrivaVikException("infinity");
			if(double.IsNaN(st) || double.IsInfinity(st)) throw new BrivaVikException("infinity");
			// now that we have what (range in data points and value) and where (pixels), go draw the damn thing
			if(rangedXi.Length>rangedXp.Length)
			{
				// one pixel represents multiple data points
				float inc=(float)rangedXi.Length/(float)rangedXp.Length;
				if(method==DrawingMethods.full)
				{
					// p is the first sample index belonging to the first visible pixel column,
					// measured in proportion across the full pixel range.
					int p=(int)(rangedXi.Low+(rangedXpc.Low-rangedXp.Low)/((double)rangedXp.Length)*rangedXi.Length);
					for(int i0=rangedXpc.Low;i0<=rangedXpc.High;i0+=1)
					{
						int oldP=p;
						p=Math.Min((int)(rangedXi.Low+(i0+1-rangedXp.Low)/((double)rangedXp.Length)*rangedXi.Length),data.Length-1);
						// what to draw
						RangeD y=st+ArrayTools.Range(data,oldP,p)*stp;
						int y0=(int)y.Low;
						int y1=(int)y.High;
						// correct for rounding errors
						if(y1-y0<2 && y1-y0>-1) g.DrawLine(pen,i0,y0,i0+1,y0);
						else g.DrawLine(pen,i0,y0,i0,y1);
					}
				}
				else if(method==DrawingMethods.middle)
				{
					// This path walks the clipped pixel columns starting at the matching sample;
					// indices are clamped to the last sample so it never reads past the end.
					int oldP,p=Math.Min(rangedXi.Low+(int)((rangedXpc.Low-rangedXp.Low+0.5f)*inc),data.Length-1);
					int oldY0,y0=(int)(st+ArrayTools.Average(data,Math.Min(rangedXi.Low+(int)((rangedXpc.Low-rangedXp.Low)*inc),p),p)*stp);
					for(int i0=rangedXpc.Low+1;i0<=rangedXpc.High;i0+=1)
					{
						oldP=Math.Min(p,data.Length-1);
						p=Math.Min(rangedXi.Low+(int)((i0-rangedXp.Low+0.5f)*inc),data.Length-1);
						// what to draw
						oldY0=y0;
						y0=(int)(st+ArrayTools.Average(data,oldP,p)*stp);
						// draw
						g.DrawLine(pen,i0-1,oldY0,i0,y0);
					}
				}
				else throw new BrivaVikException("unknown drawing method");
			}
			else
			{
				// one data point represents multiple pixels
				double stpX=(double)canvas.Width/(double)rangeX.Length;
				// tmp0 is the pixel distance between adjacent samples: pixels per x unit times x
				// units per sample.
				float tmp0=(float)(stpX*x.Scale);
				int l=canvas.Left+(int)Math.Round((ConvertX(rangedXi.Low)-rangeX.Low)*stpX);
				// if we'd be drawing at a position with less than full pixel, we draw at one to the left instead
				if(l>canvas.Left && rangedXi.Low>0)
				{
					rangedXi.Low--;
					l=canvas.Left+(int)Math.Round((ConvertX(rangedXi.Low)-rangeX.Low)*stpX);
				}
				// last pixel is rangeX.Length-1 so last data point is rangex... Final "touch up".
				// Think about it for a minute!
				rangedXi.High=Math.Min(data.Length-1,rangedXi.High+1);
				int xa,xb=l;
				int ya,y=(int)(st+data[rangedXi.Low]*stp);
				// The loop runs Length+1 times, so it reads rangedXi.Low through rangedXi.High
				// inclusive; the first pass draws a zero-length segment at the start point.
				for(int j=0;j<=rangedXi.Length;j+=1)
				{
					xa=xb;
					xb=l+(int)(j*tmp0);
					ya=y;
					y=(int)(st+data[rangedXi.Low+j]*stp);
					// since characteristic variation-time of real data is much bigger than 1 sample, anti aliasing here would be slow & pointless
					g.DrawLine(pen,xa,ya,xb,y);
				}
			}
		}
		/// <summary>trivial</summary>
		public override void Invert()
		{
			// Negating swaps the extremes: the new max is minus the old min. For example (min -2,
			// max 5) becomes (min -5, max 2), so updated can stay as it was.
			double tmp=max;
			max=-min;
			min=-tmp;
			ArrayTools.InvertI(data);
		}
		#endregion
		#region editing
		#region operations with other signals
		/// <summary>trivial</summary>
		public void Concatenate(SignalD s)
		{
			// Only the x scales are compared; the x offset of s is ignored and its samples are
			// simply appended after the last sample of this signal.
			if(s.x.Scale!=x.Scale) throw new ArgumentException("Signals must have equal Range resolution.","s");
			// A null or empty s leaves this signal unchanged; a null data here would still fail at
			// Array.Resize.
			if(s.Data==null || s.Data.Length==0) return;
			int add=s.data.Length;
			int old=data.Length;
			Array.Resize(ref data,data.Length+s.data.Length);
			dataArray=data;
			Array.Copy(s.data,0,data,old,add);
			updated=false;
		}
		/// <summary>trivial</summary>
		public void Add(SignalD s)
		{
			// Indexing stops at this signal's length: a longer s has its tail ignored and a
			// shorter one throws IndexOutOfRangeException midway, leaving data partly changed.
			for(int i=0;i<data.Length;i+=1) data[i]+=s.data[i];
			updated=false;
		}
		/// <summary>trivial</summary>
		public void Subtract(SignalD s)
		{
			for(int i=0;i<data.Length;i+=1) data[i]-=s.data[i];
			updated=false;
		}
		/// <summary>scales the data point values</summary>
		public override void Scale(double scale)
		{
			ArrayTools.MultiplyI(data,scale);
			// Multiplying by a negative scale leaves min above max, so they are swapped back.
			max*=scale;
			min*=scale;
			if(scale<0){ double tmp=max; max=min; min=tmp;}
		}

		/// <summary>
		/// Stretches the values relative to center: each sample moves to center + (sample - center)
		/// * scale. Same as Scale(double) if center == 0.
		/// </summary>
		public override void Stretch(double scale, double center)
		{
			for(int i=0;i<data.Length;i++) data[i]=center+(data[i]-center)*scale;
			updated=false;
		}
		#endregion
		#region resampling
		/// <summary>resamples the signal to a new given length</summary>
		/// <param name="numPoints">new length</param>
		/// <returns></returns>
		public SignalD Resample(int numPoints)
		{
			if(numPoints<0) throw new ArgumentOutOfRangeException();
			SignalD ns=new SignalD(numPoints);
			ns.x.Scale=x.Scale*data.Length/numPoints;
			ns.x.Offset=x.Offset;
			ns.Data=new double[numPoints];
			// Equal length returns a copy of the samples.
			if(numPoints==data.Length){ Array.Copy(data,ns.data,numPoints); return ns;}
			// for now, resample whole thing to whatever size. Memory permitting...
			if(numPoints<data.Length)
			{
				// compress into size
				double st=(double)data.Length/(double)numPoints;
				// The first value averages from sample 0; the loop fills the others.
				ns.data[0]=ArrayTools.Average(data,0,(int)(st/2));
				ns.min=ns.max=ns.data[0];
				for(int i=1;i<numPoints;i+=1)
				{
					ns.data[i]=ArrayTools.Average(data,(int)((i-0.5)*st),(int)((i+0.5)*st));
				}
			}
			else
			{
				// stretch to size
				double st=(double)numPoints/(double)(data.Length-1);
				int old,i=0;
				for(int i0=0;i0<data.Length-1;i0+=1)
				{
					old=i;
					i=(int)(st*(i0+1));
					for(int j=old;j<=i && j<ns.data.Length;j+=1)
						ns.data[j]=data[i0]+(data[i0+1]-data[i0])*(j-old)/(st);
				}
			}
			return ns;
		}
		#endregion resampling
		#region ExtendLeft - TruncateRight
		/// <summary>insert an empty slot to the begining of the signal</summary>
		public override void ExtendLeft(int numSamples,double value)
		{
			if(data==null)
			{
				data=new double[numSamples];
				if(value!=0) ArrayTools.SetValue(data,value);
			}
			else ArrayTools.ExtendLeft(ref data,numSamples,value);
			dataArray=data;
			// Adding samples on the left moves the x origin back by the same span so the existing
			// samples keep their x positions.
			x.Offset-=numSamples*x.Scale;
			updated=false;
		}
		/// <summary>insert an empty slot to the end of the signal</summary>
		public override void ExtendRight(int numSamples,double value)
		{
			if(data==null)
			{
				data=new double[numSamples];
				if(value!=0) ArrayTools.SetValue(data,value);
			}
			else ArrayTools.ExtendRight(ref data,numSamples,value);
			dataArray=data;
			updated=false;
		}
		/// <summary>truncate an element from the begining of the signal</summary>
		public override void TruncateLeft(int numSamples)
		{
			ArrayTools.TruncateLeft(ref data,numSamples);
			dataArray=data;
			// The x origin moves forward by the removed span so the remaining samples keep their x
			// positions.
			x.Offset+=numSamples*x.Scale;
			updated=false;
		}
		/// <summary>truncate an element from the end of the signal</summary>
		public override void TruncateRight(int numSamples)
		{
			ArrayTools.TruncateRight(ref data,numSamples);
			dataArray=data;
			updated=false;
		}
		#endregion ExtendLeft - TruncateRight
		#region resampling down/up
		/// <summary>some kind of anti aliasing</summary>
		/// <param name="numPoints"></param>
		/// <returns></returns>
		public SignalD downsampleSmart(int numPoints)
		{
			// The x scale grows by Length/numPoints so the shorter signal covers the same x span;
			// the x offset is not carried over.
			if(numPoints>data.Length) throw new ArgumentOutOfRangeException();
			SignalD ns=new SignalD(numPoints,x.Scale*data.Length/numPoints);
			ns.Data=new double[numPoints];
			double st=(double)data.Length/numPoints;
			int start,end=-1;
			for(int i=0;i<numPoints;i+=1)
			{
				start=end+1;
				// Each output covers the samples after the previous end up to (i+0.5)*st, so
				// neighbouring windows do not overlap.
				end=(int)((i+0.5)*st);
				// compress
				double A=ArrayTools.Average(data,start,end);
				ns.data[i]=(A);
			}
			return ns;
		}
		#endregion resampling down/up
		#region miscelaneous
		/// <summary>clone</summary>
		protected override Signal clone()
		{
			return new SignalD(this,true);
		}
		/// <summary>empty clone</summary>
		protected override Signal cloneEmpty()
		{
			return new SignalD(this,false);
		}
		/// <summary>empty clone with capacity</summary>
		protected override Signal cloneEmpty(int capacity)
		{
			return new SignalD(this,false){Data=new double[capacity]};
		}
		/// <summary>resample</summary>
		protected override Signal resample(int numSamples)
		{
			return Resample(numSamples);
		}
		#endregion
		#endregion
		#endregion
		#region ctors
		/// <summary>default constructor</summary>
		public SignalD(){}
		/// <summary>inits data to the given array</summary>
		public SignalD(double[] data):this()
		{
			dataArray=this.data=data;
			updated=false;
		}
		/// <summary>copy ctor</summary>
		public SignalD(SignalD s):this(s,true){}
		/// <summary>copy ctor</summary>
		protected SignalD(SignalD s,bool copyData):base(s)
		{
			if(copyData)
			{
				// Data is deep-copied only when copyData is true; the empty form leaves data null
				// apart from what the base copy sets.
				dataArray=data=(double[])s.data.Clone();
				max=s.max;
				min=s.min;
			}
			else updated=false;
		}
		/// <summary>converting ctor</summary>
		public SignalD(SignalSB s):base(s)
		{
			if(s.Data!=null)
			{
				dataArray=data=new double[s.Data.Length];
				double b=s.OffsetY;
				double a=s.ScaleY;
				for(int i=0;i<s.Data.Length;i+=1) data[i]=b+s.Data[i]*a;
				min=s.RangeY.Low;
				max=s.RangeY.High;
				updated=true;
			}
		}
		/// <summary>converting ctor</summary>
		public SignalD(SignalB s):base(s)
		{
			if(s.Data!=null)
			{
				dataArray=data=new double[s.Data.Length];
				double b=s.OffsetY;
				double a=s.ScaleY;
				for(int i=0;i<s.Data.Length;i+=1) data[i]=b+s.Data[i]*a;
				min=s.RangeY.Low;
				max=s.RangeY.High;
				updated=true;
			}
		}
		/// <summary>converting ctor</summary>
		public SignalD(SignalS s):base(s)
		{
			if(s.Data!=null)
			{
				dataArray=data=new double[s.Data.Length];
				double b=s.OffsetY;
				double a=s.ScaleY;
				for(int i=0;i<s.Data.Length;i+=1) data[i]=b+s.Data[i]*a;
				min=s.RangeY.Low;
				max=s.RangeY.High;
				updated=true;
			}
		}
		/// <summary>converting ctor</summary>
		public SignalD(SignalUS s):base(s)
		{
			if(s.Data!=null)
			{
				dataArray=data=new double[s.Data.Length];
				double b=s.OffsetY;
				double a=s.ScaleY;
				// A 65536-entry lookup table is built only when there are more than 131070
				// samples, where filling the table costs little next to one multiply per sample.
				if((s.Data.Length>>1)>ushort.MaxValue)
				{
					// try to make it quicker when there are lots of identical values
					double[] d=new double[ushort.MaxValue+1];
					for(int i=0;i<=ushort.MaxValue;i+=1) d[i]=b+i*a;
					for(int i=0;i<s.Data.Length;i+=1) data[i]=d[(int)s.Data[i]];
				}
				else for(int i=0;i<s.Data.Length;i+=1) data[i]=b+s.Data[i]*a;
				min=s.RangeY.Low;
				max=s.RangeY.High;
				updated=true;
			}
		}
		/// <summary>converting ctor</summary>
		public SignalD(SignalI s):base(s)
		{
			dataArray=data=new double[s.Data.Length];
			double b=s.OffsetY;
			double a=s.ScaleY;
			for(int i=0;i<s.Data.Length;i+=1) data[i]=b+s.Data[i]*a;
			var rngY=s.RangeY;
			min=rngY.Low;
			max=rngY.High;
			updated=true;
		}
		/// <summary>converting ctor</summary>
		public SignalD(SignalF s):base(s)
		{
			dataArray=data=new double[s.Data.Length];
			for(int i=0;i<s.Data.Length;i+=1) data[i]=s.Data[i];
			var rngY=s.RangeY;
			min=rngY.Low;
			max=rngY.High;
			updated=true;
		}
		/// <summary>ctor</summary>
		public SignalD(int numPoints):this()
		{
			if(numPoints<0) throw new ArgumentOutOfRangeException("numPoints","numPoints must not be negative");
			dataArray=data=new double[numPoints];
		}
		/// <summary>ctor</summary>
		public SignalD(int numPoints,double scaleX):this(numPoints)
		{
			this.x.Scale=scaleX;
		}
		/// <summary>ctor</summary>
		public SignalD(int numPoints,RangeD RangeX):this(numPoints)
		{
			x.Offset=RangeX.Low;
			// Each sample covers Length/numPoints of x. For example RangeX 0..10 with 100 points
			// gives scale 0.1.
			x.Scale=RangeX.Length/(double)numPoints;
		}
		/// <summary>ctor</summary>
		public SignalD(int numPoints,double scaleX,double[] data):this(numPoints,scaleX)
		{
			// Reads data[0], so an empty source throws; a source longer than numPoints also
			// throws, a shorter one leaves trailing zeros.
			min=max=data[0];
			for(int i=0;i<data.Length;i+=1)
			{
				this.data[i]=data[i];
				max=Math.Max(max,data[i]);
				min=Math.Min(min,data[i]);
			}
			updated=true;
		}
		/// <summary>ctor</summary>
		public SignalD(BinaryReader br)
		{
			Load(br);
		}
		/// <summary>ctor</summary>
		public SignalD(SignalD s,int start,int end)
		{
			if(s==null) throw new ArgumentNullException("s");
			if(start<0) throw new ArgumentOutOfRangeException("start","start must not be negative");
			if(end>s.data.Length) throw new ArgumentOutOfRangeException("end","end must not be larger than the size");
			x.Offset=s.x.Offset;
			x.Scale=s.x.Scale;
			y.Offset=s.y.Offset;
			y.Scale=s.y.Scale;
			// end is exclusive: the copy holds samples start to end-1.
			int l=end-start;
			dataArray=data=new double[l];
			Array.Copy(s.data,start,data,0,end-start);
		}
		/// <summary>ctor</summary>
		public SignalD(SignalD s,double start,double end)
		{
			if(s==null) throw new ArgumentNullException("s");
			x.Offset=start;
			x.Scale=s.x.Scale;
			int first=s.ConvertX(start);
			int last=s.ConvertX(end)+1;
			if(first<0) throw new ArgumentOutOfRangeException("start");
			if(last>s.data.Length) throw new ArgumentOutOfRangeException("end");
			int l=last-first;
			dataArray=data=new double[l];
			max=min=s.data[first];
			int j=0;
			try
			{
				for(int i=first;i<last;i+=1,j+=1)
				{
					data[j]=s.data[i];
					max=Math.Max(max,data[j]);
					min=Math.Min(min,data[j]);
				}
			}
			catch(IndexOutOfRangeException){} // because of issues with floating point vs integer range
		}
		#endregion ctors

		#region serialization
		/// <summary>ctor for de-serialization</summary>
		protected SignalD(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info,context)
		{
			dataArray=data=(double[])info.GetValue("data",typeof(double[]));
			max=info.GetDouble("max");
			min=info.GetDouble("min");
		}
		#region unmanaged -> managed serialization

		/// <summary>current save version</summary>
		public override void Save(BinaryWriter bw)
		{
			save_1_1(bw);
		}
		/// <summary>save version 1.1</summary>
		protected void save_1_1(BinaryWriter bw)
		{
			#region header
			bw.Write(nameof(SignalD));
			// major minor revision
			bw.Write((byte)(1));
			bw.Write((byte)(1));
			SaveData(bw);
			#endregion header
			if(data!=null && data.Length>0)
			{
				bw.Write(data.Length);
				// Compression is always chosen here, but the flag is still written so a reader can
				// accept either form.
				bool doGZip=true;
				bw.Write(doGZip);
				if(doGZip)
				{
					using(MemoryStream ms=new MemoryStream())
					{
						using(ICSharpCode.SharpZipLib.GZip.GZipOutputStream gzs=new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(ms))
						{
							// The inner gzip stream must not close ms, because ms.Length and its
							// bytes are still needed after the writer is disposed, which flushes
							// the gzip trailer.
							gzs.IsStreamOwner=false;
							using(BinaryWriter gzbw=new BinaryWriter(gzs))
							{
								// prepare throughput
								for(int i=0;i<data.Length;i+=1) gzbw.Write(data[i]);
							}
							// The compressed length is written ahead of the bytes so the reader
							// knows how much to take before decompressing.
							bw.Write((int)ms.Length);
							ms.WriteTo(bw.BaseStream);
						}
					}
				}
				else for(int i=0;i<data.Length;i+=1) bw.Write(data[i]);
			}
			else bw.Write(0);
		}
		#endregion

		#region serialization unmanaged -> managed
		/// <summary>load from xml</summary>
		public void Load(System.Xml.XmlElement signalNode,Stream stream)
		{
			if(signalNode.Name!="Signal") throw new BrivaVikException("Can't load a "+this.GetType().ToString()+" from this XML element.");
			if(signalNode["content"].GetAttribute("xsitype")!=nameof(SignalD))
				throw new BrivaVikException("Can't load a "+this.GetType().ToString()+" from an XML element being of different type.");
			Version v=new Version(signalNode.GetAttribute("version"));
			if(v.Major==1) LoadXmlV1(signalNode,stream);
			else throw new BrivaVikFileVersionException("Can't load a "+this.GetType().ToString()+" at version "+v);
		}
		/// <summary>load version 1.x data</summary>
		protected void LoadXmlV1(System.Xml.XmlElement signalNode,Stream stream)
		{
			try
			{
				LoadXmlVersion1(signalNode,stream);
				// count is read only after the base fields are loaded; any failure, including a
				// missing element, comes back as a single BrivaVikException.
				int n=int.Parse(signalNode["count"].InnerText);
				dataArray=data=new double[n];
				if(n>0) LoadXmlData(signalNode["data"],stream);
			}
			catch(Exception)
			{
				throw new BrivaVikException("Error loading a "+this.GetType().ToString()+" signal at version 1.x");
			}
		}

		#region serialization managed -> unmanaged
		/// <summary>reads stream <i>br</i> to load signal, starting with its type name and version.</summary>
		public void Load(BinaryReader br)
		{
			string fqcn=br.ReadString();
			if(fqcn!=GetType().Name) throw new Exception("Unexpected fqcn ("+GetType().ToString()+" expected)");
			byte major=br.ReadByte(),minor=br.ReadByte();
			if(major==1)
			{
				LoadBinaryV1(br,minor);
			}
			else throw new BrivaVikFileVersionException("Unrecognizable signal file version "+major.ToString()+"."+minor.ToString()+".");
		}
		/// <summary>reads stream <i>br</i> to load signal</summary>
		protected void LoadBinaryV1(BinaryReader br,byte minorVer)
		{
			int n=0;
			try
			{
				LoadData(br);
				// read into memory
				// load in number of stored points
				n=br.ReadInt32();
				// A zero or negative count returns early and leaves data as it was before the
				// load.
				if(n<=0) return;
				bool zipped=false;
				// Minor version 0 has no compression flag and is always uncompressed.
				if(minorVer>0) zipped=br.ReadBoolean();
				// fill that thing up, growing only as far as the stream actually provides samples
				System.Collections.Generic.List<double> samples=new System.Collections.Generic.List<double>();
				if(!zipped)
				{
					Stream bs=br.BaseStream;
					// On a seekable stream the count is checked against the bytes left before
					// reading, so a count that is too large fails at once instead of reading
					// samples one by one until the end.
					if(bs.CanSeek && n>(bs.Length-bs.Position)/sizeof(double)) throw new EndOfStreamException();
					// not packed unpack into array
					for(int i=0;i<n;)
					{
						samples.Add(br.ReadDouble());
						i+=1;
					}
				}
				else
				{
					// packed
					int packedLength=br.ReadInt32();
					Stream bs=br.BaseStream;
					if(packedLength<0 || (bs.CanSeek && packedLength>bs.Length-bs.Position)) throw new EndOfStreamException();
					using(MemoryStream packed=new MemoryStream())
					{
						byte[] buffer=new byte[81920];
						int remaining=packedLength;
						while(remaining>0)
						{
							// Copying stops at the end of the stream even if fewer bytes than
							// packedLength arrived; decompressing then fails and becomes the
							// version exception below.
							int read=bs.Read(buffer,0,Math.Min(buffer.Length,remaining));
							if(read<=0) break;
							packed.Write(buffer,0,read);
							remaining-=read;
						}
						packed.Position=0;
						using(BinaryReader rp=new BinaryReader(new ICSharpCode.SharpZipLib.GZip.GZipInputStream(packed)))
							for(int i=0;i<n;i+=1) samples.Add(rp.ReadDouble());
					}
				}
				dataArray=data=samples.ToArray();
			}
			catch(Exception)
			{
				// Every failure, including truncated data, is reported as a file-version error,
				// and the original exception is dropped.
				throw new BrivaVikFileVersionException("Error loading signal at version 1."+minorVer.ToString()+".");
			}
		}
		#endregion unmanaged -> managed serialization
		#endregion managed -> unmanaged serialization
		#region System.Runtime.Serialization.ISerializable Members

		void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			GetObjectData(info,context);
			info.AddValue("data",data);
			info.AddValue("max",max);
			info.AddValue("min",min);
		}

		#endregion
		#endregion serialization
	}
}
