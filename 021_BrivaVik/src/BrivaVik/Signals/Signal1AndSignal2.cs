using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace BrivaVik.Signals
{
  public abstract class Signal1:Signal, IEnumerable
  {
		#region Operators
    public static Signal1 operator -(Signal1 s)
    { if(s is SignalS) return -(SignalS)s;
      throw new NotImplementedException();
    }
    public static Signal1 operator ~(Signal1 s)
    { if(s is SignalS) return ~(SignalS)s;
      throw new NotImplementedException();
    }
    public static Signal1 operator +(Signal1 s0, Signal1 s1)
    { if(s0 is SignalS && s1 is SignalS) return (SignalS)s0+(SignalS)s1;
      throw new NotImplementedException();
    }
    // result is always positive
    public static Signal1 operator -(Signal1 s0, Signal1 s1)
    { if(s0 is SignalS && s1 is SignalS) return (SignalS)s0-(SignalS)s1;
      if(s0 is SignalF && s1 is SignalF) return (SignalF)s0-(SignalF)s1;
      throw new NotImplementedException();
    }
    public static Signal1 operator &(Signal1 s0, Signal1 s1)
    { if(s0 is SignalS && s1 is SignalS) return (SignalS)s0&(SignalS)s1;
      throw new NotImplementedException();
    }
    public static Signal1 operator *(Signal1 s, double scale)
    { if(s is SignalS) return (SignalS)s*scale;
      throw new NotImplementedException();
    }
    public static Signal1 operator /(Signal1 s, double scale)
    { if(s is SignalS) return (SignalS)s/scale;
      throw new NotImplementedException();
    }
    public static Signal1 operator >>(Signal1 s, int i)
    { if(s is SignalS) return (SignalS)s>>i;
      throw new NotImplementedException();
    }
    public static Signal1 operator <<(Signal1 s, int i)
    { if(s is SignalS) return (SignalS)s<<i;
      throw new NotImplementedException();
    }
		#endregion
		public static Signal Load(BinaryReader br)
		{ throw new NotImplementedException();
		}
		#region Constructors
		public Signal1():base() {}
		protected Signal1(Signal1 s):base(s) {}
		protected Signal1(SerializationInfo info, StreamingContext context):
		  base(info, context) {}
		#endregion

		#region Virtuals
		#region Get
		public abstract RangeD GetRangeY(RangeD rangeX);
		public abstract RangeD GetRangeY(double start, double end);
    public virtual double Average()
    { throw new NotImplementedException();
    }
    public virtual double Average(RangeD rangeX)
    { throw new NotImplementedException();
    }
		#region IEnumerable
		// Extending classes should always override this method
		IEnumerator IEnumerable.GetEnumerator()
    { if(sampleCount==0) yield break;
			// Unwrapped data is one run from dataStart, so a single loop covers every sample.
			if(!IsWrapped)
			{ for(int i=dataStart; i<dataStart+sampleCount; i++)
					yield return dataArray.GetValue(i);
				yield break;
			}
			for(int i=dataStart; i<dataArray.Length; i++)
				yield return dataArray.GetValue(i);
      // Remainder of the wrapped part: with length 8, dataStart 6 and 5 samples, end is 3, so
      // indexes 6,7 then 0,1,2 are yielded.
      int end = (dataStart+sampleCount)%dataArray.Length;
			for(int i=0; i<end; i++)
				yield return dataArray.GetValue(i);
    }
		#endregion
		#region Indexed (public)
    public abstract double GetValue(int x);
    public virtual double GetValue(double x)
    { return GetValue(ConvertX(x));
    }

    // Extending classes should always override this method
    public virtual IEnumerator DataInRange(RangeD rangeX)
    { RangeI[] ranges = GetIndexC(rangeX);
      // Two ranges mean the requested span crosses the end of the buffer; the first covers the
      // tail and the second starts at index 0.
      if(ranges.Length==2)
      { for(int i=ranges[0].Low; i<=ranges[0].High; i++)
          yield return dataArray.GetValue(i);
        for(int i=ranges[1].Low; i<=ranges[1].High; i++)
          yield return dataArray.GetValue(i);
      }
      else for(int i=ranges[0].Low; i<=ranges[0].High; i++)
          yield return dataArray.GetValue(i);
		}
		#endregion
		#region Indexed (Circular)
    public virtual object[] ReadC(int count)
		{ throw new NotImplementedException();
		}
		/// <summary>
		/// Returns physical indexes into dataArray, adjusted by dataStart, whereas GetIndex returns
		/// logical sample indexes from the start of the signal.
		/// </summary>
		public virtual RangeI[] GetIndexC(RangeD rangeX)
    { if(!RangeX.Includes(rangeX)) throw new ArgumentOutOfRangeException("GetIndex");
      // Converts the x range into buffer indexes relative to the physical start. Index ranges from
      // RangeI are inclusive at both ends.
      RangeI range = RangeI.Round((rangeX-x.Offset)/x.Scale)+dataStart;
      // When the high index passes the array end the range is split into a tail run and a head
      // run, and callers must walk both in order.
      if(range.High>=dataArray.Length)
        return new RangeI[2] { new RangeI(range.Low,dataArray.Length-1),
          new RangeI(0,range.High-dataArray.Length)};
      return new RangeI[1] {range};
    }
		/// <summary>
		/// Logical index range counted from the first sample, ignoring dataStart; not usable
		/// directly on a wrapped dataArray.
		/// </summary>
		public virtual RangeI GetIndex(RangeD rangeX)
    { if(!RangeX.Includes(rangeX)) throw new ArgumentOutOfRangeException("rangeX");
      return RangeI.Round((rangeX-x.Offset)/x.Scale);
    }
		#endregion
		#endregion
		#region Set
		#region Indexed (public)
    public virtual void SetValue(double x, double v)
    { SetValue(ConvertX(x), v);
    }
    public virtual double SetValue(int x, double v)
    { throw new NotImplementedException();
    }
		#endregion
		#region Indexed (Circular)
		// Every code in the class should be using WriteC or ReadC
		// unless it assumes dataStart is always 0
    /// <summary>Resets the start so that the data is stored sequentially.
    /// Use this method if there is a possibility of another object
    /// using the data since WriteC does not behave like a typical circular buffer.
    /// </summary>
    /// <seealso cref="WriteC(Array,int,int)"/>
    public virtual void UnwrapC()
    { if(dataArray==null||dataStart==0) return;
      // With no samples there is nothing to move; only the start is reset.
      if(sampleCount==0) { dataStart=0; return;}
      // Copy data so that it start from stat = 0
      int l0 = sampleCount;
      int l1 = 0;
      Array temp = null;
      // save the data that will be overwritten
      if(IsWrapped)
      { l1 = dataStart+sampleCount-dataArray.Length;
        // The temporary array takes the element type of a stored sample, so it matches what
        // dataArray holds.
        temp = Array.CreateInstance(dataArray.GetValue(dataStart).GetType(),l1);
        // The wrapped head at index 0 is saved first because moving the tail down to index 0
        // overwrites it.
        Array.Copy(dataArray,0,temp,0,l1);
        l0 = sampleCount-l1;
      }
      // Array.Copy copes with overlapping source and destination, so the tail can move down within
      // the same array.
      Array.Copy(dataArray,dataStart,dataArray,0,l0);
      // restore the saved data
      if(l1>0) Array.Copy(temp,0,dataArray,l0,l1);
      // After this every sample sits at 0..sampleCount-1 in order, which is what code assuming
      // dataStart is 0 relies on.
      dataStart = 0;
    }
    /// <summary>Writes elements onto the signal.
    /// Stores data sequentially if the existing data is not wrapped.
    /// Stores data circularly if the existing data is wrapped.
    /// </summary>
    /// <remarks>
    /// If the existing data is not wrapped and the remaining capacity is sufficient, 
    /// the new data is stored sequentially.
    /// sampleCount is increased by the number of elements added.
    /// dataStart remains unchanged until sampleCount equals to the maximum capacity.
    /// If the existing data is not wrapped and the remaining capacity is insufficient, 
    /// the existing data is overwritten so that it is wrapped.
    /// dataStart is set to point to the empty elements, 
    /// and sampleCount equals to the maximum capacity.
    /// If the existing data is wrapped,
    /// it overwrites the existing data circularly.
    /// dataStart is increased by the number of overwritten elements.
    /// sampleCount remains the same unless an optional parameter, count, is greater than
    /// the maximum capacity.
    /// If count is not less than the maximum capacity,
    /// only the last elements that fit the capacity are kept,
    /// dataStart is set to 0 and sampleCount equals to the maximum capacity.
    /// 
    /// While the elements are added, the increasing part of the signal is
    /// always in the rear.
    /// When the end of the continuous part of the element array reaches the
    /// end of the array, the new elements are placed on the beginning of the
    /// elemnt array. Thus, the increasing part of the signal is wrapped.
    /// Once wrapped, the "dataStart" indicates the first element of
    /// the signal.
    /// As new data replaces the oldest data,the dataStart keeps increasing.
    /// </remarks>
    /// <seealso cref="UnwrapC()"/>
    public virtual void WriteC(Array values)
    { WriteC(values,0,values.Length);
    }
    /// <summary>
    /// Writes elements onto the signal.
    /// See the description of the function WriteC(Array values).
    /// </summary>
    /// <param name="values">Array including the values</param>
    /// <param name="offset">index in the array where the first value is located</param>
    /// <param name="count">number of values</param>
    /// <remarks>
    /// If offset is 0 and count is values.Length, 
    /// it is equivalent to calling WriteC(values).
    /// </remarks>
    public virtual void WriteC(Array values, int offset, int count)
    { if(values==null)
        throw new ArgumentNullException("values");
      // Checked before the type test so that a bad offset or count is reported even when types
      // differ.
      if(offset+count>values.Length)
        throw new IndexOutOfRangeException();
      if(values.Length==0) return;
      // Array.Copy needs matching element types here; a double[] written into a short[] buffer is
      // rejected rather than converted.
      if(values.GetType()!=dataArray.GetType())
        throw new ArgumentException("values is "+values.GetType().Name
            +" while dataArray is "+dataArray.GetType().Name,"values");
      // If count is greater than dataArray.Length,
      // only the last portion of the values are saved.
      if(count>=dataArray.Length)
      { dataStart = 0;
        // The x axis origin moves forward by the count of samples dropped, keeping sample 0 mapped
        // to the oldest retained sample.
        x.Offset+=(sampleCount+count-dataArray.Length)*x.Scale;
        sampleCount = dataArray.Length;
        // Only the last dataArray.Length values are copied: with capacity 4 and count 10 from
        // offset 0, values 6..9 are kept.
        Array.Copy(values,
          offset+count-sampleCount,dataArray,dataStart,sampleCount);
      }
      else
      { int pos = (dataStart+sampleCount)%dataArray.Length;
        // Fits without crossing the array end, so one copy is enough.
        if(pos+count<=dataArray.Length)
          Array.Copy(values,offset,dataArray,pos,count);
        else
        { int len = dataArray.Length-pos;
          // The first part fills up to the array end and the remainder continues from index 0.
          Array.Copy(values,offset,dataArray,pos,len);
          Array.Copy(values,offset+len,dataArray,0,count-len);
        }
        // A full buffer drops as many oldest samples as were written, so the start and the x
        // origin both advance by count.
        if(sampleCount==dataArray.Length)
        { dataStart = (dataStart+count)%dataArray.Length;
          x.Offset+=count*x.Scale;
        }
        else if(sampleCount+count<=dataArray.Length)
            sampleCount+=count;
        else
        { dataStart = (dataStart+sampleCount+count-dataArray.Length)%dataArray.Length;
          x.Offset+=(sampleCount+count-dataArray.Length)*x.Scale;
          sampleCount = dataArray.Length;
        }
      }
      // Derived state is marked stale after every write.
      Invalidate();
    }
		#endregion
		#endregion
		#endregion
    #region Protected methods
    // Extending classes should always override this method
    protected void GetObjectData(SerializationInfo info, StreamingContext context)
    { base.GetObjectData(info, context);
    }
    #endregion
  }

  public abstract class Signal2:Signal
  {
		#region Operators
		#endregion
		#region Static Methods
		public static Signal Load(BinaryReader br)
		{ throw new NotImplementedException();
		}
		#endregion
		#region Protected fields
		protected SignalAxis z = new SignalAxis();
		#endregion
		#region Constructors
		public Signal2():base() {}
		protected Signal2(Signal2 s):base(s)
    { z = s.z.Clone();
    }
		#endregion
		#region Properties
    public virtual double OffsetZ
    { get {return z.Offset;}
      set { z.Offset = value;}
    }
    ///<summary>Scale of value percent</summary>
    public virtual double ScaleZ
    { get {return z.Scale;}
      set { z.Scale = value;}
    }
    public override RangeD RangeY
    { get {return new RangeD(ConvertY(0),ConvertY(dataArray.GetLength(1)-1));}}
    public virtual UnitBase UnitZ
    { get {return z.Unit;}
      set { z.Unit = value;}
    }
    #endregion
    #region Protected Methods
    #region Abstract properties
    public abstract RangeD RangeZ { get;}
    #endregion
    protected virtual double ConvertY(int y)
    { return this.y.Offset+y*this.y.Scale;
    }
    /// <summary>
    /// Truncates toward zero, so a y between two grid lines maps to the lower index for positive
    /// offsets.
    /// </summary>
    protected virtual int ConvertY(double y)
    { return (int)((y-this.y.Offset)/this.y.Scale);
    }
    #endregion
  }
  public class Signal2D:Signal2 
	{
		#region Static Fields
		#endregion
		#region Static Methods
    public static SignalD Convert(Signal  s)
    { if(s==null) return null; 
      if(s is SignalD) return (SignalD)s;
      if(s is SignalS) return new SignalD((SignalS)s);
      if(s is SignalI) return new SignalD((SignalI)s);
      if(s is SignalF) return new SignalD((SignalF)s);
      throw new Exception("Cannot Convert "+s.GetType()+" to Array");
    }
		#endregion
		#region Fields
    ///<summary>Indexing Syntax: Data[x,y];</summary>
    protected double[,] data;
    protected double max, min;
		#endregion
		#region Constructors
    public Signal2D():base() {}
    public Signal2D(Signal2D s):this(s,true) {}
    protected Signal2D(Signal2D s, bool copyData):base(s)
    { if(copyData)
      { dataArray=data=(double[,])s.data.Clone();
        max=s.max; min=s.min;
      }
      else updated = false;
    }
    public Signal2D(int lengthX, int lengthY):this()
    { if(lengthX<1||lengthY<1)
        throw new ArgumentOutOfRangeException("lengthX or lengthY",
          "Must be greater than 1");
      dataArray=data=new double[lengthX,lengthY];
    }
    public Signal2D(int lengthX, int lengthY, double scaleX, double scaleY)
      :this(lengthX,lengthY)
    { x.Scale = scaleX;
      y.Scale = scaleY;
    }
    public Signal2D(int lengthX, int lengthY, RangeD rangeX, RangeD rangeY)
      :this(lengthX,lengthY)
    { x.Offset = rangeX.Low;
      // Scale divides by the count, not count-1: a range of length 10 over 5 samples gives 2 per
      // step.
      x.Scale = rangeX.Length/lengthX;
      y.Offset = rangeY.Low;
      y.Scale = rangeY.Length/lengthY;
    }
    public Signal2D(int lengthX, int lengthY, double scaleX, double scaleY,
      double[,] data):this(lengthX,lengthY,scaleX,scaleY)
    { min = max = data[0,0];
      // The incoming array is copied into the newly allocated grid; its dimensions must not exceed
      // lengthX by lengthY.
      for(int c=0; c<data.GetLength(1); c++)
        for(int r=0; r<data.GetLength(0); r++)
        { double value = data[r,c];
          this.data[r,c]=value;
          max = max>value?max:value;
          min = min<value?min:value;
        }
      // Leaves updated false even though min and max were just found, so RangeZ recomputes them
      // once on first use.
      updated = false;
    }
    #endregion
    #region Properties
    ///<summary> Property <c>ScaleZ</c> determines the distance betwen each
    /// z value.
    /// This property cannot be modified.</summary>
    public override double ScaleZ // percent
    { get {return z.Scale;}
      set {throw new NotSupportedException();}
    }
    public override RangeD RangeX
    { get {return new RangeD(ConvertX(0), ConvertX(data.GetLength(0)));}}
    public override RangeD RangeY
    { get {return new RangeD(ConvertY(0), ConvertY(data.GetLength(1)));}}
    public override RangeD RangeZ
    { get { if(!updated) Update(); return new RangeD(min,max);}}
    public override UnitBase UnitZ
    { get {return z.Unit;}
      set { z.Unit = value;}
    }
    public double[,] Data
    { set{ if(value==null) throw new ArgumentNullException();
        dataArray=data=value;
        updated = false;
      } 
      get {return data;}
    }
    public Signal2D Clone()
    { return (Signal2D)clone();
    }
    ///<summary>Clones this, Copies everything except its data, and returns the new instance</summary>
    public Signal2D CloneEmpty()
    { return (Signal2D)cloneEmpty();
    }
    #endregion
    #region Public Methods
    #region Update
    public override void Update()
    { if(data!=null)
        if(data.GetLength(0)>0)
          if(data.GetLength(1)>0)
          { min = max = data[0,0];
            for(int c=0; c<data.GetLength(1); c++)
              for(int r=0; r<data.GetLength(0); r++)
              { max = Math.Max(max,data[r,c]);
                min = Math.Min(min,data[r,c]);
              }
          }
      // Set even when data is null or empty, so min and max keep their previous values in that
      // case.
      updated = true;
    }
    #endregion
    #region Length
    public override void Resize(int newSize)
    { throw new NotImplementedException();
    }
		#endregion
		#region Modify
		#region Nondestructive
		#region Draw
    public override void Draw(Graphics g, Rectangle canvas, 
      RangeD rangeX, RangeD rangeY, 
      Rectangle clip, Pen pen, DrawingMethods method)
    {
    }
		#endregion
		#region Invert
		public override void Invert()
		{ throw new NotImplementedException();
		}
		#endregion
		#region Stretch
		public override void Stretch(double scale, double center)
		{ throw new NotImplementedException();
		}
		#endregion
		#region TruncateIndex
		public void TruncateX(double low, double high)
		{
		}
		public void TruncateY(double low, double high)
		{ RangeD rangeY = RangeY;
			// Requested bounds are clamped to the current y range before the new height is
			// computed.
			RangeD newRangeY = new RangeD(rangeY.Limit(low),rangeY.Limit(high));
			
			int start = 0;
			// First column kept: with y offset 0, scale 0.5 and low 1.5, start is 3.
			if(newRangeY.Low!=rangeY.Low) start = (int)((newRangeY.Low-rangeY.Low)/y.Scale);
			// Truncating division, so a partial last step is dropped: length 2.2 with scale 0.5
			// gives 4 columns.
			int newHeight = (int)(newRangeY.Length/y.Scale);
			
			double[,] tempData = 
				new double[data.GetLength(0), newHeight];
			for(int x=0; x<data.GetLength(0); x++)
				for(int y=0; y<tempData.GetLength(1); y++)
					tempData[x,y] = data[x,start+y];

			// The y origin becomes the clamped low bound, so a low below the range keeps the old origin.
			y.Offset = newRangeY.Low;
			// Goes through the Data setter so dataArray follows the new array and the value range
			// is recomputed.
			Data = tempData;
    }
    #endregion 
		#region ExtendLeft
		public override void ExtendLeft(int numSamples, double value)
		{ throw new NotImplementedException();
		}
		#endregion
		#region ExtendRight
		public override void ExtendRight(int numSamples, double value)
		{ throw new NotImplementedException();
		}
		#endregion
    #region TruncateLeft
    public override void TruncateLeft(int numSamples)
    { throw new NotImplementedException();
    }
    #endregion
    #region TruncateRight
    public override void TruncateRight(int numSamples)
    { throw new NotImplementedException();
    }
    #endregion
		#endregion
		#endregion
    #endregion
    #region Protected Methods
    #region Clone methods
    protected override Signal clone()
    { return new Signal2D(this,true);
    }
    protected override Signal cloneEmpty()
    { return new Signal2D(this,false);
    }
    #region Added to implement resample()
    protected override Signal cloneEmpty(int capacity)
    {
	    // The clone starts from a copy with no data; its grid has capacity columns of x and no y
	    // columns.
	    Signal2D tempSignal = new Signal2D(this, false);
			tempSignal.data = new double[capacity, 0];
			tempSignal.sampleCount = capacity;
      return tempSignal;
    }
    protected override Signal resample(int numSamples)
    { throw new NotSupportedException();
    }
    #endregion
		#endregion
    #endregion
    public override void Save(BinaryWriter bw)
    { throw new NotImplementedException();
    }
    public override void Scale(double scale)
    { throw new NotImplementedException();
    }
	}
  public class Signal2F:Signal2 
	{
    #region Static Fields
    #endregion
    #region Static Methods
    public static SignalD Convert(Signal  s)
    { if(s==null) return null; 
      // Converts into a one-dimensional double signal, the same as Signal2D.Convert.
      if(s is SignalD) return (SignalD)s;
      if(s is SignalS) return new SignalD((SignalS)s);
      if(s is SignalI) return new SignalD((SignalI)s);
      if(s is SignalF) return new SignalD((SignalF)s);
      throw new Exception("Cannot Convert "+s.GetType()+" to SignalD");
    }
    #endregion
    #region Fields
    ///<summary>Indexing Syntax: Data[x,y];</summary>
    protected float[,] data;
    protected float max, min;
    #endregion
    #region Constructors
    public Signal2F():base() {}
    public Signal2F(Signal2F s):this(s,true) {}
    protected Signal2F(Signal2F s, bool copyData):base(s)
    { if(copyData)
      { dataArray=data=(float[,])s.data.Clone();
        max=s.max; min=s.min;
      }
      else updated = false;
    }
    public Signal2F(int lengthX, int lengthY):this()
    { if(lengthX<1||lengthY<1)
        throw new ArgumentOutOfRangeException("lengthX or lengthY",
          "Must be greater than 1");
      dataArray=data=new float[lengthX,lengthY];
    }
    public Signal2F(int lengthX, int lengthY, double scaleX, double scaleY)
      :this(lengthX,lengthY)
    { x.Scale = scaleX;
      y.Scale = scaleY;
    }
    public Signal2F(int lengthX, int lengthY, RangeD rangeX, RangeD rangeY)
      :this(lengthX,lengthY)
    { x.Offset = rangeX.Low;
      // Same step rule as Signal2D: range length divided by sample count.
      x.Scale = rangeX.Length/lengthX;
      y.Offset = rangeY.Low;
      y.Scale = rangeY.Length/lengthY;
    }
    public Signal2F(int lengthX, int lengthY, double scaleX, double scaleY,
      float[,] data):this(lengthX,lengthY,scaleX,scaleY)
    { min = max = data[0,0];
      for(int c=0; c<data.GetLength(1); c++)
        for(int r=0; r<data.GetLength(0); r++)
        { float value = data[r,c];
          this.data[r,c]=value;
          max = max>value?max:value;
          min = min<value?min:value;
        }
      updated = false;
    }
    #endregion
    #region Properties
    public override RangeD RangeZ
    { get { if(!updated) Update(); return new RangeD(min,max);}}
    public float[,] Data
    { set{ if(value==null) throw new ArgumentNullException();
        dataArray=data=value;
        updated = false;
      } 
      get {return data;}
    }
    public Signal2F Clone()
    { return (Signal2F)clone();
    }
    ///<summary>Clones this, Copies everything except its data, and returns the new instance</summary>
    public Signal2F CloneEmpty()
    { return (Signal2F)cloneEmpty();
    }
    #endregion
    #region Public Methods
    #region Update
    public override void Update()
    { if(data!=null)
        if(data.GetLength(0)>0)
          if(data.GetLength(1)>0)
          { min = max = data[0,0];
            for(int c=0; c<data.GetLength(1); c++)
              for(int r=0; r<data.GetLength(0); r++)
              { max = Math.Max(max,data[r,c]);
                min = Math.Min(min,data[r,c]);
              }
          }
      updated = true;
    }
    #endregion
    #region Length
    public override void Resize(int newSize)
    { throw new NotImplementedException();
    }
    #endregion
    #region Modify
    #region Nondestructive
    #region Draw
    public override void Draw(Graphics g, Rectangle canvas, 
      RangeD rangeX, RangeD rangeY, 
      Rectangle clip, Pen pen, DrawingMethods method)
    { throw new NotImplementedException();
    }
    #endregion
    #region Invert
    public override void Invert()
    { throw new NotImplementedException();
    }
    #endregion
    #region Stretch
    public override void Stretch(double scale, double center)
    { throw new NotImplementedException();
    }
    #endregion
    #region TruncateIndex
    public void TruncateX(double low, double high)
    {
    }
    public void TruncateY(double low, double high)
    { RangeD rangeY = RangeY;
      RangeD newRangeY = new RangeD(rangeY.Limit(low),rangeY.Limit(high));
      
      int start = 0;
      if(newRangeY.Low!=rangeY.Low) start = (int)((newRangeY.Low-rangeY.Low)/y.Scale);
      // Truncating division drops a partial last step, as in Signal2D.TruncateY.
      int newHeight = (int)(newRangeY.Length/y.Scale);
      
      float[,] tempData = 
        new float[data.GetLength(0), newHeight];
      for(int x=0; x<data.GetLength(0); x++)
        for(int y=0; y<tempData.GetLength(1); y++)
          tempData[x,y] = data[x,start+y];

      y.Offset = newRangeY.Low;
      // Goes through the Data setter so dataArray follows and the range is recomputed.
      Data = tempData;
    }
    #endregion 
    #region ExtendLeft
    public override void ExtendLeft(int numSamples, double value)
    { throw new NotImplementedException();
    }
    #endregion
    #region ExtendRight
    public override void ExtendRight(int numSamples, double value)
    { throw new NotImplementedException();
    }
    #endregion
    #region TruncateLeft
    public override void TruncateLeft(int numSamples)
    { throw new NotImplementedException();
    }
    #endregion
    #region TruncateRight
    public override void TruncateRight(int numSamples)
    { throw new NotImplementedException();
    }
    #endregion
    #endregion
    #endregion
    #endregion
    #region Protected Methods
    #region Clone methods
    protected override Signal clone()
    { return new Signal2F(this,true);
    }
    protected override Signal cloneEmpty()
    { return new Signal2F(this,false);
    }
    #region Added to implement resample()
    protected override Signal cloneEmpty(int capacity)
    {
      Signal2F tempSignal = new Signal2F(this, false);
      tempSignal.data = new float[capacity, 0];
      tempSignal.sampleCount = capacity;
      return tempSignal;
    }
    protected override Signal resample(int numSamples)
    { throw new NotSupportedException();
    }
    #endregion
    #endregion
    #endregion
    public override void Save(BinaryWriter bw)
    { throw new NotImplementedException();
    }
    public override void Scale(double scale)
    { throw new NotImplementedException();
    }
  }
}
