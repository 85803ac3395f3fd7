/*
 * Holds one axis of a signal: the position of the first sample (offset), the step between samples
 * (scale) and the unit. A new axis starts at offset 0, scale 1 and the SI unit. Clone copies both
 * numbers and shares the unit reference. Custom serialization stores the three fields under
 * resource-table keys.
 */
using System;
using System.Runtime.Serialization;
using BrivaVik.Units;
using Converters;

namespace BrivaVik.Signals
{
	[Serializable]
	public class SignalAxis : ISerializable
	{
		protected double offset;
		protected double scale;
		protected UnitBase unit;
		public SignalAxis()
		{
			offset = 0;
			scale = 1;
			unit = StaticUnits.SIUnit;
		}
		public SignalAxis(double offset, double scale, UnitBase unit)
		{
			this.offset = offset;
			this.scale = scale;
			this.unit = unit;
		}
		/// <summary>
		/// The unit reference is shared, not copied, so both axes point to the same unit object.
		/// </summary>
		public SignalAxis(SignalAxis sa)
		{
			offset = sa.offset;
			scale = sa.scale;
			unit = sa.unit;
		}
		protected SignalAxis(SerializationInfo info, StreamingContext context)
		{
			offset = info.GetDouble(ResourceTable.GetValue(3708));
			scale = info.GetDouble(ResourceTable.GetValue(3688));
			unit = (UnitBase)info.GetValue(ResourceTable.GetValue(3612),typeof(UnitBase));
		}
		
		public double Offset
		{
			get{return offset;}
			set{offset = value;}
		}
		public double Scale
		{
			get{return scale;}
			set{scale = value;}
		}
		public UnitBase Unit
		{
			get{return unit;}
			set{unit = value;}
		}
		public SignalAxis Clone()
		{
			return new SignalAxis(this);
		}
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(ResourceTable.GetValue(3609),offset);
			info.AddValue(ResourceTable.GetValue(3552),scale);
			info.AddValue(ResourceTable.GetValue(3486),unit);
		}
	}
}
