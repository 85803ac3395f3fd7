/*
 * Defines the abstract base for sampled signals: a data array seen through a start index and a
 * sample count, plus an x and a y axis that each hold an offset, a scale and a unit. Subclasses
 * supply the element-type work: drawing, scaling, extending, truncating, cloning and binary
 * saving. The base routes mixed-type arithmetic to a common subclass, dispatches the static
 * helpers by runtime type, and turns time-based extend and truncate calls into sample counts.
 * Binary loading peeks at a leading type name to pick a subclass constructor, which reads its
 * header through LoadData; SaveData writes that header.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using BrivaVik.Ranges;
using ICSharpCode.SharpZipLib.GZip;
using BrivaVik.Units;
using Converters;

namespace BrivaVik.Signals
{

[Serializable]
public abstract class Signal : BrivaVik.IChangeable
{
	/// <summary>
	/// Sample k of the window sits at x.Offset + k*x.Scale. The y axis holds the vertical offset,
	/// scale and unit that LoadVer_1 and SaveData persist.
	/// </summary>
	protected SignalAxis x = new SignalAxis();
	protected SignalAxis y = new SignalAxis();
	/// <summary>
	/// dataStart and sampleCount describe the live window inside the array. When
	/// dataStart+sampleCount runs past the array length, the window wraps to index 0 (see IsWrapped
	/// and ConvertX).
	/// </summary>
	protected int dataStart;
	protected int sampleCount;
	/// <summary>
	/// Set only through the dataArray property, which resets dataStart and sampleCount to match.
	/// LoadXmlData writes into it directly by byte offset.
	/// </summary>
	private System.Array _dataArray;
	/// <summary>
	/// Cleared by Invalidate and copied by the copy constructor and by serialization; subclasses
	/// decide when it becomes true again.
	/// </summary>
	protected bool updated;
	/// <summary>
	/// Kept non-null because the Text setter rejects null, and the copy constructor and SaveData
	/// use it directly.
	/// </summary>
	protected string text = "";
	protected object tag;

	#region Abstract
	public abstract RangeD RangeY{get;}
	public abstract void Update();
	public abstract void Resize(int newSize);
	public abstract void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip,Pen pen, DrawingMethods method); 
	public abstract void Invert();
	public abstract void Scale(double scale);
	public abstract void Stretch(double scale, double center);
	public abstract void ExtendLeft(int numSamples, double value);
	public abstract void ExtendRight(int numSamples, double value);
	public abstract void TruncateLeft(int numSamples);
	public abstract void TruncateRight(int numSamples);
	protected abstract Signal clone();
	protected abstract Signal cloneEmpty();
	protected abstract Signal cloneEmpty(int capacity);
	protected abstract Signal resample(int numSamples);
	public abstract void Save(BinaryWriter bw);
	
	#endregion
	#region Operators

	//-
	public static Signal operator -(Signal s)
	{
		// Negation exists only for SignalS; any other subclass throws.
		if(s is SignalS)
			return -(SignalS)s;
		else
			throw new NotImplementedException();
	}

	//~
	public static Signal operator ~(Signal s)
	{
		// Bitwise complement is likewise defined only for SignalS.
		if(s is SignalS)
			return ~(SignalS)s;
		else
			throw new NotImplementedException();
	}
	
	//+
	public static Signal operator +(Signal s0, Signal s1)
	{
		if(s0 == null)
			throw new ArgumentNullException(ResourceTable.GetValue(3654));
		if(s1 == null)
			throw new ArgumentNullException(ResourceTable.GetValue(3649));

		// Both operands are converted to the first type in the order SignalD, SignalF, SignalI,
		// SignalS, SignalSB, SignalB that either of them has. For example, a SignalS plus a
		// SignalF is added as two SignalF values. A pair containing none of these types throws.
		if(s0 is SignalD || s1 is SignalD)
			return SignalD.Convert(s0)+SignalD.Convert(s1);
		if(s0 is SignalF || s1 is SignalF)
			return SignalF.Convert(s0)+SignalF.Convert(s1);
		else if(s0 is SignalI || s1 is SignalI)
			return SignalI.Convert(s0)+SignalI.Convert(s1);
		else if(s0 is SignalS || s1 is SignalS)
			return SignalS.Convert(s0)+SignalS.Convert(s1);
		else if(s0 is SignalSB || s1 is SignalSB)
			return SignalSB.Convert(s0)+SignalSB.Convert(s1);
		else if(s0 is SignalB || s1 is SignalB)
			return SignalB.Convert(s0)+SignalB.Convert(s1);
		else throw new NotImplementedException();
	}

	//+ double
	public static Signal operator +(Signal s,double offset)
	{
		if(s == null)
			throw new ArgumentNullException(ResourceTable.GetValue(3680));
		// Works on a clone, so the operand is left unchanged. The result depends on the subclass
		// overriding Add(double), which throws NotImplementedException in this base class.
		Signal r = s.Clone();
		r.Add(offset);
		return r;
	}

	// double +
	public static Signal operator +(double offset,Signal s)
	{
		// Same as the other order, since adding an offset does not depend on operand order.
		Signal r = s.Clone();
		r.Add(offset);
		return r;
	}

	//-
	public static Signal operator -(Signal s0, Signal s1)
	{
		if(s0 == null)
			throw new ArgumentNullException(ResourceTable.GetValue(3600));
		if(s1 == null)
			throw new ArgumentNullException(ResourceTable.GetValue(3590));

		// Uses the same type-promotion order as operator +.
		if(s0 is SignalD || s1 is SignalD)
			return SignalD.Convert(s0)-SignalD.Convert(s1);
		if(s0 is SignalF || s1 is SignalF)
			return SignalF.Convert(s0)-SignalF.Convert(s1);
		else if(s0 is SignalI || s1 is SignalI)
			return SignalI.Convert(s0)-SignalI.Convert(s1);
		else if(s0 is SignalS || s1 is SignalS)
			return SignalS.Convert(s0)-SignalS.Convert(s1);
		else if(s0 is SignalSB || s1 is SignalSB)
			return SignalSB.Convert(s0)-SignalSB.Convert(s1);
		else if(s0 is SignalB || s1 is SignalB)
			return SignalB.Convert(s0)-SignalB.Convert(s1);
		else throw new NotImplementedException();
	}

	//&
	public static Signal operator &(Signal s0, Signal s1)
	{
		// Both operands must be SignalS; every other combination throws.
		if(s0 is SignalS)
			if(s1 is SignalS)
				return ((SignalS)s0)&((SignalS)s1);
			else
				throw new NotImplementedException();
		else
			throw new NotImplementedException();
	}

	//	*
	public static Signal operator *(Signal s,double scale)
	{
		// Scaling runs on a clone through the subclass's Scale, so s is left untouched.
		Signal r = s.Clone();
		r.Scale(scale);
		return r;
	}

	// /
	public static Signal operator /(Signal s,double scale)
	{
		Signal r = s.Clone();
		// Division is scaling by the reciprocal: dividing by 4 becomes Scale(0.25).
		r.Scale(1/scale);
		return r;
	}

	// >>
	public static Signal operator >>(Signal s, int i)
	{
		// Shifts are defined only for SignalS.
		if(s is SignalS)
			return ((SignalS)s)>>i;
		else
			throw new NotImplementedException();
	}

	// <<
	public static Signal operator <<(Signal s, int i)
	{
		if(s is SignalS)
			return ((SignalS)s)<<i;
		else
			throw new NotImplementedException();
	}

	#endregion

	#region Static Methods
	public static Signal LoadOne(Stream fileStream)
	{
		// Disposing the reader also closes fileStream, so the caller cannot go on using that
		// stream after this call.
		using(BinaryReader br = new BinaryReader(fileStream))
		{
			try
			{
				return LoadOne(br);
			}
			finally
			{
				br.Close();
			}
		}
	}

	public static Signal LoadOne(BinaryReader br)
	{
		// Peeks at the first byte and then at the length-prefixed type name, rewinding after each.
		// The chosen subclass constructor therefore reads the record from its start, type name
		// included. The first byte is the start of the string's length prefix, and it is checked
		// against a limit before the name is read.
		long position = br.BaseStream.Position;
		if(br.ReadByte() > ArrayCache.GetInt32(28))
			throw new Exception(ResourceTable.GetValue(3636));
		br.BaseStream.Position = position;
		string typeName = br.ReadString();
		br.BaseStream.Position = position;

		// One type name yields null instead of a signal.
		if(typeName == ResourceTable.GetValue(3395))
			return null;
		if(typeName == ResourceTable.GetValue(3434))
			return new SignalS(br);
		if(typeName == ResourceTable.GetValue(3426))
			return new SignalUS(br);
		if(typeName == ResourceTable.GetValue(3355))
			return new SignalI(br);
		if(typeName == ResourceTable.GetValue(3347))
			return new SignalF(br);
		if(typeName == ResourceTable.GetValue(3329))
			return new SignalD(br);
		// Unknown type names throw, with the name appended to the message.
		throw new Exception(ResourceTable.GetValue(3385) + typeName);
	}

	public static Signal[] Load(string filename)
	{
		// Opens the file read-only; the stream is closed through the reader whether loading
		// succeeds or fails.
		using(BinaryReader br = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read)))
		{
			Signal[] signals = null;
			try
			{
				signals = Load(br);
			}
			finally
			{
				br.Close();
			}
			return signals;
		}
	}

	public static Signal[] Load(BinaryReader br)
	{
		long position = br.BaseStream.Position;
		try
		{
			// Input starts either with a collection marker string, followed by a count and that
			// many records, or with a single record. In the single-record case the stream is
			// rewound and read as one signal.
			if(br.ReadString() == ResourceTable.GetValue(3273))
			{
				int count = br.ReadInt32();
				// The count is checked against the bytes left in the stream, so a corrupt count
				// cannot allocate a huge array. Each record starts with a string of at least one
				// byte, so 100 remaining bytes allow at most 100 entries.
				if(count < 0 || count > br.BaseStream.Length - br.BaseStream.Position)
					throw new InvalidDataException();
				Signal[] signals = new Signal[count];
				for(int i = 0; i < count; i++)
					signals[i] = LoadOne(br);
				return signals;
			}
			br.BaseStream.Position = position;
			Signal[] single = new Signal[1];
			single[0] = LoadOne(br);
			return single;
		}
		catch(Exception ex)
		{
			// On any failure the stream is put back where it started, and the error is wrapped
			// with the original as its inner exception.
			br.BaseStream.Position = position;
			throw new Exception(ResourceTable.GetValue(3316), ex);
		}
	}

	/// <summary>
	/// FileMode.Create overwrites an existing file.
	/// </summary>
	public static void Save(string filename, Signal s)
	{
		using(BinaryWriter bw = new BinaryWriter(new FileStream(filename, FileMode.Create, FileAccess.Write)))
		{
			try
			{
				s.Save(bw);
			}
			finally
			{
				bw.Close();
			}
		}
	}

	public static void Save(string filename, ICollection<Signal1> l)
	{
		using(BinaryWriter bw = new BinaryWriter(new FileStream(filename, FileMode.Create, FileAccess.Write)))
		{
			try
			{
				Save(bw, l);
			}
			finally
			{
				bw.Close();
			}
		}
	}

	public static void Save(BinaryWriter bw, ICollection<Signal1> l)
	{
		// Layout is a marker string, the count as an Int32, then each entry in enumeration order.
		bw.Write(ResourceTable.GetValue(3233));
		bw.Write(l.Count);
		foreach(Signal1 item in l)
			Save(bw, item);
	}

	public static void Save(string filename, ICollection<Signal> l)
	{
		using(BinaryWriter bw = new BinaryWriter(new FileStream(filename, FileMode.Create, FileAccess.Write)))
		{
			try
			{
				Save(bw, l);
			}
			finally
			{
				bw.Close();
			}
		}
	}

	public static void Save(BinaryWriter bw, ICollection<Signal> l)
	{
		bw.Write(ResourceTable.GetValue(3155));
		bw.Write(l.Count);
		// Each entry writes itself through its subclass's Save, in enumeration order.
		foreach(Signal item in l)
			item.Save(bw);
	}

	public static void Save(BinaryWriter bw, Signal s)
	{
		// A null signal is written as a placeholder string instead of a record, so the count
		// written by a collection save still matches the number of entries.
		if(s == null)
		{
			bw.Write(ResourceTable.GetValue(3100));
			return;
		}
		s.Save(bw);
	}

	public static double Average(Signal s)
	{
		if(s == null)
			throw new ArgumentNullException(ResourceTable.GetValue(3083));
		// Dispatches to the matching subclass's static Average; other types throw
		// NotSupportedException.
		if(s is SignalUS)
			return SignalUS.Average((SignalUS)s);
		if(s is SignalS)
			return SignalS.Average((SignalS)s);
		if(s is SignalI)
			return SignalI.Average((SignalI)s);
		if(s is SignalF)
			return SignalF.Average((SignalF)s);
		if(s is SignalD)
			return SignalD.Average((SignalD)s);
		throw new NotSupportedException();
	}

	/// <summary>
	/// The ranged overloads cover only SignalS, SignalI, SignalF and SignalD. SignalUS is accepted
	/// only by the whole-signal Average.
	/// </summary>
	public static double Average(Signal s, RangeD range)
	{
		if(s == null)
			throw new ArgumentNullException(ResourceTable.GetValue(3130));
		if(s is SignalS)
			return SignalS.Average((SignalS)s, range);
		if(s is SignalI)
			return SignalI.Average((SignalI)s, range);
		if(s is SignalF)
			return SignalF.Average((SignalF)s, range);
		if(s is SignalD)
			return SignalD.Average((SignalD)s, range);
		throw new NotSupportedException();
	}

	public static double Average(Signal s, double start, double end)
	{
		if(s is SignalS)
			return SignalS.Average((SignalS)s, start, end);
		if(s is SignalI)
			return SignalI.Average((SignalI)s, start, end);
		if(s is SignalF)
			return SignalF.Average((SignalF)s, start, end);
		if(s is SignalD)
			return SignalD.Average((SignalD)s, start, end);
		throw new NotSupportedException();
	}

	public static Signal Concatenate(Signal a, Signal b)
	{
		// Wraps the pair in an array so the two-signal case gets the same checks and dispatch.
		Signal[] signals = new Signal[2];
		signals[0] = a;
		signals[1] = b;
		return Concatenate(signals);
	}

	public static Signal Concatenate(Signal[] l)
	{
		if(l == null)
			throw new ArgumentNullException(ResourceTable.GetValue(3018));
		if(l.Length < 1)
			throw new ArgumentException(ResourceTable.GetValue(3012), ResourceTable.GetValue(3018));
		// A one-element array returns that same instance, not a copy.
		if(l.Length == 1)
			return l[0];
		// The first signal's type picks the subclass and every element is cast to it. Mixing types
		// therefore throws InvalidCastException from the conversion.
		if(l[0] is SignalS)
			return SignalS.Concatenate(Array.ConvertAll(l, s => (SignalS)s));
		if(l[0] is SignalI)
			return SignalI.Concatenate(Array.ConvertAll(l, s => (SignalI)s));
		if(l[0] is SignalF)
			return SignalF.Concatenate(Array.ConvertAll(l, s => (SignalF)s));
		if(l[0] is SignalD)
			return SignalD.Concatenate(Array.ConvertAll(l, s => (SignalD)s));
		throw new ArgumentException(ResourceTable.GetValue(3071) + l[0].GetType().Name + ResourceTable.GetValue(3049));
	}
	#endregion

	#region Properties
	public object Tag
	{
		get{return tag;}
		set{tag = value;}
	}
	public string Text
	{
		get{return text;}
		set{
			if(value == null)
				throw new ArgumentNullException();
			text = value;
		}
	}
	/// <summary>
	/// Offset and scale setters do not raise Changed, unlike the unit setters.
	/// </summary>
	public virtual double OffsetX
	{
		get{return x.Offset;}
		set{x.Offset = value;}
	}
	public virtual double OffsetY
	{
		get{return y.Offset;}
		set{y.Offset = value;}
	}
	public virtual double ScaleX
	{
		get{return x.Scale;}
		set{x.Scale = value;}
	}
	public virtual double ScaleY
	{
		get{return y.Scale;}
		set{y.Scale = value;}
	}
	public virtual RangeD RangeX
	{
		get
		{
			// Spans the first to the last sample: offset 2, scale 0.5 and 5 samples give the range
			// 2 to 4. Zero samples give a zero-width range at the offset. A negative count, or
			// samples without an array, throws.
			if(sampleCount < 0)
				throw new BrivaVikException(ResourceTable.GetValue(2921));
			if(sampleCount==0)	return new RangeD(x.Offset,x.Offset);
			if(dataArray == null || dataArray.Length == 0)
				throw new BrivaVikException(ResourceTable.GetValue(2846));
			return new RangeD(x.Offset,x.Offset+(sampleCount-1)*x.Scale);
		}
	}
	public virtual UnitBase UnitX
	{
		get{return x.Unit;}
		set
		{
			// Changed is raised only when != reports a different unit.
			if(x.Unit != value)
			{
				x.Unit = value;
				OnChanged(this,null);
			}
		}
	}
	public virtual UnitBase UnitY
	{
		get{return y.Unit;}
		set
		{
			if(y.Unit != value)
			{
				y.Unit = value;
				OnChanged(this,null);
			}
		}
	}
	public Array Data
	{
		get{return dataArray;}
	}
	protected Array dataArray
	{
		get{return _dataArray;}
		// Assigning the array resets the window to the whole array: start 0 and a count equal to
		// its length, or 0 for null.
		set
		{
			_dataArray = value;
			if(dataArray == null)
			{
				dataStart = 0;
				sampleCount = 0;
			}
			else
			{
				dataStart = 0;
				sampleCount = dataArray.Length;
			}
		}
	}
	
	public virtual int Length
	{
		get{return sampleCount;}
		set
		{
			// Length can shrink or grow the window only within the array's capacity, and it does
			// not move Start.
			if(value < 0)
				throw new ArgumentOutOfRangeException(ResourceTable.GetValue(2774));
			if(value > dataArray.Length)
				throw new ArgumentOutOfRangeException(ResourceTable.GetValue(2814));
			sampleCount = value;
		}
	}
	public virtual int Start
	{
		get{return dataStart;}
		// Start is stored without a range check; callers keep it inside the array.
		set{dataStart = value;}
	}
	
	public bool IsWrapped
	{
		get
		{
			// A window wraps when it runs past the array end. For example, an array of 8 with
			// start 6 and count 4 covers indices 6, 7, 0 and 1.
			if(sampleCount < 2) return false;
			return dataStart+sampleCount > dataArray.Length;
		}
	}
	public override string ToString()
	{
		// Builds a summary from the type, the x positions of array indices 0 and Data.Length-1,
		// the array length and RangeY. It uses Data.Length, not Length, so it describes the whole
		// array.
		return GetType()+ResourceTable.GetValue(2705)+ x.Unit.ToString(ConvertX(0))+ResourceTable.GetValue(2701)+x.Unit.ToString(ConvertX(Data.Length-1))+ResourceTable.GetValue(2701)+Data.Length+ResourceTable.GetValue(2689)+y.Unit.ToString(RangeY.Low)+ResourceTable.GetValue(2701)+y.Unit.ToString(RangeY.High)+ResourceTable.GetValue(2743);
	}

	#endregion
	#region Public Methods
	
	/// <summary>
	/// Clone and CloneEmpty forward to the protected abstract members so that each subclass returns
	/// its own type.
	/// </summary>
	public Signal Clone()
	{
		return clone();
	}

	public Signal CloneEmpty()
	{
		return cloneEmpty();
	}
	public Signal CloneEmpty(int capacity)
	{
		return cloneEmpty(capacity);
	}

	/// <summary>
	/// Marks the cached minimum and maximum as stale after the data changed, so RangeY recomputes
	/// them, and raises Changed.
	/// </summary>
	public void Invalidate()
	{
		updated = false;
		OnChanged(this,null);
	}

	/// <summary>
	/// The Draw overloads fill in black, a new Pen, Outline drawing, and the signal's own RangeX
	/// and RangeY in turn, ending in the abstract Draw.
	/// </summary>
	public virtual void Draw(Graphics g, Rectangle canvas, Rectangle clip)
	{
		Draw(g, canvas, clip, Color.Black);
	}

	public virtual void Draw(Graphics g, Rectangle canvas, Rectangle clip, Color color)
	{
		Draw(g, canvas, clip, new Pen(color));
	}

	public virtual void Draw(Graphics g, Rectangle canvas, Rectangle clip, Pen pen)
	{
		Draw(g, canvas, clip, pen, DrawingMethods.Outline);
	}

	public virtual void Draw(Graphics g, Rectangle canvas, Rectangle clip, Pen pen, DrawingMethods method)
	{
		Draw(g, canvas, RangeX, RangeY, clip, pen, method);
	}
		
	/// <summary>
	/// Concatenation and the arithmetic methods throw here unless a subclass overrides them.
	/// </summary>
	public virtual void Concatenate(Signal s)
	{
		throw new NotImplementedException();
	}

	public virtual void Add(Signal s)
	{
		throw new NotImplementedException();
	}

	public virtual void Add(double offset)
	{
		throw new NotImplementedException();
	}

	public virtual void Subtract(Signal s)
	{
		throw new NotImplementedException();
	}
	
	public virtual void Stretch(double scale)
	{
		Stretch(scale,0);
	}
	public virtual void Shift(double time)
	{
		// Moves the signal in time by changing only the x offset. Samples are untouched and
		// Changed is not raised.
		x.Offset += time;
	}

	public virtual void Extend(RangeD range, double value)
	{
		Extend(range.Low,range.High,value);
	}
	public virtual void Extend(double low, double high, double value)
	{
		// Only sides that lie outside RangeX are extended, and only by whole samples rounded down.
		// Range 0..10 at scale 1 extended to -2.5 adds 2 samples on the left; a gap smaller than
		// one sample adds nothing.
		if(low < RangeX.Low)
		{
			int numSamples = (int)((RangeX.Low - low)/x.Scale);
			if(numSamples > 0)
				ExtendLeft(numSamples, value);
		}
		if(high > RangeX.High)
		{
			int numSamples = (int)((high - RangeX.High)/x.Scale);
			if(numSamples > 0)
				ExtendRight(numSamples, value);
		}
	}

	public virtual void Extend(double time)
	{
		Extend(time, 0);
	}
	public virtual void Extend(double time, double value)
	{
		// The sign picks the side: -3 extends the left by 3 time units' worth of samples.
		if(time < 0)
			ExtendLeft(-time, value);
		else
			ExtendRight(time, value);
	}
	public virtual void ExtendLeft(double time)
	{
		ExtendLeft(time, 0);
	}
	public virtual void ExtendLeft(double time, double value)
	{
		// Time becomes a sample count by truncation: 2.9 at scale 1 gives 2 samples.
		int numSamples = (int)(time/x.Scale);
		if(numSamples > 0)
			ExtendLeft(numSamples, value);
	}
	public virtual void ExtendRight(double time)
	{
		ExtendRight(time, 0);
	}
	public virtual void ExtendRight(double time, double value)
	{
		int numSamples = (int)(time/x.Scale);
		if(numSamples > 0)
			ExtendRight(numSamples, value);
	}

	public virtual void Truncate(RangeD range)
	{
		Truncate(range.Low,range.High);
	}
	public virtual void Truncate(double low, double high)
	{
		// Unlike Extend, trimming rounds to the nearest sample: low 2.6 on range 0..10 at scale 1
		// drops 3 samples on the left. RangeX is evaluated again for the right side, after the
		// left cut.
		if(low > RangeX.Low)
		{
			int numSamples = (int)Math.Round((low - RangeX.Low)/x.Scale);
			if(numSamples > 0)
			{
				TruncateLeft(numSamples);
			}
		}
		if(high < RangeX.High)
		{
			int numSamples = (int)Math.Round((RangeX.High - high)/x.Scale);
			if(numSamples > 0)
				TruncateRight(numSamples);
		}
	}
	
	public virtual void Truncate(double time)
	{
		if(time < 0)
			TruncateLeft(-time);
		else
			TruncateRight(time);
	}
	public virtual void TruncateLeft(double time)
	{
		// Truncates toward zero, unlike Truncate(low, high), which rounds.
		TruncateLeft((int)(time/x.Scale));
	}
	public virtual void TruncateRight(double time)
	{
		TruncateRight((int)(time/x.Scale));
	}
	public Signal Resample(int numSamples)
	{
		return resample(numSamples);
	}
	public virtual void Shift(int numSamples)
	{
		// Shifts by a whole number of sample periods: 3 samples at scale 0.5 move the offset by
		// 1.5.
		x.Offset += numSamples*x.Scale;
	}
	public virtual void Extend(int numSamples)
	{
		Extend(numSamples, 0);
	}
	public virtual void Extend(int numSamples, double value)
	{
		// Negative counts act on the left side; zero or positive counts act on the right.
		if(numSamples < 0)
			ExtendLeft(-numSamples, value);
		else
			ExtendRight(numSamples, value);
	}
	public virtual void ExtendLeft(int numSamples)
	{
		ExtendLeft(numSamples, 0);
	}
	
	public virtual void ExtendRight(int numSamples)
	{
		ExtendRight(numSamples, 0);
	}
	
	public virtual void Truncate(int numSamples)
	{
		if(numSamples < 0)
			TruncateLeft(-numSamples);
		else
			TruncateRight(numSamples);
	}
	#endregion
	#region Events
	public event EventHandler Changed;
	#endregion
	#region Protected Methods
	protected void GetObjectData(System.Runtime.Serialization.SerializationInfo info,System.Runtime.Serialization.StreamingContext context)
	{
		// Writes the base fields under named keys. The data array is not stored here.
		info.AddValue(ResourceTable.GetValue(2446), x);
		info.AddValue(ResourceTable.GetValue(2488), y);
		info.AddValue(ResourceTable.GetValue(2490), dataStart);
		info.AddValue(ResourceTable.GetValue(2476), sampleCount);
		info.AddValue(ResourceTable.GetValue(2471), updated);
		info.AddValue(ResourceTable.GetValue(2399), tag);
		info.AddValue(ResourceTable.GetValue(2395), text);
	}
	public Signal(){}
	/// <summary>
	/// Copies the axes, window and updated flag but not the data array or the tag, so the subclass
	/// must supply the data. Setting it through the dataArray property afterwards would reset
	/// dataStart and sampleCount.
	/// </summary>
	protected Signal(Signal s)
	{
		x = s.x.Clone();
		y = s.y.Clone();
		dataStart = s.dataStart;
		sampleCount = s.sampleCount;
		updated = s.updated;
		text = (string)s.text.Clone();
	}
	protected Signal(System.Runtime.Serialization.SerializationInfo info,System.Runtime.Serialization.StreamingContext context)
	{
		x = (SignalAxis)info.GetValue(ResourceTable.GetValue(3000),typeof(SignalAxis));
		y = (SignalAxis)info.GetValue(ResourceTable.GetValue(3002),typeof(SignalAxis));
		dataStart =info.GetInt32(ResourceTable.GetValue(2996));
		sampleCount=info.GetInt32(ResourceTable.GetValue(2990));
		updated = info.GetBoolean(ResourceTable.GetValue(2979));
		tag=info.GetValue(ResourceTable.GetValue(2907),typeof(object));
		text=info.GetString(ResourceTable.GetValue(2903));
	}
	public virtual double ConvertX(int x)
	{
		if(x < 0 || sampleCount < x)
			throw new ArgumentOutOfRangeException(ResourceTable.GetValue(2384));
		// Maps an array index to its x position by first taking its position in the window modulo
		// the array length. With an array of 8 and start 6, index 1 gives (1-6+8)%8 = 3, which is
		// offset + 3*scale.
		return this.x.Offset + ((x-dataStart+dataArray.Length)%dataArray.Length)*this.x.Scale;
	}
	
	public virtual int ConvertX(double x)
	{
		// Division truncates toward zero, so a time slightly before the offset gives 0 and is
		// accepted.
		int ret = (int)((x-this.x.Offset)/this.x.Scale);
		// A time exactly at the end of the window, which yields sampleCount, is pulled back to the
		// last sample.
		if(ret == sampleCount)	ret--;
		if(ret < 0 || sampleCount <= ret)
			throw new ArgumentOutOfRangeException(ResourceTable.GetValue(2386));
		// Converts the window position back to an array index: with an array of 8 and start 6,
		// position 3 gives (6+3+8)%8 = 1.
		return (dataStart+ret+dataArray.Length)%dataArray.Length;
	}

	protected virtual void OnChanged(object sender, EventArgs args)
	{
		// Exceptions from handlers are swallowed, so a failing subscriber cannot interrupt the
		// change that raised the event.
		try
		{
			if(Changed != null)
				Changed(sender, args);
		}
		catch(Exception)
		{}
	}
	public void Save(string filename)
	{
		// Delegates to the subclass's Save(BinaryWriter); File.Create overwrites an existing file.
		using(BinaryWriter bw = new BinaryWriter(File.Create(filename)))
			Save(bw);
	}
	protected void LoadData(BinaryReader br)
	{
		byte majorVer =br.ReadByte();
		byte minorVer =br.ReadByte();
		// Only major version 1 can be read; any other version throws with both version numbers in
		// the message.
		if(majorVer == 1)
			LoadVer_1(br, minorVer);
		else
			throw new Exception(ResourceTable.GetValue(2380)+majorVer+ResourceTable.GetValue(2375)+minorVer+ResourceTable.GetValue(2369));
	}
	protected void LoadVer_1(BinaryReader br, byte minor)
	{
		text = br.ReadString();
		x.Offset = br.ReadDouble();
		y.Offset = br.ReadDouble();
		x.Scale = br.ReadDouble();
		y.Scale =br.ReadDouble();

		// Minor version 0 stores no units and keeps the axis defaults. Minor 1 reads units with
		// LoadUnit and keeps their Base; minor 2 and later use StaticUnits.Load.
		if(minor == 1)
		{
			x.Unit = StaticUnits.LoadUnit(br).Base;
			y.Unit = StaticUnits.LoadUnit(br).Base;
		}
		else if(minor >= 2)
		{
			x.Unit = StaticUnits.Load(br);
			y.Unit = StaticUnits.Load(br);
		}
	}

	protected void SaveData(BinaryWriter bw)
	{
		// Field order must match LoadVer_1: text, x and y offsets, x and y scales, then both
		// units, as minor version 2.
		bw.Write((byte)1); // major version
		bw.Write((byte)2); // minor version
		bw.Write(text);
		bw.Write(x.Offset);
		bw.Write(y.Offset);
		bw.Write(x.Scale);
		bw.Write(y.Scale);
		UnitX.Save(bw);
		UnitY.Save(bw);
	}

	protected void LoadXmlVersion1(XmlElement signalNode, Stream stream)
	{
		text = signalNode[ResourceTable.GetValue(2419)].Value;
			
		XmlNode xNode = signalNode.SelectSingleNode(ResourceTable.GetValue(2333));
		XmlNode yNode = signalNode.SelectSingleNode(ResourceTable.GetValue(2306));
		x.Offset = Double.Parse(xNode[ResourceTable.GetValue(2242)].Value);
		y.Offset = Double.Parse(yNode[ResourceTable.GetValue(2242)].Value);
		x.Scale = Double.Parse(xNode[ResourceTable.GetValue(2205)].Value);
		y.Scale = Double.Parse(yNode[ResourceTable.GetValue(2205)].Value);

		throw new NotImplementedException();
	}

	protected void LoadXmlData(XmlElement dataNode, Stream stream)
	{
		if(dataNode.Name != ResourceTable.GetValue(2203))
			throw new ArgumentException(ResourceTable.GetValue(2192)+dataNode.Name,ResourceTable.GetValue(2237));
		// For each segment, seeks the stream, picks a raw or GZip source, and copies everything
		// that source yields into the data array from the target byte offset.
		foreach(XmlElement segment in dataNode.SelectNodes(ResourceTable.GetValue(2230)))
		{
			int start = Int32.Parse(segment[ResourceTable.GetValue(2217)].InnerText);
			string origin = segment[ResourceTable.GetValue(2217)].GetAttribute(ResourceTable.GetValue(2140));
			// An origin that matches none of the known values leaves the stream position
			// unchanged.
			if(origin == ResourceTable.GetValue(2139))
				stream.Seek(start, SeekOrigin.Begin);
			else if(origin == ResourceTable.GetValue(2129))
				stream.Seek(start, SeekOrigin.Current);
			else if(origin == ResourceTable.GetValue(2121))
				stream.Seek(start, SeekOrigin.End);
			else if(origin == ResourceTable.GetValue(2117))
				throw new BrivaVikException(ResourceTable.GetValue(2114));

			Stream sourceStream;
			string compression = segment[ResourceTable.GetValue(2048)].InnerText;
			// An empty compression element means the data is read uncompressed.
			if(compression == "" || compression == ResourceTable.GetValue(2100))
				sourceStream = stream;
			else if(compression == ResourceTable.GetValue(1992))
				sourceStream = new GZipInputStream(stream);
			else
				throw new BrivaVikException(ResourceTable.GetValue(1989) + segment[ResourceTable.GetValue(2048)].Value);
			int tgtStart = Int32.Parse(segment[ResourceTable.GetValue(2022)].InnerText);
			byte[] buffer = new byte[ArrayCache.GetInt32(88)];
			int i = tgtStart;
			// Reading stops only when the source returns no bytes.
			while(true)
			{
				int read = sourceStream.Read(buffer, 0, buffer.Length);
				if(read <= 0)
					break;

				// Buffer.BlockCopy counts bytes, so tgtStart and i are byte offsets into the
				// array, not element indices. It requires an array of a primitive element type.
				Buffer.BlockCopy(buffer,0,(_dataArray),i, read);
				i+= read;
			}
		}
	}

	#endregion
}

}
