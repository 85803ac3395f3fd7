/*
 * Base for signals with no uniform x step: ScaleX is fixed at 1 and refuses changes, DataLength
 * can only be read, and RangeX runs from the converted first index to the converted last index.
 * Subclasses must provide GetRangeY.
 */
using System;
using QuavoRix;
using BrivaVik.Ranges;

namespace BrivaVik.Signals
{
	public abstract class XYSignal : Signal
	{

        	#region Members
        	protected int dataLength = 0;
		#endregion

        	#region Constructors
		public XYSignal() : base() {}
        	protected XYSignal(XYSignal s) : base(s)
        	{
            		dataLength = s.dataLength;
		}
		#endregion

		#region Properties
		public override double ScaleX
        	{
			get {return 1;}
			set {throw new NotSupportedException();}
		}

		public virtual int DataLength
		{
			get {return dataLength;}
			set {throw new NotSupportedException();}
		}

		public override RangeD RangeX
        	{
			get
            		{
                		if (dataLength > 0)
				{
					return new RangeD(ConvertX(0), ConvertX(dataLength-1));
				}
				else
				{
					// With no samples, the range collapses to the single point at index 0.
					return new RangeD(ConvertX(0), ConvertX(0));
				}
            		}
		}
		#endregion

		#region Range
		public abstract RangeD GetRangeY(RangeD rangeX);
		public abstract RangeD GetRangeY(double start, double end);
		#endregion
	}
}
